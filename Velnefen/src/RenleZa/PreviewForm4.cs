using System.Windows.Forms;

namespace RenleZa
{
	/// <summary>
	/// Effect dialog of preview layout 4: the parameter dialog of PreviewForm1.
	/// </summary>
	public class PreviewForm4 : PreviewForm1
	{
		public PreviewForm4(StaticVariables staticVariables, Form randomImagesForm, HelpDelegate helpDelegate)
			: base(staticVariables, randomImagesForm, helpDelegate)
		{
		}
	}
}
