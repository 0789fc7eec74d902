using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using RenleZa;

namespace PopArtLibrary
{
	/// 
	/// Class Name:			Klee (hai tầng, màu nhạt)
	/// 
	public class Klee : Filter
	{
		public override void Init()
		{
			effectType = EffectType.Klee;

			info.Initialize(effectType, false, false, true,
				new IntParameter(LanguageItem.Length, 10, 5, 100, LanguageItem.Px, "px"),
				new IntParameter(LanguageItem.Alpha, 40, 0, 255, LanguageItem.Opacity, "")
				);
		}

		public override void RandomValues()
		{
			info.Int1 = Utility.Rand(rand, 5, 36);
			info.Int2 = Utility.Rand(rand, 101);
		}

		public override IFilter Clone()
		{
			return Clone(new Klee());
		}

		public override int GetParamCount()
		{
			return 24;
		}

		public override void SetParam(int index)
		{
			// Presets 0–23 give cells 5–28, with strength 20 on even indexes and 40 on odd ones.
			info.Int1 = 5 + index;
			info.Int2 = (index % 2 == 0) ? 20 : 40;
		}

		public override string GetParamName(int language, int index)
		{
			SetParam(index);
			return info.TextInt12(language);
		}


		public Klee()
		{
			Init();
		}

		// Filter
		public override Bitmap Apply(Bitmap srcImg)
		{
			Bitmap newImage = (Bitmap)srcImg.Clone();
			
			int alpha = info.Int2;
			int cell = info.Int1;
			// Nếu thay đổi kích cỡ, sẽ mất màu tối. Nhưng kích cỡ nhỏ hơn, màu được mịn hơn.
			int cw = cell;
			int ch = cw;

			// The loops run to ii and jj inclusive, so partial cells at the right and bottom edges
			// are covered. A width of 103 with cell 10 gives a last cell at x=100.
			int ii = newImage.Width / cw;
			int jj = newImage.Height / ch;

			Graphics g = Graphics.FromImage(newImage);
			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			SolidBrush sb = new SolidBrush(Color.White);
			Pen p = new Pen(Color.Black, 1.0f);
			// Vẽ lần 1 hình trên tất cả ô, lần hai hình trên 10% số ô.
			int k, h, z;
			// The first pass fills every cell, and the second redraws about one cell in ten.
			for (int lan = 0; lan < 2; lan++)
				for (int i = 0; i < ii + 1; i++)
					for (int j = 0; j < jj + 1; j++)
						if (lan == 0 || Utility.Rand(rand, 100) < 10)
						{
							// Colors come from the source, so rectangles already drawn do not
							// affect later samples.
							Color pc = Utility.GetPixel(srcImg, (i) * cw, (j) * ch);
							// Each channel moves up to alpha either way, clamped to 0–255. With
							// R=100 and alpha=40, R falls in 60–140.
							sb.Color = Color.FromArgb(Math.Min(255, Math.Max(0, pc.R - alpha + Utility.Rand(rand, 2 * alpha + 1))),
								Math.Min(255, Math.Max(0, pc.G - alpha + Utility.Rand(rand, 2 * alpha + 1))),
								Math.Min(255, Math.Max(0, pc.B - alpha + Utility.Rand(rand, 2 * alpha + 1))));
							// Gây chéo các hình vẽ. Lần một chéo nhiều, lần hai chéo ít.
							z = (lan == 0) ? Utility.Rand(rand, cell) : Utility.Rand(rand, cell / 2);
							// Sizes exceed the cell, so rectangles overlap their neighbors.
							k = cell + z + Utility.Rand(rand, cell / 2);
							h = cell + z + Utility.Rand(rand, cell / 2);
							g.FillRectangle(sb, (i) * cw, (j) * ch, k, h);

							// Vẽ biên cho 50%. Một số màu sẽ bị mờ vì có anti-alias.
							if (Utility.Rand(rand, 2) == 0)
							{
								// Border color jitter is capped at 20.
								int alpha2 = Math.Min(alpha, 20);
								p.Width = Utility.Rand(rand, 1, cell/2);
								p.Color = Color.FromArgb(Math.Min(255, Math.Max(0, sb.Color.R - alpha2 + Utility.Rand(rand, 2 * alpha2 + 1))),
								Math.Min(255, Math.Max(0, sb.Color.G - alpha2 + Utility.Rand(rand, 2 * alpha2 + 1))),
								Math.Min(255, Math.Max(0, sb.Color.B - alpha2 + Utility.Rand(rand, 2 * alpha2 + 1))));
								g.DrawRectangle(p, (i) * cw, (j) * ch, k, h);
							}
						}
			g.Dispose();
			g = null;
			sb.Dispose();
			sb = null;
			p.Dispose();
			p = null;
			// The rectangles are opaque, so the source transparency is restored.
			MyImage.CopyAlpha(srcImg, newImage);

			return ApplyBrush(srcImg, newImage);
		}
	}
}
