using System.Drawing;

namespace ColorSpace
{
	/// <summary>
	/// One brick colour of the Ministeck table.
	/// </summary>
	public class MinisteckColor
	{
		public string name;
		public Color color;

		public MinisteckColor(string name, int r, int g, int b)
		{
			this.name = name;
			this.color = Color.FromArgb(r, g, b);
		}
	}
}
