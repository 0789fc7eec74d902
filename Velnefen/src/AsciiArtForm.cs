using RenleZa;

namespace Velnefen
{
	/// <summary>
	/// Dialog of the ASCII art effect: the image redrawn in characters, with the cell size, the
	/// text and background colours and the switch for the cells' own colours of the filter's
	/// FilterInfo, OK and Cancel.
	/// </summary>
	public class AsciiArtForm : PreviewForm1
	{
		public void Init()
		{
			Init(ToolTipForm.staticVariables, FormMain.randomImagesForm, FormMain.ShowHelp);
		}
	}
}
