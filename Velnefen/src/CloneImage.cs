/*
 * Filter that ignores its input and returns a copy of a bitmap captured at construction; Clone
 * builds a new instance from the held bitmap, and Dispose releases it.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Drawing.Imaging;
namespace RenleZa
{
	public class CloneImage:Filter
	{
		Bitmap bm;
		public override void Init(){}
		public override IFilter Clone(){
			return new CloneImage(effectType, bm);
		}
		public override void Open(string file) {}
		public override string Save() {
			return "";
		}
		public override void Dispose() {
			Util.DisposeImage(ref bm);
		}
		public CloneImage(EffectType effectType, Bitmap bitmap) {
			Init();
			this.effectType = effectType;
			if(bitmap!=null) {
				bm = (Bitmap)bitmap.Clone();
			}
		}
		public override Bitmap Apply(Bitmap srcImg)
		{
			return (Bitmap)bm.Clone();
		}
	}
}
