namespace RenleZa.Controls
{
	/// <summary>
	/// Eyedropper button: a click starts colour pick mode in the owner form.
	/// </summary>
	public class ButtonPick : FlatButton
	{
		public ButtonPick() : base("\u2299")
		{
		}
	}
}
