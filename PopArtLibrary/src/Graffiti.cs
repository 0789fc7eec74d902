/*
 * Produces a posterized, edge-sharpened version of the image. It posterizes the source,
 * grayscaling it first when Bool2 is set, then blurs that result, and then pushes each posterized
 * pixel away from its blurred value by an amount set by Int2. Int1 sets the posterize level count
 * and Int3 the blur. When Bool1 is set, the posterized hue and saturation are kept and only the
 * lightness comes from the sharpened pixel. The presets change Int1 alone, and the finished bitmap
 * goes through ApplyBrush together with the source.
 */
using System.Drawing;
using System.Drawing.Imaging;

using RenleZa;

namespace PopArtLibrary
{
    public class Graffiti : Filter
    {
        #region Init
        public override void Init()
        {
	    base.effectType = EffectType.ePopArt_Graffiti;
            info.Initialize(base.effectType, false, false, true,

                new IntParameter(LanguageItem.lSoft, 80, 1, 128, LanguageItem.lClosingValue),
                new IntParameter(LanguageItem.lIntensity, 60, 0, 100, LanguageItem.lStrength),
                new IntParameter(LanguageItem.lRange, 140, 5, 200, LanguageItem.lFontSize),
                null,
                new BoolParameter(LanguageItem.lRGBOnly, false, LanguageItem.lRGBOnlyDescription),
                new BoolParameter(LanguageItem.lWhiteParts, false, LanguageItem.lSlightRomanticism),
                null, null,
                null, null, null, null, null
                );
        }
        #endregion

        #region RandomValues
        public override void RandomValues()
        {
            // Each setting gets its own random draw; Bool2 is set only when a draw bounded by 100
            // comes out under 25.
            info.Int1 = Utility.Rand(rand, 1, 128);
            info.Int2 = Utility.Rand(rand, 101);
            info.Int3 = Utility.Rand(rand, 5, 196);

            info.Bool1 = Utility.Rand(rand, 2) == 0;
            info.Bool2 = Utility.Rand(rand, 100) < 25;
        }
        #endregion

        #region Clone
        public override IFilter Clone()
        {
            return Clone(new Graffiti());
        }
        #endregion

        #region GetParamCount
        public override int GetParamCount()
        {
            return 20;
        }
        #endregion

        #region SetParam
        public override void SetParam(int index)
        {
		    // Presets step Int1 by five: index 0 gives 5 and index 19 gives 100, covering the 20
		    // entries reported by GetParamCount.
		    info.Int1 = 5 + 5 * index;
        }
        #endregion

        #region GetParamName
        public override string GetParamName(int language, int index)
        {
		    // Writes the preset into info before formatting, so naming a preset also changes the
		    // current Int1.
		    SetParam(index);
		    return info.TextInt1(language, 1);
        }
        #endregion

        public Graffiti()
        {
            Init();
        }

        #region Apply
        public unsafe override System.Drawing.Bitmap Apply(System.Drawing.Bitmap srcImg)
        {
            Posterize posterize = new Posterize(info.Int1);

            Bitmap posterizeImg;

            if (info.Bool2)
            {
                Grayscale grayscale = new Grayscale();
                Bitmap tmpImg = grayscale.Apply(srcImg);
                posterizeImg = posterize.Apply(tmpImg);
                // The grayscale copy is only an intermediate and is released as soon as the
                // posterized image exists.
                Utility.DisposeImage(ref tmpImg);
            }
            else posterizeImg = posterize.Apply(srcImg);

            GaussianBlur gaussianBlur = new GaussianBlur(info.Int3);
            Bitmap gaussianBlurImg = gaussianBlur.Apply(posterizeImg);

            int width = srcImg.Width;
            int height = srcImg.Height;

            Bitmap dstImg = (Bitmap)srcImg.Clone();
            BitmapData dstData = Utility.LockBits(dstImg, width, height);

            BitmapData gaussianBlurData = gaussianBlurImg.LockBits(new Rectangle(0, 0, width, height),
                ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            BitmapData posterizeData = posterizeImg.LockBits(new Rectangle(0, 0, width, height),
               ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

            // Row padding is read from the posterized buffer and added to all three pointers at
            // the end of every row.
            int offset = posterizeData.Stride - width * 4;

            int intensity = info.Int2;

            byte* gaussianP = (byte*)gaussianBlurData.Scan0.ToPointer();
            byte* posterizeP = (byte*)posterizeData.Scan0.ToPointer();
            byte* dstP = (byte*)dstData.Scan0.ToPointer();
            byte rComponent, gComponent, bComponent;

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++, posterizeP += 4, gaussianP += 4, dstP += 4)
                {
                    // Unsharp-style mix: with intensity 60, posterized 200 and blurred 180 the sum
                    // is (70*200 - 60*180)/10 = 320, which clamps to 255; where the two inputs
                    // match, the result equals the posterized value.
                    rComponent = Utility.ClampToByte(((intensity + 10) * posterizeP[2] - intensity * gaussianP[2]) / 10);
                    gComponent = Utility.ClampToByte(((intensity + 10) * posterizeP[1] - intensity * gaussianP[1]) / 10);
                    bComponent = Utility.ClampToByte(((intensity + 10) * posterizeP[0] - intensity * gaussianP[0]) / 10);
                    if (info.Bool1)
                    {
                        ColorSpace.HSL posterizeHSL = ColorSpace.ColorSpaceConverter.RGB2HSL(posterizeP[2], posterizeP[1], posterizeP[0]);
                        // Only lightness is taken from the sharpened pixel, so the flat posterized
                        // hue and saturation survive.
                        posterizeHSL.L = ColorSpace.ColorSpaceConverter.RGB2HSL(rComponent, gComponent, bComponent).L;

                        RGB color = ColorSpace.ColorSpaceConverter.HSL2RGB(posterizeHSL);
                        dstP[2] = color.Red;
                        dstP[1] = color.Green;
                        dstP[0] = color.Blue;
                    }
                    else {
                        dstP[2] = rComponent;
                        dstP[1] = gComponent;
                        dstP[0] = bComponent;
                    }
                }
                posterizeP += offset;
                gaussianP += offset;
                dstP += offset;
            }

            // All three buffers are unlocked before the intermediate bitmaps are disposed.
            gaussianBlurImg.UnlockBits(gaussianBlurData);
            Utility.UnlockBits(dstImg, dstData);
            posterizeImg.UnlockBits(posterizeData);

            Utility.DisposeImage(ref gaussianBlurImg);
            Utility.DisposeImage(ref posterizeImg);

            return ApplyBrush(srcImg, dstImg);
        }
        #endregion
    }
}
