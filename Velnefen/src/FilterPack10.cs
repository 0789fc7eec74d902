/*
 * Two effects that rebuild the image as a new composition. BrooklynBridge1 crops the source,
 * paints a two-panel backdrop of angled color bands, and overlays two thresholded copies of the
 * crop, with the lower copy mirrored. BrokenGlass cuts the source into a grid and redraws each
 * piece enlarged, jittered, shadowed, framed and sometimes rotated. It then copies source alpha
 * back onto covered pixels. As in the other filter classes, Init builds the settings read through
 * info, SetParam maps a preset index to values, and Apply passes the source and its result to
 * ApplyBrush.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using RenleZa;

namespace RenleZa
{
	//BrooklynBridge1
	public class BrooklynBridge1 : Filter
	{
		public override void Init()
		{
			this.effectType = EffectType.BrooklynBridge1;
			this.info = new FilterInfo(effectType, false, false, true,
				new IntParameter(LanguageItem.Blur, LanguageItem.Level),
				null,
				null,
				null,
				new BoolParameter(LanguageItem.EdgePreserving, false, LanguageItem.Process),
				null,
				null,
				new ColorParameter(Color.FromArgb(192, 0, 0), LanguageItem.Tower_Right),
				new ColorParameter(Color.FromArgb(255, 0, 96), LanguageItem.RedPink),
				new ColorParameter(Color.FromArgb(255, 255, 96), LanguageItem.LightYellow),
				new ColorParameter(Color.FromArgb(0, 128, 255), LanguageItem.SkyBlue),
				new ColorParameter(Color.FromArgb(0, 0, 128), LanguageItem.Indigo)
			);
		}

		public override IFilter Clone()
		{
			return info.Clone(new BrooklynBridge1());
		}

		public override int GetParamCount()
		{
			return 20;
		}

		public override void SetParam(int index)
		{
			// Presets set the level handed on to Threshold, from 50 at index 0 to 145 at index 19.
			info.Int1 = 50 + 5 * index;
		}

		public override string GetParamName(int language, int index)
		{
			SetParam(index);
			return info.Text(language, 1);
		}

		private EdgePreservingBlur edgePreservingBlur = new EdgePreservingBlur();

		/// <summary>
		/// The part of the image the bridge uses.
		/// </summary>
		public static Rectangle CropRect(Bitmap srcImg)
		{
			// Images wider than 2:1 are trimmed to a centered 2:1 region, e.g. 1000×400 gives
			// 800×400 starting at x 100. Images between 3:2 and 2:1 are used whole. Narrower
			// images keep their width and are cut to a centered band 7/12 of the width tall, e.g.
			// 600×600 gives 600×350 starting at y 125; such a band always fits because the width
			// is at most 1.5 times the height in that branch.
			if (srcImg.Width > 2 * srcImg.Height) {
				int srcWidth = 2 * srcImg.Height;
				return new Rectangle((srcImg.Width - srcWidth) / 2, 0, srcWidth, srcImg.Height);
			} else if (srcImg.Height < srcImg.Width && srcImg.Width > 3 * srcImg.Height / 2) {
				return new Rectangle(0, 0, srcImg.Width, srcImg.Height);
			}
			int srcHeight = 7 * srcImg.Width / 12;
			return new Rectangle(0, (srcImg.Height - srcHeight) / 2, srcImg.Width, srcHeight);
		}

		#region "Constructor"
		public BrooklynBridge1() {
			Init();
		}
		#endregion

		#region "Å^ÇqÇsÅ^ÉÅÉ\ÉbÉh"
		public override Bitmap Apply(Bitmap srcImg)
		{
			Bitmap cutImg = srcImg.Clone(CropRect(srcImg), PixelFormat.Format32bppArgb);
			int wF = cutImg.Width;
			int hF = cutImg.Height;
			// Both panels are crop-sized and the output is two crops tall. After hF is doubled, hF
			// / 2 below means the height of one panel.
			Bitmap upperImg = MyImage.NewImage(srcImg, wF, hF);
			Bitmap lowerImg = MyImage.NewImage(srcImg, wF, hF);
			Bitmap img = MyImage.NewImage(srcImg, wF, 2 * hF);
			hF = 2 * hF;
			SolidBrush aBrush = new SolidBrush(info.Color3);
			int s = 270;
			int h = 270;
			Graphics g;
			g = Graphics.FromImage(upperImg);
			g.Clear(info.Color1);
			g.SmoothingMode = SmoothingMode.AntiAlias;
			aBrush.Color = info.Color3;
			// The Color3 band is anchored at the bottom edge of the upper panel and rotated -86
			// degrees, so it rises almost vertically. Its sizes scale by wF / 270 and hF / 270.
			g.TranslateTransform(wF * 18 / s, hF / 2);
			g.RotateTransform(-86);
			g.FillRectangle(aBrush, 0, 0, (h / 2 - 18) * hF / h, wF * 242 / s);
			g.ResetTransform();
			g.Dispose();
			g = Graphics.FromImage(lowerImg);
			g.Clear(info.Color1);
			g.SmoothingMode = SmoothingMode.AntiAlias;
			aBrush.Color = info.Color2;
			g.TranslateTransform(wF * 18 / s, 0);
			g.RotateTransform(4);
			g.FillRectangle(aBrush, 0, 0, wF * 242 / s, hF);
			g.ResetTransform();
			g.TranslateTransform(wF * 18 / s, 0);
			g.RotateTransform(-86);
			g.FillRectangle(aBrush, 0, 0, hF, wF * 242 / s);
			g.ResetTransform();
			g.SmoothingMode = SmoothingMode.None;
			aBrush.Color = info.Color4;
			// Drawn after the Color2 bands, this Color4 rectangle covers the column from wF ×
			// 18/270 to wF × 228/270, one pixel taller than the panel.
			g.FillRectangle(aBrush, wF * 18 / s, 0, wF * 210 / s, hF / 2 + 1);
			g.Dispose();
			aBrush.Dispose();
			g = Graphics.FromImage(img);
			g.Clear(info.Color1);
			g.DrawImageUnscaled(upperImg, 0, 0);
			g.DrawImageUnscaled(lowerImg, 0, upperImg.Height);
			Utility.DisposeImage(ref upperImg);
			Utility.DisposeImage(ref lowerImg);
			if (info.Bool1) {
				// The crop is passed by reference, so the blur may replace cutImg; both
				// thresholded copies are made from whatever it leaves there.
				edgePreservingBlur.Apply(ref cutImg);
			}
			// One Threshold instance serves both passes, using this filter's Int1 as its level and
			// first Color5, then Color2, as its color.
			Threshold filter = new Threshold();
			filter.info.Int1 = info.Int1;
			filter.info.Color1 = info.Color5;
			Bitmap filteredImage = filter.Apply(cutImg);
			ImageAttributes imgAtr = new ImageAttributes();
			// Pure white pixels of each thresholded copy are drawn transparent, so the painted
			// panel shows through them.
			imgAtr.SetColorKey(Color.White, Color.White);
			// The source rectangle drops max(1, width / 800) columns at the right, e.g. 2 for a
			// width of 1600, and stretches the rest over the full width.
			g.DrawImage(filteredImage, new Rectangle(0, 0, filteredImage.Width, filteredImage.Height),
				0, 0,
				filteredImage.Width - Math.Max(1, filteredImage.Width / 800), filteredImage.Height,
				GraphicsUnit.Pixel, imgAtr);
			// The crop is mirrored left to right before the second pass, which is drawn onto the
			// lower half.
			cutImg.RotateFlip(RotateFlipType.RotateNoneFlipX);
			Utility.DisposeImage(ref filteredImage);
			filter.info.Color1 = info.Color2;
			filteredImage = filter.Apply(cutImg);
			g.DrawImage(filteredImage, new Rectangle(0, filteredImage.Height, filteredImage.Width, filteredImage.Height),
				0, 0,
				filteredImage.Width - Math.Max(1, filteredImage.Width / 800), filteredImage.Height,
				GraphicsUnit.Pixel, imgAtr);
			Utility.DisposeImage(ref filteredImage);
			imgAtr.Dispose();
			imgAtr = null;
			g.Dispose();
			g = null;
			Utility.DisposeImage(ref cutImg);
			return ApplyBrush(srcImg, img);
		}
		#endregion
	}

	//BrokenGlass
	public class BrokenGlass : Filter
	{
		public override void Init()
		{
			this.effectType = EffectType.BrokenGlass;
			this.info = new FilterInfo(effectType, false, false, true,
				new IntParameter(LanguageItem.Partition, 16, 2, 50, LanguageItem.Number, ""),
				new IntParameter(LanguageItem.Movement, 60, 0, 100, LanguageItem.Unit, "px"),
				new BoolParameter(LanguageItem.Spin, true, LanguageItem.Rotation),
				new BoolParameter(LanguageItem.FilledBrush, false, LanguageItem.Brush),
				new ColorParameter(LanguageItem.FillingColor, Color.White, LanguageItem.Color),
				null
			);
		}

		public override IFilter Clone()
		{
			return info.Clone(new BrokenGlass());
		}

		public override int GetParamCount()
		{
			return 16;
		}

		public override void SetParam(int index)
		{
			// Presets give 5 to 20 pieces per side.
			info.Int1 = 5 + index;
		}

		public override string GetParamName(int language, int index)
		{
			SetParam(index);
			return info.Text(language, 1);
		}

		#region "Constructor"
		public BrokenGlass()
		{
			Init();
		}
		#endregion

		#region "Å^ÉÅÉ\ÉbÉh"
		public unsafe override Bitmap Apply(Bitmap srcImg)
		{
			int divide = info.Int1;
			int rank = info.Int2;
			// Each grid cell is width / divide by height / divide, so leftover pixels at the right
			// and bottom never serve as a source.
			int wSrcPiece = srcImg.Width / divide;
			int hSrcPiece = srcImg.Height / divide;
			// The base piece size runs from 1/6 of a cell at Movement 0 to a full cell at 100,
			// e.g. a 50 px cell at 60 gives 50 × 80 / 120 = 33.
			int wPiece = wSrcPiece * (20 + rank) / (20 + 100);
			int hPiece = hSrcPiece * (20 + rank) / (20 + 100);
			// Shadow offset, at least 4 px; a third of it is also the frame width.
			int sPiece = Math.Max(4, Math.Min(wPiece, hPiece) / 10);
			// With FilledBrush (Bool2) the canvas comes from NewImage(srcImg) alone; otherwise it
			// is filled with Color1, the frame color.
			Bitmap img = (info.Bool2) ? MyImage.NewImage(srcImg) : MyImage.NewImage(srcImg, info.Color1);
			Graphics g = Graphics.FromImage(img);
			g.InterpolationMode = InterpolationMode.HighQualityBilinear;
			g.PixelOffsetMode = PixelOffsetMode.Half;
			int xSrc = 0;
			int ySrc = 0;
			int xDest = 0;
			int yDest = 0;
			// Half the gap between cell and base piece, used to center each piece's nominal
			// position in its cell.
			int xHalfS = (wSrcPiece - wPiece) / 2;
			int yHalfS = (hSrcPiece - hPiece) / 2;
			SolidBrush shadow = new SolidBrush(Color.FromArgb(51, Color.Black));
			Pen frame = new Pen(info.Color1, Math.Max(1, sPiece / 3));
			Matrix mtx = new Matrix();
			for (int i = 0; i < divide; i++) {
				xSrc = i * wSrcPiece;
				xDest = i * wSrcPiece + xHalfS;
				for (int j = 0; j < divide; j++) {
					// A failure on one piece is reported through MyMsgBox.ErrorBoxDev, and the
					// loop goes on with the next piece.
					try {
						ySrc = j * hSrcPiece;
						yDest = j * hSrcPiece + yHalfS;
						// di and dj count cells from the middle cell. For even divide, dk equals
						// (divide / 2)^4, so the growth term is 0 along the middle row and column
						// and reaches wPiece at the corners. With divide 16, cell (0, 0) has di =
						// dj = 8, and 64 × 64 / 4096 = 1 doubles the piece before the random
						// addition.
						float di = Math.Abs(divide / 2 - i);
						float dj = Math.Abs(divide / 2 - j);
						float dk = (float)divide * (float)divide * divide * divide / 16f;
						float wdPiece = wPiece + wPiece * di * di * dj * dj / dk
							+ rand.Next(wPiece);
						// The height follows the width, so each piece keeps the wPiece : hPiece
						// ratio.
						float hdPiece = wdPiece * hPiece / wPiece;
						// The starting point lies a quarter piece left of xDest and half a piece
						// above yDest, plus a random amount.
						int xdPiece = (int)(xDest - wdPiece / 4 + rand.Next((int)(wdPiece / 2)));
						int ydPiece = (int)(yDest - hdPiece / 2 + rand.Next((int)(hdPiece / 2)));
						// The rotation turns about the piece's center, starting at -di × dj plus a
						// random term bounded by 2 × di × dj.
						if (info.Bool1 && rand.Next(2) == 0) {
							mtx.Reset();
							mtx.RotateAt(
								-di * dj + rand.Next((int)(2f * di * dj)),
								new PointF(xdPiece + wdPiece / 2, ydPiece + hdPiece / 2));
							g.Transform = mtx;
							g.SmoothingMode = SmoothingMode.AntiAlias;
						} else {
							g.SmoothingMode = SmoothingMode.None;
						}
						// The order matters: the translucent black shadow goes first, offset down
						// and right by sPiece, then the scaled source cell, then the frame on top.
						g.FillRectangle(shadow, new Rectangle(xdPiece + sPiece, ydPiece + sPiece, (int)wdPiece, (int)hdPiece));
						g.DrawImage(srcImg,
							new Rectangle(xdPiece, ydPiece, (int)wdPiece, (int)hdPiece),
							xSrc, ySrc, wSrcPiece, hSrcPiece, GraphicsUnit.Pixel);
						g.DrawRectangle(frame, new Rectangle(xdPiece, ydPiece, (int)wdPiece, (int)hdPiece));
						// Clears any rotation so the next piece starts untransformed.
						if (info.Bool1) {
							g.ResetTransform();
						}
					} catch (Exception ex) {
						MyMsgBox.ErrorBoxDev(ex);
					}
				}
			}
			shadow.Dispose();
			shadow = null;
			frame.Dispose();
			frame = null;
			mtx.Dispose();
			mtx = null;
			g.Dispose();
			g = null;
			int wF = srcImg.Width;
			int hF = srcImg.Height;
			BitmapData inData = img.LockBits(new Rectangle(0, 0, wF, hF),
			  ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			BitmapData srcData = srcImg.LockBits(new Rectangle(0, 0, wF, hF),
			  ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			int offset = srcData.Stride - wF * 4;
			byte* src = (byte*)srcData.Scan0.ToPointer();
			byte* dst = (byte*)inData.Scan0.ToPointer();
			for (int y = 0; y < hF; y++) {
				for (int x = 0; x < wF; x++) {
					// Pixels covered by the pieces (alpha above 128) take the source alpha at the
					// same position, so source transparency carries over; all other pixels keep
					// the canvas alpha.
					if (*(dst + 3) > 128) {
						*(dst + 3) = *(src + 3);
					}
					++src;
					++src;
					++src;
					++src;
					++dst;
					++dst;
					++dst;
					++dst;
				}
				src += offset;
				dst += offset;
			}
			img.UnlockBits(inData);
			srcImg.UnlockBits(srcData);
			return ApplyBrush(srcImg, img);
		}
		#endregion
	}
}
