/*
 * Solarize inverts each colour channel of a cloned image wherever that channel lies within the
 * range setting of 128, then hands the source and the changed clone to ApplyBrush. Init registers
 * a single range setting, 0 to 128 with default 64, which Apply reads as the band half-width.
 */
using System.Drawing;
using System.Drawing.Imaging;

using RenleZa;

namespace PopArtLibrary
{
	public class Solarize: Filter
	{
        #region Init
        public override void Init()
        {
	        base.effectType = EffectType.ePopArt_Solarize;
            info.Initialize(base.effectType, true, false, true,

                new IntParameter(LanguageItem.lRange, 64, 0, 128, LanguageItem.lEffect)
                );
        }
        #endregion

        #region Clone
        public override IFilter Clone()
        {
            return Clone(new Solarize());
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
		    // Presets give 14, 20, ..., 128. The last preset equals the maximum range.
		    info.Int1 = 14 + 6 * index;
        }
        #endregion

        #region GetParamName
        public override string GetParamName(int language, int index)
        {
		    SetParam(index);
		    return info.TextInt1(language, 1);
        }
        #endregion
		
        public Solarize()
        {
            Init();
        }

		unsafe public override Bitmap Apply(Bitmap srcImg)
		{
            int value = info.Int1;
			
			int width = srcImg.Width;
			int height = srcImg.Height;
			
			// Only the clone is changed, so the source stays intact for ApplyBrush.
			Bitmap dstImg = (Bitmap)srcImg.Clone();
			BitmapData dstData = Utility.LockBits(dstImg, width, height);
			// Row padding is skipped after each row because the stride can exceed width times
			// four.
			int offset = dstData.Stride - width * 4;
			
			byte* dstP = (byte*)dstData.Scan0.ToPointer();
				
			for(int y=0; y<height; ++y)
			{
				// Bytes 2, 1 and 0 are red, green and blue; byte 3 is never written, so alpha is
				// kept.
				for(int x=0; x<width; ++x, dstP+=4)
				{
					// Each channel is inverted on its own, and only within value of 128. For
					// example, value 64 inverts 64..192, so 100 becomes 155. Value 0 inverts only
					// 128, and value 128 inverts every level.
					if(dstP[2] >= 128 - value && dstP[2] <= 128 + value)
						dstP[2] = (byte)(255 - dstP[2]);
						
					// Each test reads that channel's own value, so one channel's inversion never
					// affects another's.
					if(dstP[1] >= 128 - value && dstP[1] <= 128 + value)
						dstP[1] = (byte)(255 - dstP[1]);
						
					if(dstP[0] >= 128 - value && dstP[0] <= 128 + value)
						dstP[0] = (byte)(255 - dstP[0]);
				}
				dstP += offset;
			}				
			
			// The clone is unlocked before it is handed on.
			Utility.UnlockBits(dstImg, dstData);

            return ApplyBrush(srcImg, dstImg);
        }
	}
}
