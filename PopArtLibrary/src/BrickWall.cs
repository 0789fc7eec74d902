/*
 * Draws a brick wall over a canvas created with the mortar colour, then passes it with the source
 * to ApplyBrush. Apply sizes rows from the image height and walks row by row and brick by brick.
 * Each row's starting offset comes from the bond pattern in List2. Each brick's colour comes from
 * a base colour, five darker shades and, when enabled, a bevel or a two-colour gradient. A per-row
 * flag, a per-brick flag and a row counter drive the patterns, and the shared random source
 * decides the shading.
 */
namespace PopArtLibrary
{
    using ColorSpace;
    using RenleZa;
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;

    public class BrickWall : Filter
    {
        public override void RandomValues()
        {
            // Shade chance is a percentage from 0 to 100. The base colour is random, the mortar is
            // a random light colour one time in four or else a light grey, and one of five bond
            // patterns is chosen.
            info.Int3 = rand.Next(0x65);
            info.Color1 = PMS.RandomColor(rand, false);
            info.Color2 = (Utility.Rand(rand, 100) < 0x19) ? PMS.GetLightColor(rand) : Color.FromArgb(0xe0, 0xe0, 0xe0);
            info.List2 = rand.Next(5);
        }

        public override IFilter Clone()
        {
            return base.Clone(new BrickWall());
        }

        public override int GetParamMainIndex()
        {
            return 4;
        }

        public override int GetParamCount()
        {
            return 10;
        }

        /// <summary>
        /// Ten presets, all with a row height of one nineteenth of the image height. Indexes 0..4
        /// give the five bond patterns with shading, and 5..9 give the same patterns in a flat
        /// single colour.
        /// </summary>
        public override void SetParam(int index)
        {
            if (index < 5)
            {
                info.Int1 = 0x13;
                info.Bool1 = false;
                info.List2 = index;
            }
            else
            {
                info.Int1 = 0x13;
                info.Bool1 = true;
                info.List2 = index - 5;
            }
        }

        public override string GetParamName(int language, int index)
        {
            SetParam(index);
            return info.TextList1Bool1(language, 1, 1);
        }

