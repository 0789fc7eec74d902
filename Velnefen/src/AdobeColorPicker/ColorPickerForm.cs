using System.Drawing;
using RenleZa;

namespace AdobeColorPicker
{
	/// <summary>
	/// The program's colour picker dialog: frmColorPicker with its texts in the program's
	/// language. Init sets the colour to start from before each ShowDialog.
	/// </summary>
	public class ColorPickerForm : frmColorPicker
	{
		public ColorPickerForm(Color color, StaticVariables staticVariables)
			: base(color)
		{
			Init(staticVariables, color);
		}

		public void Init(StaticVariables staticVariables, Color color)
		{
			int language = staticVariables == null ? 0 : staticVariables.language;
			this.Text = LP.Text(language, LanguageItem.Color);
			btnCancel.Text = LP.Text(language, LanguageItem.Cancel);
			PrimaryColor = color;
		}
	}
}
