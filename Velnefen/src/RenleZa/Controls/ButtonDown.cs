namespace RenleZa.Controls
{
	/// <summary>
	/// Arrow button (down).
	/// </summary>
	public class ButtonDown : FlatButton
	{
		public ButtonDown() : base("\u2193")
		{
		}
	}
}
