using RenleZa;

namespace Velnefen
{
	/// <summary>
	/// Dialog of the Lichtenstein effect: the image printed as a comic, with the dot size, the edge
	/// threshold and the three print colours of the filter's FilterInfo, OK and Cancel.
	/// </summary>
	public class LichtensteinForm : PreviewForm1
	{
		public void Init()
		{
			Init(ToolTipForm.staticVariables, FormMain.randomImagesForm, FormMain.ShowHelp);
		}
	}
}
