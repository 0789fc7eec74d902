using System.Drawing;

namespace RenleZa
{
	/// <summary>
	/// Fills the image with Color1. ClearImageMode1 clears to transparent; the other types clear
	/// to white unless a colour is given. Used through a selection it clears the selected part.
	/// </summary>
	public class ClearImage : Filter
	{
		public override void Init()
		{
			info.Initialize(effectType, true, false, true,
				(IntParameter[])null, (BoolParameter[])null,
				new ColorParameter[] { new ColorParameter(LanguageItem.Color, effectType == EffectType.ClearImageMode1 ? Color.Transparent : Color.White, LanguageItem.FillColor) },
				(ListParameter[])null);
		}

		public override IFilter Clone()
		{
			return info.Clone(new ClearImage(effectType));
		}

		public ClearImage()
			: this(EffectType.ClearImage)
		{
		}

		public ClearImage(EffectType effectType)
		{
			this.effectType = effectType;
			Init();
		}

		public ClearImage(Color color)
			: this(EffectType.ClearImage, color)
		{
		}

		public ClearImage(EffectType effectType, Color color)
			: this(effectType)
		{
			info.Color1 = color;
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
			Bitmap dstImg = MyImage.NewImage(srcImg);
			MyImage.Clear(dstImg, info.Color1);
			return dstImg;
		}
	}
}
