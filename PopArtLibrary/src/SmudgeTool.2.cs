/*
 * Smudges an image by dragging colour along the stroke. Each call of the two-argument Apply
 * compares the brush position with the previous one, and blends every footprint pixel toward a
 * pixel offset back along the movement. Per-pixel blend weights are cached in factors. The cache
 * is cleared when tip, hardness or footprint size changes, or when it was built while the brush
 * overhung an image edge. Setting Start resets the previous position, so the first call of a
 * stroke only records where the brush is. Work is done in place on srcImg; the one-argument Apply
 * just returns a copy.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;
using RenleZa;
    
namespace PopArtLibrary
{
    public class SmudgeTool : Filter
    {
        Rectangle size;
        bool start = false;
        BrushTipType brushTip = BrushTipType.Circle;
        int hardness = 100;
        /// <summary>
        /// -1 means no previous position has been recorded for this stroke.
        /// </summary>
        int prevX = -1, prevY = -1;
        /// <summary>
        /// Previous unit direction, averaged with the current one to smooth the drag direction.
        /// </summary>
        double prevdx, prevdy;
        /// <summary>
        /// Blend weight per footprint pixel, indexed [x, y] inside the footprint.
        /// </summary>
        double[,] factors;

        public SmudgeTool(BrushTipType b, int h, Rectangle fillSize)
        {
            Init();
            BrushTip = b;
            Hardness = h;
            FillSize = fillSize;
        }

        public override void Init()
        {
            effectType = EffectType.SmudgeTool;
        }

        public override IFilter Clone()
        {
            return new SmudgeTool(BrushTip,Hardness, FillSize);
        }

        /// <summary>
        /// When this value is true the effect will work.
        /// </summary>
        public bool Start
        {
            get { return start; }
            set { start=value; prevX = prevY = -1; }
        }

        public BrushTipType BrushTip
        {
            set { factors = null; brushTip = value; }
            get { return brushTip; }
        }
        public int Hardness
        {
            // Only a real change of hardness drops the cached weights.
            set { if (hardness != value) factors = null; hardness = value; }
            get { return hardness; }
        }
        
        public Rectangle FillSize
        {
            get { return size; }
            set 
            {
                // Moving the footprint keeps the cache; only a change of its size drops it.
                if (value.Width != size.Width || value.Height != size.Height)
                    factors = null;
                size = value;
            }
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            return (Bitmap)srcImg.Clone();
        }

        public override unsafe void Apply(Bitmap srcImg, Bitmap orgImg)
        {
            double dx, dy, d, prevmv, mv, depth;
            if (!start) return;
            // The first call of a stroke only records the position.
            if (prevX == -1 || prevY == -1) { prevX = size.X; prevY = size.Y; return; }
            // Previous minus current, so the offset points back to where the brush came from:
            // moving from (10,10) to (20,10) gives dx -10.
            dx = prevX - size.X;
            dy = prevY - size.Y;
            // Moves under 2 pixels on both axes are ignored without updating prevX/prevY, so small
            // moves add up.
            if (Math.Abs(dx) < 2 && Math.Abs(dy) < 2) return;

            size.Width++; size.Height++;
            try
            {
                int x0 = size.X, y0 = size.Y;
                // Width 2 means a one-pixel brush. It blends the pixel with its neighbour one step
                // back along the movement, weighted by hardness: hardness 70 gives 0.7 × neighbour
                // + 0.3 × current.
                if (size.Width == 2)
                {
                    dx = Math.Sign(dx);
                    dy = Math.Sign(dy);
                    Color c0 = Utility.GetPixel(srcImg, x0 + (int)dx, y0 + (int)dy);
                    Color c1 = Utility.GetPixel(srcImg, x0, y0);
                    double a0 = hardness, a1 = 100 - hardness;
                    Utility.SetPixel(srcImg, x0, y0, Color.FromArgb((byte)((a0 * c0.A + a1 * c1.A) / 100), (byte)((a0 * c0.R + a1 * c1.R) / 100), (byte)((a0 * c0.G + a1 * c1.G) / 100), (byte)((a0 * c0.B + a1 * c1.B) / 100)));
                }
                else
                {
                    bool newFactors = false;
                    // newFactors means weights are computed during this pass rather than read from
                    // the cache.
                    if (factors == null) { factors = new double[size.Width, size.Height]; newFactors = true; }
                    int r = size.Width;
                    double fr = r / 2.0, fr2 = fr * fr;
                    d = MyMath.Pythagoras(dx, dy);
                    double ndx = dx / d, ndy = dy / d;
                    // The offset is the sum of the current and previous unit directions, scaled by
                    // (r+7)/3 and by min(d,20)/20. With r 11, d 10 and both directions (-1,0), dx
                    // is -2 × 18 / 3 × 0.5 = -6.
                    dx = (ndx + prevdx) * (r + 7) / 3 * Math.Min(d, 20) / 20;
                    dy = (ndy + prevdy) * (r + 7) / 3 * Math.Min(d, 20) / 20;
                    prevdx = ndx;
                    prevdy = ndy;
                    // Hardness raised to 1.5 over 1000: hardness 100 gives 1.0, and hardness 50
                    // gives about 0.354.
                    double alpha = hardness * Math.Sqrt(hardness) / 1000;
                    BitmapData bmData = Utility.LockBits(srcImg, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
                    byte* scan0 = (byte*)bmData.Scan0.ToPointer();
                    for (int y = 0; y < size.Height; y++)
                    {
                        if (y0 + y < 0 || y0 + y >= srcImg.Height) continue;
                        double dy2 = (y - fr) * (y - fr);
                        for (int x = 0; x < size.Width; x++)
                            if (x0 + x >= 0 && x0 + x < srcImg.Width)
                        {
                            byte* p = (byte*)scan0 + bmData.Stride * (y0 + y) + (x0 + x) * 4;
                            double dx2 = (x - fr) * (x - fr) + dy2;
                            d = Math.Sqrt(dx2);
                            // Displacement fraction: 0.5 at the centre, falling to 0 at the rim,
                            // so the centre pixel in the example above reads from 3 pixels back.
                            prevmv = (fr - d) / r;
                            int u = x0 + x + (int)(dx * prevmv), v = y0 + y + (int)(dy * prevmv);
                            // A source pixel off the image falls back to the pixel itself.
                            if (u < 0 || u >= srcImg.Width) u = x0 + x;
                            if (v < 0 || v >= srcImg.Height) v = y0 + y;
                            byte* p0 = (byte*)scan0 + bmData.Stride * v + u * 4;
                            if (brushTip == BrushTipType.Circle)
                            {
                                if (d <= fr)
                                {
                                    depth = 0;
                                    if (newFactors)
                                    {
                                        // Circle weight is alpha × (1 − dist²/fr²), capped at 1
                                        // and scaled by fr − d on the outermost ring. Pixels off
                                        // the image or outside the circle never get a weight and
                                        // stay 0.
                                        mv = alpha - alpha * dx2 / fr2;
                                        depth = Math.Min(1.0, mv);
                                        if (d > fr - 1)
                                            depth = depth * (fr - d);
                                        factors[x, y] = depth;
                                    }
                                    else depth = factors[x, y];
                                    double md = 1.0 - depth;
                                    p[2] = (byte)Math.Min(255.0, depth * p0[2] + md * p[2]);
                                    p[1] = (byte)Math.Min(255.0, depth * p0[1] + md * p[1]);
                                    p[0] = (byte)Math.Min(255.0, depth * p0[0] + md * p[0]);
                                    // Alpha gets one extra unit before the cap at 255.
                                    p[3] = (byte)Math.Min(255.0, depth * p0[3] + md * p[3] + 1);
                                }
                            }
                            else
                            {
                                depth = 0;
                                if (newFactors)
                                {
                                    // Square weight falls linearly with the larger axis distance,
                                    // reaching 0 at the edge.
                                    mv = alpha - alpha * Math.Max(Math.Abs(x - fr), Math.Abs(y - fr)) / fr;
                                    depth = Math.Min(1.0, mv);
                                    factors[x, y] = depth;
                                }
                                else depth = factors[x, y];
                                double md = 1.0 - depth;
                                p[2] = (byte)Math.Min(255.0, depth * p0[2] + md * p[2]);
                                p[1] = (byte)Math.Min(255.0, depth * p0[1] + md * p[1]);
                                p[0] = (byte)Math.Min(255.0, depth * p0[0] + md * p[0]);
                                p[3] = (byte)Math.Min(255.0, depth * p0[3] + md * p[3] + 0.5);
                            }
                        }
                    }
                    Utility.UnlockBits(srcImg, bmData);
                    // Weights built while overhanging an edge lack the skipped pixels, so the
                    // cache is dropped and rebuilt on the next call.
                    if (newFactors && (x0 < 0 || y0 < 0 || x0 + size.Width > srcImg.Width || y0 + size.Height > srcImg.Height)) factors = null;
                }
            }
            catch (Exception e)
            { MyMsgBox.ErrorBoxDev(e); }
            prevX = size.X; prevY = size.Y;
            size.Width--; size.Height--;
        }
    }
}
