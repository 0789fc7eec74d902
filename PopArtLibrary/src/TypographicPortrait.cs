/*
 * A word-art filter whose Init sets all five colors to black and Int3 to -40. The constructor runs
 * Init so new instances start with these values. Apply renders text from the source image over a
 * new background filled with Color5.
 */
using System.Drawing;
using RenleZa;

namespace PopArtLibrary
{
    public class TypographicPortrait : WordArtBase
    {
        public override void Init()
        {
            effectType = EffectType.TypographicPortrait;

            InitParams(Color.Black, Color.Black, Color.Black, Color.Black, Color.Black);
            info.Int3 = -40;
        }

        public override IFilter Clone()
        {
            return Clone(new TypographicPortrait());
        }

        public TypographicPortrait()
            : base()
        { Init(); }

        public override Bitmap Apply(Bitmap srcImg)
        {
            Bitmap backgroundImg = MyImage.NewImage(srcImg, info.Color5);
            return ApplyText(srcImg, srcImg, backgroundImg);
        }
    }
}
