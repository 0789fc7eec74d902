using System.Drawing;

namespace ColorSpace
{
	/// <summary>
	/// One brick colour of the Lego table.
	/// </summary>
	public class LegoColor
	{
		public string name;
		public Color color;

		public LegoColor(string name, int r, int g, int b)
		{
			this.name = name;
			this.color = Color.FromArgb(r, g, b);
		}
	}
}
