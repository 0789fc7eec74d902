/*
 * Tiles copies of the image in a grid of Int1 columns by Int2 rows. Each copy runs through a glow
 * filter tinted with its cell's colour from a 20 by 20 colour grid. Bool1 inverts the image first.
 * A large result is kept near 100 million pixels by shrinking the tile image. In layer export each
 * tile becomes a layer and the returned canvas is left unpainted.
 */
using System;
using System.Drawing;
using RenleZa;

namespace PopArtLibrary
{
    /// <summary>Glow2: Creates neon glows around light areas.</summary>
    /// <category>Pop Art</category>
    public class NeonGlow2 : Filter
    {
        private const int MAX_SIZE = 20;

        public override void Init()
        {
            base.effectType = EffectType.NeonGlow2;

            neonglow.Init();

            // Columns and rows default to 2 and are capped at 5 online and 20 otherwise. The third
            // value, 0 to 100 with default 20, becomes the glow filter's Int1.
            info.Initialize(base.effectType, false, false, true, new IntParameter[] { new IntParameter((LanguageItem)899, 2, 1, isOnline ? 5 : MAX_SIZE, (LanguageItem)1686),
                new IntParameter((LanguageItem)898, 2, 1, isOnline ? 5 : MAX_SIZE, (LanguageItem)1687), new IntParameter((LanguageItem)875, MAX_SIZE, 0, 100, (LanguageItem)129) },
                new BoolParameter[] { new BoolParameter((LanguageItem)808, false, (LanguageItem)370) });
            // Colours are kept for the full 20 by 20 grid, so any column and row count finds a
            // colour. Export as layers is switched on by default.
            info.SetColors(ref info.colors1, MAX_SIZE);

            info.RandomColors(rand, false);
            info.ExportAsLayers = true;
        }
        public override IFilter Clone()
        {
            return base.Clone(new NeonGlow2());
        }

        UnsharpMask neonglow = new UnsharpMask(EffectType.NeonGlow);

        public NeonGlow2()
        {
            Init();
            // The colours are randomized a second time here, with a fresh generator and true,
            // after the pass inside Init.
            info.RandomColors(new Random(), true);
        }

        /// <summary>Applies Glow.</summary>
        public override Bitmap Apply(Bitmap srcImg)
        {
            return Apply(srcImg, LanguageType.Undefined);
        }

        /// <summary>Applies Glow.</summary>
        public override Bitmap Apply(Bitmap srcImg, LanguageType language)
        {
            layerInfo.Clear();

            Bitmap tempImg, invImg = null;
            bool disposeTemp = false, disposeInver = false;

            // settings
            neonglow.info.Int1 = info.Int3;

            // background brightness
            if (info.Bool1)
            {
                Invert f = new Invert();
                invImg = f.Apply(srcImg);
                disposeInver = true;
            }
            else
            {
                invImg = srcImg;
            }

            // make the image smaller
            int maxWidth = info.Int1;
            int maxHeight = info.Int2;
            long maxArea = 100000000;
            // The product is computed in long to avoid int overflow. A 4 by 4 grid of a 4000 by
            // 3000 image is 192 million pixels, so zoom = sqrt(100/192) = 0.72 and the tiles
            // become 2886 by 2165.
            if ((long)maxWidth * invImg.Width * maxHeight * invImg.Height > maxArea)
            {
                double zoomFactor = (float)Math.Sqrt((double)maxArea
                    / ((double)maxWidth * (double)invImg.Width * (double)maxHeight * (double)invImg.Height));
                tempImg = new Resize((int)(zoomFactor * invImg.Width), (int)(zoomFactor * invImg.Height),
                    System.Drawing.Drawing2D.InterpolationMode.Bilinear).Apply(invImg);
                disposeTemp = true;
            }
            else
            {
                tempImg = invImg;
            }

            // create final image
            Bitmap img = MyImage.NewImage(tempImg, tempImg.Width * maxWidth, tempImg.Height * maxHeight);
            Graphics g = Graphics.FromImage(img);

            for (int x = 0; x < maxWidth; x++)
            {
                for (int y = 0; y < maxHeight; y++)
                {
                    neonglow.info.Color1 = info.GetColor1(x, y);

                    // The glow filter is shared by all cells, so Color1 must be set for each cell
                    // before its Apply.
                    Bitmap cloomedImage = neonglow.Apply(tempImg);

                    Rectangle r = new Rectangle(x * cloomedImage.Width, y * cloomedImage.Height, cloomedImage.Width, cloomedImage.Height);
                    if (exportLayers && (!isPreview))
                    {
                        // Layer names count up from 1 through layerInfo.Count. The tile bitmap is
                        // handed to the layer and is not disposed here.
                        layerInfo.Add(new LayerInfo(cloomedImage, LP.Text((int)language, (LanguageItem)378) + " " + (layerInfo.Count + 1).ToString(), r, 0f));
                    }
                    else
                    {
                        g.DrawImage(cloomedImage, r, 0, 0, cloomedImage.Width, cloomedImage.Height, GraphicsUnit.Pixel);
                        Utility.DisposeImage(ref cloomedImage);
                    }
                }
            }
            g.Dispose();
            g = null;

            // These are disposed only when they were created here; otherwise they are the caller's
            // srcImg.
            if (disposeInver)
                Utility.DisposeImage(ref invImg);
            if (disposeTemp)
                Utility.DisposeImage(ref tempImg);

            return img;
        }
    }
}
