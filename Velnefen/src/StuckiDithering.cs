/*
 * Spreads a pixel's quantization error to its neighbours with weights that add up to 42: 8 and 4
 * to the next two pixels on the row, 2,4,8,4,2 on the row below and 1,2,4,2,1 two rows down. The
 * base class supplies x, y, width, widthM1, heightM1 and stride and calls Diffuse.
 */
namespace RenleZa
{
	public class StuckiDithering : ErrorDiffusionDithering
	{
		private static int[] coef1 = { 2, 4, 8, 4, 2 }, coef2 = { 1, 2, 4, 2, 1 };



		public override void Init()
		{
		}




		public override IFilter Clone() => new StuckiDithering();


		public StuckiDithering() { }



		public override void Open(string file)
		{

		}

		public override string Save() => "";



		protected override unsafe void Diffuse(int error, byte* ptr)
		{
			int temp;

			if (x < widthM1)
			{
				// Integer division truncates toward zero, so an error of 5 adds nothing here
				// (40/42 = 0). Every sum is clamped to 0..255.
				temp = ptr[1] + error * 8 / 42;
				temp = temp < 0 ? 0 : temp > 255 ? 255 : temp;
				ptr[1] = (byte)temp;
			}


			if (x < widthM1 - 1)
			{
				temp = ptr[2] + error * 4 / 42;
				temp = temp < 0 ? 0 : temp > 255 ? 255 : temp;
				ptr[2] = (byte)temp;
			}


			if (y < heightM1)
			{
				// Steps one row down. ptr[i] for i from -2 to 2 reaches the five pixels around x,
				// and any that fall outside the row are skipped.
				ptr += stride;

				for (int i = -2, k = 0; i <= 2; i++, k++)
				{
					if (x + i < 0 || x + i >= width)
					{
						continue;
					}

					temp = ptr[i] + error * coef1[k] / 42;
					temp = temp < 0 ? 0 : temp > 255 ? 255 : temp;
					ptr[i] = (byte)temp;
				}
			}


			if (y < heightM1 - 1)
			{
				ptr += stride;

				for (int i = -2, k = 0; i <= 2; i++, k++)
				{
					if (x + i < 0 || x + i >= width)
					{
						continue;
					}

					temp = ptr[i] + error * coef2[k] / 42;
					temp = temp < 0 ? 0 : temp > 255 ? 255 : temp;
					ptr[i] = (byte)temp;
				}
			}
		}
	}
}
