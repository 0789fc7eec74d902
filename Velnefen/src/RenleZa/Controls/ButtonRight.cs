namespace RenleZa.Controls
{
	/// <summary>
	/// Arrow button (right).
	/// </summary>
	public class ButtonRight : FlatButton
	{
		public ButtonRight() : base("\u2192")
		{
		}
	}
}
