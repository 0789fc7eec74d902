/*
 * Draws a honeycomb of regular pointy-top hexagons, either on a new image made with Color1 or on a
 * copy of the source, and passes the result to ApplyBrush. Apply sizes the cells from the column
 * count Int1. It can crop the canvas to whole cells, fills hexagons according to the pattern in
 * List1, and last strokes the grid through the two DrawLines overloads. GetPoints writes one
 * hexagon's six corners into a single array, which Apply and DrawLines reuse for every cell. The
 * presets and the random colors both depend on List1, so List1 must be set before RandomColors
 * runs.
 */
using ColorSpace;
using RenleZa;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace PopArtLibrary
{
    public class Honeycomb : Filter
    {
        public override void Init()
        {
            base.effectType = EffectType.Honeycomb;
            // Int1 is the hexagon column count (default 6) and Int2 scales stroke width relative
            // to 25. Bool1 crops the canvas to whole cells and Bool2 draws over a copy of the
            // source. List1 picks one of the patterns 0 to 7 that Apply and DrawLines switch on.
            base.info.Initialize(this.effectType, true, true, true, new IntParameter[]
            {
                new IntParameter((LanguageItem)1006, 6, 1, 100, (LanguageItem)228, ""),
                new IntParameter((LanguageItem)1459, 25, 1, 100, (LanguageItem)161, "%")
            }, new BoolParameter[]
            {
                new BoolParameter((LanguageItem)856, false, (LanguageItem)541),
                new BoolParameter((LanguageItem)1007, false, (LanguageItem)646)
            }, new ColorParameter[]
            {
                new ColorParameter(Color.FromArgb(162, 162, 172), (LanguageItem)206),
                new ColorParameter(Color.White, (LanguageItem)207),
                new ColorParameter(Color.FromArgb(174, 122, 90), (LanguageItem)208),
                new ColorParameter(Color.FromArgb(132, 33, 55), (LanguageItem)209),
                new ColorParameter(Color.FromArgb(44, 123, 223), (LanguageItem)210)
            }, new ListParameter[]
            {
                new ListParameter((LanguageItem)1460, 0, 0, 7, (LanguageItem)588, "")
            });
        }

        public override void RandomValues()
        {
            // Only the pattern is randomized; Int1 and Int2 keep their values. The pattern is set
            // before RandomColors because the colors it picks depend on it.
            base.info.listPar[0].Value = Utility.Rand(base.rand, base.info.listPar[0].Maximum);
            this.RandomColors();
        }

        public override void RandomColors()
        {
            // Pattern 0 strokes in Color2, Color3, Color2 and then Color4, so here Color2 is drawn
            // from the light set and Color4 from the dark set.
            if (base.info.List1 == 0)
            {
                base.info.Color1 = PMS.RandomColor(base.rand, false);
                base.info.Color2 = PMS.GetLightColor(base.rand);
                base.info.Color3 = PMS.RandomColor(base.rand, true);
                base.info.Color4 = PMS.GetDarkColor(base.rand);
                return;
            }
            // Pattern 4 fills with Color2 and draws its lines in Color1, the background color, so
            // only these two are set.
            if (base.info.List1 == 4)
            {
                base.info.Color1 = PMS.GetLightColor(base.rand);
                base.info.Color2 = PMS.GetDarkColor(base.rand);
                return;
            }
            base.info.Color1 = PMS.RandomColor(base.rand, false);
            base.info.Color2 = PMS.RandomColor(base.rand, false);
            base.info.Color3 = PMS.RandomColor(base.rand, false);
            base.info.Color4 = PMS.RandomColor(base.rand, false);
            base.info.Color5 = PMS.RandomColor(base.rand, false);
        }

        public override IFilter Clone()
        {
            return base.Clone(new Honeycomb());
        }

        public override int GetParamCount()
        {
            // Each pattern gets five presets. With the list maximum of 7 this gives 35 indices,
            // and index / 5 runs only from 0 to 6.
            return 5 * base.info.listPar[0].Maximum;
        }

        public override int GetParamMainIndex()
        {
            return 0;
        }

        public override void SetParam(int index)
        {
            // Each preset restores the default column count and stroke scale, turns cropping off,
            // picks pattern index / 5 and draws fresh colors. The five presets of one pattern
            // therefore differ only in color. Example: index 12 gives pattern 2.
            base.info.Int1 = 6;
            base.info.Int2 = 25;
            base.info.Bool1 = false;
            base.info.List1 = index / 5;
            this.RandomColors();
        }

        public override string GetParamName(int language, int index)
        {
            // Shows the pattern number using the same index / 5 as SetParam.
            return ((FilterParameter)base.info.listPar[0]).GetName(language) + " = " + (index / 5).ToString();
        }

        public Honeycomb()
        {
            this.Init();
        }

        /// <summary>
        /// Writes a pointy-top hexagon whose upper-left corner is (x, y). s is the width, s2 the
        /// horizontal offset of the peaks, d the length of the vertical sides and d2 the height of
        /// the top and bottom peaks. Callers pass s2 = s / 2, d = s / √3 and d2 = d / 2, which
        /// gives a regular hexagon 2d tall. The corners run clockwise on screen from the upper-left
        /// corner through the top peak.
        /// </summary>
        private void GetPoints(PointF[] points, float x, float y, float s, float s2, float d, float d2)
        {
            points[0].X = x;
            points[0].Y = y;
            points[1].X = x + s2;
            points[1].Y = y - d2;
            points[2].X = x + s;
            points[2].Y = y;
            points[3].X = x + s;
            points[3].Y = y + d;
            points[4].X = x + s2;
            points[4].Y = y + d + d2;
            points[5].X = x;
            points[5].Y = y + d;
        }

        private void DrawLines(Graphics g, Pen pen, PointF[] points, int cx, int height, float s, float s2, float d, float d2)
        {
            // The caller's pen width is saved and restored at the end, so each layered pass in the
            // other overload keeps the width it set.
            float width = pen.Width;
            // Multiplies the width by Int2 / 25, so 25 leaves it unchanged, then keeps it at least
            // one pixel and no wider than a cell. Example: width 8 with Int2 50 gives 16, capped
            // at s.
            pen.Width = Math.Max(1f, Math.Min(s, width * (float)base.info.Int2 / 25f));
            // Columns start half a cell left of the image and run one past the column count, so
            // partial cells reach both side edges.
            for (int i = 0; i < cx + 1; i++)
            {
                float x = (float)i * s - s / 2f;
                // Starting at -d2 puts the first top peak above the image. Each step of 3d covers
                // one hexagon, 2d tall, plus the connecting vertical segment of length d.
                float y = -d2;
                // Keeps going while the top peak is still above the bottom edge.
                while (y - d2 < (float)height)
                {
                    this.GetPoints(points, x, y, s, s2, d, d2);
                    // The polyline is open. Its missing left side lies on the right side of the
                    // hexagon one column to the left.
                    g.DrawLines(pen, points);
                    // Draws a vertical segment from the bottom peak down to the top peak of the
                    // next hexagon in this column. Together with the neighbours' slanted sides,
                    // these segments outline the offset row in between.
                    g.DrawLine(pen, points[4].X, points[4].Y, points[4].X, points[4].Y + d);
                    y += 3f * d;
                }
            }
            pen.Width = width;
        }

        private void DrawLines(Graphics g, PointF[] points, int type, int cx, int height, float s, float s2, float d, float d2)
        {
            Pen pen = new Pen(base.info.Color2);
            pen.EndCap = LineCap.Flat;
            pen.StartCap = LineCap.Flat;
            // Patterns 0 and 1 build a layered line from wide to narrow passes: 60, 50, 22 and 12
            // parts of s * 60 / 155, in Color2, Color3, Color2 and Color4. Example: s = 155 gives
            // 60, 50, 22 and 12 pixels before the Int2 scaling.
            if (type == 0 || type == 1)
            {
                float lineWidth = s * 60f / 155f;
                for (int i = 0; i < 4; i++)
                {
                    if (i == 0)
                    {
                        pen.Color = base.info.Color2;
                    }
                    else if (i == 1)
                    {
                        pen.Color = base.info.Color3;
                    }
                    else if (i == 2)
                    {
                        pen.Color = base.info.Color2;
                    }
                    else if (i == 3)
                    {
                        pen.Color = base.info.Color4;
                    }
                    if (i == 0)
                    {
                        pen.Width = lineWidth;
                    }
                    else if (i == 1)
                    {
                        pen.Width = lineWidth * 50f / 60f;
                    }
                    else if (i == 2)
                    {
                        pen.Width = lineWidth * 22f / 60f;
                    }
                    else if (i == 3)
                    {
                        pen.Width = lineWidth * 12f / 60f;
                    }
                    // Pattern 1 skips the widest and the narrowest pass, leaving a Color3 stroke
                    // with a Color2 core.
                    if (type != 1 || (i != 0 && i != 3))
                    {
                        this.DrawLines(g, pen, points, cx, height, s, s2, d, d2);
                    }
                }
            }
            else if (type == 2)
            {
                pen.Color = base.info.Color2;
                pen.Width = s / 10f;
                this.DrawLines(g, pen, points, cx, height, s, s2, d, d2);
            }
            else if (type == 3)
            {
                pen.Color = base.info.Color3;
                pen.Width = s / 10f;
                this.DrawLines(g, pen, points, cx, height, s, s2, d, d2);
            }
            else if (type != 5)
            {
                // This branch serves patterns 4, 6 and 7 and any value other than 0 to 3 and 5. It
                // draws a Color1 line a tenth of a cell wide.
                pen.Color = base.info.Color1;
                pen.Width = s / 10f;
                this.DrawLines(g, pen, points, cx, height, s, s2, d, d2);
            }
            else
            {
                // Pattern 5 alone strokes in Color4.
                pen.Color = base.info.Color4;
                pen.Width = s / 10f;
                this.DrawLines(g, pen, points, cx, height, s, s2, d, d2);
            }
            pen.Dispose();
            pen = null;
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            int width = srcImg.Width;
            int height = srcImg.Height;
            int columns = base.info.Int1;
            // The cell width comes from the column count and is kept at least one pixel. edge is
            // the side length of a regular hexagon that wide. Example: 600 px and 6 columns give
            // side 100 and edge about 57.7.
            float side = Math.Max(1f, (float)srcImg.Width / (float)columns);
            float edge = side / (float)Math.Sqrt(3.0);
            if (base.info.Bool1)
            {
                // Cropping trims the width to whole columns and cuts the height down to whole
                // vertical periods of 3 * edge, with one period as the minimum. Example: side 100
                // and height 400 give 400 / 173 = 2 periods, so the height becomes 346.
                width = (int)((float)columns * side);
                height = (int)(height / (int)(3f * edge) * 3f * edge);
                if (height == 0)
                {
                    height = (int)(3f * edge);
                }
            }
            Bitmap bitmap;
            // With Bool2 the fills below are skipped, so only the grid lines are drawn over the
            // source copy.
            if (base.info.Bool2)
            {
                bitmap = (Bitmap)srcImg.Clone();
            }
            else
            {
                bitmap = MyImage.NewImage(srcImg, width, height, base.info.Color1);
            }
            Graphics graphics = Graphics.FromImage(bitmap);
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            SolidBrush solidBrush = new SolidBrush(base.info.Color1);
            PointF[] points = new PointF[6];
            // These two values arrive in GetPoints as d2 (the peak height) and s2 (the peak
            // offset).
            float d = edge / 2f;
            float d2 = side / 2f;
            int type = base.info.List1;
            if (!base.info.Bool2)
            {
                // Patterns 0 to 2 add no fills and show lines only.
                if (type == 0 || type == 1)
                {
                }
                else if (type == 2)
                {
                }
                else if (type == 3 || type == 4)
                {
                    // Patterns 3 and 4 fill with Color2 the hexagon in every third column, plus
                    // one in the offset row 1.5 cells to the right and 1.5 edges lower.
                    solidBrush.Color = base.info.Color2;
                    for (int i = 0; i < columns + 1; i++)
                    {
                        float x = (float)i * side - side / 2f;
                        float y = -d;
                        while (y - d < (float)height)
                        {
                            if (i % 3 == 0)
                            {
                                this.GetPoints(points, x, y, side, d2, edge, d);
                                graphics.FillPolygon(solidBrush, points);
                                this.GetPoints(points, x + 2f * side - d2, y + edge + d, side, d2, edge, d);
                                graphics.FillPolygon(solidBrush, points);
                            }
                            y += 3f * edge;
                        }
                    }
                }
                else if (type == 5 || type == 6)
                {
                    for (int i = 0; i < columns + 1; i++)
                    {
                        float x = (float)i * side - side / 2f;
                        float y = -d;
                        while (y - d < (float)height)
                        {
                            if (i % 3 == 0)
                            {
                                // Patterns 5 and 6 add a Color3 hexagon beside each Color2 one, in
                                // both the column row and the offset row.
                                solidBrush.Color = base.info.Color2;
                                this.GetPoints(points, x, y, side, d2, edge, d);
                                graphics.FillPolygon(solidBrush, points);
                                this.GetPoints(points, x + 2f * side - d2, y + edge + d, side, d2, edge, d);
                                graphics.FillPolygon(solidBrush, points);
                                solidBrush.Color = base.info.Color3;
                                this.GetPoints(points, x + side, y, side, d2, edge, d);
                                graphics.FillPolygon(solidBrush, points);
                                this.GetPoints(points, x + 3f * side - d2, y + edge + d, side, d2, edge, d);
                                graphics.FillPolygon(solidBrush, points);
                            }
                            y += 3f * edge;
                        }
                    }
                }
                else
                {
                    // Any other pattern fills every hexagon in both rows with one of Color2 to
                    // Color5, chosen at random for each cell.
                    Color[] colors = new Color[]
                    {
                        base.info.Color2,
                        base.info.Color3,
                        base.info.Color4,
                        base.info.Color5
                    };
                    for (int i = 0; i < columns + 1; i++)
                    {
                        float x = (float)i * side - side / 2f;
                        float y = -d;
                        while (y - d < (float)height)
                        {
                            solidBrush.Color = colors[Utility.Rand(base.rand, 4)];
                            this.GetPoints(points, x, y, side, d2, edge, d);
                            graphics.FillPolygon(solidBrush, points);
                            solidBrush.Color = colors[Utility.Rand(base.rand, 4)];
                            // The offset-row hexagon sits half a cell to the right and 1.5 edges
                            // down.
                            this.GetPoints(points, x + d2, y + edge + d, side, d2, edge, d);
                            graphics.FillPolygon(solidBrush, points);
                            y += 3f * edge;
                        }
                    }
                }
            }
            // Lines are drawn after the fills so they lie on top, using the same geometry and
            // pattern.
            this.DrawLines(graphics, points, type, columns, height, side, d2, edge, d);
            solidBrush.Dispose();
            solidBrush = null;
            graphics.Dispose();
            graphics = null;
            return base.ApplyBrush(srcImg, bitmap);
        }
    }
}
