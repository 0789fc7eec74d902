namespace RenleZa.Controls
{
	/// <summary>
	/// Random colours button: a click asks the owner form for random colours.
	/// </summary>
	public class ButtonRandomColors : FlatButton
	{
		public ButtonRandomColors() : base("?")
		{
		}
	}
}
