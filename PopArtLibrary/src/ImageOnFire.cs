/*
 * Builds a fire look by chaining other filters. Upward wind streaks take their length from the
 * single strength parameter, then come a Gaussian blur, curls and a fire-coloured gradient map.
 * The original and the result are then passed to ApplyBrush.
 */
using System.Drawing;
using RenleZa;

namespace PopArtLibrary
{
	public class ImageOnFire : Filter
	{
		public override void Init()
		{
			effectType = EffectType.ImageOnFire;

			info.Initialize(effectType, false, false, true,
			                new IntParameter(LanguageItem.Strength, 40, 0, 200, LanguageItem.Amount, ""));

			// Direction 0 makes Wind step toward smaller y, so the streaks rise. Field
			// initializers run before the constructor calls Init, so these sub-filters already
			// exist here.
			wind.info.List1 = 0;
			curls.info.Int1 = 9;
			curls.info.Int2 = 11;

			mcGradient.FireGradient();
		}

		public override IFilter Clone()
		{
			return Clone(new ImageOnFire());
		}

		Wind wind = new Wind();
		Curls curls = new Curls();
		GaussianBlur gaussianBlur = new GaussianBlur(8);
		MCGradient mcGradient = new MCGradient(EffectType.ApplyGradient);

		#region IPopArtEffect Members

		public ImageOnFire()
		{
			Init();
		}

		public override int GetParamCount()
		{
			return 20;
		}

		public override int GetParamMainIndex()
		{
			return 0;
		}

		public override void SetParam(int index)
		{
			// The 20 presets run from strength 5 at index 0 to 100 at index 19.
			info.Int1 = 5 + 5 * index;
		}

		public override string GetParamName(int language, int index)
		{
			SetParam(index);
			return info.TextInt1(language, 1);
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
			wind.info.Int1 = info.Int1;
			Bitmap dstImg = wind.Apply(srcImg);
			gaussianBlur.Apply(ref dstImg);
			curls.Apply(ref dstImg);
			mcGradient.Apply(ref dstImg);
			return ApplyBrush(srcImg, dstImg);
		}

		#endregion
	}
}
