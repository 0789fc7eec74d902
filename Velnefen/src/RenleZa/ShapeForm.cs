using System.Windows.Forms;

namespace RenleZa
{
	/// <summary>
	/// Dialog for a shape or clip art fill: the shape drawn over the image, with a control for
	/// each of its parameters. loadClipart is the program's clip art reload (null where the
	/// caller has none).
	/// </summary>
	public class ShapeForm : PreviewForm1
	{
		private MethodInvoker loadClipart;

		public ShapeForm(StaticVariables staticVariables, Form randomImagesForm, HelpDelegate helpDelegate, MethodInvoker loadClipart)
			: base(staticVariables, randomImagesForm, helpDelegate)
		{
			this.loadClipart = loadClipart;
		}

		/// <summary>
		/// Takes the current language of the program before the dialog is shown.
		/// </summary>
		public void Init()
		{
			Init(staticVariables, randomImagesForm, helpDelegate);
		}
	}
}
