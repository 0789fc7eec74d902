using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RenleZa.Controls
{
	/// <summary>
	/// Line style button: a click opens the line style dialog in the owner form.
	/// The designer code of the forms treats it as ISupportInitialize.
	/// </summary>
	public class ButtonLineStyle : Button, ISupportInitialize
	{
		public ButtonLineStyle()
		{
			this.FlatStyle = FlatStyle.Flat;
			this.FlatAppearance.BorderColor = SystemColors.ControlDark;
			this.Size = new Size(28, 28);
			this.Text = "\u2504";
		}

		public void BeginInit() { }
		public void EndInit() { }
	}
}
