using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;
using RenleZa;

namespace ColorSpace
{
	/// <summary>
	/// The list of colour palettes of the palette dialog, stored as XML:
	/// &lt;Palettes&gt;&lt;Palette name=".."&gt;&lt;Color value="#RRGGBB" name=".."/&gt;..
	/// </summary>
	public class MyPaletteList
	{
		private List<MyPalette> palettes = new List<MyPalette>();

		public MyPaletteList()
		{
			Reload();
		}

		public int Count { get { return palettes.Count; } }

		public MyPalette GetPalette(int index)
		{
			return index >= 0 && index < palettes.Count ? palettes[index] : null;
		}

		/// <summary>
		/// Puts the palette at the top of the list.
		/// </summary>
		public void InsertPalette(MyPalette palette)
		{
			palettes.Insert(0, palette);
		}

		public void InsertPalette(Color[] colors, string name)
		{
			InsertPalette(new MyPalette(colors, name));
		}

		public void RemoveAt(int index)
		{
			palettes.RemoveAt(index);
		}

		public void Swap(int index1, int index2)
		{
			MyPalette p = palettes[index1];
			palettes[index1] = palettes[index2];
			palettes[index2] = p;
		}

		/// <summary>
		/// Makes this list a copy of list, so that changes to one leave the other as it is.
		/// </summary>
		public void Populate(MyPaletteList list)
		{
			palettes.Clear();
			foreach (MyPalette p in list.palettes)
				palettes.Add(p.Clone());
		}

		/// <summary>
		/// Back to the built-in palettes.
		/// </summary>
		public void Reload()
		{
			palettes.Clear();
			OpenPopArtColors();
			palettes.Add(new MyPalette(new Color[] { Color.Black, Color.FromArgb(64, 64, 64), Color.FromArgb(128, 128, 128), Color.FromArgb(192, 192, 192), Color.White }, "Grayscale"));
			palettes.Add(new MyPalette(new Color[] { Color.Red, Color.Orange, Color.Yellow, Color.Green, Color.Blue, Color.Indigo, Color.Violet }, "Rainbow"));
		}

		/// <summary>
		/// Puts the pop-art printing colours first in the list.
		/// </summary>
		public void OpenPopArtColors()
		{
			Color[] colors = new Color[PMS.popArtColors.Length];
			for (int i = 0; i < colors.Length; i++)
				colors[i] = PMS.popArtColors[i].color;
			MyPalette p = new MyPalette(colors, "Pop Art");
			for (int i = 0; i < colors.Length; i++)
				p.SetColorName(i, PMS.popArtColors[i].name);
			palettes.Insert(0, p);
		}

		/// <summary>
		/// count colours of one random hue scheme: the hues are spread evenly from a random start,
		/// lightness and saturation vary.
		/// </summary>
		public static Color[] RandomPalette(Random rand, int count)
		{
			Color[] colors = new Color[count];
			double hue = rand.Next(360), step = 360.0 / Math.Max(1, count);
			for (int i = 0; i < count; i++)
				colors[i] = ColorSpaceConverter.HSL2Color(new HSL(hue + i * step, 0.5 + rand.NextDouble() * 0.5, 0.25 + rand.NextDouble() * 0.5));
			return colors;
		}

		public void OpenXML(string file, StaticVariables staticVariables)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(file);
			palettes.Clear();
			foreach (XmlElement pe in doc.DocumentElement.GetElementsByTagName("Palette"))
			{
				XmlNodeList list = pe.GetElementsByTagName("Color");
				Color[] colors = new Color[list.Count];
				for (int i = 0; i < list.Count; i++)
					colors[i] = ColorSpaceConverter.HEX2Color(((XmlElement)list[i]).GetAttribute("value"));
				MyPalette p = new MyPalette(colors, pe.GetAttribute("name"));
				for (int i = 0; i < list.Count; i++)
					p.SetColorName(i, ((XmlElement)list[i]).GetAttribute("name"));
				palettes.Add(p);
			}
		}

		public void SaveXML(string file, StaticVariables staticVariables)
		{
			XmlDocument doc = new XmlDocument();
			XmlElement root = doc.CreateElement("Palettes");
			doc.AppendChild(root);
			foreach (MyPalette p in palettes)
			{
				XmlElement pe = doc.CreateElement("Palette");
				pe.SetAttribute("name", p.Groupname);
				for (int i = 0; i < p.Count; i++)
				{
					XmlElement ce = doc.CreateElement("Color");
					ce.SetAttribute("value", ColorSpaceConverter.Color2HEX(p.Colors[i]));
					ce.SetAttribute("name", p.Names[i]);
					pe.AppendChild(ce);
				}
				root.AppendChild(pe);
			}
			doc.Save(file);
		}
	}
}
