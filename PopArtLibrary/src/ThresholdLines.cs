/*
 * Combines a threshold image with a Color2 background and grid lines. It extends VectorThreshold
 * and replaces the pencil size and the two colour parameters after each base initialization.
 * ApplyEffect normally returns the flattened result. When exporting layers outside preview, it
 * instead stores the background in bgImg, records the drawing as a layer and returns null.
 */
using System.Drawing;

using RenleZa;

namespace PopArtLibrary
{
    public class ThresholdLines: VectorThreshold
    {
        #region RandomValues

        public override void RandomValues()
        {
            // Random values pair a dark drawing colour with any background colour.
            info.Color1 = ColorSpace.PMS.GetDarkColor(rand);
            info.Color2 = ColorSpace.PMS.RandomColor(rand, false);
        }
        #endregion

        #region Clone
        public override IFilter Clone()
        {
            return Clone(new ThresholdLines());
        }
        #endregion

        #region GetParamCount
        public override int GetParamCount()
        {
            return 20;
        }
        #endregion
        public override int GetParamMainIndex()
        {
            // Index 9 is the main preset, which SetParam turns into Int1 = 95.
            return 9;
        }

        #region SetParam
        public override void SetParam(int index)
        {
		    // Every preset draws new colours as well, so naming presets through GetParamName also
		    // replaces Color1 and Color2.
		    info.Int1 = 50 + 5 * index;
            info.Bool1 = true;
            info.Color1 = ColorSpace.PMS.GetDarkColor(rand);
            info.Color2 = ColorSpace.PMS.RandomColor(rand, false);
        }
        #endregion

        #region GetParamName
        public override string GetParamName(int language, int index)
        {
            // Applies the preset first, so the text shows its threshold.
            SetParam(index);
            return info.TextInt1(language, 1);
        }
        #endregion

        public ThresholdLines()
            : base(EffectType.ePopArt_ThresholdLines)
        {
            base.effectType = EffectType.ePopArt_ThresholdLines;  
            InitParams();
        }
        public override void Init()
        {
            base.Init();
            // Runs after base.Init so the replaced parameters survive a reset.
            InitParams();
        }
        private void InitParams()
        {
            info.intPar[2] = new IntParameter(LanguageItem.lPencil, 3, 1, 50, LanguageItem.lPencilSize, "px");
            info.colorPar[0] = new ColorParameter(LanguageItem.lColor, Color.Black, LanguageItem.lColorDescription);
            info.colorPar[1] = new ColorParameter(LanguageItem.lBackgroundColor, Color.White, LanguageItem.lBackgroundColorDescription);
        }

        public override Bitmap ApplyEffect(Bitmap srcImg, Bitmap thresholdImg, int language)
        {
            // Cleared on every call, so only this call's layer is listed.
            layerInfo.Clear();

            Bitmap dstImg = MyImage.NewImage(thresholdImg, info.Color2);

            if (exportLayers && !isPreview)
            {
                // In layer mode the Color2 canvas becomes the background layer and the drawing
                // starts from a copy of the threshold image.
                bgImg = dstImg;
                dstImg = (Bitmap)thresholdImg.Clone();
            }
            else
            {
                using (Graphics g = Graphics.FromImage(dstImg))
                {
                    g.DrawImage(thresholdImg, new Rectangle(0, 0, dstImg.Width, dstImg.Height),
                        0, 0, thresholdImg.Width, thresholdImg.Height, GraphicsUnit.Pixel);
                }
            }

            // Grid lines use Int3 and the background colour.
            GridLines gridLines = new GridLines(info.Int3, info.Color2);
            gridLines.Apply(ref dstImg);

            MyImage.CopyAlpha(srcImg, dstImg);


            if (exportLayers && !isPreview)
            {
                // In layer mode the threshold image's alpha replaces the source alpha just copied.
                MyImage.CopyAlpha(thresholdImg, dstImg);
                layerInfo.Add(new LayerInfo(dstImg, LP.Text(language, LanguageItem.lDrawing), 100));
                // In layer mode the result lives in layerInfo and bgImg rather than in the return
                // value.
                return null;
            }
            else
            {
                return dstImg;
            }
        }
    }
}
