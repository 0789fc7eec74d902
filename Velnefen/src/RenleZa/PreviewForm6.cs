using System.Windows.Forms;

namespace RenleZa
{
	/// <summary>
	/// Effect dialog of preview layout 6: the parameter dialog of PreviewForm1.
	/// </summary>
	public class PreviewForm6 : PreviewForm1
	{
		public PreviewForm6(StaticVariables staticVariables, Form randomImagesForm, HelpDelegate helpDelegate)
			: base(staticVariables, randomImagesForm, helpDelegate)
		{
		}
	}
}
