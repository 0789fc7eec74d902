using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RenleZa.Controls
{
	/// <summary>
	/// The small flat buttons of the effect dialogs (arrows, pick, folder, random...), showing a
	/// symbol. The designer code of the forms treats them as ISupportInitialize.
	/// </summary>
	public class FlatButton : Button, ISupportInitialize
	{
		public FlatButton(string symbol)
		{
			this.FlatStyle = FlatStyle.Flat;
			this.FlatAppearance.BorderColor = SystemColors.ControlDark;
			this.Size = new Size(28, 28);
			this.Text = symbol;
		}

		public void BeginInit() { }
		public void EndInit() { }
	}
}
