namespace RenleZa.Controls
{
	/// <summary>
	/// Shape button: a click opens the shape dialog in the owner form.
	/// </summary>
	public class ButtonShape : FlatButton
	{
		public ButtonShape() : base("\u25c6")
		{
		}
	}
}
