/*
 * Renders a blueprint look: the laplace output is smoothed by edgePreservingBlur, tinted by an
 * MCGradient built from Color1, optionally overlaid with a translucent white grid, then merged
 * with the source by ApplyBrush. The helper filters are fields whose settings Apply overwrites on
 * each call.
 */
using System;
using System.Drawing;
using RenleZa;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace PopArtLibrary
{
    public class Blueprint : Filter
    {
        Laplace laplace = new Laplace(false);
        MCGradient mcGradient = new MCGradient(EffectType.EPOSTERIZE_GRADIENT);
        EdgePreservingBlur edgePreservingBlur = new EdgePreservingBlur();

        public override void Init()
        {
            effectType = EffectType.EBLUEPRINT;

            info.Initialize(effectType, false, false, true, new BoolParameter[] { 
                new BoolParameter(LP.Grid, true, LP.GridToolTip)}, 
                new ColorParameter[] {
                new ColorParameter(LP.Blueprint, Color.FromArgb(0, 72, 153), LP.BlueprintToolTip)});
        }

        public Blueprint()
        {
            Init();
        }

        public override IFilter Clone()
        {
            return base.Clone(new Blueprint());
        }


        /// <summary>
        /// Returns number of params 
        /// </summary>
        public override int GetParamCount() { return 2; }

        /// <summary>
        /// Return index of main param index (param for recalculation)
        /// </summary>
        public override int GetParamMainIndex() { return 0; }

        /// <summary>
        /// Set param to info
        /// </summary>
        public override void SetParam(int index)
        {
            // Preset 0 has the grid on and preset 1 has it off; GetParamCount reports exactly
            // these two.
            info.Bool1 = (index == 0) ? true : false;
        }

        /// <summary>
        /// Return param name
        /// </summary>
        public override string GetParamName(int language, int index)
        {
            // Naming a preset writes it into info first, so it also changes the current grid
            // setting.
            SetParam(index);

            return info.TextBool1(language, 1);
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            int w = srcImg.Width;
            int h = srcImg.Height;

            //Laplace
            Bitmap dstImg = laplace.Apply(srcImg);

            //Edge preserving blur
            edgePreservingBlur.info.Int1 = 20;
            edgePreservingBlur.info.Int2 = 40;
            edgePreservingBlur.Apply(ref dstImg);

            //blueprint gradient
            mcGradient.BlueprintGradient(info.Color1);
            mcGradient.Apply(ref dstImg);

            if (info.Bool1)
            {
                // Grid pitch grows with image size but never drops below 3; for 800x600, 1400/70
                // gives 20, so lines sit at 10, 30, 50 and so on.
                int iSize = Math.Max(3, (w + h) / 70);

                Graphics g = Graphics.FromImage(dstImg);
                g.SmoothingMode = SmoothingMode.None; 

                // Both pens are white at alpha 102; a pitch of 20 gives a thin width of max(1, 0)
                // = 1 and a thick width of 2.
                Pen p1 = new Pen(Color.FromArgb(102, Color.White), Math.Max(1, iSize / 30));
                Pen p2 = new Pen(Color.FromArgb(102, Color.White), 2 * p1.Width);

                int i = iSize / 2;
                // Columns count from 1, so the fifth line (x = 90 in the example) is the first
                // thick one; rows count from 0 below, so the top line is already thick.
                int n = 1;                

                while (i < w)
                {
                    g.DrawLine((n % 5 == 0) ? p2 : p1, i, 0, i, h);

                    i += iSize;
                    n++;
                }

                i = iSize / 2;
                n = 0;
                while (i < h)
                {
                    g.DrawLine((n % 5) == 0 ? p2 : p1, 0, i, w, i);

                    i += iSize;
                    n++;
                }
                
                g.Dispose();
                g = null;
            }

            return base.ApplyBrush(srcImg, dstImg);
        }
    }
}
