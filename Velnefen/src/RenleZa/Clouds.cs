using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace RenleZa
{
	/// <summary>
	/// Renders clouds: fractal value noise whose largest features are Int1 pixels across, each
	/// finer octave weighted by Int2 percent of the one before (more gives rougher clouds). The
	/// noise runs from Color1 (lowest) over Color2 to Color3 (highest). SkyGlow lays the clouds
	/// over the image with the screen mode; the other types replace the image with them.
	/// </summary>
	public class Clouds : Filter
	{
		public override void Init()
		{
			info.Initialize(effectType, false, false, true,
				new IntParameter[] {
					new IntParameter(LanguageItem.Size, 250, 2, 2000, LanguageItem.Pixels, "px"),
					new IntParameter(LanguageItem.Strength, 50, 0, 100, LanguageItem.Strength, "%") },
				(BoolParameter[])null,
				new ColorParameter[] {
					new ColorParameter(LanguageItem.Color1, Color.FromArgb(0, 0, 0), LanguageItem.Color1),
					new ColorParameter(LanguageItem.Color2, Color.FromArgb(128, 128, 128), LanguageItem.Color2),
					new ColorParameter(LanguageItem.Color3, Color.FromArgb(255, 255, 255), LanguageItem.Color3) },
				(ListParameter[])null);
		}

		public override IFilter Clone()
		{
			return info.Clone(new Clouds(effectType));
		}

		public Clouds(EffectType effectType)
		{
			this.effectType = effectType;
			Init();
		}

		public override unsafe Bitmap Apply(Bitmap srcImg)
		{
			int width = srcImg.Width, height = srcImg.Height;
			int seed = rand.Next();
			double persistence = info.Int2 / 100.0;
			Color c1 = info.Color1, c2 = info.Color2, c3 = info.Color3;
			bool glow = effectType == EffectType.SkyGlow;

			Bitmap dstImg = MyImage.Clone(srcImg, PixelFormat.Format32bppArgb);
			BitmapData data = dstImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			int[] pixels = new int[width * height];
			Marshal.Copy(data.Scan0, pixels, 0, pixels.Length);
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					double sum = 0, weight = 1, total = 0, scale = Math.Max(2, info.Int1);
					for (int octave = 0; octave < 8 && scale >= 1; octave++)
					{
						sum += weight * Noise(x / scale, y / scale, seed + octave);
						total += weight;
						weight *= persistence;
						scale /= 2;
					}
					double v = total > 0 ? sum / total : 0.5;
					Color a = v < 0.5 ? c1 : c2, b = v < 0.5 ? c2 : c3;
					double t = v < 0.5 ? v * 2 : v * 2 - 1;
					int r = (int)(a.R + (b.R - a.R) * t), g = (int)(a.G + (b.G - a.G) * t), bl = (int)(a.B + (b.B - a.B) * t);
					int i = y * width + x, old = pixels[i];
					if (glow)
					{
						// Screen: 255 - (255 - a) * (255 - b) / 255 per channel.
						r = 255 - (255 - r) * (255 - ((old >> 16) & 255)) / 255;
						g = 255 - (255 - g) * (255 - ((old >> 8) & 255)) / 255;
						bl = 255 - (255 - bl) * (255 - (old & 255)) / 255;
						pixels[i] = (old & unchecked((int)0xFF000000)) | (r << 16) | (g << 8) | bl;
					}
					else
					{
						pixels[i] = unchecked((int)0xFF000000) | (r << 16) | (g << 8) | bl;
					}
				}
			}
			Marshal.Copy(pixels, 0, data.Scan0, pixels.Length);
			dstImg.UnlockBits(data);
			return ApplyBrush(srcImg, dstImg);
		}

		/// <summary>
		/// Smoothly interpolated lattice noise in 0..1.
		/// </summary>
		private static double Noise(double x, double y, int seed)
		{
			int x0 = (int)Math.Floor(x), y0 = (int)Math.Floor(y);
			double fx = x - x0, fy = y - y0;
			fx = fx * fx * (3 - 2 * fx);
			fy = fy * fy * (3 - 2 * fy);
			double top = Lattice(x0, y0, seed) + (Lattice(x0 + 1, y0, seed) - Lattice(x0, y0, seed)) * fx;
			double bottom = Lattice(x0, y0 + 1, seed) + (Lattice(x0 + 1, y0 + 1, seed) - Lattice(x0, y0 + 1, seed)) * fx;
			return top + (bottom - top) * fy;
		}

		private static double Lattice(int x, int y, int seed)
		{
			unchecked
			{
				int n = x * 374761393 + y * 668265263 + seed * 1442695041;
				n = (n ^ (n >> 13)) * 1274126177;
				return ((n ^ (n >> 16)) & 0xFFFF) / 65535.0;
			}
		}
	}
}
