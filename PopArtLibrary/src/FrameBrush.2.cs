/*
 * Blends an image with one of 42 frame masks over a chosen fill to produce a framed picture. Apply
 * loads and caches the mask for List1, then builds a canvas by the mode in Int1: solid Color1, the
 * tiled Image texture, the output of the Filter property, or the source itself. It resizes the
 * mask to the source size and mixes source and canvas per pixel by the mask. Online use overrides
 * Int1: FRAME_DUOTONE forces the solid fill, and FRAME_TEXTURE builds a filter from the brush type
 * list and forces filter mode. A non-zero frameWidth or frameHeight finally pads the result with a
 * Color1 border.
 */
using RenleZa;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;

namespace PopArtLibrary
{
	public class FrameBrush : Filter
	{
		public override void Init()
		{
			// FRAME_TEXTURE adds List2, an index into et, the brush effect types used to build the
			// online fill filter. Other types get only the mode, the frame colour and the mask
			// index.
			if (base.effectType == EffectType.FRAME_TEXTURE)
			{
				et = LP.BrushEffectTypes();
				base.info.Initialize(base.effectType, false, true, true, new IntParameter(LanguageItem.effect, 2, 0, 3, LanguageItem.GROUP_BORDER, "", true), null, null, null, null, null, null, null, null, null, null, null, new ColorParameter(LanguageItem.color_frame, System.Drawing.Color.White, LanguageItem.color1), null, null, null, null, null, new ListParameter(LanguageItem.effect, 0, 0, 41, LanguageItem.RANDOM_FRAME, ""), new ListParameter(LanguageItem.BRUSH_COLOR, 1, LanguageItem.filter, "", et), null);
			}
			else
			{
				base.info.Initialize(base.effectType, false, true, true, new IntParameter(LanguageItem.effect, 0, 0, 3, LanguageItem.GROUP_BORDER, "", true), null, null, null, new ColorParameter(LanguageItem.color_frame, System.Drawing.Color.White, LanguageItem.color1), null, new ListParameter(LanguageItem.effect, 0, 0, 41, LanguageItem.FRAMES, ""));
			}
			// A zero frame size means Apply adds no outer border.
			this.frameWidth = 0;
			this.frameHeight = 0;
		}

		public override IFilter Clone()
		{
			return base.Clone(new FrameBrush(base.effectType));
		}

		public override int GetParamCount()
		{
			// There is one preset per mask, matching the 42 mask slots and the 0..41 range of
			// List1.
			return 42;
		}

		public override void SetParam(int index)
		{
			base.info.List1 = index;
		}

		public override void Dispose()
		{
			base.Dispose();
			// Masks load lazily, so some slots can still be null here.
			if (this.mask != null)
			{
				for (int i = 0; i < this.mask.Length; i++)
				{
					Utility.DisposeImage(ref this.mask[i]);
				}
			}
		}

		public FrameBrush(EffectType effectType)
		{
			base.effectType = effectType;
			this.Init();
		}

		public FrameBrush(EffectType effectType, int ix)
		{
			base.effectType = effectType;
			this.Init();
			base.info.List1 = ix;
		}

		public IFilter Filter
		{
			get
			{
				return this.filter;
			}
			set
			{
				this.filter = value;
			}
		}

		public Bitmap Image
		{
			get
			{
				return this.image;
			}
			set
			{
				// Assigning a new texture disposes the previous bitmap first, so whatever was held
				// before is gone after the set.
				try
				{
					Utility.DisposeImage(ref this.image);
					this.image = value;
				}
				catch (Exception ex)
				{
					MyMsgBox.ErrorBoxDev(ex);
				}
			}
		}

