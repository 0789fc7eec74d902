/*
 * Five bitmap filters live here, each returning a new image built from the source. RandomImage
 * paints a background of two ring patterns from InsideCircles, warps it with Waves, and in its
 * partial-colour variant overlays a thresholded copy of the source. Its ring and wave filters are
 * created with random settings on the first Apply and kept, so later calls reuse the same colours,
 * counts and wave shape; only the ring width follows the new image size. InsideCircles draws
 * concentric rings or nested rectangles. FrameParty scatters shapes along the four edges of a
 * frame. Eraser lowers alpha inside a brush footprint in place, and SpotHealingBrush repaints
 * masked pixels from the colours of the pixels bordering the mask.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

using RenleZa;

namespace Velnefen
{
	public class RandomImage : Filter
	{
		InsideCircles insideCircles1;
		InsideCircles insideCircles2;
		Waves wave;

		public override void Init()
		{
			info = new FilterInfo(effectType, false, false, true, 
				new IntParameter(LanguageItem.SaturationChange, LanguageItem.Range_0_100), 
				new BoolParameter(LanguageItem.Reverse, false, LanguageItem.ReversePartialColor), 
				null, 
				new ColorParameter(Color.Black, LanguageItem.Color), 
				null);
		}

		public override void RandomValues()
		{
			info.RandomValues(rand);
			// Threshold level 0..100, second value 5..200, and a one-in-four chance of a third
			// value in 0..50, otherwise 0.
			info.Int1 = rand.Next(101);
			info.Int2 = 5 + rand.Next(196);
			info.Int3 = rand.Next(100) < 25 ? rand.Next(51) : 0;
			// Only the partial-colour variant randomises the reverse flag; other variants always
			// keep it false.
			info.Bool1 = (effectType == EffectType.RANDOMIMAGE_PARTIALCOLOR) ? rand.Next(2) == 0 : false;
		}

		public override IFilter Clone()
		{
			return info.Clone(new RandomImage(effectType));
		}

		public RandomImage(EffectType effectType)
		{
			this.effectType = effectType;

			Init();
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
			int width = srcImg.Width;
			int height = srcImg.Height;

			CheckColor(1);

			Bitmap target = null;
			Threshold threshold;
			if (effectType == EffectType.RANDOMIMAGE_PARTIALCOLOR)
			{
				// One of the two output colours is tpcColor, which the colour key further down
				// turns transparent, so Bool1 decides which side of the threshold shows Color1 and
				// which lets the background through.
				threshold = new Threshold((byte)info.Int1, 255, info.Bool1 ? tpcColor : info.Color1, info.Bool1 ? info.Color1 : tpcColor);
				target = threshold.Apply(srcImg);
				threshold.Dispose();
				threshold = null;
			}

			Bitmap img = MyImage.NewImage(srcImg, width, height);
			if (insideCircles1 == null)
			{
				Color color1 = ColorSpace.PMS.RandomColor(rand);
				Color color2 = ColorSpace.PMS.RandomColor(rand);

				int count = 4 + rand.Next(9);
				// The ring width is chosen so that count rings span half the diagonal, at most
				// 2000 px in total. Example: 800x600 with count 10 gives 1000 / 20 = 50 px.
				int size = (int)Math.Floor(Math.Min(MyMath.Pythagoras(width, height) / 2, 2000) / count);

				insideCircles1 = new InsideCircles(EffectType.INSIDECIRCLES, count, size, color1, color2);

				// Count can be 0 here; InsideCircles.Apply then returns an unchanged copy, so the
				// second pass adds nothing.
				count = rand.Next(9);
				insideCircles2 = new InsideCircles(EffectType.INSIDECIRCLES, count, size, ColorSpace.PMS.RandomColor(rand), ColorSpace.PMS.RandomColor(rand));
			}
			else
			{
				// Keeps the cached ring count and recomputes only the width with the same formula
				// as above, so the rings still fit a source image of a different size.
				insideCircles1.info.Int2 = (int)Math.Floor(Math.Min(Math.Sqrt(width * width + height * height) / 2, 2000) / insideCircles1.info.Int1);
				if (insideCircles2 != null)
				{
					insideCircles2.info.Int2 = insideCircles1.info.Int2;
				}
			}

			// The canvas starts in the first ring colour, so anything the rings leave uncovered
			// blends with the outermost ring.
			MyImage.Clear(img, insideCircles1.info.Color1);

			Bitmap bmp = insideCircles1.Apply(img);

			if (insideCircles2 != null)
			{
				insideCircles2.Apply(ref bmp);
			}

			if (wave == null)
			{
				// Wave sizes are scaled by the area ratio to 800x600; for 1600x1200 the factor is
				// sqrt(4) = 2, giving scaleX between 40 and 238.
				double size = Math.Sqrt((double)height * width / 800 / 600);
				int scaleX = (int)((20 + rand.Next(100)) * size);
				int scaleY = (int)((20 + rand.Next(100)) * size);
				int radX = (int)((200 + rand.Next(100)) * size);
				int radY = (int)((200 + rand.Next(100)) * size);
				wave = new Waves(scaleX, scaleY, radX, radY);
			}
		
			Bitmap result = wave.Apply(bmp);

			Utility.DisposeImage(ref img);
			Utility.DisposeImage(ref bmp);

			if (effectType == EffectType.RANDOMIMAGE_PARTIALCOLOR && target != null)
			{
				// The colour key hides every tpcColor pixel of the thresholded image, so only its
				// Color1 pixels are painted over the warped background.
				var attr = new ImageAttributes();
				attr.SetColorKey(tpcColor, tpcColor);
				var g = Graphics.FromImage(result);
				g.SmoothingMode = SmoothingMode.AntiAlias;
				g.DrawImage(target, new Rectangle(0, 0, width, height), 0, 0, width, height, GraphicsUnit.Pixel, attr);
				g.Dispose();
				g = null;
				attr.Dispose();
				attr = null;
				Utility.DisposeImage(ref target);
			}

			return ApplyBrush(srcImg, result);
		}
	}

	public class InsideCircles : Filter
	{
		public override void Init()
		{
			// Count defaults to 8 (1..100), width to 10 px (1..200); the ring (gradient) mode is
			// on by default only for the INSIDECIRCLES effect type.
			info = new FilterInfo(effectType, true, true, true,
				new IntParameter(LanguageItem.Count, 8, 1, 100, LanguageItem.empty, ""),
				new IntParameter(LanguageItem.Size, 10, 1, 200, LanguageItem.pixel, "px"),
				new BoolParameter(LanguageItem.Gradient, effectType == EffectType.INSIDECIRCLES, LanguageItem.RightSlope),
				null,
				new ColorParameter(Color.Black, LanguageItem.Color1), 
				new ColorParameter(Color.White, LanguageItem.Color2));
		}

		public override void RandomValues()
		{
			info.Int1 = 4 + rand.Next(7);
			info.Int2 = 2 + rand.Next(39);
			info.Color1 = ColorSpace.PMS.RandomColor(rand);
			info.Color2 = ColorSpace.PMS.GetLightColor(rand);
		}

		public override IFilter Clone()
		{
			return info.Clone(new InsideCircles(effectType));
		}

		public override int GetParamCount()
		{
			return 15;
		}

		/// <summary>
		/// Maps index 0..14 to counts 4..18 with narrower rings as the count grows: width 5 for
		/// 0..4, 4 for 5..9, 3 for 10..14.
		/// </summary>
		public override void SetParam(int index)
		{
			info.Int1 = 4 + index;

			if (index < 5)
			{
				info.Int2 = 5;
			}
			else if (index < 10)
			{
				info.Int2 = 4;
			}
			else
			{
				info.Int2 = 3;
			}

			info.Color1 = ColorSpace.PMS.RandomColor(rand);
			info.Color2 = ColorSpace.PMS.GetLightColor(rand);
		}

		public override string GetParamName(int language, int index)
		{
			// Every index returns the same name text.
			return info.Text12(language);
		}

		public InsideCircles(EffectType effectType)
		{
			this.effectType = effectType;
			Init();
		}

		public InsideCircles(EffectType effectType, int count, int width, Color color1, Color color2)
		{
			this.effectType = effectType;
			Init();

			info.Int1 = count;
			info.Int2 = width;
			info.Color1 = color1;
			info.Color2 = color2;
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
			int count = info.Int1;
			int width = info.Int2;

			// Patterns wider than 2000 px in total are refused; count 100 with width 25 (2500)
			// returns an unchanged copy.
			if (count * width > 2000)
			{
				return (Bitmap)srcImg.Clone();
			}

			Bitmap img = null;

			if (width == 0 || count == 0)
			{
				return (Bitmap)srcImg.Clone();
			}

			if (info.Bool1)
			{
				img = (Bitmap)srcImg.Clone();
			}
			else
			{
				// Rectangle mode grows the canvas by count*width on every side; a 100x80 source
				// with count 3 and width 10 gives 160x140 with the source placed at (30, 30).
				img = MyImage.NewImage(srcImg, srcImg.Width + 2 * count * width, srcImg.Height + 2 * count * width);
			}

			Graphics g = Graphics.FromImage(img);

			if (info.Bool1)
			{
				Pen pen = new Pen(info.Color1, width);

				// The ellipse box is a centred square whose side equals the diagonal, so the outer
				// ring passes through the image corners. For 800x600, dx = -100 and dy = -200;
				// ring 0 at width 10 gets a 990x990 box starting at (-95, -195).
				double maxSide = MyMath.Pythagoras(img.Width, img.Height);
				int dx = (int)(img.Width - maxSide) / 2;
				int dy = (int)(img.Height - maxSide) / 2;

				g.SmoothingMode = SmoothingMode.None;
				for (int i = 0; i < count; i++)
				{
					// The pen is centred on the path, so offsetting by half a width makes stroke i
					// cover exactly the band from i*width to (i+1)*width and neighbouring rings
					// meet without gaps.
					int d = i * width + width / 2;
					pen.Color = (i % 2 == 0) ? info.Color1 : info.Color2;
					g.DrawEllipse(pen, d + dx, d + dy, img.Width - 2 * (d + dx), img.Height - 2 * (d + dy));
				}

				// The same rings are drawn again with anti-aliasing, so their softened edges blend
				// over already painted ring colours.
				g.SmoothingMode = SmoothingMode.AntiAlias;
				for (int i = 0; i < count; i++)
				{
					int d = i * width + width / 2;
					pen.Color = (i % 2 == 0) ? info.Color1 : info.Color2;
					g.DrawEllipse(pen, d + dx, d + dy, img.Width - 2 * (d + dx), img.Height - 2 * (d + dy));
				}

				pen.Dispose();
				pen = null;
			}
			else
			{
				var brush = new SolidBrush(info.Color1);
				g.SmoothingMode = SmoothingMode.None;
				for (int i = 0; i < count; i++)
				{
					int x = i * width;
					brush.Color = (i % 2 == 0) ? info.Color1 : info.Color2;
					// Each rectangle is inset one width further than the last, leaving nested
					// bands of alternating colour before the source is drawn into the centre.
					g.FillRectangle(brush, x, x, img.Width - 2 * x, img.Height - 2 * x);
				}

				Rectangle rect = new Rectangle(count * width, count * width, srcImg.Width, srcImg.Height);
				MyImage.Clear(img, rect);
				g.DrawImage(srcImg, rect);

				brush.Dispose();
				brush = null;
			}

			g.Dispose();
			g = null;

			return ApplyBrush(srcImg, img);
		}
	}

	public class FrameParty : Filter
	{
		/// <summary>
		/// Border outline divisor: BorderWidth reports 51 minus this value, 51 means no outline,
		/// and InPos uses it to allow a small overlap between shapes.
		/// </summary>
		private int devider = 15;

		public ShapeType shapeType = ShapeType.FLOWER5;

		public FrameParty(EffectType effectType)
		{
			// Init resets the divisor to 15, so the constructors assign their own values only
			// after calling it.
			Init();
			this.effectType = effectType;
		}

		public FrameParty(EffectType effectType, ShapeType shapeType)
		{
			Init();
			this.effectType = effectType;
			this.shapeType = shapeType;
		}

		public FrameParty(EffectType effectType, ShapeType shapeType, int aDevider)
		{
			Init();
			this.effectType = effectType;
			this.shapeType = shapeType;
			this.devider = aDevider;
		}

		public int BorderWidth
		{
			get
			{
				return 51 - devider;
			}
			set
			{
				// Values of 51 and above are ignored; setting 36 stores a divisor of 15.
				if (value < 51)
				{
					devider = 51 - value;
				}
			}
		}

		const int MAX = 25;
		/// <summary>
		/// Positions along the current edge and sizes of the shapes already placed, reset before
		/// each edge and read by InPos to keep new shapes apart.
		/// </summary>
		int[] pos = new int[MAX];
		int[] width = new int[MAX];

		public override void Init()
		{
			frameWidth = 50;
			frameHeight = 50;
			info.Color1 = Color.White;
			info.Color2 = Color.Blue;
			frameShapeType = ShapeType.Rect;
			devider = 15;
		}

		public override IFilter Clone()
		{
			FrameParty m_Filter;
			m_Filter = new FrameParty(effectType, shapeType, devider);

			// The copy takes its settings through the saved text, so Open and Save must keep the
			// same field order. The frame shape is copied directly.
			string s = Save();
			m_Filter.Open(s);
			m_Filter.frameShapeType = frameShapeType;
			return m_Filter;
		}


		public override void Open(string file)
		{
			// Fields are read in the order Save writes them: divisor, frame width, frame height,
			// then both colours; shapeType is not stored.
			string[] split = filterIO.Split(file);
			int j = 0;
			devider = int.Parse(split[j++]);
			frameWidth = int.Parse(split[j++]);
			frameHeight = int.Parse(split[j++]);
			info.Color1 = filterIO.StringToColor(split[j++]);
			info.Color2 = filterIO.StringToColor(split[j++]);
		}

		public override string Save()
		{
			return filterIO.SaveInt3Color2(devider, frameWidth, frameHeight, info.Color1, info.Color2);
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
			int frameDeltaWidth, frameDeltaHeight;

			Bitmap img;

			if (effectType == EffectType.FRAMEANDART)
			{
				// For FRAMEANDART the canvas grows only by the amount the frame exceeds a quarter
				// of the source. With a 50 px frame, a 400 px wide source gives 0 and the frame
				// covers the image edges; a 120 px source gives 20, so the canvas is 40 px wider.
				frameDeltaWidth = Math.Max(0, frameWidth - srcImg.Width / 4);
				frameDeltaHeight = Math.Max(0, frameHeight - srcImg.Height / 4);
				img = MyImage.NewImage(srcImg, srcImg.Width + 2 * frameDeltaWidth, srcImg.Height + 2 * frameDeltaHeight);
			}
			else
			{
				frameDeltaWidth = 0;
				frameDeltaHeight = 0;
				img = MyImage.NewImage(srcImg, srcImg.Width + 2 * frameWidth, srcImg.Height + 2 * frameHeight);
			}

			Graphics g = Graphics.FromImage(img);

			g.Clear(info.Color1);
			var rect = new Rectangle(frameWidth, frameHeight, img.Width - 2 * frameWidth, img.Height - 2 * frameHeight);

			if (effectType == EffectType.FRAMEANDART)
			{
				if (frameShapeType == ShapeType.Rect)
				{
					// Reading the source from frameWidth - frameDelta keeps each canvas pixel
					// aligned with source pixel x - frameDelta.
					g.DrawImage(srcImg, rect, frameWidth - frameDeltaWidth, frameHeight - frameDeltaHeight, rect.Width, rect.Height, GraphicsUnit.Pixel);
				}
				else
				{
					g.SmoothingMode = SmoothingMode.AntiAlias;
					Bitmap bmp = null;

					TextureBrush brush;
					if (frameWidth == 0 && frameHeight == 0)
					{
						brush = new TextureBrush(srcImg);
					}
					else
					{
						// The texture is taken from a canvas-sized copy with the source already in
						// place, so texture coordinates line up with the rectangle the shape
						// fills.
						bmp = (Bitmap)img.Clone();
						Graphics g1 = Graphics.FromImage(bmp);
						g1.DrawImage(srcImg, rect, frameWidth - frameDeltaWidth, frameHeight - frameDeltaHeight, rect.Width, rect.Height, GraphicsUnit.Pixel);
						brush = new TextureBrush(bmp);
						g1.Dispose();
						g1 = null;
						Utility.DisposeImage(ref bmp);
					}

					if (frameShapeType == ShapeType.DIAMON)
					{
						// The DIAMON shape type is filled as an ellipse; every other
						// non-rectangular type uses ShapeProvider's polygon.
						g.FillEllipse(brush, rect);
					}
					else
					{
						PointF[] pt = ShapeProvider.GetShape(frameShapeType, rect, 0, false);
						g.FillPolygon(brush, pt, FillMode.Winding);
					}

					brush.Dispose();
					brush = null;
				}
			}
			else
			{
				DrawOrgImage(g, srcImg, img);
			}

			g.SmoothingMode = SmoothingMode.AntiAlias;
			var brush1 = new SolidBrush(Color.White);
			var texture = new TextureBrush(srcImg);
			// Outlines use the frame background colour.
			var pen = new Pen(info.Color1, 1);

			// Base shape size is half the frame width for rectangular frames and two thirds
			// otherwise; a 50 px frame gives 25 or 33.
			int asisScale = frameShapeType == ShapeType.Rect ? (frameWidth / 2) : (2 * frameWidth / 3);

			ClearPos();

			//LEFT
			for (int i = 0; i < MAX; i++)
			{
				// Shape size runs from asisScale up to asisScale + frameWidth - 1, capped at a
				// quarter of the canvas width; x starts in [-dw, 3*asisScale/2), so shapes
				// straddle the left edge.
				int dw = Math.Min(img.Width / 4, asisScale + rand.Next(frameWidth));
				int dx = -dw + rand.Next(3 * asisScale / 2 + dw);
				int y = -dw + rand.Next(img.Height);
				int angle = rand.Next(360);
				y = GetY(y, dw, img.Height, rand);
				// GetY returns -1000 when it cannot find a free place, which ends this edge early,
				// so fewer than 25 shapes may appear.
				if (y == -1000) break;
				pos[i] = y;
				width[i] = dw;

				if (effectType == EffectType.FRAMEANDART)
				{
					DrawShape(g, texture, pen, i, dx, y, dw, angle);
				}
				else
				{
					// FRAMEPARTY_COLOR picks a new random colour per shape; other non-art types
					// all use Color2.
					brush1.Color = (effectType == EffectType.FRAMEPARTY_COLOR) ? ColorSpace.PMS.RandomColor(rand) : info.Color2;
					DrawShape(g, brush1, pen, i, dx, y, dw, angle);
				}
			}

			ClearPos();

			//RIGHT
			for (int i = 0; i < MAX; i++)
			{
				int dw = Math.Min(img.Width / 4, asisScale + rand.Next(frameWidth));
				// Mirrors the left edge: x starts at the inner side of the right frame band.
				int dx = img.Width - frameWidth - dw + rand.Next(3 * asisScale / 2 + dw);
				int y = -dw + rand.Next(img.Height);
				int angle = rand.Next(360);
				y = GetY(y, dw, img.Height, rand);
				if (y == -1000) break;
				pos[i] = y;
				width[i] = dw;

				if (effectType == EffectType.FRAMEANDART)
				{
					DrawShape(g, texture, pen, i, dx, y, dw, angle);
				}
				else
				{
					brush1.Color = (effectType == EffectType.FRAMEPARTY_COLOR) ? ColorSpace.PMS.RandomColor(rand) : info.Color2;
					DrawShape(g, brush1, pen, i, dx, y, dw, angle);
				}
			}

			ClearPos();

			//TOP
			for (int i = 0; i < MAX; i++)
			{
				int dw = Math.Min(img.Height / 4, asisScale + rand.Next(frameHeight));
				int dx = frameWidth + rand.Next(img.Width - frameWidth);
				int y = -dw + rand.Next(3 * asisScale / 2 + dw);
				int angle = rand.Next(360);
				// Top and bottom edges reuse the same spacing search along the width instead of
				// the height.
				dx = GetY(dx, dw, img.Width, rand);
				if (dx == -1000) break;
				pos[i] = dx;
				width[i] = dw;

				if (effectType == EffectType.FRAMEANDART)
				{
					DrawShape(g, texture, pen, i, dx, y, dw, angle);
				}
				else
				{
					brush1.Color = (effectType == EffectType.FRAMEPARTY_COLOR) ? ColorSpace.PMS.RandomColor(rand) : info.Color2;
					DrawShape(g, brush1, pen, i, dx, y, dw, angle);
				}
			}

			ClearPos();

			//BOTTOM
			for (int i = 0; i < MAX; i++)
			{
				int dw = Math.Min(img.Height / 4, asisScale + rand.Next(frameHeight));
				int dx = frameWidth + rand.Next(img.Width - frameWidth);
				int y = img.Height - frameHeight - dw + rand.Next(3 * asisScale / 2 + dw);
				int angle = rand.Next(360);
				dx = GetY(dx, dw, img.Width, rand);
				if (dx == -1000) break;
				pos[i] = dx;
				width[i] = dw;

				if (effectType == EffectType.FRAMEANDART)
				{
					DrawShape(g, texture, pen, i, dx, y, dw, angle);
				}
				else
				{
					brush1.Color = (effectType == EffectType.FRAMEPARTY_COLOR) ? ColorSpace.PMS.RandomColor(rand) : info.Color2;
					DrawShape(g, brush1, pen, i, dx, y, dw, angle);
				}
			}

			texture.Dispose();
			g.Dispose();
			g = null;

			return ApplyBrush(srcImg, img);
		}

		private void DrawShape(Graphics g, Brush brush, Pen pen, int i, int x, int y, int w, int a)
		{
			PointF[] pt = ShapeProvider.GetShape(shapeType, x, y, w, w, a, true);
			g.FillPolygon(brush, pt, FillMode.Winding);

			// A divisor of 51 (border width 0) draws fill only; otherwise the outline is w /
			// devider pixels wide, at least 1.
			if (devider == 51)
			{
				return;
			}

			if (devider != 0)
			{
				pen.Width = Math.Max(1, w / devider);
				g.DrawPolygon(pen, pt);
			}
		}

		private int GetY(int y, int w, int h, Random rand)
		{
			int n = 0;
			// Keeps drawing new random positions while the current one overlaps a placed shape;
			// after 100 draws it gives up with -1000. A first position that does not overlap is
			// returned as is.
			for (; InPos(y, w) && n < 100; y = -w + rand.Next(h), n++)
			{
			}

			if (n == 100)
			{
				return -1000;
			}

			return y;
		}

		private void ClearPos()
		{
			for (int i = 0; i < pos.Length; i++)
			{
				// Empty slots hold -1000 with width 0, so they match only coordinates at or below
				// -1000.
				pos[i] = -1000;
				width[i] = 0;
			}
		}

		private bool InPos(int y, int w)
		{
			for (int i = 0; i < pos.Length; i++)
			{
				// Two shapes clash when either start lies within the other's span less w/devider
				// of slack; with w = 60 and divisor 15 they may overlap by 4 px.
				if ((y <= pos[i]) && (y + w - w / devider >= pos[i]))
				{
					return true;
				}

				if ((pos[i] <= y) && (pos[i] + width[i] - width[i] / devider >= y))
				{
					return true;
				}
			}
			return false;
		}
	}

	public class Eraser : BasicBrush
	{
		public override void Init()
		{
		}

		public override IFilter Clone()
		{
			return new Eraser(effectType, this.Ellipse, this.Hardness, this.Tolerance, this.StartColor, this.FillSize);
		}

		/// <summary>
		/// Nothing is persisted: Open ignores its input and Save returns an empty string.
		/// </summary>
		public override void Open(string file)
		{
		}

		public override string Save()
		{
			return "";
		}

		public Eraser(EffectType effectType, bool e, int h, int t, Color c, Rectangle fillSize)
			: base(e, h, t, c)

		{
			Init();
			this.effectType = effectType;
			this.FillSize = fillSize;
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
			// The one-argument Apply leaves the image unchanged; erasing happens in the
			// two-argument overload, which edits srcImg in place.
			return (Bitmap)srcImg.Clone();
		}

		public override unsafe void Apply(Bitmap srcImg, Bitmap orgImg)
		{
			if (!start)
			{
				return;
			}

			int sz = size.Width;
			int cx = size.X;
			int cy = size.Y;

			// A single-pixel brush caps alpha at hardness percent of 255; hardness 40 gives at
			// most 102.
			if (sz == 1)
			{
				Color clr1 = Utility.GetPixel(srcImg, cx, cy);
				Utility.SetPixel(srcImg, cx, cy, Color.FromArgb(Math.Min((int)clr1.A, hardness * 255 / 100), clr1.R, clr1.G, clr1.B));
				return;
			}

			if (ellipse)
			{
				sz = sz + 1;
			}

			double radius = sz / 2.0;
			double square = radius * radius;

			// In 32bppArgb memory each pixel is stored as blue, green, red, alpha, which the
			// offsets 0..3 below follow.
			BitmapData data = srcImg.LockBits(new Rectangle(0, 0, srcImg.Width, srcImg.Height),
				 ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			byte* pointer = (byte*)data.Scan0.ToPointer();

			for (int y = 0; y < sz; y++)
			{
				if (cy + y < 0 || cy + y >= srcImg.Height) continue;

				double dy = (y - radius);
				dy = dy * dy;

				for (int x = 0; x < sz; x++)
				{
					if (cx + x < 0 || cx + x >= srcImg.Width) continue;

					byte* argbval = pointer + data.Stride * (cy + y) + (cx + x) * 4;

					// Pixels that are already fully transparent are skipped.
					if (*(argbval + 3) == 0) continue;

					if (effectType == EffectType.ERASER_COLOR)
					{
						// ERASER_COLOR only touches pixels whose every channel lies within
						// tolerance of the target colour.
						if (!(*(argbval + 2) >= (color.R - tolerance)
							 && *(argbval + 2) <= (color.R + tolerance)
							 && *(argbval + 1) >= (color.G - tolerance)
							 && *(argbval + 1) <= (color.G + tolerance)
							 && *(argbval + 0) >= (color.B - tolerance)
							 && *(argbval + 0) <= (color.B + tolerance)))
						{
							continue;
						}
					}

					if (ellipse)
					{
						double dx = (x - radius);
						dx = dx * dx;
						double sq = dx + dy;
						if (sq < square)
						{
							byte v = 1;

							// Inside the circle, pixels nearer than lm keep alpha 1 and alpha
							// ramps up toward 255 at the rim. Example: size 20 becomes 21, radius
							// 10.5, square 110.25; hardness 50 gives lm 55, and sq = 82 yields 255
							// * 27 / 55.25 = 124. Alpha is only ever lowered and never reaches 0
							// on this path.
							int lm = (int)(square * hardness / 100.0);
							if (sq >= lm)
							{
								v = (byte)Math.Max(1.0, (255 * (sq - lm) / (square - lm)));
							}

							if (v < *(argbval + 3))
							{
								*(argbval + 3) = v;
							}
						}

						continue;
					}

					// A square brush at full hardness sets the whole square to alpha 1.
					if (hardness == 100)
					{
						*(argbval + 3) = 1;
						continue;
					}

					// Otherwise alpha grows with the larger of the x and y distances from the
					// centre: 0 at the centre and about 255 * (100 - hardness) / 100 at the edge,
					// e.g. 127 for hardness 50.
					byte a = (byte)(Math.Max(Math.Abs(x - radius), Math.Abs(y - radius)) * 255 * (100 - hardness) / 100.0 / radius);
					if (a >= *(argbval + 3))
					{
						continue;
					}

					*(argbval + 3) = a;
				}
			}

			srcImg.UnlockBits(data);
		}
	}

	public class SpotHealingBrush : Filter
	{
		Bitmap mskImg;

		public override void Init()
		{
			effectType = EffectType.SpotHealingBrush;
			info = new FilterInfo(effectType, false, false, true,
				new IntParameter(LanguageItem.Level, 75, 0, 100, LanguageItem.percent, ""));
		}

		public override IFilter Clone()
		{
			return info.Clone(new SpotHealingBrush());
		}

		public SpotHealingBrush()
		{
			Init();
		}

		public Bitmap MaskImage
		{
			set
			{
				// The mask must match the source size; Apply returns an unchanged copy otherwise.
				// Pixels whose mask red channel is 255 are kept and used as samples, all others
				// are repainted.
				mskImg = value;
			}
		}

		public unsafe override Bitmap Apply(Bitmap srcImg)
		{
			if (mskImg == null || mskImg.Width != srcImg.Width || mskImg.Height != srcImg.Height)
			{
				return (Bitmap)srcImg.Clone();
			}

			int w = srcImg.Width;
			int h = srcImg.Height;

			Bitmap img = (Bitmap)srcImg.Clone();

			BitmapData orgData = img.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			BitmapData mskData = mskImg.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

			int orgStride = orgData.Stride - w * 4;

			byte* pointer = (byte*)orgData.Scan0.ToPointer();
			byte* org = pointer;
			byte* msk = (byte*)mskData.Scan0.ToPointer();

			var positions = new List<Point>();

			// Each pixel is checked at most once as a neighbour, so positions holds every kept
			// pixel that borders a repainted one exactly once.
			var has = new bool[w, h];
			var offset = new int[] { -1, 0, 1 };
			for (int y = 0; y < h; y++, org += orgStride, msk += orgStride)
			{
				for (int x = 0; x < w; x++, org += 4, msk += 4)
				{
					if (msk[2] == 255)
					{
						continue;
					}

					for(int i = 0; i < 3; i++)
					{
						for (int j = 0; j < 3; j++)
						{
							int X = x + offset[i];
							int Y = y + offset[j];
							if (X == x && Y == y)
							{
								continue;
							}

							if (X < 0 || X >= w || Y < 0 || Y >= h)
							{
								continue;
							}

							if (has[X, Y])
							{
								continue;
							}
							
							has[X, Y] = true;
							byte* pmsk = (byte*)mskData.Scan0.ToPointer();
							pmsk += Y * mskData.Stride + 4 * X;
							if (pmsk[2] == 255)
							{
								positions.Add(new Point { X = X, Y = Y });
							}
						}
					}
				}
			}

			int count = positions.Count;
			// Without border samples there is nothing to blend from, so the copy is returned
			// unchanged.
			if (count == 0)
			{
				img.UnlockBits(orgData);
				mskImg.UnlockBits(mskData);
				return img;
			}

			// Sample colours are copied before the second pass, so repainted pixels never feed
			// back into the estimate.
			double[] R = new double[count];
			double[] G = new double[count];
			double[] B = new double[count];

			double tsR = 0;
			double tsG = 0;
			double tsB = 0;
			double tsC = 0;

			for (int i = 0; i < count; i++)
			{
				byte* tmp = pointer;
				byte* p = tmp + positions[i].Y * orgData.Stride + 4 * positions[i].X;
				R[i] = p[2];
				G[i] = p[1];
				B[i] = p[0];

				tsR += p[2];
				tsG += p[1];
				tsB += p[0];
			}

			tsR /= count;
			tsG /= count;
			tsB /= count;

			org = pointer;
			msk = (byte*)mskData.Scan0.ToPointer();

			for (int y = 0; y < h; y++)
			{
				for (int x = 0; x < w; x++, org += 4, msk += 4)
				{
					if (msk[2] == 255)
					{
						continue;
					}

					tsR = tsG = tsB = 0;

					double p = 0;

					tsC = 0;

					double maxr = 100000;
					for (int i = 0; i < count; i++)
					{
						var dx = Math.Abs(positions[i].X - x);
						var dy = Math.Abs(positions[i].Y - y);

						var r = dx * dx + dy * dy;
						if (r < maxr)
						{
							maxr = r;
						}

						// Weight is |dx - dy| divided by the squared distance cubed. Samples on an
						// exact diagonal get zero weight and are skipped; r is never 0 because
						// samples and repainted pixels differ in the mask.
						p = Math.Abs(dx - dy);
						p = p / r / r / r;

						if (p <= 0)
						{
							continue;
						}

						tsR += R[i] * p;
						tsG += G[i] * p;
						tsB += B[i] * p;

						tsC += p;
					}

					if (tsC > 0)
					{
						var cr = org[2];
						var cg = org[1];
						var cb = org[0];

						var rcr = tsR / tsC;
						var rcg = tsG / tsC;
						var rcb = tsB / tsC;

						// The estimate is pulled toward the current colour when the nearest sample
						// is close: nearest squared distance 1 gives (estimate + 5 * current) / 6,
						// while 100 gives mostly the estimate.
						rcr = (maxr * rcr + 5 * cr) / (maxr + 5);
						rcg = (maxr * rcg + 5 * cg) / (maxr + 5);
						rcb = (maxr * rcb + 5 * cb) / (maxr + 5);

						var dcr = Math.Abs(cr - rcr);
						var dcg = Math.Abs(cg - rcg);
						var dcb = Math.Abs(cb - rcb);

						var n = 6.93;
						// The mix leans further toward the estimate as the colour difference
						// grows. Example: level 75 and distance 40 give m = 30, so the result is
						// 30 / 36.93, about 81 % estimate.
						var m = info.Int1 / 100.0 * Math.Sqrt(dcr * dcr + dcg * dcg + dcb * dcb);

						tsC = n + m;

						org[2] = (byte)((n * cr + m * rcr) / tsC);
						org[1] = (byte)((n * cg + m * rcg) / tsC);
						org[0] = (byte)((n * cb + m * rcb) / tsC);
					}
				}

				org += orgStride;
				msk += orgStride;
			}

			img.UnlockBits(orgData);
			mskImg.UnlockBits(mskData);

			return img;
		}
	}
}
