using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using RenleZa;

namespace PopArtLibrary
{
	/// <summary>
	/// Warhol-style pop art: the photo is cut into ColorCount brightness bands (Poster's bands,
	/// centred by contrast) and each band is painted in a colour of a scheme. A filter (Che,
	/// Marilyn...) has up to COLOR_COUNT schemes in wc; the checked ones are used panel after
	/// panel. With multiply the photo is repeated width x height times, else the one photo is cut
	/// into width x height parts. combine puts other images (imageOrder) into the panels.
	/// </summary>
	public class BasicWarhol : Filter
	{
		public const int FILTER_CHE = 0, FILTER_MARILYN = 1, FILTER_TEN_MARILYNS = 2, FILTER_COUPE = 3, FILTER_SELF_PORTRAIT1 = 4,
			FILTER_MERCEDES = 5, FILTER_COCACOLA = 6, FILTER_SELF_PORTRAIT2 = 7, FILTER_MAO = 8, FILTER_DOLLAR_SIGN = 9;
		public const int FILTER_COUNT = 10, COLOR_COUNT = 10;

		private static readonly EffectType[] effectTypes = { EffectType.Che, EffectType.Marilyn, EffectType.TenMarilyns, EffectType.Coupe, EffectType.SelfPortrait1,
			EffectType.Mercedes, EffectType.CocaCola, EffectType.SelfPortrait2, EffectType.Mao, EffectType.DollarSign };
		private static readonly int[] colorCounts = { 3, 4, 4, 1, 2, 3, 3, 3, 3, 3 };
		// Default schemes, dark to light: two-colour filters take the first and last, three-colour
		// ones the first, second and last, Coupe the second.
		private static readonly int[,] schemes = {
			{ 0x000000, 0xE8202A, 0xF6E500, 0xFFFFFF }, { 0x1D2B8F, 0xF05A9A, 0xFFD400, 0x9FE2F0 }, { 0x3B1E08, 0xFF7F00, 0x8CD23C, 0xFFF3B0 },
			{ 0x4A0E4E, 0x00A6D6, 0xFF5E3A, 0xF9E79F }, { 0x0B3D2E, 0xE4007C, 0xF9A11B, 0xC5F2E7 }, { 0x2C2C54, 0x40C057, 0xFF3F80, 0xFFE66D },
			{ 0x7A0019, 0x3F8EFC, 0xFFC1CC, 0xF4F1BB }, { 0x102542, 0xF87060, 0xB3A394, 0xCDD7D6 }, { 0x000000, 0x6A0DAD, 0x00E5E5, 0xFFFF66 },
			{ 0x5D2E0C, 0x1B998B, 0xED217C, 0xFFFD82 } };

		public new Random rand = new Random();
		public WarholColors[,] wc = new WarholColors[FILTER_COUNT, COLOR_COUNT];
		public int[] wc_len = new int[FILTER_COUNT];
		private bool[,] check = new bool[FILTER_COUNT, COLOR_COUNT];
		private int filter = FILTER_CHE;
		public int index = 0;
		public int width = 3, height = 3, spacing = 5;
		public Color backcolor = Color.White, textcolor = Color.Black;
		public bool multiply = true, combine = false, signature = false, transparent = false, rotate = false;
		public int contrast = 8, transparency = 0, blur = 0, levels = 0, threshold = 128, binarizationMethod = 0;
		public bool isCollage = false, isCustomColorsPreview = false, disposeImages = false;
		public int collageAspectRatio = 0, collageTemplate = 0, collagePhotoCount = 4, collageBorder = 5;
		public Color collageBorderColor = Color.White;
		public bool collageTransparent = false;
		private int[] imageOrder = new int[0];
		private List<Rectangle> tiles = new List<Rectangle>();
		private Bitmap cacheSrc, cacheImg;
		private string cacheKey;
		private StaticVariables staticVariables;

