using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace RenleZa
{
	/// <summary>
	/// A maze on a grid of hexagons Int1 pixels across, each cell in the image colour at its
	/// centre. The passages are a random spanning tree (depth-first search), so every cell can be
	/// reached from every other by exactly one way; the walls between unjoined cells are drawn in
	/// Color1, Int2 pixels wide.
	/// </summary>
	public class HexagonMaze : Filter
	{
		public override void Init()
		{
			effectType = EffectType.HexagonMaze;
			info.Initialize(effectType, false, false, true,
				new IntParameter[] {
					new IntParameter(LanguageItem.Size, 30, 8, 200, LanguageItem.Pixels, "px"),
					new IntParameter(LanguageItem.Thickness, 3, 1, 20, LanguageItem.Pixels, "px") },
				(BoolParameter[])null,
				new ColorParameter[] { new ColorParameter(LanguageItem.Color, Color.Black, LanguageItem.Border) },
				(ListParameter[])null);
		}

		public override IFilter Clone()
		{
			return info.Clone(new HexagonMaze());
		}

		public HexagonMaze()
		{
			Init();
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
			int width = srcImg.Width, height = srcImg.Height;
			// Flat-topped hexagons: radius r, columns 1.5 r apart, rows sqrt(3) r apart, odd
			// columns half a row lower.
			double r = Math.Max(4, info.Int1) / 2.0, rowHeight = Math.Sqrt(3) * r;
			int columns = (int)(width / (1.5 * r)) + 2, rows = (int)(height / rowHeight) + 2;
			// Corner k lies at 60 k degrees (y down), so side k, from corner k to k+1, faces
			// 30 + 60 k degrees. Neighbour offsets (column, row) across side k, for even and odd
			// columns.
			int[,] even = { { 1, 0 }, { 0, 1 }, { -1, 0 }, { -1, -1 }, { 0, -1 }, { 1, -1 } };
			int[,] odd = { { 1, 1 }, { 0, 1 }, { -1, 1 }, { -1, 0 }, { 0, -1 }, { 1, 0 } };
			bool[,,] open = new bool[columns, rows, 6];
			bool[,] visited = new bool[columns, rows];
			Stack<Point> stack = new Stack<Point>();
			stack.Push(new Point(0, 0));
			visited[0, 0] = true;
			List<int> choices = new List<int>();
			while (stack.Count > 0)
			{
				Point p = stack.Peek();
				int[,] n = p.X % 2 == 0 ? even : odd;
				choices.Clear();
				for (int k = 0; k < 6; k++)
				{
					int cx = p.X + n[k, 0], cy = p.Y + n[k, 1];
					if (cx >= 0 && cy >= 0 && cx < columns && cy < rows && !visited[cx, cy])
						choices.Add(k);
				}
				if (choices.Count == 0)
				{
					stack.Pop();
					continue;
				}
				int side = choices[rand.Next(choices.Count)];
				Point q = new Point(p.X + n[side, 0], p.Y + n[side, 1]);
				open[p.X, p.Y, side] = true;
				open[q.X, q.Y, (side + 3) % 6] = true;
				visited[q.X, q.Y] = true;
				stack.Push(q);
			}

			Bitmap dstImg = MyImage.NewImage(srcImg, info.Color1);
			using (Graphics g = Graphics.FromImage(dstImg))
			using (SolidBrush brush = new SolidBrush(Color.White))
			using (Pen pen = new Pen(info.Color1, Math.Max(1, info.Int2)))
			{
				g.SmoothingMode = SmoothingMode.AntiAlias;
				pen.StartCap = pen.EndCap = LineCap.Round;
				for (int c = 0; c < columns; c++)
				{
					for (int row = 0; row < rows; row++)
					{
						double cx = c * 1.5 * r, cy = row * rowHeight + (c % 2 == 1 ? rowHeight / 2 : 0);
						PointF[] corners = new PointF[6];
						for (int k = 0; k < 6; k++)
						{
							double a = k * Math.PI / 3;
							corners[k] = new PointF((float)(cx + r * Math.Cos(a)), (float)(cy + r * Math.Sin(a)));
						}
						brush.Color = srcImg.GetPixel(Math.Min(width - 1, Math.Max(0, (int)cx)), Math.Min(height - 1, Math.Max(0, (int)cy)));
						g.FillPolygon(brush, corners);
						for (int k = 0; k < 6; k++)
						{
							if (!open[c, row, k])
								g.DrawLine(pen, corners[k], corners[(k + 1) % 6]);
						}
					}
				}
			}
			return ApplyBrush(srcImg, dstImg);
		}
	}
}
