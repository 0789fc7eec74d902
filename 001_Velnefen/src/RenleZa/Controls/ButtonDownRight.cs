using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RenleZa.Controls
{
	/// <summary>
	/// Arrow button (down and right).
	/// The designer code of the forms treats it as ISupportInitialize.
	/// </summary>
	public class ButtonDownRight : Button, ISupportInitialize
	{
		public ButtonDownRight()
		{
			this.FlatStyle = FlatStyle.Flat;
			this.FlatAppearance.BorderColor = SystemColors.ControlDark;
			this.Size = new Size(28, 28);
			this.Text = "\u2198";
		}

		public void BeginInit() { }
		public void EndInit() { }
	}
}
