/*
 * Tiles the image with small kaleidoscope copies in a staggered grid and passes the result to
 * ApplyBrush. The source is shrunk by the factor Int2 and run through a Kaleidoscope60, or a
 * KaleidoscopeDouble when Bool2 is set. The tile is then drawn in (Int2 + 1)² pairs over a
 * background coloured from a pixel of the tile. The two inner filters are fields reused across
 * calls and reconfigured on each Apply.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using RenleZa;

namespace PopArtLibrary
{
    public class KaleidoscopePattern : RenleZa.Filter
    {
        public override void Init()
        {
            effectType = EffectType.PopArtKaleidoscopePattern;
            info.Initialize(effectType, false, false, true,
                new RenleZa.IntParameter[] { 
                    new RenleZa.IntParameter(LanguageItem.RadiusOfInfluence, 50, 0, 100, LanguageItem.POPlus, "%"),
                    new RenleZa.IntParameter(LanguageItem.PatternDiameter, 2, 1, 50, LanguageItem.PatternDiameterDescription, "") 
                },
                new RenleZa.BoolParameter[]{
                    new RenleZa.BoolParameter(LanguageItem.UseBackgroundColor, false, LanguageItem.GetBGColor),
                    new RenleZa.BoolParameter(LanguageItem.DoubleKaleidoscope, false, LanguageItem.DoubleKaleidoscopeDescription)
                }
            );
        }

        /// <summary>
        /// Int2 is drawn again with Utility.Rand between 1 and 10, a narrower span than the 1–50
        /// range the parameter allows.
        /// </summary>
        public override void RandomValues()
        {
            info.RandomValues(rand);
            info.Int2 = RenleZa.Utility.Rand(rand, 1, 10);
        }

        public override RenleZa.IFilter Clone()
        {
            return Clone(new KaleidoscopePattern());
        }

        public override int GetParamCount()
        {
            return 40;
        }

        /// <summary>
        /// Index 0–19 sets Int1 = 5·index without rotation and 20–39 the same steps with Bool1;
        /// every preset uses a pattern factor of 3.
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
            info.Int2 = 3;
        }

        public override string GetParamName(int language, int index)
        {
            SetParam(index);
            return info.TextInt1Bool1(language, 1, 1);
        }

        Kaleidoscope60 kaleidoscope = new Kaleidoscope60();
        KaleidoscopeDouble kaleidoscopeDouble = new KaleidoscopeDouble();

        public KaleidoscopePattern()
            : base()
        {
            Init();
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            if (info.Bool2)
            {
                // The double filter gets Int1 for both of its passes, and seamless mode is off in
                // either branch.
                kaleidoscopeDouble.info.Int1 = info.Int1;
                kaleidoscopeDouble.info.Int2 = info.Int1;
                kaleidoscopeDouble.info.Bool1 = info.Bool1;
                kaleidoscopeDouble.info.Bool2 = false;
                kaleidoscopeDouble.info.Bool3 = true;
            }
            else
            {
                kaleidoscope.info.Int1 = info.Int1;
                kaleidoscope.info.Bool1 = info.Bool1;
                kaleidoscope.info.Bool2 = false;
                kaleidoscope.info.Bool3 = true;
            }

            int n = info.Int2;
            // With the preset factor 3, a 900×600 source shrinks to 300×200 before the
            // kaleidoscope runs.
            int w = srcImg.Width / n;
            int h = srcImg.Height / n;
            RenleZa.Resize f = new RenleZa.Resize(w, h, InterpolationMode.Bicubic);
            Bitmap tile = f.Apply(srcImg);
            if (info.Bool2)
                kaleidoscopeDouble.Apply(ref tile);
            else
                kaleidoscope.Apply(ref tile);

            // Two pixels are trimmed from the tile's step size so neighbouring copies overlap. The
            // background colour is sampled a quarter of the way into the tile.
            w = Math.Max(1, tile.Width - 2);
            h = Math.Max(1, tile.Height - 2);
            Bitmap result = RenleZa.MyImage.NewImage(srcImg, w * n, h * n, tile.GetPixel(w / 4, h / 4));
            Graphics g = Graphics.FromImage(result);
            g.SmoothingMode = SmoothingMode.None;
            int deltax1 = w / 4;
            int deltax2 = -w / 2;
            int deltay1 = 0;
            int deltay2 = h / 2;
            int n0 = w / 2;

            // Copies in the same row are 3w/4 apart, and every other copy sits half a tile higher.
            // For w = 200: x = −50, 100, 250, 400…. The loop runs to n inclusive, so copies also
            // spill past the right and bottom edges.
            for (int i = 0; i < n + 1; i++)
                for (int j = 0; j < n + 1; j++)
                {
                    g.DrawImage(tile, i * (w + n0) - deltax1, j * h - deltay1);
                    g.DrawImage(tile, i * (w + n0) - deltax2, j * h - deltay2);
                }
            g.Dispose();
            g = null;
            RenleZa.Utility.DisposeImage(ref tile);

            return ApplyBrush(srcImg, result);
        }
    }
}
