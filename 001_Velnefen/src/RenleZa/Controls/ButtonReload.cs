using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RenleZa.Controls
{
	/// <summary>
	/// Reload button: a click asks the owner form to reset or reload.
	/// The designer code of the forms treats it as ISupportInitialize.
	/// </summary>
	public class ButtonReload : Button, ISupportInitialize
	{
		public ButtonReload()
		{
			this.FlatStyle = FlatStyle.Flat;
			this.FlatAppearance.BorderColor = SystemColors.ControlDark;
			this.Size = new Size(28, 28);
			this.Text = "\u21ba";
		}

		public void BeginInit() { }
		public void EndInit() { }
	}
}