		public BasicWarhol(StaticVariables staticVariables, int filter)
		{
			this.staticVariables = staticVariables;
			for (int f = 0; f < FILTER_COUNT; f++)
			{
				wc_len[f] = COLOR_COUNT;
				for (int i = 0; i < COLOR_COUNT; i++) { wc[f, i] = DefaultColors(f, i); check[f, i] = true; }
			}
			Filter = filter;
			Init();
		}

		public override void Init()
		{
			effectType = effectTypes[filter];
			info.Initialize(effectType, false, true, true);
		}

		public override IFilter Clone()
		{
			BasicWarhol bw = new BasicWarhol(staticVariables, filter);
			bw.Open(Save());
			return bw;
		}

		public int Filter
		{
			get { return filter; }
			set
			{
				filter = Math.Max(0, Math.Min(FILTER_COUNT - 1, value));
				effectType = effectTypes[filter];
				if (filter == FILTER_TEN_MARILYNS) { width = 5; height = 2; multiply = true; }
			}
		}

		public int ColorCount { get { return colorCounts[filter]; } }
		public int Index { get { return index; } }

		private static WarholColors DefaultColors(int filter, int scheme)
		{
			Color[] c = new Color[4];
			for (int k = 0; k < 4; k++) c[k] = Color.FromArgb(255, Color.FromArgb(schemes[scheme, k]));
			int n = colorCounts[filter];
			WarholColors w = n == 1 ? new WarholColors(c[1].R, c[1].G, c[1].B)
				: n == 2 ? new WarholColors(c[0].R, c[0].G, c[0].B, c[3].R, c[3].G, c[3].B)
				: n == 3 ? new WarholColors(c[0].R, c[0].G, c[0].B, c[1].R, c[1].G, c[1].B, c[3].R, c[3].G, c[3].B)
				: new WarholColors(c[0].R, c[0].G, c[0].B, c[1].R, c[1].G, c[1].B, c[2].R, c[2].G, c[2].B, c[3].R, c[3].G, c[3].B);
			return w;
		}

		#region colours
		public bool Checked(int i) { return check[filter, i]; }
		public void Checked(int i, bool value) { check[filter, i] = value; }

		/// <summary>
		/// Checks every scheme (all), or none, or with first only the first one.
		/// </summary>
		public void InitCheckboxes(bool all, bool first)
		{
			for (int i = 0; i < COLOR_COUNT; i++) check[filter, i] = all || (first && i == 0);
		}

		/// <summary>
		/// Colour i (1..ColorCount) of the scheme at index.
		/// </summary>
		public Color GetColor(int i) { return wc[filter, index].Colors[i - 1]; }
		public void SetColor(int i, Color color) { wc[filter, index].Colors[i - 1] = color; }

		public void InitColors() { wc[filter, index] = DefaultColors(filter, index); }

		public override void RandomColors()
		{
			for (int s = 0; s < wc_len[filter]; s++)
				for (int i = 0; i < ColorCount; i++)
					wc[filter, s].Colors[i] = Color.FromArgb(rand.Next(256), rand.Next(256), rand.Next(256));
		}

		public void CopyColors(BasicWarhol from, int i)
		{
			wc[filter, i] = new WarholColors(from.wc[filter, i]);
		}

		public List<Color[]> GetSelectedColors()
		{
			List<Color[]> list = new List<Color[]>();
			foreach (int s in CheckedSchemes()) list.Add(wc[filter, s].ToArray());
			return list;
		}

		private List<int> CheckedSchemes()
		{
			List<int> list = new List<int>();
			for (int i = 0; i < wc_len[filter]; i++) if (check[filter, i]) list.Add(i);
			return list;
		}

		/// <summary>
		/// The settings and every scheme of the filter back to their defaults.
		/// </summary>
		public void Reset()
		{
			width = height = 3; spacing = 5; backcolor = Color.White; textcolor = Color.Black;
			multiply = true; combine = signature = transparent = false;
			contrast = 8; transparency = blur = levels = binarizationMethod = 0; threshold = 128;
			for (int i = 0; i < COLOR_COUNT; i++) { wc[filter, i] = DefaultColors(filter, i); check[filter, i] = true; }
			Filter = filter;
		}
		#endregion

