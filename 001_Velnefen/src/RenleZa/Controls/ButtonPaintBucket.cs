using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RenleZa.Controls
{
	/// <summary>
	/// Paint bucket button: a click switches the owner form to fill mode.
	/// The designer code of the forms treats it as ISupportInitialize.
	/// </summary>
	public class ButtonPaintBucket : Button, ISupportInitialize
	{
		public ButtonPaintBucket()
		{
			this.FlatStyle = FlatStyle.Flat;
			this.FlatAppearance.BorderColor = SystemColors.ControlDark;
			this.Size = new Size(28, 28);
			this.Text = "\u25bc";
		}

		public void BeginInit() { }
		public void EndInit() { }
	}
}
