using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RenleZa.Controls
{
	/// <summary>
	/// Colour button: its BackColor is the colour it stands for; a click lets the owner form
	/// choose another one. The designer code of the forms treats it as ISupportInitialize.
	/// </summary>
	public class ButtonColor : Button, ISupportInitialize
	{
		public ButtonColor()
		{
			this.FlatStyle = FlatStyle.Flat;
			this.FlatAppearance.BorderColor = SystemColors.ControlDarkDark;
			this.Size = new Size(28, 28);
			this.BackColor = Color.White;
		}

		public void BeginInit() { }
		public void EndInit() { }
	}
}
