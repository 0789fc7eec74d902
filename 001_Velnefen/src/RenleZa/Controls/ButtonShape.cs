using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RenleZa.Controls
{
	/// <summary>
	/// Shape button: a click opens the shape dialog in the owner form.
	/// The designer code of the forms treats it as ISupportInitialize.
	/// </summary>
	public class ButtonShape : Button, ISupportInitialize
	{
		public ButtonShape()
		{
			this.FlatStyle = FlatStyle.Flat;
			this.FlatAppearance.BorderColor = SystemColors.ControlDark;
			this.Size = new Size(28, 28);
			this.Text = "\u25c6";
		}

		public void BeginInit() { }
		public void EndInit() { }
	}
}
