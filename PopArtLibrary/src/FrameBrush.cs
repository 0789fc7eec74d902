/*
 * Masks a source image with one of 42 mask bitmaps and blends it over a fill image. Masks are
 * loaded from Settings on first use and cached per index until Dispose. Int1 picks the fill: a
 * solid colour, a tiled texture from Image, the output of another filter, or the source itself
 * with only its alpha changed. In online mode Int1 is forced: colour fill for EFFECT_BRUSH, and
 * for EFFECT_BRUSH_EXTERN a filter looked up from the skin list. The blended image can be padded
 * into a frame before ApplyBrush combines it with the source.
 */
using System;
using System.Linq;
using RenleZa;
using System.Drawing;
using System.Drawing.Imaging;

namespace PopArtLibrary
{
    public class FrameBrush : Filter
    {
        public override void Init()
        {
            if (effectType == EffectType.EFFECT_BRUSH_EXTERN)
            {
                // et holds the effect types offered by the skin list, and Apply uses List2 as an
                // index into it.
                et = LP.BrushEffectTypes();
                info.Initialize(effectType, false, true, true,
                    new IntParameter(LanguageItem.MASK, 2, 0, 3, LanguageItem.FIRST, "", true),
                    null, null, null, null, null,
                    null, null, null, null, null, null,
                    new ColorParameter(LanguageItem.COLOR, Color.White, LanguageItem.OPTIONS), 
                    null, null, null, null, null, 
                    new ListParameter(LanguageItem.MASK, 0, 0, 41, LanguageItem.SHAPE, ""),
                    new ListParameter(LanguageItem.SKIN, 1, LanguageItem.RANGE, "", et), 
                    null);
            }
            else {
                info.Initialize(effectType, false, true, true,
                    new IntParameter(LanguageItem.MASK, 0, 0, 3, LanguageItem.FIRST, "", true),
                    null, null, null, 
                    new ColorParameter(LanguageItem.COLOR, Color.White, LanguageItem.OPTIONS),
                    null, 
                    new ListParameter(LanguageItem.MASK, 0, 0, 41, LanguageItem.CATEGORIE, ""));
            }
            // A zero frame size means Apply adds no padding around the result.
            frameWidth = 0;
            frameHeight = 0;
        }
        public override IFilter Clone()
        {
            return base.Clone(new FrameBrush(effectType));
        }
        public override int GetParamCount()
        {
            // Matches the 42 mask slots, and SetParam turns the chosen index into the mask index.
            return 42;
        }
        public override void SetParam(int index)
        {
            // Apply indexes the mask array with List1, so the index must stay in 0..41.
            info.List1 = index;
        }
        public override void Dispose()
        {
            base.Dispose();
            if (mask != null)
            {
                for (int i = 0; i < mask.Length; i++)
                {
                    Utility.DisposeImage(ref mask[i]);
                }
            }
        }
        /// <summary>
        /// One cache slot per mask index, filled lazily by Apply and released in Dispose.
        /// </summary>
        private Bitmap[] mask = new Bitmap[42];
        private Bitmap image = null;
        private IFilter filter = null;
        
