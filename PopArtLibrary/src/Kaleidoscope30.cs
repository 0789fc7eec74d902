/*
 * Builds a 30-degree kaleidoscope tile from the source image and hands it, with the source, to the
 * inherited ApplyBrush. ApplySingle cuts a 30-60-90 wedge out of the image and arranges rotated
 * and mirrored copies of it in a 2m by √3·m tile. When Bool2 is set, ApplySeamlessTile halves the
 * source, runs ApplySingle and mirrors the tile four ways into a tile twice the size. Int1 picks
 * which part of the image feeds the wedge, and Bool1 turns the image by 90 degrees first.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using RenleZa;

namespace PopArtLibrary
{
    public class Kaleidoscope30 : RenleZa.Filter
    {
        public override void Init()
        {
            effectType = EffectType.PopArtKaleidoscope30;
            info.Initialize(effectType, false, false, true,
                new RenleZa.IntParameter(LanguageItem.RadiusOfInfluence, 50, 0, 100, LanguageItem.POPlus, "%"),
                null, null, null,
                new RenleZa.BoolParameter(LanguageItem.UseBackgroundColor, false, LanguageItem.GetBGColor),
                new RenleZa.BoolParameter(LanguageItem.SeamlessTile, false, LanguageItem.TileImageSeamlessly),
                new RenleZa.BoolParameter(LanguageItem.ConvexMode, false, LanguageItem.CustomConvexOption),
                null,
                new RenleZa.ColorParameter(LanguageItem.Color, Color.White, LanguageItem.MaterialColorDescription),
                null, null, null, null);
        }

        public override RenleZa.IFilter Clone()
        {
            return Clone(new Kaleidoscope30());
        }

        public override int GetParamCount()
        {
            return 40;
        }

        /// <summary>
        /// The 40 presets are two runs of 20: Int1 steps 0, 5, … 95, with Bool2 false for index
        /// 0–19 and true for 20–39. For example, index 27 gives Int1 = 35 and the seamless path;
        /// the other fields are always reset to the same values.
        /// </summary>
        public override void SetParam(int index)
        {
            if (index < 20)
            {
                info.Int1 = 5 * index;
                info.Bool2 = false;
            }
            else
            {
                info.Int1 = 5 * (index - 20);
                info.Bool2 = true;
            }
            info.Bool1 = false;
            info.Bool3 = true;
            info.Color1 = Color.White;
        }

        /// <summary>
        /// Calls SetParam, so asking for a name overwrites the filter's current settings with that
        /// preset.
        /// </summary>
        public override string GetParamName(int language, int index)
        {
            SetParam(index);
            return info.TextInt1Bool1(language, 1, 2);
        }

        public Kaleidoscope30()
            : base()
        {
            Init();
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            Bitmap tileImage;
            if (info.Bool2)
                tileImage = ApplySeamlessTile(srcImg);
            else
                tileImage = ApplySingle(srcImg);

            return ApplyBrush(srcImg, tileImage);
        }

        /// <summary>
        /// The halving keeps the output near the source's scale, because the mirrored result is
        /// twice the single tile in each direction; Math.Max keeps a 1-pixel source from becoming 0
        /// wide.
        /// </summary>
        public Bitmap ApplySeamlessTile(Bitmap srcImg)
        {
            int w = Math.Max(1, srcImg.Width / 2);
            int h = Math.Max(1, srcImg.Height / 2);
            Bitmap resized = new RenleZa.Resize(w, h, InterpolationMode.Bicubic).Apply(srcImg);
            Bitmap src = ApplySingle(resized);
            w = src.Width;
            h = src.Height;
            Graphics g = Graphics.FromImage(src);
            g.SmoothingMode = SmoothingMode.None;
            Bitmap tmp = (Bitmap)src.Clone();
            Bitmap tmpClone = RenleZa.MyImage.Clone(src, new Rectangle(0, 0, w / 2, h));
            tmpClone.RotateFlip(RotateFlipType.Rotate180FlipNone);
            g.DrawImage(tmpClone, 2, 0);
            g.DrawImage(tmpClone, 0, 0);
            RenleZa.Utility.DisposeImage(ref tmpClone);
            tmpClone = RenleZa.MyImage.Clone(src, new Rectangle(0, 0, w / 2, h));
            RenleZa.MyImage.RotateFlip(ref tmpClone, RotateFlipType.RotateNoneFlipX);
            g.DrawImage(tmpClone, w / 2, 0);
            RenleZa.Utility.DisposeImage(ref tmpClone);
            g.DrawImage(tmp, 0, 0);
            RenleZa.Utility.DisposeImage(ref tmp);
            g.Dispose();
            g = null;

            // RotateFlip changes src in place, so each flip builds on the one before. Top-left is
            // the tile as is, top-right is mirrored in x, then Rotate180FlipX (a vertical flip)
            // makes bottom-right the tile turned 180°, and a final x-flip leaves bottom-left
            // mirrored only vertically. Every edge then meets its own mirror image.
            Bitmap result = RenleZa.MyImage.NewImage(srcImg, 2 * w, 2 * h);
            g = Graphics.FromImage(result);
            g.SmoothingMode = SmoothingMode.None;
            g.DrawImage(src, 0, 0);

            RenleZa.MyImage.RotateFlip(ref src, RotateFlipType.RotateNoneFlipX);
            g.DrawImage(src, w, 0);

            RenleZa.MyImage.RotateFlip(ref src, RotateFlipType.Rotate180FlipX);
            g.DrawImage(src, w, h);

            RenleZa.MyImage.RotateFlip(ref src, RotateFlipType.RotateNoneFlipX);
            g.DrawImage(src, 0, h);

            g.Dispose();
            g = null;

            RenleZa.Utility.DisposeImage(ref resized);
            RenleZa.Utility.DisposeImage(ref src);

            return result;
        }

        public Bitmap ApplySingle(Bitmap srcImg)
        {
            int srcW = srcImg.Width;
            int srcH = srcImg.Height;
            int m = Math.Min(srcW, srcH);
            // n = 2m/√3, so n/2 = m/√3 and the wedge's legs keep a 1:√3 ratio. The value is
            // rounded half-up, but exactly .5 is not raised. For m = 300: n = 346.41, n0 = 346, sd
            // = 173.
            double n = m * Math.Sqrt(4.0 / 3);
            int n0 = (int)n;
            if (n - n0 > 0.5) n0++;

            float cy = 0, cx = 0;
            TextureBrush tb;
            Bitmap srcClone = null;

            // Bool1 samples a copy turned 90° (270° for portrait sources); the offsets below still
            // use the unrotated width and height.
            if (info.Bool1)
            {
                srcClone = (Bitmap)srcImg.Clone();
                srcClone.RotateFlip((srcH > srcW) ? RotateFlipType.Rotate270FlipNone : RotateFlipType.Rotate90FlipNone);
                tb = new TextureBrush(srcClone);
            }
            else
            {
                tb = new TextureBrush(srcImg);
            }

            Bitmap basePattern = RenleZa.MyImage.NewImage(srcImg, n0 / 2 + 1, m + 1);
            float sd = n0 / 2f;
            // This is a right triangle with legs sd and m, with a one-pixel step at the top-right
            // corner. Since sd/m = 1/√3, the angle at the bottom-left corner (0, m) is 30°.
            PointF[] pf = new PointF[] { new PointF(0, 0), new PointF(sd, 0), new PointF(sd, 1), new PointF(1, m), new PointF(0, m) };

            // Int1 is a percentage of the spare length along the longer side. In portrait the
            // product is integer-divided: 300×500 with Int1 50 gives cy = 50·200/100 = 100. In
            // landscape the division is in float: 500×300 gives cx = 50·(500−173)/100 = 163.5, and
            // the brush moves only when cx > 0.
            if (srcH > srcW)
            {
                cy = info.Int1 * (srcH - m) / 100;
                tb.TranslateTransform((sd - m) / 2, -cy);
            }
            else
            {
                cx = info.Int1 * (srcW - sd) / 100f;
                if (cx > 0) tb.TranslateTransform(-cx, 0);
            }
            Graphics g = Graphics.FromImage(basePattern);
            g.SmoothingMode = SmoothingMode.None;
            // The polygon is filled hard-edged and then again antialiased, so the inside is fully
            // covered and only the slanted edge gets blended pixels.
            g.FillPolygon(tb, pf);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.FillPolygon(tb, pf);
            g.Dispose();
            g = null;
            tb.Dispose();
            tb = null;

            RenleZa.Utility.DisposeImage(ref srcClone);

            // √3·m is the tile height, about 519 for m = 300. With seamless or Bool3 set, no
            // background colour is passed; otherwise Color1 fills the tile.
            double h = Math.Sqrt(3) * m;
            Bitmap tileImage;

            if (info.Bool2 || info.Bool3)
                tileImage = RenleZa.MyImage.NewImage(srcImg, 2 * m, (int)h);
            else
                tileImage = RenleZa.MyImage.NewImage(srcImg, 2 * m, (int)h, info.Color1);

            g = Graphics.FromImage(tileImage);
            g.SmoothingMode = SmoothingMode.None;

            Bitmap tmp;

            // The first copy is placed at the bottom-left corner. The next two are drawn under a
            // 30° rotation: with the default prepend order each copy is rotated about its own
            // origin, then moved to (m, 0) or (m/2, h/2).
            tmp = (Bitmap)basePattern.Clone();
            tmp.RotateFlip(RotateFlipType.Rotate270FlipX);
            g.DrawImage(tmp, 0, tileImage.Height - tmp.Height);
            RenleZa.Utility.DisposeImage(ref tmp);

            g.SmoothingMode = SmoothingMode.AntiAlias;

            tmp = (Bitmap)basePattern.Clone();
            tmp.RotateFlip(RotateFlipType.Rotate180FlipX);
            g.TranslateTransform(m, 0);
            g.RotateTransform(30);
            g.DrawImage(tmp, 0, 0);
            RenleZa.Utility.DisposeImage(ref tmp);
            g.ResetTransform();
            g.TranslateTransform(m / 2f, (float)h / 2f);
            g.RotateTransform(30);
            g.DrawImage(basePattern, 0, 0);
            RenleZa.Utility.DisposeImage(ref basePattern);

            g.SmoothingMode = SmoothingMode.None;

            // Mirrors the left half (width m) onto the right half, so the finished tile is
            // symmetric about x = m.
            tmp = RenleZa.MyImage.Clone(tileImage, new Rectangle(0, 0, m, tileImage.Height));
            RenleZa.MyImage.RotateFlip(ref tmp, RotateFlipType.RotateNoneFlipX);
            g.ResetTransform();
            g.DrawImage(tmp, m, 0);
            RenleZa.Utility.DisposeImage(ref tmp);

            g.Dispose();
            g = null;

            return tileImage;
        }

    }
}
