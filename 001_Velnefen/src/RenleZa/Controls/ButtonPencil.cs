using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RenleZa.Controls
{
	/// <summary>
	/// Pencil button: a click switches the owner form to drawing mode.
	/// The designer code of the forms treats it as ISupportInitialize.
	/// </summary>
	public class ButtonPencil : Button, ISupportInitialize
	{
		public ButtonPencil()
		{
			this.FlatStyle = FlatStyle.Flat;
			this.FlatAppearance.BorderColor = SystemColors.ControlDark;
			this.Size = new Size(28, 28);
			this.Text = "\u270e";
		}

		public void BeginInit() { }
		public void EndInit() { }
	}
}
