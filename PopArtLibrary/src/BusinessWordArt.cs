/*
 * Builds a word-art filter whose default text is a pipe-separated list of business words and whose
 * five colours are set through InitParams. Apply prepares a background bitmap, optionally inverts
 * the source, and hands the source, the text image and the background to ApplyText.
 */
using RenleZa;
using System.Drawing;

namespace PopArtLibrary
{
    public class BusinessWordArt : WordArtBase
    {
        public override void Init()
        {
            this.effectType = EffectType.EFFECT_WORDART_BUSINESS;


            default_text =
"Advice|Analysis|Branding|Business|Concept|Development|Economy|Education|Evaluation|Goals|Growth|Ideas|Information|Leadership|Management|Marketing|Objectives|Planning|Positive|Process|Project|Service|Strategy|Support|Team|Vision";


            InitParams(Color.FromArgb(75, 255, 130), Color.FromArgb(234, 204, 128), Color.FromArgb(90, 115, 65), Color.FromArgb(70, 104, 125), Color.Black);
        }
        public override IFilter Clone()
        {
            return base.Clone(new BusinessWordArt());
        }
        public BusinessWordArt()
        {
            this.Init();
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            Bitmap res = null;
            // Bool5 picks a transparent background, otherwise the background is filled with
            // Color5.
            Bitmap back = MyImage.NewImage(srcImg, info.Bool5 ? MyImage.TransparentColor : info.Color5);
            if (info.Bool4)
            {
                // The inverted copy belongs to this method, so it is disposed once ApplyText has
                // returned.
                Bitmap invert = (new Invert()).Apply(srcImg); //Text

                res = ApplyText(srcImg, invert, back);

                Utility.DisposeImage(ref invert);
            }
            else { 
                res = ApplyText(srcImg, srcImg, back);
            }
            return res;
        }
    }
}
