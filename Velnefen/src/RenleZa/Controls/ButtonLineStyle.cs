namespace RenleZa.Controls
{
	/// <summary>
	/// Line style button: a click opens the line style dialog in the owner form.
	/// </summary>
	public class ButtonLineStyle : FlatButton
	{
		public ButtonLineStyle() : base("\u2504")
		{
		}
	}
}
