/*
 * Builds pop-art images by drawing one clip-art shape, picked from a supplied list, onto or around
 * the source picture. The list arrives through SetClipArtItems. The current pick is held twice: as
 * clipIndex and as the text "fontFamily character" in info.String1, and the property accessors
 * keep the two in step. Apply clamps the index, then sends the image by effectType to CutOut1,
 * CutOut2, Camera or the tiled ApplySlaughter, which draws each tile through DrawHats. Camera and
 * DrawHats recolour the shared brush1 and brush2 fields on each call instead of creating new
 * brushes.
 */
using RenleZa;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace PopArtLibrary
{
    public class TomSlaughter : Filter
    {
        /// <summary>
        /// Stays null until SetClipArtItems runs; every drawing path and index setter checks it
        /// first.
        /// </summary>
        private List<ClipArtItem> clipArtItems = null;
        /// <summary>
        /// May hold an out-of-range value after SetParam or RandomValues until SetClipIndex clamps
        /// it.
        /// </summary>
        public int clipIndex = 0;
        public override void Init()
        {
            // Reading ClipArtName here also clamps clipIndex and refreshes info.String1 when a
            // list is present.
            info.stringPar[0] = new StringParameter(ClipArtName);
            info.Initialize(effectType, true, true, false);
        }
        public override void AfterOpen()
        {
            // Restores the selection from the saved text: the ClipArtName setter finds the
            // matching entry and moves clipIndex to it.
            ClipArtName = info.String1;
        }
        public override void RandomValues()
        {
            // Without a list there is no range to pick from, so the current index is kept.
            if (clipArtItems != null)
                clipIndex = Utility.Rand(rand, clipArtItems.Count);
        }
        public override IFilter Clone()
        {
            return new TomSlaughter(this);
        }
        public override int GetParamCount()
        {
            // The filter reports 60 parameter slots, and SetParam takes each slot number as a clip
            // index.
            return 60;
        }
        public override int GetParamMainIndex()
        {
            return 0;
        }
        public override void SetParam(int index)
        {
            // The value is stored raw; for example, 59 with a 10-item list stays 59 until Apply
            // clamps it.
            clipIndex = index;
        }

        // Constructors
        public TomSlaughter(EffectType effectType)
        {
            this.effectType = effectType;
            Init();
        }
        public TomSlaughter(TomSlaughter tomSlaughter)
        {
            this.effectType = tomSlaughter.effectType;
            // Copies the list reference, so the clone and the source share one list object.
            this.clipArtItems = tomSlaughter.clipArtItems;
            // Goes through the property, so the index is clamped to the shared list and String1 is
            // set before Init reads ClipArtName.
            this.ClipArtIndex = tomSlaughter.ClipArtIndex;
            Init();
        }

        // Static methods
        public static bool IsTomSlaughter(EffectType type)
        {
            // Returns true only for the kinds named in this condition; every other EffectType
            // gives false.
            if (type == EffectType.PopArt_CutOut_1 ||
                type == EffectType.PopArt_CutOut_2 ||
                type == EffectType.PopArt_Glamor ||
                type == EffectType.PopArt_Dream ||
                type == EffectType.PopArt_Camera ||
                type == EffectType.Slaughter ||
                type == EffectType.Slaughter_Graphic ||
                // The kinds the filter collection builds: those PreviewHandler opens in the
                // clip-art dialog and the TomSlaughter... kinds. Apply draws them as the grid.
                type == EffectType.TomSlaughtersLetterArt || type == EffectType.JazzLandscape ||
                type == EffectType.ManhattanMuralArt || type == EffectType.TestPatternArt ||
                type == EffectType.TimelessArt || type == EffectType.Relief3 || type == EffectType.Relief ||
                type == EffectType.TomSlaughterInverted || type == EffectType.TomSlaughterSwampMonster ||
                type == EffectType.TomSlaughterAquarellaSpring || type == EffectType.TomSlaughterDebonair ||
                type == EffectType.TomSlaughterPlasticPuppet || type == EffectType.TomSlaughterPotionOfLove ||
                type == EffectType.TomSlaughterThePhantom)
                return true;
            return false;
        }

        /// <summary>
        /// The language argument is not used here; only the list reference is kept.
        /// </summary>
        public override void SetClipArtItems(List<ClipArtItem> clipArtItems, int language)
        {
            this.clipArtItems = clipArtItems;
        }

        /// <summary>
        /// Both accessors go through SetClipIndex, so even a read can change clipIndex and rewrite
        /// info.String1.
        /// </summary>
        public int ClipArtIndex
        {
            get
            {
                SetClipIndex(clipIndex);
                return clipIndex;
            }
            set
            {
                SetClipIndex(value);
            }
        }
        private void SetClipIndex(int index)
        {
            if (clipArtItems != null)
            {
                // Keeps the index between 0 and Count − 1, so a raw SetParam value of 59 with 10
                // items becomes 9.
                clipIndex = Utility.Clamp(index, 0, clipArtItems.Count - 1);
                // The saved name is the font family and the character joined by one space, the
                // same form the ClipArtName setter compares against.
                info.String1 = clipArtItems[clipIndex].fontFamily + " " + clipArtItems[clipIndex].character;
            }
        }
        /// <summary>
        /// The getter returns the stored String1 unchanged when there is no list.
        /// </summary>
        private string ClipArtName
        {
            get
            {
                SetClipIndex(clipIndex);
                return info.String1;
            }
            set
            {
                // The first entry whose joined name equals value wins. If none matches, clipIndex
                // and String1 stay as they were.
                if (clipArtItems != null)
                    for (int i = 0; i < clipArtItems.Count; i++)
                        if (clipArtItems[i].fontFamily + " " + clipArtItems[i].character == value)
                        {
                            clipIndex = i;
                            info.String1 = value;
                            break;
                        }
            }
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            // With no list there is no shape to draw, so a copy of the source is returned and the
            // caller always gets a new bitmap.
            if (clipArtItems == null)
                return (Bitmap)srcImg.Clone();
            // SetParam stores the index unclamped; clamp it to the list before drawing.
            SetClipIndex(clipIndex);

            if (effectType == EffectType.PopArt_CutOut_1)
                return CutOut1(srcImg);
            else if (effectType == EffectType.PopArt_CutOut_2)
                return CutOut2(srcImg);
            else if (effectType == EffectType.PopArt_Camera ||
                    effectType == EffectType.PopArt_Glamor ||
                    effectType == EffectType.PopArt_Dream)
                return Camera(srcImg);

            // Slaughter, Slaughter_Graphic and every other kind not matched above are drawn as the
            // three-by-three grid.
            return ApplySlaughter(srcImg);
        }

        /// <summary>
        /// Produces a photo frame around a white mat, with the photo showing through the clip-art
        /// shape in the middle.
        /// </summary>
        private Bitmap CutOut1(Bitmap srcImg)
        {
            Bitmap tImg = (Bitmap)srcImg.Clone();

            Graphics g = Graphics.FromImage(tImg);
            SolidBrush whiteBrush = new SolidBrush(Color.White);
            TextureBrush tBrush = new TextureBrush(srcImg);

            // Integer division comes first: for 1000×800, min/25 = 32, so th = tw = 32. Images
            // under 25 pixels on the short side get 1.
            float th = Math.Max(1, Math.Min(tImg.Width, tImg.Height) / 25), tw = th;
            // The shape is inset three bands on each side: for 1000×800 it sits at (96, 96) with
            // size 808×608.
            GraphicsPath gp = ShapeProvider.GetGraphicsPath(clipArtItems[clipIndex].gp, 3 * th, 3 * tw, tImg.Width - 6 * th, tImg.Height - 6 * tw);

            g.SmoothingMode = SmoothingMode.None;
            g.Clear(Color.White);

            // Paints the source back in as a band that starts one band in; the next fill whites
            // out everything from two bands in, leaving a photo strip between white borders.
            g.FillRectangle(tBrush, th, tw, tImg.Width - 2 * th, tImg.Height - 2 * tw);
            g.FillRectangle(whiteBrush, 2 * th, 2 * tw, tImg.Width - 4 * th, tImg.Height - 4 * tw);

            g.SmoothingMode = SmoothingMode.AntiAlias;
            // The texture brush is aligned to the source, so the shape shows the photo pixels that
            // lie under it.
            g.FillPath(tBrush, gp);

            g.Dispose();
            g = null;
            whiteBrush.Dispose();
            whiteBrush = null;
            tBrush.Dispose();
            tBrush = null;
            gp.Dispose();
            gp = null;

            return tImg;
        }

        /// <summary>
        /// Puts the colour photo, cut to the clip-art shape and given a drop shadow, over a
        /// grayscale copy of the source.
        /// </summary>
        private Bitmap CutOut2(Bitmap srcImg)
        {
            Bitmap img = (new Grayscale()).Apply(srcImg);
            Bitmap alphaImg = MyImage.NewImage(img);

            // For 1000×800, m = 800 and del = 32.0. Unlike CutOut1, this division is done in
            // float.
            int m = Math.Max(1, Math.Min(img.Width, img.Height));
            float del = m / 25.0f;
            GraphicsPath path = ShapeProvider.GetGraphicsPath(clipArtItems[clipIndex].gp, del, del, img.Width - 2 * del, img.Height - 2 * del, 0, false, false);

            Graphics g = Graphics.FromImage(alphaImg);
            TextureBrush tBrush = new TextureBrush(srcImg);

            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.FillPath(tBrush, path);

            g.Dispose();
            g = null;

            DropShadow dropSh = new DropShadow();
            // The shadow settings grow with image size: for m = 800 they are 8, 8 and 80.
            dropSh.info.Int1 = 4 + m / 200; dropSh.info.Int2 = 4 + m / 200; dropSh.info.Int3 = 40 + m / 20;
            // The position is taken from the image before the shadow is applied; the shadowed
            // result is then drawn shifted back by it onto the grayscale base.
            Point p = dropSh.OrgImagePosition(alphaImg);
            dropSh.Apply(ref alphaImg);

            g = Graphics.FromImage(img);
            g.DrawImage(alphaImg, -p.X, -p.Y);

            g.Dispose();
            g = null;
            Utility.DisposeImage(ref alphaImg);
            tBrush.Dispose();
            tBrush = null;
            path.Dispose();
            path = null;

            return img;
        }

        /// <summary>
        /// These brushes and the pen are shared by every call and recoloured before each use, so
        /// one instance should not draw two images at once.
        /// </summary>
        SolidBrush brush1 = new SolidBrush(Color.Black);
        SolidBrush brush2 = new SolidBrush(Color.White);
        Pen pen = new Pen(Color.Black, 5.0f);

        /// <summary>
        /// Draws a two-tone background with the shape filled and outlined on top; the source pixels
        /// are fully covered by the clear.
        /// </summary>
        private Bitmap Camera(Bitmap srcImg)
        {
            int w = srcImg.Width;
            int h = srcImg.Height;
            int t = h / 2;

            Bitmap img = (Bitmap)srcImg.Clone();
            Graphics g = Graphics.FromImage(img);

            g.SmoothingMode = SmoothingMode.None;

            if (effectType == EffectType.PopArt_Camera)
            {
                // Apply only sends the three PopArt kinds tested here, so one branch always sets
                // the colours.
                g.Clear(Color.FromArgb(0, 118, 190));
                brush1.Color = Color.FromArgb(255, 40, 0);
                brush2.Color = Color.White;
            }
            else if (effectType == EffectType.PopArt_Glamor)
            {
                g.Clear(Color.FromArgb(255, 213, 12));
                brush1.Color = Color.FromArgb(255, 61, 25);
                brush2.Color = Color.FromArgb(107, 110, 117);
            }
            else if (effectType == EffectType.PopArt_Dream)
            {
                g.Clear(Color.FromArgb(44, 206, 133));
                brush1.Color = Color.FromArgb(255, 160, 0);
                brush2.Color = Color.White;
            }

            // The lower half from t = h / 2 is painted in brush1 over the cleared colour.
            g.FillRectangle(brush1, 0, t, w, h - t);

            g.SmoothingMode = SmoothingMode.AntiAlias;

            // The shape is inset by a tenth on each side: for 1000×800 it sits at (100, 80) with
            // size 800×640.
            int x = w / 10, y = h / 10;
            GraphicsPath path = ShapeProvider.GetGraphicsPath(clipArtItems[clipIndex].gp, x, y, w - 2 * x, h - 2 * y);

            // For 1000×800 the outline is (1800) / 200 = 9 pixels wide, and never less than 1.
            pen.Width = Math.Max(1, (w + h) / 200);
            pen.LineJoin = LineJoin.Round;
            g.FillPath(brush2, path);
            g.DrawPath(pen, path);

            path.Dispose();
            path = null;
            g.Dispose();
            g = null;

            return img;
        }

        private Bitmap ApplySlaughter(Bitmap srcImg)
        {
            bool bChangeSize;
            // Each tile is w×h, with the size chosen so that a 3×3 canvas is allowed.
            Size maxSize = Utility.MaxImageSize(srcImg.Width, srcImg.Height, 3, 3, out bChangeSize);
            int w = maxSize.Width;
            int h = maxSize.Height;

            // The canvas is three tiles wide and three high; tile (column, row) starts at (column
            // × w, row × h).
            Bitmap img = MyImage.NewImage(srcImg, 3 * w, 3 * h, Color.White);
            Graphics g = Graphics.FromImage(img);

            Color lightGray = Color.FromArgb(205, 205, 205);
            Color blue = Color.FromArgb(71, 107, 178);

            // Only Slaughter uses this palette; all other grid kinds use the second one.
            if (effectType == EffectType.Slaughter)
            {
                Color pink = Color.FromArgb(229, 92, 45), yellow = Color.FromArgb(247, 234, 17);
                DrawHats(g, pink, lightGray, 0, 0, w, h);
                DrawHats(g, lightGray, pink, w, 0, w, h);
                DrawHats(g, Color.FromArgb(132, 204, 193), pink, 2 * w, 0, w, h);
                DrawHats(g, Color.Black, blue, 0, h, w, h);
                DrawHats(g, yellow, Color.Black, w, h, w, h);
                DrawHats(g, pink, Color.FromArgb(178, 178, 178), 2 * w, h, w, h);
                DrawHats(g, blue, Color.Black, 0, 2 * h, w, h);
                DrawHats(g, Color.FromArgb(234, 152, 34), blue, w, 2 * h, w, h);
                DrawHats(g, Color.Black, Color.White, 2 * w, 2 * h, w, h);
            }
            else
            {
                Color orange = Color.FromArgb(204, 102, 52), yellow = Color.FromArgb(246, 221, 98);
                DrawHats(g, Color.Black, blue, 0, 0, w, h);
                DrawHats(g, Color.FromArgb(143, 191, 152), lightGray, w, 0, w, h);
                DrawHats(g, yellow, blue, 2 * w, 0, w, h);
                DrawHats(g, Color.White, Color.Black, 0, h, w, h);
                DrawHats(g, orange, Color.White, w, h, w, h);
                DrawHats(g, Color.Black, Color.White, 2 * w, h, w, h);
                DrawHats(g, Color.FromArgb(178, 178, 178), blue, 0, 2 * h, w, h);
                DrawHats(g, yellow, orange, w, 2 * h, w, h);
                DrawHats(g, blue, lightGray, 2 * w, 2 * h, w, h);
            }

            g.Dispose();
            g = null;
            return img;
        }

        /// <summary>
        /// Fills one tile with c1, then draws the shape in c2 inset by a tenth. For w = 400 and h =
        /// 300 the inset is 40 and 30 and the shape is 320×240.
        /// </summary>
        private void DrawHats(Graphics g, Color c1, Color c2, int x, int y, int w, int h)
        {
            try
            {
                g.SmoothingMode = SmoothingMode.None;
                brush1.Color = c1;
                g.FillRectangle(brush1, x, y, w, h);
                g.SmoothingMode = SmoothingMode.AntiAlias;

                int tw = w / 10, th = h / 10;
                GraphicsPath gp = ShapeProvider.GetGraphicsPath(clipArtItems[clipIndex].gp, x + tw, y + th, w - 2 * tw, h - 2 * th);
                brush2.Color = c2;
                g.FillPath(brush2, gp);

                gp.Dispose();
                gp = null;

            }
            catch (Exception err)
            {
                // A failure in one tile is reported and does not stop the remaining tiles from
                // drawing.
                MyMsgBox.ErrorBoxDev(err);
            }
        }

    }
}
