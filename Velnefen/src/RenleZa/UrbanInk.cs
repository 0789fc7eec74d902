/*
 * Turns an image into flat ink tones crossed by dark outlines. An Outline filter first makes a
 * line image with radius Int2, and its blue channel is copied out before that image is freed. Each
 * pixel's grey level is then cut into levels steps, scaled by the line lightness and mixed between
 * ink and paper. Alpha is kept from the source.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace RenleZa
{
	/// <summary>
	/// Ink drawing: the grey levels are washed in Int1 flat tones from Color1 (ink) to Color2
	/// (paper), and the outlines (radius Int2) are drawn over them in full ink.
	/// </summary>
	public class UrbanInk : Filter
	{
		public override void Init()
		{
			effectType = EffectType.UrbanInk;
			info.Initialize(effectType, false, false, true,
				new IntParameter[] {
					new IntParameter(LanguageItem.Levels, 4, 2, 10, LanguageItem.Levels, ""),
					new IntParameter(LanguageItem.Radius, 1, 1, 10, LanguageItem.Pixels, "px") },
				(BoolParameter[])null,
				new ColorParameter[] {
					new ColorParameter(LanguageItem.Color1, Color.FromArgb(20, 20, 40), LanguageItem.Color1),
					new ColorParameter(LanguageItem.Color2, Color.FromArgb(245, 240, 225), LanguageItem.Color2) },
				(ListParameter[])null);
		}

		public override IFilter Clone()
		{
			return info.Clone(new UrbanInk());
		}

		public UrbanInk()
		{
			Init();
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
			// At least two levels, because the tone is divided by levels - 1.
			int levels = Math.Max(2, info.Int1);
			Color ink = info.Color1, paper = info.Color2;
			Outline outline = new Outline();
			// The radius comes from Int2, and the filter's second parameter is fixed at 60.
			outline.info.Int1 = info.Int2;
			outline.info.Int2 = 60;
			Bitmap lines = outline.Apply(srcImg);
			Bitmap dstImg = MyImage.Clone(srcImg, PixelFormat.Format32bppArgb);
			int width = dstImg.Width;
			int height = dstImg.Height;
			BitmapData data = dstImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			BitmapData lineData = lines.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			int[] src = new int[width * height], edge = new int[src.Length];
			Marshal.Copy(data.Scan0, src, 0, src.Length);
			Marshal.Copy(lineData.Scan0, edge, 0, edge.Length);
			lines.UnlockBits(lineData);
			lines.Dispose();
			for (int i = 0; i < src.Length; i++)
			{
				// Integer grey from the common 299/587/114 weights of red, green and blue.
				int grey = (299 * ((src[i] >> 16) & 255) + 587 * ((src[i] >> 8) & 255) + 114 * (src[i] & 255)) / 1000;
				// Flat tone, 0 ink .. 1 paper, times the outline lightness.
				double t = Math.Min(levels - 1, grey * levels / 256) / (double)(levels - 1) * (edge[i] & 255) / 255.0;
				// With 4 levels, grey 200 gives step 200 * 4 / 256 = 3 and t = 1, pure paper when
				// the line pixel's blue is 255. Grey 100 gives step 1 and t = 1/3, and a dark line
				// pixel pulls t toward 0, pure ink.
				int r = (int)(ink.R + (paper.R - ink.R) * t), g = (int)(ink.G + (paper.G - ink.G) * t), b = (int)(ink.B + (paper.B - ink.B) * t);
				// The source alpha byte is kept and the three colour bytes are replaced.
				src[i] = (src[i] & unchecked((int)0xFF000000)) | (r << 16) | (g << 8) | b;
			}
			Marshal.Copy(src, 0, data.Scan0, src.Length);
			dstImg.UnlockBits(data);
			return ApplyBrush(srcImg, dstImg);
		}
	}
}
