using System.Drawing;

namespace RenleZa
{
	/// <summary>
	/// Rotates by a multiple of 90 degrees and/or flips, as the RotateFlipType given to the
	/// constructor says. A quarter turn swaps width and height.
	/// </summary>
	public class RotateFlip : Filter
	{
		private RotateFlipType rotateFlipType;

		public override void Init()
		{
			switch (rotateFlipType)
			{
				case RotateFlipType.RotateNoneFlipX: effectType = EffectType.FlipX; break;
				case RotateFlipType.Rotate180FlipX: effectType = EffectType.FlipY; break;
				case RotateFlipType.Rotate180FlipNone: effectType = EffectType.Rotate180; break;
				case RotateFlipType.Rotate270FlipNone: effectType = EffectType.Rotate270; break;
				default: effectType = EffectType.Rotate90; break;
			}
			info.Initialize(effectType, true, false, true);
		}

		public override IFilter Clone()
		{
			return info.Clone(new RotateFlip(rotateFlipType));
		}

		public RotateFlip(RotateFlipType rotateFlipType)
		{
			this.rotateFlipType = rotateFlipType;
			Init();
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
			Bitmap dstImg = MyImage.Clone(srcImg);
			dstImg.RotateFlip(rotateFlipType);
			return dstImg;
		}
	}
}
