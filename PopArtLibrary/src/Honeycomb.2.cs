/*
 * Draws a hexagonal honeycomb grid over the source or on its own canvas. Apply sizes the cells
 * from the column count and builds the canvas, either a clone of the source when Bool2 is set or a
 * Color1 fill. It then fills chosen cells according to the mode in List1 and strokes the outlines
 * through the two DrawLines overloads, with GetPoints supplying every hexagon's six vertices. The
 * mode also decides which colours RandomColors regenerates and which pen passes are stroked.
 * SetParam turns a preset index into a mode with fresh random colours.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using RenleZa;

namespace PopArtLibrary
{
    public class Honeycomb : Filter
    {
        public override void Init()
        {
            effectType = EffectType.Honeycomb;
            info.Initialize(effectType, true, true, true,
                new IntParameter[] {
                    new IntParameter(LanguageItem.ParamColumns, 6, 1, 100, LanguageItem.Thick, ""),
                    new IntParameter(LanguageItem.ParamEdges, 25, 1, 100, LanguageItem.Percentage, "%")
                },
                new BoolParameter[] {
                    new BoolParameter(LanguageItem.ParamFloating, false, LanguageItem.ParamNoFloating),
                    new BoolParameter(LanguageItem.ParamAntiAliasing, false, LanguageItem.ParamSourceImageAlone)
                },
                new ColorParameter[] {
                    new ColorParameter(Color.FromArgb(0xa2, 0xa2, 0xac), LanguageItem.ParamColor1),
                    new ColorParameter(Color.White, LanguageItem.ParamColor2),
                    new ColorParameter(Color.FromArgb(0xae, 0x7a, 0x5a), LanguageItem.ParamColor3),
                    new ColorParameter(Color.FromArgb(0x84, 0x21, 0x37), LanguageItem.ParamColor4),
                    new ColorParameter(Color.FromArgb(0x2c, 0x7b, 0xdf), LanguageItem.ParamColor5)
                },
                new ListParameter[] {
                    new ListParameter(LanguageItem.ParamMode, 0, 0, 7, LanguageItem.Mode, "")
                }
                );
        }

        public override void RandomValues()
        {
            // Only the mode is randomised here. Colours are then picked to suit that mode, while
            // columns, edge width and the switches keep their values.
            info.listPar[0].Value = Utility.Rand(rand, info.listPar[0].Maximum);
            RandomColors();
        }

        public override void RandomColors()
        {
            int type = info.List1;
            // Mode 0 gets a mixed set with a light Color2 and a dark Color4. Mode 4 gets only a
            // light Color1 and a dark Color2. Every other mode gets five random colours. Any
            // colour not assigned keeps its previous value.
            if (type == 0)
            {
                info.Color1 = ColorSpace.PMS.RandomColor(rand, false);
                info.Color2 = ColorSpace.PMS.GetLightColor(rand);
                info.Color3 = ColorSpace.PMS.RandomColor(rand, true);
                info.Color4 = ColorSpace.PMS.GetDarkColor(rand);
            }
            else if (type == 4)
            {
                info.Color1 = ColorSpace.PMS.GetLightColor(rand);
                info.Color2 = ColorSpace.PMS.GetDarkColor(rand);
            }
            else
            {
                info.Color1 = ColorSpace.PMS.RandomColor(rand, false);
                info.Color2 = ColorSpace.PMS.RandomColor(rand, false);
                info.Color3 = ColorSpace.PMS.RandomColor(rand, false);
                info.Color4 = ColorSpace.PMS.RandomColor(rand, false);
                info.Color5 = ColorSpace.PMS.RandomColor(rand, false);
            }
        }

        public override IFilter Clone()
        {
            return base.Clone(new Honeycomb());
        }

        public override int GetParamCount()
        {
            // There are five presets for each mode, so the list maximum of 7 gives 35 indices.
            return 5 * info.listPar[0].Maximum;
        }

        public override int GetParamMainIndex()
        {
            return 0;
        }

        public override void SetParam(int index)
        {
            // Each preset resets columns, edge width and floating to their defaults and picks mode
            // index / 5, so index 12 gives mode 2. It also draws new random colours, so calling it
            // again with the same index gives different colours.
            info.Int1 = 6;
            info.Int2 = 25;
            info.Bool1 = false;
            info.List1 = index / 5;
            RandomColors();
        }

        public override string GetParamName(int language, int index)
        {
            // Only the mode is reported, so all five indices of a mode share one name.
            return info.listPar[0].GetName(language) + " = " + (index / 5).ToString();
        }

        public Honeycomb()
        {
            Init();
        }

        /// <summary>
        /// Fills a pointy-topped hexagon whose left vertical side starts at (x, y). s is the width,
        /// s2 the apex's x offset, d the vertical side length and d2 the apex height. Apply passes
        /// width spacing, s2 = spacing / 2, d = spacing / √3 and d2 = half of d, which makes the
        /// hexagon regular. Points run from the upper-left corner over the top apex round to the
        /// lower-left corner.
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
            float oldWidth = pen.Width;
            // Scales the caller's width by the edge parameter relative to its default of 25, then
            // clamps it to at least 1 and at most one cell width. Example: width 10 with Int2 = 50
            // becomes 20. The original width is restored afterwards, so the caller's next pass
            // starts from its own value.
            pen.Width = Math.Max(1f, Math.Min(s, oldWidth * info.Int2 / 25f));
            for (int i = 0; i < cx + 1; i++)
            {
                // Columns start half a cell to the left and run cx + 1 times so the grid reaches
                // both side edges.
                float x = i * s - s / 2;
                // Rows advance by three side lengths, which is two hexagon rows. Only one row is
                // drawn explicitly; the offset row in between is outlined by its neighbours'
                // diagonal edges and the stems below them.
                for (float y = -d2; y - d2 < height; y += 3 * d)
                {
                    GetPoints(points, x, y, s, s2, d, d2);
                    // The polyline is left open, so the left side is not drawn here. That side
                    // lies on the right side of the hexagon in the previous column.
                    g.DrawLines(pen, points);
                    // The stem runs one side length down from the bottom apex. It forms the shared
                    // vertical side of two offset-row hexagons and ends at the top apex of the
                    // next explicit hexagon.
                    g.DrawLine(pen, points[4].X, points[4].Y, points[4].X, points[4].Y + d);
                }
            }
            pen.Width = oldWidth;
        }

        private void DrawLines(Graphics g, PointF[] points, int type, int cx, int height, float s, float s2, float d, float d2)
        {
            Pen pen = new Pen(info.Color2);
            pen.EndCap = pen.StartCap = LineCap.Flat;

            if (type == 0 || type == 1)
            {
                // Modes 0 and 1 stroke the same edges up to four times with pens narrowing from
                // wide to thin, so each edge shows bands of Color2, Color3, Color2 and Color4.
                // Mode 1 skips the widest and the thinnest pass. Example: a cell width of 155
                // gives pens of 60, 50, 22 and 12 before the edge scaling.
                float step = s * 60/155f;
                for (int i = 0; i < 4; i++)
                {
                    if (i == 0) pen.Color = info.Color2;
                    else if (i == 1) pen.Color = info.Color3;
                    else if (i == 2) pen.Color = info.Color2;
                    else if (i == 3) pen.Color = info.Color4;
                    if (i == 0) pen.Width = step;
                    else if (i == 1) pen.Width = step*50/60;
                    else if (i == 2) pen.Width = step*22/60;
                    else if (i == 3) pen.Width = step*12/60;

                    if (type == 1)
                    {
                        if (i == 0 || i == 3) continue;
                    }
                    DrawLines(g, pen, points, cx, height, s, s2, d, d2);
                }
            }
            else if (type == 2)
            {
                // The other modes draw one pass at a tenth of the cell width: mode 2 in Color2,
                // mode 3 in Color3, mode 5 in Color4, and modes 4, 6 and 7 in Color1.
                pen.Color = info.Color2;
                pen.Width = s / 10f;
                DrawLines(g, pen, points, cx, height, s, s2, d, d2);
            }
            else if (type == 3)
            {
                pen.Color = info.Color3;
                pen.Width = s / 10f;
                DrawLines(g, pen, points, cx, height, s, s2, d, d2);
            }
            else if (type == 5)
            {
                pen.Color = info.Color4;
                pen.Width = s / 10f;
                DrawLines(g, pen, points, cx, height, s, s2, d, d2);
            }
            else
            {
                pen.Color = info.Color1;
                pen.Width = s / 10f;
                DrawLines(g, pen, points, cx, height, s, s2, d, d2);
            }
            pen.Dispose();
            pen = null;
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            int width = srcImg.Width;
            int height = srcImg.Height;
            int type = info.List1;
            int cx = info.Int1;
            // The cell width comes from the source width even when floating. Example: 600 pixels
            // wide with 6 columns gives spacing 100 and a side length spacing2 of about 57.7.
            float spacing = Math.Max(1f, srcImg.Width / (float)cx);
            float spacing2 = spacing / (float)Math.Sqrt(3);
            if (info.Bool1) // floating
            {
                // Floating trims the canvas to whole columns and to a whole number of row pairs,
                // each 3 × spacing2 high, with at least one pair. Example: height 400 with spacing
                // 100 gives 400 / 173 = 2 pairs, so the height becomes 346.
                width = (int)(cx * spacing);
                height = (int)(height / (int)(3f * spacing2) * 3 * spacing2);
                if (height == 0)
                {
                    height = (int)(3f * spacing2);
                }
            }

            // With Bool2 the lines go on a copy of the source and no cells are filled. Otherwise
            // the canvas starts as a Color1 fill.
            Bitmap image = info.Bool2 ? (Bitmap)srcImg.Clone() : MyImage.NewImage(srcImg, width, height, info.Color1);
            Graphics g = Graphics.FromImage(image);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            SolidBrush brush = new SolidBrush(info.Color1);
            PointF[] points = new PointF[6];

            float d = spacing2 / 2;
            float d2 = spacing / 2;
            // Cells are filled only for modes 3 to 7 on a fresh canvas.
            if (!info.Bool2 && type != 0 && type != 1 && type != 2)
            {
                if (type == 3 || type == 4)
                {
                    brush.Color = info.Color2;
                    for (int i = 0; i < cx + 1; i++)
                    {
                        float x = i * spacing - spacing / 2;
                        for (float y = -d; y - d < height; y += 3 * spacing2)
                        {
                            // Every third column gets a filled hexagon in the explicit row and one
                            // in the offset row, shifted one and a half cells to the right, which
                            // makes a sparse diagonal pattern.
                            if (i % 3 == 0)
                            {
                                GetPoints(points, x, y, spacing, d2, spacing2, d);
                                g.FillPolygon(brush, points);
                                GetPoints(points, x + 2 * spacing - d2, y + spacing2 + d, spacing, d2, spacing2, d);
                                g.FillPolygon(brush, points);
                            }
                        } 
                    }
                } 
                else if (type == 5 || type == 6)
                {
                    for (int i = 0; i < cx + 1; i++)
                    {
                        float x = i * spacing - spacing / 2;
                        for (float y = -d; y - d < height; y += 3 * spacing2)
                        {
                            if (i % 3 == 0)
                            {
                                brush.Color = info.Color2;
                                GetPoints(points, x, y, spacing, d2, spacing2, d);
                                g.FillPolygon(brush, points);
                                GetPoints(points, x + 2 * spacing - d2, y + spacing2 + d, spacing, d2, spacing2, d);
                                g.FillPolygon(brush, points);
                                brush.Color = info.Color3;
                                // Modes 5 and 6 also add a Color3 hexagon one cell to the right of
                                // each Color2 hexagon.
                                GetPoints(points, x + spacing, y, spacing, d2, spacing2, d);
                                g.FillPolygon(brush, points);
                                GetPoints(points, x + 3 * spacing - d2, y + spacing2 + d, spacing, d2, spacing2, d);
                                g.FillPolygon(brush, points);
                            }
                        }
                    }
                }
                else
                {
                    // Any other fill mode (7 within the list's range) colours every explicit and
                    // offset hexagon with an independent random pick from Color2 to Color5.
                    Color[] array = { info.Color2, info.Color3, info.Color4, info.Color5};
                    for (int i = 0; i < cx + 1; i++)
                    {
                        float x = i * spacing - spacing / 2;
                        for (float y = -d; y - d < height; y += 3 * spacing2)
                        {
                            brush.Color = array[Utility.Rand(rand, 4)];
                            GetPoints(points, x, y, spacing, d2, spacing2, d);
                            g.FillPolygon(brush, points);
                            brush.Color = array[Utility.Rand(rand, 4)];
                            GetPoints(points, x + d2, y + spacing2 + d, spacing, d2, spacing2, d);
                            g.FillPolygon(brush, points);
                        }
                    }
                }
            }
            // Outlines are drawn after the fills so they cover the fill edges.
            DrawLines(g, points, type, cx, height, spacing, d2, spacing2, d);

            brush.Dispose();
            brush = null;
            g.Dispose();
            g = null;
            return base.ApplyBrush(srcImg, image);
        }
    }
}
