/*
 * Builds a 45-degree kaleidoscope tile and passes it with the source to ApplyBrush. ApplySingle
 * cuts a right isosceles triangle from a square of the image's shorter side, mirrors it into a 2N
 * square, and lays a 90°-turned copy over the tile. ApplyDouble halves the source and runs
 * ApplySingle twice, feeding the first tile into the second pass. Int1 picks the part of the image
 * sampled, and Bool1 turns the image 90° first.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using RenleZa;

namespace PopArtLibrary
{
    public class Kaleidoscope45 : RenleZa.Filter
    {
        public override void Init()
        {
            effectType = EffectType.PopArtKaleidoscope45;
            info.Initialize(effectType, false, false, true,
                new RenleZa.IntParameter(LanguageItem.RadiusOfInfluence, 50, 0, 100, LanguageItem.POPlus, "%"),
                null, null, null,
                new RenleZa.BoolParameter(LanguageItem.UseBackgroundColor, false, LanguageItem.GetBGColor),
                new RenleZa.BoolParameter(LanguageItem.DoubleKaleidoscope, false, LanguageItem.DoubleKaleidoscopeDescription)
                , null, null, null, null, null, null, null);
        }

        public override RenleZa.IFilter Clone()
        {
            return Clone(new Kaleidoscope45());
        }

        public override int GetParamCount()
        {
            return 40;
        }

        /// <summary>
        /// Index 0–19 gives Int1 = 5·index with single mode and 20–39 the same steps with Bool2
        /// (double) set. For example, index 23 gives Int1 = 15, doubled. Bool1 is always cleared.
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
        }

        /// <summary>
        /// Runs SetParam first, so the current settings change to the named preset.
        /// </summary>
        public override string GetParamName(int language, int index)
        {
            SetParam(index);
            return info.TextInt1Bool1(language, 1, 2);
        }

        public Kaleidoscope45()
            : base()
        {
            Init();
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            Bitmap tileImage;

            if (info.Bool2)
                tileImage = ApplyDouble(srcImg);
            else
                tileImage = ApplySingle(srcImg);

            return ApplyBrush(srcImg, tileImage);
        }

        /// <summary>
        /// The second pass works on the first pass's square tile. For example, 800×600 becomes
        /// 400×300, then a 600×600 tile, then 1200×1200.
        /// </summary>
        public Bitmap ApplyDouble(Bitmap srcImg)
        {
            Bitmap tmp = new RenleZa.Resize(srcImg.Width / 2, srcImg.Height / 2, InterpolationMode.Bicubic).Apply(srcImg);
            Bitmap tmp1 = ApplySingle(tmp);
            Bitmap tmp2 = ApplySingle(tmp1);
            RenleZa.Utility.DisposeImage(ref tmp);
            RenleZa.Utility.DisposeImage(ref tmp1);
            return tmp2;
        }

        public Bitmap ApplySingle(Bitmap srcImg)
        {
            int srcW = srcImg.Width;
            int srcH = srcImg.Height;
            int N = Math.Min(srcW, srcH);
            Bitmap basePattern = RenleZa.MyImage.NewImage(srcImg, N, N);
            TextureBrush tb;
            Bitmap srcClone = null;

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

            // The triangle has its right angle at the top-left, covering the half of the N×N
            // square above its diagonal.
            Point[] pi = new Point[] { new Point(0, 0), new Point(N, 0), new Point(0, N) };
            if (srcH > srcW)
            {
                // The product is divided as integers before being stored, so the offset is a whole
                // number of pixels. For example, 300×500 with Int1 40 moves the brush up
                // 40·200/100 = 80.
                double d = info.Int1 * (srcH - N) / 100;
                if (d > 0) tb.TranslateTransform(0, -(float)(d));
            }
            else
            {
                float d = info.Int1 * (srcW - N) / 100;
                if (d > 0) tb.TranslateTransform(-d, 0);
            }

            Graphics g = Graphics.FromImage(basePattern);
            g.SmoothingMode = SmoothingMode.None;
            g.FillPolygon(tb, pi);
            g.Dispose();
            g = null;
            tb.Dispose();
            tb = null;
            RenleZa.Utility.DisposeImage(ref srcClone);

            Bitmap tmp = (Bitmap)basePattern.Clone();
            tmp.RotateFlip(RotateFlipType.RotateNoneFlipX);

            Bitmap tileImage = RenleZa.MyImage.NewImage(srcImg, 2 * N, 2 * N);
            g = Graphics.FromImage(tileImage);
            g.SmoothingMode = SmoothingMode.None;

            // The top row has the mirrored triangle on the left and the original on the right.
            // Rotate180FlipX is a vertical flip, so the bottom row is the top row mirrored
            // downward.
            g.DrawImage(tmp, 0, 0);
            g.DrawImage(basePattern, N, 0);
            RenleZa.MyImage.RotateFlip(ref tmp, RotateFlipType.Rotate180FlipX);
            RenleZa.MyImage.RotateFlip(ref basePattern, RotateFlipType.Rotate180FlipX);
            g.DrawImage(tmp, 0, N);
            g.DrawImage(basePattern, N, N);
            RenleZa.Utility.DisposeImage(ref tmp);
            RenleZa.Utility.DisposeImage(ref basePattern);

            // The tile is square, so the 90° turn keeps its size. Drawing it over the tile fills
            // the quadrant halves the triangles left empty.
            tmp = (Bitmap)tileImage.Clone();
            tmp.RotateFlip(RotateFlipType.Rotate90FlipNone);
            g.DrawImage(tmp, 0, 0);
            RenleZa.Utility.DisposeImage(ref tmp);

            g.Dispose();
            g = null;

            return tileImage;
        }
    }
}
