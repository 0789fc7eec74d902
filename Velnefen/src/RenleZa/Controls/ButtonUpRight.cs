namespace RenleZa.Controls
{
	/// <summary>
	/// Arrow button (up and right).
	/// </summary>
	public class ButtonUpRight : FlatButton
	{
		public ButtonUpRight() : base("\u2197")
		{
		}
	}
}
