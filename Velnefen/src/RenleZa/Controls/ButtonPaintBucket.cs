namespace RenleZa.Controls
{
	/// <summary>
	/// Paint bucket button: a click switches the owner form to fill mode.
	/// </summary>
	public class ButtonPaintBucket : FlatButton
	{
		public ButtonPaintBucket() : base("\u25bc")
		{
		}
	}
}
