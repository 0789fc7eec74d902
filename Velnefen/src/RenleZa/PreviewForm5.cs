using System.Windows.Forms;

namespace RenleZa
{
	/// <summary>
	/// Effect dialog of preview layout 5: the parameter dialog of PreviewForm1.
	/// </summary>
	public class PreviewForm5 : PreviewForm1
	{
		public PreviewForm5(StaticVariables staticVariables, Form randomImagesForm, HelpDelegate helpDelegate)
			: base(staticVariables, randomImagesForm, helpDelegate)
		{
		}
	}
}
