using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using RenleZa;

namespace PopArtLibrary
{
	/// <summary>
	/// Base of the maze effects. ApplyMaze carves a perfect maze (every cell reachable, exactly
	/// one way between two cells) over a grid of cells with MazeCell and CurrentMazeCell and draws
	/// it. MazeFromClipArt and MazeFromShape keep the maze inside the dark part of their image.
	/// </summary>
	public abstract class MazeBase : Filter
	{
		private static readonly int[] dx = { -1, 0, 1, 0 };
		private static readonly int[] dy = { 0, -1, 0, 1 };

		/// <summary>
		/// The parameters of a maze effect that brings none of its own: cell size, wall width,
		/// clip-art index, three switches, five colours and a style list.
		/// </summary>
		public override void Init()
		{
			effectType = (EffectType)Enum.Parse(typeof(EffectType), GetType().Name);
			info.Initialize(effectType, false, true, true,
				new IntParameter[] { new IntParameter(LanguageItem.Size, 20, 5, 200, LanguageItem.Pixels, "px"), new IntParameter(LanguageItem.Width, 7, 1, 200, LanguageItem.Wall, "px"), new IntParameter(LanguageItem.ClipArt, 0, 0, int.MaxValue) },
				new BoolParameter[] { new BoolParameter(LanguageItem.Turns, true), new BoolParameter(LanguageItem.Border, true), new BoolParameter(LanguageItem.Transparent, false) },
				new ColorParameter[] { new ColorParameter(LanguageItem.Background, Color.White), new ColorParameter(LanguageItem.Outline, Color.FromArgb(144, 53, 114)), new ColorParameter(LanguageItem.PathColor, Color.FromArgb(207, 106, 136)), new ColorParameter(LanguageItem.WallColor, Color.Black), new ColorParameter(LanguageItem.Color, Color.FromArgb(208, 208, 208)) },
				new ListParameter(LanguageItem.Style, 0, 0, 10, LanguageItem.Style));
			info.Maximized = true;
			info.ExportAsLayers = true;
		}

