using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RenleZa.Controls
{
	/// <summary>
	/// Eyedropper button: a click starts colour pick mode in the owner form.
	/// The designer code of the forms treats it as ISupportInitialize.
	/// </summary>
	public class ButtonPick : Button, ISupportInitialize
	{
		public ButtonPick()
		{
			this.FlatStyle = FlatStyle.Flat;
			this.FlatAppearance.BorderColor = SystemColors.ControlDark;
			this.Size = new Size(28, 28);
			this.Text = "\u2299";
		}

		public void BeginInit() { }
		public void EndInit() { }
	}
}
