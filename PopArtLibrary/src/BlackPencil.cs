/*
 * Turns an image into a gray pencil drawing. A Sketch filter with white as its first color draws
 * the lines, and Grayscale removes the remaining color in place. The source's alpha is then copied
 * back, and the base ApplyBrush produces the returned bitmap.
 */
using System.Drawing;
using System.Drawing.Imaging;

using System.Xml.Serialization;

using RenleZa;

using ColorSpace;

namespace PopArtLibrary
{   
	public class BlackPencil : Filter
	{
        public override void Init()
        {
            effectType = EffectType.BlackPencil;
			info.Initialize(effectType, false, false, true);
		}
		
		public BlackPencil()
        {
            Init();
		}

		public override IFilter Clone()
		{
			return Clone(new BlackPencil());
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
            Sketch filter = new Sketch();
            filter.Color1 = Color.White;
            Bitmap dstImg = filter.Apply(srcImg);
            (new Grayscale()).Apply(ref dstImg);
            MyImage.CopyAlpha(srcImg, dstImg);
            return ApplyBrush(srcImg, dstImg);
        }
	}
}
