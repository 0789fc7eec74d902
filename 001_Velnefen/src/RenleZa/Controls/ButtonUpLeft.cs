using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RenleZa.Controls
{
	/// <summary>
	/// Arrow button (up and left).
	/// The designer code of the forms treats it as ISupportInitialize.
	/// </summary>
	public class ButtonUpLeft : Button, ISupportInitialize
	{
		public ButtonUpLeft()
		{
			this.FlatStyle = FlatStyle.Flat;
			this.FlatAppearance.BorderColor = SystemColors.ControlDark;
			this.Size = new Size(28, 28);
			this.Text = "\u2196";
		}

		public void BeginInit() { }
		public void EndInit() { }
	}
}
