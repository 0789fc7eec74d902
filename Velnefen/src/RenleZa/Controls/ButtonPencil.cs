namespace RenleZa.Controls
{
	/// <summary>
	/// Pencil button: a click switches the owner form to drawing mode.
	/// </summary>
	public class ButtonPencil : FlatButton
	{
		public ButtonPencil() : base("\u270e")
		{
		}
	}
}
