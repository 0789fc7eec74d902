/*
 * Draws word art over a background made from two four-colour gradients that share colours 1 to 5.
 * The first gradient, which alone receives Int1, is blurred and tinted toward Color5 to become the
 * result. ApplyText works with a white mask bitmap. The second gradient is darkened and merged
 * into the result through that mask. The source can be inverted before the gradients run.
 */
using System;
using RenleZa;
using System.Drawing;
using System.Drawing.Imaging;

namespace PopArtLibrary
{
    public class GrammyArt : WordArtBase
    {
        /// <summary>
        /// Both gradient filters are kept as fields and reused across Apply calls, and each call
        /// copies the current colours into them.
        /// </summary>
        private FourColorGradient fourColorGradient1 = new FourColorGradient(EffectType.EFFECT_WORDART_GRAMMY);
        private FourColorGradient fourColorGradient2 = new FourColorGradient(EffectType.EFFECT_TONING_FOUR);
        public override void Init()
        {
            this.effectType = EffectType.EFFECT_WORDART_GRAMMY;


            default_text =
"Bonjour|Salut|Au revoir|Hello|Hi|Good bye|See you|Olá|Hei|Adeus|Hola|Adiós|Hallo|Hey|Auf Wiedersehen|Bis dann|Salve|Ciao|Arrivederci|Ci vediamo|Hallo|Hoi|Tot ziens|Hallå|Hej|Hejdå|Vi ses|Hei|Terve|Näkemiin|Nähdään|Hallo|Hei|Ha det|Sees|Davs|Hej|Farvel|Vi ses|Saluton|Adiaŭ|Ĝis|Hola|Adéu|A reveure|Dia duit|sawùt dee|Olá|Oi|Tchau|Até logo|Heus|Ave|Salve|Salvete|Vale|Valete|Halló|Haai|Hallo|Goeie dag|Totsiens|Sveiki|Čau|Selamat siang|Selamat tinggal|Jumpa lagi|Kaixo";


            InitParams(Color.FromArgb(255, 102, 0), Color.FromArgb(153, 15, 30), Color.FromArgb(0, 128, 0), Color.FromArgb(0, 0, 192), Color.White);
        }
        public override IFilter Clone()
        {
            return base.Clone(new GrammyArt());
        }
        public GrammyArt()
        {
            this.Init();
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            // Set only when invert is a new bitmap, so the caller's source is never disposed here.
            bool mustBeDisposed = false;
            Bitmap invert = srcImg;
            if (info.Bool4)
            {
                invert = (new Invert()).Apply(srcImg); //Text

                mustBeDisposed = true;
            }

            int width = invert.Width;
            int height = invert.Height; 

            // The chained assignments copy each of the five colours into both gradients.
            fourColorGradient2.Color1 =
            fourColorGradient1.Color1 = info.Color1;
            fourColorGradient1.Color2 =
            fourColorGradient2.Color2 = info.Color2;
            fourColorGradient1.Color3 =
            fourColorGradient2.Color3 = info.Color3;
            fourColorGradient1.Color4 =
            fourColorGradient2.Color4 = info.Color4;
            fourColorGradient1.Color5 =
            fourColorGradient2.Color5 = info.Color5;
            fourColorGradient1.info.Int1 = info.Int1;
            Bitmap softWallTextur1 = fourColorGradient1.Apply(invert);
            // The installed font list is fetched once and cached, and Arial is the fallback if
            // enumeration fails.
            if (fontFamilies == null)
            {
                try
                {
                    fontFamilies = FontFamily.Families;
                }
                catch (Exception e)
                {
                    MyMsgBox.ErrorBoxDev(e);
                }
            }
            if (fontFamilies == null)
            {
                try
                {
                    fontFamilies = new FontFamily[1];
                    fontFamilies[0] = Fonts.ArialFontFamily;
                }
                catch (Exception e)
                {
                    MyMsgBox.ErrorBoxDev(e);
                }
            }

            string[] text = this.Text;
            // Without text or fonts the unblurred first gradient is returned as it is.
            if (text.Length == 0 || fontFamilies == null) return softWallTextur1;

            // The blurred copy replaces the first gradient, and the unblurred bitmap is disposed.
            GaussianBlur gb = new GaussianBlur(7);
            Bitmap gD = gb.Apply(softWallTextur1);

            Utility.DisposeImage(ref softWallTextur1);
            softWallTextur1 = gD;

            BitmapData bmd = softWallTextur1.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite,
                PixelFormat.Format32bppArgb);

            int offset = bmd.Stride - width * 4;

            unsafe
            {
                byte* srcPtr = (byte*)bmd.Scan0.ToPointer();
                // do the job
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++, srcPtr += 4)
                    {
                        // Mixes each channel three parts to one with Color5. For example, channel
                        // 200 with Color5 value 0 gives 150.
                        srcPtr[2] = (byte)((3*srcPtr[2] + info.Color5.R) / 4);
                        srcPtr[1] = (byte)((3*srcPtr[1] + info.Color5.G) / 4);
                        srcPtr[0] = (byte)((3*srcPtr[0] + info.Color5.B) / 4);
                    }
                    srcPtr += offset;
                }
            }
            softWallTextur1.UnlockBits(bmd);

            Bitmap mask = MyImage.NewImage(invert, Color.White);

            // The mask passed here is what Merge later uses to combine the two gradients.
            ApplyText(srcImg, invert, mask);//Text

            Bitmap softLaser = fourColorGradient2.Apply(invert);

            // Darkens the second gradient in place by 75.
            Filter fd = new Darken(15*5);
            fd.Apply(ref softLaser);

            // The merge result is read back from softWallTextur1, which is the bitmap returned.
            MyGraphics.Merge(softWallTextur1, softLaser, mask);

            if (mustBeDisposed)
                Utility.DisposeImage(ref invert);
            Utility.DisposeImage(ref mask);
            Utility.DisposeImage(ref softLaser);

            return softWallTextur1;
        }
    }
}
