/*
 * Builds an impressionist look in three stages: a Psychedelic pass, then an OilPainting pass with
 * brush size 2 and 50 levels, then an HSL correction whose value comes from the angle setting. The
 * result goes through ApplyBrush.
 */
using System.Drawing;
using System.Windows.Forms;
using RenleZa;

namespace PopArtLibrary
{
	/// 
	/// Class Name:			Impressionism (Trường phái ấn tượng)
	/// 
	public class Impressionism : Filter
	{
		// Filter Initialize
		public override void Init()
		{
			effectType = EffectType.Impressionism;

			info.Initialize(effectType, false, false, true,
				new IntParameter(LanguageItem.Angle, 30, -180, 180, LanguageItem.Deg, ""));
		}

		public override IFilter Clone()
		{
			return Clone(new Impressionism());
		}

		public override int GetParamCount()
		{
			return 24;
		}

		public override void SetParam(int index)
		{
			// Twenty-four presets step by 15 degrees: index 0 gives -180 and index 23 gives 165.
			info.Int1 = -180 + (15 * index);
		}

		public override string GetParamName(int language, int index)
		{
			SetParam(index);
			return info.TextInt1(language, 1);
		}

		/// <summary>
		/// Kept for the filter's lifetime and given the current angle at the start of each Apply.
		/// </summary>
		private HSLCorrection hslCorrection = new HSLCorrection();

		public Impressionism()
		{
			Init();
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
			hslCorrection.info.Int1 = info.Int1;

			Psychedelic psychedelic = new Psychedelic(50, 24);
			Bitmap newImage = psychedelic.Apply(srcImg);
			OilPainting oilPainting = new OilPainting(2, 50);
			oilPainting.Apply(ref newImage);
			hslCorrection.Apply(ref newImage);

			return ApplyBrush(srcImg, newImage);
		}
	}
}
