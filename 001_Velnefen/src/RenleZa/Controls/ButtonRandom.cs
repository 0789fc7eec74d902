using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RenleZa.Controls
{
	/// <summary>
	/// Random button: a click asks the owner form for random values.
	/// The designer code of the forms treats it as ISupportInitialize.
	/// </summary>
	public class ButtonRandom : Button, ISupportInitialize
	{
		public ButtonRandom()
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
