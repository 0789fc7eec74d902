/*
 * Cuts an image into an Int1 by Int1 grid of tiles, leaves the last slot showing the background
 * color, and redraws the other tiles in a shuffled order. The shuffle is seeded from Int2, so the
 * same settings always give the same arrangement. Tile turns a tile number into pixel bounds for
 * both the source and the destination.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using RenleZa;

namespace PopArtLibrary
{
	public class SlidingPuzzle : Filter
	{
		public override void Init()
		{
			this.effectType = EffectType.filt_SlidingPuzzle;
			base.info.Initialize(this.effectType, false, false, true, new IntParameter[]
			{
				new IntParameter(LanguageItem.x03ee, 4, 2, 100, LanguageItem.x00e4, ""),
				new IntParameter(LanguageItem.x05de, 10, 0, 1000, LanguageItem.x05dd, "")
			}, new BoolParameter[]
			{
				new BoolParameter(LanguageItem.x05e0, false, LanguageItem.x05df),
				new BoolParameter(LanguageItem.x05e2, true, LanguageItem.x05e1)
			}, new ColorParameter[]
			{
				new ColorParameter(LanguageItem.x02ca, Color.FromArgb(32, 32, 32), LanguageItem.x0096)
			}, null);
		}
		public override void RandomValues()
		{
			base.info.RandomValues(this.rand);
			base.info.Int1 = Utility.Rand(this.rand, 2, 9);
		}
		public override IFilter Clone()
		{
			return base.Clone((IFilter)(new SlidingPuzzle()));
		}
		private BevelEdges bevelEdges = new BevelEdges();
		public SlidingPuzzle() : base()
		{
			this.Init();
		}
		public override int GetParamCount()
		{
			return 8;
		}
		public override int GetParamMainIndex()
		{
			return 2;
		}
		public override void SetParam(int index)
		{
			// Index 0 gives a 2x2 grid with seed 1; main index 2 gives 4x4 with seed 3.
			base.info.Int1 = 2 + index;
			base.info.Int2 = 1 + index;
		}
		public override string GetParamName(int language, int index)
		{
			this.SetParam(index);
			return base.info.TextInt12(language);
		}
		/// <summary>
		/// Cuts the picture into Int1 x Int1 tiles and leaves the last place empty (Color1). The
		/// other tiles are shuffled with the seed Int2, only within their row with Bool1, and
		/// bevelled with Bool2.
		/// </summary>
		public override Bitmap Apply(Bitmap srcImg)
		{
			int n = base.info.Int1;
			// One entry per tile except the last; the last slot (bottom-right) is never filled and
			// keeps Color1.
			int[] order = new int[n * n - 1];
			for (int i = 0; i < order.Length; i++)
				order[i] = i;
			System.Random random = new System.Random(base.info.Int2);
			for (int i = order.Length - 1; i > 0; i--)
			{
				// Fisher–Yates shuffle; with Bool1 the swap partner j is drawn only from i's own
				// row, so with n = 4 and i = 6 it lies in 4..6.
				int first = base.info.Bool1 ? i / n * n : 0;
				int j = first + random.Next(i - first + 1), t = order[i];
				order[i] = order[j];
				order[j] = t;
			}
			Bitmap dstImg = MyImage.NewImage(srcImg, base.info.Color1);
			using (Graphics g = Graphics.FromImage(dstImg))
			{
				for (int i = 0; i < order.Length; i++)
				{
					// Output slot i receives source tile order[i]; DrawImage scales it when the
					// two rectangles differ by a pixel.
					Rectangle src = Tile(order[i], n, srcImg.Width, srcImg.Height), dst = Tile(i, n, srcImg.Width, srcImg.Height);
					Bitmap tile = MyImage.Clone(srcImg, src);
					if (base.info.Bool2)
						this.bevelEdges.Apply(ref tile);
					g.DrawImage(tile, dst, 0, 0, tile.Width, tile.Height, GraphicsUnit.Pixel);
					tile.Dispose();
				}
			}
			return base.ApplyBrush(srcImg, dstImg);
		}
		private static Rectangle Tile(int index, int n, int width, int height)
		{
			int x = index % n, y = index / n;
			// Integer division spreads leftover pixels so the tiles cover the image without gaps:
			// width 10 with n = 3 gives edges 0, 3, 6, 10.
			return Rectangle.FromLTRB(x * width / n, y * height / n, (x + 1) * width / n, (y + 1) * height / n);
		}
	}
}
