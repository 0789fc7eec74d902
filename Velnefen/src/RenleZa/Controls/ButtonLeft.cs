namespace RenleZa.Controls
{
	/// <summary>
	/// Arrow button (left).
	/// </summary>
	public class ButtonLeft : FlatButton
	{
		public ButtonLeft() : base("\u2190")
		{
		}
	}
}
