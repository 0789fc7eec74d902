/*
 * Ages a photo: adds noise, turns it grey, tints it with per-channel shifts, optionally scatters
 * small translucent spots sampled from the image, then blurs it all and passes source and result
 * to ApplyBrush.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using RenleZa;

namespace PopArtLibrary
{
    public class OldPhoto : Filter
    {
        public override RenleZa.IFilter Clone()
        {
            return base.Clone(new OldPhoto());
        }

        public override void Init()
        {
            effectType = EffectType.OldPhoto;
            // Int1 is the noise amount, Int2 to Int4 the red, green and blue shifts, and Bool1
            // turns the spots on.
            info.Initialize(effectType, 
                false, false, true,
                new IntParameter(LanguageItem.ToOld, 50, 0, 400, LanguageItem.Brush, "%"),
                new IntParameter(LanguageItem.PeachTypes, 15, -100, 100, LanguageItem.Red, "%"),
                new IntParameter(LanguageItem.PeachTypes, -10, -100, 100, LanguageItem.Green, "%"),
                new IntParameter(LanguageItem.PeachTypes, -50, -100, 100, LanguageItem.Blue, "%"),
                new BoolParameter(LanguageItem.Distortion,  true, LanguageItem.ACrackInTheColor)
                );
        }


        public override void RandomValues()
        {
            // Sets only the four amounts, in narrower bands than Init allows; it leaves Bool1
            // alone and does not call base.RandomValues.
            info.Int1 = Utility.Rand(rand, 20, 61);
            info.Int2 = Utility.Rand(rand, 5, 16);
            info.Int3 = -15 + Utility.Rand(rand, 11);
            info.Int4 = -60 + Utility.Rand(rand, 21);
        }

        public override int GetParamCount()
        {
            return 12;
        }

        public override int GetParamMainIndex()
        {
            return 4;
        }

        public override void SetParam(int index)
        {
            // Twelve presets step the noise from 30 to 85 by 5; main index 4 gives 50, the Init
            // default.
            info.Int1 = 30 + index * 5;
        }

        public override string  GetParamName(int language, int index)
        {
            SetParam(index);
            return info.TextInt1(language, 1);
        }

        #region Constructors

        public OldPhoto()
        {
            Init();
        }

        #endregion

        #region Programming Interface

        public override Bitmap Apply(Bitmap srcImg)
        {
            Bitmap dstImg = (new AddNoise(info.Int1, false)).Apply(srcImg);
            (new Grayscale()).Apply(ref dstImg);
            (new RedGreenBlue(info.Int2, info.Int3, info.Int4)).Apply(ref dstImg);
            if (info.Bool1)
            {
                int width = srcImg.Width;
                int height = srcImg.Height;
                Graphics g = Graphics.FromImage(dstImg);
                g.SmoothingMode = SmoothingMode.AntiAlias;
                // Two spots per 100×100 pixels, at least one; 800×600 gives 96.
                int nrSpots = Math.Max(1, 2 * width * height / 100 / 100);
                // Extra dot size grows with the image; while width + height is under 2000, the
                // bound passed to Rand is 1.
                int offset = Utility.Rand(rand, Math.Max(1, (width + height) / 2000));
                SolidBrush brush = new SolidBrush(Color.White);
                for (int i = 0; i < nrSpots; i++)
                {
                    // The colour is sampled from the tinted image so spots match its tone, with
                    // alpha 128 plus a random amount.
                    Color color = dstImg.GetPixel(Utility.Rand(rand, width), Utility.Rand(rand, height));
                    brush.Color = Color.FromArgb(128 + Utility.Rand(rand, 128), color.R, color.G, color.B);
                    int left = Utility.Rand(rand, width);
                    int top = Utility.Rand(rand, height);
                    // Each spot is a cluster of small dots around one point, within a few pixels
                    // of it.
                    int nrDots = Utility.Rand(rand, 1, 6);
                    for (int j = 0; j < nrDots; j++)
                    {
                        g.FillEllipse(brush,
                        left - 3 + Utility.Rand(rand, 7),
                        top - 3 + + Utility.Rand(rand, 7),
                        1 + Utility.Rand(rand, 3 + offset),
                        1 + Utility.Rand(rand, 3 + offset)
                        );
                    }
                }
                brush.Dispose();
                brush = null;
                g.Dispose();
                g = null;
            }
            (new GaussianBlur(10)).Apply(ref dstImg);
            return ApplyBrush(srcImg, dstImg);
        }
        #endregion
    }
}