		public void SetParams(int width, int height, int spacing, Color backcolor, Color textcolor, bool multiply, bool combine, bool signature,
			int contrast, int transparency, int blur, int levels, int threshold, int binarizationMethod, bool rotate)
		{
			this.width = Math.Max(1, width); this.height = Math.Max(1, height); this.spacing = spacing;
			this.backcolor = backcolor; this.textcolor = textcolor;
			this.multiply = multiply; this.combine = combine; this.signature = signature;
			this.contrast = contrast; this.transparency = transparency; this.blur = blur; this.levels = levels;
			this.threshold = threshold; this.binarizationMethod = binarizationMethod; this.rotate = rotate;
		}

		/// <summary>
		/// The settings of plain tiling (Multiply).
		/// </summary>
		public void SetParams(int width, int height, int spacing, Color backcolor, bool transparent, bool combine)
		{
			this.width = Math.Max(1, width); this.height = Math.Max(1, height); this.spacing = spacing;
			this.backcolor = backcolor; this.transparent = transparent; this.combine = combine;
		}

		#region image order
		/// <summary>
		/// Per panel (row by row) the index of the image it shows when combining.
		/// </summary>
		public int[] GetImageOrder(Bitmap[] images)
		{
			int n = width * height;
			if (imageOrder.Length != n)
			{
				int[] order = new int[n];
				for (int i = 0; i < n; i++) order[i] = i < imageOrder.Length ? imageOrder[i] : (imageOrder.Length > 0 ? imageOrder[0] : 0);
				imageOrder = order;
			}
			int count = images == null ? 1 : Math.Max(1, images.Length);
			for (int i = 0; i < n; i++) if (imageOrder[i] < 0 || imageOrder[i] >= count) imageOrder[i] = 0;
			return imageOrder;
		}

		public void InitImageOrder(Bitmap[] images, int orgImageIndex)
		{
			int[] order = GetImageOrder(images);
			for (int i = 0; i < order.Length; i++) order[i] = orgImageIndex;
			GetImageOrder(images);
		}

		/// <summary>
		/// Each panel a next image, in turn.
		/// </summary>
		public void ResetImageOrder(Bitmap[] images)
		{
			int[] order = GetImageOrder(images);
			int count = images == null ? 1 : Math.Max(1, images.Length);
			for (int i = 0; i < order.Length; i++) order[i] = i % count;
		}

		/// <summary>
		/// An image was put in front of the list: every panel keeps its image, one index further.
		/// </summary>
		public void IncreaseImageOrder(Bitmap[] images)
		{
			int[] order = GetImageOrder(null);
			for (int i = 0; i < order.Length; i++) order[i]++;
			GetImageOrder(images);
		}

		public void SetImageOrder(Bitmap[] images, Point cell, int imageIndex)
		{
			int[] order = GetImageOrder(images);
			int i = cell.X + cell.Y * width;
			if (i >= 0 && i < order.Length) order[i] = imageIndex;
			GetImageOrder(images);
		}

		public int GetImageIndex(Bitmap[] images, Point cell)
		{
			int[] order = GetImageOrder(images);
			int i = cell.X + cell.Y * width;
			return i >= 0 && i < order.Length ? order[i] : 0;
		}
		#endregion

		public override Bitmap Apply(Bitmap srcImg)
		{
			return Apply(srcImg, null, null, -1);
		}

