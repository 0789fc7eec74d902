/*
 * Draws a ray pattern centred on a chosen focus point over a copy of the image, then passes source
 * and result to ApplyBrush. Int1 and Int2 place the focus as percentages of width and height, Int3
 * sets the line count, and Bool4 switches between two shape types. Bool1 to Bool3 control the
 * background gradient and its colour order. One Shape instance is kept in a field and reconfigured
 * on every Apply call, so any setting that a call skips keeps its value from the previous call.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using RenleZa;

namespace PopArtLibrary
{
    public class Rays : Filter
    {
        /// <summary>
        /// Reused across Apply calls; Init gives it a radial two-colour gradient once.
        /// </summary>
        private Shape shape = new Shape();

        public override void Init()
        {
            effectType = EffectType.Rays;
            info.Initialize(effectType, true, true, true,
                new IntParameter[]
                {
                    new IntParameter(LanguageItem.Effect_HORIZONTAL_FOCUS, 50, 0, 100, LanguageItem.LP_HORIZONTAL_FOCUS_PERCENTAGE, "%"),
                    new IntParameter(LanguageItem.Effect_VERTICAL_FOCUS, 50, 0, 100, LanguageItem.LP_VERTICAL_FOCUS_PERCENTAGE, "%"),
                    new IntParameter(LanguageItem.Effect_LINES, 15, 1, 100, LanguageItem.LP_NUM_LINES, "")
                },
                new BoolParameter[]
                {
                    new BoolParameter(LanguageItem.Option_GRADIENT, true, LanguageItem.LP_IN_CASE_GRADIENT),
                    new BoolParameter(LanguageItem.Effect_ALT_COLORS, false, LanguageItem.LP_ALT_COLORS),
                    new BoolParameter(LanguageItem.Option_NO_BG_COLOR, false, LanguageItem.LP_NO_BG_COLOR),
                    new BoolParameter(LanguageItem.Effect_TO_BACKGROUND, false, LanguageItem.LP_NO_GRADIENT_BG)
                },
                new ColorParameter[]
                {
                    null, null, null,
                    new ColorParameter(LanguageItem.Option_INSIDE_COLOR, Color.FromArgb(0, 64, 128), LanguageItem.LP_CENTRAL_COLOR),
                    new ColorParameter(LanguageItem.Option_BACKGROUND_COLOR, Color.FromArgb(192, 224, 255), LanguageItem.LP_TIP_BACKGROUND_COLOR)
                },
                null);
            shape.Type = ShapeType.Shape_23;
            shape.mcGradient3.GradientType = GradientType.Radial;
            shape.mcGradient3.Count = 2;
        }

        public override void RandomValues()
        {
            // After the general randomisation, both axes are centred when the first roll exceeds
            // 75 out of 100. Otherwise each axis is centred on its own roll. The alternate-colour
            // flag and the line count are drawn separately afterwards.
            info.RandomValues(rand);
            if (Utility.Rand(rand, 100) > 75)
            {
                info.Int1 = 50;
                info.Int2 = 50;
            }
            else
            {
                if (Utility.Rand(rand, 100) > 75)
                {
                    info.Int1 = 50;
                }
                if (Utility.Rand(rand, 100) > 75)
                {
                    info.Int2 = 50;
                }
            }
            info.Bool2 = Utility.Rand(rand, 100) > 75;
            info.Int3 = Utility.Rand(rand, 4, 60);
        }

        public override IFilter Clone()
        {
            return base.Clone(new Rays());
        }

        public override int GetParamCount()
        {
            return 38;
        }

        public override int GetParamMainIndex()
        {
            return 5;
        }

        public override void SetParam(int index)
        {
            // RandomValues runs first and is then mostly overridden: gradient on, alternate
            // colours and no-background off, 15 lines. Only the fields not set here keep their
            // random values.
            RandomValues();
            info.Bool1 = true;
            info.Bool2 = false;
            info.Bool3 = false;
            info.Int3 = 15;
            // Indices 0 to 18 put the focus at 5 to 95 percent on both axes with the first shape
            // type; indices 19 to 37 repeat the same focus values with Bool4 set.
            if (index < 19)
            {
                info.Bool4 = false;
                info.Int1 = info.Int2 = 5 + 5 * index;
            }
            else
            {
                info.Bool4 = true;
                info.Int1 = info.Int2 = 5 + 5 * (index - 19);
            }
        }

        public override string GetParamName(int language, int index)
        {
            return info.TextInt123(language);
        }

        public Rays()
        {
            Init();
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            int width = srcImg.Width;
            int height = srcImg.Height;
            Bitmap dstImg = (Bitmap)srcImg.Clone();
            Graphics g = Graphics.FromImage(dstImg);

            // Builds a rectangle that contains the whole image and whose centre sits at the focus.
            // For width 200 and Int1 = 25: x = -200 + 100 = -100 and w = 200 + 100 = 300, spanning
            // -100 to 200 with centre 50. For Int1 = 75, x = 100 is clamped to 0 and w = 300,
            // giving centre 150.
            int x = -width + width * info.Int1 / 50;
            int y = -height + height * info.Int2 / 50;
            if (x > 0)
                x = 0;
            if (y > 0)
                y = 0;
            int w = width + width * Math.Abs(info.Int1 - 50) / 50;
            int h = height + height * Math.Abs(info.Int2 - 50) / 50;
            // With Bool3 set the shape draws no background, and the gradient settings below are
            // left as the previous call set them.
            if (info.Bool3)
            {
                shape.Background = false;
            }
            else
            {
                shape.Background = true;
                if (info.Bool1)
                {
                    shape.UseGradient3 = true;
                    // Alternate colours swap the gradient ends, putting Color4 first instead of
                    // Color5.
                    if (info.Bool2)
                    {
                        shape.mcGradient3.SetColor(0, info.Color4);
                        shape.mcGradient3.SetColor(1, info.Color5);
                    }
                    else
                    {
                        shape.mcGradient3.SetColor(0, info.Color5);
                        shape.mcGradient3.SetColor(1, info.Color4);
                    }
                }
                else
                {
                    shape.UseGradient3 = false;
                }
            }
            if (info.Bool4)
            {
                shape.Type = ShapeType.Shape_9A;
            }
            else
            {
                shape.Type = ShapeType.Shape_23;
            }
            shape.Color1 = info.Color4;
            shape.Color3 = info.Color5;
            // Int3, limited to 1 to 100 by Init, becomes the shape's count; SetParam fixes it at
            // 15.
            shape.Count = info.Int3;
            shape.Draw(g, new RectangleF(x - 1, y - 1, w + 2, h + 2));
            g.Dispose();
            g = null;
            return ApplyBrush(srcImg, dstImg);
        }
    }
}
