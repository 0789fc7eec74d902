namespace RenleZa.Controls
{
	/// <summary>
	/// Arrow button (up).
	/// </summary>
	public class ButtonUp : FlatButton
	{
		public ButtonUp() : base("\u2191")
		{
		}
	}
}
