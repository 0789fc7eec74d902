/*
 * Turns an image into a loose mosaic of overlapping rectangles with randomly shifted colors. Apply
 * walks a grid whose step is the size parameter and samples the source at each cell corner. At
 * each cell it paints a rectangle larger than the cell in a jittered version of that color, and
 * sometimes outlines it. A second pass repaints about one cell in ten on top. The preset and
 * random-value methods only write the two integers that Apply reads.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using RenleZa;

namespace Velnefen
{
    public class Klee : Filter
    {
        public override void Init()
        {
            effectType = EffectType.Klee;
            info = new FilterInfo(effectType,false, false, true, new IntParameter(LanguageItem.size, 10, 5, 100, LanguageItem.unit, "px"), new IntParameter(LanguageItem.variability, 40, 0, 255, LanguageItem.intensity, ""));
        }

        /// <summary>
        /// Picks a size in 5..40 and a variability in 0..100.
        /// </summary>
        public override void RandomValues()
        {
            info.Int1 = 5 + rand.Next(36);
            info.Int2 = rand.Next(101);
        }

        public override IFilter Clone()
        {
            IFilter iFilter = new Klee();
            return info.Clone(iFilter);
        }

        public override int GetParamCount()
        {
            return 24;
        }
        
        /// <summary>
        /// Preset index n gives size 5+n, so the 24 presets cover 5..28, with variability 20 on
        /// even indices and 40 on odd ones.
        /// </summary>
        public override void SetParam(int index)
        {
            info.Int1 = 5 + index;
            info.Int2 = index % 2 == 0 ? 20 : 40;
        }
        
        /// <summary>
        /// Writes the preset into info before reading its label, so calling this leaves the filter
        /// holding that preset's values.
        /// </summary>
        public override string GetParamName(int language, int index)
        {
            SetParam(index);
            return info.Text12(language);
        }
  
        public Klee()
        {
            Init();
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            Bitmap baseImg = (Bitmap)(srcImg.Clone());
            int num = info.Int1;
            int num2 = info.Int2;
            int num3 = num;
            int num4 = num3;
            // These are cell counts. The loops run one past them so that a partial row and column
            // at the right and bottom edges are covered too.
            int num5 = baseImg.Width / num3;
            int num6 = baseImg.Height / num4;
            Graphics g = Graphics.FromImage(baseImg);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            SolidBrush solidBrush = new SolidBrush(Color.White);
            Pen pen = new Pen(Color.Black, 1f);
            for (int i = 0; i < 2; i++)
            {
                for (int j = 0; j < num5 + 1; j++)
                {
                    for (int k = 0; k < num6 + 1; k++)
                    {
                        // Pass 0 paints every cell. Pass 1 repaints a cell only when the draw is
                        // under 10, about one cell in ten, over the first layer.
                        if (i == 0 || rand.Next(100) < 10)
                        {
                            Color pixel = Utility.GetPixel(srcImg, j * num3, k * num4);
                            // Each channel is shifted by a value in -num2..+num2 and clamped to
                            // 0..255. With num2 at 40 and red at 100, the red lands in 60..140.
                            solidBrush.Color = Color.FromArgb(Math.Min(255, Math.Max(0, pixel.R - num2 + rand.Next(2 * num2 + 1))), Math.Min(255, Math.Max(0, pixel.G - num2 + rand.Next(2 * num2 + 1))), Math.Min(255, Math.Max(0, pixel.B - num2 + rand.Next(2 * num2 + 1))));
                            // Rectangles are never smaller than one grid step, so neighbours
                            // overlap. With size 10, a pass-0 rectangle is 10..23 px wide and a
                            // pass-1 one is 10..18.
                            int num7 = (i == 0) ? rand.Next(num) : rand.Next(num / 2);
                            int num8 = num + num7 + rand.Next(num / 2);
                            int num9 = num + num7 + rand.Next(num / 2);
                            g.FillRectangle(solidBrush, j * num3, k * num4, num8, num9);
                            // Half the rectangles get an outline 1..num/2 px wide. Its color stays
                            // within 20 of the fill per channel, or within num2 when the
                            // variability is below 20.
                            if (rand.Next(2) == 0)
                            {
                                int val = Math.Min(num2, 20);
                                pen.Width = 1 + rand.Next(num / 2);
                                pen.Color = Color.FromArgb(Math.Min(255, Math.Max(0, solidBrush.Color.R - val + rand.Next(2 * val + 1))), Math.Min(255, Math.Max(0, solidBrush.Color.G - val + rand.Next(2 * val + 1))), Math.Min(255, Math.Max(0, solidBrush.Color.B - val + rand.Next(2 * val + 1))));
                                g.DrawRectangle(pen, j * num3, k * num4, num8, num9);
                            }
                        }
                    }
                }
            }
            g.Dispose(); g = null;
            solidBrush.Dispose(); solidBrush = null;
            pen.Dispose(); pen = null;

            // Restores the source alpha on the painted copy before both images go to the base
            // class's ApplyBrush.
            CopyAlpha(srcImg, baseImg);
            return base.ApplyBrush(srcImg, baseImg);
        }
    }
  }
