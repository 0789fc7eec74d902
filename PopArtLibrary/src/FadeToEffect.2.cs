/*
 * Puts a fade mask over a filtered copy of the image. The source is first run through a chosen
 * filter. A black region is then painted on a white canvas along a line through the centre at the
 * set angle: a straight band, a curved edge, or a stroked line that is flood-filled. The mask gets
 * a drop shadow, both are drawn onto the filtered copy, and the result goes with the source to
 * ApplyBrush. The filter field carries state between calls: online mode replaces it from the
 * pattern list, otherwise it keeps what the Filter property set.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using RenleZa;

namespace PopArtLibrary
{
    public class FadeToEffect : Filter
    {
        /// <summary>
        /// Reused on every Apply; its Int1 to Int3 are overwritten each call from the angle, the
        /// shadow setting and the image size.
        /// </summary>
        private DropShadow dropShadow = new DropShadow();
        /// <summary>
        /// Produces the image under the mask unless Bool1 is set; in online mode Apply replaces it
        /// from the pattern list.
        /// </summary>
        private IFilter filter = new Grayscale();
        /// <summary>
        /// Choices for the List3 pattern parameter; online Apply indexes this array with List3.
        /// </summary>
        private EffectType[] et = LP.BrushEffectTypes();

        public override IFilter Clone()
        {
            return base.Clone(new FadeToEffect());
        }

        public override void Init()
        {
            effectType = EffectType.FadeToEffect;
            // Int1 is the size percentage for the band and curve depth, Int2 the angle in degrees
            // and Int3 the shadow base. List2 picks the shape: 0 is a band, 1 and 2 are arcs, 3
            // and 4 are stroked lines, with 4 the default. The first list slot is left null.
            info.Initialize(effectType, 
                false, false, true,
                new IntParameter[] {
                    new IntParameter(LanguageItem.Start, 
                    40, 0, 100, 
                    LanguageItem.Percent, "%"),
                    new IntParameter(LanguageItem.Rotate, 
                    15, 0, 360, 
                    LanguageItem.Angle1, ""),
                    new IntParameter(LanguageItem.Shadow, 
                    80, 5, 200, 
                    LanguageItem.Soft, "")
                },
                new BoolParameter[] {
                    new BoolParameter (LanguageItem.Vignette, false, LanguageItem.Fade)
                },
                null,
                new ListParameter[] {
                    null,
                    new ListParameter(LanguageItem.Filters, 
                        4, 
                        LanguageItem.Style, "", 
                        false,
                        new LanguageItem[] {        
                                LanguageItem.BrushEffect, LanguageItem.Grayscale, LanguageItem.ByColor, LanguageItem.BlackAndWhite, LanguageItem.CircleOfLight        
                            }
                        ),
                    new ListParameter(LanguageItem.Pattern, 
                        73, 
                        LanguageItem.Inside, "",
                        et)
                }
                );
        }

        /// <summary>
        /// Forty presets, five shapes times eight angles (see SetParam).
        /// </summary>
        public override int GetParamCount()
        {
            return 40;
        }

        public override int GetParamMainIndex()
        {
            // Index 32 maps to List2 = 4 at angle 0.
            return 32;
        }

        public override void SetParam(int index)
        {
            info.Int1 = 40;
            // 360 / 8 is 45, so angles step 0, 45, ... 315; index 19 gives 45 * 3 = 135 degrees
            // and List2 = 19 / 8 = 2.
            info.Int2 = 360 / 8 * (index % 8);
            info.Int3 = 80;
            info.Bool1 = false;
            info.List2 = index / 8;
        }

        public override string GetParamName(int language, int index)
        {
            // Loads the preset into info first, so the text reflects it; the filter keeps those
            // values afterwards.
            SetParam(index);
            return info.TextInt1(language, 2);
        }

        public FadeToEffect()
        {
            Init();
        }

        public IFilter Filter
        {
            get
            {
                return filter;
            }
            set
            {
                filter = value;
            }
        }

        #region Programming Interface

        public override Bitmap Apply(Bitmap srcImg)
        {
            if (isOnline)
            {
                FilterCollection fc = new FilterCollection();
                // A pattern with no matching filter makes Apply return an unchanged copy of the
                // source.
                filter = fc.GetFilter(et[info.List3]);
                if (filter == null)
                {
                    return (Bitmap)srcImg.Clone();
                }
                filter.IsOnline(true);
                filter.ServerPath(serverPath);
            }
            // With Bool1 set, or no filter, the base is a new image from MyImage.NewImage rather
            // than a filtered copy.
            Bitmap image = (info.Bool1 || filter == null) ? MyImage.NewImage(srcImg) : filter.Apply(srcImg);
            // Filters may change the size; the base is resized back so mask and source line up
            // pixel for pixel.
            if (image.Width != srcImg.Width || image.Height != srcImg.Height)
            {
                (new Resize(srcImg.Width, srcImg.Height, 
                    InterpolationMode.Bicubic)).Apply(ref image);
            }
            Bitmap dstImg = MyImage.NewImage(image, Color.White);
            int width = image.Width;
            int height = image.Height;
            int minDim = Math.Max(1, Math.Min(width, height)); 
            // Diagonal length, so a dim-sized square rotated about the centre still covers the
            // whole image.
            float dim = MyMath.Pythagoras(width, height);

            Graphics g = Graphics.FromImage(dstImg);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            // Negated because GDI+ y grows downward, so a positive Int2 turns counter-clockwise on
            // screen.
            int angle = -info.Int2;
            double theta = (double)angle * Math.PI / 180;
            Matrix m = new Matrix();
            if (info.List2 < 3)
            {
                m.RotateAt(angle, new PointF(width / 2, height / 2));
                g.Transform = m;
                // Example: a 300×400 image gives dim 500; with List2 0 and Int1 40 the band is 200
                // tall, covering y from -50 to 150 of the unrotated square. Shapes 1 and 2 always
                // fill half the square, up to the rotated centre line, and their arcs then bend
                // that edge.
                float size = info.List2 > 0 ? dim / 2 : info.Int1 * dim / 100;
                g.FillRectangle(Brushes.Black, (width - dim) / 2, (height - dim) / 2, dim, size);
            }
            if (info.List2 > 0)
            {
                // Any exception here is swallowed, leaving the mask as drawn so far: the band for
                // shapes 1 and 2, blank for 3 and 4.
                try
                {
                    RectangleF r = new RectangleF(0, 0, width, height);
                    PointF p1 = new PointF(width / 2f, height / 2f);
                    // p2 lies one diagonal from the centre along theta, farther than any distance
                    // inside the image.
                    PointF p2 = new PointF(
                        p1.X + dim * (float)Math.Cos(theta),
                        p1.Y + dim * (float)Math.Sin(theta)
                        );
                    PointF[] pts = MyMath.LineIntercept(r, p1, p2);
                    if (pts != null)
                    {
                        // Shapes 3 and 4 draw in plain image coordinates; shapes 1 and 2 set their
                        // own transform below.
                        g.ResetTransform();
                        float lineLength = MyMath.Pythagoras(pts[0].X - pts[1].X, pts[0].Y - pts[1].Y);
                        float diam = info.Int1 * lineLength / 200;
                        // Diameter of a circle through both chord ends whose arc bulges diam from
                        // the chord: s + L²/(4s). For L = 400 and Int1 = 40, diam = 80 and diam2 =
                        // 80 + 160000/320 = 580.
                        float diam2 = diam + lineLength * lineLength / (4 * diam);
                        if (info.List2 == 1 || info.List2 == 2)
                        {
                            m.Reset();
                            // Local origin at the centre with x along the chord, matching the
                            // rotated band drawn above.
                            m.Translate(p1.X, p1.Y);
                            m.Rotate(angle);

                            g.Transform = m;
                            if (info.List2 == 1)
                            {
                                // White circle whose top lies diam above the centre line, cutting
                                // a bulge into the black half.
                                g.FillEllipse(Brushes.White, -diam2 / 2, -diam, diam2, diam2);
                            }
                            else
                            {
                                // Black circle whose bottom lies diam below the line, so the black
                                // half bulges past it.
                                g.FillEllipse(Brushes.Black, -diam2 / 2, diam - diam2, diam2, diam2);
                            }
                        }
                        else if (info.List2 == 3 || info.List2 == 4)
                        {
                            // Halved to Int1/400 of the chord; a 400 chord with Int1 40 gives 40.
                            diam /= 2;
                            // (x, y) is the chord's perpendicular, scaled to diam.
                            float x = -diam * (float)Math.Sin(theta);
                            float y = diam * (float)Math.Cos(theta);
                            PointF[] brushPts = new PointF[4];
                            brushPts[0] = pts[0];
                            // Inner points sit halfway from the centre to each end, pushed to
                            // opposite sides, giving an S: a polyline for 3, a curve with tension
                            // 0.5 for 4.
                            brushPts[1] = new PointF((p1.X + pts[0].X) / 2 + x, (p1.Y + pts[0].Y) / 2 + y);
                            brushPts[2] = new PointF((p1.X + pts[1].X) / 2 - x, (p1.Y + pts[1].Y) / 2 - y);
                            brushPts[3] = pts[1];
                            Pen brush = new Pen(Color.Black, 3);
                            brush.StartCap = brush.EndCap = LineCap.Round;
                            if (info.List2 == 3)
                            {
                                g.DrawLines(brush, brushPts);
                            }
                            else
                            {
                                g.DrawCurve(brush, brushPts, 0.5f);
                            }
                            brush.Dispose();
                            brush = null;
                            // Seed 5 px from the centre, on the side opposite (x, y), so the fill
                            // starts next to the stroke.
                            Point pt = new Point((int)(p1.X + 5 * Math.Sin(theta)), (int)(p1.Y - 5 * Math.Cos(theta)));
                            PaintBucket paintBucket = new PaintBucket(pt, Color.Black, 
                                FloodModeType.NoAntiAliasing, 254, false, true);
                            paintBucket.Apply(ref dstImg);
                        }
                    }
                }
                catch
                {
                }
            }
            MyImage.MakeTransparent(srcImg, dstImg);
            g.Dispose();
            g = null;

            // Example: Int3 80 on a 400×300 image gives minDim 300, an offset of 80 + 15 = 95 and,
            // with integer divisions, dropDist 3 + 4 + 1 = 8.
            int dropShadowOffset = info.Int3 + minDim / 20;
            float dropDist = 3f + dropShadowOffset / 20 + minDim / 200;
            // The shadow shifts along the centre line's perpendicular; at angle 0 that is (0, 8),
            // straight down.
            dropShadow.info.Int1 = (int)(-dropDist * Math.Sin(theta));
            dropShadow.info.Int2 = (int)(dropDist * Math.Cos(theta));
            dropShadow.info.Int3 = dropShadowOffset;
            // Read from the unshadowed mask before Apply, to place the shadow image back in the
            // mask's coordinates.
            Point noClipPosition = dropShadow.OrgImagePosition(dstImg);
            Bitmap dstImg2 = dropShadow.Apply(dstImg);
            g = Graphics.FromImage(image);
            // Shadow first, mask on top, both onto the base image.
            g.DrawImage(dstImg2, -noClipPosition.X, -noClipPosition.Y);
            g.DrawImage(dstImg, 0, 0);
            g.Dispose();
            g = null;
            Utility.DisposeImage(ref dstImg);
            Utility.DisposeImage(ref dstImg2);
            return ApplyBrush(srcImg, image);
        }
        #endregion
    }
}
