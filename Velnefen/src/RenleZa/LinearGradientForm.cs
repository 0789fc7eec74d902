namespace RenleZa
{
	/// <summary>
	/// Dialog for a linear gradient: the gradient drawn over the image, with a control for each
	/// of its parameters.
	/// </summary>
	public class LinearGradientForm : PreviewForm1
	{
		public LinearGradientForm()
		{
		}

		public void Init(StaticVariables staticVariables, HelpDelegate helpDelegate)
		{
			Init(staticVariables, null, helpDelegate);
		}
	}
}
