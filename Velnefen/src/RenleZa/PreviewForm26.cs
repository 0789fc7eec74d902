using System.Windows.Forms;

namespace RenleZa
{
	/// <summary>
	/// Effect dialog of preview layout 26: the parameter dialog of PreviewForm1.
	/// </summary>
	public class PreviewForm26 : PreviewForm1
	{
		public PreviewForm26(StaticVariables staticVariables, Form randomImagesForm, HelpDelegate helpDelegate)
			: base(staticVariables, randomImagesForm, helpDelegate)
		{
		}
	}
}
