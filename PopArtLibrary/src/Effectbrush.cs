/*
 * Paints one brush dab into an image in place, taking the dab's pixels from one of several
 * sources. These are a filter run on a clip of the unpainted original, a liquify filter that moves
 * pixels through a shared displacement map, an image centred or tiled to the canvas size, or a
 * clone-stamp copy offset by the vector between two anchor points. Apply first builds the source
 * clip, img1, for the dab rectangle. It then mixes that clip into the target pixel by pixel, using
 * a strength that depends on hardness and tip shape. State kept between dabs includes the factors
 * cache, the previous dab position, defmap and the owned img bitmap.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using RenleZa;
using System.Collections.Generic;
using System.Linq;

namespace PopArtLibrary
{
    public class Effectbrush : BasicBrush
    {
        public List<string> sortedTypes = new List<string>();
        public EffectType[] effectTypes = LP.BrushEffectTypes();
        /// <summary>
        /// Filter run by EffectBrush dabs; its effect type chooses between a plain Apply and a
        /// liquify method.
        /// </summary>
        private IFilter filter = null;
        /// <summary>
        /// Source bitmap for ImageBrush and CloneStamp, owned by this brush: the Image setter and
        /// Dispose release it.
        /// </summary>
        private Bitmap img = null;
        /// <summary>
        /// Clone-stamp anchors; (-1,-1) means unset, and Apply paints nothing while any coordinate
        /// is negative.
        /// </summary>
        public Point cloneStampStartpoint1 = new Point(-1, -1);
        public Point cloneStampStartpoint2 = new Point(-1, -1);

        public override void Init()
        {
        }

        public override IFilter Clone()
        {
            // Clones img so the copy does not share a bitmap that either brush may dispose.
            // Passing null for orgImg leaves the copy's defmap unbuilt until a liquify dab needs
            // it.
            return new Effectbrush(effectType, BrushTip, Hardness, FillSize, img == null ? null : (Bitmap)img.Clone(), null, brushFactors);
        }

        public Effectbrush(EffectType effectType)
            : base(BrushTipType.Circle, 100, 0, Color.White, null)
        {
            Init();
            this.effectType = effectType;
        }

        public Effectbrush(EffectType effectType, BrushTipType b, int h, Rectangle fillSize, Bitmap img, Bitmap orgImg, int[,] brushFactors)
            : base(b, h, 0, Color.White, brushFactors)
        {
            Init();
            this.effectType = effectType;
            FillSize = fillSize;
            this.img = img;
            if (orgImg != null)
            {
                // Displacement map with one cell per original pixel; layer 0 holds a source x and
                // layer 1 a source y.
                defmap = new double[orgImg.Width, orgImg.Height, 2];
                InitDefmap();
            }
        }

        /// <summary>
        /// Resets defmap to the identity, where every cell points to itself: cell (5,7) holds x 5
        /// and y 7. Does nothing when defmap is null.
        /// </summary>
        public void InitDefmap()
        {
            if (defmap != null)
            {
                int w = defmap.GetLength(0);
                int h = defmap.GetLength(1);
                for (int x = 0; x < w; x++)
                {
                    for (int y = 0; y < h; y++)
                    {
                        defmap[x, y, 0] = x;
                        defmap[x, y, 1] = y;
                    }
                }
            }
        }

        public Bitmap Image
        {
            // Disposes the previous bitmap before taking the new one, so the brush owns only one
            // source image at a time.
            set
            {
                Utility.DisposeImage(ref img);
                img = value;
            }
        }

        public RenleZa.IFilter Filter
        {
            get
            {
                return filter;
            }
            set
            {
                filter = value;
                // Switches the filter out of preview mode at once, which means a non-null filter
                // is expected here.
                filter.IsPreview(false);
            }
        }

        public override void Dispose()
        {
            Utility.DisposeImage(ref img);
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            // Returns an unpainted copy; painting only happens in the two-bitmap overload.
            return (Bitmap)srcImg.Clone();
        }

        /// <summary>
        /// Modifies srcImg in place. orgImg is the unpainted reference: every filter dab samples
        /// it, and its size drives defmap and image-brush scaling.
        /// </summary>
        public override void Apply(Bitmap srcImg, Bitmap orgImg)
        {
            // Returns when painting has not started, or when the chosen mode lacks its filter, its
            // image or both clone anchors.
            if (!start)
                return;
            if (effectType == EffectType.EffectBrush && filter == null)
                return;
            if ((effectType == EffectType.ImageBrush || effectType == EffectType.CloneStamp) && img == null)
                return;
            if (effectType == EffectType.CloneStamp &&
                (cloneStampStartpoint1.X < 0 || cloneStampStartpoint1.Y < 0 ||
                cloneStampStartpoint2.X < 0 || cloneStampStartpoint2.Y < 0))
                return;

            try
            {
                EffectType type = filter != null ? filter.GetEffectType() : EffectType.None;
                bool isLiquify = effectType == EffectType.EffectBrush &&
                    (type == EffectType.LiquifyBloatBrush || type == EffectType.LiquifyPuckerBrush ||
                    type == EffectType.LiquifyPushLeftBrush || type == EffectType.LiquifyMoveBrush ||
                    type == EffectType.LiquifyRotateBrush);
                // Non-liquify filters are mapped to None, so the liquify branches below only run
                // for the five liquify brushes.
                if (!isLiquify)
                    type = EffectType.None;
                if (isLiquify)
                {
                    // The displacement map is rebuilt as identity whenever it does not match the
                    // original's size.
                    if (defmap == null || defmap.GetLength(0) != orgImg.Width || defmap.GetLength(1) != orgImg.Height)
                    {
                        defmap = new double[orgImg.Width, orgImg.Height, 2];
                        InitDefmap();
                    }
                }
                if (type == EffectType.LiquifyMoveBrush)
                {
                    // Move and push dabs are skipped when prevX/prevY match the current size
                    // position.
                    if (prevX == size.X && prevY == size.Y)
                        return;
                }
                else if (type == EffectType.LiquifyPushLeftBrush)
                {
                    if (prevX == size.X && prevY == size.Y)
                        return;
                }
                if (effectType == EffectType.ImageBrush)
                {
                    // Fits the image to the original's size once, since img is replaced. If the
                    // original is under twice the image in both axes it is drawn centred;
                    // otherwise it is tiled from the origin. A 300×200 image on a 500×300 canvas
                    // is drawn at (100,50); on an 800×300 canvas it is tiled at x = 0, 300, 600.
                    if (img.Width != orgImg.Width || img.Height != orgImg.Height)
                    {
                        Bitmap b = MyImage.NewImage(orgImg);
                        Graphics g = Graphics.FromImage(b);
                        if (orgImg.Width < 2 * img.Width && orgImg.Height < 2 * img.Height)
                        {
                            g.DrawImage(img, (orgImg.Width - img.Width) / 2, (orgImg.Height - img.Height) / 2);
                        }
                        else
                        {
                            for (int x = 0; x < b.Width; x += img.Width)
                            {
                                for (int y = 0; y < b.Height; y += img.Height)
                                {
                                    g.DrawImage(img, x, y);
                                }
                            }
                        }
                        g.Dispose();
                        g = null;
                        Utility.DisposeImage(ref img);
                        img = b;
                    }
                }
                Rectangle r = size;
                if (type == EffectType.LiquifyMoveBrush)
                {
                    // The move brush takes a rectangle grown by a fifth on each side: width 50 at
                    // X gives X−10 and width 70.
                    r.X = size.X - size.Width / 5;
                    r.Y = size.Y - size.Height / 5;
                    r.Width = size.Width * 7 / 5;
                    r.Height = size.Height * 7 / 5;
                }
                else
                {
                    r.Width += 1; 
                    r.Height += 1;
                }
                int rx = r.X;
                int ry = r.Y;
                // rWidth is the tip radius, taken from the width only, so the mask is laid out as
                // a square.
                double rWidth = r.Width / 2.0;
                double radius2 = rWidth * rWidth;
                // Peak strength grows as hardness^1.5: hardness 100 gives 1.0 and hardness 25
                // gives 0.125.
                double h = hardness * Math.Sqrt(hardness) / 1000.0;

                bool calc = false;
                if (brushTip == BrushTipType.Image && brushFactors != null)
                {
                    // A brushFactors grid twice the dab width centres the dab on size.X/size.Y:
                    // width 40 at X 100 gives rx 80 and width 80.
                    if (brushFactors.GetLength(0) == 2 * size.Width)
                    {
                        rx = size.X - size.Width / 2;
                        ry = size.Y - size.Height / 2;
                        r = new Rectangle(rx, ry, 2 * size.Width, 2 * size.Height);
                    }
                }
                else
                {
                    // Fills the falloff cache the first time only; calc marks that this call built
                    // the cache, and the blend loop writes its values back.
                    if (factors == null)
                    {
                        factors = new double[r.Width, r.Height];
                        calc = true;
                        for (int fx = 0; fx < r.Width; fx++)
                        {
                            for (int fy = 0; fy < r.Height; fy++)
                            {
                                if (brushTip == BrushTipType.Circle || brushFactors == null)
                                {
                                    double fdis = (fx - rWidth) * (fx - rWidth) + (fy - rWidth) * (fy - rWidth);
                                    double frad = Math.Sqrt(fdis);
                                    // Falls from h at the centre to 0 at the rim, capped at 1.
                                    // Within the last pixel of the rim it is also scaled by the
                                    // remaining distance, which smooths the edge.
                                    double fv = Math.Min(1.0, h - h * fdis / radius2);
                                    if (frad > rWidth - 1)
                                        fv *= rWidth - frad;
                                    factors[fx, fy] = fv;
                                }
                                else
                                {
                                    // Square tips use the larger of the two axis distances from
                                    // the centre, so the falloff is constant along square rings.
                                    factors[fx, fy] = Math.Min(1.0, h - h * Math.Max(Math.Abs(fx - rWidth), Math.Abs(fy - rWidth)) / rWidth);
                                }
                            }
                        }
                    }
                }

                Rectangle r1 = r;
                r1.Width += 1; r1.Height += 1;
                Bitmap img1 = null;
                try
                {
                    if (effectType == EffectType.CloneStamp)
                    {
                        // Shifts the clip by anchor1 − anchor2: anchors (50,60) and (200,210) move
                        // X 190 to 40 and Y 190 to 40.
                        r1.X = cloneStampStartpoint1.X - cloneStampStartpoint2.X + r1.X;
                        r1.Y = cloneStampStartpoint1.Y - cloneStampStartpoint2.Y + r1.Y;
                        Rectangle rec = r1;
                        r1.Intersect(new Rectangle(0, 0, img.Width, img.Height));
                        if (r1.Width == 0 || r1.Height == 0)
                            return;
                        // A clip that is only partly inside img is copied into a full-size image
                        // at its own offset, so img1 stays aligned with r.
                        if (r1.Width < rec.Width || r1.Height < rec.Height)
                        {
                            img1 = MyImage.NewImage(img, rec.Width, rec.Height);
                            Bitmap img2 = MyImage.Clone(img, r1);
                            Graphics g = Graphics.FromImage(img1);
                            g.DrawImage(img2, r1.X - rec.X, r1.Y - rec.Y);
                            g.Dispose();
                            g = null;
                            Utility.DisposeImage(ref img2);
                        }
                        else
                        {
                            img1 = MyImage.Clone(img, r1);
                        }
                    }
                    else
                    {
                        if (effectType == EffectType.ImageBrush)
                        {
                            r1.Intersect(new Rectangle(0, 0, img.Width, img.Height));
                            if (r1.Width == 0 || r1.Height == 0)
                                return;
                            img1 = MyImage.Clone(img, r1);
                        }
                        else
                        {
                            r1.Intersect(new Rectangle(0, 0, orgImg.Width, orgImg.Height));
                            if (r1.Width == 0 || r1.Height == 0)
                                return;

                            if (isLiquify)
                            {
                                FilterInfo fi = filter.GetFilterInfo();
                                if (type == EffectType.LiquifyMoveBrush)
                                {
                                    // The move brush passes hardness in Int3 and the shift since
                                    // the last dab in Int1/Int2. The first dab of a stroke, with
                                    // prev at (-1,-1), moves by 0.
                                    fi.Int3 = hardness;
                                    if (prevX == -1 && prevY == -1)
                                    {
                                        fi.Int1 = 0;
                                        fi.Int2 = 0;
                                    }
                                    else
                                    {
                                        fi.Int1 = rx - prevX;
                                        fi.Int2 = ry - prevY;
                                    }
                                    prevX = rx;
                                    prevY = ry;
                                }
                                else if (type == EffectType.LiquifyPushLeftBrush)
                                {
                                    // The push brush acts at right angles to the stroke. Moving
                                    // right gives atan2 = 0, so radAngle is −π/2; the first dab
                                    // gets Int1 = 0, which records direction only.
                                    if (prevX == -1 && prevY == -1)
                                    {
                                        fi.Int1 = 0;
                                    }
                                    else
                                    {
                                        fi.Int1 = hardness;
                                        ((LiquifyPushLeft)filter).radAngle = Math.Atan2(ry - prevY, rx - prevX) - Math.PI / 2;
                                    }
                                    prevX = rx;
                                    prevY = ry;
                                }
                                else
                                {
                                    fi.Int1 = hardness;
                                }
                            }

                            // Every dab starts from the unpainted orgImg, so where dabs overlap
                            // the effect is not applied again and the stroke is even.
                            Bitmap img2 = MyImage.Clone(orgImg, r1);

                            if (type == EffectType.LiquifyMoveBrush)
                                img1 = ((LiquifyMove)filter).Move(img2, orgImg, defmap, rx, ry);
                            else if (type == EffectType.LiquifyPushLeftBrush)
                                img1 = ((LiquifyPushLeft)filter).Move(img2, orgImg, defmap, rx, ry);
                            else if (type == EffectType.LiquifyBloatBrush || type == EffectType.LiquifyPuckerBrush)
                                img1 = ((LiquifyGrow)filter).Bulge(img2, orgImg, defmap, rx, ry);
                            else if (type == EffectType.LiquifyRotateBrush)
                                img1 = ((LiquifyRotate)filter).Rotate(img2, orgImg, defmap, rx, ry);
                            else
                                img1 = filter.Apply(img2);
                            Utility.DisposeImage(ref img2);
                        }
                        // Filter output of another size is scaled with bilinear filtering to the
                        // clip size so it lines up with r1.
                        if (img1.Width != r1.Width || img1.Height != r1.Height)
                        {
                            Bitmap img2 = MyImage.NewImage(r1.Width, r1.Height, Color.White, srcImg.HorizontalResolution, srcImg.VerticalResolution);
                            Graphics g = Graphics.FromImage(img2);
                            g.InterpolationMode = InterpolationMode.HighQualityBilinear;
                            g.PixelOffsetMode = PixelOffsetMode.Half;
                            g.SmoothingMode = SmoothingMode.AntiAlias;
                            g.DrawImage(img1, new Rectangle(0, 0, r1.Width, r1.Height), new Rectangle(0, 0, img1.Width, img1.Height), GraphicsUnit.Pixel);
                            g.Dispose();
                            g = null;
                            Utility.DisposeImage(ref img1);
                            img1 = img2;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors while building the source are reported and leave img1 null, which
                    // ends the dab below.
                    MyMsgBox.ErrorBoxDev(ex);
                }

                if (img1 == null)
                    return;
                BitmapData img_data = Utility.LockBits(img1, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                BitmapData img1_data = Utility.LockBits(srcImg, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

                unsafe
                {
                    byte* p = (byte*)img_data.Scan0.ToPointer();
                    byte* p1 = (byte*)img1_data.Scan0.ToPointer();
                    // y1 and x1 index into img1. For most types img1 was clipped to the image, so
                    // they only advance on rows and columns inside srcImg. Clone-stamp img1 spans
                    // the full rectangle, so they also advance outside.
                    int y1 = -1;
                    for (int y = 0; y < r.Height; y++)
                    {
                        if (ry + y < 0 || ry + y >= srcImg.Height)
                        {
                            if (effectType == EffectType.CloneStamp)
                                y1++;
                            continue;
                        }

                        y1++;
                        if (y1 >= img1.Height)
                            break;

                        double dy = y - rWidth;
                        dy *= dy;
                        int x1 = -1;
                        for (int x = 0; x < r.Width; x++)
                        {
                            if (rx + x < 0 || rx + x >= srcImg.Width)
                            {
                                if (effectType == EffectType.CloneStamp)
                                    x1++;
                                continue;
                            }

                            x1++;
                            if (x1 >= img1.Width)
                                break;

                            byte* bp = p + img_data.Stride * y1 + x1 * 4;
                            byte* bp1 = p1 + img1_data.Stride * (ry + y) + (rx + x) * 4;
                            // Transparent source pixels leave the target untouched.
                            if (bp[3] == 0)
                                continue;
                            if (isLiquify)
                            {
                                // Liquify output replaces the pixel outright, alpha included,
                                // because the displacement map already holds the warp.
                                bp1[0] = bp[0];
                                bp1[1] = bp[1];
                                bp1[2] = bp[2];
                                bp1[3] = bp[3];
                            }
                            else if (brushTip == BrushTipType.Image && brushFactors != null)
                            {
                                if (x >= 0 && x < brushFactors.GetLength(0) &&
                                    y >= 0 && y < brushFactors.GetLength(1) && brushFactors[x, y] > 0)
                                {
                                    // Image tips scale by hardness×factor/25500, so hardness 100
                                    // with factor 255 gives full strength; alpha is left as it
                                    // was.
                                    double factor = (double)hardness * brushFactors[x, y] / 25500.0;
                                    double opaqueFactor = 1.0 - factor;
                                    bp1[0] = (byte)Math.Min(255, factor * bp[0] + opaqueFactor * bp1[0]);
                                    bp1[1] = (byte)Math.Min(255, factor * bp[1] + opaqueFactor * bp1[1]);
                                    bp1[2] = (byte)Math.Min(255, factor * bp[2] + opaqueFactor * bp1[2]);
                                }
                            }
                            else if (brushTip == BrushTipType.Circle || brushFactors == null)
                            {
                                double dis = (x - rWidth) * (x - rWidth) + dy;
                                double radius = Math.Sqrt(dis);
                                // Only pixels within the circle are painted; hardness 100 or more
                                // skips the falloff and copies at full strength.
                                if (radius <= rWidth)
                                {
                                    double factor = 1.0;
                                    if (hardness < 100)
                                    {
                                        if (calc)
                                        {
                                            double ff = h - h * dis / radius2;
                                            factor = Math.Min(1.0, ff);
                                            if (radius > rWidth - 1)
                                                factor *= rWidth - radius;
                                            factors[x, y] = factor;
                                        }
                                        else
                                        {
                                            factor = factors[x, y];
                                        }
                                    }
                                    double opaqueFactor = 1.0 - factor;
                                    bp1[0] = (byte)Math.Min(255, factor * bp[0] + opaqueFactor * bp1[0]);
                                    bp1[1] = (byte)Math.Min(255, factor * bp[1] + opaqueFactor * bp1[1]);
                                    bp1[2] = (byte)Math.Min(255, factor * bp[2] + opaqueFactor * bp1[2]);
                                    if (effectType == EffectType.CloneStamp || effectType == EffectType.ImageBrush)
                                    {
                                        // The +1.0 keeps the mixed alpha at least 1, so a painted
                                        // pixel never becomes fully transparent.
                                        bp1[3] = (byte)Math.Min(255, factor * bp[3] + opaqueFactor * bp1[3] + 1.0);
                                    }
                                }
                            }
                            else
                            {
                                // Square tips skip the first row and column of the dab.
                                if (x * y == 0)
                                    continue;
                                double factor = 1.0;
                                if (hardness < 100)
                                {
                                    if (calc)
                                    {
                                        double ff = h - h * Math.Max(Math.Abs(x - rWidth), Math.Abs(y - rWidth)) / rWidth;
                                        factor = Math.Min(1.0, ff);
                                        factors[x, y] = factor;
                                    }
                                    else
                                    {
                                        factor = factors[x, y];
                                    }
                                }
                                double opaqueFactor = 1.0 - factor;
                                bp1[0] = (byte)Math.Min(255, factor * bp[0] + opaqueFactor * bp1[0]);
                                bp1[1] = (byte)Math.Min(255, factor * bp[1] + opaqueFactor * bp1[1]);
                                bp1[2] = (byte)Math.Min(255, factor * bp[2] + opaqueFactor * bp1[2]);
                                if (effectType == EffectType.CloneStamp || effectType == EffectType.ImageBrush)
                                {
                                    bp1[3] = (byte)Math.Min(255, factor * bp[3] + opaqueFactor * bp1[3] + 1.0);
                                }
                            }
                        }
                    }
                }
                Utility.UnlockBits(img1, img_data);
                Utility.UnlockBits(srcImg, img1_data);
                // img1 is a per-dab temporary, released once both locks are undone.
                Utility.DisposeImage(ref img1);
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(ex);
            }
        }
    }
}
