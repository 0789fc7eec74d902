/*
 * Composites a grayscale copy of the source onto a white canvas, using a texture bitmap as a
 * per-channel mask. The texture is chosen by effect type and resized to the source size on each
 * Apply. The blended canvas is then passed to ApplyBrush. Clone copies the texture, so each filter
 * holds its own bitmap.
 */
using RenleZa;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using static RenleZa.MyImage;
using static RenleZa.Utility;

namespace PopArtLibrary
{
	public class Ruminations : Filter
	{
		Bitmap bm = null;

		public Ruminations(EffectType effectType, Bitmap img)
		{
			this.effectType = effectType;
			Init();
			bm = img;
		}

		public Ruminations(EffectType effectType)
		{
			this.effectType = effectType;
			Init();

			// Each pair of effect types shares one texture. Any other effect type leaves bm null.
			if (effectType == EffectType.RuminationsAce || effectType == EffectType.RuminationsBlue)
			{
				bm = MySettings.AceRuminations;
			}
			else if (effectType == EffectType.RuminationsJohn || effectType == EffectType.RuminationsGreen)
			{
				bm = MySettings.JohnRuminations;
			}
			else if (effectType == EffectType.RuminationsJapanese || effectType == EffectType.RuminationsRed)
			{
				bm = MySettings.JapRuminations;
			}
		}

		public override void Init()
		{ }

		public override IFilter Clone()
		{
			return new Ruminations(effectType, bm == null ? null : (Bitmap)bm.Clone());
		}

		unsafe public override Bitmap Apply(Bitmap srcImg)
		{
			int w = srcImg.Width;
			int h = srcImg.Height;

			// The clone only supplies a canvas of the same size, and its content is cleared to
			// white.
			Bitmap bm1 = (Bitmap)srcImg.Clone();
			using (Graphics g = Graphics.FromImage(bm1))
			{
				g.Clear(Color.White);
			}
			Resize rs = new Resize(w, h, InterpolationMode.HighQualityBicubic);
			Bitmap bm2 = rs.Apply(bm);
			rs.Dispose();
			Grayscale gs = new Grayscale(95);
			Bitmap bm3 = gs.Apply(srcImg);

			BitmapData bd1 = LockBits(bm1, w, h);
			BitmapData bd2 = LockBits(bm3, w, h, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			BitmapData bd3 = LockBits(bm2, w, h, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			int offset = bd2.Stride - w * 4;
			byte* p1 = (byte*)bd2.Scan0.ToPointer();
			byte* p2 = (byte*)bd1.Scan0.ToPointer();
			byte* p3 = (byte*)bd3.Scan0.ToPointer();

			for (int y = 0; y < h; ++y)
			{
				for (int x = 0; x < w; ++x, p1 += 4, p2 += 4, p3 += 4)
				{
					// A mask value of 0 takes the grayscale pixel and 255 keeps the white canvas.
					// For example, mask 100 and gray 40 give (155 * 40 + 100 * 255) / 255 = 124.
					p2[2] = (byte)(((255 - p3[2]) * p1[2] + p3[2] * p2[2]) / 255);
					p2[1] = (byte)(((255 - p3[1]) * p1[1] + p3[1] * p2[1]) / 255);
					p2[0] = (byte)(((255 - p3[0]) * p1[0] + p3[0] * p2[0]) / 255);
				}
				p1 += offset;
				p2 += offset;
				p3 += offset;
			}
			UnlockBits(bm1, bd1);
			bm3.UnlockBits(bd2);
			UnlockBits(bm2, bd3);
			// The intermediate images are released here. bm1 is handed on to ApplyBrush.
			DisposeImage(ref bm3);
			DisposeImage(ref bm2);
			return ApplyBrush(srcImg, bm1);
		}
	}
}
