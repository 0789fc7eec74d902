using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using RenleZa;

namespace ColorSpace
{
	/// <summary>
	/// Adobe Swatch Exchange files: "ASEF", version 1.0, a block count and blocks (0xC001 group
	/// start, 0xC002 group end, 0x0001 colour), all numbers big-endian, names UTF-16 with a
	/// closing zero. A colour holds a model ("RGB ", "CMYK", "Gray", "LAB "), its float values
	/// and a type.
	/// </summary>
	public static class ASEFile
	{
		/// <summary>
		/// The colours of the file as one palette, named after its first group or else after the
		/// file.
		/// </summary>
		public static MyPalette Open(string file, StaticVariables staticVariables)
		{
			using (BinaryReader r = new BinaryReader(File.OpenRead(file)))
			{
				if (Encoding.ASCII.GetString(r.ReadBytes(4)) != "ASEF")
					throw new InvalidDataException(file);
				ReadUInt16(r);
				ReadUInt16(r);
				uint blocks = ReadUInt32(r);
				string group = null;
				List<Color> colors = new List<Color>();
				List<string> names = new List<string>();
				for (uint b = 0; b < blocks; b++)
				{
					int type = ReadUInt16(r);
					uint length = ReadUInt32(r);
					long end = r.BaseStream.Position + length;
					if (type == 0xC001 && group == null)
						group = ReadName(r);
					else if (type == 0x0001)
					{
						names.Add(ReadName(r));
						string model = Encoding.ASCII.GetString(r.ReadBytes(4));
						int n = model == "CMYK" ? 4 : model == "Gray" ? 1 : 3;
						float[] v = new float[n];
						for (int i = 0; i < n; i++)
							v[i] = ReadSingle(r);
						colors.Add(ToColor(model, v));
					}
					r.BaseStream.Position = end;
				}
				MyPalette p = new MyPalette(colors.ToArray(), group ?? Path.GetFileNameWithoutExtension(file));
				for (int i = 0; i < names.Count; i++)
					p.SetColorName(i, names[i]);
				return p;
			}
		}

		/// <summary>
		/// Writes the palette as one group of RGB colours.
		/// </summary>
		public static void Save(string file, MyPalette palette, StaticVariables staticVariables)
		{
			using (BinaryWriter w = new BinaryWriter(File.Create(file)))
			{
				w.Write(Encoding.ASCII.GetBytes("ASEF"));
				Write(w, (ushort)1);
				Write(w, (ushort)0);
				Write(w, (uint)(palette.Count + 2));
				Write(w, (ushort)0xC001);
				Write(w, (uint)(2 + 2 * (palette.Groupname.Length + 1)));
				WriteName(w, palette.Groupname);
				for (int i = 0; i < palette.Count; i++)
				{
					string name = palette.Names[i];
					Write(w, (ushort)0x0001);
					Write(w, (uint)(2 + 2 * (name.Length + 1) + 4 + 12 + 2));
					WriteName(w, name);
					w.Write(Encoding.ASCII.GetBytes("RGB "));
					Color c = palette.Colors[i];
					Write(w, c.R / 255f);
					Write(w, c.G / 255f);
					Write(w, c.B / 255f);
					Write(w, (ushort)2);
				}
				Write(w, (ushort)0xC002);
				Write(w, (uint)0);
			}
		}

		private static Color ToColor(string model, float[] v)
		{
			switch (model)
			{
				case "CMYK":
					return Color.FromArgb(Byte((1 - v[0]) * (1 - v[3])), Byte((1 - v[1]) * (1 - v[3])), Byte((1 - v[2]) * (1 - v[3])));
				case "Gray":
					return Color.FromArgb(Byte(v[0]), Byte(v[0]), Byte(v[0]));
				case "LAB ":
					// L in 0..1 (times 100), a and b as they are; D65 white, sRGB.
					double fy = (v[0] * 100 + 16) / 116, fx = fy + v[1] / 500, fz = fy - v[2] / 200;
					double x = 0.95047 * LabF(fx), y = LabF(fy), z = 1.08883 * LabF(fz);
					return Color.FromArgb(Byte(Gamma(3.2406 * x - 1.5372 * y - 0.4986 * z)), Byte(Gamma(-0.9689 * x + 1.8758 * y + 0.0415 * z)), Byte(Gamma(0.0557 * x - 0.2040 * y + 1.0570 * z)));
				default:
					return Color.FromArgb(Byte(v[0]), Byte(v[1]), Byte(v[2]));
			}
		}

		private static double LabF(double t) { return t > 6.0 / 29 ? t * t * t : 3 * 36.0 / 841 * (t - 4.0 / 29); }

		private static double Gamma(double c) { return c <= 0.0031308 ? 12.92 * c : 1.055 * Math.Pow(c, 1 / 2.4) - 0.055; }

		private static int Byte(double v) { return (int)Math.Round(Math.Max(0, Math.Min(1, v)) * 255); }

		private static string ReadName(BinaryReader r)
		{
			int length = ReadUInt16(r);
			string s = Encoding.BigEndianUnicode.GetString(r.ReadBytes(2 * length));
			return s.TrimEnd('\0');
		}

		private static void WriteName(BinaryWriter w, string name)
		{
			Write(w, (ushort)(name.Length + 1));
			w.Write(Encoding.BigEndianUnicode.GetBytes(name + "\0"));
		}

		private static int ReadUInt16(BinaryReader r) { byte[] b = r.ReadBytes(2); return b[0] << 8 | b[1]; }

		private static uint ReadUInt32(BinaryReader r) { byte[] b = r.ReadBytes(4); Array.Reverse(b); return BitConverter.ToUInt32(b, 0); }

		private static float ReadSingle(BinaryReader r) { byte[] b = r.ReadBytes(4); Array.Reverse(b); return BitConverter.ToSingle(b, 0); }

		private static void Write(BinaryWriter w, ushort v) { w.Write((byte)(v >> 8)); w.Write((byte)v); }

		private static void Write(BinaryWriter w, uint v) { byte[] b = BitConverter.GetBytes(v); Array.Reverse(b); w.Write(b); }

		private static void Write(BinaryWriter w, float v) { byte[] b = BitConverter.GetBytes(v); Array.Reverse(b); w.Write(b); }
	}
}