        private EffectType[] et = null;
        public FrameBrush(EffectType effectType)
        {
            this.effectType = effectType;
            this.Init();
        }
        public FrameBrush(EffectType effectType, int ix)
        {
            this.effectType = effectType;
            this.Init();
            info.List1 = ix;
        }
        public IFilter Filter { get { return filter; } set { filter = value; } }
        public Bitmap Image { get { return image; }
            set
            {
                try
                {
                    // The previous texture is disposed before the new one is stored, so the filter
                    // owns whatever bitmap is assigned here.
                    Utility.DisposeImage(ref image);
                    image = value;
                }
                catch (Exception e)
                {
                    MyMsgBox.ErrorBoxDev(e);
                }
            }
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            int index = info.List1;
            if (mask[index] == null)
                mask[index] = Settings.GetMaskFile(index);
            // With no mask file for this index, the source is returned as an unchanged copy.
            if (mask[index] == null) return MyImage.Clone(srcImg);

            int srcWidth = srcImg.Width;
            int srcHeight = srcImg.Height;
            Bitmap bTemp = null;
            Bitmap resBmp;

            if (isOnline)
            {
                if (effectType == EffectType.EFFECT_BRUSH)
                {
                    info.Int1 = 0;
                }
                else if (effectType == EffectType.EFFECT_BRUSH_EXTERN)
                {
                    FilterCollection fc = new FilterCollection();
                    // List2 selects the skin filter, and an unknown entry returns a plain copy of
                    // the source.
                    filter = fc.GetFilter(et[info.List2]);
                    if (filter == null) return (Bitmap) srcImg.Clone();
                    filter.IsOnline(true);
                    filter.ServerPath(serverPath);
                    info.Int1 = 2;
                }
            }


            if (info.Int1 == 0)
            {
                bTemp = MyImage.NewImage(srcImg, info.Color1);
            }
            else if (info.Int1 == 1 && image != null)
            {
                bTemp = (Bitmap)srcImg.Clone();
                Graphics g = Graphics.FromImage(bTemp);
                TextureBrush tBrush = new TextureBrush(image);
                g.FillRectangle((Brush)tBrush, 0, 0, srcWidth, srcHeight);
                g.Dispose();
                g = null;
                tBrush.Dispose();
                tBrush = null;
            }
            else if (info.Int1 == 2 && filter != null)
            {
                bTemp = filter.Apply(srcImg);
                // A filter result of a different size is resized so the pixel walk below stays
                // inside its buffer.
                if (bTemp != null && (bTemp.Width != srcWidth || bTemp.Height != srcHeight))
                {
                    Bitmap a = (new Resize(srcWidth, srcHeight)).Apply(bTemp);
                    Utility.DisposeImage(ref bTemp);
                    bTemp = a;
                }
            }
            else if (info.Int1 == 3)
            {
                bTemp = (Bitmap)srcImg.Clone(); //For frameBrush with only frame
            }
            else
            {
                bTemp = MyImage.NewImage(srcImg, info.Color1);
            }


            // The mask is stretched to the source size and read as 32bpp ARGB, 4 bytes per pixel,
            // like the other two buffers.
            Bitmap imgMask =(new Resize(srcWidth, srcHeight)).Apply(mask[index]);
            BitmapData newImg = Utility.LockBits(bTemp, srcWidth, srcHeight);
            BitmapData srcImgData = Utility.LockBits(srcImg, srcWidth, srcHeight, ImageLockMode.ReadOnly);
            BitmapData maskImgData = Utility.LockBits(imgMask,srcWidth, srcHeight, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            // All three buffers are advanced with the source's row padding, so they must share the
            // same stride.
            int offset = srcImgData.Stride - srcWidth * 4;
            unsafe
            {
                byte* srcPtr = (byte*)srcImgData.Scan0.ToPointer();
                byte* resImgPtr = (byte*)newImg.Scan0.ToPointer();
                byte* maskPtr = (byte*)maskImgData.Scan0.ToPointer();
                // do the job
                for (int y = 0; y < srcHeight; y++)
                {
                    for (int x = 0; x < srcWidth; x++, srcPtr += 4, resImgPtr += 4, maskPtr +=4)
                    {
                        if (info.Int1 == 3)
                        {
                            // Frame-only mode keeps the source colours and cuts alpha by the
                            // inverted mask. For example, mask green 200 limits alpha to 55.
                            resImgPtr[3] = (byte) Math.Min(255 - maskPtr[1], (int)srcPtr[3]);
                        }
                        else
                        {
                            // A linear blend per channel: mask 0 keeps the source and 255 keeps
                            // the fill. For example, mask 128, source 200, fill 0 gives
                            // 127*200/255 = 99.
                            resImgPtr[2] = (byte)(((255 - maskPtr[2]) * srcPtr[2] + maskPtr[2] * resImgPtr[2]) / 255);
                            resImgPtr[1] = (byte)(((255 - maskPtr[1]) * srcPtr[1] + maskPtr[1] * resImgPtr[1]) / 255);
                            resImgPtr[0] = (byte)(((255 - maskPtr[0]) * srcPtr[0] + maskPtr[0] * resImgPtr[0]) / 255);
                            // Alpha becomes the largest of source alpha and the mask channels, so
                            // masked areas stay opaque even over transparent source pixels.
                            resImgPtr[3] = Math.Max(srcPtr[3], Math.Max(maskPtr[2], Math.Max(maskPtr[1], maskPtr[0])));
                        }
                    }
                    srcPtr += offset;
                    resImgPtr += offset;
                    maskPtr += offset;
                }
            }

            Utility.UnlockBits(bTemp, newImg);

            Utility.UnlockBits(srcImg, srcImgData);
            Utility.UnlockBits(imgMask, maskImgData);
            Utility.DisposeImage(ref imgMask);

            if (frameWidth != 0 || frameHeight != 0)
            {
                // The padded canvas is filled with Color1, and the blended image is drawn offset
                // by the frame size on each side.
                Bitmap frame = MyImage.NewImage(srcImg, srcImg.Width + 2 * frameWidth, srcImg.Height + 2 * frameHeight, info.Color1);
                Graphics g = Graphics.FromImage(frame);
                g.DrawImage(bTemp, frameWidth, frameHeight, bTemp.Width, bTemp.Height);
                g.Dispose();
                g = null;
                Utility.DisposeImage(ref bTemp);
                bTemp = frame;
            }
            // ApplyBrush receives both the original source and the blended, possibly framed,
            // image.
            return ApplyBrush(srcImg, bTemp);
        }
    }
}
