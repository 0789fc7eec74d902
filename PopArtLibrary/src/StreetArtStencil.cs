/*
 * Paints a thresholded image onto a brick wall. ApplyEffect fills a background with Color2, lets a
 * private BrickWall draw bricks in Color3 with lightened Color3 mortar, and draws the threshold
 * image centred on it at 90% opacity. In layer export outside preview, it instead keeps the wall
 * in the inherited bgImg field, adds the threshold image as a centred layer and returns null.
 * Presets carry no values of their own: SetParam just rerolls the palette.
 */
using System;
using System.Drawing;
using RenleZa;
using System.Drawing.Imaging;


namespace PopArtLibrary
{
    public class StreetArtStencil : VectorThreshold
    {
        public override void RandomValues()
        {
            info.Color3 = ColorSpace.PMS.RandomColor(rand, true);
            info.Color2 = ColorSpace.PMS.GetLightPopArtColor(rand);
            info.Color1 = ColorSpace.PMS.GetDarkPopArtColor(rand, info.Color2);

            // The palette is weighted: a draw below 10 turns the background white, 10 to 29 makes
            // Color3 equal Color1, 30 to 49 derives a reddish background from Color3, and the
            // remaining half keeps the first picks.
            int iRand = rand.Next(100);
            //back color : white
            if (iRand < 10)
            {
                info.Color2 = Color.White;
                return;
            }
            //draw color == stroke color
            else if (iRand < 30)
            {
                info.Color3 = info.Color1;
                return;
            }
            //Red color
            else if (iRand < 50)
            {
                // Red is boosted by 7/4 and green and blue by 3/2, capped at 255, so (160,32,0)
                // gives (255,48,0); Color1 is then picked again to suit the new background.
                info.Color2 = Color.FromArgb(Math.Min(255, info.Color3.R * 7 / 4), 
                    Math.Min(255, info.Color3.G * 3 / 2), Math.Min(255, info.Color3.B * 3 / 2));
                info.Color1 = ColorSpace.PMS.GetDarkPopArtColor(rand, info.Color2);
            }
        }

        public override IFilter Clone()
        {
            return base.Clone(new StreetArtStencil());
        }

        /// <summary>
        /// Returns number of params 
        /// </summary>
        public override int GetParamCount() { return 24; }

        /// <summary>
        /// Set param to info
        /// </summary>
        public override void SetParam(int index)
        {
            RandomValues();        
        }

        /// <summary>
        /// Return param name
        /// </summary>
        public override string GetParamName(int language, int index)
        {            
            // The name ignores index, matching SetParam, which gives every preset a fresh random
            // palette.
            return info.TextInt2(language, 1, 3);
        }        

        BrickWall brickWall = new BrickWall();

        public StreetArtStencil() : base(EffectType.ESTREET_ART_STENCIL)
        {            
            effectType = EffectType.ESTREET_ART_STENCIL;

            // InitParams is called after the base constructor and again after base.Init, so these
            // slots replace whatever the base set there.
            InitParams();
        }

        public override void Init()
        {
            base.Init();
            InitParams();
        }

        private void InitParams()
        {
            info.intPar[2] = new IntParameter(LP.Size, 20, 1, 200, LP.TilesToolTip);
            info.boolPar[2] = new BoolParameter(LP.RedGreen, false, LP.RandomColorsToolTip);
            info.colorPar[0] = new ColorParameter(LP.Draw, Color.FromArgb(0, 32, 64), LP.LineColorToolTip);
            info.colorPar[1] = new ColorParameter(LP.Blueprint, Color.FromArgb(0, 192, 255), LP.BlueprintToolTip);
            info.colorPar[2] = new ColorParameter(LP.Color, Color.FromArgb(160, 32, 0), LP.BrickColorToolTip);
            info.listPar[0] = new ListParameter(LP.RenderingMode, 41, 0, 42, LP.RenderOptions, "");
        }

        public override Bitmap ApplyEffect(Bitmap srcImg, Bitmap thresholdImg, int language)
        {
            layerInfo.Clear();

            //Evil house painted on wall
            Bitmap bgImg = MyImage.NewImage(thresholdImg, info.Color2);
            // Mortar is Color3 scaled by 3/2 and capped at 255, so (160,32,0) becomes (240,48,0).
            Color colorFrame = Color.FromArgb(Math.Min(255, info.Color3.R * 3 / 2), 
                Math.Min(255, info.Color3.G * 3 / 2), Math.Min(255, info.Color3.B * 3 / 2));

            // Int3 of this filter becomes the wall's row count, with colour variation fixed at
            // 15%.
            brickWall.info.Int1 = info.Int3;
            brickWall.info.Int3 = 15;
            brickWall.info.Color1 = info.Color3;
            brickWall.info.Color2 = colorFrame;
            brickWall.info.Bool2 = info.Bool3;
            brickWall.SetBrushIndex(info.List1);
            brickWall.Apply(ref bgImg);                                            

            //Draw image
            int iOpacity = 90;
            
            using (Graphics g = Graphics.FromImage(bgImg))
            {
                ImageAttributes attr = MyGraphics.GetImageAttributes(iOpacity);

                if (exportLayers && !isPreview)
                {
                    this.bgImg = bgImg;
                    // The offsets centre the threshold image; they are 0 when both bitmaps have
                    // the same size.
                    layerInfo.Add(new LayerInfo((Bitmap)thresholdImg.Clone(),
                        LP.Text(language, LP.House), (bgImg.Width - thresholdImg.Width) / 2,
                            (bgImg.Height - thresholdImg.Height) / 2, 0, iOpacity));
                    return null;
                }
                else
                {
                    g.DrawImage(thresholdImg, new Rectangle((bgImg.Width - thresholdImg.Width) / 2, (bgImg.Height - thresholdImg.Height) / 2,
                            thresholdImg.Width, thresholdImg.Height), 0, 0, thresholdImg.Width, thresholdImg.Height, GraphicsUnit.Pixel, attr);                
                }
            }

            return bgImg;
        }
    }
}
