/*
 * Magnifies or pinches the image inside the largest centred circle by building a per-pixel table
 * of source coordinates. That table is then resampled bicubically by Deform.OffsetFilterAntiAlias
 * and passed through the base brush step. Pixels outside the circle map to themselves.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

using RenleZa;

namespace PopArtLibrary
{
    public class Bulge : Filter
    {
        #region Constructors

        public override void Init()
        {
            effectType = EffectType.Bulge;
            // Int1 is the strength; Apply divides it by 100, so 50 becomes amount 0.5.
            info.Initialize(effectType, false, false, true, new IntParameter(LanguageItem.Strength, 50, -200, 100, LanguageItem.BulgeHint, ""));
        }

        public override IFilter Clone()
        {
            return base.Clone(new Bulge());
        }

        /// <summary>
        /// Gets the type of the effect brush type.
        /// </summary>
        /// <returns>Type of the effect brush.</returns>
        public override EffectBrushType GetEffectBrushType()
        {
            return EffectBrushType.Big_Strokes_And_Noise;
        }

        public override int GetParamCount()
        {
            return 20;
        }

        public override int GetParamMainIndex()
        {
            // The main preset, index 16, gives Int1 = -200 + 240 = 40.
            return 16;
        }

        public override void SetParam(int index)
        {
            // Index 0 to 19 spans Int1 from -200 to 85.
            info.Int1 = -200 + 15 * index;
        }

        public override string GetParamName(int language, int index)
        {
            SetParam(index);
            return info.TextInt1(language, 1);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Bulge"/> class.
        /// </summary>
        public Bulge()
        {
            Init();
        }
        #endregion

        #region Methods

        public override Bitmap Apply(Bitmap srcImg)
        {
            int width = srcImg.Width;
            int height = srcImg.Height;

            double[,,] offset = new double[width, height, 2];
            double midWidth = width / 2.0;
            double midHeight = height / 2.0;
            double radius = Math.Min(midWidth, midHeight);
            double amount = info.Int1 / 100.0;

            // Here y walks the width axis and x the height axis, matching the offset array's first
            // index and the midWidth and midHeight centres they are measured from.
            for (int y = 0; y < width; y++)
            {
                double dy = y - midWidth;

                for (int x = 0; x < height; x++)
                {
                    double dx = x - midHeight;

                    double distance = MyMath.Pythagoras(dy, dx);
                    // d is 1 at the centre, 0 at the circle's edge and negative outside it.
                    double d = 1.0 - (distance / radius);

                    double sourceX, sourceY;
                    if (d > 0.0)
                    {
                        // Example: amount 0.5 at half the radius gives d = 0.5 and f = 1 -
                        // 0.5*0.25 = 0.875, so the pixel reads from 87.5% of its own distance,
                        // magnifying. A negative amount makes f exceed 1 and pinches.
                        double f = 1 - amount * d * d;

                        sourceX = midWidth + dy * f;
                        sourceY = midHeight + dx * f;
                    }
                    else
                    {
                        sourceX = y;
                        sourceY = x;
                    }

                    // Clamps the sample point to the image.
                    if (sourceX < 0d) sourceX = 0d;
                    if (sourceY < 0) sourceY = 0;
                    if (sourceX >= width) sourceX = width - 1;
                    if (sourceY >= height) sourceY = height - 1;

                    offset[y, x, 0] = sourceX;
                    offset[y, x, 1] = sourceY;
                }
            }

            return base.ApplyBrush(srcImg, RenleZa.Deform.OffsetFilterAntiAlias(srcImg, offset, InterpolationMode.Bicubic, false));
        }

        #endregion
    }
}
