/*
 * Gathers small data holders for positions, mosaic tiles and collage grid layouts alongside two
 * brushes. SpotHealingBrush takes a same-sized mask bitmap through MaskImage before Apply. Apply
 * first collects the masked pixels that border unmasked ones and records their colours. It then
 * recolours each unmasked pixel toward a distance-weighted mix of those colours, scaled by the
 * strength setting. TetrisPen stamps a randomly coloured block onto a grid whose cell size follows
 * the pen width.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using RenleZa;
using System.Drawing.Imaging;

namespace PopArtLibrary
{
    /// <summary>
    /// A position with an angle, stored as given.
    /// </summary>
    public class PosInfo
    {
        public int X = 0;
        public int Y = 0;
        public float angle = 0;

        public PosInfo(int X, int Y, float angle)
        {
            this.X = X;
            this.Y = Y;
            this.angle = angle;
        }

    }

    /// <summary>
    /// Four mean colours with defaults of -1 for bitmap, 2000 for stddev and 50 for opacity. The
    /// parameterless constructor leaves every mean entry at the default Color.
    /// </summary>
    public class MosaicTile
    {
        public Color[] mean = new Color[4];
        public int bitmap  = -1;
        public double stddev = 2000;
        public double opacity = 50;

        public MosaicTile()
        {
        }

        public MosaicTile(Color color0, Color color1, Color color2, Color color3)
        {
            mean[0] = color0;
            mean[1] = color1;
            mean[2] = color2;
            mean[3] = color3;
        }
    }

    /// <summary>
    /// One cell of a collage grid, given by column i, row j and an optional shape.
    /// </summary>
    public class TemplateItem
    {
        public int i = 0;
        public int j = 0;
        public ShapeType shapeType = ShapeType.None;

        public TemplateItem(int i, int j, ShapeType shapeType)
        {
            this.i = i;
            this.j = j;
            this.shapeType = shapeType;
        }
    }

    /// <summary>
    /// A w-by-h grid of template items, with an optional border flag and bitmap.
    /// </summary>
    public class CollageTemplate
    {
        public List<TemplateItem> templateItems = new List<TemplateItem>();
        public int w = 1;
        public int h = 1;
        public bool border = false;
        public Bitmap bm = null;

        public CollageTemplate(int w, int h, bool border)
        {
            this.w = w;
            this.h = h;
            this.border = border;
        }

        public void AddTemplateItem(int i, int j)
        {
            AddTemplateItem(i, j, ShapeType.None);
        }

        public void AddTemplateItem(int i, int j, ShapeType shapeType)
        {
            // Items at i >= w or j >= h are dropped, and so is any item once w × h items exist. In
            // a 2-by-2 grid, (2, 0) is rejected and so is a fifth item. Negative indices and
            // repeated cells are not checked.
            if (i < w && j < h && templateItems.Count < (w * h))
            {
                templateItems.Add(new TemplateItem(i, j, shapeType));
            }
        }

        public int Count
        {
            get
            {
                return templateItems.Count;
            }
        }
    }

    public class SpotHealingBrush : Filter
    {
        public override void Init()
        {
            base.effectType = EffectType.HealingBrush;
            // The single strength parameter, 0 to 100 with a default of 75, is read later as
            // info.Int1.
            info.Initialize(effectType, false, false, true, new IntParameter(LanguageItem.Strength, 75, 0, 100, LanguageItem.Percent, ""));
        }        
        
        public override IFilter Clone()
        {
            return base.Clone(new SpotHealingBrush());
        }
   
        /// <summary>
        /// Mask set through the write-only MaskImage property. Apply uses it only when its size
        /// matches the source.
        /// </summary>
        Bitmap mskImg = null;

        public SpotHealingBrush()
        {
            Init();
        }

        public Bitmap MaskImage
        {
            set
            {
                mskImg = value;
            }
        }

        public unsafe override Bitmap Apply(Bitmap srcImg)
        {
            // With no mask, or a mask of a different size, the result is an unchanged copy.
            if (mskImg == null || mskImg.Width != srcImg.Width || mskImg.Height != srcImg.Height) return (Bitmap)srcImg.Clone();

            int width = srcImg.Width;
            int height = srcImg.Height;

            Bitmap result = (Bitmap)srcImg.Clone();
            BitmapData srcData = Utility.LockBits(result, width, height);
            // The mask is read as 32-bit BGRA, so index 2 is red; a red value of 255 marks a pixel
            // as masked.
            BitmapData maskData = mskImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            // The row padding is also used to advance the mask pointer, so both locked buffers
            // must have the same stride.
            int offset = srcData.Stride - width * 4;
            byte* src = (byte*)srcData.Scan0.ToPointer();
            byte* srcSave = src;
            byte* mask = (byte*)maskData.Scan0.ToPointer();
            byte* maskSave = mask;

            List<Point> pdsList = new List<Point>();
            // Marks every neighbour already examined, masked or not, so each boundary pixel enters
            // pdsList once.
            bool[,] isAdded = new bool[width, height];
                    
            // create pds data
            for (int y = 0; y < height; y++)
            {
                // First pass: the eight neighbours of each unmasked pixel are checked, and any
                // masked neighbour is recorded as a boundary pixel.
                for (int x = 0; x < width; ++x, mask+=4)
                {
                    if (mask[2] != 255)
                    {
                        // not masked
                        for (int dx = -1; dx < 2; dx++)
                        {
                            for (int dy = -1; dy < 2; dy++)
                            {
                                if (dx != 0 || dy != 0)
                                {
                                    int xNext = x + dx;
                                    int yNext = y + dy;
                                    if (xNext >= 0 && xNext < width && yNext >= 0 && yNext < height && !isAdded[xNext, yNext])
                                    {
                                        byte * mask2 = maskSave + yNext * maskData.Stride + 4 * xNext;
                                        if (mask2[2] == 255)
                                        {
                                            // masked pixel found
                                            pdsList.Add(new Point(xNext, yNext));
                                        }
                                        isAdded[xNext, yNext] = true;
                                    }
                                }
                            }
                        }
                    }
                }
                mask += offset;
            }

            int pds_cnt = pdsList.Count;
            // Without boundary pixels there is nothing to blend from, so both bitmaps are unlocked
            // and the copy is returned.
            if (pds_cnt == 0)
            {
                Utility.UnlockBits(result, srcData);
                Utility.UnlockBits(mskImg, maskData);
                return result;
            }

            double[] pdsR = new double[pds_cnt];
            double[] pdsG = new double[pds_cnt];
            double[] pdsB = new double[pds_cnt];


            double sumR = 0;
            double sumG = 0;
            double sumB = 0;
        
            double sumF = 0;

            // Boundary colours are stored per channel in the same order as pdsList.
            for (int i = 0; i < pds_cnt; i++)
            {
                byte* p = src + pdsList[i].Y * srcData.Stride + 4 * pdsList[i].X;
                pdsR[i] = p[2];
                pdsG[i] = p[1];
                pdsB[i] = p[0];

                sumR += p[2];
                sumG += p[1];
                sumB += p[0];
            }

            sumR /= pds_cnt;
            sumG /= pds_cnt;
            sumB /= pds_cnt;
        
            // Both pointers are rewound for the second pass over the image.
            src = srcSave;
            mask = maskSave;
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; ++x, src+=4, mask+=4)
                {
                    // The second pass changes only pixels that are not masked. Masked pixels keep
                    // their values.
                    if (mask[2] != 255) // pixel is not masked
                    {
                        double rx = 0;
                        double gx = 0;
                        double bx = 0;

                        sumF = 0;

                        int bpsd = srcData.Stride;
                      
                        // Tracks the squared distance to the nearest boundary pixel, starting from
                        // a large sentinel.
                        double dmin_2 = 100000;

                    
                        for (int i = 0; i < pds_cnt; i++)
                        {
                            double dx = Math.Abs(pdsList[i].X - x);
                            double dy = Math.Abs(pdsList[i].Y - y);
                            double ds2 = dx * dx + dy * dy;
                            if (ds2 < dmin_2)
                                dmin_2 = ds2;
                            // The weight is |dx - dy| divided by the cube of the squared distance.
                            // At dx = 1, dy = 0 it is 1, and at dx = 2, dy = 0 it is 2 / 64.
                            // Pixels on an exact diagonal (dx = dy) get weight 0 and are skipped.
                            double fx = (Math.Abs(dx - dy)) / ds2 / ds2 / ds2;
                            if (fx > 0)
                            {
                                rx += pdsR[i] * fx;
                                gx += pdsG[i] * fx;
                                bx += pdsB[i] * fx;
                                sumF += fx;
                            }                    
                        }

                        double rr;
                        double gg;
                        double bb;

                        // When every weight is 0, the pixel keeps its colour.
                        if (sumF > 0)
                        {
                            rr = rx / sumF;
                            gg = gx / sumF;
                            bb = bx / sumF;

                            if(info.Int1 == 100)
                            {
                                // healing strength with 100 ==> full replacement
                                src[2] = (byte)rr;
                                src[1] = (byte)gg;
                                src[0] = (byte)bb;
                                continue;
                            }

                            double rOld = src[2];
                            double gOld = src[1];
                            double bOld = src[0];

                           // The averaged colour's share grows with distance: dmin_2 / (dmin_2 +
                           // 5). At distance 1, the result is (rr + 5 × old) / 6.
                           rr = (dmin_2 * rr + 5 * rOld) / (dmin_2 + 5);
                            gg = (dmin_2 * gg + 5 * gOld) / (dmin_2 + 5);
                            bb = (dmin_2 * bb + 5 * bOld) / (dmin_2 + 5);

                            double df_r = Math.Abs(rOld - rr);
                            double df_g = Math.Abs(gOld - gg);
                            double df_b = Math.Abs(bOld - bb);

                            double stdDev = 6.93;
                            // The change weight is strength / 100 times the colour distance
                            // between the old and blended values. At strength 50 with a distance
                            // of 20, the weight is 10, so the new colour gets 10 / 16.93 ≈ 0.59. A
                            // strength of 0 or a distance of 0 leaves the pixel unchanged.
                            double changeParam = info.Int1 / 100d * Math.Sqrt(df_r * df_r + df_g * df_g + df_b * df_b);

                            double sumFMin = stdDev + changeParam;

                            byte rFinal = (byte)((stdDev * rOld + changeParam * rr) / sumFMin);
                            byte gFinal = (byte)((stdDev * gOld + changeParam * gg) / sumFMin);
                            byte bFinal = (byte)((stdDev * bOld + changeParam * bb) / sumFMin);

                            src[2] = rFinal;
                            src[1] = gFinal;
                            src[0] = bFinal;
                        }
                    }
                }
                src += offset;
                mask += offset;
            }
            // Both bitmaps are unlocked before the result is returned.
            Utility.UnlockBits(result, srcData);
            Utility.UnlockBits(mskImg, maskData);
            return result;
        }

    }

    public class TetrisPen : MagicPen
    {
        public override void Init()
        {
            base.effectType = EffectType.TetrisPen;
            Spacing = 10;
            // Size in pixels from 20 to 1000 with a default of 100, plus seven colour parameters.
            // DrawShape picks among the colours at random.
            info.Initialize(effectType, false, false, true, new IntParameter(LanguageItem.Size, 100, 20, 1000, LanguageItem.Pixel, "px"), null, null, null, null, null, null, null, new ColorParameter(Color.FromArgb(192,0,192), LanguageItem.Color1), new ColorParameter(Color.FromArgb(224,128,0), LanguageItem.Color2), new ColorParameter(Color.FromArgb(192,0,0), LanguageItem.Color3), new ColorParameter(Color.FromArgb(249,214,22), LanguageItem.Color4), new ColorParameter(Color.FromArgb(0,0,192), LanguageItem.Color5), new ColorParameter(Color.FromArgb(0,192,192), LanguageItem.Color6), new ColorParameter(Color.FromArgb(0,192,0), LanguageItem.Color7));

            Preview = false;
        }

        public override IFilter Clone()
        {
            return base.Clone(new TetrisPen());
        }

        Tetris tetris = new Tetris();

        public TetrisPen()
        {
            Init();
        }

        public override void DrawShape(Graphics g, float x, float y, int w)
        {
            try
            {
                // Negative coordinates are ignored, and any exception during drawing is swallowed.
                if (x < 0 || y < 0) return;
                // The cell size is a quarter of w, at least 5. With w 100, the size is 25, and x
                // 130 maps to column 5.
                int size = Math.Max(5, w / 4);
                tetris.Pixelsize = size;
                tetris.DrawRandomBlock(g, info.colorPar[Utility.Rand(rand, 7)].Value, (int)(x / size), (int)(y / size));                     
            }
            catch { }
        }
    }

    /// <summary>
    /// Holds two points, built either from four coordinates or from two Points.
    /// </summary>
    public class L
    {
        public Point p1;
        public Point p2;

        public L(int x1, int y1, int x2, int y2)
        {
            p1 = new Point(x1, y1);
            p2 = new Point(x2, y2);
        }

        public L(Point point1, Point point2)
        {
            p1 = point1;
            p2 = point2;
        }
    }

}
