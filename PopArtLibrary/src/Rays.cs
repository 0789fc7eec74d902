/*
 * Lays a radial pie pattern over a copy of the source. Apply configures a private Shape and has it
 * draw into a rectangle whose centre lands Int1 percent across and Int2 percent down. It maps the
 * filter's switches onto the shape: background on or off, a two-color radial gradient in either
 * order, one of two shape types, and the ray count Int3.
 */
using RenleZa;
using System;
using System.Drawing;

namespace PopArtLibrary
{
    public class Rays : Filter
    {
        public override void Init()
        {
            base.effectType = EffectType.Rays;
            // Int1 and Int2 place the centre as a percentage of width and height, where 50 is the
            // middle, and Int3 is the ray count. Bool1 turns on the gradient, Bool2 reverses its
            // colors, Bool3 drops the background and Bool4 picks the other shape type. Only Color4
            // and Color5 are set.
            base.info.Initialize(this.effectType, true, true, true, new IntParameter[]
            {
                new IntParameter((LanguageItem)1449, 50, 0, 100, (LanguageItem)699, "%"),
                new IntParameter((LanguageItem)1450, 50, 0, 100, (LanguageItem)700, "%"),
                new IntParameter((LanguageItem)1451, 15, 1, 100, (LanguageItem)228, "")
            }, new BoolParameter[]
            {
                new BoolParameter((LanguageItem)1452, true, (LanguageItem)320),
                new BoolParameter((LanguageItem)1456, false, (LanguageItem)1455),
                new BoolParameter((LanguageItem)1007, false, (LanguageItem)646),
                new BoolParameter((LanguageItem)1454, false, (LanguageItem)1453)
            }, new ColorParameter[]
            {
                null,
                null,
                null,
                new ColorParameter((LanguageItem)775, Color.FromArgb(0, 64, 128), (LanguageItem)307),
                new ColorParameter((LanguageItem)714, Color.FromArgb(192, 224, 255), (LanguageItem)150)
            }, (ListParameter[])null);
            // The shape field already exists here because field initializers run before the
            // constructor body calls Init.
            this.shape.Type = ShapeType.SquarePie2;
            this.shape.mcGradient3.GradientType = GradientType.Radial;
            this.shape.mcGradient3.Count = 2;
        }

        public override void RandomValues()
        {
            base.info.RandomValues(base.rand);
            // A roll above 75 centres both axes at 50. Otherwise each axis may be centred on its
            // own roll, and Int3 is then drawn again from 4 upward.
            if (Utility.Rand(base.rand, 100) > 75)
            {
                base.info.Int1 = 50;
                base.info.Int2 = 50;
            }
            else
            {
                if (Utility.Rand(base.rand, 100) > 75)
                {
                    base.info.Int1 = 50;
                }
                if (Utility.Rand(base.rand, 100) > 75)
                {
                    base.info.Int2 = 50;
                }
            }
            base.info.Bool2 = (Utility.Rand(base.rand, 100) > 75);
            base.info.Int3 = Utility.Rand(base.rand, 4, 60);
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
            // RandomValues runs first, then the preset sets gradient on, normal color order,
            // background on and 15 rays. Indices 0 to 18 move the centre along the diagonal from 5
            // to 95 percent with the default shape, and 19 to 37 repeat this with the other shape
            // type.
            this.RandomValues();
            base.info.Bool1 = true;
            base.info.Bool2 = false;
            base.info.Bool3 = false;
            base.info.Int3 = 15;
            if (index < 19)
            {
                base.info.Bool4 = false;
                base.info.Int1 = base.info.Int2 = 5 + 5 * index;
            }
            else
            {
                base.info.Bool4 = true;
                base.info.Int1 = base.info.Int2 = 5 + 5 * (index - 19);
            }
        }

        public override string GetParamName(int language, int index)
        {
            return base.info.TextInt123(language);
        }

        public Rays()
        {
            this.Init();
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            int imageWidth = srcImg.Width;
            int imageHeight = srcImg.Height;
            Bitmap bitmap = (Bitmap)srcImg.Clone();
            Graphics graphics = Graphics.FromImage(bitmap);
            // Left edge and width are set so the rectangle's centre lies Int1 percent across while
            // the image stays covered. Example: width 400 with Int1 25 gives left -200 and width
            // 600, centre 100. Int1 75 gives left 200, clamped to 0, with width 600 and centre
            // 300.
            int left = -imageWidth + imageWidth * base.info.Int1 / 50;
            int top = -imageHeight + imageHeight * base.info.Int2 / 50;
            if (left > 0)
            {
                left = 0;
            }
            if (top > 0)
            {
                top = 0;
            }
            int width = imageWidth + imageWidth * Math.Abs(base.info.Int1 - 50) / 50;
            int height = imageHeight + imageHeight * Math.Abs(base.info.Int2 - 50) / 50;
            if (base.info.Bool3)
            {
                this.shape.Background = false;
            }
            else
            {
                this.shape.Background = true;
                if (base.info.Bool1)
                {
                    this.shape.UseGradient3 = true;
                    if (base.info.Bool2)
                    {
                        this.shape.mcGradient3.SetColor(0, base.info.Color4);
                        this.shape.mcGradient3.SetColor(1, base.info.Color5);
                    }
                    else
                    {
                        this.shape.mcGradient3.SetColor(0, base.info.Color5);
                        this.shape.mcGradient3.SetColor(1, base.info.Color4);
                    }
                }
                else
                {
                    this.shape.UseGradient3 = false;
                }
            }
            if (base.info.Bool4)
            {
                this.shape.Type = (ShapeType)154;
            }
            else
            {
                this.shape.Type = ShapeType.SquarePie2;
            }
            ((Filter)this.shape).Color1 = base.info.Color4;
            ((Filter)this.shape).Color3 = base.info.Color5;
            this.shape.Count = base.info.Int3;
            // The target rectangle is grown by one pixel on every side.
            this.shape.Draw(graphics, new RectangleF((float)(left - 1), (float)(top - 1), (float)(width + 2), (float)(height + 2)));
            graphics.Dispose();
            graphics = null;
            return base.ApplyBrush(srcImg, bitmap);
        }

        /// <summary>
        /// Each Rays owns its own Shape, and Apply rewrites the shape's settings on every call.
        /// </summary>
        private Shape shape = new Shape();
    }
}
