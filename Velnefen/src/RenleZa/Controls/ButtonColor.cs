using System.Drawing;

namespace RenleZa.Controls
{
	/// <summary>
	/// Colour button: its BackColor is the colour it stands for; a click lets the owner form
	/// choose another one.
	/// </summary>
	public class ButtonColor : FlatButton
	{
		public ButtonColor() : base("")
		{
			this.FlatAppearance.BorderColor = SystemColors.ControlDarkDark;
			this.BackColor = Color.White;
		}
	}
}
