/*
 * Adds a solid border around an image. The canvas is enlarged by a horizontal and a vertical
 * margin, and DrawFrame paints the frame color. The source is then drawn back in at the margin
 * offset, and ApplyBrush merges the result with the original. Presets choose equal margins and a
 * random PMS color.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using RenleZa;
using MyColor=RenleZa.MyColor;

namespace Velnefen {
    /// <summary>
    /// 바깥 테두리.
    /// </summary>
    public class OutsideFrame : Filter {		
		public override void Init() {		
			info = new FilterInfo(effectType= EffectType.OutFrame, true, true, true,
				new IntParameter(LanguageItem.horLength, 10, 0, 1000, LanguageItem.mill, "px"),
				new IntParameter(LanguageItem.verLength, 10, 0, 1000, LanguageItem.upDown, "px"), null,null,
				new ColorParameter(LanguageItem.color, Color.Black, LanguageItem.standard), null);
		}

        public override IFilter Clone() { return info.Clone(new OutsideFrame()); }

        /// <summary>
        /// 프리셋수
        /// </summary>
        public override int GetParamCount() { return 12; }

        /// <summary>
        /// 프리셋에 따라서 필터 설정값을 결정하도록 #2
        /// </summary>
        public override void SetParam(int index) {            
            // The preset index maps to equal margins of 4 + 2·index pixels, so the 12 presets span
            // 4 to 26 px; index 3 gives 10 px on each side.
            info.Int1 = 4 + 2 * index;
            info.Int2 = 4 + 2 * index;
            info.Color1 = ColorSpace.PMS.RandomColor(rand);
        }

        /// <summary>
        /// 프리셋에 따라서 필터 설정값을 결정하도록 #1
        /// </summary>
        public override string GetParamName(int language, int index) {
            // This writes the preset's values into info before the label is read, so asking for a
            // name also changes the filter's current settings.
            SetParam(index);
            return info.Text12(language);
        }

        public OutsideFrame() { Init(); }

        public OutsideFrame(int width, int height, Color color) {
            Init();           
            info.Int1 = width;
            info.Int2 = height;
            info.Color1= color;
        } 

        public override Bitmap Apply(Bitmap srcImg) {
            int horLength = info.Int1;
            int verLength = info.Int2;
            if (horLength == 0 && verLength == 0) return (Bitmap)srcImg.Clone();	//바로 복귀하지 않으면 에러 발생
            // Each margin is added on both sides: a 100×80 image with margins 10 and 5 becomes
            // 120×90.
            Bitmap b = MyImage.NewImage(srcImg, srcImg.Width + 2 * horLength, srcImg.Height + 2 * verLength);
            Graphics g = Graphics.FromImage(b);
            DrawFrame(g, info.Color1, b.Width, b.Height, horLength, verLength);
            g.DrawImage(srcImg, horLength, verLength, srcImg.Width, srcImg.Height);
            g.Dispose(); g = null;
            return ApplyBrush(srcImg, b);
        }       
    }
}
