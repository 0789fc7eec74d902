using System.Drawing;

namespace ColorSpace
{
	public static class MyColor
	{
		/// <summary>
		/// The entry of colors nearest to color (squared RGB distance); the first wins a tie.
		/// </summary>
		public static Color GetNearestColor(Color[] colors, Color color)
		{
			Color best = colors[0];
			int bestDistance = int.MaxValue;
			foreach (Color c in colors)
			{
				int dr = c.R - color.R, dg = c.G - color.G, db = c.B - color.B;
				int d = dr * dr + dg * dg + db * db;
				if (d < bestDistance)
				{
					bestDistance = d;
					best = c;
				}
			}
			return best;
		}

		/// <summary>
		/// Each channel times multiplier / divider, limited to 255; alpha is kept.
		/// </summary>
		public static Color MultiplyColor(this Color color, int multiplier, int divider)
		{
			return Color.FromArgb(color.A, System.Math.Min(255, color.R * multiplier / divider), System.Math.Min(255, color.G * multiplier / divider), System.Math.Min(255, color.B * multiplier / divider));
		}

		public static bool IsBlack(Color color)
		{
			return color.R == 0 && color.G == 0 && color.B == 0;
		}

		/// <summary>
		/// Same red, green and blue; alpha is not compared.
		/// </summary>
		public static bool IsEqual(Color color1, Color color2)
		{
			return color1.R == color2.R && color1.G == color2.G && color1.B == color2.B;
		}
	}
}
