/*
 * Produces a copy of a bitmap in which pixels near a target colour get either a new RGB value or
 * zero alpha. Each pixel is tested per channel against a box of plus or minus the tolerance around
 * the target. With a count of one, the target and replacement come from the filter's colour
 * parameters. Otherwise they come from the private colour arrays, and the first matching entry
 * wins. The edited copy and the source then go to ApplyBrush.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace RenleZa
{
    public class ReplaceColor : Filter
    {
        public ReplaceColor()
        {
            Init();
        }

        /// <summary>
        /// Fills only the parameter colours and not the arrays, which is enough because a count of
        /// one makes Apply read the parameters.
        /// </summary>
        public ReplaceColor(Color oc, Color nc, int tolerance, bool transparent)
        {
            Init();
            info.Int1 = tolerance;
            info.Int2 = 1;
            info.Bool1 = transparent;
            info.Color1 = oc;
            info.Color2 = nc;	
        }

        /// <summary>
        /// The count must be at most four, the size of the arrays, and both input arrays need at
        /// least count entries. Entry zero is also copied into the colour parameters.
        /// </summary>
        public ReplaceColor(Color[] oc, Color[] nc, int count, int tolerance)
        {
            Init();
            info.Int1 = tolerance;
            info.Int2 = count;
            info.Bool1 = false;
            info.Color1 = oc[0];
            info.Color2 = nc[0];
            for (int i = 0; i < info.Int2; i++)
            {
                this.oldColor[i] = oc[i];
                this.newColor[i] = nc[i];
            }
        }

        public override void Init()
        {
            effectType = EffectType.ReplaceColor;
            info = new FilterInfo(effectType, true, false,
                new IntParameter(LanguageItem.DESC_ColorTolerance, 0, 0, 255, LanguageItem.Tolerance, ""),
                new IntParameter(LanguageItem.DESC_Count, 1, 1, 4, LanguageItem.Count, "", true),
                null,null,
                new BoolParameter(LanguageItem.DESC_Transparent, false, LanguageItem.Transparent),
                null, null,
                new ColorParameter(LanguageItem.DESC_OldColor, Color.White, LanguageItem.OldColor),
                new ColorParameter(LanguageItem.DESC_NewColor, Color.Black, LanguageItem.NewColor), 
                null, null, null);
        }

      
        /// <summary>
        /// The colour arrays live outside info, so they are copied into the new instance before
        /// info.Clone builds the result from it.
        /// </summary>
        public override IFilter Clone()
        {
            ReplaceColor clone = new ReplaceColor();
            oldColor.CopyTo(clone.oldColor, 0);
            newColor.CopyTo(clone.newColor, 0);
            return info.Clone(clone);
        }
     
        private Color[] oldColor = new Color[4];
        private Color[] newColor = new Color[4];
        public override unsafe Bitmap Apply(Bitmap srcImg)
        {
            int width = srcImg.Width;
            int height = srcImg.Height;
            int tolerance = info.Int1;
            int count = info.Int2;
            Bitmap dstImg = (Bitmap)srcImg.Clone();
            BitmapData dstData = dstImg.LockBits(new Rectangle(0, 0, width, height),
                                  ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

            // Bytes of padding at each row's end, for example zero when a 100-pixel row's stride
            // is exactly 400.
            int dstOffset = dstData.Stride - width * 4;

            byte* dst = (byte*)dstData.Scan0;

            int i, j;
            if (count == 1)
            {
                for (i = 0; i < height; i++)
                {
                    for (j = 0; j < width; j++)
                    {
                        // Format32bppArgb stores bytes as B, G, R, A, so dst[2] is red. With R
                        // equal to 250 and tolerance 10, red matches from 240 up to 255.
                        if (dst[2] >= info.Color1.R - tolerance && dst[2] <= info.Color1.R + tolerance &&
                            dst[1] >= info.Color1.G - tolerance && dst[1] <= info.Color1.G + tolerance &&
                            dst[0] >= info.Color1.B - tolerance && dst[0] <= info.Color1.B + tolerance)
                        {
                            if (info.Bool1)
                            {
                                // Transparent mode clears only alpha and leaves the RGB bytes as
                                // they were.
                                dst[3] = 0;
                            }
                            else
                            {
                                dst[2] = info.Color2.R;
                                dst[1] = info.Color2.G;
                                dst[0] = info.Color2.B;
                            }

                        }
                        dst+=4;
                    }
                    dst += dstOffset;
                }
            }
            else
            {
                int k;
                for (i = 0; i < height; i++)
                {
                    for (j = 0; j < width; j++)
                    {
                        for (k = 0; k < count; k++)
                        {
                            if (dst[2] >= oldColor[k].R - tolerance && dst[2] <= oldColor[k].R + tolerance &&
                                dst[1] >= oldColor[k].G - tolerance && dst[1] <= oldColor[k].G + tolerance &&
                                dst[0] >= oldColor[k].B - tolerance && dst[0] <= oldColor[k].B + tolerance)
                            {
                                if (info.Bool1)
                                {
                                    dst[3] = 0;
                                    // Stops at the first matching entry, so a recoloured pixel is
                                    // not tested again against later entries.
                                    break;
                                }
                                else
                                {
                                    dst[2] = newColor[k].R;
                                    dst[1] = newColor[k].G;
                                    dst[0] = newColor[k].B;
                                    break;
                                }
                            }
                        }
                        dst+=4;
                    }
                    dst += dstOffset;
                }
            }
            // Unlocks before ApplyBrush so the edited pixels are written back into dstImg first.
            dstImg.UnlockBits(dstData);
            return ApplyBrush(srcImg, dstImg);
        }
    }
}
