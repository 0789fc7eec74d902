using RenleZa;

namespace Velnefen
{
	/// <summary>
	/// Dialog of the custom filter: the image with the filter applied, with the parameters of the
	/// filter's FilterInfo, OK and Cancel.
	/// </summary>
	public class CustomFilterForm : PreviewForm1
	{
		public void Init()
		{
			Init(ToolTipForm.staticVariables, FormMain.randomImagesForm, FormMain.ShowHelp);
		}
	}
}
