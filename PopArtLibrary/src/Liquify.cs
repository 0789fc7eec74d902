/*
 * Two brush deformations for a displacement map, defmap, whose cells each hold an x and y
 * coordinate. Rotate twists a brush-sized window of defmap around the window's centre, and Bulge
 * scales points toward or away from that centre. In both, the effect is strongest at the centre
 * and fades to nothing at the inscribed circle's edge. Each method builds a new coordinate grid
 * from defmap, clamps it into defmap's bounds, and passes it with the window offset to
 * Deform.UpdateMapAndDeform, which returns the bitmap.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using RenleZa;


namespace PopArtLibrary
{
    public class LiquifyRotate : Filter
    {
        #region Methods

        public override void Init()
        {
            this.effectType = EffectType.LiquifyRotate;
            // Registers one integer parameter, read later as info.Int1 (the angle in degrees), and
            // one bool, read as info.Bool1, which turns the angle negative.
            info.Initialize(effectType, false, false, true,
                new IntParameter[] { new IntParameter(LanguageItem.Degree, 10, 0, 100, LanguageItem.LiquifyRotateDesc, "") },
                new BoolParameter[] { new BoolParameter(LanguageItem.Clockwise, true, LanguageItem.ClockwiseDesc) });
        }

        public override IFilter Clone()
        {
            return base.Clone(new LiquifyRotate());
        }

        public override EffectBrushType GetEffectBrushType()
        {
            return EffectBrushType.Deform;
        }

        #endregion

        #region Constructors

        public LiquifyRotate()
        {
            Init();
        }
        #endregion

        /// <summary>
        /// srcImg sets the window size, and X, Y give its top-left offset inside defmap; negative
        /// offsets are raised to 0 so that X + x and Y + y index defmap from its first cell.
        /// </summary>
        public Bitmap Rotate(Bitmap srcImg, Bitmap orgImg, double[,,] defmap, int X, int Y)
        {
            int width = srcImg.Width;
            int height = srcImg.Height;
            double[, ,] deformed = new double[width, height, 2];
            double nx, ny;
            double cx = width / 2.0, cy = height / 2.0;
            double r, angle, clampX, lX, lY, Adef;
            double radius = Math.Min(cx, cy);
            // Degrees to radians, negated for clockwise: Int1 = 10 gives 10 * 2π / 360 ≈ 0.1745,
            // or -0.1745 when Bool1 is set.
            double fPower = (info.Bool1 ? -info.Int1 : info.Int1) * 2 * Math.PI / 360;

            int defWidth = defmap.GetLength(0), defHeight = defmap.GetLength(1);
            if (X < 0) X = 0;
            if (Y < 0) Y = 0;

            for (int x = 0; x < width; x++)
            {
                lX = x - cx;
                for (int y = 0; y < height; y++)
                {
                    lY = y - cy;
                    r = MyMath.Pythagoras(lX, lY);
                    angle = Math.Atan2(lY, lX);

                    // clampX is 1 at the centre, falls to 0 at radius and goes negative beyond it,
                    // so only points inside the inscribed circle move.
                    clampX = 1 - r / radius;
                    if (clampX > 0)
                    {
                        // Squaring gives a smooth falloff: at r = radius / 2, clampX = 0.5 and the
                        // point turns by a quarter of fPower.
                        Adef = fPower * clampX * clampX;
                        // Turns the polar point by Adef, shifts it into defmap space, and reads
                        // defmap there by bilinear interpolation.
                        double[] clamp = Deform.ClampBilinear(X + cx + r * Math.Cos(angle + Adef), Y + cy + r * Math.Sin(angle + Adef), defmap, defWidth, defHeight);
                        nx = clamp[0];
                        ny = clamp[1];
                    }
                    else
                    {
                        nx = defmap[X + x, Y + y, 0];
                        ny = defmap[X + x, Y + y, 1];
                    }

                    // Keeps every stored coordinate between 0 and defWidth - 1 or defHeight - 1.
                    if (nx < 0) nx = 0; if (ny < 0) ny = 0;
                    if (nx >= defWidth) nx = defWidth - 1;
                    if (ny >= defHeight) ny = defHeight - 1;

                    deformed[x, y, 0] = nx;
                    deformed[x, y, 1] = ny;
                }
            }

            return Deform.UpdateMapAndDeform(srcImg, orgImg, defmap, X, Y, deformed);
        }
    }

    public class LiquifyGrow : Filter
    {
        #region Methods

        public override void Init()
        {
            this.effectType = EffectType.LiquifyGrowOrShrink;
            info.Initialize(effectType, false, false, true,
                new IntParameter[] { new IntParameter(LanguageItem.Strength, 10, 0, 100, LanguageItem.LiquifyGrowOrShrink, "") },
                new BoolParameter[] { new BoolParameter(LanguageItem.Shrink, true, LanguageItem.ShrinkDesc) });
        }

        public override IFilter Clone()
        {
            return base.Clone(new LiquifyGrow());
        }

        public override EffectBrushType GetEffectBrushType()
        {
            return EffectBrushType.Deform;
        }

        #endregion

        #region Constructors

        public LiquifyGrow()
        {
            Init();
        }
        #endregion

        public Bitmap Bulge(Bitmap srcImg, Bitmap orgImg, double[,,] defmap, int X, int Y)
        {
            int width = srcImg.Width;
            int height = srcImg.Height;
            double[, ,] deformed = new double[width, height, 2];
            double nx, ny;
            double cx = width / 2.0, cy = height / 2.0;
            double r, clampX, lX, lY;
            double radius = Math.Min(cx, cy);
            // Int1 as a fraction, negated when Bool1 (Shrink) is set: Int1 = 10 gives 0.1, or
            // -0.1.
            double fPower = (info.Bool1 ? -info.Int1 / 100.0 : info.Int1 / 100.0);

            int defWidth = defmap.GetLength(0), defHeight = defmap.GetLength(1);
            if (X < 0) X = 0;
            if (Y < 0) Y = 0;

            for (int x = 0; x < width; x++)
            {
                lX = x - cx;
                for (int y = 0; y < height; y++)
                {
                    lY = y - cy;
                    r = MyMath.Pythagoras(lX, lY);

                    clampX = 1 - r / radius;
                    if (clampX > 0)
                    {
                        // fact scales the offset from the centre: at the centre with fPower = 0.1
                        // it is 0.9, so sampling comes from nearer the centre, and with -0.1 it is
                        // 1.1. At the circle edge it is 1.
                        double fact = 1 - fPower * clampX * clampX;

                        double[] clamp = Deform.ClampBilinear(X + cx + lX * fact, Y + cy + lY * fact, defmap, defWidth, defHeight);
                        nx = clamp[0];
                        ny = clamp[1];
                    }
                    else
                    {
                        nx = defmap[X + x, Y + y, 0];
                        ny = defmap[X + x, Y + y, 1];
                    }

                    if (nx < 0) nx = 0; if (ny < 0) ny = 0;
                    if (nx >= defWidth) nx = defWidth - 1;
                    if (ny >= defHeight) ny = defHeight - 1;

                    deformed[x, y, 0] = nx;
                    deformed[x, y, 1] = ny;
                }
            }

            return Deform.UpdateMapAndDeform(srcImg, orgImg, defmap, X, Y, deformed);
        }
    }
}
