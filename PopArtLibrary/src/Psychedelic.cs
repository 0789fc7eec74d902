/*
 * Remaps every colour channel through a 256-entry table built from a sine wave, so brightness
 * bands alternately brighten and darken. Int1 sets how far each level moves, and Int2 sets how
 * many waves span the 0 to 255 range, in tenths. With Bool1 set, only the lightness changes and
 * the source hue and saturation are kept. The table is rebuilt at the start of each Apply.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

using RenleZa;

namespace PopArtLibrary
{
	/// <summary>
	/// Psychedelic effect
	/// </summary>
	public class Psychedelic : Filter
	{
        /// <summary>
        /// Lookup table from input level to output level, filled by UpdateLevels.
        /// </summary>
        private byte[] lvs = new byte[256];

        public override void Init()
        {
	        base.effectType = EffectType.ePopArt_Psychedelic;
            info.Initialize(base.effectType, false, false, true, 
                new IntParameter(LanguageItem.lIntensity, 50, 0, 100, LanguageItem.lStrength),
			    new IntParameter(LanguageItem.lRange, 20, 0, 40, LanguageItem.lWaves),
                null, null,
                new BoolParameter(LanguageItem.lLuminanceOnly, false, LanguageItem.lPreserveColoration, false),
                null, null, null,
                null, null, null, null, null
                );
        }
        #region Clone
        public override IFilter Clone()
        {
            return Clone(new Psychedelic());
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
		    // Presets cycle Int1 through 25, 50 and 75 and raise Int2 by 5 every three entries,
		    // from 10 at index 0 to 40 at index 19.
		    info.Int1 = ((index % 3) + 1) * 25;
            info.Int2 = 5 + ((index / 3) + 1) * 5;
        }
        #endregion

        #region GetParamName
        public override string GetParamName(int language, int index)
        {
		    SetParam(index);
		    return info.TextInt12(language);
        }
        #endregion

		public Psychedelic()
		{
            Init();
		}
		
		public Psychedelic(int amount, int frequency)
		{
            Init();
            info.Int1 = amount;
            info.Int2 = frequency;
		}
		
		public Psychedelic(int amount, int frequency, bool luminanceOnly)
		{
            Init();
            info.Int1 = amount;
            info.Int2 = frequency;
            info.Bool1 = luminanceOnly;
		}

		#region Update

        private void UpdateLevels()
		{
			for(int i=0; i<256; ++i)
			{
                double item = i;

                // Gives Int2 / 10 full sine periods over 0..255, so Int2 = 20 gives two.
                double tmp = Math.Sin(item / 255 * 2 * Math.PI *info.Int2 / 10);
                // A positive sine moves the level toward 255 and a negative one toward 0, by sine
                // times Int1 percent of the remaining distance. For i = 32, Int2 = 20 and Int1 =
                // 50 the sine is about 1, giving about 32 + 223 * 0.5 = 143.5.
                lvs[i] = Utility.Byte(i + (tmp < 0 ? item : 255 - item) * tmp * info.Int1/100);
            }
		}
		#endregion

		unsafe public override Bitmap Apply(Bitmap srcImg)
		{
            // Rebuilding here makes the table reflect the current Int1 and Int2.
            UpdateLevels();
			
			int width = srcImg.Width;
			int height = srcImg.Height;
			
			Bitmap dstImg = (Bitmap)srcImg.Clone();
			BitmapData dstData = Utility.LockBits(dstImg, width, height);
			BitmapData srcData = Utility.LockBits(srcImg, width, height, ImageLockMode.ReadOnly);
			int offset = srcData.Stride - width * 4;
				
			byte* srcP = (byte*)srcData.Scan0.ToPointer();
			byte* dstP = (byte*)dstData.Scan0.ToPointer();
				
			for(int y=0; y<height; ++y)
			{
				for(int x=0; x<width; ++x, srcP+=4, dstP+=4)
				{
					if(info.Bool1)
					{
						ColorSpace.HSL colorHSL = ColorSpace.ColorSpaceConverter.RGB2HSL(srcP[2], srcP[1], srcP[0]);
						
						// Lightness comes from the remapped pixel, while hue and saturation come
						// from the source.
						ColorSpace.HSL hsl = ColorSpace.ColorSpaceConverter.RGB2HSL(lvs[srcP[2]], lvs[srcP[1]], lvs[srcP[0]]);
						
						hsl.H = colorHSL.H;
						hsl.S = colorHSL.S;
						
						RGB color = ColorSpace.ColorSpaceConverter.HSL2RGB(hsl);
						
						dstP[2] = color.Red;
						dstP[1] = color.Green;
						dstP[0] = color.Blue;
					}
					else
					{
						// Each channel is mapped on its own, which can shift hues.
						dstP[2] = lvs[srcP[2]];
						dstP[1] = lvs[srcP[1]];
						dstP[0] = lvs[srcP[0]];
					}
				}
				
				srcP += offset;
				dstP += offset;
			}
						
			Utility.UnlockBits(dstImg, dstData);
			Utility.UnlockBits(srcImg, srcData);
			
			return ApplyBrush(srcImg, dstImg);
		}
	}
}
