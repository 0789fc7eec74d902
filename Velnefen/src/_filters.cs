/*
 * Holds three per-pixel image filters. DodgeBurn scales HSL lightness by an exposure percentage.
 * Buddha1 gamma-corrects the image, optionally after an edge-preserving blur, then posterizes it
 * into five preset colours. Coupe uses each pixel's red channel as an intensity, optionally
 * quantizes it and tints it with a chosen RGB colour. Each Apply clones the source for output,
 * locks both bitmaps as 32-bit ARGB and walks them with raw pointers row by row, skipping the
 * stride padding at each row's end.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using RenleZa;

namespace RenleZa
{
    /// <summary>Dodge or burn effect.</summary>
    public class DodgeBurn:Filter
    {
		int exposure;

        public override void Init()
		{
			// Init only resets exposure; the constructor sets the effect type after it.
			exposure = 0;
		}

        public DodgeBurn(EffectType effectType)
        {
            Init();
			this.effectType = effectType;
        }

		public int Exposure
		{
			get { return exposure ; }
			set 
			{
				if(value >= 0 && value <= 100)
					exposure = value;
			}
		}

		public override IFilter Clone()
		{
			DodgeBurn	filter = new DodgeBurn(effectType);
			string	s = Save();
			filter.Open(s);
			return filter;
		}

        public override void Open(string file)
        {
            // The whole saved string is the exposure as a decimal number, as Save writes it.
            exposure = int.Parse(file);
        }

        public override string Save()
        {
            return exposure.ToString();
        }

        /// <summary>Process the filter on the image.</summary>
        public override unsafe Bitmap Apply(Bitmap srcImg)
		{
			int	width = srcImg.Width;
			int	height = srcImg.Height;
			Bitmap dstImg = (Bitmap)srcImg.Clone();

			BitmapData dstData = dstImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			BitmapData srcData = srcImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

            // These are the bytes left at the end of each locked row. Adding them after every
            // scanline keeps both pointers at row starts.
            int scanlinePadding = srcData.Stride - width * 4;
            byte*   srcPixelLoc = (byte*)srcData.Scan0.ToPointer();
            byte*   dstPixelLoc = (byte*)dstData.Scan0.ToPointer();
			for(int i=0; i<height; i++)
			{
				for(int j=0; j<width; j++)
				{
					// Format32bppArgb stores each pixel as blue, green, red, alpha, so offset +2
					// is red and +0 is blue.
					ColorSpace.HSL hsl = ColorSpace.ColorSpaceConverter.RGB2HSL(*(srcPixelLoc + 2), *(srcPixelLoc + 1), *srcPixelLoc);
					// Dodge scales lightness up and caps it at 1, and any other type scales it
					// down with a floor of 0. With L 0.4 and exposure 50, dodge gives 0.6 and burn
					// 0.2; exposure 100 burns every pixel to black.
					if(effectType == EffectType.Dodge)
						hsl.L = Math.Min(1, hsl.L * (1.0 + exposure / 100.0));
					else
						hsl.L = Math.Max(0, hsl.L * (1.0 - exposure/ 100.0));
					// Alpha is never written, so it keeps the value cloned from the source.
					RGB rgb = ColorSpace.ColorSpaceConverter.HSL2RGB(hsl);
					*(dstPixelLoc + 2) = rgb.Red;
					*(dstPixelLoc + 1) = rgb.Green;
					*dstPixelLoc = rgb.Blue;

					srcPixelLoc += 4;
					dstPixelLoc += 4;
				}
				srcPixelLoc += scanlinePadding;
				dstPixelLoc += scanlinePadding;
			}
			dstImg.UnlockBits(dstData);
			srcImg.UnlockBits(srcData);
		
			// Unlike the other two filters here, the result is returned without ApplyBrush.
			return dstImg;
		}
    }

    /// <summary>Buddha effect1.</summary>
    public class Buddha1:Filter
    {
		public override void Init()
		{
			effectType = EffectType.Buddha1;
			info = new FilterInfo(effectType, false, false, true, new IntParameter(LanguageItem.LightCorrection, 80, 10, 500, LanguageItem.Correction, ""), null, null, null,
				new BoolParameter(LanguageItem.ApplyGaussian, false, LanguageItem.ReduceNoise), null, null, 
				new ColorParameter(Color.FromArgb(98, 74, 30), LanguageItem.Color1), 
				new ColorParameter(Color.FromArgb(210, 178, 98),  LanguageItem.Color2),
				new ColorParameter(Color.FromArgb(238, 226, 116), LanguageItem.Color3),
				new ColorParameter(Color.FromArgb(242, 234, 150),  LanguageItem.Color4),
				new ColorParameter(Color.FromArgb(255, 248, 224),  LanguageItem.Color5));
		}

		public override IFilter Clone()
		{
			return info.Clone(new Buddha1());
		}

		/// <summary>
		/// Both helpers are created once per instance and reused across Apply calls; the gamma
		/// level is copied in on each call.
		/// </summary>
		private EdgePreservingBlur	edgePreservingBlur = new EdgePreservingBlur();
		private GammaCorrection gammaCorrection = new GammaCorrection();

		public Buddha1()
		{
			Init();
		}

		public override int GetParamCount() { return 20; }

		public override void SetParam(int index) 
		{ 
			// Preset index 0..19 gives correction 50, 60, ... 240, inside the parameter's 10..500
			// range.
			info.Int1 = 50 + 10 * index;
		}

		public override string GetParamName(int language, int index)
		{
			SetParam(index);
			return info.Text(language, 1);
		}

        /// <summary>Process the filter on the image.</summary>
        public override unsafe Bitmap Apply(Bitmap srcImg)
		{
			int	width = srcImg.Width;
			int height = srcImg.Height;

			gammaCorrection.info.Int1 = info.Int1;
			Bitmap tmpbitmap = null;
			// When Bool1 is set, the gamma step runs in place on the blurred copy instead of
			// reading the source.
			if(info.Bool1)
			{
				tmpbitmap = edgePreservingBlur.Apply(srcImg);
				gammaCorrection.Apply(ref tmpbitmap);
			}
			else
				tmpbitmap= gammaCorrection.Apply(srcImg);

			Bitmap dstImg = (Bitmap)srcImg.Clone();
			BitmapData dstData = dstImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			BitmapData tmpData = tmpbitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

            int scanlinePadding = tmpData.Stride - width * 4;
            byte*   tmpPixelLoc = (byte*)tmpData.Scan0.ToPointer();
            byte*   dstPixelLoc = (byte*)dstData.Scan0.ToPointer();
			for(int i=0; i<height; i++)
			{
				for(int j=0; j<width; j++)
				{
					// Bands are tested from darkest up, and a pixel joins a band only if all three
					// channels are below its limit. So 100, 100, 100 gets Color2, while R 200, G
					// 10, B 10 falls through to Color5.
					if(*(tmpPixelLoc + 2) < 64 && *(tmpPixelLoc + 1) < 64 && *tmpPixelLoc < 64)
					{
						*(dstPixelLoc + 2) = info.Color1.R;
						*(dstPixelLoc + 1) = info.Color1.G;
						*dstPixelLoc = info.Color1.B;
					}
					else if(*(tmpPixelLoc + 2) < 128 && *(tmpPixelLoc + 1) < 128 && *tmpPixelLoc < 128)
					{
						*(dstPixelLoc + 2) = info.Color2.R;
						*(dstPixelLoc + 1) = info.Color2.G;
						*dstPixelLoc = info.Color2.B;
					}
					else if(*(tmpPixelLoc + 2) < 164 && *(tmpPixelLoc + 1) < 164 && *tmpPixelLoc < 164)
					{
						*(dstPixelLoc + 2) = info.Color3.R;
						*(dstPixelLoc + 1) = info.Color3.G;
						*dstPixelLoc = info.Color3.B;
					}
					else if(*(tmpPixelLoc + 2) < 192 && *(tmpPixelLoc + 1) < 192 && *tmpPixelLoc < 192)
					{
						*(dstPixelLoc + 2) = info.Color4.R;
						*(dstPixelLoc + 1) = info.Color4.G;
						*dstPixelLoc = info.Color4.B;
					}
					else
					{
						*(dstPixelLoc + 2) = info.Color5.R;
						*(dstPixelLoc + 1) = info.Color5.G;
						*dstPixelLoc = info.Color5.B;
					}

					tmpPixelLoc += 4;
					dstPixelLoc += 4;
				}
				tmpPixelLoc += scanlinePadding;
				dstPixelLoc += scanlinePadding;
			}

			dstImg.UnlockBits(dstData);
			tmpbitmap.UnlockBits(tmpData);
			// The gamma-corrected bitmap only served as the lookup source for the bands.
			Utility.DisposeImage(ref tmpbitmap);

			Bitmap resultImg = (Bitmap)dstImg.Clone();
			Graphics dstGraphics = Graphics.FromImage(resultImg);
			dstGraphics.DrawImage(dstImg, new Rectangle(0, 0, dstImg.Width, dstImg.Height), 0, 0, dstImg.Width - 1, dstImg.Height, GraphicsUnit.Pixel);
			dstGraphics.Dispose();
			dstGraphics = null;
			// dstImg has been drawn into resultImg, which goes on to ApplyBrush.
			Utility.DisposeImage(ref dstImg);

			return ApplyBrush(srcImg, resultImg);
		}
	}	

    /// <summary>Coupe effect.</summary>
    public class Coupe: Filter
    {
		public override void Init()
		{
			effectType = EffectType.Coupe;
			info = new FilterInfo(effectType, false, false, true, new IntParameter(LanguageItem.Value0_255, 0, 0, 255, LanguageItem.Red, ""),
				new IntParameter(LanguageItem.Value0_255, 0, 0, 255, LanguageItem.Green, ""), new IntParameter(LanguageItem.Value0_255, 0, 0, 255, LanguageItem.Blue, ""), new IntParameter(LanguageItem.Value0_255, 0, 0, 255, LanguageItem.Level, ""));
		}

		public override IFilter Clone()
		{
			return info.Clone(new Coupe());
		}

        public Coupe()
        {
            Init();
        }

        /// <summary>
        /// Sets tint red, green and blue and the quantization level directly.
        /// </summary>
        public Coupe(int r, int g, int b, int level)
		{
			Init();
			info.Int1 = r;
			info.Int2 = g;
			info.Int3 = b;
            info.Int4 = level;
        }

        /// <summary>Process the filter on the image.</summary>
        public override unsafe Bitmap Apply(Bitmap srcImg)
		{			
			int	width = srcImg.Width;
			int	height = srcImg.Height;
			Bitmap dstImg = (Bitmap)srcImg.Clone();

			BitmapData dstData = dstImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			BitmapData srcData = srcImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

            int scanlinePadding = srcData.Stride - width * 4;
			// Each output channel is the tint component times k over 255, so with k = 192 and tint
			// (255, 128, 0) the pixel becomes 192, 96, 0. The product never exceeds 255×255, so
			// the result fits in a byte.
			int	k, lvl = info.Int4;
            byte*   srcPixelLoc = (byte*)srcData.Scan0.ToPointer();
            byte*   dstPixelLoc = (byte*)dstData.Scan0.ToPointer();
			for(int i=0; i<height; i++)
			{
				for(int j=0; j<width; j++)
				{
					// Only red is used as intensity. Level 0 means no quantization and avoids
					// dividing by zero; otherwise red rounds down to a multiple of the level, so
					// 200 with level 64 becomes 192.
					if(lvl == 0)
						k = *(srcPixelLoc + 2);
					else
						k = *(srcPixelLoc + 2) / lvl * lvl;
					*(dstPixelLoc + 2) = (byte)(info.Int1 * k / 255);
					*(dstPixelLoc + 1) = (byte)(info.Int2 * k / 255);
					*dstPixelLoc = (byte)(info.Int3 * k / 255);

					srcPixelLoc += 4;
					dstPixelLoc += 4;
				}
				srcPixelLoc += scanlinePadding;
				dstPixelLoc += scanlinePadding;
			}

			dstImg.UnlockBits(dstData);
			srcImg.UnlockBits(srcData);
		
			return ApplyBrush(srcImg, dstImg);
		}
    }
}