        public BrickWall()
        {
            Init();
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            // Row height is image height / Int1, rounded down to a whole number of mortar widths
            // (five). Height 950 with Int1 19 gives 50, so mortar num2 is 10 and the row stays 50.
            // Height 100 gives 5, mortar 1, row 5.
            int num = Math.Max(1, (int) (srcImg.Height / info.Int1));
            int num2 = Math.Max(1, (int) (num / 5));
            num = 5 * num2;
            // Brick length is Int2 mortar widths, and num4, half a mortar, is the bevel inset.
            int num3 = info.Int2 * num2;
            int num4 = num2 / 2;
            Bitmap img = MyImage.NewImage(srcImg, info.Color2);
            Graphics graphics = Graphics.FromImage(img);
            graphics.SmoothingMode = SmoothingMode.None;
            int num5 = 0;
            int y = 0;
            int num7 = 0;
            MCGradient gradient = new MCGradient();
            gradient.GradientType = GradientType.Bilinear;
            gradient.Count = 2;
            gradient.Angle = 0;
            SolidBrush brush = new SolidBrush(Color.Black);
            SolidBrush[] brushArray = new SolidBrush[6];
            brushArray[0] = new SolidBrush(info.Color1);
            // Shades 1..5 scale the base colour to 50%..90%, so red 200 becomes 100, 120, 140, 160
            // and 180.
            for (int i = 1; i < 6; i++)
            {
                brushArray[i] = new SolidBrush(Color.FromArgb((info.Color1.R * (4 + i)) / 10, (info.Color1.G * (4 + i)) / 10, (info.Color1.B * (4 + i)) / 10));
            }
            // flag alternates per row starting true, num9 counts rows from 0, and flag2 alternates
            // per brick within a row and is reset at each row start.
            bool flag = true;
            int num8 = info.List2;
            int num9 = -1;
            while (y < img.Height)
            {
                num9++;
                bool flag2 = true;
                num5 = 0;
                num7 = num3;
                // Negative start offsets shift a row left, so it begins partly off the canvas and
                // leaves no gap at the left edge. Pattern 0 shifts every other row by half a brick
                // plus joint, and pattern 1 by a quarter.
                if (num8 == 0)
                {
                    if (flag)
                    {
                        num5 = -(num3 + num2) / 2;
                    }
                }
                else if (num8 == 1)
                {
                    if (flag)
                    {
                        num5 = -(num3 + num2) / 4;
                    }
                }
                else if (num8 == 2)
                {
                    // Pattern 2 steps the offset by a quarter brick-plus-joint per row, cycling 0,
                    // 1/4, 1/2, 3/4 every four rows. Pattern 3 uses the same offsets in the order
                    // 0, 3/4, 1/2, 1/4.
                    if ((num9 % 4) == 0)
                    {
                        num5 = 0;
                    }
                    else if ((num9 % 4) == 1)
                    {
                        num5 = -(num3 + num2) / 4;
                    }
                    else if ((num9 % 4) == 2)
                    {
                        num5 = -(num3 + num2) / 2;
                    }
                    else if ((num9 % 4) == 3)
                    {
                        num5 = -((num3 + num2) * 3) / 4;
                    }
                }
                else if (num8 == 3)
                {
                    if ((num9 % 4) == 0)
                    {
                        num5 = 0;
                    }
                    else if ((num9 % 4) == 1)
                    {
                        num5 = -((num3 + num2) * 3) / 4;
                    }
                    else if ((num9 % 4) == 2)
                    {
                        num5 = -(num3 + num2) / 2;
                    }
                    else if ((num9 % 4) == 3)
                    {
                        num5 = -(num3 + num2) / 4;
                    }
                }
                else if (num8 == 4)
                {
                    // On every other row, pattern 4 lays half-length bricks. With brick 100 and
                    // mortar 10 each brick is 45, so two bricks plus a joint span 100, and the row
                    // starts 27 px to the left.
                    if (!flag)
                    {
                        num7 = (num3 - num2) / 2;
                        num5 = -(num7 + num2) / 2;
                    }
                }
                else if (num8 == 5)
                {
                    if (!flag)
                    {
                        num5 = (num3 / 4) - num2 - num3;
                    }
                }
                else if ((num8 == 6) && !flag)
                {
                    num7 = (num3 - num2) / 2;
                    num5 = -(num7 + num2) / 2;
                }
                while (num5 < img.Width)
                {
                    if (num8 == 5)
                    {
                        num7 = flag2 ? num3 : (num3 / 2);
                    }
                    else if (num8 == 6)
                    {
                        if (flag)
                        {
                            num7 = flag2 ? num3 : ((num3 - num2) / 2);
                        }
                        else
                        {
                            num7 = (num3 - num2) / 2;
                        }
                    }
                    // With Bool1 every brick is drawn flat in the base colour, and no random
                    // numbers are drawn.
                    if (info.Bool1)
                    {
                        graphics.FillRectangle(brushArray[0], num5, y, num7, num);
                    }
                    else
                    {
                        int index = 0;
                        // Int3 is the percent chance that a brick takes one of the five darker
                        // shades instead of the base colour.
                        if (Utility.Rand(rand, 100) < info.Int3)
                        {
                            index = 1 + rand.Next(5);
                        }
                        Color color = brushArray[index].Color;
                        // The gradient pairs the brick colour with a copy at 3/4 or 5/4 of its
                        // brightness (capped at 255), with the two ends in random order.
                        if (info.Bool3)
                        {
                            Color color2;
                            if (rand.Next(2) == 0)
                            {
                                color2 = Color.FromArgb((color.R * 3) / 4, (color.G * 3) / 4, (color.B * 3) / 4);
                            }
                            else
                            {
                                color2 = Color.FromArgb(Math.Min(0xff, (color.R * 5) / 4), Math.Min(0xff, (color.G * 5) / 4), Math.Min(0xff, (color.B * 5) / 4));
                            }
                            if (rand.Next(2) == 0)
                            {
                                gradient.SetColor(0, color);
                                gradient.SetColor(1, color2);
                            }
                            else
                            {
                                gradient.SetColor(0, color2);
                                gradient.SetColor(1, color);
                            }
                        }
                        // Bevel: a lighter full rectangle is drawn, then a darker one shifted num4
                        // to the lower right, then the face inset by num4 on every side. This
                        // leaves a light top-left edge and a dark bottom-right edge.
                        if (info.Bool2)
                        {
                            brush.Color = Color.FromArgb(Math.Min(0xff, (color.R * 5) / 4), Math.Min(0xff, (color.G * 5) / 4), Math.Min(0xff, (color.B * 5) / 4));
                            graphics.FillRectangle(brush, num5, y, num7, num);
                            brush.Color = Color.FromArgb((color.R * 6) / 10, (color.G * 6) / 10, (color.B * 6) / 10);
                            graphics.FillRectangle(brush, num5 + num4, y + num4, num7 - num4, num - num4);
                            // When Bool3 is on, about half of the bricks use the gradient instead
                            // of a flat fill.
                            if (info.Bool3 && (Utility.Rand(rand, 100) < 50))
                            {
                                gradient.Draw(graphics, new RectangleF((float) (num5 + num4), (float) (y + num4), (float) ((num7 - (2 * num4))), (float) ((num - (2 * num4)))));
                            }
                            else
                            {
                                graphics.FillRectangle(brushArray[index], num5 + num4, y + num4, num7 - (2 * num4), num - (2 * num4));
                            }
                        }
                        else
                        {
                            if (info.Bool3 && (Utility.Rand(rand, 100) < 50))
                            {
                                gradient.Draw(graphics, new RectangleF((float) num5, (float) y, (float) num7, (float) num));
                            }
                            else
                            {
                                graphics.FillRectangle(brushArray[index], num5, y, num7, num);
                            }
                        }
                    }
                    // Advances past this brick and its mortar joint. The loop stops once the start
                    // passes the right edge, so the last brick may be clipped.
                    num5 += num7 + num2;
                    flag2 = !flag2;
                }
                // Rows step by row height plus mortar, and the per-row flag flips so the offset
                // pattern alternates.
                y += num + num2;
                flag = !flag;
            }
            graphics.Dispose();
            graphics = null;
            return ApplyBrush(srcImg, img);
        }
    }
}
