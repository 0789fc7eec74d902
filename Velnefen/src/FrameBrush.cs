/*
 * Blends the image with a fill through one of 37 grey-level masks, and can pad the result with a
 * plain border. The mask for the current index is loaded once from Settings and cached in the mask
 * array until Dispose releases it. The Int1 style picks the fill: 0 gives the solid Color1, 1
 * gives the Image property as a texture, and 2 gives the output of the Filter property, resized to
 * the source size. Mask values choose per channel between the source and the fill, and the output
 * alpha is the largest of the source alpha and the mask channels.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using RenleZa;

namespace Velnefen
{
	// ******************************************************************
	public class FrameBrush: Filter
	{
		/// <summary>
		/// Selects the mask slot. It is set directly by SetParam and through the range-checked
		/// Index property elsewhere.
		/// </summary>
		private int				index;
		private Bitmap			image;
		private IFilter			filter;

		public override void Init()
		{
			effectType	= EffectType.FrameBrush;
			// Int1 is the fill style in the range 0..2, and Color1 is both the solid fill colour
			// and the padding colour.
			info		= new FilterInfo(effectType, false, true, true,
				new IntParameter(LanguageItem.Style, 0, 0, 2, LanguageItem.DstInfo, "", true),
				null,
				new ColorParameter(Color.White, LanguageItem.Color));

			frameWidth	= 0;
			frameHeight	= 0;
		}

		// ------------------------------------------------------------------
		public override IFilter Clone()
		{
			FrameBrush clone = new FrameBrush();

			// Cloning goes through Save and Open, so only the index and Color1 carry over. The
			// style, texture image and filter are not copied.
			string k = Save();
			clone.Open(k);

			return clone;
		}
		public override void Open(string file)
		{
			string[] pars = filterIO.Split(file);
			int i = 0;

			// The index is read before the colour, matching the order SaveInt1Color1 is given in
			// Save. It goes through the Index setter, so an out-of-range value leaves the default
			// 0.
			Index		= int.Parse(pars[i ++]);
			info.Color1	= filterIO.StringToColor(pars[i ++]);
		}
		public override string Save()
		{
			return filterIO.SaveInt1Color1(Index, info.Color1);
		}

		// ---------------------------------------------------------
		public override int GetParamCount()
		{
			return 37;
		}
		public override void SetParam(int index)
		{
			// No range check is done here. Callers are expected to stay within the 37 presets
			// reported by GetParamCount.
			this.index	= index;
		}
		public override void Dispose()
		{
			// Only cached masks are released here. The texture image and the filter are left to
			// their owners.
			if (mask != null)
			{
				for (int i = 0; i < mask.Length; i ++)
				{
					Utility.DisposeImage(ref mask[i]);
				}
			}
		}

		// ------------------------------------------------------------------
		private Bitmap[]		mask = new Bitmap[37];

		// ------------------------------------------------------------------
		public FrameBrush()
		{
			Init();
		}
		public FrameBrush(int ix)
		{
			Init();
			Index		= ix;
		}

		// ------------------------------------------------------------------
		public int Index
		{
			get { return index; }
			set
			{
				// Values outside 0..36 are silently ignored, which keeps every mask array access
				// in bounds.
				if (value >= 0 && value < 37)
				{
					index = value;
				}
			}
		}
		public IFilter Filter
		{
			get { return filter; }
			set { filter = value; }
		}
		public Bitmap Image
		{
			get { return image; }
			set
			{
				try
				{
					// The previous texture is disposed before the new one is stored, so the caller
					// must not keep using the old bitmap. Failures are shown through ErrorBoxDev
					// instead of being thrown.
					Utility.DisposeImage(ref image);
					image = value;
				}
				catch (Exception e)
				{
					MyMsgBox.ErrorBoxDev(e);
				}
			}
		}

		// ************************************************************************
		public override Bitmap Apply(Bitmap srcImg)
		{
			// The mask loads lazily on first use of each index. If it still cannot be loaded, the
			// source is returned unchanged as a copy.
			if (mask[index] == null) mask[index] = Settings.GetMaskFile(index);
			if (mask[index] == null) return MyImage.Clone(srcImg);

			int width	= srcImg.Width;
			int height	= srcImg.Height;
			Bitmap dstImg = null;

			if (info.Int1 == 2 && filter != null)
			{
				dstImg = filter.Apply(srcImg);
				// The result of the chained filter is rescaled when its size differs, because the
				// pixel loop below walks all three buffers with the source's dimensions.
				if (dstImg != null && (dstImg.Width != width || dstImg.Height != height))
				{
					Resize resize = new Resize(width, height);
					Bitmap img = resize.Apply(dstImg);
					Utility.DisposeImage(ref dstImg);
					dstImg = img;
				}
			}
			else
			{
				dstImg = (Bitmap)srcImg.Clone();
				Graphics g = Graphics.FromImage(dstImg);

				// Style 1 with no image set falls back to the solid colour, the same as style 0.
				if (info.Int1 == 1 && image != null)
				{
					TextureBrush br = new TextureBrush(image);
					g.FillRectangle(br, 0, 0, width, height);
					br.Dispose();
				}
				else
				{
					g.Clear(info.Color1);
				}
				g.Dispose();
				g = null;
			}
			
			Resize r		= new Resize(width, height);
			// The cached mask is rescaled to the source size for each call. Only this temporary
			// copy is disposed, and the cached mask is kept.
			Bitmap mask1	= r.Apply(mask[index]);

			BitmapData dstData  = dstImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			BitmapData srcData  = srcImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			BitmapData maskData = mask1.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			// One padding value is used for all three buffers. They are all locked as 32bpp ARGB
			// with the same width.
			int offset			= srcData.Stride - width * 4;

			unsafe
			{
				byte * p_src	= (byte *)srcData.Scan0.ToPointer();
				byte * p_dst	= (byte *)dstData.Scan0.ToPointer();
				byte * p_mask	= (byte *)maskData.Scan0.ToPointer();

				for (int y = 0; y < height; y ++)
				{
					for (int x = 0; x < width; x ++)
					{
						// Each channel is mixed as ((255-m)*src + m*fill)/255. With m=0 the source
						// is kept, with m=255 the fill is kept, and with m=128, src 200 and fill 0
						// the result is 127*200/255 = 99.
						p_dst[2]	= (byte)(((255 - p_mask[2]) * p_src[2] + p_mask[2] * p_dst[2]) / 255);
						p_dst[1]	= (byte)(((255 - p_mask[1]) * p_src[1] + p_mask[1] * p_dst[1]) / 255);
						p_dst[0]	= (byte)(((255 - p_mask[0]) * p_src[0] + p_mask[0] * p_dst[0]) / 255);
						// The brightest mask channel lifts the alpha, so masked-in fill areas
						// become opaque even where the source is transparent.
						p_dst[3]	= Math.Max(p_src[3], Math.Max(p_mask[2], Math.Max(p_mask[1], p_mask[0])));

						p_src		+= 4;
						p_dst		+= 4;
						p_mask		+= 4;
					} // end for
					p_src	+= offset;
					p_dst	+= offset;
					p_mask	+= offset;
				} // end for
			}

			dstImg.UnlockBits(dstData);
			srcImg.UnlockBits(srcData);
			mask1.UnlockBits(maskData);

			Utility.DisposeImage(ref mask1);

			// frameWidth and frameHeight are set to zero in Init, so padding happens only when
			// something else sets them.
			if (frameWidth != 0 || frameHeight != 0)
			{
				// The canvas grows by the frame size on each side and starts filled with Color1.
				// The blended image is drawn at the frame offset.
				Bitmap frame = MyImage.NewImage(srcImg, srcImg.Width + 2 * frameWidth, srcImg.Height + 2 * frameHeight, info.Color1);
				Graphics g = Graphics.FromImage(frame);
				g.DrawImage(dstImg, frameWidth, frameHeight, dstImg.Width, dstImg.Height);
				g.Dispose();
				g = null;
				Utility.DisposeImage(ref dstImg);
				dstImg = frame;
			}

			// *********************************************************
			return ApplyBrush(srcImg, dstImg);
		}
	}
}
