using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using ColorSpace;

namespace RenleZa
{
	/// <summary>
	/// Reduces the image to at most Int1 colours found by median cut: the pixels' colours are
	/// split, the box with the widest channel at its median, until there are Int1 boxes; each box
	/// gives its mean colour, and every pixel takes the nearest of them. The colours found are kept in palette.
	/// </summary>
	public class ReduceColors : Filter
	{
		public Color[] palette;

		public override void Init()
		{
			effectType = EffectType.ReduceColors;
			info.Initialize(effectType, false, false, true,
				new IntParameter[] { new IntParameter(LanguageItem.ColorCount, 8, 2, 256, LanguageItem.Colors, "") },
				(BoolParameter[])null, (ColorParameter[])null, (ListParameter[])null);
		}

		public override IFilter Clone()
		{
			return info.Clone(new ReduceColors());
		}

		public ReduceColors()
		{
			Init();
		}

		public override unsafe Bitmap Apply(Bitmap srcImg)
		{
			Bitmap dstImg = MyImage.Clone(srcImg, PixelFormat.Format32bppArgb);
			int width = dstImg.Width;
			int height = dstImg.Height;
			BitmapData data = dstImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

			// The colours as 0xRRGGBB, at most about 65536 of them taken evenly over the image, so
			// the boxes are split by how many pixels they hold.
			List<int> colors = new List<int>();
			int step = Math.Max(1, width * height / 65536);
			for (int i = 0; i < width * height; i += step)
				colors.Add(((int*)((byte*)data.Scan0 + (i / width) * data.Stride))[i % width] & 0xFFFFFF);
			List<List<int>> boxes = new List<List<int>>();
			boxes.Add(colors);
			while (boxes.Count < info.Int1)
			{
				// The box whose widest channel spreads most is split next.
				int best = -1, bestShift = 0, bestRange = 0;
				for (int i = 0; i < boxes.Count; i++)
				{
					for (int shift = 0; shift <= 16; shift += 8)
					{
						int min = 255, max = 0;
						foreach (int c in boxes[i])
						{
							int v = (c >> shift) & 255;
							min = Math.Min(min, v);
							max = Math.Max(max, v);
						}
						if (boxes[i].Count > 1 && max - min > bestRange)
						{
							best = i;
							bestShift = shift;
							bestRange = max - min;
						}
					}
				}
				if (best < 0)
					break;
				List<int> box = boxes[best];
				int s = bestShift;
				box.Sort(delegate(int a, int b) { return ((a >> s) & 255).CompareTo((b >> s) & 255); });
				// The cut goes next to the median where the level changes, so no level lies in
				// both halves.
				int k = box.Count / 2;
				while (k < box.Count && ((box[k] >> s) & 255) == ((box[k - 1] >> s) & 255))
					k++;
				if (k == box.Count)
				{
					k = box.Count / 2;
					while (((box[k] >> s) & 255) == ((box[k - 1] >> s) & 255))
						k--;
				}
				boxes.Add(box.GetRange(k, box.Count - k));
				boxes[best] = box.GetRange(0, k);
			}
			palette = new Color[boxes.Count];
			for (int i = 0; i < boxes.Count; i++)
			{
				long r = 0, g = 0, b = 0;
				foreach (int c in boxes[i])
				{
					r += (c >> 16) & 255;
					g += (c >> 8) & 255;
					b += c & 255;
				}
				int n = Math.Max(1, boxes[i].Count);
				palette[i] = Color.FromArgb((int)(r / n), (int)(g / n), (int)(b / n));
			}

			Dictionary<int, int> map = new Dictionary<int, int>();
			for (int y = 0; y < height; y++)
			{
				int* p = (int*)((byte*)data.Scan0 + y * data.Stride);
				for (int x = 0; x < width; x++)
				{
					int key = p[x] & 0xFFFFFF, value;
					if (!map.TryGetValue(key, out value))
					{
						value = MyColor.GetNearestColor(palette, Color.FromArgb(key)).ToArgb() & 0xFFFFFF;
						map[key] = value;
					}
					p[x] = (p[x] & unchecked((int)0xFF000000)) | value;
				}
			}
			dstImg.UnlockBits(data);
			return ApplyBrush(srcImg, dstImg);
		}
	}
}
