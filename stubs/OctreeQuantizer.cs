// Stand-in for an outside colour quantizer (namespace Quantize), written for this program's callers
// (GIFQuality, and the GIF encoder stand-in): builds an octree of the image's colours, merges its
// deepest nodes until at most maxColors leaves remain, and maps every pixel to the nearest palette
// colour, with Floyd-Steinberg error diffusion scaled by DitherLevel (0 none .. 8 full). Pixels
// with alpha below 128 get one extra, transparent palette entry.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Quantize
{
	public class OctreeQuantizer
	{
		private class Node
		{
			public bool Leaf;
			public int Count, Red, Green, Blue;
			public Node[] Children;
		}

		private int maxColors;
		private int maxColorBits;
		private int leafCount;
		private Node root;
		private List<Node>[] reducible;

		/// <summary>Error diffusion strength, 0 (none) to 8 (full Floyd-Steinberg).</summary>
		public int DitherLevel;

		/// <summary>Alpha below this counts as transparent.</summary>
		internal int AlphaThreshold = 128;

		/// <summary>Only every Step-th pixel goes into the tree (1 = all).</summary>
		internal int Step = 1;

		public OctreeQuantizer(int maxColors, int maxColorBits)
		{
			this.maxColors = Math.Max(1, Math.Min(255, maxColors));
			this.maxColorBits = Math.Max(1, Math.Min(8, maxColorBits));
		}

		/// <summary>Gives an 8bpp indexed copy of the image.</summary>
		public Bitmap Quantize(Bitmap image)
		{
			byte[] indices;
			Color[] palette;
			int transparent;
			Quantize(image, out indices, out palette, out transparent);

			int width = image.Width;
			int height = image.Height;
			Bitmap result = new Bitmap(width, height, PixelFormat.Format8bppIndexed);
			ColorPalette pal = result.Palette;
			for (int i = 0; i < pal.Entries.Length; i++)
				pal.Entries[i] = i < palette.Length ? palette[i] : Color.Black;
			result.Palette = pal;
			BitmapData data = result.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format8bppIndexed);
			for (int y = 0; y < height; y++)
				Marshal.Copy(indices, y * width, new IntPtr(data.Scan0.ToInt64() + (long)y * data.Stride), width);
			result.UnlockBits(data);
			if (image.HorizontalResolution > 0 && image.VerticalResolution > 0)
				result.SetResolution(image.HorizontalResolution, image.VerticalResolution);
			return result;
		}

		/// <summary>
		/// Palette index of every pixel (row by row), the palette, and the transparent index (-1
		/// when no pixel is transparent).
		/// </summary>
		internal void Quantize(Bitmap image, out byte[] indices, out Color[] palette, out int transparent)
		{
			int width = image.Width;
			int height = image.Height;
			int[] argb = new int[width * height];
			BitmapData data = image.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			for (int y = 0; y < height; y++)
				Marshal.Copy(new IntPtr(data.Scan0.ToInt64() + (long)y * data.Stride), argb, y * width, width);
			image.UnlockBits(data);

			// Build the tree.
			root = new Node();
			leafCount = 0;
			reducible = new List<Node>[maxColorBits];
			for (int i = 0; i < maxColorBits; i++)
				reducible[i] = new List<Node>();
			bool hasTransparent = false;
			for (int i = 0; i < argb.Length; i++)
			{
				if (((argb[i] >> 24) & 255) < AlphaThreshold)
				{
					hasTransparent = true;
					continue;
				}
				if (i % Step != 0)
					continue;
				Add(argb[i]);
				while (leafCount > maxColors)
					Reduce();
			}
			List<Color> colors = new List<Color>();
			Collect(root, colors);
			transparent = -1;
			if (hasTransparent)
			{
				transparent = colors.Count;
				colors.Add(Color.FromArgb(0, 0, 0, 0));
			}
			palette = colors.ToArray();

			// Map the pixels, spreading the error of each to its neighbours.
			indices = new byte[argb.Length];
			int opaque = transparent < 0 ? palette.Length : transparent;
			int[] cache = new int[1 << 18];
			for (int i = 0; i < cache.Length; i++)
				cache[i] = -1;
			float strength = Math.Max(0, Math.Min(8, DitherLevel)) / 8f;
			float[] err = new float[(width + 2) * 3 * 2];
			for (int y = 0; y < height; y++)
			{
				int cur = (y % 2) * (width + 2) * 3;
				int nxt = ((y + 1) % 2) * (width + 2) * 3;
				Array.Clear(err, nxt, (width + 2) * 3);
				for (int x = 0; x < width; x++)
				{
					int i = y * width + x;
					int c = argb[i];
					if (((c >> 24) & 255) < AlphaThreshold || opaque == 0)
					{
						indices[i] = (byte)Math.Max(0, transparent);
						continue;
					}
					int e = cur + (x + 1) * 3;
					int r = Clamp(((c >> 16) & 255) + err[e]);
					int g = Clamp(((c >> 8) & 255) + err[e + 1]);
					int b = Clamp((c & 255) + err[e + 2]);
					int key = ((r >> 2) << 12) | ((g >> 2) << 6) | (b >> 2);
					int index = cache[key];
					if (index < 0)
						cache[key] = index = Nearest(palette, opaque, r, g, b);
					indices[i] = (byte)index;
					if (strength > 0)
					{
						Color p = palette[index];
						float[] d = { (r - p.R) * strength, (g - p.G) * strength, (b - p.B) * strength };
						int n = nxt + (x + 1) * 3;
						for (int k = 0; k < 3; k++)
						{
							err[e + 3 + k] += d[k] * 7 / 16;
							err[n - 3 + k] += d[k] * 3 / 16;
							err[n + k] += d[k] * 5 / 16;
							err[n + 3 + k] += d[k] / 16;
						}
					}
				}
			}
		}

		private static int Clamp(float v)
		{
			return v < 0 ? 0 : v > 255 ? 255 : (int)(v + 0.5f);
		}

		private static int Nearest(Color[] palette, int count, int r, int g, int b)
		{
			int best = 0, bestDistance = int.MaxValue;
			for (int i = 0; i < count; i++)
			{
				int dr = palette[i].R - r, dg = palette[i].G - g, db = palette[i].B - b;
				int distance = dr * dr + dg * dg + db * db;
				if (distance < bestDistance)
				{
					best = i;
					bestDistance = distance;
				}
			}
			return best;
		}

		private void Add(int argb)
		{
			int r = (argb >> 16) & 255, g = (argb >> 8) & 255, b = argb & 255;
			Node node = root;
			for (int level = 0; !node.Leaf; level++)
			{
				if (level == maxColorBits)
				{
					node.Leaf = true;
					leafCount++;
					break;
				}
				if (node.Children == null)
				{
					node.Children = new Node[8];
					reducible[level].Add(node);
				}
				int shift = 7 - level;
				int child = (((r >> shift) & 1) << 2) | (((g >> shift) & 1) << 1) | ((b >> shift) & 1);
				if (node.Children[child] == null)
					node.Children[child] = new Node();
				node = node.Children[child];
			}
			node.Count++;
			node.Red += r;
			node.Green += g;
			node.Blue += b;
		}

		/// <summary>Folds the children of the most recently split deepest node into it.</summary>
		private void Reduce()
		{
			int level = maxColorBits - 1;
			while (level > 0 && reducible[level].Count == 0)
				level--;
			List<Node> list = reducible[level];
			if (list.Count == 0)
				return;
			Node node = list[list.Count - 1];
			list.RemoveAt(list.Count - 1);
			int children = 0;
			foreach (Node child in node.Children)
			{
				if (child == null)
					continue;
				Fold(child, node);
				children++;
			}
			node.Children = null;
			node.Leaf = true;
			leafCount -= children - 1;
		}

		private static void Fold(Node child, Node into)
		{
			into.Count += child.Count;
			into.Red += child.Red;
			into.Green += child.Green;
			into.Blue += child.Blue;
		}

		private static void Collect(Node node, List<Color> colors)
		{
			if (node.Leaf)
			{
				if (node.Count > 0)
				{
					colors.Add(Color.FromArgb(node.Red / node.Count, node.Green / node.Count, node.Blue / node.Count));
				}
				return;
			}
			if (node.Children != null)
				foreach (Node child in node.Children)
					if (child != null)
						Collect(child, colors);
		}
	}
}
