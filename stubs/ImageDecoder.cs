// Stand-in for an outside PSD library (namespace PhotoshopFile), written for this program's callers
// (MyPsdFile, MyImage): turns the merged image or one layer of a loaded PsdFile into a 32bpp ARGB
// bitmap (RGB, grayscale, duotone, indexed, CMYK and bitmap modes; 1, 8 and 16 bits per channel).
// Gives null when there is nothing to decode.
using System.Drawing;
using System.Drawing.Imaging;

namespace PhotoshopFile
{
	public static class ImageDecoder
	{
		public static Bitmap DecodeImage(PsdFile psdFile)
		{
			if (psdFile.ImageData == null)
				return null;
			int colors = psdFile.ColorChannels;
			byte[][] planes = new byte[colors][];
			for (int c = 0; c < colors && c < psdFile.ImageData.Length; c++)
				planes[c] = psdFile.ImageData[c];
			byte[] alpha = psdFile.AbsoluteAlpha && psdFile.ImageData.Length > colors ? psdFile.ImageData[colors] : null;
			return Decode(psdFile, psdFile.Columns, psdFile.Rows, planes, alpha);
		}

		public static Bitmap DecodeImage(Layer layer)
		{
			PsdFile psdFile = layer.PsdFile;
			byte[][] planes = new byte[psdFile.ColorChannels][];
			for (short c = 0; c < planes.Length; c++)
				if (layer.SortedChannels.ContainsKey(c))
					planes[c] = layer.SortedChannels[c].ImageData;
			byte[] alpha = layer.SortedChannels.ContainsKey(-1) ? layer.SortedChannels[-1].ImageData : null;
			return Decode(psdFile, layer.Rect.Width, layer.Rect.Height, planes, alpha);
		}

		private static int Sample(byte[] plane, int rowBytes, int depth, int x, int y)
		{
			if (depth == 1)
				return ((plane[y * rowBytes + x / 8] >> (7 - x % 8)) & 1) != 0 ? 0 : 255;
			return plane[y * rowBytes + x * (depth / 8)];
		}

		private unsafe static Bitmap Decode(PsdFile psdFile, int width, int height, byte[][] planes, byte[] alpha)
		{
			int depth = psdFile.Depth;
			PsdFile.ColorModes mode = psdFile.ColorMode;
			// Lab and Multichannel images give null here, where the library converts them to RGB.
			if (width <= 0 || height <= 0 || (depth != 1 && depth != 8 && depth != 16) || mode == PsdFile.ColorModes.Lab || mode == PsdFile.ColorModes.Multichannel)
				return null;
			int rowBytes = psdFile.BytesPerRow(width);
			foreach (byte[] plane in planes)
				if (plane == null || plane.Length < height * rowBytes)
					return null;
			if (alpha != null && alpha.Length < height * rowBytes)
				alpha = null;

			Bitmap bm = new Bitmap(width, height, PixelFormat.Format32bppArgb);
			BitmapData data = bm.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
			for (int y = 0; y < height; y++)
			{
				byte* p = (byte*)data.Scan0.ToPointer() + y * data.Stride;
				for (int x = 0; x < width; x++, p += 4)
				{
					int v = Sample(planes[0], rowBytes, depth, x, y);
					int r = v, g = v, b = v;
					if (mode == PsdFile.ColorModes.RGB)
					{
						g = Sample(planes[1], rowBytes, depth, x, y);
						b = Sample(planes[2], rowBytes, depth, x, y);
					}
					else if (mode == PsdFile.ColorModes.CMYK)
					{
						// The file stores ink inverted: 255 is no ink.
						int k = Sample(planes[3], rowBytes, depth, x, y);
						r = v * k / 255;
						g = Sample(planes[1], rowBytes, depth, x, y) * k / 255;
						b = Sample(planes[2], rowBytes, depth, x, y) * k / 255;
					}
					else if (mode == PsdFile.ColorModes.Indexed && psdFile.ColorModeData.Length >= 768)
					{
						r = psdFile.ColorModeData[v];
						g = psdFile.ColorModeData[256 + v];
						b = psdFile.ColorModeData[512 + v];
					}
					p[0] = (byte)b;
					p[1] = (byte)g;
					p[2] = (byte)r;
					p[3] = alpha == null ? (byte)255 : (byte)Sample(alpha, rowBytes, depth, x, y);
				}
			}
			bm.UnlockBits(data);
			return bm;
		}
	}
}
