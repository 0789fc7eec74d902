/*
 * Draws a brick or tile pattern on a bitmap prefilled with Color2, which shows through the gaps as
 * mortar, and merges it with the source through ApplyBrush. Apply derives every size from the
 * image height and Int1, then walks rows top to bottom. List2 picks each row's starting offset
 * and, for some layouts, the brick widths, and bricks are laid left to right until the row passes
 * the right edge. Colour comes from a six-brush palette, with Bool1, Bool2 and Bool3 choosing flat
 * fill, a bevelled edge and random gradients. Presets from SetParam and RandomValues only use the
 * first five layouts.
 */
using System;
using System.Drawing;
using RenleZa;

namespace PopArtLibrary
{
    public class BrickWall : Filter
    {
        public override void Init()
        {
            effectType = EffectType.EBRICKWALL;

            info.Initialize(effectType, false, true, true, new IntParameter[] { 
                new IntParameter(LP.Size, 20, 1, 200, LP.TilesToolTip),
                new IntParameter(LP.Size, 19, 1, 100, LP.WidthScale),                
                new IntParameter(LP.Size, 50, 0, 100, LP.ColorVariation, "%")}, 
                new BoolParameter[]{
                    new BoolParameter(LP.Size, false, LP.MortarWidth),
                    new BoolParameter(LP.RedGreen, true, LP.RandomColorsToolTip),
                    new BoolParameter(LP.Size, true, LP.Glossy)},
                new ColorParameter[] { 
                    new ColorParameter(LP.Color, Color.FromArgb(211, 115, 70), LP.BrickColorToolTip),
                    new ColorParameter(LP.ColorFrame, Color.FromArgb(224, 224, 224), LP.MortarColorToolTip)
                    },
                new ListParameter[] {
                    null,
                    new ListParameter(LP.BrickLayout, 0, LP.Horizontal, "", false, 
                        LP.NormalBrickLayout, LP.MixedSpanLayout, LP.PizzaLayout, LP.WildBrickLayout,
                        LP.CobblestoneLayout, LP.Pavement, LP.Hexagon)});
        }
       
        public override void RandomValues()
        {
            // Random variation is 0..100, with a random brick colour, a 25% chance of a light
            // mortar colour instead of light grey, and a layout from 0 to 4 only.
            info.Int3 = rand.Next(101);
            info.Color1 = ColorSpace.PMS.RandomColor(rand, false);
            info.Color2 = (Utility.Rand(rand, 100) < 25) ?
                ColorSpace.PMS.GetLightColor(rand) : Color.FromArgb(224, 224, 224);
            info.List2 = rand.Next(5);
        }

        public override IFilter Clone()
        {
            return base.Clone(new BrickWall());
        }

        /// <summary>
        /// Return index of main param index (param for recalculation)
        /// </summary>
        public override int GetParamMainIndex() { return 4; }

        /// <summary>
        /// Returns number of params 
        /// </summary>
        public override int GetParamCount() { return 10; }
        
        /// <summary>
        /// Set param to info
        /// </summary>
        public override void SetParam(int index)
        {
            // Ten presets: 0 to 4 use layouts 0 to 4 with random shading, and 5 to 9 repeat those
            // layouts with flat Color1 fill; all use 19 rows.
            if (index < 5)
            {
                info.Int1 = 19;
                info.Bool1 = false;
                info.List2 = index;
            }
            else
            {
                info.Int1 = 19;
                info.Bool1 = true;
                info.List2 = index - 5;
            }            
        }

        /// <summary>
        /// Return param name
        /// </summary>
        public override string GetParamName(int language, int index)
        {
            SetParam(index);
            // SetParam runs first, so naming a preset also overwrites Int1, Bool1 and List2.
            return info.TextList1Bool1(language, 1, 1);
        }