		/// <summary>
		/// The pop-art image of srcImg. images and basicWarhol (one per image, keeping its own
		/// banded copy) serve combine. cnt from 0 renders one panel in the cnt-th checked scheme
		/// (a collage photo); -1 renders the grid.
		/// </summary>
		public Bitmap Apply(Bitmap srcImg, Bitmap[] images, BasicWarhol[] basicWarhol, int cnt)
		{
			List<int> used = isCustomColorsPreview ? new List<int>(new int[] { index }) : CheckedSchemes();
			if (used.Count == 0) used.Add(0);
			tiles.Clear();
			Bitmap result;
			if (cnt >= 0)
			{
				result = Panel(srcImg, used[cnt % used.Count], this);
				tiles.Add(new Rectangle(0, 0, result.Width, result.Height));
			}
			else if (multiply)
			{
				int[] order = GetImageOrder(images);
				result = Grid(srcImg, images, delegate(int k, Bitmap img)
				{
					int j = combine && images != null ? order[k] : -1;
					BasicWarhol owner = j >= 0 && basicWarhol != null && j < basicWarhol.Length && basicWarhol[j] != null ? basicWarhol[j] : this;
					return Panel(j >= 0 ? images[j] : img, used[k % used.Count], owner);
				});
			}
			else
			{
				// One photo, cut into width x height parts, each part in its own scheme.
				int w = srcImg.Width, h = srcImg.Height;
				result = MyImage.NewImage(srcImg, w, h, transparent ? Color.Transparent : backcolor);
				Graphics g = Graphics.FromImage(result);
				for (int k = 0; k < width * height; k++)
				{
					Rectangle r = Rectangle.FromLTRB((k % width) * w / width, (k / width) * h / height, (k % width + 1) * w / width, (k / width + 1) * h / height);
					Bitmap p = Panel(srcImg, used[k % used.Count], this);
					g.DrawImage(p, r, r, GraphicsUnit.Pixel);
					p.Dispose();
					tiles.Add(r);
				}
				g.Dispose();
			}
			if (signature) Sign(result);
			if (disposeImages) { DisposeImages(); disposeImages = false; }
			return result;
		}

		/// <summary>
		/// Tiles the photo (or with combine the images of imageOrder) width x height times with
		/// spacing in the background colour, without changing colours.
		/// </summary>
		public Bitmap Multiply(Bitmap orgImg, Bitmap[] images)
		{
			int[] order = GetImageOrder(images);
			tiles.Clear();
			return Grid(orgImg, images, delegate(int k, Bitmap img) { return (Bitmap)(combine && images != null ? images[order[k]] : img).Clone(); });
		}

		private delegate Bitmap PanelMaker(int k, Bitmap img);

		private Bitmap Grid(Bitmap srcImg, Bitmap[] images, PanelMaker make)
		{
			int w = srcImg.Width, h = srcImg.Height;
			// The result stays within 4000 pixels a side; a gap is spacing two-hundredths of a panel.
			float scale = Math.Min(1f, 4000f / Math.Max(w * width, h * height));
			int tw = Math.Max(1, (int)(w * scale)), th = Math.Max(1, (int)(h * scale));
			int gap = spacing * tw / 200;
			Bitmap result = MyImage.NewImage(srcImg, width * tw + (width + 1) * gap, height * th + (height + 1) * gap, transparent ? Color.Transparent : backcolor);
			Graphics g = Graphics.FromImage(result);
			g.InterpolationMode = InterpolationMode.HighQualityBicubic;
			for (int k = 0; k < width * height; k++)
			{
				Rectangle r = new Rectangle(gap + (k % width) * (tw + gap), gap + (k / width) * (th + gap), tw, th);
				Bitmap p = make(k, srcImg);
				g.DrawImage(p, r);
				p.Dispose();
				tiles.Add(r);
			}
			g.Dispose();
			return result;
		}

		/// <summary>
		/// srcImg in scheme s: Coupe tints, Self Portrait 1 binarises, the others band the
		/// brightness. transparency (0..20) lets the photo show through in steps of 5 %.
		/// </summary>
		private Bitmap Panel(Bitmap srcImg, int s, BasicWarhol owner)
		{
			Color[] colors = wc[filter, s].ToArray();
			Bitmap gray = owner.Bands(srcImg, this);
			Bitmap dst;
			if (filter == FILTER_COUPE)
				dst = FilterCoupe((Bitmap)gray.Clone(), colors[0].R, colors[0].G, colors[0].B, levels);
			else
				dst = Recolor(gray, colors, filter == FILTER_SELF_PORTRAIT1 ? -1 : contrast);
			if (transparency > 0)
			{
				Graphics g = Graphics.FromImage(dst);
				ColorMatrix cm = new ColorMatrix();
				cm.Matrix33 = Math.Min(1f, transparency / 20f);
				ImageAttributes ia = new ImageAttributes();
				ia.SetColorMatrix(cm);
				g.DrawImage(srcImg, new Rectangle(0, 0, dst.Width, dst.Height), 0, 0, srcImg.Width, srcImg.Height, GraphicsUnit.Pixel, ia);
				ia.Dispose();
				g.Dispose();
			}
			return dst;
		}

