/*
 * Renders the image as a grid of round dots. The source is split into square cells Int1 pixels
 * wide, and each cell's average color is stored, pushed to full saturation when Bool1 is set. A
 * filled circle of that color is then drawn per cell on a Color1 background, and the result goes
 * through ApplyBrush. SetParam and GetParamName expose a fixed set of presets that vary the cell
 * size and the saturation switch.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using RenleZa;

using System.Xml.Serialization;

using ColorSpace;

namespace PopArtLibrary
{   
	public class DiscoLights : Filter
	{
        public override void Init()
        {
            effectType = EffectType.DiscoLights;
            // Defaults: 20 px cells within 10 to 100, saturation forcing on, and a black
            // background.
            info.Initialize(effectType, false, false, true, new IntParameter(LanguageItem.SquareSize, 20, 10, 100, LanguageItem.Value, "px"), new BoolParameter(LanguageItem.SameColor, true, LanguageItem.ColorCorrection), null, new ColorParameter(LanguageItem.BackColor, Color.Black, LanguageItem.ColorSelection), null);
		}

        public override void RandomValues()
        {
            // Random settings draw a cell size from Utility.Rand between 1 and 50, and a dark
            // background color from PMS.
            info.Int1 = Utility.Rand(rand, 1, 50);
            info.Color1 = ColorSpace.PMS.GetDarkColor(rand);
        }

		public override IFilter Clone()
		{
			return Clone(new DiscoLights());
		}

		public DiscoLights()
  		{
            Init();
		}

        public override int GetParamCount()
        {
            // Forty presets: twenty cell sizes, each with saturation forcing on and then off.
            return 40;
        }

        public override int GetParamMainIndex()
        {
            return 0;
        }
        
        /// <summary>
        /// Index 5 gives a 15 px cell with Bool1 true, and index 25 gives 15 px with Bool1 false.
        /// Every preset also resets the background to black.
        /// </summary>
        public override void SetParam(int index)
        {
            if (index < 20)
            { 
                info.Int1 = 10 + index;
                info.Bool1 = true;
            }
            else
            { 
                info.Int1 = 10 + index - 20;
                info.Bool1 = false;
            }
            info.Color1 = Color.Black;
        }

        /// <summary>
        /// Building the name applies the preset to info as a side effect, so the filter's current
        /// settings change.
        /// </summary>
        public override string GetParamName(int language, int index)
        {
            SetParam(index);
            return info.TextInt1Bool1(language, 1, 1);
        }

        public override unsafe Bitmap Apply(Bitmap srcImg)
        {
            int width = srcImg.Width;
            int height = srcImg.Height;

            BitmapData srcData = Utility.LockBits(srcImg, width, height, ImageLockMode.ReadOnly);
            byte* src = (byte*)srcData.Scan0.ToPointer();

            int size = info.Int1;
            // Cell counts round up so partial cells at the right and bottom edges still get a dot.
            // Example: width 105 with size 20 gives 5 full cells plus one partial, so 6.
            int widthTmp = width / size;
            int heightTmp = height / size;
            if (width % size > 0) widthTmp++;
            if (height % size > 0) heightTmp++;
            // Per-cell storage in red, green, blue order, indexed by cell column then cell row.
            byte[, ,] colors = new byte[widthTmp, heightTmp, 3];

            for (int x0 = 0; x0 < widthTmp; ++x0)
            {
                for (int y0 = 0; y0 < heightTmp; ++y0)
                {
                    double red = 0, green = 0, blue = 0;
                    int cnt = 0;
                    for (int i = 0; i < size; i++)
                    {
                        for (int j = 0; j < size; j++)
                        {
                            // Pixels of an edge cell that fall outside the image are skipped, so
                            // the average is taken over only the pixels that exist.
                            if ((x0 * size + j < width) && (y0 * size + i < height))
                            {
                                byte* ptrSrc = src + ((y0 * size + i) * srcData.Stride) + ((x0 * size + j) * 4);
                                red += ptrSrc[2];
                                green += ptrSrc[1];
                                blue += ptrSrc[0];
                                cnt++;
                            }
                        }
                    }
                    // Every cell's top-left pixel lies inside the image because the cell counts
                    // are rounded-up divisions, so cnt is at least 1 here.
                    if (cnt > 0)
                    { 
                        RGB col = new RGB(Utility.Byte(red / cnt), Utility.Byte(green / cnt), Utility.Byte(blue / cnt));

                        // With Bool1 set, hue and lightness are kept and saturation is forced to
                        // 1, giving vivid dots.
                        if (info.Bool1)
                        {
                            HSL hsl = ColorSpaceConverter.RGB2HSL(col);
                            hsl.S = 1;
                            ColorSpaceConverter.HSL2RGB(hsl, col);
                        }

                        colors[x0, y0, 0] = col.Red;
                        colors[x0, y0, 1] = col.Green;
                        colors[x0, y0, 2] = col.Blue;
                    }
                }
            }

            // The source is unlocked before drawing starts.
            Utility.UnlockBits(srcImg, srcData);

            // The new image is filled with Color1, which shows between and around the dots.
            Bitmap dstImg = MyImage.NewImage(srcImg, info.Color1);

            Graphics gr = Graphics.FromImage(dstImg);
            gr.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            SolidBrush brush = new SolidBrush(info.Color1);
            // The margin inside each cell is a tenth of the size, but at least 1. Example: size 20
            // gives margin 2, so each circle is 16 px wide and starts 2 px into its cell.
            int offset = Math.Max(1, size / 10);
            for (int x0 = 0; x0 < widthTmp; ++x0)
            {
                for (int y0 = 0; y0 < heightTmp; ++y0)
                {
                    // The stored red, green and blue bytes rebuild an opaque color for the brush.
                    brush.Color = Color.FromArgb(colors[x0, y0, 0], colors[x0, y0, 1], colors[x0, y0, 2]);
                    gr.FillEllipse(brush, x0 * size + offset, y0 * size + offset, size - 2 * offset, size - 2 * offset);
                }
            }
            gr.Dispose();
            gr = null;

            return ApplyBrush(srcImg, dstImg);
        }
	}
}
