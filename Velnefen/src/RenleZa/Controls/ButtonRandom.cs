namespace RenleZa.Controls
{
	/// <summary>
	/// Random button: a click asks the owner form for random values.
	/// </summary>
	public class ButtonRandom : FlatButton
	{
		public ButtonRandom() : base("?")
		{
		}
	}
}
