/*
 * Builds a per-pixel map in which each pixel samples the source at sqrt(distance) × Int1 from the
 * centre along the same angle. It then passes the map to Deform.OffsetFilterAntiAlias with
 * antialias flag false, and the result to ApplyBrush. The preset methods map an index to Int1, and
 * the main preset is index 10.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using RenleZa;

namespace PopArtLibrary
{
	public class TimeWarp : Filter
	{
		public override void Init()
		{			
			effectType = EffectType.Retro_Wirbel_links;
			info.Initialize( effectType, false, false, true,
				new IntParameter(LT.strength, 10, 0, 100, LT.pixel));
		}

		public TimeWarp()
		{
			Init();
		}

		public override IFilter Clone()
		{
			return Clone(new TimeWarp());
		}

		public override int GetParamCount()
		{
			return 20;
		}

		public override int GetParamMainIndex()
		{
			return 10;
		}

		public override void SetParam(int index)
		{
			// Preset index 0 to 19 gives 2 to 40; the main index 10 gives 22.
			info.Int1 = 2 + 2 * index;
		}

		public override string GetParamName(int language, int index)
		{
			SetParam(index);
			return info.TextInt1(language, 1);
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
			int clockwise = info.Int1;
			int w = srcImg.Width;
			int h = srcImg.Height;

			double[,,] RGBOut = new double[w, h, 2];

			Point createSpiral = new Point();
			createSpiral.X = w / 2;
			createSpiral.Y = h / 2;

			for (int x = 0; x < w; ++x)
			{
				for (int y = 0; y < h; ++y)
				{
					int dX = x - createSpiral.X;
					int dY = y - createSpiral.Y;

					double theta = Math.Atan2(dY, dX);
					double radius = MyMath.Pythagoras(dX, dY);

					// With Int1 10, a pixel 25 from the centre samples at 50, one at 100 samples
					// at 100, and one at 400 samples at 200. The centre is magnified and the outer
					// area compressed.
					double r = Math.Sqrt(radius) * clockwise;

					double sX = createSpiral.X + r * Math.Cos(theta);
					if (sX >= 0 && sX < w)
					{
						RGBOut[x, y, 0] = sX;
					}
					else
					{
						RGBOut[x, y, 0] = 0;
					}

					double sY = createSpiral.Y + r * Math.Sin(theta);
					// Unlike in CurledPage, each axis is reset to 0 independently when out of
					// range.
					if (sY >= 0 && sY < h)
					{
						RGBOut[x, y, 1] = sY;
					}
					else
					{
						RGBOut[x, y, 1] = 0;
					}
				}
			}

			return ApplyBrush(srcImg, Deform.OffsetFilterAntiAlias(srcImg, RGBOut, false));
		}
	}
}
