/*
 * Applies a radial grow or shrink to a deformation map under a freehand deform brush, then passes
 * the new map to Deform for rendering. Bulge builds a fresh map the size of srcImg, reading defmap
 * at offset X, Y. Inside a circle around the region's center, each pixel samples defmap at a
 * radially scaled position. Outside that circle, the defmap value is copied unchanged.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using RenleZa;

namespace Velnefen
{
	public class LiquifyGrow : Filter
	{
		public override void Init()
		{
			effectType = EffectType.LiquifyGrow;
			info = new FilterInfo(effectType, false, false, true,
				new IntParameter(LanguageItem.Amount, 10, 0, 100, LanguageItem.PercentageToolTip),
				new BoolParameter(LanguageItem.Reverse, true, LanguageItem.ReverseToolTip));
		}

		public override IFilter Clone()
		{
			LiquifyGrow grow = new LiquifyGrow();
			return info.Clone(grow);
		}

		public override EffectBrushType GetEffectBrushType()
		{
			return EffectBrushType.DeformFreeHand;
		}

		public LiquifyGrow()
			: base()
		{
			Init();
		}

		public Bitmap Bulge(Bitmap srcImg, Bitmap orgImg, double[,,] defmap, int X, int Y)
		{
			int w = srcImg.Width, h = srcImg.Height;
			double[,,] newmap = new double[w, h, 2];
			double x, y;
			double xc = (double)w / 2;
			double yc = (double)h / 2;
			// The circle's radius is half the shorter side, so a 100x60 region gives 30.
			double smallrad = Math.Min(xc, yc);
			// Int1 becomes a fraction and is negated when Bool1 is set, so Int1 10 gives mag 0.1,
			// or -0.1 with Bool1.
			double mag = info.Bool1 ? -(double)info.Int1 / 100 : (double)info.Int1 / 100;
			int wx = defmap.GetLength(0);
			int hy = defmap.GetLength(1);

			if (X < 0) X = 0;
			if (Y < 0) Y = 0;
			for (int nx = 0; nx < w; nx++)
			{
				double ncx = nx - xc;
				for (int ny = 0; ny < h; ny++)
				{
					double ncy = ny - yc;
					double distance = MyMath.Pythagoras(ncx, ncy);
					double fraction = 1 - distance / smallrad;
					if (fraction > 0)
					{
						// A positive mag pulls multfactor below 1, so the pixel samples a point
						// nearer the center. For example, mag 0.1 at half radius (fraction 0.5)
						// gives 0.975. A negative mag samples farther out, and the effect fades to
						// nothing at the circle's edge.
						double multfactor = 1 - mag * fraction * fraction;
						double[] point = Deform.ClampBilinear(X + xc + ncx * multfactor, Y + yc + ncy * multfactor, defmap, wx, hy);
						x = point[0];
						y = point[1];
					}
					else
					{
						x = defmap[X + nx, Y + ny, 0];
						y = defmap[X + nx, Y + ny, 1];
					}
					// Clamping keeps every stored coordinate inside defmap, within 0..wx-1 and
					// 0..hy-1.
					if (x < 0) x = 0;
					if (y < 0) y = 0;
					if (x >= wx) x = wx - 1;
					if (y >= hy) y = hy - 1;
					newmap[nx, ny, 0] = x;
					newmap[nx, ny, 1] = y;
				}
			}
			return Deform.UpdateMapAndDeform(srcImg, orgImg, defmap, X, Y, newmap);
		}
	}
}
