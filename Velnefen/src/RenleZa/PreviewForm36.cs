using System.Windows.Forms;

namespace RenleZa
{
	/// <summary>
	/// Effect dialog of preview layout 36: the parameter dialog of PreviewForm1.
	/// </summary>
	public class PreviewForm36 : PreviewForm1
	{
		public PreviewForm36(StaticVariables staticVariables, Form randomImagesForm, HelpDelegate helpDelegate)
			: base(staticVariables, randomImagesForm, helpDelegate)
		{
		}
	}
}
