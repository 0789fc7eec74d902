/*
 * Smooth is EdgePreservingBlur with its effect type set to Smooth before the base Init runs.
 */
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace RenleZa
{
	public class Smooth:EdgePreservingBlur
	{
		public override void Init(){
			effectType = EffectType.Smooth;
			base.Init();
		}
		public override IFilter Clone(){
			return info.Clone(new Smooth());
		}
		public Smooth() {
			Init();
		}
	}
}
