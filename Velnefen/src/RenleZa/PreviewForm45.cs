using System.Windows.Forms;

namespace RenleZa
{
	/// <summary>
	/// Effect dialog of preview layout 45: the parameter dialog of PreviewForm1.
	/// </summary>
	public class PreviewForm45 : PreviewForm1
	{
		public PreviewForm45(StaticVariables staticVariables, Form randomImagesForm, HelpDelegate helpDelegate)
			: base(staticVariables, randomImagesForm, helpDelegate)
		{
		}
	}
}
