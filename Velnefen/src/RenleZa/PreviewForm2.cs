using System.Windows.Forms;

namespace RenleZa
{
	/// <summary>
	/// Effect dialog of preview layout 2: the parameter dialog of PreviewForm1.
	/// </summary>
	public class PreviewForm2 : PreviewForm1
	{
		public PreviewForm2(StaticVariables staticVariables, Form randomImagesForm, HelpDelegate helpDelegate)
			: base(staticVariables, randomImagesForm, helpDelegate)
		{
		}
	}
}
