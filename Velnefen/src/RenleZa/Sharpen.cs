using System.Drawing;

namespace RenleZa
{
	/// <summary>
	/// Sharpens with the 3 x 3 kernel 0 -1 0 / -1 5 -1 / 0 -1 0 through Correlation: each
	/// channel gains its difference to the four neighbours. Flat areas stay as they are.
	/// </summary>
	public class Sharpen : Filter
	{
		public override void Init()
		{
			effectType = EffectType.Sharpen;
			info.Initialize(effectType, true, false, true);
		}

		public override IFilter Clone()
		{
			return info.Clone(new Sharpen());
		}

		public Sharpen()
		{
			Init();
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
			Correlation correlation = new Correlation(effectType, new int[,] { { 0, -1, 0 }, { -1, 5, -1 }, { 0, -1, 0 } });
			return ApplyBrush(srcImg, correlation.Apply(srcImg));
		}
	}
}
