namespace RenleZa
{
	/// <summary>
	/// Dialog for a multi-colour gradient: the gradient drawn over the image, with a control for
	/// each of its parameters (colours, count, angle, type).
	/// </summary>
	public class MCGradientForm : PreviewForm1
	{
		public MCGradientForm()
		{
		}
	}
}
