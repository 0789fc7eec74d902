/*
 * Picks one crack overlay image by the list parameter, loads it once and caches it per index. It
 * tones the source through the RedGreenBlue, BrightnessContrast and HSLCorrection filters and
 * stretches the crack over the whole result, sharpens that result, and hands it to ApplyBrush
 * together with the original.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using RenleZa;

namespace PopArtLibrary
{
    public class PaintingOnCrackedWall : Filter
    {
        public override void Init()
        {
            effectType = EffectType.PaintingOnCrackedWall;
            info.Initialize(effectType, true, false, false, new ListParameter[1] { 
                new ListParameter(LanguageItem.NORMAL_N_6, 0, 0, MySettings.CRACK_COUNT-1, LanguageItem.HIDDEN, "") 
            });
        }
        
        public override IFilter Clone()
        {
			return Clone(new PaintingOnCrackedWall());
		}
		
		/// <summary>
		/// Caches indexed like MySettings.CRACK_FILES and filled lazily by Apply, so each crack
		/// file is loaded and processed at most once per filter instance; rotated copies are cached
		/// separately.
		/// </summary>
		Bitmap[] crackImg = new Bitmap[MySettings.CRACK_COUNT];
        Bitmap[] crackImg_rotated = new Bitmap[MySettings.CRACK_COUNT];
        TransparencyFromColor transparencyFromColor = new TransparencyFromColor();
        RedGreenBlue redGreenBlue = new RedGreenBlue();
        BrightnessContrast brightnessContrast = new BrightnessContrast();
        HSLCorrection hslCorrection = new HSLCorrection();
        UnsharpMask unsharpMask = new UnsharpMask(EffectType.UnsharpMask);
		
		public PaintingOnCrackedWall(){Init();}
		
        public override int GetParamCount()
        {
            return MySettings.CRACK_COUNT;
        }
        public override int GetParamMainIndex()
        {
            return 1;
        }
        public override void SetParam(int index)
        {
            info.List1 = index;
        }
        /// <summary>
        /// SetParam is called first so the returned name describes the given index; info.List1
        /// keeps that index afterwards.
        /// </summary>
        public override string GetParamName(int language, int index)
        {
            SetParam(index);
            return info.TextList1(language);
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            // Clamping keeps a stored List1 outside the crack range from indexing past the arrays,
            // e.g. -1 becomes 0.
            int crackIndex = Utility.Clamp(info.List1, 0, MySettings.CRACK_COUNT-1);
            if (crackImg[crackIndex] == null)
            {
                // TransparencyFromColor is run on the cached bitmap itself, so later calls reuse
                // the already processed overlay; a failed load leaves the slot null and is retried
                // on the next call.
                crackImg[crackIndex] = MyImage.FromFile(FullPath(MySettings.CRACK_PATH + MySettings.CRACK_FILES[crackIndex]));
                if (crackImg[crackIndex] != null)
                {
                    transparencyFromColor.info.Bool2 = true;
                    transparencyFromColor.Apply(ref crackImg[crackIndex]);
                }
            }
            if (crackImg[crackIndex] == null)
            {
                // A clone rather than srcImg is returned, so the caller always owns a separate
                // bitmap.
                return (Bitmap)srcImg.Clone();
            }

            redGreenBlue.info.Int1 = 5;
            redGreenBlue.info.Int2 = 0;
            redGreenBlue.info.Int3 = -20;
            // RedGreenBlue returns a new bitmap while the next filters change newIm in place by
            // ref, so srcImg stays unchanged for ApplyBrush.
            Bitmap newIm = redGreenBlue.Apply(srcImg);

            brightnessContrast.info.Int1 = 5;
            brightnessContrast.info.Int2 = 140;
            brightnessContrast.Apply(ref newIm);

            hslCorrection.info.Int1 = 0;
            hslCorrection.info.Int2 = 10;
            hslCorrection.info.Int3 = 0;
            hslCorrection.Apply(ref newIm);

            Graphics g = Graphics.FromImage(newIm);
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;			
            // Only a landscape crack over a portrait image is turned, e.g. a 1200x800 crack on a
            // 600x900 image is drawn as 800x1200 and then scaled; every other pairing is stretched
            // unrotated, whatever the distortion.
            if (crackImg[crackIndex].Width > crackImg[crackIndex].Height && newIm.Width < newIm.Height)
            {
                if (crackImg_rotated[crackIndex] == null)
                {
                    crackImg_rotated[crackIndex] = (Bitmap)crackImg[crackIndex].Clone();
                    crackImg_rotated[crackIndex].RotateFlip(RotateFlipType.Rotate90FlipNone);
                }
                g.DrawImage(crackImg_rotated[crackIndex], new Rectangle(0, 0, newIm.Width, newIm.Height), 0, 0, crackImg_rotated[crackIndex].Width, crackImg_rotated[crackIndex].Height, GraphicsUnit.Pixel);
            }
            else
            {
                g.DrawImage(crackImg[crackIndex], new Rectangle(0, 0, newIm.Width, newIm.Height), 0, 0, crackImg[crackIndex].Width, crackImg[crackIndex].Height, GraphicsUnit.Pixel);
            }
            g.Dispose();
            g = null;

            // Sharpening follows the overlay so the crack lines are sharpened along with the
            // photo.
            unsharpMask.info.Int1 = 5;
            unsharpMask.info.Int2 = 5;
            unsharpMask.info.Int3 = 0;
            unsharpMask.info.Bool1 = false;
            unsharpMask.Apply(ref newIm);

            return ApplyBrush(srcImg, newIm);
        }
    }
}
