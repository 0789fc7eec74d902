using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RenleZa.Controls
{
	/// <summary>
	/// Clip art button: a click opens the clip art chooser in the owner form.
	/// The designer code of the forms treats it as ISupportInitialize.
	/// </summary>
	public class ButtonClipArt : Button, ISupportInitialize
	{
		public ButtonClipArt()
		{
			this.FlatStyle = FlatStyle.Flat;
			this.FlatAppearance.BorderColor = SystemColors.ControlDark;
			this.Size = new Size(28, 28);
			this.Text = "\u2663";
		}

		public void BeginInit() { }
		public void EndInit() { }
	}
}
