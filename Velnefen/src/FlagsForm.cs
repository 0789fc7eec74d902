using RenleZa;

namespace Velnefen
{
	/// <summary>
	/// Dialog of the flag effects (a striped flag painted or laid over the image): the number of
	/// stripes, the opacity, horizontal or vertical stripes and the three colours of the filter's
	/// FilterInfo, OK and Cancel.
	/// </summary>
	public class FlagsForm : PreviewForm1
	{
		public void Init()
		{
			Init(ToolTipForm.staticVariables, FormMain.randomImagesForm, FormMain.ShowHelp);
		}
	}
}
