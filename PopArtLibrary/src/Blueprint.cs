/*
 * Turns an image into a blueprint-style drawing. The Laplace filter produces an edge image, which
 * is smoothed with an edge-preserving blur and recoloured through a gradient built from Color1. A
 * translucent white grid is optionally drawn over it, and the result is passed with the source to
 * ApplyBrush. The three helper filters are fields reused by every call, and their settings are
 * written just before each use.
 */
namespace PopArtLibrary
{
    using RenleZa;
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;

    public class Blueprint : Filter
    {
        private Laplace laplace = new Laplace(false);
        private MCGradient mcGradient = new MCGradient(EffectType.MCGradient);
        private EdgePreservingBlur edgePreservingBlur = new EdgePreservingBlur();

        public override void Init()
        {
            base.effectType = EffectType.Blueprint;
            info.Initialize(base.effectType, false, false, true, new BoolParameter[] { new BoolParameter((LanguageItem)0x365, true, (LanguageItem)0x14d) }, new ColorParameter[] { new ColorParameter((LanguageItem)0x2ca, (Color)Color.FromArgb(0, 0x48, 0x99), (LanguageItem)150) });
        }

        public Blueprint()
        {
            Init();
        }

        public override IFilter Clone()
        {
            return base.Clone(new Blueprint());
        }

        public override int GetParamCount()
        {
            return 2;
        }

        public override int GetParamMainIndex()
        {
            return 0;
        }

        public override void SetParam(int index)
        {
            // Preset 0 turns the grid on and preset 1 turns it off.
            info.Bool1 = (index != 0) ? false : true;
        }

        public override string GetParamName(int language, int index)
        {
            SetParam(index);
            return info.TextBool1(language, 1);
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            int width = srcImg.Width;
            int height = srcImg.Height;
            Bitmap bitmap = laplace.Apply(srcImg);
            edgePreservingBlur.info.Int1 = 20;
            edgePreservingBlur.info.Int2 = 40;
            edgePreservingBlur.Apply(ref bitmap);
            // BlueprintGradient must run before Apply, so the map uses the current Color1.
            mcGradient.BlueprintGradient(info.Color1);
            mcGradient.Apply(ref bitmap);
            if (info.Bool1)
            {
                int num3 = Math.Max(3, (int) ((width + height) / 70));
                Graphics graphics = Graphics.FromImage(bitmap);
                graphics.SmoothingMode = SmoothingMode.None;
                Pen blackGray = new Pen(Color.FromArgb(0x66, Color.White), (float) Math.Max(1, (int) (num3 / 30)));
                Pen blackDarkGray = new Pen(Color.FromArgb(0x66, Color.White), 2f * blackGray.Width);
                int x = num3 / 2;
                // Vertical counting starts at 1 and horizontal counting at 0. So every fifth
                // column line is thick, while for rows the first line and every fifth after it are
                // thick.
                int num5 = 1;
                while (x < width)
                {
                    graphics.DrawLine((num5 % 5) == 0 ? blackDarkGray : blackGray, x, 0, x, height);
                    x += num3;
                    num5++;
                }
                int y = num3 / 2;
                num5 = 0;
                while (y < height)
                {
                    graphics.DrawLine((num5 % 5) == 0 ? blackDarkGray : blackGray, 0, y, width, y);
                    y += num3;
                    num5++;
                }
                graphics.Dispose();
                graphics = null;
            }
            return ApplyBrush(srcImg, bitmap);
        }
    }
}
