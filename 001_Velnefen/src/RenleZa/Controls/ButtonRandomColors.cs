using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RenleZa.Controls
{
	/// <summary>
	/// Random colours button: a click asks the owner form for random colours.
	/// The designer code of the forms treats it as ISupportInitialize.
	/// </summary>
	public class ButtonRandomColors : Button, ISupportInitialize
	{
		public ButtonRandomColors()
		{
			this.FlatStyle = FlatStyle.Flat;
			this.FlatAppearance.BorderColor = SystemColors.ControlDark;
			this.Size = new Size(28, 28);
			this.Text = "?";
		}

		public void BeginInit() { }
		public void EndInit() { }
	}
}
