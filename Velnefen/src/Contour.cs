using System.Drawing;
using System.Drawing.Drawing2D;
using RenleZa;

namespace RenleZa
{
	/// <summary>
	/// Contour filter.
	/// </summary>
	public class Contour : Filter
	{
		/// <summary>
		/// Outline image.
		/// </summary>
        private Bitmap outlineImg;
		
		/// <summary>
		/// Spread.
		/// </summary>
        private int spread = 36;
		
		/// <summary>
		/// Indicate whether outline changed.
		/// </summary>
		public bool outlineChanged = true;
		
		/// <summary>
		/// Contruction function.
		/// </summary>
		public Contour()
		{
			Init();
		}
		
		/// <summary>
		/// Contruction function.
		/// </summary>
		public Contour(int radius, int spread, System.Drawing.Color color1, System.Drawing.Color color2)
		{
		   	Init();
		   	info.Int1 = radius;
		   	this.spread = spread;
		   	info.Color1 = color1;
		   	info.Color2 = color2;
		}
		
		/// <summary>
		/// Contruction function.
		/// </summary>
		public Contour(System.Drawing.Color color1, System.Drawing.Color color2)
		{
		   	Init();
		   	info.Color1 = color1;
		   	info.Color2 = color2;
		}
		
		/// <summary>
		/// Initialize.
		/// </summary>
        public override void Init()
        {
        	effectType = EffectType.Contour;
        	this.info = new FilterInfo(effectType, false, false, true,
        	                           new IntParameter(LanguageItem.Radius, 4, 1, 20, LanguageItem.Outline_Radius),
        	                           new IntParameter(LanguageItem.Soft, 50, 0, 80, LanguageItem.Soft_Intro),
        	                           null, null,
        	                           new ColorParameter(LanguageItem.Outline_Color, System.Drawing.Color.Navy, LanguageItem.Edge_Color_Intro),
        	                           new ColorParameter(LanguageItem.Edge_Color, System.Drawing.Color.Yellow, LanguageItem.Fill_Color_Intro));
        }
        
        /// <summary>
        /// To creat a new filter.
        /// </summary>
        /// <returns></returns>
        public override IFilter Clone()
        {
            return this.info.Clone(new Contour());
        }
        
        /// <summary>
		/// Dispose.
		/// </summary>
        public override void Dispose()
        {
            Utility.DisposeImage(ref outlineImg);
        }
		
		/// <summary>
		/// Get parameter count.
		/// </summary>
		/// <returns></returns>
		public override int GetParamCount()
		{
            return 20;
		}
		
		/// <summary>
		/// Set parameter with the index.
		/// </summary>
		/// <param name="index"></param>
		public override void SetParam(int index)
		{
           // Twenty presets pair radius 1 to 10 with softness 30 for even indexes and 60 for odd
           // ones. For example, index 7 gives radius 4 and softness 60.
           info.Int1 = 1 + index / 2;
           info.Int2 = index % 2 == 0 ? 30 : 60;
		}
		
		/// <summary>
		/// Get parameter name.
		/// </summary>
		/// <param name="language"></param>
		/// <param name="index"></param>
		/// <returns></returns>
		public override string GetParamName(int language, int index)
		{
			// This overwrites the live radius and softness with the preset for the index, so the
			// filter keeps that preset after the name is read.
			this.SetParam(index);
            return info.Text12(language);
		}
		
		/// <summary>
		/// Implement the filter.
		/// </summary>
		/// <param name="srcImg">The source image.</param>
		/// <returns></returns>
		public override Bitmap Apply(Bitmap srcImg)
		{
            // The outline image is cached across calls and rebuilt only when it is missing or the
            // outline flag is set.
            if (outlineImg == null || outlineChanged)
            {
                Utility.DisposeImage(ref outlineImg);

                Outline myOutline = new Outline();
                myOutline.info.Int1 = info.Int1;
                // The spread passed to the outline grows with the radius. The defaults of radius 4
                // and spread 36 give 40.
                myOutline.info.Int2 = spread + info.Int1;
                outlineImg = myOutline.Apply(srcImg);

            }
            // The flag is set back to true after every call, so the next call rebuilds the outline
            // unless a caller clears the flag first.
            outlineChanged = true;

            // Threshold level is 175 plus the softness value, so the default of 50 gives 225 and
            // the maximum of 80 gives 255. The cast to byte wraps if the softness goes above 80.
            Threshold myThreshold = new Threshold((byte)(175 + info.Int2), 255, info.Color2, info.Color1);
			Bitmap bluredImg = myThreshold.Apply(outlineImg);				

			return ApplyBrush(srcImg, bluredImg);
		}

	}
}
