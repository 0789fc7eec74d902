using System.Windows.Forms;

namespace RenleZa
{
	/// <summary>
	/// Effect dialog of preview layout 16: the parameter dialog of PreviewForm1.
	/// </summary>
	public class PreviewForm16 : PreviewForm1
	{
		public PreviewForm16(StaticVariables staticVariables, Form randomImagesForm, HelpDelegate helpDelegate)
			: base(staticVariables, randomImagesForm, helpDelegate)
		{
		}
	}
}
