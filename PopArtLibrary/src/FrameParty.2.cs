/*
 * Enlarges the image with a border filled with Color1 and places the source inside it, then
 * scatters up to 25 rotated shapes along each of the four edges. For Collage_hart the source is
 * drawn directly, optionally clipped to frameShapeType, and the shapes are textured with the
 * source. Other types use DrawOrgImage and fill the shapes with random PMS colours (CollagePunk)
 * or Color2. Along each edge, pos/width record the intervals already used, and GetY/InPos redraw
 * positions to avoid overlaps. ClearPos resets them before each edge. Int1 selects the shape, and
 * Int2 stores BorderWidth inverted, which controls both the outline width and the allowed overlap.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using RenleZa;

namespace PopArtLibrary
{
	public class FrameParty : Filter
	{
		/// <summary>
		/// Setting 10 stores 41 in Int2, and reading it back gives 10; values of 51 or more are
		/// ignored.
		/// </summary>
		public int BorderWidth
		{
			get { return 51 - info.Int2; }
			set
			{
				if (value < 51)
				{
					info.Int2 = 51 - value;
				}
			}
		}

		/// <summary>
		/// Caps the shapes per edge and sizes the interval arrays used for the edge being filled.
		/// </summary>
		private const int MAX = 25;
		private int[] pos = new int[MAX];
		private int[] width = new int[MAX];

		public override void Init()
		{
			info.Initialize(effectType, false, true, true,
				new IntParameter[] {
					new IntParameter(LT.shape, 67, 0, Enum.GetNames(typeof(ShapeType)).Length - 1, LT.shape_hint),
					new IntParameter(LT.shape, 15, 1, 1000, LT.width)
				},
				new ColorParameter[] {
					new ColorParameter(LT.picFrame, Color.White, LT.framearoundpicture, true),
					new ColorParameter(LT.partyPics, Color.Blue, LT.partypics, true)	
				});

			frameWidth = 50;
			frameHeight = 50;
			frameShapeType = ShapeType.Box;
		}

		public FrameParty(EffectType effectType)
		{
			this.effectType = effectType;
			Init();
		}

		public override IFilter Clone()
		{
			return Clone(new FrameParty(effectType));
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
			
			int lrw, lrh;
			Bitmap framed;
			if (this.effectType == EffectType.Collage_hart)
			{
				// The canvas grows only by the amount the frame exceeds a quarter of the image.
				// For example, width 400 with frameWidth 50 gives lrw 0, so the canvas keeps its
				// size and the border covers the image's outer band.
				lrw = Math.Max(0, frameWidth - srcImg.Width / 4);
				lrh = Math.Max(0, frameHeight - srcImg.Height / 4);
				framed = MyImage.NewImage(srcImg, srcImg.Width + 2 * lrw, srcImg.Height + 2 * lrh);
			}
			else
			{
				lrw = 0;
				lrh = 0;
				framed = MyImage.NewImage(srcImg, srcImg.Width + 2 * frameWidth, srcImg.Height + 2 * frameHeight);
			}

			Graphics g1 = Graphics.FromImage(framed);
			g1.Clear(info.Color1);
			// r is the area inside the frame; the source offset frameWidth - lrw skips the part of
			// the image hidden under the border.
			Rectangle r = new Rectangle(
				frameWidth, frameHeight, framed.Width - 2 * frameWidth, framed.Height - 2 * frameHeight);
			if (this.effectType == EffectType.Collage_hart)
			{
				if (frameShapeType == ShapeType.Box)
				{
					g1.DrawImage(
						srcImg, r, frameWidth - lrw, frameHeight - lrh, r.Width, r.Height, GraphicsUnit.Pixel);
				}
				else
				{
					g1.SmoothingMode = SmoothingMode.AntiAlias;
					TextureBrush tb;
					Bitmap b = null;
					// With a nonzero frame, the texture comes from a copy of the canvas with the
					// image drawn at r, so the brush's texture lines up with canvas coordinates
					// when filling the shape path.
					if (frameWidth == 0 && frameHeight == 0)
					{
						tb = new TextureBrush(srcImg);
					}
					else
					{
						b = (Bitmap)framed.Clone();
						Graphics g = Graphics.FromImage(b);
						g.DrawImage(srcImg, r, frameWidth - lrw, frameHeight - lrh, r.Width, r.Height, GraphicsUnit.Pixel);
						tb = new TextureBrush(b);
						g.Dispose();
						g = null;
						Utility.DisposeImage(ref b);
					}
					using (GraphicsPath gp = ShapeProvider.GetGraphicsPath(frameShapeType, r, 0, false))
					{
						g1.FillPath(tb, gp);
					}
					tb.Dispose();
					tb = null;
				}
			}
			else
			{
				DrawOrgImage(g1, srcImg, framed);

			}
			g1.SmoothingMode = SmoothingMode.AntiAlias;
			using (SolidBrush brush = new SolidBrush(Color.White))
			using (TextureBrush tb = new TextureBrush(srcImg))
			using (Pen pen = new Pen(info.Color1, 1))
			{
				// Base shape size: half the frame width for boxes, two thirds otherwise;
				// frameWidth 50 gives 25 or 33.
				int W = frameShapeType == ShapeType.Box ? frameWidth / 2 : 2 * frameWidth / 3;
				// Left edge: x spans from -w to about 3W/2, and y, the coordinate checked for
				// overlap, spans the height.
				ClearPos();
				for(int i = 0; i < MAX; ++i)
				{
					// Each shape is capped at a quarter of the canvas width.
					int w = Math.Min(framed.Width / 4, W + Utility.Rand(rand, frameWidth));
					int x = -w + Utility.Rand(rand, 3 * W / 2 + w);
					int y = -w + Utility.Rand(rand, framed.Height);
					int a = Utility.Rand(rand, 360);
					
					y = GetY(y, w, framed.Height, rand);
					// After 100 failed tries, GetY returns -1000, which ends this edge early with
					// fewer than MAX shapes.
					if (y == -1000)
					{
						break;
					}
					
					pos[i] = y;
					width[i] = w;
					if(this.effectType == EffectType.Collage_hart)
					{
						DrawShape(g1, tb, pen, i, x, y, w, a);
					}
					else
					{
						brush.Color = this.effectType == EffectType.CollagePunk ? ColorSpace.PMS.RandomColor(rand, false) : info.Color2;
						DrawShape(g1, brush, pen, i, x, y, w, a);
					}
				}

				// The right edge mirrors the left, with x starting near framed.Width - frameWidth
				// - w.
				ClearPos();
				for (int i = 0; i < MAX; ++i)
				{
					int w = Math.Min(framed.Width / 4, W + Utility.Rand(rand, frameWidth));
					int x = framed.Width - frameWidth - w + Utility.Rand(rand, 3 * W / 2 + w);
					int y = -w + Utility.Rand(rand, framed.Height);
					int a = Utility.Rand(rand, 360);

					y = GetY(y, w, framed.Height, rand);
					if (y == -1000)
					{
						break;
					}

					pos[i] = y;
					width[i] = w;
					if (this.effectType == EffectType.Collage_hart)
					{
						DrawShape(g1, tb, pen, i, x, y, w, a);
					}
					else
					{
						brush.Color = this.effectType == EffectType.CollagePunk ? ColorSpace.PMS.RandomColor(rand, false) : info.Color2;
						DrawShape(g1, brush, pen, i, x, y, w, a);
					}
				}

				// Top edge: the roles swap, so x is the coordinate spread along the edge and
				// checked for overlap against the canvas width.
				ClearPos();
				for (int i = 0; i < MAX; ++i)
				{
					int w = Math.Min(framed.Height / 4, W + Utility.Rand(rand, frameHeight));
					int x = frameWidth + Utility.Rand(rand, framed.Width - frameWidth);
					int y = -w + Utility.Rand(rand, 3 * W / 2 + w);
					int a = Utility.Rand(rand, 360);

					x = GetY(x, w, framed.Width, rand);
					if (x == -1000)
					{
						break;
					}

					pos[i] = x;
					width[i] = w;
					if (this.effectType == EffectType.Collage_hart)
					{
						DrawShape(g1, tb, pen, i, x, y, w, a);
					}
					else
					{
						brush.Color = this.effectType == EffectType.CollagePunk ? ColorSpace.PMS.RandomColor(rand, false) : info.Color2;
						DrawShape(g1, brush, pen, i, x, y, w, a);
					}
				}

				// The bottom edge mirrors the top, with y offset from framed.Height - frameHeight.
				ClearPos();
				for (int i = 0; i < MAX; ++i)
				{
					int w = Math.Min(framed.Height / 4, W + Utility.Rand(rand, frameHeight));
					int x = frameWidth + Utility.Rand(rand, framed.Width - frameWidth);
					int y = framed.Height - frameHeight - w + Utility.Rand(rand, 3 * W / 2 + w);
					int a = Utility.Rand(rand, 360);

					x = GetY(x, w, framed.Width, rand);
					if (x == -1000)
					{
						break;
					}

					pos[i] = x;
					width[i] = w;
					if (this.effectType == EffectType.Collage_hart)
					{
						DrawShape(g1, tb, pen, i, x, y, w, a);
					}
					else
					{
						brush.Color = this.effectType == EffectType.CollagePunk ? ColorSpace.PMS.RandomColor(rand, false) : info.Color2;
						DrawShape(g1, brush, pen, i, x, y, w, a);
					}
				}

				tb.Dispose();
				g1.Dispose();
				g1 = null;
				return ApplyBrush(srcImg, framed);
			
			}


		}

		/// <summary>
		/// Fills a w-by-w shape of type Int1 at (x, y), rotated a degrees. An outline is drawn only
		/// when Int2 is neither 0 nor 51, that is, when BorderWidth is neither 51 nor 0.
		/// </summary>
		private void DrawShape(Graphics g, Brush brush, Pen pen, int i, int x, int y, int w, int a)
		{
			using (GraphicsPath gp = ShapeProvider.GetGraphicsPath(
				(ShapeType)info.Int1, x, y, w, w, (double)a, true))
			{
				g.FillPath(brush, gp);
				if (info.Int2 != 51 && info.Int2 != 0)
				{
					// The outline width is w / Int2, at least 1; w 60 with Int2 20 gives 3 pixels.
					pen.Width = (float)Math.Max(1, w / info.Int2);
					g.DrawPath(pen, gp);
				}
			}
		}

		/// <summary>
		/// Keeps the given coordinate if it is free; otherwise it redraws it as -w +
		/// Utility.Rand(rand, h), up to 100 times, and returns -1000 if no free spot is found.
		/// </summary>
		private int GetY(int y, int w, int h, Random rand)
		{
			int i = 0;
			while (InPos(y, w) && i < 100)
			{
				y = -w + Utility.Rand(rand, h);
				i++;
			}

			if (i == 100)
			{
				return -1000;
			}

			return y;
		}

		/// <summary>
		/// Cleared slots hold position -1000 with width 0, so InPos only matches them for
		/// coordinates around -1000.
		/// </summary>
		private void ClearPos()
		{
			for (int i = 0; i < pos.Length; ++i)
			{
				pos[i] = -1000;
				width[i] = 0;
			}
		}

		private bool InPos(int y, int w)
		{
			for (int i = 0; i < pos.Length; ++i)
			{
				// Two spans conflict when either start lies inside the other's span, each
				// shortened by its width / Int2. For example, an earlier shape at 100 with width
				// 40 and Int2 20 covers 100 to 138, so 130 conflicts and 140 does not.
				if (y <= pos[i] && y + w - (info.Int2 == 0 ? 0 : w / info.Int2) >= pos[i] ||
					pos[i] <= y && pos[i] + width[i] - (info.Int2 == 0 ? 0 : width[i] / info.Int2) >= y)
				{
					return true;
				}
			}
			return false;
		}

		public override void OpenCSV(string file)
		{
			try
			{
				if (!Utility.ValidString(file))
				{
					return;
				}

				// Fields are read in the order Int2, frameWidth, frameHeight, Color1, Color2. On a
				// parse error the error box is shown, and fields read before the failure keep
				// their new values.
				string[] sa = filterIO.Split(file);

				int i = 0;
				info.Int2 = int.Parse(sa[i++]);
				frameWidth = int.Parse(sa[i++]);
				frameHeight = int.Parse(sa[i++]);
				info.Color1 = FilterIO.StringToColor(sa[i++]);
				info.Color2 = FilterIO.StringToColor(sa[i++]);
			}
			catch (Exception ex)
			{
				MyMsgBox.ErrorBoxDev(ex);
			}
		}
	}
}