		public override unsafe Bitmap Apply(Bitmap srcImg)
		{
			int list = base.info.List1;
			// A mask loads on first use and stays cached in its slot until Dispose.
			if (this.mask[list] == null)
			{
				this.mask[list] = Settings.GetMaskFile(list);
			}
			if (this.mask[list] == null)
			{
				// With no mask available, the result is an unchanged copy of the source.
				return MyImage.Clone(srcImg);
			}
			int width = srcImg.Width;
			int height = srcImg.Height;
			if (this.isOnline)
			{
				if (base.effectType == EffectType.FRAME_DUOTONE)
				{
					base.info.Int1 = 0;
				}
				else if (base.effectType == EffectType.FRAME_TEXTURE)
				{
					FilterCollection filterCollection = new FilterCollection();
					this.filter = filterCollection.GetFilter(this.et[base.info.List2]);
					if (this.filter == null)
					{
						return (Bitmap)srcImg.Clone();
					}
					this.filter.IsOnline(true);
					this.filter.ServerPath(this.serverPath);
					base.info.Int1 = 2;
				}
			}
			Bitmap bitmap;
			// Mode 0, mode 1 without an Image, mode 2 without a Filter, and any other value
			// besides 3 all end up with a plain Color1 fill.
			if (base.info.Int1 == 0)
			{
				bitmap = MyImage.NewImage(srcImg, base.info.Color1);
			}
			else if (base.info.Int1 == 1 && this.image != null)
			{
				bitmap = (Bitmap)srcImg.Clone();
				Graphics graphics = Graphics.FromImage(bitmap);
				TextureBrush textureBrush = new TextureBrush(this.image);
				graphics.FillRectangle(textureBrush, 0, 0, width, height);
				graphics.Dispose();
				graphics = null;
				textureBrush.Dispose();
				textureBrush = null;
			}
			else if (base.info.Int1 == 2 && this.filter != null)
			{
				bitmap = this.filter.Apply(srcImg);
				// The blend loop walks canvas and source with the same width and height, so a
				// filter result of a different size is resized back to match.
				if (bitmap != null && (bitmap.Width != width || bitmap.Height != height))
				{
					Filter filter = new Resize(width, height);
					Bitmap bitmap2 = filter.Apply(bitmap);
					Utility.DisposeImage(ref bitmap);
					bitmap = bitmap2;
				}
			}
			else if (base.info.Int1 == 3)
			{
				bitmap = (Bitmap)srcImg.Clone();
			}
			else
			{
				bitmap = MyImage.NewImage(srcImg, base.info.Color1);
			}
			// The mask is scaled to the source size so the three buffers line up pixel for pixel.
			Bitmap src_img = new Resize(width, height).Apply(this.mask[list]);
			BitmapData canvasData = Utility.LockBits(bitmap, width, height);
			BitmapData srcData = Utility.LockBits(srcImg, width, height, ImageLockMode.ReadOnly);
			BitmapData bitmapData = Utility.LockBits(src_img, width, height, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			int num = srcData.Stride - width * 4;
			byte* ptr = (byte*)srcData.Scan0.ToPointer();
			byte* ptr2 = (byte*)canvasData.Scan0.ToPointer();
			byte* ptr3 = (byte*)bitmapData.Scan0.ToPointer();
			for (int i = 0; i < height; i++)
			{
				for (int j = 0; j < width; j++)
				{
					// Mode 3 keeps the source colours and only cuts alpha to min(255 - mask green,
					// source alpha), so bright mask areas turn transparent. Otherwise each channel
					// becomes ((255 - m) * source + m * canvas) / 255, with m the mask byte at the
					// same offset (2, 1, 0 are red, green, blue in 32bpp ARGB memory order). For
					// example, m = 128, source 200 and canvas 0 give 127*200/255 = 99. Alpha
					// becomes the largest of the source alpha and the three mask channels.
					if (base.info.Int1 == 3)
					{
						*((byte*)ptr2 + 3) = (byte)Math.Min((int)(255 - *((byte*)ptr3 + 1)), (int)(*((byte*)ptr + 3)));
					}
					else
					{
						*((byte*)ptr2 + 2) = (byte)(((int)(255 - *((byte*)ptr3 + 2)) * (int)(*((byte*)ptr + 2)) + (int)(*((byte*)ptr3 + 2)) * (int)(*((byte*)ptr2 + 2))) / 255);
						*((byte*)ptr2 + 1) = (byte)(((int)(255 - *((byte*)ptr3 + 1)) * (int)(*((byte*)ptr + 1)) + (int)(*((byte*)ptr3 + 1)) * (int)(*((byte*)ptr2 + 1))) / 255);
						*ptr2 = (byte)(((int)(255 - *ptr3) * (int)(*ptr) + (int)(*ptr3) * (int)(*ptr2)) / 255);
						*((byte*)ptr2 + 3) = Math.Max(*((byte*)ptr + 3), Math.Max(*((byte*)ptr3 + 2), Math.Max(*((byte*)ptr3 + 1), *ptr3)));
					}
					// All three pointers advance one 32-bit pixel together.
					ptr += 4;
					ptr2 += 4;
					ptr3 += 4;
				}
				// The row padding is taken from the source stride and added to all three pointers.
				ptr += num;
				ptr2 += num;
				ptr3 += num;
			}
			Utility.UnlockBits(bitmap, canvasData);
			Utility.UnlockBits(srcImg, srcData);
			Utility.UnlockBits(src_img, bitmapData);
			// Only the resized temporary is freed; the cached mask stays for the next call.
			Utility.DisposeImage(ref src_img);
			// The blended image is drawn at (frameWidth, frameHeight) on a Color1 canvas that is
			// twice those amounts larger, so it sits centred inside the border.
			if (this.frameWidth != 0 || this.frameHeight != 0)
			{
				Bitmap bitmap3 = MyImage.NewImage(srcImg, srcImg.Width + 2 * this.frameWidth, srcImg.Height + 2 * this.frameHeight, base.info.Color1);
				Graphics graphics2 = Graphics.FromImage(bitmap3);
				graphics2.DrawImage(bitmap, this.frameWidth, this.frameHeight, bitmap.Width, bitmap.Height);
				graphics2.Dispose();
				graphics2 = null;
				Utility.DisposeImage(ref bitmap);
				bitmap = bitmap3;
			}
			return base.ApplyBrush(srcImg, bitmap);
		}

		private Bitmap[] mask = new Bitmap[42];

		private Bitmap image;

		private IFilter filter;

		private EffectType[] et;
	}
}
