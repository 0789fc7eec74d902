/*
 * Replaces the image with an n-by-n grid of shrunken copies of itself, where n is Int1 limited to
 * the shorter side. The source is scaled down to one cell, and a canvas the size of the whole grid
 * is made from the source. Every cell of the canvas is then overdrawn with the small copy, and
 * Int2 is stored as the opacity before the result goes through ApplyBrush.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

using RenleZa;

namespace PopArtLibrary
{
    public class PhotoMosaicSimple : Filter
    {
        #region Init
        public override void Init()
        {
	    base.effectType = EffectType.ePopArt_PhotoMosaic;

            info.Initialize(base.effectType, false, false, true,

               new IntParameter(LanguageItem.lTileCount, 20, 2, 100, LanguageItem.lCount),
               new IntParameter(LanguageItem.lOpacity, 50, 0, 100, LanguageItem.lOpacityDescription));
        }
        #endregion

        #region Clone
        public override IFilter Clone()
        {
            return Clone(new PhotoMosaicSimple());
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
		    // Presets run from 2 to 21 tiles per side at 50 percent opacity.
		    info.Int1 = 2 + index; 
            info.Int2 = 50;
        }
        #endregion

        #region GetParamName
        public override string GetParamName(int language, int index)
        {
		    SetParam(index);
		    return info.TextInt1(language, 1);
        }
        #endregion

        public PhotoMosaicSimple()
        {
            Init();
        }

        public override System.Drawing.Bitmap Apply(System.Drawing.Bitmap srcImg)
        {
            int n = System.Math.Min(info.Int1, System.Math.Min(srcImg.Width, srcImg.Height));
            // Copied on every call, so the opacity always matches the current Int2.
            info.Opacity = info.Int2;

            // Integer division. For example, 1000x750 with n = 20 gives 50x37 tiles over a
            // 1000x740 area. n is at most the shorter side, so a tile is never 0 wide.
            int w = srcImg.Width / n;
            int h = srcImg.Height / n;

            Bitmap imgSmall = new Resize(w, h).Apply(srcImg);
            Bitmap imgLarge;
            // When the grid fits exactly, a plain clone avoids a resize; otherwise the canvas is
            // n*w by n*h, which can be smaller than the source.
            if (n * w == srcImg.Width && n * h == srcImg.Height)
                imgLarge = (Bitmap)srcImg.Clone();
            else imgLarge = new Resize(n * w, n * h).Apply(srcImg);

            Graphics g = Graphics.FromImage(imgLarge);
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
            // The cells cover the whole canvas, so none of the resized source stays visible.
            for (int i = 0; i < n; ++i)
                for (int j = 0; j < n; ++j)
                    g.DrawImage(imgSmall, new Rectangle(i * w, j * h, w, h), 0, 0, w, h, GraphicsUnit.Pixel);
           
            g.Dispose();
            g = null;

            return ApplyBrush(srcImg, imgLarge); 
        }
    }
}
