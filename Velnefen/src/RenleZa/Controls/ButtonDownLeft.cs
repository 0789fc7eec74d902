namespace RenleZa.Controls
{
	/// <summary>
	/// Arrow button (down and left).
	/// </summary>
	public class ButtonDownLeft : FlatButton
	{
		public ButtonDownLeft() : base("\u2199")
		{
		}
	}
}
