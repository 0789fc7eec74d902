/*
 * Makes the source look painted on a cracked wall. The picture is tinted through the RGB,
 * brightness/contrast and HSL helpers, a crack overlay is stretched across it, and the result is
 * sharpened by the unsharp mask and merged with the source by ApplyBrush. Crack overlays are
 * loaded lazily per index, have their background made transparent once, and stay cached in the
 * instance arrays for later calls.
 */
using System.Drawing;
using RenleZa;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace PopArtLibrary
{
    public class PaintingOnCrackedWall : Filter
    {
        /// <summary>
        /// These caches are indexed like CRACK_FILES; the rotated array gets a 90-degree copy only
        /// when a landscape crack meets a portrait image.
        /// </summary>
        private Bitmap[] crackImg = new Bitmap[MySettings.CRACK_COUNT];
        private Bitmap[] crackImg_rotated = new Bitmap[MySettings.CRACK_COUNT];

        TransparencyFromColor transparencyFromColor = new TransparencyFromColor();
        RedGreenBlue redGreenBlue = new RedGreenBlue();        
        BrightnessContrast brightnessContrast = new BrightnessContrast();
        HSLCorrection hslCorrection = new HSLCorrection();
        UnsharpMask unsharpMask = new UnsharpMask(EffectType.ESHARPEN);

        public override void Init()
        {
            effectType = EffectType.EPAINTING_ON_CRACKED_WALL;

            info.Initialize(effectType, true, false, false, new ListParameter[] { new ListParameter(
                LP.CRACK, 0, 0, MySettings.CRACK_COUNT - 1, LP.RectFrame, "") });
        }             

        public PaintingOnCrackedWall()
        {
            Init();
        }

        public override IFilter Clone()
        { 
            return base.Clone(new PaintingOnCrackedWall());
        }


        /// <summary>
        /// Returns number of params 
        /// </summary>
        public override int GetParamCount() { return MySettings.CRACK_COUNT; }

        /// <summary>
        /// Return index of main param index (param for recalculation)
        /// </summary>
        public override int GetParamMainIndex() { return 1; }

        /// <summary>
        /// Set param to info
        /// </summary>
        public override void SetParam(int index)
        {            
            // Each preset is simply one crack index, so GetParamCount equals CRACK_COUNT and
            // naming a preset also selects it.
            info.List1 = index;
        }

        /// <summary>
        /// Return param name
        /// </summary>
        public override string GetParamName(int language, int index)
        {
            SetParam(index);

            return info.TextList1(language);
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            // Clamping keeps an out-of-range list value inside both caches and CRACK_FILES.
            int crackIndex = Utility.Clamp(info.List1, 0, MySettings.CRACK_COUNT - 1);

            //load crack image
            if (crackImg[crackIndex] == null)
            {
                // A failed load leaves the slot null, so the next Apply tries the file again.
                crackImg[crackIndex] = MyImage.FromFile(FullPath(
                    MySettings.CRACK_PATH + MySettings.CRACK_FILES[crackIndex]));

                //remove background
                if (crackImg[crackIndex] != null)
                {
                    transparencyFromColor.info.Bool2 = true;
                    transparencyFromColor.Apply(ref crackImg[crackIndex]);
                }
            }

            // Without an overlay the effect is skipped, and a clone is returned instead of srcImg
            // itself.
            if (crackImg[crackIndex] == null)
                return (Bitmap)srcImg.Clone();

            

            //RedGreen => red filter
            redGreenBlue.info.Int1 = 5;
            redGreenBlue.info.Int2 = 0;
            redGreenBlue.info.Int3 = -20;
            // The tinted result becomes bgImg, which the later helpers change in place through
            // ref.
            Bitmap bgImg = redGreenBlue.Apply(srcImg);

            //Brightness contrast
            brightnessContrast.info.Int1 = 5;
            brightnessContrast.info.Int2 = 140;
            brightnessContrast.Apply(ref bgImg);

            //HSL => soft red
            hslCorrection.info.Int1 = 0;
            hslCorrection.info.Int2 = 10;
            hslCorrection.info.Int3 = 0;
            hslCorrection.Apply(ref bgImg);
           

            //Draw Image
            Graphics g = Graphics.FromImage(bgImg);
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;

            // Only a landscape crack over a portrait image is turned; a portrait crack on a
            // landscape image is not. Either way the crack is stretched to the full bitmap without
            // keeping its aspect ratio.
            if (crackImg[crackIndex].Width > crackImg[crackIndex].Height &&
                bgImg.Width < bgImg.Height)
            {
                if(crackImg_rotated[crackIndex] == null)
                {
                    // The turned copy is kept separate, so the unrotated cache still serves
                    // landscape targets.
                    crackImg_rotated[crackIndex] = (Bitmap)crackImg[crackIndex].Clone();
                    crackImg_rotated[crackIndex].RotateFlip(RotateFlipType.Rotate90FlipNone);
                }

                g.DrawImage(crackImg_rotated[crackIndex], new Rectangle(0, 0, bgImg.Width, bgImg.Height),
                    0, 0, crackImg_rotated[crackIndex].Width, crackImg_rotated[crackIndex].Height, GraphicsUnit.Pixel);                
            }
            else
            {
                g.DrawImage(crackImg[crackIndex], new Rectangle(0, 0, bgImg.Width, bgImg.Height),
                    0, 0, crackImg[crackIndex].Width, crackImg[crackIndex].Height, GraphicsUnit.Pixel);
            }

            g.Dispose();
            g = null;

            //USM
            unsharpMask.info.Int1 = 5;
            unsharpMask.info.Int2 = 5;
            unsharpMask.info.Int3 = 0;
            unsharpMask.info.Bool1 = false;
            unsharpMask.Apply(ref bgImg);

            return base.ApplyBrush(srcImg, bgImg);
        }
    }
}
