/*
 * Builds a two-part effect: the image is passed through a secondary filter, a black-and-white
 * pattern is drawn at an angle in one of five shapes, and the two are combined. The filter is
 * grayscale by default, or one looked up by brush type when online. The pattern is given to
 * MyImage.MakeTransparent together with the source. It is then drawn over the filtered image with
 * a drop shadow beneath it, before the brush blend.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;
using RenleZa;

namespace PopArtLibrary
{
	public class FadeToEffect : Filter
	{
		public FadeToEffect()
		{
			Init();
		}

		public override IFilter Clone()
		{
			return Clone(new FadeToEffect());
		}
		//---------------------------------------------------------------

		public override int GetParamCount()
		{
			return 40;
		}

		public override int GetParamMainIndex()
		{
			return 32;
		}

		/// <summary>
		/// Forty presets: index % 8 picks the angle in 45-degree steps, and index / 8 picks the
		/// shape in List2. For example, index 19 gives 135 degrees and shape 2.
		/// </summary>
		public override void SetParam(int index)
		{
			info.Int1 = 40;

			info.Int2 = (45 * (index % 8));

			info.Int3 = 80;
			info.Bool1 = false;
			info.List2 = index / 8;
		}

		/// <summary>
		/// Goes through SetParam, so asking for a preset's name also loads that preset into info.
		/// </summary>
		public override string GetParamName(int language, int index)
		{
			SetParam(index);
			return info.TextInt1(language, 2);
		}
		//---------------------------------------------------------------

		DropShadow dropShadow = new DropShadow();

		IFilter filter = new Grayscale();
		public IFilter Filter
		{
			get { return filter; }
			set { filter = value; }
		}

		EffectType[] et = LP.BrushEffectTypes();

		//---------------------------------------------------------------

		public override Bitmap Apply(Bitmap srcImg)
		{
			// Online, the filter is replaced by the one for brush type List3, and if none exists a
			// copy of the source is returned.
			if (isOnline)
			{
				FilterCollection filterCollection = new FilterCollection();
				filter = filterCollection.GetFilter(et[info.List3]);
				if (filter == null)  return (Bitmap)srcImg.Clone();

				filter.IsOnline(true);
				filter.ServerPath(serverPath);
			}
			// Bool1 or a missing filter skips filtering, and the resize keeps the result the same
			// size as srcImg for the drawing below.
			Bitmap outImg = ((info.Bool1) || (filter == null)) ? MyImage.NewImage(srcImg) : filter.Apply(srcImg);
			if ((outImg.Width != srcImg.Width) || (outImg.Height != srcImg.Height))
				new Resize(srcImg.Width, srcImg.Height, InterpolationMode.Bicubic).Apply(ref outImg);


			//----------------------------------------------------

			Bitmap imPattern = MyImage.NewImage(outImg, Color.White);

			int width = outImg.Width;
			int height = outImg.Height;
			int size = Math.Max(1, Math.Min(width, height));
			float radius = MyMath.Pythagoras(width, height);


			Graphics gPattern = Graphics.FromImage(imPattern);
			gPattern.SmoothingMode = SmoothingMode.AntiAlias;


			int angle = -info.Int2;
			double newAngle = angle * System.Math.PI / 180;
			Matrix semiTraMatrix = new Matrix();

			//---------------------------------------------------
			if (info.List2 <= 2)
			{
				// Shapes 0 to 2 begin with a black band across the rotated square. The band is
				// Int1 percent of radius deep for shape 0, and half of radius for shapes 1 and 2.
				semiTraMatrix.RotateAt(angle, new PointF(width / 2, height / 2));
				gPattern.Transform = semiTraMatrix;

				float aa = (info.List2 > 0) ? radius / 2 : info.Int1 * radius / 100;
				gPattern.FillRectangle(Brushes.Black, (width - radius) / 2, (height - radius) / 2, radius, aa);
			}

			//---------------------------------------------------
			if (info.List2 > 0)
			{
				// Any exception in this block is discarded, leaving whatever part of the pattern
				// was already drawn.
				try
				{
					//------------------------------
					RectangleF rect = new RectangleF(0, 0, width, height);
					PointF p0 = new PointF(width / 2f, height / 2f);
					PointF p1 = new PointF(p0.X + radius * (float)System.Math.Cos(newAngle), p0.Y + radius * (float)System.Math.Sin(newAngle));

					// LineIntercept gives where the line through the centre along the angle meets
					// the image border, and a null result leaves the pattern as it is.
					PointF[] p2 = MyMath.LineIntercept(rect, p0, p1);
					if (p2 != null)
					{
						gPattern.ResetTransform();

						float radi2 = MyMath.Pythagoras(p2[0].X - p2[1].X, p2[0].Y - p2[1].Y);
						float aa = info.Int1 * radi2 / 200;
						// bb is the diameter of a circle cutting a chord radi2 long with a bulge
						// of aa. With Int1 40 and radi2 100, aa is 20 and bb is 20 + 10000 / 80 =
						// 145.
						float bb = aa + radi2 * radi2 / (4 * aa);


						//------------------------------
						if ((info.List2 == 1) || (info.List2 == 2))
						{
							semiTraMatrix.Reset();
							semiTraMatrix.Translate(p0.X, p0.Y);
							semiTraMatrix.Rotate(angle);
							gPattern.Transform = semiTraMatrix;
							// In a frame centred on the image and rotated by the angle, shape 1
							// cuts a white arc into the black half. Shape 2 instead adds a black
							// arc reaching past the centre line.
							if (info.List2 == 1)  gPattern.FillEllipse(Brushes.White, -bb / 2, -aa, bb, bb);
							else  gPattern.FillEllipse(Brushes.Black, -bb / 2, aa - bb, bb, bb);
						}
						//------------------------------
						if ((info.List2 == 3) || (info.List2 == 4))
						{
							// Shapes 3 and 4 join the two intercepts through both midpoints,
							// pushed to opposite sides by half the bulge. They are joined by
							// straight segments for shape 3 or by a curve for shape 4.
							aa /= 2;
							float x1 = -aa * (float)System.Math.Sin(newAngle);
							float y1 = aa * (float)System.Math.Cos(newAngle);
							PointF[] ppS = new PointF[4];
							ppS[0] = p2[0];

							ppS[1] = new PointF((p0.X + p2[0].X) / 2 + x1, (p0.Y + p2[0].Y) / 2 + y1);
							ppS[2] = new PointF((p0.X + p2[1].X) / 2 - x1, (p0.Y + p2[1].Y) / 2 - y1);

							ppS[3] = p2[1];

							Pen blackPen = new Pen(Color.Black, 3);
							blackPen.StartCap = blackPen.EndCap = LineCap.Round;
							if (info.List2 == 3)  gPattern.DrawLines(blackPen, ppS);
							else  gPattern.DrawCurve(blackPen, ppS, 0.5f);
							blackPen.Dispose();
							blackPen = null;

							// The seed lies 5 pixels from the centre, on the side opposite the
							// (x1, y1) offset, so the fill blackens the area on that side of the
							// drawn line.
							Point pSeed = new Point((int)(p0.X + 5 * System.Math.Sin(newAngle)),
																 (int)(p0.Y - 5 * System.Math.Cos(newAngle)));
							PaintBucket paintBucket = new PaintBucket(pSeed, Color.Black,
																					 FloodModeType.PixelColor, 254, false, true);
							paintBucket.Apply(ref imPattern);
						}
					}
				}
				catch
				{
				}
			}
			//---------------------------------------------------
			MyImage.MakeTransparent(srcImg, imPattern);


			gPattern.Dispose(); gPattern = null;

			//----------------------------------------------------

			int dShadow = info.Int3 + size / 20;
			// These use integer divisions: with Int3 80 and size 400, dShadow is 100 and lenght is
			// 3 + 5 + 2 = 10. The offset points across the angle, giving (0, 10) at angle 0.
			float lenght = 3 + dShadow / 20 + size / 200;
			dropShadow.info.Int1 = (int)(-lenght * System.Math.Sin(newAngle));
			dropShadow.info.Int2 = (int)(lenght * System.Math.Cos(newAngle));
			dropShadow.info.Int3 = dShadow;


			// The origin is read before Apply, and drawing the shadow at its negative aligns it
			// with the pattern drawn on top.
			Point start = dropShadow.OrgImagePosition(imPattern);
			Bitmap imPatternD = dropShadow.Apply(imPattern);

			Graphics gOut = Graphics.FromImage(outImg);
			gOut.DrawImage(imPatternD, -start.X, -start.Y);
			gOut.DrawImage(imPattern, 0, 0);
			gOut.Dispose(); gOut = null;


			Utility.DisposeImage(ref imPattern);
			Utility.DisposeImage(ref imPatternD);


			return ApplyBrush(srcImg, outImg);
		}
		//---------------------------------------------------------------
	}
}
