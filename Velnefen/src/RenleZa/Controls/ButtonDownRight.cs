namespace RenleZa.Controls
{
	/// <summary>
	/// Arrow button (down and right).
	/// </summary>
	public class ButtonDownRight : FlatButton
	{
		public ButtonDownRight() : base("\u2198")
		{
		}
	}
}