		/// <summary>
		/// Carves the maze on cells of sizeX x sizeY pixels and draws it.
		/// wall: wall width in pixels (at most half a cell). zigzag: the walk turns at random; else it
		/// keeps its direction where it can, giving long corridors. border: the outer wall is closed;
		/// else the start and end cells open to the outside. transparent: background is see-through.
		/// background: outside the maze; outline: the maze's outline (styles 2 and 4); path: the way
		/// from start to end (styles 3 and 4); wallColor and floor: walls and corridors.
		/// style: 0 and 1 the maze only, 2 with outline, 3 with path, 4 with path and outline.
		/// type is not used by the drawing.
		/// </summary>
		protected Bitmap ApplyMaze(Bitmap srcImg, LanguageType language, int sizeX, int sizeY, int wall, bool zigzag, bool border, bool transparent,
			Color background, Color outline, Color path, Color wallColor, Color floor, int style, int type)
		{
			int w = srcImg.Width, h = srcImg.Height;
			int cols = Math.Max(2, w / Math.Max(1, sizeX)), rows = Math.Max(2, h / Math.Max(1, sizeY));
			float cw = (float)w / cols, ch = (float)h / rows;

			MazeCell[,] cells = GetCells(srcImg, cols, rows, cw, ch, this is MazeFromClipArt || this is MazeFromShape);
			Point start, end;
			Carve(cells, cols, rows, zigzag, out start, out end);
			if (!border)
			{
				OpenToOutside(cells, cols, rows, start);
				OpenToOutside(cells, cols, rows, end);
			}

			Bitmap mazeImg = MyImage.NewImage(srcImg, transparent ? Color.Transparent : background);
			Graphics g = Graphics.FromImage(mazeImg);
			float wt = Math.Max(1f, Math.Min(wall, Math.Min(cw, ch) / 2));
			SolidBrush floorBrush = new SolidBrush(floor);
			Pen wallPen = new Pen(wallColor, wt);
			wallPen.StartCap = wallPen.EndCap = LineCap.Square;
			Pen outlinePen = new Pen(outline, wt);
			outlinePen.StartCap = outlinePen.EndCap = LineCap.Square;
			for (int x = 0; x < cols; x++) for (int y = 0; y < rows; y++)
				if (cells[x, y].inside) g.FillRectangle(floorBrush, x * cw, y * ch, cw + 1, ch + 1);
			for (int x = 0; x < cols; x++) for (int y = 0; y < rows; y++)
			{
				if (!cells[x, y].inside) continue;
				for (int d = 0; d < 4; d++)
				{
					bool edge = !Inside(cells, cols, rows, x + dx[d], y + dy[d]);
					if (cells[x, y].wall[d]) DrawSide(g, edge && (style == 2 || style == 4) ? outlinePen : wallPen, x, y, d, cw, ch);
				}
			}
			wallPen.Dispose();
			outlinePen.Dispose();
			floorBrush.Dispose();
			g.Dispose();

			Bitmap pathImg = null;
			List<Point> way = style == 3 || style == 4 ? FindPath(cells, cols, rows, start, end) : null;
			if (way != null && way.Count > 1)
			{
				pathImg = MyImage.NewImage(srcImg, Color.Transparent);
				g = Graphics.FromImage(pathImg);
				g.SmoothingMode = SmoothingMode.AntiAlias;
				Pen pathPen = new Pen(path, Math.Max(1f, Math.Min(cw, ch) / 3));
				pathPen.LineJoin = LineJoin.Round;
				pathPen.StartCap = pathPen.EndCap = LineCap.Round;
				PointF[] points = new PointF[way.Count];
				for (int i = 0; i < way.Count; i++) points[i] = new PointF((way[i].X + 0.5f) * cw, (way[i].Y + 0.5f) * ch);
				g.DrawLines(pathPen, points);
				pathPen.Dispose();
				g.Dispose();
			}

			if (exportLayers && !isPreview)
			{
				layerInfo.Add(new LayerInfo((Bitmap)mazeImg.Clone(), LP.Text((int)language, LanguageItem.Maze), 100));
				if (pathImg != null) layerInfo.Add(new LayerInfo((Bitmap)pathImg.Clone(), LP.Text((int)language, LanguageItem.Path), 100));
			}
			if (pathImg != null)
			{
				g = Graphics.FromImage(mazeImg);
				g.DrawImage(pathImg, 0, 0, w, h);
				g.Dispose();
				pathImg.Dispose();
			}
			return mazeImg;
		}

		/// <summary>
		/// With fromShape, a cell belongs to the maze when the image is dark at its centre; an image
		/// without dark cells gives a maze over the whole grid.
		/// </summary>
		private static MazeCell[,] GetCells(Bitmap srcImg, int cols, int rows, float cw, float ch, bool fromShape)
		{
			MazeCell[,] cells = new MazeCell[cols, rows];
			int count = 0;
			for (int x = 0; x < cols; x++) for (int y = 0; y < rows; y++)
			{
				bool outside = false;
				if (fromShape)
				{
					Color c = srcImg.GetPixel(Math.Min(srcImg.Width - 1, (int)((x + 0.5f) * cw)), Math.Min(srcImg.Height - 1, (int)((y + 0.5f) * ch)));
					outside = c.A < 128 || c.R + c.G + c.B >= 3 * 128;
				}
				cells[x, y] = new MazeCell(false, outside);
				if (!outside) count++;
			}
			if (count == 0)
				for (int x = 0; x < cols; x++) for (int y = 0; y < rows; y++) cells[x, y] = new MazeCell(false, false);
			return cells;
		}

		private static bool Inside(MazeCell[,] cells, int cols, int rows, int x, int y)
		{
			return x >= 0 && y >= 0 && x < cols && y < rows && cells[x, y].inside;
		}