		/// <summary>
		/// The blurred grey copy of srcImg (binarised for Self Portrait 1), kept until
		/// DisposeImages or another image.
		/// </summary>
		private Bitmap Bands(Bitmap srcImg, BasicWarhol settings)
		{
			string key = settings.filter + "," + settings.blur + "," + settings.threshold + "," + settings.binarizationMethod;
			if (cacheImg != null && cacheSrc == srcImg && cacheKey == key) return cacheImg;
			DisposeImages();
			int w = srcImg.Width, h = srcImg.Height;
			Bitmap img = MyImage.NewImage(srcImg, w, h, Color.White);
			Graphics g = Graphics.FromImage(img);
			g.InterpolationMode = InterpolationMode.HighQualityBilinear;
			if (settings.blur > 0)
			{
				// Blur: down to a part of the size and back up.
				int bw = Math.Max(1, w / (1 + settings.blur)), bh = Math.Max(1, h / (1 + settings.blur));
				using (Bitmap small = new Bitmap(bw, bh))
				{
					using (Graphics gs = Graphics.FromImage(small)) { gs.InterpolationMode = InterpolationMode.HighQualityBilinear; gs.DrawImage(srcImg, 0, 0, bw, bh); }
					using (ImageAttributes ia = new ImageAttributes())
					{
						ia.SetWrapMode(WrapMode.TileFlipXY);
						g.DrawImage(small, new Rectangle(0, 0, w, h), 0, 0, bw, bh, GraphicsUnit.Pixel, ia);
					}
				}
			}
			else
				g.DrawImage(srcImg, 0, 0, w, h);
			g.Dispose();
			byte[] lum = GetLuminance(img);
			if (settings.filter == FILTER_SELF_PORTRAIT1) Binarize(lum, w, h, settings.threshold, settings.binarizationMethod);
			SetLuminance(img, lum);
			cacheSrc = srcImg;
			cacheImg = img;
			cacheKey = key;
			return img;
		}

