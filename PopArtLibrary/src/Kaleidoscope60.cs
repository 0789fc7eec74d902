/*
 * Builds a 60-degree kaleidoscope tile around a centre point and passes it with the source to
 * ApplyBrush. A 30-60-90 wedge is cut from the image and paired with its mirror to make a 60°
 * wedge. Copies turned ±60° about the apex complete the upper half, which is then flipped to give
 * the lower half. With Bool2 set, the work goes to a KaleidoscopeSeamlessTile instead, and
 * ApplySeamlessTile forces the built-in path.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using RenleZa;

namespace PopArtLibrary
{
    public class Kaleidoscope60 : RenleZa.Filter
    {
        public override void Init()
        {
            effectType = EffectType.PopArtKaleidoscope60;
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
            return Clone(new Kaleidoscope60());
        }

        public override int GetParamCount()
        {
            return 40;
        }

        /// <summary>
        /// Index 0–19 gives Int1 = 5·index without rotation and 20–39 the same steps with Bool1
        /// set. Seamless mode, Bool3 and the white colour are always reset.
        /// </summary>
        public override void SetParam(int index)
        {
            if (index < 20)
            {
                info.Int1 = 5 * index;
                info.Bool1 = false;
            }
            else
            {
                info.Int1 = 5 * (index - 20);
                info.Bool1 = true;
            }
            info.Bool2 = false;
            info.Bool3 = true;
            info.Color1 = Color.White;
        }

        public override string GetParamName(int language, int index)
        {
            SetParam(index);
            return info.TextInt1Bool1(language, 1, 1);
        }

        public Kaleidoscope60()
            : base()
        {
            Init();
        }

        /// <summary>
        /// Clears Bool2 on this instance, where it stays cleared after the call, so Apply takes the
        /// built-in hexagon path rather than delegating.
        /// </summary>
        public Bitmap ApplySeamlessTile(Bitmap srcImg)
        {
            info.Bool2 = false;
            return Apply(srcImg);
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            if (info.Bool2) 
            {
                // A new instance is made on every call, and only the offset and the rotate flag
                // are copied to it. Its own seamless flag is cleared.
                KaleidoscopeSeamlessTile k = new KaleidoscopeSeamlessTile();
                k.info.Int1 = info.Int1;
                k.info.Bool1 = info.Bool1;
                k.info.Bool2 = false;
                return k.Apply(srcImg);
            }

            int srcW = srcImg.Width;
            int srcH = srcImg.Height;
            int m = Math.Min(srcW, srcH);
            // n = 2m/√3 is rounded half-up with .5 kept down. For m = 300, n0 = 346, and the tile
            // below is 692×600.
            double n = m * Math.Sqrt(4.0 / 3);
            int n0 = (int)n;
            if (n - n0 > 0.5) n0++;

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

            // The wedge image is m high here, so the wedge's 30° corner at (0, m) sits on the
            // tile's horizontal centre line.
            Bitmap basePattern = RenleZa.MyImage.NewImage(srcImg, n0 / 2 + 1, m);
            float sd = n0 / 2f;
            PointF[] pf = new PointF[] { new PointF(0, 0), new PointF(sd, 0), new PointF(sd, 1), new PointF(1, m), new PointF(0, m) };

            if (srcH > srcW)
            {
                float d = info.Int1 * (srcH - m) / 100;
                tb.TranslateTransform((sd - m) / 2, -d);
            }
            else
            {
                float d = info.Int1 * (srcW - sd) / 100f;
                if (d > 0) tb.TranslateTransform(-d, 0);
            }
            Graphics g = Graphics.FromImage(basePattern);
            g.SmoothingMode = SmoothingMode.None;
            g.FillPolygon(tb, pf);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.FillPolygon(tb, pf);
            g.Dispose();
            g = null;
            tb.Dispose();
            tb = null;

            RenleZa.Utility.DisposeImage(ref srcClone);

            Bitmap tmp = (Bitmap)basePattern.Clone();
            tmp.RotateFlip(RotateFlipType.RotateNoneFlipX);

            Bitmap tileImage = RenleZa.MyImage.NewImage(srcImg, 2 * n0, 2 * m);
            g = Graphics.FromImage(tileImage);
            g.SmoothingMode = SmoothingMode.None;
            // The mirrored wedge ends at x = n0 and the original starts there, forming a 60° wedge
            // pointing down to (n0, m). Each is first drawn one pixel across the seam, then at its
            // exact place, so the join has no gap.
            g.DrawImage(tmp, n0 - tmp.Width + 1, 0);
            g.DrawImage(basePattern, n0 - 1, 0);
            g.DrawImage(tmp, n0 - tmp.Width, 0);
            g.DrawImage(basePattern, n0, 0);
            RenleZa.Utility.DisposeImage(ref basePattern);
            RenleZa.Utility.DisposeImage(ref tmp);
            // Without Bool3, the drawn tile becomes tmp and is drawn onto a fresh Color1-filled
            // image; the rotated copies below come from tmp, so they carry no background. With
            // Bool3, tmp is a plain copy.
            if (!info.Bool3)
            {
                tmp = tileImage;
                tileImage = RenleZa.MyImage.NewImage(tmp, info.Color1);
                g.Dispose();
                g = null;
                g = Graphics.FromImage(tileImage);
                g.DrawImage(tmp, 0, 0);
            }
            else
            {
                tmp = (Bitmap)tileImage.Clone();
            }

            Matrix mx = new Matrix();

            g.SmoothingMode = SmoothingMode.AntiAlias;
            // Rotating the 60° wedge by +60° and −60° about its apex (n0, m) fills 180° of the
            // upper half.
            mx.RotateAt(360 / 6.0f, new PointF(n0, m));
            g.Transform = mx;
            g.DrawImage(tmp, 0, 0);
            mx.Reset();
            g.ResetTransform();
            mx.RotateAt(-360 / 6.0f, new PointF(n0, m));
            g.Transform = mx;
            g.DrawImage(tmp, 0, 0);
            mx.Dispose();
            mx = null;

            RenleZa.Utility.DisposeImage(ref tmp);

            g.ResetTransform();
            g.SmoothingMode = SmoothingMode.None;
            // Rotate180FlipX is a vertical flip, so the top m rows mirrored below the centre line
            // complete the six wedges around (n0, m).
            tmp = RenleZa.MyImage.Clone(tileImage, new Rectangle(0, 0, tileImage.Width, m));
            RenleZa.MyImage.RotateFlip(ref tmp, RotateFlipType.Rotate180FlipX);
            g.DrawImage(tmp, 0, m);
            RenleZa.Utility.DisposeImage(ref tmp);
            g.Dispose();
            g = null;

            return ApplyBrush(srcImg, tileImage);
        }
    }
}