		/// <summary>
		/// Depth-first walk from the first cell of every part of the maze that is still closed, so
		/// each connected part becomes a perfect maze. start is the first maze cell, end the last.
		/// </summary>
		private void Carve(MazeCell[,] cells, int cols, int rows, bool zigzag, out Point start, out Point end)
		{
			start = new Point(-1, -1);
			end = start;
			Stack<CurrentMazeCell> stack = new Stack<CurrentMazeCell>();
			for (int y0 = 0; y0 < rows; y0++) for (int x0 = 0; x0 < cols; x0++)
			{
				if (!cells[x0, y0].inside) continue;
				if (start.X < 0) start = new Point(x0, y0);
				end = new Point(x0, y0);
				if (cells[x0, y0].visited) continue;
				cells[x0, y0].visited = true;
				stack.Push(new CurrentMazeCell(x0, y0, false, rand));
				while (stack.Count > 0)
				{
					CurrentMazeCell cur = stack.Peek();
					if (cur.neighbors.Count == 0) { stack.Pop(); continue; }
					int d = cur.neighbors.Pop();
					int x = cur.x + dx[d], y = cur.y + dy[d];
					if (x < 0 || y < 0 || x >= cols || y >= rows || cells[x, y].visited) continue;
					cells[cur.x, cur.y].wall[d] = false;
					cells[x, y].wall[(d + 2) % 4] = false;
					cells[x, y].visited = true;
					CurrentMazeCell next = new CurrentMazeCell(x, y, false, rand);
					// Straight walk: the direction it came in is tried first.
					if (!zigzag)
					{
						List<int> order = new List<int>(next.neighbors);
						order.Remove(d);
						order.Reverse();
						order.Add(d);
						next.neighbors = new Stack<int>(order);
					}
					stack.Push(next);
				}
			}
		}

		private static void OpenToOutside(MazeCell[,] cells, int cols, int rows, Point p)
		{
			if (p.X < 0) return;
			for (int d = 0; d < 4; d++)
				if (!Inside(cells, cols, rows, p.X + dx[d], p.Y + dy[d])) { cells[p.X, p.Y].wall[d] = false; return; }
		}

		/// <summary>
		/// Breadth-first search through open walls; null when end cannot be reached from start.
		/// </summary>
		private static List<Point> FindPath(MazeCell[,] cells, int cols, int rows, Point start, Point end)
		{
			if (start.X < 0) return null;
			Point[,] from = new Point[cols, rows];
			bool[,] seen = new bool[cols, rows];
			Queue<Point> queue = new Queue<Point>();
			queue.Enqueue(start);
			seen[start.X, start.Y] = true;
			while (queue.Count > 0)
			{
				Point p = queue.Dequeue();
				if (p == end)
				{
					List<Point> way = new List<Point>();
					for (Point q = end; q != start; q = from[q.X, q.Y]) way.Add(q);
					way.Add(start);
					way.Reverse();
					return way;
				}
				for (int d = 0; d < 4; d++)
				{
					int x = p.X + dx[d], y = p.Y + dy[d];
					if (cells[p.X, p.Y].wall[d] || !Inside(cells, cols, rows, x, y) || seen[x, y]) continue;
					seen[x, y] = true;
					from[x, y] = p;
					queue.Enqueue(new Point(x, y));
				}
			}
			return null;
		}

		private static void DrawSide(Graphics g, Pen pen, int x, int y, int d, float cw, float ch)
		{
			float x0 = x * cw, y0 = y * ch, x1 = x0 + cw, y1 = y0 + ch;
			if (d == 0) g.DrawLine(pen, x0, y0, x0, y1);
			else if (d == 1) g.DrawLine(pen, x0, y0, x1, y0);
			else if (d == 2) g.DrawLine(pen, x1, y0, x1, y1);
			else g.DrawLine(pen, x0, y1, x1, y1);
		}
	}
}
