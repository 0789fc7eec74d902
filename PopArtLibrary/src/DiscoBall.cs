/*
 * Builds a disco-ball look. The image is pixelated into tiles, sprinkled with random bright and
 * source-coloured tiles, and outlined with a dark and light grid. It is then sharpened, adjusted,
 * blurred and given a grayscale pass at opacity Int3, then enlarged, wrapped by a sphere-mapping
 * filter and given a glow. Helper filters are fields reused across calls, and their settings are
 * written before each use. Unless Bool1 is set, the result is flattened onto the Color1 background
 * before ApplyBrush.
 */
namespace PopArtLibrary
{
    using RenleZa;
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;

    public class DiscoBall : Filter
    {
        private Pixelate pixelate = new Pixelate();
        private UnsharpMask unsharpMask = new UnsharpMask(EffectType.UnsharpMask);
        private BrightnessContrast brightnessContrast = new BrightnessContrast();
        private EdgePreservingBlur edgePreservingBlur = new EdgePreservingBlur();
        private Grayscale grayscale = new Grayscale();
        private MapImage mapImage = new MapImage(EffectType.PopArt_Sphere);
        private UnsharpMask glow = new UnsharpMask(EffectType.Glow);

        public override void Init()
        {
            base.effectType = EffectType.DiscoBall;
            info.Initialize(base.effectType, false, false, true, new IntParameter((LanguageItem)0x368, 20, 8, 200, (LanguageItem)0x23e, "px"), new IntParameter((LanguageItem)0x2f2, 20, 0, 100, (LanguageItem)0x69e, ""), new IntParameter((LanguageItem)0x316, 50, 0, 100, (LanguageItem)0x14b, ""), new IntParameter((LanguageItem)0x527, 80, 0, 100, (LanguageItem)0x526, ""), new BoolParameter((LanguageItem)0x3ef, true, (LanguageItem)0x286), null, null, null, new ColorParameter((LanguageItem)0x2ca, Color.White, (LanguageItem)150), null, null, null, null);
        }

        public override void RandomValues()
        {
            info.RandomValues(rand);
            // Int1, Int2 and Int3 are then redrawn in narrower ranges, overriding the generic
            // values from info.RandomValues.
            info.Int1 = Utility.Rand(rand, 10, 0x1f);
            info.Int2 = Utility.Rand(rand, 10, 0x1f);
            info.Int3 = Utility.Rand(rand, 0x65);
        }

        public DiscoBall()
        {
            Init();
        }

        public override IFilter Clone()
        {
            return base.Clone(new DiscoBall());
        }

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
            // Twenty presets vary the tile size from 8 to 46 px in steps of 2, and reset the other
            // sliders to their Init defaults.
            info.Int1 = 8 + (2 * index);
            info.Int2 = 20;
            info.Int3 = 50;
            info.Int4 = 80;
        }

