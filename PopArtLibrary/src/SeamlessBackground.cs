/*
 * Builds a tiled wallpaper. The source is scaled down and made into a seamless tile by a
 * SeamlessTile filter, using this filter's horizontal and vertical spacing percentages. The tile
 * is then repeated Int3 times across and Int4 times down on a new canvas.
 */
using System.Drawing;
using RenleZa;
using System.Drawing.Drawing2D;

namespace PopArtLibrary
{
    public class SeamlessBackground : Filter
    {
        /// <summary>
        /// Helper filter whose Int1 and Int2 are overwritten from this filter's spacing settings on
        /// each Apply.
        /// </summary>
        SeamlessTile seamlessTile = new SeamlessTile();

        /// <summary>
        /// 初始化
        /// </summary>
        public override void Init()
        {
            effectType = EffectType.特效_接縫背景;
            info.Initialize(effectType, false, false, true,
                new IntParameter(LanguageItem.貼圖_背景右左_間隔x__間距大小___px, 20, 0, 50, LanguageItem.貼圖_背景右左_間隔說明, "%"),
                new IntParameter(LanguageItem.貼圖_背景上下_間隔y__間距大小___px, 20, 0, 50, LanguageItem.貼圖_背景上下_間隔說明, "%"),
                new IntParameter(LanguageItem.貼圖_貼圖數量x__複製數量, 4, 1, 100, LanguageItem._x, ""),
                new IntParameter(LanguageItem.貼圖_貼圖數量y__複製數量, 4, 1, 100, LanguageItem._y, ""));
        }

        public SeamlessBackground()
        {
            Init();
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            int sw = srcImg.Width;
            int sh = srcImg.Height;
            int width;
            int height;

            int widthMosaic = info.Int3;
            int heightMosaic = info.Int4;

            seamlessTile.info.Int1 = info.Int1;
            seamlessTile.info.Int2 = info.Int2;

            // The scale 2/(x+y) equals 1/n when both counts are n, so the mosaic stays near the
            // source size: 1000×800 with 4×4 gives 250×200 tiles.
            Bitmap bmpTemp = new Resize(2 * sw / (widthMosaic + heightMosaic), 2 * sh / (widthMosaic + heightMosaic), InterpolationMode.Bicubic).Apply(srcImg);

            // The canvas size below is taken from the tile this returns, not from bmpTemp, so the
            // grid fits whatever size the tile comes back at.
            Bitmap temp = seamlessTile.Apply(bmpTemp);

            Utility.DisposeImage(ref bmpTemp);

            width = temp.Width;
            height = temp.Height;

            // With unequal counts, the output no longer matches the source shape. If the tile
            // keeps its size, 1000×800 with 2 across and 6 down gives 250×200 tiles on a 500×1200
            // canvas.
            Bitmap result = MyImage.NewImage(srcImg, widthMosaic * width, heightMosaic * height);
            Graphics g = Graphics.FromImage(result);
            g.SmoothingMode = SmoothingMode.None;

            for (int i = 0; i < widthMosaic; i++)
            {
                for (int j = 0; j < heightMosaic; j++)
                {
                    g.DrawImage(temp, i * width, j * height, width, height);
                }
            }

            Utility.DisposeImage(ref temp);

            return ApplyBrush(srcImg, result);
        }

        public override IFilter Clone()
        {
            return base.Clone(new SeamlessBackground());
        }

        public override int GetParamCount()
        {
            return 3 * 4;
        }

        /// <summary>
        /// Preset n gives an (n + 1)×(n + 1) grid with 20% spacing, so the twelve presets run from
        /// 1×1 to 12×12.
        /// </summary>
        public override void SetParam(int index)
        {
            info.Int1 = 20;
            info.Int2 = 20;
            info.Int3 = info.Int4 = 1 + index;
        }

        public override string GetParamName(int language, int index)
        {
            // SetParam writes into info, so naming a preset also selects it.
            SetParam(index);
            return info.TextInt2(language, 3, 4);
        }
    }
}
