/*
 * Turns an image into a dot painting. A Canny edge map decides where the first pass stamps dots in
 * the first colour. A second pass then fills the remaining space with dots coloured from a
 * colour-reduced copy of the source. Both passes share two spacing checks: a list of placed
 * centres tested by squared distance, and a white mask on which each stamp paints a slightly
 * larger black disk. The first pass must run first, because the second pass reuses its inner-dot
 * brush for source colours.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Drawing.Imaging;
using System.Drawing;
using ColorSpace;
using RenleZa;

namespace PopArtLibrary
{
   public class AboriginalArt : Filter
    {
        public override void Init()
        {
            effectType = EffectType.AboriginalArt;
            // Size defaults to 12 px within 2..100. The first switch chooses whether the canvas
            // starts from MyImage.NewImage(srcImg) or is filled with the background colour. The
            // second switch toggles the inner dot drawn in the second colour.
            info.Initialize(effectType, false, false, true, new IntParameter[] { new IntParameter( LanguageItem.Size, 12, 2, 100, LanguageItem.Pixel, "px") }, 
                new BoolParameter[] { new BoolParameter(LanguageItem.Colorful, false, LanguageItem.Monochromatic), new BoolParameter(LanguageItem.DotColorFromZenami,true,LanguageItem.SecondColorDotColorFromYourImage) }, 
                new ColorParameter[] { new ColorParameter(LanguageItem.FirstColor, Color.White, LanguageItem.White), new ColorParameter(LanguageItem.SecondColor, Color.Black, LanguageItem.Black), new ColorParameter(LanguageItem.BackgroundColor, Color.Black, LanguageItem.BackgroundColorPopUp) }, null);
        }

        public override IFilter Clone() { return base.Clone(new AboriginalArt()); }

        public override int GetParamCount() { return 2; }
        public override int GetParamMainIndex() { return 0; }
        public override void SetParam(int index)
        {
            // Two presets: index 0 turns the inner dots on, index 1 turns them off.
            info.Bool2 = index == 0;
        }
        public override string GetParamName(int language, int index)
        {
            // Applying the preset before reading its label means that asking for a name also
            // changes the filter's current settings.
            SetParam(index);
            return info.TextInt1Bool1(language, 1, 2);
        }

        /// <summary>
        /// The edge detector is reused across calls, and its threshold is reset to 15 on every
        /// Apply.
        /// </summary>
        private Canny canny = new Canny();

        public AboriginalArt() { this.Init(); }

        public override Bitmap Apply(Bitmap srcImg)
        {
            return Apply(srcImg, LanguageType.English);
        }

        public override unsafe Bitmap Apply(Bitmap srcImg, LanguageType language)
        {
            canny.info.Int1 = 15;
            Bitmap canniedBmp = canny.Apply(srcImg);

            List<Point> pointList = new List<Point>();

            int size = info.Int1;
            int halfSize = size / 2;
            // This is a threshold on squared centre distance. With size 12 it is 144 - 3 = 141, so
            // a new centre must be about 11.9 px or more from every placed one, close to one dot
            // diameter.
            int dist = (size * size) - (size / 4);

            Rectangle rect = new Rectangle(0, 0, size, size);
            // rect is the dot itself. rect2 is one pixel larger on each side and is drawn only on
            // the mask, so neighbouring dots keep a small gap.
            Rectangle rect2 = new Rectangle(0, 0, size + 2, size + 2);

            ReduceColors reduce = new ReduceColors();
            Bitmap out_bmp = info.Bool1? MyImage.NewImage(srcImg): MyImage.NewImage(srcImg, info.Color3);
            Bitmap reduceBmp = reduce.Apply(srcImg);

            Graphics g = Graphics.FromImage(out_bmp);
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

            // This is the occupancy mask. A pixel whose red channel is no longer 255 lies under an
            // earlier stamp, which rejects most candidates before the list scan.
            Bitmap randomWhiteBmp = MyImage.NewImage(srcImg, Color.White);
            Graphics g2 = Graphics.FromImage(randomWhiteBmp);
            g2.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

            #region draw stamps in canniedBmp's white pixels.

            int w = canniedBmp.Width;
            int h = canniedBmp.Height;
            BitmapData canniedData = Utility.LockBits(canniedBmp, w, h);
            // This is the row padding in bytes. The pointer advances 4 bytes per pixel and adds
            // this at each row end, so it stays on pixel (x, y).
            int offset = canniedData.Stride - w * 4;
            SolidBrush brush = new SolidBrush(info.Color1);
            SolidBrush brush2 = new SolidBrush(info.Color2);
            
            byte* canniedPtr = (byte*)canniedData.Scan0.ToPointer();
            for (int y = 0; y < h; ++y)
            {
                for (int x = 0; x < w; ++x, canniedPtr += 4)
                {
                    // Byte 2 of each 4-byte pixel is red in 32-bit BGRA bitmap data, so this pass
                    // stamps only where the edge map is fully white.
                    if (randomWhiteBmp.GetPixel(x, y).R != 255 || canniedPtr[2] != 255)
                        continue;

                    //Skip if too close to other places.
                    bool skip = false;
                    foreach (Point pt in pointList)
                    {
                        int dx = pt.X - x;
                        int dy = pt.Y - y;

                        if ((dx * dx + dy * dy) < dist)
                        {
                            skip = true;
                            break;
                        }
                    }
                    if (skip)
                        continue;

                    rect.X = x - halfSize;
                    rect.Y = y - halfSize;
                    rect2.X = x - halfSize - 1;
                    rect2.Y = y - halfSize - 1;
                    g.FillEllipse(brush, rect);

                    if (info.Bool2)
                    {
                        // The inner dot is half the outer size and offset by size/4 to sit
                        // centred. In the other branch it is jittered by -1..1 px per axis.
                        if (Utility.Rand(rand,100)<50)
                            g.FillEllipse(brush2, new Rectangle(rect.X + size / 4, rect.Y + size / 4, halfSize, halfSize));
                        else
                            g.FillEllipse(brush2, new Rectangle(rect.X + size / 4 - 1 + rand.Next(3), rect.Y + size / 4 - 1 + rand.Next(3), halfSize, halfSize));
                    }
                    // Marking the mask and recording the centre is what keeps later candidates in
                    // both passes away from this dot.
                    g2.FillEllipse(Brushes.Black, rect2);
                    pointList.Add(new Point(x, y));
                }
                canniedPtr += offset;
            }

            #endregion

            #region draw stamps in reduceBmp's pixels
            // The second pass rewinds to the same locked edge data and now accepts only non-edge
            // pixels.
            canniedPtr = (byte*)canniedData.Scan0.ToPointer();
            for (int y = 0; y < h; ++y)
            {
                for (int x = 0; x < w; ++x, canniedPtr += 4)
                {
                    // Randomly skips 0 or 1 extra pixel to break up a grid pattern. The pointer
                    // moves by the same count so it stays aligned with x, and the check keeps x
                    // inside the row.
                    if (x < w - 1)
                    {
                        int step = rand.Next(2);
                        x += step;
                        canniedPtr += step * 4;
                    }

                    if (randomWhiteBmp.GetPixel(x, y).R != 255 || canniedPtr[2] == 255)
                        continue;

                    //Skip if too close to other places.
                    bool skip = false;
                    foreach (Point pt in pointList)
                    {
                        int dx = pt.X - x;
                        int dy = pt.Y - y;

                        if ((dx * dx + dy * dy) < dist)
                        {
                            skip = true;
                            break;
                        }
                    }
                    if (skip)
                        continue;

                    // From here on brush2 holds the source colour instead of the second colour
                    // used in the first pass.
                    brush2.Color = reduceBmp.GetPixel(x, y);
                    
                    rect.X = x - halfSize;
                    rect.Y = y - halfSize;
                    rect2.X = x - halfSize - 1;
                    rect2.Y = y - halfSize - 1;
                    g.FillEllipse(brush2, rect);
                    g2.FillEllipse(Brushes.Black, rect2);
                   
                    pointList.Add(new Point(x, y));
                }
                canniedPtr += offset;
            }
            #endregion

            // The edge bitmap is unlocked before being disposed.
            Utility.UnlockBits(canniedBmp, canniedData);
            Utility.DisposeImage(ref canniedBmp);
            Utility.DisposeImage(ref randomWhiteBmp);
            g.Dispose(); g = null;
            g2.Dispose(); g2 = null;
            brush.Dispose(); brush = null;
            brush2.Dispose(); brush2 = null;
            return base.ApplyBrush(srcImg, out_bmp);
        }
    }
}
