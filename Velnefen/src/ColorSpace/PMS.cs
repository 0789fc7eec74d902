using System;
using System.Drawing;

namespace ColorSpace
{
	/// <summary>
	/// Random colours for the pop-art effects: any colour, light or dark ones, and strong pop-art
	/// colours taken from a small table of printing-ink colours.
	/// </summary>
	public class PMS
	{
		public static PMSColor[] popArtColors = new PMSColor[] {
			new PMSColor("Yellow", 254, 221, 0), new PMSColor("Orange", 255, 88, 0), new PMSColor("Warm Red", 249, 66, 58),
			new PMSColor("Rubine Red", 206, 0, 88), new PMSColor("Rhodamine Red", 225, 0, 152), new PMSColor("Purple", 187, 41, 187),
			new PMSColor("Violet", 68, 0, 153), new PMSColor("Reflex Blue", 16, 6, 159), new PMSColor("Process Blue", 0, 133, 202),
			new PMSColor("Cyan", 0, 174, 239), new PMSColor("Green", 0, 171, 132), new PMSColor("Lime", 120, 190, 32),
			new PMSColor("Black", 45, 41, 38), new PMSColor("Pink", 255, 130, 190), new PMSColor("Light Blue", 155, 203, 235),
			new PMSColor("Light Yellow", 255, 240, 120)
		};

		private static Color lastColor = Color.Empty;

		/// <summary>
		/// A random opaque colour. With saveInMemory the colour is remembered and the next such
		/// call gives a different one.
		/// </summary>
		public static Color RandomColor(Random rand, bool saveInMemory)
		{
			Color c;
			do
			{
				c = Color.FromArgb(rand.Next(256), rand.Next(256), rand.Next(256));
			} while (saveInMemory && c.ToArgb() == lastColor.ToArgb());
			if (saveInMemory)
				lastColor = c;
			return c;
		}

		public static Color RandomColor(Random rand)
		{
			return RandomColor(rand, false);
		}

		/// <summary>
		/// A colour with lightness 0.6..0.9.
		/// </summary>
		public static Color GetLightColor(Random rand)
		{
			return ColorSpaceConverter.HSL2Color(new HSL(rand.Next(360), 0.4 + rand.NextDouble() * 0.6, 0.6 + rand.NextDouble() * 0.3));
		}

		/// <summary>
		/// A colour with lightness 0.1..0.4.
		/// </summary>
		public static Color GetDarkColor(Random rand)
		{
			return ColorSpaceConverter.HSL2Color(new HSL(rand.Next(360), 0.4 + rand.NextDouble() * 0.6, 0.1 + rand.NextDouble() * 0.3));
		}

		/// <summary>
		/// A pop-art table colour lighter than 0.5.
		/// </summary>
		public static Color GetLightPopArtColor(Random rand)
		{
			return PopArtColor(rand, true, Color.Empty);
		}

		/// <summary>
		/// A pop-art table colour of lightness 0.5 or less that differs from other.
		/// </summary>
		public static Color GetDarkPopArtColor(Random rand, Color other)
		{
			return PopArtColor(rand, false, other);
		}

		private static Color PopArtColor(Random rand, bool light, Color other)
		{
			System.Collections.Generic.List<Color> list = new System.Collections.Generic.List<Color>();
			foreach (PMSColor pc in popArtColors)
			{
				if ((ColorSpaceConverter.RGB2HSL(pc.color).L > 0.5) == light && pc.color.ToArgb() != other.ToArgb())
					list.Add(pc.color);
			}
			return list[rand.Next(list.Count)];
		}
	}
}
