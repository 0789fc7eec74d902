using System;
using System.Collections.Generic;
using System.Drawing;

namespace ColorSpace
{
	/// <summary>
	/// A named group of colours, each with a name of its own.
	/// </summary>
	public class MyPalette
	{
		private Color[] colors;
		private string[] names;
		public string Groupname;

		public MyPalette(Color[] colors, string groupname)
		{
			this.colors = (Color[])colors.Clone();
			this.names = new string[colors.Length];
			for (int i = 0; i < names.Length; i++)
				names[i] = "";
			Groupname = groupname;
		}

		public Color[] Colors { get { return colors; } }

		public string[] Names { get { return names; } }

		public Color[] AllColors { get { return (Color[])colors.Clone(); } }

		/// <summary>
		/// Number of colours; a larger count repeats the last colour, a smaller one drops the
		/// colours at the end.
		/// </summary>
		public int Count
		{
			get { return colors.Length; }
			set
			{
				int old = colors.Length;
				Array.Resize(ref colors, Math.Max(0, value));
				Array.Resize(ref names, colors.Length);
				for (int i = old; i < colors.Length; i++)
				{
					colors[i] = old > 0 ? colors[old - 1] : Color.Black;
					names[i] = "";
				}
			}
		}

		public void SetColorName(int index, string name)
		{
			names[index] = name == null ? "" : name.Trim();
		}

		public MyPalette Clone()
		{
			MyPalette p = new MyPalette(colors, Groupname);
			p.names = (string[])names.Clone();
			return p;
		}

		public static string DefaultPaletteName()
		{
			return "Palette " + DateTime.Now.ToString("yyyy-MM-dd HH.mm.ss");
		}

		/// <summary>
		/// The count most used colours of the image, after reducing each channel to 8 levels;
		/// fewer when the image has fewer colours. Transparent pixels are left out.
		/// </summary>
		public static unsafe Color[] GetPallette(Bitmap bmp, int count)
		{
			Dictionary<int, long[]> bins = new Dictionary<int, long[]>();
			System.Drawing.Imaging.BitmapData data = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			for (int y = 0; y < bmp.Height; y++)
			{
				byte* p = (byte*)data.Scan0.ToPointer() + y * data.Stride;
				for (int x = 0; x < bmp.Width; x++, p += 4)
				{
					if (p[3] == 0) continue;
					int key = (p[2] >> 5) << 6 | (p[1] >> 5) << 3 | (p[0] >> 5);
					long[] bin;
					if (!bins.TryGetValue(key, out bin))
						bins[key] = bin = new long[4];
					bin[0]++;
					bin[1] += p[2];
					bin[2] += p[1];
					bin[3] += p[0];
				}
			}
			bmp.UnlockBits(data);
			List<long[]> list = new List<long[]>(bins.Values);
			list.Sort(delegate(long[] a, long[] b) { return b[0].CompareTo(a[0]); });
			Color[] result = new Color[Math.Min(count, list.Count)];
			for (int i = 0; i < result.Length; i++)
			{
				long[] b = list[i];
				result[i] = Color.FromArgb((int)(b[1] / b[0]), (int)(b[2] / b[0]), (int)(b[3] / b[0]));
			}
			return result;
		}
	}
}
