namespace RenleZa.Controls
{
	/// <summary>
	/// Browse button: a click opens a file or folder chooser in the owner form.
	/// </summary>
	public class ButtonFolder : FlatButton
	{
		public ButtonFolder() : base("\u2026")
		{
		}
	}
}
