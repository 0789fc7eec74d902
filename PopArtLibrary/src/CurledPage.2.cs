/*
 * Builds a per-pixel map of source coordinates that pushes each pixel away from the image centre,
 * then passes the map to Deform.OffsetFilterAntiAlias and the result to ApplyBrush. The push is
 * strongest along the diagonal through the lower-right and upper-left corners. Int1, from 0 to
 * 100, sets its strength, and the preset methods map an index to Int1.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using RenleZa;

namespace PopArtLibrary
{
	public class CurledPage : Filter
	{
		public override void Init()
		{
			info.Initialize(effectType = EffectType.Sonstige_eingebrannt, false, false, true,
				new IntParameter(LT.bend, 50, 0, 100, LT.percent, "%"));
		}

		public override IFilter Clone()
		{
			return Clone(new CurledPage());
		}

		public override int GetParamCount()
		{
			return 20;
		}

		public override void SetParam(int index)
		{
			// Preset index 0 to 19 maps to 10 to 86 percent; for example, index 5 gives 30.
			info.Int1 = 10 + 4 * index;	
		}

		public override string GetParamName(int language, int index)
		{
			SetParam(index);
			return info.TextInt1(language, 1);
		}

		public CurledPage()
		{
			Init();
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
			int help = info.Int1;
			// A bend of zero returns an unchanged copy without building the map.
			if (help == 0)
			{
				return (Bitmap)srcImg.Clone();
			}

			int w = srcImg.Width;
			int h = srcImg.Height;

			double[,,] RGBOut = new double[w, h, 2];

			Point createSpiral = new Point();
			createSpiral.X = w / 2;
			createSpiral.Y = h / 2;

			double theta, radius, distance, sX, sY;
			for (int x = 0; x < w; ++x)
			{
				for (int y = 0; y < h; ++y)
				{
					int dX = x - createSpiral.X;
					int dY = y - createSpiral.Y;

					theta = Math.Atan2(dY, dX);
					radius = MyMath.Pythagoras(dX, dY);
					distance = Math.Cos(theta - Math.PI * 0.25);
					// The radius grows by Int1 percent, scaled by cos² of the angle's offset from
					// 45°. With Int1 50 and radius 100, a pixel at 45° samples at 150, while one
					// at 135° has a distance of 0 and stays at 100.
					radius += info.Int1 * radius * distance * distance / 100;

					sX = createSpiral.X + radius * Math.Cos(theta);
					if (sX >= 0 && sX < w)
					{
						RGBOut[x, y, 0] = sX;
					}
					else
					{
						RGBOut[x, y, 0] = 0;
					}

					sY = createSpiral.Y + radius * Math.Sin(theta);
					// If either coordinate falls outside the image, both map entries are set to 0.
					if (sY >= 0 && sY < h && sX >= 0 && sX < w)
					{
						RGBOut[x, y, 1] = sY;
					}
					else
					{
						RGBOut[x, y, 1] = 0;
						RGBOut[x, y, 0] = 0;
					}
				}
			}
			return ApplyBrush(srcImg, Deform.OffsetFilterAntiAlias(srcImg, RGBOut, true));
		}
	}
}
