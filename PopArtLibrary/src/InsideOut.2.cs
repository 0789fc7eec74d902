/*
 * Turns the image inside out within the largest centred circle. A pixel at distance d from the
 * centre samples the source at radius - d along the same angle, so the centre moves to the rim and
 * the rim to the centre. Pixels outside the circle are not written, and the outermost pixel ring
 * has its alpha faded. Afterwards the result is optionally cropped to a centred square (Bool1)
 * and, when Bool2 is false, placed on a Color1 background before going to ApplyBrush.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using RenleZa;

namespace PopArtLibrary
{
	public class InsideOut : Filter
	{
		public override void Init()
		{
			effectType = EffectType.Rahmen_Innenleben;
			info.Initialize(effectType, false, false, true,
				new BoolParameter[] {
					new BoolParameter(LT.bestFormat, true, LT.insideOutHint1),
					new BoolParameter(LT.colouredBackground, false, LT.insideOutHint2)
				},
				new ColorParameter[] {
					new ColorParameter(LT.framearoundpicture, Color.White, LT.colorhint)
				});
		}

		public override IFilter Clone()
		{
			return Clone(new InsideOut());
		}

		public InsideOut()
		{
			Init();
		}

		public override unsafe Bitmap Apply(Bitmap srcImg)
		{
			int w = srcImg.Width;
			int h = srcImg.Height;

			double srcX, srcY;
			double centerX = (double)w / 2;
			double centerY = (double)h / 2;
			double radius = Math.Min(centerX, centerY);

			Bitmap tmpImg = MyImage.NewImage(srcImg);
			BitmapData dstData = Utility.LockBits(tmpImg, w, h);
			BitmapData srcData = Utility.LockBits(srcImg, w, h, ImageLockMode.ReadOnly);
			int scanline = srcData.Stride - w * 4; // = 0, da gleiches Format

			byte* src = (byte*)srcData.Scan0.ToPointer();
			byte* p = src;
			byte* dst = (byte*)dstData.Scan0.ToPointer();

			for (int yWindow = 0; yWindow < h; ++yWindow)
			{
				double dY = yWindow - centerY;

				for (int xWindow = 0; xWindow < w; ++xWindow)
				{
					double dX = xWindow - centerX;
					double distance = MyMath.Pythagoras(dX, dY);
					if (distance <= radius)
					{
						double thetaToX = Math.Atan2(dY, dX);
						double thetaToY = thetaToX;

						// The radius is mirrored: with radius 100, a pixel 30 from the centre
						// samples 70 from it.
						double currentRadius = radius - distance;

						srcX = centerX + currentRadius * Math.Cos(thetaToX);  

						srcY = centerY + currentRadius * Math.Sin(thetaToY);

						// Samples the source bicubically at (srcX, srcY) into the pixel at dst.
						Filter.ClampBicubic(w, h, srcX, srcY, dst, src, srcData.Stride);

						// In the last pixel ring, the fourth byte is scaled by radius - distance,
						// which lies in [0, 1]. At distance 99.6 with radius 100, 40% is kept.
						if (distance >= radius - 1)
						{
							double fadeFactor = radius - distance;
							*(dst + 3) = (byte)(fadeFactor * *(dst + 3));
						}
					}
					// Both pointers advance one 4-byte pixel per column, whether or not the pixel
					// lies in the circle.
					p += scanline;
					dst += scanline;
					++p;
					++p;++p;++p;
					++dst;++dst;++dst;++dst;
				}
			}

			Utility.UnlockBits(tmpImg, dstData);
			Utility.UnlockBits(srcImg, srcData);

			// The image is re-composed only when a square is requested or the background must be
			// filled. Bool1 crops to min(w, h), so 400×300 becomes 300×300 drawn at (-50, 0).
			if (info.Bool1 || !info.Bool2)
			{
				int nextW = w;
				int nextH = h;
				if (info.Bool1)
				{
					nextW = Math.Min(w, h);
					nextH = nextW;
				}

				Bitmap mergedImg;
				if (info.Bool2)
				{
					mergedImg = MyImage.NewImage(tmpImg, nextW, nextH);
				}
				else
				{
					mergedImg = MyImage.NewImage(tmpImg, nextW, nextH, info.Color1);
				}
				Graphics g = Graphics.FromImage(mergedImg);
				g.SmoothingMode = SmoothingMode.None;
				g.DrawImage(tmpImg, (nextW - w) / 2, (nextH - h) / 2);
				g.Dispose();
				g = null;

				Utility.DisposeImage(ref tmpImg);

				tmpImg = mergedImg;
			}

			return ApplyBrush(srcImg, tmpImg);
		}
	}
}
