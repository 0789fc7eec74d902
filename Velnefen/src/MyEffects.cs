/*
 * Six image effects, each a Filter subclass. The constructor calls Init, which sets the effect
 * type (RenderWaves takes it from its constructor) and builds the FilterInfo parameter set. Clone
 * copies info into a fresh instance through info.Clone. Apply takes a source bitmap, chains other
 * filters with GDI+ drawing on intermediate bitmaps, and, except in Cube, hands the result and the
 * source to ApplyBrush. DiscoBall and FadeToEffect keep helper filters as fields and write their
 * info before each use, so those values persist between calls. GetParamCount, SetParam and
 * GetParamName describe numbered presets that SetParam writes into info.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using RenleZa;

namespace Velnefen
{
    public class Cube : Filter
    {
        public override void Init()
        {
            effectType = (EffectType)100;

            info = new FilterInfo(effectType, false, false, true);
        }
        public override IFilter Clone()
        {
            return info.Clone(new Cube());
        }
        /// <summary>
        /// Init runs in the constructor so info exists before Clone or Apply reads it.
        /// </summary>
        public Cube() { Init(); }

        public override Bitmap Apply(Bitmap srcImg)
        {

            // Get the size of crop area
            int srcWidth = srcImg.Width;
            int srcHeight = srcImg.Height;
            // Crops the largest centred square. For 800x600, cropSize is 600, x = (800-600)/2 =
            // 100 and y stays 0. A square source keeps x = y = 0.
            int cropSize = Math.Min(srcWidth, srcHeight);
            int x = 0, y = 0;
            if (srcWidth > srcHeight)
                x = (srcWidth - cropSize) / 2;
            else if (srcHeight > srcWidth)
                y = (srcHeight - cropSize) / 2;
            // Crop the Image
            Bitmap tmpImg = srcImg.Clone(new Rectangle(x, y, cropSize, cropSize), PixelFormat.Format32bppArgb);

            // Create a new image with size double
            Bitmap destImg = MyImage.NewImage(srcImg, 2 * cropSize, 2 * cropSize);
            Graphics g = Graphics.FromImage(destImg);

            // Paint tiles
            g.DrawImage(tmpImg, 0, 0, cropSize, cropSize);
            g.DrawImage(tmpImg, cropSize, 0, cropSize, cropSize);
            g.DrawImage(tmpImg, 0, cropSize, cropSize, cropSize);
            g.DrawImage(tmpImg, cropSize, cropSize, cropSize, cropSize);

            // The Graphics is released before destImg goes to MapImage, so all drawing is finished
            // first.
            g.Dispose(); g = null;

            // Apply MapImage
            MapImage mapImage = new MapImage((EffectType)364);
            // ret is what gets returned, so both intermediates can be disposed afterwards.
            Bitmap ret = mapImage.Apply(destImg);

            Utility.DisposeImage(ref tmpImg);
            Utility.DisposeImage(ref destImg);

            // Cube returns the mapped image directly. It does not pass through ApplyBrush as the
            // other effects here do.
            return ret;
        }
    }

    public class DiscoBall : Filter
    {
        public override void Init()
        {
            effectType = (EffectType)112;

            // Defaults: Int1 is the tile size in px (20, range 8–200), Int2 is 20, Int3 is 50,
            // Int4 is 80, Bool1 is true and Color1 is white. Apply reads all of them.
            info = new FilterInfo(effectType, false, false, true,
                new IntParameter((LanguageItem)828, 20, 8, 200, (LanguageItem)547, "px"),
                new IntParameter((LanguageItem)709, 20, 0, 100, (LanguageItem)218, ""),
                new IntParameter((LanguageItem)744, 50, 0, 100, (LanguageItem)319, ""),
                new IntParameter((LanguageItem)1261, 80, 0, 100, (LanguageItem)1260, ""),
                new BoolParameter((LanguageItem)958, true, (LanguageItem)604),
                null, null,
                new ColorParameter((LanguageItem)673, Color.White, (LanguageItem)144),
                null, null, null, null);
        }
        public override void RandomValues()
        {
            info.RandomValues(rand);
            // After the generic randomisation, Int1 and Int2 are narrowed to 10–40, since
            // rand.Next(31) yields 0–30. Int3 is set to 0–100.
            info.Int1 = 10 + rand.Next(31);
            info.Int2 = 10 + rand.Next(31);
            info.Int3 = rand.Next(101);
        }

        /// <summary>
        /// Helper filters are created once per instance. Apply overwrites their info values on
        /// every call.
        /// </summary>
        Pixelate pixelate = new Pixelate();
        UnsharpMask unsharpMask = new UnsharpMask((EffectType)640);
        BrightnessContrast brightnessContrast = new BrightnessContrast();
        EdgePreservingBlur edgePreservingBlur = new EdgePreservingBlur();
        Grayscale grayscale = new Grayscale();
        MapImage mapImage = new MapImage((EffectType)381);
        UnsharpMask glow = new UnsharpMask((EffectType)222);

        public DiscoBall() { Init(); }
        public override IFilter Clone()
        {
            return info.Clone(new DiscoBall());
        }
        /// <summary>
        /// There are twenty presets. SetParam maps the index to tile size 8 + 2*index, so 0 gives 8
        /// and 19 gives 46. It resets the other three ints to their defaults.
        /// </summary>
        public override int GetParamCount()
        {
            return 20;
        }
        public override int GetParamMainIndex()
        {
            return 1;
        }
        public override void SetParam(int index)
        {
            info.Int1 = 8 + 2 * index;
            info.Int2 = 20; info.Int3 = 50; info.Int4 = 80;
        }
        public override string GetParamName(int language, int index)
        {
            // SetParam runs first, so asking for a name also leaves info holding that preset.
            SetParam(index); return info.Text12(language);
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            int width = srcImg.Width, height = srcImg.Height;

            // Pixelate Image
            pixelate.info.Int1 = info.Int1;
            pixelate.info.Bool1 = true;
            pixelate.info.Opacity = 75;
            // Pixelates with tile size Int1. The returned bitmap is the one drawn on below.
            Bitmap destImg = pixelate.Apply(srcImg);

            // Draw lines
            Graphics g = Graphics.FromImage(destImg);
            g.SmoothingMode = SmoothingMode.None;

            int n; SolidBrush br; int i, j;
			if (info.Int4 > 0)
			{
				br = new SolidBrush(Color.White);
				// Sparkle count: the number of tiles divided by (51 - Int4/2), plus one. For
				// 400x300 with Int1 = 20 there are 300 tiles. With Int4 = 80 the divisor is 11, so
				// n = 27 + 1 = 28. Int4 = 100 gives 301, and Int4 = 0 skips this block.
				n = (int)((float)width * height / (info.Int1 * info.Int1) / (51f - info.Int4 / 2f)) + 1;
				for (i = 0; i < n; i++)
				{
					br.Color = Color.FromArgb(240 + rand.Next(16), 240 + rand.Next(16), 240 + rand.Next(16), 255);
					// Positions snap to multiples of Int1 plus one pixel, matching the grid lines
					// drawn below. This loop paints near-white tiles with each channel between 240
					// and 255.
					g.FillRectangle(br, info.Int1 * rand.Next(width / info.Int1) + 1, info.Int1 * rand.Next(height / info.Int1) + 1, info.Int1, info.Int1);
				}
				for (j = 0; j < n; j++)
				{
					// FromArgb(alpha, color) keeps the RGB of a randomly sampled source pixel and
					// sets alpha to 240–255.
					br.Color = Color.FromArgb(240 + rand.Next(16), srcImg.GetPixel(rand.Next(width), rand.Next(height)));
					g.FillRectangle(br, info.Int1 * rand.Next(width / info.Int1) + 1, info.Int1 * rand.Next(height / info.Int1) + 1, info.Int1, info.Int1);
				}
				br.Dispose(); br = null;
			}
            Pen p = new Pen(Color.Black, 1);

            // n lines cover the longer side. Each line runs one pen width past both edges so no
            // gap shows at the borders.
            n = Math.Max(width, height) / info.Int1 + 1; int k; float x;
            for (k = 0; k < n; k++)
            {
                x = k * info.Int1 + 1;
                g.DrawLine(p, -p.Width, x, width + p.Width, x);
            }
            int l; float y;
            for (l = 0; l < n; l++)
            {
                y = l * info.Int1 + 1;
                g.DrawLine(p, y, -p.Width, y, height + p.Width);
            }

            // The black lines sit at offset 1 and the white lines at offset 2, giving each tile
            // border a two-pixel dark/light edge.
            p.Color = Color.White;

            int s; float u;
            for (s = 0; s < n; s++)
            {
                u = s * info.Int1 + 2;
                g.DrawLine(p, -p.Width, u, width + p.Width, u);
            }
            int o; float v;
            for (o = 0; o < n; o++)
            {
                v = o * info.Int1 + 2;
                g.DrawLine(p, v, -p.Width, v, height + p.Width);
            }

            g.Dispose(); g = null;

            // Unsharped Image
            unsharpMask.info.Int1 = 5;
            // The unsharp mask gets fixed values 5 and 20, independent of the user parameters.
            unsharpMask.info.Int2 = 20;
            unsharpMask.Apply(ref destImg);

            // Brigtness Contrast
            brightnessContrast.info.Int1 = 0;
            // The second value is 100 + Int2, which is 120 at the default.
            brightnessContrast.info.Int2 = 100 + info.Int2;
            brightnessContrast.Apply(ref destImg);

            // Edge Preserving Blur
            edgePreservingBlur.Apply(ref destImg);

            // Grayscale
            grayscale.info.Opacity = info.Int3;
            // Int3 becomes the grayscale filter's opacity, so 0 and 100 are its two extremes.
            grayscale.Apply(ref destImg);

            // Resize
            Resize resize = new Resize((int)(Math.PI * width / 2 + 1), (int)(Math.PI * height / 2 + 1), InterpolationMode.Bicubic);
            resize.Apply(ref destImg);

            // Apply mapImage
            mapImage.Apply(ref destImg);

            // Brigtness Contrast
            brightnessContrast.Apply(ref destImg);

            // Glow
            glow.info.Int1 = 20 + info.Int2 / 4;
            glow.Apply(ref destImg);

            // Background
            if (!info.Bool1)
            {
                Bitmap bmp = MyImage.NewImage(destImg, info.Color1);
                g = Graphics.FromImage(bmp); g.DrawImage(destImg, 0, 0);
                Utility.DisposeImage(ref destImg); destImg = bmp;
            }

            return ApplyBrush(srcImg, destImg);
        }
    }

    public class RenderWaves : Filter
    {
        public override void Init()
        {
            // The parameter set depends on effectType, which the constructor assigns before
            // calling Init. Types 497 and 499 get no angle (third int). Only 500 gets the fourth
            // and fifth ints. 497 and 498 get a second bool, each with its own label. Color1 is
            // the line colour and Color2 the background.
            info = new FilterInfo(effectType, true, false, true,
                new IntParameter((LanguageItem)904, 3, 1, 100, (LanguageItem)903, "px"),
                new IntParameter((LanguageItem)1280, 9, 0, 1000, (LanguageItem)1279, "px"),
				effectType == (EffectType)497 || effectType == (EffectType)499? null: new IntParameter((LanguageItem)669, 0, 0, 180, (LanguageItem)131, ""),
                effectType == (EffectType)500? new IntParameter((LanguageItem)855, 100, 1, 1000, (LanguageItem)640, ""): null,
                effectType == (EffectType)500? new IntParameter((LanguageItem)854, 20, 1, 1000, (LanguageItem)126, ""): null,
                null,
                new BoolParameter((LanguageItem)958, false, (LanguageItem)604),
                effectType == (EffectType)497? new BoolParameter((LanguageItem)1281, false, (LanguageItem)1274): (effectType == (EffectType)498? new BoolParameter((LanguageItem)1282, false, (LanguageItem)321): null),
                null, null, null,
                new ColorParameter((LanguageItem)728, Color.FromArgb(8, 8, 8), (LanguageItem)294),
                new ColorParameter((LanguageItem)673, Color.White, (LanguageItem)144),
                null, null, null, null,
                null, null, null);
        }
        public override void RandomValues()
        {
            // Int1 (line width) is 1–5, and Int2 (gap) is 1–8 times Int1. The null checks on
            // intPar and boolPar leave any slot untouched that the current type did not create.
            info.Int1 = 1 + rand.Next(5);
            info.Int2 = info.Int1 * (1 + rand.Next(8));
            if (info.intPar[2] != null)
            {
                // When rand.Next(100) exceeds 50 (49 of 100 outcomes), the angle is a multiple of
                // 45 from 0 to 180; otherwise it is any value from 0 to 179.
                info.Int3 = rand.Next(100) > 50 ? 45 * rand.Next(5) : rand.Next(180);
            }
            if (info.intPar[3] != null)
            {
                info.Int4 = 20 + rand.Next(81);
            }
            if (info.intPar[4] != null)
            {
                info.Int5 = rand.Next(40);
            }
            if (info.boolPar[0] != null)
            {
                // Each bool comes out true when rand.Next(100) exceeds 75, which is 24 of 100
                // outcomes.
                info.Bool1 = rand.Next(100) > 75;
            }
            if (info.boolPar[1] != null)
            {
                info.Bool2 = rand.Next(100) > 75;
            }

            info.Color1 = ColorSpace.PMS.GetDarkColor(rand);
            info.Color2 = ColorSpace.PMS.RandomColor(rand);
        }

        public override IFilter Clone()
        {
            return info.Clone(new RenderWaves(effectType));
        }
        public override int GetParamCount()
        {
            return 40;
        }
        public override int GetParamMainIndex()
        {
            return 0;
        }
        /// <summary>
        /// Forty presets: index % 20 sets the gap from 6 to 25 and the angle from 0 to 171 in steps
        /// of 9. Indexes 20 and above turn on Bool2 when the type has it, otherwise Bool1.
        /// </summary>
        public override void SetParam(int index)
        {
            info.Int1 = 2;
            info.Int2 = 6 + index % 20;
            if (info.intPar[2] != null)
            {
                info.Int3 = 9 * (index % 20);
            }
            if (info.intPar[3] != null)
            {
                info.Int4 = 50;
            }
            if (info.intPar[4] != null)
            {
                // Int5 is derived from Int4, which was set to 50 just above, so the slant is 10.
                info.Int5 = info.Int4 / 5;
            }
            if (info.boolPar[1] == null)
            {
                info.Bool1 = index >= 20;
            }
            else
            {
                info.Bool1 = false;
            }
            if (info.boolPar[1] != null)
            {
                info.Bool2 = index >= 20;
            }
            info.Color1 = ColorSpace.PMS.GetDarkColor(rand);
            info.Color2 = ColorSpace.PMS.RandomColor(rand);
        }
        public override string GetParamName(int language, int index)
        {
            // The name states which bool the preset flips and whether it is on (index 20 and
            // above).
            if (info.boolPar[1] == null)
            {
                return info.boolPar[0].Name(language) + " = " + (index >= 20 ? "1" : "0");
            }
            return info.boolPar[1].Name(language) + " = " + (index >= 20 ? "1" : "0");
        }

        public RenderWaves(EffectType effectType)
        {
            // effectType must be set before Init, because Init reads it to choose the parameters.
            // Clone passes the same type through.
            this.effectType = effectType; Init();
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            Bitmap destImg = (Bitmap)srcImg.Clone();
            Graphics g = Graphics.FromImage(destImg);
            // Draws over a copy of the source across the full image rectangle, with no path and no
            // rotation.
            Draw(g, new RectangleF(0, 0, destImg.Width, destImg.Height), null, 0);
            g.Dispose(); g = null;
            return ApplyBrush(srcImg, destImg);
        }

        public override void Draw(Graphics g, RectangleF layoutRectangle, GraphicsPath layoutGraphicsPath, float rotationAngle)
        {
            float width = layoutRectangle.Width;
            float height = layoutRectangle.Height;

            // When Bool1 is set, the clear is skipped, so the pattern overlays whatever is already
            // in g (the source copy, in Apply).
            if (!info.Bool1)
                g.Clear(info.Color2);

            g.SmoothingMode = SmoothingMode.AntiAlias;
            Matrix matrix = new Matrix();
            Pen p = new Pen(info.Color1, info.Int1);

            // Sizes below use the diagonal, so rotated or concentric patterns still reach the
            // corners.
            float diagonal_length = MyMath.Pythagoras(width, height);

            // d is the repeat distance, line width plus gap. With Int1 = 3 and Int2 = 9, lines
            // repeat every 12 pixels.
            int d = info.Int1 + info.Int2;

            // Wavy lines: the drawing is rotated about the centre and shifted so a diagonal-sized
            // square covers the image. Each line is a cardinal curve through points that alternate
            // y + slant and y - slant.
            if (effectType == (EffectType)500)
            {
                int slant = info.Int5;
                // Lines start at -slant and continue past diagonal + slant, so the crests never
                // leave bare bands at the edges.
                int i = (int)((diagonal_length + 2 * slant) / d + 1);

                matrix.RotateAt(info.Int3, new PointF(width / 2, height / 2));
                matrix.Translate((width - diagonal_length) / 2, (height - diagonal_length) / 2);
                g.Transform = matrix;

                for (int k = 0; k < i; k++)
                {
                    float y = k * d - slant;
                    // Points are Int4 apart, with at least two. For a diagonal of 500 and Int4 =
                    // 100 there are 6 points, 100 pixels apart.
                    PointF[] pts = new PointF[Math.Max(2, (int)(diagonal_length / info.Int4 + 1))];
                    for (int m = 0; m < pts.Length; m++)
                    {
                        pts[m] = new PointF((m * diagonal_length) / (pts.Length - 1), y + (m % 2 == 0 ? slant : -slant));
                    }
                    g.DrawCurve(p, pts);
                }
            }
            else if (effectType == (EffectType)497)
            {
                if (info.Bool2)
                {
                    // Concentric ellipses start one half-diagonal outside the image on every side.
                    // Each ring shrinks by 2d per side pair, and the loop stops once a ring is no
                    // wider than two pen widths.
                    int i = (int)((diagonal_length + Math.Max(width, height)) / d / 2) + 1;
                    for (int k = 0; k < i; k++)
                    {
                        float x = -diagonal_length / 2 + k * d;
                        float y = -diagonal_length / 2 + k * d;
                        float w = diagonal_length + width - 2 * k * d;
                        float h = diagonal_length + height - 2 * k * d;
                        if (w <= 2 * p.Width || h <= 2 * p.Width) break;
                        g.DrawEllipse(p, x, y, w, h);
                    }
                }
                else
                {
                    // Circles of diameter diagonal - 2kd. The top-left corner moves in by kd, so
                    // every circle stays centred: x0 + kd + d1/2 = width/2.
                    int i = (int)((diagonal_length / d / 2) + 1);
                    float x0 = (width - diagonal_length) / 2;
                    float y0 = (height - diagonal_length) / 2;
                    for (int k = 0; k < i; k++)
                    {
                        float d1 = diagonal_length - 2 * k * d;
                        g.DrawEllipse(p, x0 + k * d, y0 + k * d, d1, d1);
                    }
                }
            }
            else if (effectType == (EffectType)499)
            {
                // Nested rectangles: the Inset pen keeps each stroke inside its rectangle, and
                // antialiasing is off for crisp edges. The loop stops when the next rectangle
                // would be too small.
                p.Alignment = PenAlignment.Inset;
                g.SmoothingMode = SmoothingMode.None;
                int i = (int)(Math.Max(width, height) / d / 2) + 1;
                for (int k = 0; k < i; k++)
                {
                    float x = k * d;
                    float y = k * d;
                    float w = width - 2 * k * d;
                    float h = height - 2 * k * d;
                    if (w <= 2 * p.Width || h <= 2 * p.Width) break;
                    g.DrawRectangle(p, x, y, w, h);
                }
            }
            else if (effectType == (EffectType)498)
            {
                // Straight lines. Angles that are multiples of 90 are drawn axis-aligned without
                // antialiasing: 90 gives vertical lines, while 0 and 180 fall to the next branch
                // as horizontal lines. Bool2 adds the perpendicular set to make a grid. Any other
                // angle rotates the drawing and draws across the diagonal square.
                if (info.Int3 % 90 == 0) g.SmoothingMode = SmoothingMode.None;
                if (info.Int3 == 90)
                {
                    int i = (int)(Math.Max(width, height) / d) + 1;
                    for (int k = 0; k < i; k++)
                    {
                        float x = k * d;
                        g.DrawLine(p, x, -p.Width, x, height + p.Width);
                    }
                    if (info.Bool2)
                    {
                        for (int k = 0; k < i; k++)
                        {
                            float y = k * d;
                            g.DrawLine(p, -p.Width, y, width + p.Width, y);
                        }
                    }
                }
                else if (info.Int3 % 180 == 0)
                {
                    int i = (int)(Math.Max(width, height) / d) + 1;
                    for (int k = 0; k < i; k++)
                    {
                        float y = k * d;
                        g.DrawLine(p, -p.Width, y, width + p.Width, y);
                    }
                    if (info.Bool2)
                    {
                        for (int k = 0; k < i; k++)
                        {
                            float x = k * d;
                            g.DrawLine(p, x, -p.Width, x, height + p.Width);
                        }
                    }

                }
                else
                {
                    // Enough lines to cover the rotated diagonal-sized square.
                    int i = (int)(diagonal_length / d + 1);
                    matrix.RotateAt(info.Int3, new PointF(width / 2, height / 2));
                    matrix.Translate((width - diagonal_length) / 2, (height - diagonal_length) / 2);
                    g.Transform = matrix;
                    for (int k = 0; k < i; k++)
                    {
                        float x = k * d;
                        g.DrawLine(p, -p.Width, x, diagonal_length + p.Width, x);
                    }
                    if (info.Bool2)
                    {
                        for (int k = 0; k < i; k++)
                        {
                            float y = k * d;
                            g.DrawLine(p, y, -p.Width, y, diagonal_length + p.Width);
                        }
                    }
                }
            }
            matrix.Dispose(); matrix = null;

            g.Dispose(); g = null;
        }
    }

    public class FadeToEffect : Filter
    {
        public override void Init()
        {
            effectType = (EffectType)174;

            // Int1 is the split position or bend in percent (40), Int2 the angle in degrees (15),
            // Int3 feeds the shadow (80), and Bool1 replaces the wrapped effect. Apply reads List2
            // as the split style, 0–4.
            info = new FilterInfo(effectType, false, false, true,
                new IntParameter((LanguageItem)1284, 40, 0, 100, (LanguageItem)532, "%"),
                new IntParameter((LanguageItem)669, 15, 0, 360, (LanguageItem)131, ""),
                new IntParameter((LanguageItem)1181, 80, 5, 200, (LanguageItem)154, ""),
                null, null, null, new BoolParameter((LanguageItem)841, false, (LanguageItem)604), null, null, null, null, null, null, null, null, null, null, null, new ListParameter((LanguageItem)1286, 4, (LanguageItem)605, "", new LanguageItem[]{(LanguageItem)1285,(LanguageItem)190,(LanguageItem)191,(LanguageItem)377,(LanguageItem)639}), null);
        }
        public override IFilter Clone()
        {
            return info.Clone(new FadeToEffect());
        }
        /// <summary>
        /// Forty presets: index % 8 times 45 gives the angle from 0 to 315, and index / 8 gives the
        /// style from 0 to 4. The main preset, 32, is style 4 at angle 0.
        /// </summary>
        public override int GetParamCount()
        {
            return 40;
        }
        public override int GetParamMainIndex()
        {
            return 32;
        }
        public override void SetParam(int index)
        {
            info.Int1 = 40;
            info.Int2 = 45 * (index % 8);
            info.Int3 = 80;
            info.Bool1 = false;
            info.List2 = index / 8;
        }
        public override string GetParamName(int language, int index)
        {
            SetParam(index);
            return info.Text(language, 2);
        }

        /// <summary>
        /// dropShadow is reused on every call. filter is the effect shown on the other side of the
        /// split; it defaults to Grayscale and can be replaced through the property.
        /// </summary>
        DropShadow dropShadow = new DropShadow();
        IFilter filter = new Grayscale();
        public IFilter Filter
        {
            get { return filter; }
            set { filter = value; }
        }
        public FadeToEffect() { Init(); }

        public override Bitmap Apply(Bitmap srcImg)
        {
            // When Bool1 is set or no filter is assigned, a new image built from the source is
            // used instead of a filtered one.
            Bitmap newImg = info.Bool1 || this.filter == null ? MyImage.NewImage(srcImg) : filter.Apply(srcImg);

            // Resize
            if (newImg.Width != srcImg.Width || newImg.Height != srcImg.Height)
            {
                // Brings the effect result back to the source size, so the mask and the final
                // composite line up pixel for pixel.
                Resize resize = new Resize(srcImg.Width, srcImg.Height, InterpolationMode.Bicubic);
                resize.Apply(ref newImg);
            }

            // The mask starts white. Black and white shapes drawn on it mark the split, then it is
            // combined with srcImg and drawn over newImg together with its shadow.
            Bitmap mask = MyImage.NewImage(newImg, Color.White);
            int width = newImg.Width, height = newImg.Height, len = Math.Max(1, Math.Min(width, height));
            float diagonal_length = MyMath.Pythagoras(width, height);

            Graphics g = Graphics.FromImage(mask);
            g.SmoothingMode = SmoothingMode.AntiAlias;

            // The angle is negated, and the same value in radians drives the split direction and
            // the shadow offset.
            int r = -info.Int2;
            double rad = r * Math.PI / 180;
            Matrix mat = new Matrix();

            // Styles 0–2 fill a black band from the top edge of a rotated diagonal-sized square.
            // Style 0 makes it Int1 percent of the diagonal deep (40% of 500 is 200). Styles 1 and
            // 2 stop exactly at the centre line, which the arcs below then bend.
            if (info.List2 < 3)
            {
                mat.RotateAt(r, new PointF(width / 2, height / 2));
                g.Transform = mat;

                float y = info.List2 > 0 ? diagonal_length / 2 : info.Int1 * diagonal_length / 100;
                g.FillRectangle(Brushes.Black, (width - diagonal_length) / 2, (height - diagonal_length) / 2, diagonal_length, y);
            }

            if (info.List2 > 0)
            {
                try
                {
                    RectangleF rect = new RectangleF(0, 0, width, height);
                    PointF ptBegin = new PointF(width / 2f, height / 2f);
                    PointF ptEnd = new PointF(ptBegin.X + diagonal_length * (float)Math.Cos(rad), ptBegin.Y + diagonal_length * (float)Math.Sin(rad));
                    // pt[0] and pt[1] are used as the two ends of the line through the centre
                    // along rad, where it meets the image rectangle.
                    PointF[] pt = MyMath.LineIntercept(rect, ptBegin, ptEnd);

                    if (pt != null)
                    {
                        g.ResetTransform();

                        float length = MyMath.Pythagoras(pt[0].X - pt[1].X, pt[0].Y - pt[1].Y);
                        // a is the bend depth, and d is the diameter of the circle whose chord is
                        // the split line and whose sagitta is a. With Int1 = 40 and a chord of
                        // 400: a = 80 and d = 80 + 160000/320 = 580.
                        float a = info.Int1 * length / 200;
                        float d = a + length * length / (4 * a);
                        if (info.List2 == 1 || info.List2 == 2)
                        {
                            mat.Reset();
                            // In the rotated frame the split line is y = 0. Style 1 places a white
                            // circle whose top reaches a into the black half, bulging the edge.
                            // Style 2 places a black circle whose bottom reaches a into the white
                            // half.
                            mat.Translate(ptBegin.X, ptBegin.Y);
                            mat.Rotate(r);
                            g.Transform = mat;
                            if (info.List2 == 1)
                                g.FillEllipse(Brushes.White, -d / 2, -a, d, d);
                            else
                                g.FillEllipse(Brushes.Black, -d / 2, a - d, d, d);
                        }
                        else if (info.List2 == 3 || info.List2 == 4)
                        {
                            // Styles 3 and 4 use half the depth. (a1, a2) is the perpendicular of
                            // length a. The midpoints of the two half-lines are pushed opposite
                            // ways, giving a zigzag (style 3) or an S-curve (style 4) drawn with a
                            // 3 px round-capped pen.
                            a = a / 2;
                            float a1 = -a * (float)Math.Sin(rad);
                            float a2 = a * (float)Math.Cos(rad);

                            PointF[] pts = new PointF[4];
                            pts[0] = pt[0];
                            pts[1] = new PointF((ptBegin.X + pt[0].X) / 2 + a1, (ptBegin.Y + pt[0].Y) / 2 + a2);
                            pts[2] = new PointF((ptBegin.X + pt[1].X) / 2 - a1, (ptBegin.Y + pt[1].Y) / 2 - a2);
                            pts[3] = pt[1];

                            Pen pen = new Pen(Color.Black, 3);
                            pen.StartCap = pen.EndCap = LineCap.Round;
                            if (info.List2 == 3)
                                g.DrawLines(pen, pts);
                            else
                                g.DrawCurve(pen, pts);

                            pen.Dispose(); pen = null;

                            // The seed lies 5 pixels from the centre, on the side opposite (a1,
                            // a2). The flood fill blacks out the part of the mask on that side of
                            // the drawn line.
                            Point pt0 = new Point((int)(ptBegin.X + 5 * Math.Sin(rad)), (int)(ptBegin.Y - 5 * Math.Cos(rad)));
                            PaintBucket paintBucket = new PaintBucket(pt0, Color.Black, default(FloodModeType), 254, 100, false);
                            paintBucket.Apply(ref mask);
                        }
                    }
                }
                catch { }
            }

            MyGraphics.MergeMaskAndSource(srcImg, mask);

            g.Dispose(); g = null;

            // Shadow values grow with image size. For Int3 = 80 and a shorter side of 400: d1 = 80
            // + 20 = 100 and offset = 3 + 5 + 2 = 10, using integer divisions. At angle 0 this
            // shifts the shadow by (0, 10), perpendicular to the split.
            int d1 = info.Int3 + len / 20;
            float offset = 3 + d1 / 20 + len / 200;
            dropShadow.info.Int1 = (int)(-offset * Math.Sin(rad));
            dropShadow.info.Int2 = (int)(offset * Math.Cos(rad));
            dropShadow.info.Int3 = d1;

            // The position is read before Apply, and the shadow is drawn at -pp so it lines up
            // with the mask drawn at 0, 0.
            Point pp = dropShadow.OrgImagePosition(mask);

            Bitmap shadow = dropShadow.Apply(mask);

            g = Graphics.FromImage(newImg);
            g.DrawImage(shadow, -pp.X, -pp.Y);
            g.DrawImage(mask, 0, 0);

            g.Dispose(); g = null;

            Utility.DisposeImage(ref mask); Utility.DisposeImage(ref shadow);

            return ApplyBrush(srcImg, newImg);
        }
    }

    public class BlackPencil : Filter
    {
        public override void Init()
        {
            effectType = (EffectType)42;
            info = new FilterInfo(effectType, false, false, true);
        }

        public BlackPencil() { Init(); }
        public override IFilter Clone()
        {
            return info.Clone(new BlackPencil());
        }

        /// <summary>
        /// Produces a sketch with Color1 white, converts it to gray in place, then copies the
        /// source alpha so transparency carries over.
        /// </summary>
        public override Bitmap Apply(Bitmap srcImg)
        {
            // Sketch
            Sketch s = new Sketch();
            s.Color1 = Color.White;

            Bitmap destImg = s.Apply(srcImg);

            // Grayscale
            Grayscale grayscale = new Grayscale();
            grayscale.Apply(ref destImg);

            CopyAlpha(srcImg, destImg);

            return ApplyBrush(srcImg, destImg);
        }
    }

    public class Whisky5 : Filter
    {
        public override void Init()
        {
            effectType = (EffectType)690;

            info = new FilterInfo(effectType, false, false, true);
        }
        public override IFilter Clone()
        {
            return info.Clone(new Whisky5());
        }
        public Whisky5() { Init(); }

        public override Bitmap Apply(Bitmap srcImg)
        {
            // Create new image
            Bitmap destImg = MyImage.NewImage(srcImg, srcImg.Width * 3 / 2, srcImg.Height * 3 / 2);
            Graphics g = Graphics.FromImage(destImg);
            g.Clear(Color.White);

            // Frame border width is the shorter side divided by 150, never below 1. A shorter side
            // of 300 gives 2.
            int d = Math.Max(1, Math.Min(srcImg.Width, srcImg.Height) / 150);

            // Draw frame
            Shape shape = new Shape();
            shape.Open(44);
            shape.BorderWidth = d;
            shape.Draw(g, new RectangleF(0, 0, destImg.Width, destImg.Height));
            shape.Dispose();

            g.SmoothingMode = SmoothingMode.None;
            // Copy image
            int x = destImg.Width * 3 / 18;
            int y = destImg.Height * 3 / 18;
            int w = srcImg.Width;
            int h = srcImg.Height;

            // Emulate embossed
            SolidBrush br = new SolidBrush(Color.FromArgb(60, 20, 92));
            // The purple fill extends d pixels past the picture on each side. Clearing and
            // redrawing the inner rectangle leaves a d-wide purple rim around the source.
            g.FillRectangle(br, x - d, y - d, w + 2 * d, h + 2 * d);
            br.Dispose();
            Rectangle rect = new Rectangle(x, y, w, h);
            MyImage.Clear(destImg, rect);
            g.DrawImage(srcImg, rect, 0, 0, w, h, GraphicsUnit.Pixel);

            g.Dispose(); g = null;

            // Outer frame width is the shorter side divided by 40, so 300 gives 7. The first pass
            // uses purple, then Color1 is switched to white for a second pass. Each intermediate
            // bitmap is disposed once the next one exists.
            d = Math.Min(srcImg.Width, srcImg.Height) / 40;
            OutsideFrame outsideFrame = new OutsideFrame(d, d, Color.FromArgb(60, 20, 92));
            Bitmap tmpImg = outsideFrame.Apply(destImg);
            Utility.DisposeImage(ref destImg);
            outsideFrame.info.Color1 = Color.White;
            destImg = outsideFrame.Apply(tmpImg);
            outsideFrame.Dispose(); outsideFrame = null;
            Utility.DisposeImage(ref tmpImg);

            return ApplyBrush(srcImg, destImg);
        }
    }
}
