/*
 * Draws a sketch over a plain Color1 background. A thresholded copy of the source and a Sobel edge
 * map, each with pure white keyed out, are layered onto it. The source alpha is then copied back
 * before ApplyBrush. Int1 drives both the threshold, at three quarters of its value, and the
 * colour tolerance passed to ReplaceColor.
 */
using System.Drawing;
using System.Drawing.Imaging;

using RenleZa;

namespace PopArtLibrary
{
	public class Sketch : Filter
	{
        #region Init
        public override void Init()
        {
	        base.effectType = EffectType.ePopArt_Sketch;
            info.Initialize(base.effectType, false, false, true,

                new IntParameter[] {
                    new IntParameter(LanguageItem.lThreshold, LanguageItem.lThresholdDescription, false) },
                new ColorParameter[] { 
                    new ColorParameter(Color.White, LanguageItem.lBorderColor) }
                );
        }
        #endregion

        #region Clone
        public override IFilter Clone()
        {
            return Clone(new Sketch());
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
		    // Presets step Int1 from 50 to 145.
		    info.Int1 = 50 + 5 * index;
        }
        #endregion

        #region GetParamName
        public override string GetParamName(int language, int index)
        {
		    SetParam(index);
		    return info.TextInt1(language, 1);
        }
        #endregion
		
		public Sketch()
		{
            Init();
        }
		
		public override Bitmap Apply(Bitmap srcImg)
		{
            int width = srcImg.Width;
            int height = srcImg.Height;

            Bitmap dstImg = MyImage.NewImage(srcImg, width, height, info.Color1);

			Graphics g = Graphics.FromImage(dstImg);
			
			Threshold difference = new Threshold(true);
			// For example, Int1 = 100 gives a threshold of 75.
			difference.info.Int1 = 3 * info.Int1 / 4;
			Bitmap img1 = difference.Apply(srcImg);
			Sobel sobel = new Sobel();
			Bitmap img2 = sobel.Apply(srcImg);
			ReplaceColor replaceColor = new ReplaceColor(Color.White, Color.White, info.Int1, false);
			Bitmap img3 = replaceColor.Apply(img2);
			ImageAttributes attr = new ImageAttributes();
			// Exact white in either layer is skipped, letting the background or the layer beneath
			// show.
			attr.SetColorKey(Color.White, Color.White);
			
			// The source rectangle is one column narrower than the image and is stretched across
			// the full width.
			g.DrawImage(img1, new Rectangle(0, 0, dstImg.Width, dstImg.Height), 0, 0, img2.Width-1, img2.Height, GraphicsUnit.Pixel, attr);
            // The edge layer skips a two-pixel margin at the top and left, leaving those lines
            // from the layers below.
            g.DrawImage(img3, new Rectangle(2, 2, img3.Width - 2, img3.Height - 2), 2, 2, img3.Width - 2, img3.Height - 2, GraphicsUnit.Pixel, attr);

			Utility.DisposeImage(ref img1);
			Utility.DisposeImage(ref img2);
			Utility.DisposeImage(ref img3);
			attr.Dispose();
            attr = null;

			g.Dispose();
            g = null;

            // The result takes its alpha from the source.
            MyImage.CopyAlpha(srcImg, dstImg);

            return ApplyBrush(srcImg, dstImg);
        }
	}
}