        public BrickWall()
        {
            Init();
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            // Brick height is rounded down to a multiple of the gap unit widthScale, which is at
            // least 1: a 600 px tall image with 20 rows gives 30, widthScale 6, height 30, width
            // 19*6 = 114 and an edge width of 3.
            int brickHeight = Math.Max(1, srcImg.Height / info.Int1);
            int widthScale = Math.Max(1, brickHeight / 5);
            brickHeight = 5 * widthScale;
            int brickWidth = info.Int2 * widthScale;
            // moterWidth is 0 when widthScale is 1, so the bevel bands then vanish.
            int moterWidth = widthScale / 2;

            //create bg img            
            Bitmap dstImg = MyImage.NewImage(srcImg, info.Color2);
            Graphics g = Graphics.FromImage(dstImg);            

            int x = 0;
            int y = 0;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;

            int width = 0;
            
            int index = info.List2;
            int row = -1;
            const int NORMAL = 0;
            const int SPAN = 1;
            const int PIZZA = 2;
            const int WILD = 3;
            
            // rowOdd starts true, so the first row takes the odd-row offsets; row counts from 0
            // for the four-row cycles.
            bool rowOdd = true;
            bool odd;

            MCGradient mcGrad = new MCGradient();
            mcGrad.GradientType = GradientType.EHORIZONTAL;
            mcGrad.Count = 2;
            mcGrad.Angle = 0;

            SolidBrush brush = new SolidBrush(Color.Black);
            
            SolidBrush[] brush2 = new SolidBrush[6];
            brush2[0] = new SolidBrush(info.Color1);
            // brush2[0] is Color1, and brushes 1 to 5 scale it to 50%, 60%, 70%, 80% and 90%;
            // (211,115,70) at 50% becomes (105,57,35).
            for (int i = 1; i < 6; i++)
            {
                brush2[i] = new SolidBrush(Color.FromArgb(info.Color1.R * (4 + i) / 10,
                    info.Color1.G * (4 + i) / 10, info.Color1.B * (4 + i) / 10));
            }

            //default pattern
            while (y < dstImg.Height)
            {
                row++;                

                odd = true;
                x = 0;
                width = brickWidth;

                //Layout : Normal
                if (index == NORMAL)
                {                    
                    // With the 114 + 6 example, odd rows start 60 px left (half a brick plus gap),
                    // so joints alternate by half a brick.
                    if (rowOdd)
                    {
                        x = -(brickWidth + widthScale) / 2;
                    }
                }
                else if (index == SPAN) 
                    //Layout : Span
                {
                    if (rowOdd)
                    {
                        // Odd rows shift by a quarter of brick plus gap, 30 px in the example.
                        x = -(brickWidth + widthScale) / 4;
                    }
                }
                else if (index == PIZZA)
                {
                    // A four-row cycle steps left by quarters: 0, 30, 60 and 90 px in the example.
                    if (row % 4 == 0)
                        x = 0;
                    else if (row % 4 == 1)
                        x = -(brickWidth + widthScale) / 4;
                    else if (row % 4 == 2)
                        x = -(brickWidth + widthScale) / 2;
                    else if (row % 4 == 3)
                        x = -(brickWidth + widthScale) * 3 / 4;
                }
                else if (index == WILD)
                {
                    // These are the same quarter offsets, in the order 0, 90, 60, 30 px.
                    if (row % 4 == 0)
                        x = 0;
                    else if (row % 4 == 1)
                        x = -(brickWidth + widthScale) * 3 / 4;
                    else if (row % 4 == 2)
                        x = -(brickWidth + widthScale) / 2;
                    else if (row % 4 == 3)
                        x = -(brickWidth + widthScale) / 4;

                }
                else if (index == 4)
                {
                    if (!rowOdd)
                    {
                        // Even rows use half bricks of (114-6)/2 = 54, so two halves plus a gap
                        // span exactly one full brick, and the row starts 30 px left.
                        width = (brickWidth - widthScale) / 2;
                        x = -(width + widthScale) / 2;
                    }
                }
                else if (index == 5)
                {
                    if (!rowOdd)
                    {
                        // Even rows start at 28 - 6 - 114 = -92 px in the example.
                        x = brickWidth / 4 - widthScale - brickWidth;
                    }
                }
                else if (index == 6)
                {
                    if (!rowOdd)
                    {
                        // Even rows get the same half-brick width and offset as layout 4.
                        width = (brickWidth - widthScale) / 2;
                        x = -(width + widthScale) / 2;
                    }
                }

                //draw one row
                while (x < dstImg.Width)
                {
                    //Layout : mixed span => stretch to fit width
                    if (index == 5)
                    {
                        // Widths alternate full and half (57 px) along the row, starting full
                        // because odd resets for each row.
                        width = (odd) ? brickWidth : brickWidth / 2;
                    }
                    //Layout : wild => stretch to fit width
                    else if (index == 6)
                    {
                        if (rowOdd)
                        {
                            // Odd rows alternate a full brick with 54 px halves; even rows use
                            // only halves.
                            width = (odd) ? brickWidth : (brickWidth - widthScale) / 2;
                        }
                        else
                        {
                            width = (brickWidth - widthScale) / 2;
                        }
                    }

                    //draw widthout random color
                    if (info.Bool1)
                    {
                        // In flat mode every brick gets Color1, and the bevel and gradient
                        // settings are ignored.
                        g.FillRectangle(brush2[0], x, y, width, brickHeight);
                    }
                    else
                    {
                        //select random color
                        int ci = 0;
                        // Int3 is the percent chance that a brick takes one of the five darker
                        // shades, picked uniformly.
                        if (Utility.Rand(rand, 100) < info.Int3)
                        {
                            ci = 1 + rand.Next(5);
                        }
                        Color c = brush2[ci].Color;

                        //gradient
                        if (info.Bool3)
                        {
                            // The gradient partner is either 3/4 of c or 5/4 of c capped at 255,
                            // and the order of the two stops is random; these colours are set even
                            // when the brick is later filled flat.
                            Color c2 = (rand.Next(2) == 0) ?
                                Color.FromArgb(c.R * 3 / 4, c.G * 3 / 4, c.B * 3 / 4) :
                                Color.FromArgb(Math.Min(255, c.R * 5 / 4), Math.Min(255, c.G * 5 / 4), Math.Min(255, c.B * 5 / 4));

                            if (rand.Next(2) == 0)
                            {
                                mcGrad.SetColor(0, c);
                                mcGrad.SetColor(1, c2);
                            }
                            else
                            {
                                mcGrad.SetColor(0, c2);
                                mcGrad.SetColor(1, c);
                            }
                        }

                        if (info.Bool2)
                        {
                            //fill lighten rect
                            brush.Color = Color.FromArgb(Math.Min(255, c.R * 5 / 4),
                                Math.Min(255, c.G * 5 / 4), Math.Min(255, c.B * 5 / 4));
                            // Bevel: a lighter full rectangle, then a darker one offset by
                            // moterWidth that still reaches the right and bottom edges, then the
                            // face inset on all sides, leaving a light band at top-left and a dark
                            // band at bottom-right.
                            g.FillRectangle(brush, x, y, width, brickHeight);

                            //fill darker rect
                            brush.Color = Color.FromArgb(c.R * 6 / 10, c.G * 6 / 10, c.B * 6 / 10);
                            g.FillRectangle(brush, x + moterWidth, y + moterWidth, width - moterWidth, brickHeight - moterWidth);

                            //fill color (normal or gradient)
                            if (info.Bool3 && Utility.Rand(rand, 100) < 50) //Gradient
                            {
                                // When Bool3 is set and the random draw is below 50, the face gets
                                // the gradient instead of the flat shade.
                                mcGrad.Draw(g, new RectangleF(x + moterWidth, y + moterWidth, 
                                    width - 2 * moterWidth, brickHeight - 2 * moterWidth));  
                            }
                            else //Normal
                            {
                                g.FillRectangle(brush2[ci], x + moterWidth, y + moterWidth,
                                    width - 2 * moterWidth, brickHeight - 2 * moterWidth);
                            }
                        }
                        else
                        {
                            //use gradient
                            if (info.Bool3 && Utility.Rand(rand, 100) < 50)
                            {
                                mcGrad.Draw(g, new RectangleF(x, y, width, brickHeight));                                
                                
                            }
                            else //fill normal color
                            {
                                g.FillRectangle(brush2[ci], x, y, width, brickHeight);
                            }
                        }
                    }

                    // The widthScale gap between bricks and between rows leaves the Color2
                    // background visible as mortar.
                    x += (width + widthScale);
                    odd = !odd;
                }                

                y += (brickHeight + widthScale);
                rowOdd = !rowOdd;
            }

            g.Dispose();
            g = null;
            
            return base.ApplyBrush(srcImg, dstImg);
        }
    }
}
