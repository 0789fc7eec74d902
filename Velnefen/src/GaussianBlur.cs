/*
 * Gaussian blur built on the separable correlation. The radius in info.Int1 is turned into a
 * matching pair of integer Gaussian kernels, rebuilt lazily whenever the parameter has changed
 * since the last build, and the blurred result is passed through ApplyBrush with the source.
 */
using System;
using System.Drawing;

namespace RenleZa
{
	/// <summary>
	/// Gaussian blur filter
	/// </summary>
	public class GaussianBlur: Correlation2
	{
		/// <summary>
		/// Radius the current kernel was built for; it starts at 0, so the first Apply builds the
		/// kernel unless Int1 is 0.
		/// </summary>
		private int radius;
		public override void Init()
		{
			effectType = EffectType.GaussianBlur;
			info = new FilterInfo(effectType, false, false, 
				new IntParameter(LanguageItem.DESC_BlurRadius, 8, 5, 200, LanguageItem.Radius, "px"));
		}
        public override IFilter Clone() {
            return info.Clone(new GaussianBlur());
        }
		public override int GetParamCount()
		{
			return 20;
		}
		public override void SetParam(int index)
		{
			// Maps a list index to a radius: 0 gives 5 and 19 gives 100, in steps of 5.
			info.Int1 = 5 + 5*index;
		}
		public override string GetParamName(int language, int index)
		{
			// This sets info.Int1 as a side effect, so the filter's radius becomes the one being
			// named.
			SetParam(index);
			return info.Text(language, 1);
		}
		public GaussianBlur()
		{
			Init();
		}
		public GaussianBlur(int r)
		{
			Init();
			info.Int1 = r;
            UpdateKernel();
		}

        private void UpdateKernel() {
            radius = info.Int1;
            // Kernel length is about half the radius plus one, forced odd: radius 8 gives 5,
            // radius 10 gives 6 and then 5; below 3 the previous kernel is kept.
            int size = ((int)(50 * radius + 100) / 100);
            if (size % 2 == 0 && size > 0) {
                --size;
            }
            if (size < 3) {
                // dont blur
                return;
            }
            
            this.size = size;

            // free factors
            if (factorsX != null) {
                factorsX = null;
            }
            if (factorsY != null) {
                factorsY = null;
            }
            this.factorsX = new int[size];
            this.factorsY = new int[size];

            // do gaussian stuff
            size >>= 1;
            double Radius2 = 2 * radius * radius;
            double x = (double)size;
            // Centre weight chosen so the outermost tap comes out near 1: radius 8 gives half
            // width 2, Radius2 128, expCenter e^3.125 ≈ 22.8, and taps 1, 10, 22, 10, 1 that sum
            // to 44.
            double expCenter = System.Math.Exp(x * x * 100 / Radius2);
            // we generate only half and copy the rest
            divX = divY = factorsX[size] = factorsY[size] = (int)expCenter;
            for (int i = 1; i <= size; ++i) {
                x = (double)i;
                int factorValue = System.Math.Max(1, (int)(expCenter * System.Math.Exp(-x * x * 100 / Radius2)));
                factorsX[size + i] = factorsY[size + i] = factorValue;
                factorsX[size - i] = factorsY[size - i] = factorValue;
                divX += factorValue + factorValue;
                divY += factorValue + factorValue;
            }
        }

        public override Bitmap Apply(Bitmap srcImg) {
            // Rebuild only when the parameter differs from the radius the kernel was made for.
            if (info.Int1 != radius) {
                UpdateKernel();
            }
            Bitmap result = base.Apply(srcImg);
            return ApplyBrush(srcImg, result);
        }
	}
}
