using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RenleZa.Controls
{
	/// <summary>
	/// Browse button: a click opens a file or folder chooser in the owner form.
	/// The designer code of the forms treats it as ISupportInitialize.
	/// </summary>
	public class ButtonFolder : Button, ISupportInitialize
	{
		public ButtonFolder()
		{
			this.FlatStyle = FlatStyle.Flat;
			this.FlatAppearance.BorderColor = SystemColors.ControlDark;
			this.Size = new Size(28, 28);
			this.Text = "\u2026";
		}

		public void BeginInit() { }
		public void EndInit() { }
	}
}