		/// <summary>
		/// Grey levels to scheme colours: the bands of Poster (centre 64 + 8 * contrast) or, with
		/// contrast -1, black and white to the first and last colour.
		/// </summary>
		private static Bitmap Recolor(Bitmap gray, Color[] colors, int contrast)
		{
			int n = colors.Length;
			int centre = 64 + 8 * contrast;
			Bitmap dst = (Bitmap)gray.Clone();
			byte[] lum = GetLuminance(dst);
			Color[] map = new Color[256];
			for (int l = 0; l < 256; l++)
				map[l] = colors[contrast < 0 ? (l < 128 ? 0 : n - 1) : Math.Min(n - 1, Math.Max(0, (int)Math.Floor((l - centre) * n / 256.0 + n / 2.0)))];
			BitmapData data = dst.LockBits(new Rectangle(0, 0, dst.Width, dst.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			byte[] b = new byte[data.Stride * dst.Height];
			System.Runtime.InteropServices.Marshal.Copy(data.Scan0, b, 0, b.Length);
			for (int y = 0, k = 0; y < dst.Height; y++)
				for (int x = 0; x < dst.Width; x++, k++)
				{
					int i = y * data.Stride + x * 4;
					Color c = map[lum[k]];
					b[i] = c.B; b[i + 1] = c.G; b[i + 2] = c.R; b[i + 3] = 255;
				}
			System.Runtime.InteropServices.Marshal.Copy(b, 0, data.Scan0, b.Length);
			dst.UnlockBits(data);
			return dst;
		}

		/// <summary>
		/// The Coupe tint: grey to colour, dark half from black to the colour, light half from the
		/// colour to white; levels above 0 first cut the grey into levels + 1 steps.
		/// </summary>
		public static Bitmap FilterCoupe(Bitmap bm, byte r, byte g, byte b, int levels)
		{
			byte[] lum = GetLuminance(bm);
			BitmapData data = bm.LockBits(new Rectangle(0, 0, bm.Width, bm.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			byte[] a = new byte[data.Stride * bm.Height];
			System.Runtime.InteropServices.Marshal.Copy(data.Scan0, a, 0, a.Length);
			byte[] c = { b, g, r };
			for (int y = 0, k = 0; y < bm.Height; y++)
				for (int x = 0; x < bm.Width; x++, k++)
				{
					int l = lum[k];
					if (levels > 0) l = (int)Math.Round(Math.Round(l * levels / 255.0) * 255.0 / levels);
					int i = y * data.Stride + x * 4;
					for (int ch = 0; ch < 3; ch++)
						a[i + ch] = (byte)(l < 128 ? c[ch] * l / 128 : c[ch] + (255 - c[ch]) * (l - 128) / 127);
				}
			System.Runtime.InteropServices.Marshal.Copy(a, 0, data.Scan0, a.Length);
			bm.UnlockBits(data);
			return bm;
		}

		private static byte[] GetLuminance(Bitmap bm)
		{
			BitmapData data = bm.LockBits(new Rectangle(0, 0, bm.Width, bm.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			byte[] a = new byte[data.Stride * bm.Height];
			System.Runtime.InteropServices.Marshal.Copy(data.Scan0, a, 0, a.Length);
			bm.UnlockBits(data);
			byte[] lum = new byte[bm.Width * bm.Height];
			for (int y = 0, k = 0; y < bm.Height; y++)
				for (int x = 0; x < bm.Width; x++, k++)
				{
					int i = y * data.Stride + x * 4;
					lum[k] = (byte)((299 * a[i + 2] + 587 * a[i + 1] + 114 * a[i]) / 1000);
				}
			return lum;
		}

		private static void SetLuminance(Bitmap bm, byte[] lum)
		{
			BitmapData data = bm.LockBits(new Rectangle(0, 0, bm.Width, bm.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			byte[] a = new byte[data.Stride * bm.Height];
			for (int y = 0, k = 0; y < bm.Height; y++)
				for (int x = 0; x < bm.Width; x++, k++)
				{
					int i = y * data.Stride + x * 4;
					a[i] = a[i + 1] = a[i + 2] = lum[k]; a[i + 3] = 255;
				}
			System.Runtime.InteropServices.Marshal.Copy(a, 0, data.Scan0, a.Length);
			bm.UnlockBits(data);
		}

		/// <summary>
		/// Black and white by method: 0 threshold, 1 ordered (Bayer 4x4) dithering, 2 Floyd-Steinberg,
		/// 3 Burkes, 4 Stucki error diffusion.
		/// </summary>
		private static void Binarize(byte[] lum, int w, int h, int threshold, int method)
		{
			int[] bayer = { 0, 8, 2, 10, 12, 4, 14, 6, 3, 11, 1, 9, 15, 7, 13, 5 };
			// Error diffusion kernels: dx, dy, weight ... and the divisor last.
			int[][] kernels = {
				new int[] { 1, 0, 7, -1, 1, 3, 0, 1, 5, 1, 1, 1, 16 },
				new int[] { 1, 0, 8, 2, 0, 4, -2, 1, 2, -1, 1, 4, 0, 1, 8, 1, 1, 4, 2, 1, 2, 32 },
				new int[] { 1, 0, 8, 2, 0, 4, -2, 1, 2, -1, 1, 4, 0, 1, 8, 1, 1, 4, 2, 1, 2, -2, 2, 1, -1, 2, 2, 0, 2, 4, 1, 2, 2, 2, 2, 1, 42 } };
			int[] v = new int[lum.Length];
			for (int i = 0; i < lum.Length; i++) v[i] = lum[i];
			for (int y = 0; y < h; y++)
				for (int x = 0; x < w; x++)
				{
					int i = y * w + x;
					int t = method == 1 ? (bayer[(y % 4) * 4 + x % 4] * 16 + 8) : threshold;
					int o = v[i] < t ? 0 : 255;
					if (method >= 2 && method <= 4)
					{
						int[] k = kernels[method - 2];
						int err = v[i] - o, div = k[k.Length - 1];
						for (int j = 0; j + 2 < k.Length; j += 3)
						{
							int xx = x + k[j], yy = y + k[j + 1];
							if (xx >= 0 && xx < w && yy < h) v[yy * w + xx] += err * k[j + 2] / div;
						}
					}
					lum[i] = (byte)o;
				}
		}

		private void Sign(Bitmap bm)
		{
			Graphics g = Graphics.FromImage(bm);
			g.SmoothingMode = SmoothingMode.AntiAlias;
			using (Font font = new Font(FontFamily.GenericSerif, Math.Max(8, bm.Height / 30), FontStyle.Italic))
			using (SolidBrush brush = new SolidBrush(textcolor))
			{
				string name = Environment.UserName;
				SizeF size = g.MeasureString(name, font);
				g.DrawString(name, font, brush, bm.Width - size.Width - bm.Width / 50, bm.Height - size.Height - bm.Height / 50);
			}
			g.Dispose();
		}

		/// <summary>
		/// One layer per panel of the last Apply, each with the panel's place; the bitmaps are cut
		/// from the result by the caller.
		/// </summary>
		public override List<LayerInfo> GetLayerInfo(int language)
		{
			List<LayerInfo> list = new List<LayerInfo>();
			for (int i = 0; i < tiles.Count; i++)
				list.Add(new LayerInfo(null, LP.Name(language, effectType) + " " + (i + 1), tiles[i].X, tiles[i].Y, tiles[i].Width, tiles[i].Height, 0));
			return list;
		}

		public void DisposeImages()
		{
			if (cacheImg != null) cacheImg.Dispose();
			cacheImg = null;
			cacheSrc = null;
		}

		public override void Dispose()
		{
			DisposeImages();
		}

		/// <summary>
		/// One line: filter, settings, then per scheme its check flag and colours.
		/// </summary>
		public override string Save()
		{
			List<string> s = new List<string>();
			s.AddRange(new string[] { "" + filter, "" + width, "" + height, "" + spacing, backcolor.ToArgb().ToString(), textcolor.ToArgb().ToString(),
				"" + multiply, "" + combine, "" + signature, "" + contrast, "" + transparency, "" + blur, "" + levels, "" + threshold, "" + binarizationMethod });
			for (int i = 0; i < COLOR_COUNT; i++)
			{
				s.Add("" + check[filter, i]);
				for (int k = 0; k < 4; k++) s.Add(wc[filter, i].Colors[k].ToArgb().ToString());
			}
			return string.Join(filterIO.SEPERATOR, s.ToArray());
		}

		public override void Open(string file)
		{
			string[] s = filterIO.Split(file);
			int n = 0;
			Filter = int.Parse(s[n++]);
			width = int.Parse(s[n++]); height = int.Parse(s[n++]); spacing = int.Parse(s[n++]);
			backcolor = Color.FromArgb(int.Parse(s[n++])); textcolor = Color.FromArgb(int.Parse(s[n++]));
			multiply = bool.Parse(s[n++]); combine = bool.Parse(s[n++]); signature = bool.Parse(s[n++]);
			contrast = int.Parse(s[n++]); transparency = int.Parse(s[n++]); blur = int.Parse(s[n++]);
			levels = int.Parse(s[n++]); threshold = int.Parse(s[n++]); binarizationMethod = int.Parse(s[n++]);
			for (int i = 0; i < COLOR_COUNT && n < s.Length; i++)
			{
				check[filter, i] = bool.Parse(s[n++]);
				for (int k = 0; k < 4; k++) wc[filter, i].Colors[k] = Color.FromArgb(int.Parse(s[n++]));
			}
		}
	}
}
