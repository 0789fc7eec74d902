using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RenleZa.Controls
{
	/// <summary>
	/// Arrow button (left).
	/// The designer code of the forms treats it as ISupportInitialize.
	/// </summary>
	public class ButtonLeft : Button, ISupportInitialize
	{
		public ButtonLeft()
		{
			this.FlatStyle = FlatStyle.Flat;
			this.FlatAppearance.BorderColor = SystemColors.ControlDark;
			this.Size = new Size(28, 28);
			this.Text = "\u2190";
		}

		public void BeginInit() { }
		public void EndInit() { }
	}
}
