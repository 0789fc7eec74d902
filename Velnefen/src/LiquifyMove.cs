/*
 * Moves part of a deformation map by a vector taken from the filter parameters. The move is full
 * at the centre of a window and fades towards its edges. Move builds, for each window pixel, a
 * lookup into defmap and hands it with both images to Deform.UpdateMapAndDeform, whose result it
 * returns.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

using RenleZa;

namespace Velnefen
{
    public class LiquifyMove : Filter
    {
        public override void Init()
        {
            effectType = EffectType.LIQUIFYMOVE;
            info = new FilterInfo(effectType, USEBRUSH_NO, USEBRUSH_NO, CAN_USE_PREVIEW_YES, new IntParameter(LanguageItem.DIRECTION, 0, -1000, 1000, LanguageItem.X1, ""), new IntParameter(LanguageItem.DIRECTION, 0, -1000, 1000, LanguageItem.Y1, ""), new IntParameter(LanguageItem.DIRECTION, 100, 0, 100, LanguageItem.BRUSH, ""));
        }
        public override IFilter Clone()
        {
            return info.Clone(new LiquifyMove());
        }

        public LiquifyMove() { Init(); }


        /// <summary>
        /// srcImg's width and height set the window size, and (X, Y) is its top-left corner within
        /// defmap.
        /// </summary>
        public Bitmap Move(Bitmap srcImg, Bitmap orgImg, double[,,] defmap, int X, int Y)
        {
            int width = srcImg.Width;
            int height = srcImg.Height;
            double[,,] tmap = new double[width, height, 2];
            double realI, realJ;

            double halfWidth = width / 2.0;
            double halfHeight = height / 2.0;
            double max = Math.Min(halfWidth, halfHeight);

            double kX = info.Int1;
            double kY = info.Int2;

            int defmapWidth = defmap.GetLength(0);
            int defmapHeight = defmap.GetLength(1);

            if (X < 0)
                X = 0;
            if (Y < 0)
                Y = 0;

            for (int i = 0; i < width; i++)
            {
                double iR = i - halfWidth;
                for (int j = 0; j < height; j++)
                {
                    // Scaled so r is 2 at the distance of the shorter half-side, e.g. 50 px from
                    // the centre of a 100×200 window.
                    double r = MyMath.Pythagoras(iR, j - halfHeight) * 2.0 / max;
                    // Falloff with Int3 = 100: rr is 1 at the centre, about 0.37 at r = 1 and
                    // about 0.0003 at r = 2, so the vector (kX, kY) acts almost only near the
                    // middle.
                    double rr = Math.Exp(-Math.Abs(r * r * r)) * info.Int3 / 100.0;
                    double[] temp = Deform.ClampBilinear(X + i - kX * rr, Y + j - kY * rr, defmap, defmapWidth, defmapHeight);
                    realI = temp[0];
                    realJ = temp[1];
                    // Looked-up coordinates are clamped into the map, so every entry of tmap
                    // points inside defmap.
                    if (realI < 0)
                        realI = 0;
                    if (realJ < 0)
                        realJ = 0;
                    if (realI >= defmapWidth)
                        realI = defmapWidth - 1;
                    if (realJ >= defmapHeight)
                        realJ = defmapHeight - 1;
                    tmap[i, j, 0] = realI;
                    tmap[i, j, 1] = realJ;
                }
            }
            return Deform.UpdateMapAndDeform(srcImg, orgImg, defmap, X, Y, tmap);
        }
    }// end of class
} //end of namespace
