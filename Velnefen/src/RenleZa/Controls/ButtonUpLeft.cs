namespace RenleZa.Controls
{
	/// <summary>
	/// Arrow button (up and left).
	/// </summary>
	public class ButtonUpLeft : FlatButton
	{
		public ButtonUpLeft() : base("\u2196")
		{
		}
	}
}