        public override string GetParamName(int language, int index)
        {
            SetParam(index);
            return info.TextInt12(language);
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            Pen pen;
            int width = srcImg.Width;
            int height = srcImg.Height;
            pixelate.info.Int1 = info.Int1;
            pixelate.info.Bool1 = true;
            pixelate.info.Opacity = 0x4b;
            Bitmap img = pixelate.Apply(srcImg);
            Graphics graphics = Graphics.FromImage(img);
            graphics.SmoothingMode = SmoothingMode.None;
            if (info.Int4 > 0)
            {
                SolidBrush brush = new SolidBrush(Color.White);
                // Sparkle count is cells / (51 - Int4/2) + 1, and both loops below use it. An
                // 800x600 image with 20 px tiles has 1200 cells. Int4 80 then gives 1200/11 = 109,
                // plus 1 = 110 tiles; Int4 100 gives 1201 and Int4 0 gives 24.
                int num4 = ((int) (((((float) width) * ((float) height)) / (info.Int1 * info.Int1)) / (51f - (info.Int4 / 2f)))) + 1;
                for (int i = 0; i < num4; i++)
                {
                    // Draws near-white opaque tiles, each channel 240 or more. They are snapped to
                    // the tile grid plus one pixel, so they line up with the grid lines drawn
                    // afterwards.
                    brush.Color = Color.FromArgb(240 + Utility.Rand(rand, 0x10), 240 + Utility.Rand(rand, 0x10), 240 + Utility.Rand(rand, 0x10), 0xff);
                    graphics.FillRectangle(brush, (info.Int1 * Utility.Rand(rand, width / info.Int1)) + 1, (info.Int1 * Utility.Rand(rand, height / info.Int1)) + 1, info.Int1, info.Int1);
                }
                for (int j = 0; j < num4; j++)
                {
                    // The second pass copies the RGB of a random source pixel, with alpha 240 or
                    // more, onto another random tile.
                    brush.Color = Color.FromArgb(240 + Utility.Rand(rand, 0x10), srcImg.GetPixel(Utility.Rand(rand, width), Utility.Rand(rand, height)));
                    graphics.FillRectangle(brush, (info.Int1 * Utility.Rand(rand, width / info.Int1)) + 1, (info.Int1 * Utility.Rand(rand, height / info.Int1)) + 1, info.Int1, info.Int1);
                }
                brush.Dispose();
                brush = null;
            }
            pen = new Pen(Color.Black, 1f);
            // Line count uses the longer side, so the same count covers both directions. A black
            // line at offset +1 and a white line at +2 on each tile edge give every tile a dark
            // and light border. Lines overrun the image edges by one pen width.
            int num7 = (Math.Max(width, height) / info.Int1) + 1;
            for (int k = 0; k < num7; k++)
            {
                float y = (k * info.Int1) + 1;
                graphics.DrawLine(pen, -pen.Width, (float) y, width + pen.Width, (float) y);
            }
            for (int m = 0; m < num7; m++)
            {
                float x = (m * info.Int1) + 1;
                graphics.DrawLine(pen, (float) x, -pen.Width, (float) x, height + pen.Width);
            }
            pen.Color = Color.White;
            for (int n = 0; n < num7; n++)
            {
                float num6 = (n * info.Int1) + 2;
                graphics.DrawLine(pen, -pen.Width, (float) num6, width + pen.Width, (float) num6);
            }
            for (int num10 = 0; num10 < num7; num10++)
            {
                float num9 = (num10 * info.Int1) + 2;
                graphics.DrawLine(pen, (float) num9, -pen.Width, (float) num9, height + pen.Width);
            }
            graphics.Dispose();
            graphics = null;
            unsharpMask.info.Int1 = 5;
            unsharpMask.info.Int2 = 20;
            unsharpMask.Apply(ref img);
            brightnessContrast.info.Int1 = 0;
            // The second setting becomes 100 + Int2. The same settings stay in the helper and are
            // reused by its second call after sphere mapping.
            brightnessContrast.info.Int2 = 100 + info.Int2;
            brightnessContrast.Apply(ref img);
            edgePreservingBlur.Apply(ref img);
            grayscale.info.Opacity = info.Int3;
            grayscale.Apply(ref img);
            // Enlarges by pi/2 before mapping, plus one pixel: 800x600 becomes 1257x943.
            Resize resize = new Resize((int) ((((3.1415926535897931 * width) / 2.0) + 1.0)), (int) ((((3.1415926535897931 * height) / 2.0) + 1.0)), InterpolationMode.Bicubic);
            resize.Apply(ref img);
            mapImage.Apply(ref img);
            brightnessContrast.Apply(ref img);
            // Glow Int1 follows Int2: the default 20 gives 25.
            glow.info.Int1 = 20 + (info.Int2 / 4);
            glow.Apply(ref img);
            // Without Bool1, the result is drawn over a new image created with Color1, and the
            // earlier image is disposed.
            if (!info.Bool1)
            {
                Bitmap image = MyImage.NewImage(img, info.Color1);
                graphics = Graphics.FromImage(image);
                graphics.DrawImage(img, 0, 0);
                Utility.DisposeImage(ref img);
                img = image;
            }
            return ApplyBrush(srcImg, img);
        }
    }
}
