using System.Drawing;
using System.Drawing.Imaging;
using Velnefen;

namespace RenleZa
{
	/// <summary>
	/// Histograms of the red, green and blue channels of an image; pixels with zero alpha are
	/// left out.
	/// </summary>
	public class ImageStatistics
	{
		private Histogram2 red;
		private Histogram2 green;
		private Histogram2 blue;
		private bool isGrayscale = true;

		public Histogram2 Red { get { return red; } }
		public Histogram2 Green { get { return green; } }
		public Histogram2 Blue { get { return blue; } }

		/// <summary>
		/// True when every counted pixel has red = green = blue.
		/// </summary>
		public bool IsGrayscale { get { return isGrayscale; } }

		public unsafe ImageStatistics(Bitmap bmp)
		{
			int[] r = new int[256], g = new int[256], b = new int[256];
			int width = bmp.Width, height = bmp.Height;
			BitmapData data = bmp.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			for (int y = 0; y < height; y++)
			{
				byte* p = (byte*)data.Scan0.ToPointer() + y * data.Stride;
				for (int x = 0; x < width; x++, p += 4)
				{
					if (p[3] == 0) continue;
					r[p[2]]++;
					g[p[1]]++;
					b[p[0]]++;
					if (p[0] != p[1] || p[1] != p[2])
						isGrayscale = false;
				}
			}
			bmp.UnlockBits(data);
			red = new Histogram2(r);
			green = new Histogram2(g);
			blue = new Histogram2(b);
		}
	}
}
