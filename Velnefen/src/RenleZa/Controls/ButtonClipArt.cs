namespace RenleZa.Controls
{
	/// <summary>
	/// Clip art button: a click opens the clip art chooser in the owner form.
	/// </summary>
	public class ButtonClipArt : FlatButton
	{
		public ButtonClipArt() : base("\u2663")
		{
		}
	}
}
