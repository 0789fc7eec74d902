namespace RenleZa.Controls
{
	/// <summary>
	/// Reload button: a click asks the owner form to reset or reload.
	/// </summary>
	public class ButtonReload : FlatButton
	{
		public ButtonReload() : base("\u21ba")
		{
		}
	}
}
