using RenleZa;

namespace Velnefen
{
	/// <summary>
	/// Dialog of the party effects Pow, Tada and Confetti: the image with the effect drawn on it,
	/// with the parameters of the filter's FilterInfo, OK and Cancel.
	/// </summary>
	public class PartyForm : PreviewForm1
	{
		public void Init()
		{
			Init(ToolTipForm.staticVariables, FormMain.randomImagesForm, FormMain.ShowHelp);
		}
	}
}
