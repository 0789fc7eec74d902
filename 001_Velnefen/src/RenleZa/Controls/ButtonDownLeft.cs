using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RenleZa.Controls
{
	/// <summary>
	/// Arrow button (down and left).
	/// The designer code of the forms treats it as ISupportInitialize.
	/// </summary>
	public class ButtonDownLeft : Button, ISupportInitialize
	{
		public ButtonDownLeft()
		{
			this.FlatStyle = FlatStyle.Flat;
			this.FlatAppearance.BorderColor = SystemColors.ControlDark;
			this.Size = new Size(28, 28);
			this.Text = "\u2199";
		}

		public void BeginInit() { }
		public void EndInit() { }
	}
}
