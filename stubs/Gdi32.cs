// Stand-in for the gdi32 screen colour pick (CreateDC("Display"), GetPixel, DeleteDC) of the
// eyedropper buttons, done with Graphics.CopyFromScreen so it runs under Mono. GetPixel gives a
// COLORREF, 0x00BBGGRR.
using System;
using System.Drawing;

namespace RenleZa
{
	public static class Gdi32
	{
		public static IntPtr CreateDC(string strDriver, string strDevice, string strOutput, IntPtr pData)
		{
			return new IntPtr(1);
		}

		public static bool DeleteDC(IntPtr hdc)
		{
			return true;
		}

		public static int GetPixel(IntPtr hdc, int x, int y)
		{
			using (Bitmap bm = new Bitmap(1, 1))
			{
				using (Graphics g = Graphics.FromImage(bm))
					g.CopyFromScreen(x, y, 0, 0, new Size(1, 1));
				Color c = bm.GetPixel(0, 0);
				return c.R | (c.G << 8) | (c.B << 16);
			}
		}
	}
}
