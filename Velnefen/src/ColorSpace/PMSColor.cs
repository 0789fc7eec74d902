/*
 * Pairs a name with a color, given either as a Color or as red, green and blue values.
 */
using System.Drawing;

namespace ColorSpace
{
	public class PMSColor
	{
		public string name;
		public Color color;
		public PMSColor(string name, Color color)
		{
			this.name = name;
			this.color = color;
		}
		public PMSColor(string name, int r, int g, int b)
		{
			this.name = name;
			this.color = Color.FromArgb(r, g, b);
		}
	}
}
