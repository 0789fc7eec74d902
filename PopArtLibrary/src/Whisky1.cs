/*
 * Builds a poster: a gradient background with alternating stripes, a panel ringed by white and
 * green that holds the threshold image, nested border outlines and an outer white frame. Colours 1
 * and 2 are reset by InitParams from both the constructor and Init. In layer export outside
 * preview, the panel is left filled with Color2. The composite is kept in bgImg, the threshold
 * image is added as a layer, and null is returned.
 */
using RenleZa;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using static RenleZa.MyImage;
using static RenleZa.Utility;

namespace PopArtLibrary
{
	public class Whisky1 : VectorThreshold
	{
		public override IFilter Clone()
		{
			return base.Clone(new Whisky1());
		}

		public override int GetParamCount()
		{ return 20; }

		public Whisky1() : base(EffectType.Whisky1)
		{
			effectType = EffectType.Whisky1;
			InitParams();
		}

		public override void Init()
		{
			base.Init();
			InitParams();
		}

		void InitParams()
		{
			info.Color1 = Color.FromArgb(32, 26, 98);
			info.Color2 = Color.FromArgb(255, 204, 36);
		}

		public override void SetParam(int index)
		{
			// Index 0 gives 50 and index 19 gives 145.
			info.Int1 = 50 + 5 * index;
		}

		public override string GetParamName(int language, int index)
		{
			SetParam(index);
			return info.TextInt1(language, 1);
		}

		public override Bitmap ApplyEffect(Bitmap srcImg, Bitmap thresholdImg, int language)
		{
			layerInfo.Clear();

			Bitmap bm = null;

			// The canvas is 1.5 times the source in each dimension; a 600 by 400 source gives 900
			// by 600.
			Bitmap mosaicImg = NewImage(srcImg, srcImg.Width * 3 / 2, srcImg.Height * 3 / 2);
			int blockSize;
			using (Graphics g = Graphics.FromImage(mosaicImg))
			{
				g.Clear(Color.White);
				MCGradient gr = new MCGradient();
				gr.OpenCSV(0);
				gr.Draw(g, new RectangleF(0, 0, mosaicImg.Width, mosaicImg.Height));
				// bm takes a vertically mirrored copy of the gradient before the stripes are
				// drawn.
				bm = (Bitmap)mosaicImg.Clone();
				bm.RotateFlip(RotateFlipType.Rotate180FlipX);
				// The width is split into nine columns, and columns 1, 3, 5 and 7 are painted
				// black.
				blockSize = bm.Width / 9;
				for (int i = 0; i < 4; i++)
				{
					g.FillRectangle(Brushes.Black, (2 * i + 1) * blockSize, 0, blockSize, bm.Height);
				}
			}

			// 가운데 다시 그리기: 효과 배경, 테두리
			using (Graphics g = Graphics.FromImage(bm))
			{
				using (ImageAttributes ia = new ImageAttributes())
				{
					// Black is keyed out, so only the unstriped columns of the original gradient
					// cover bm. The mirrored gradient stays visible in the stripe columns.
					ia.SetColorKey(Color.Black, Color.Black);
					g.DrawImage(mosaicImg, new Rectangle(0, 0, bm.Width, bm.Height), 0, 0, bm.Width, bm.Height, GraphicsUnit.Pixel, ia);
				}
				DisposeImage(ref mosaicImg);

				// The border unit is at least 1 pixel; a 600 by 400 source gives 2.
				blockSize = System.Math.Max(1, System.Math.Min(srcImg.Width, srcImg.Height) / 150);
				int x, y;
				// For a 900-pixel-wide canvas the panel starts at x = 150.
				x = bm.Width * 3 / 18;
				y = bm.Height * 3 / 18;
				int w = thresholdImg.Width;
				int h = thresholdImg.Height;
				// 가운데 그리기
				SolidBrush br = new SolidBrush(Color.FromArgb(62, 160, 82));
				// These three nested fills leave a white, green and white band, each one blockSize
				// wide, around the panel.
				g.FillRectangle(Brushes.White, x - 3 * blockSize, y - 3 * blockSize, w + 6 * blockSize, h + 6 * blockSize);
				g.FillRectangle(br, x - 2 * blockSize, y - 2 * blockSize, w + 4 * blockSize, h + 4 * blockSize);
				g.FillRectangle(Brushes.White, x - 1 * blockSize, y - 1 * blockSize, w + 2 * blockSize, h + 2 * blockSize);
				br.Dispose();

				Rectangle r = new Rectangle(x, y, w, h);
				// The panel is filled with Color2 first, so that colour shows wherever the image
				// is not drawn.
				Clear(bm, r, info.Color2);
				if (exportLayers && !isPreview)
				{
				}
				else
				{
					g.DrawImage(thresholdImg, r, 0, 0, w, h, GraphicsUnit.Pixel);
				}

				// 테두리 다시 그리기
				x = bm.Width / 36;
				y = x;
				w = bm.Width - 2 * x;
				h = bm.Height - 2 * y;
				// These are three concentric outlines inset by blockSize each, in white, green and
				// white.
				Pen pen = new Pen(Color.White, blockSize);
				Pen pen2 = new Pen(Color.FromArgb(62, 160, 82), blockSize);
				g.DrawRectangle(pen, x, y, w, h);
				g.DrawRectangle(pen2, x + blockSize, y + blockSize, w - 2 * blockSize, h - 2 * blockSize);
				g.DrawRectangle(pen, x + 2 * blockSize, y + 2 * blockSize, w - 4 * blockSize, h - 4 * blockSize);
				pen.Dispose();
				pen2.Dispose();
			}
			// The outer frame is a twentieth of the smaller source side; 400 gives 20.
			blockSize = System.Math.Min(srcImg.Width, srcImg.Height) / 20;
			OutsideFrame of = new OutsideFrame(blockSize, blockSize, Color.White);
			of.Apply(ref bm);

			if (exportLayers && !isPreview)
			{
				// The full composite becomes the background layer, and a copy of the threshold
				// image goes above it.
				bgImg = (Bitmap)bm.Clone();
				layerInfo.Add(new LayerInfo((Bitmap)thresholdImg.Clone(), LP.Text(language, LanguageItem.MainPicture), 100));
				return null;
			}
			else
			{
				return bm;
			}
		}
	}
}
