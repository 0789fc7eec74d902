/*
 * Renders a maze of filled cells or stroked paths on a grid and passes it with the source to
 * ApplyBrush. Apply sizes the grid from info, and GetMap builds a bool map in which true cells
 * stay unpainted and false cells are drawn. Even rows start blocked and odd rows open; for each
 * even row GetIndex picks columns, checked by Overlap, where the odd rows above and below are
 * broken and the two side cells are opened, linking neighbouring odd rows. ApplyMaze paints false
 * cells as squares, and ApplyMaze2 traces them into paths with two passes of Draw. In tile mode
 * the map, outlines and path ends are wrapped across opposite edges, and Bool2 also repeats a
 * shrunken result four by four.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

using ColorSpace;
using RenleZa;

namespace PopArtLibrary
{
  /// <summary>
  /// Uses info.Int1 as cells across and info.List1 as style: 0 squares with outline and shadow, 1
  /// stroked paths, 2 flat squares. Bool1 and Bool2 switch tiling, and Color1 to Color3 hold the
  /// colours.
  /// </summary>
  public class Maze : Filter
	{
		public override IFilter Clone()
		{
			return base.Clone(new Maze());
		}
		public override void RandomValues()
		{
      // A single draw picks one of four colour schemes by thresholds. In the last two schemes one
      // colour is the other with each channel halved by integer division, so (200,101,50) becomes
      // (100,50,25).
      int i=Utility.Rand(rand,100);
      if(i>75)
      {
        info.Color1=PMS.GetDarkColor(rand);
        info.Color2=PMS.GetLightColor(rand);
        info.Color3 = PMS.GetDarkColor(rand);
      }
      else if(i>50)
      {
        info.Color1=PMS.GetLightColor(rand);
        info.Color2=PMS.GetDarkColor(rand);
        info.Color3 = PMS.GetLightColor(rand);
      }
      else if (i > 25)
      {
        info.Color2 = PMS.GetLightColor(rand);
        info.Color1 = Color.FromArgb(info.Color2.R / 2, info.Color2.G / 2, info.Color2.B / 2);
        info.Color3 = PMS.GetDarkColor(rand);
      }
      else
      {
        info.Color1 = PMS.GetLightColor(rand);
        info.Color2 = Color.FromArgb(info.Color1.R / 2, info.Color1.G / 2, info.Color1.B / 2);
        info.Color3 = PMS.GetLightColor(rand);
      }
    }
    public override int GetParamCount()
    {
      return 36;
    }
    public override int GetParamMainIndex()
    {
      return 5;
    }
    public override void SetParam(int index)
    {
      // Colours are randomised first, then the preset turns tiling on and the small repeat off.
      // Indexes 0-11, 12-23 and 24-35 select styles 0, 1 and 2, each with 10 to 21 cells across;
      // index 27, for example, gives List1 2 and Int1 13.
      RandomValues();
      
      info.Bool1 = true;
      info.Bool2 = false;
      if (index < 12)
      {
        info.Int1 = 10 + index;
        info.List1 = 0;
      }
      else if(index<24)
      {
        info.Int1 = 10 + (index - 12);
        info.List1 = 1;
      }
      else
      {
        info.Int1 = 10 + (index - 24);
        info.List1 = 2;
      }
    }
    public override string GetParamName(int language, int index)
    {
      return info.TextList1(language)+", "+info.TextInt1(language,1);

    }
    public Maze()
    {
      Init();
    }
    public override Bitmap Apply(Bitmap srcImg)
    {
			int w = srcImg.Width;
      int h = srcImg.Height;

      // With Bool2 the count is small and the cell size is quartered below, because the finished
      // image is repeated 4x4 at the end.
      int cellCountX = info.Bool2 ? 8+Utility.Rand(rand,3) : info.Int1;
      int cellCountY = cellCountX;
      int cellSize = Math.Max(1, w/cellCountX);
      if (info.Bool2) cellSize=Math.Max(1, cellSize/4);
      bool tile = (info.Bool1 || info.Bool2);
      // Tiling needs an even, square grid, so the blocked-even and open-odd row pattern continues
      // across the wrap. For example, Int1 13 becomes 14.
      if (tile)
      {
        if (cellCountX % 2 == 1) cellCountX++;
        cellCountY = cellCountX;
      }
      else
      {
        // Without tiling the row count follows the height, with at least 10 rows and always an
        // even number. For example, h=300 with cellSize 38 gives 7, which is raised to 10.
        cellCountY = Math.Max(10,h / cellSize);
        if (cellCountY % 2 == 1) cellCountY++;
      }
      // The canvas is a whole number of cells, so its size can differ from the source. For
      // example, w=500 and Int1=13 give cellSize 38 and 14 cells, so 532 px. The background is
      // Color2 for styles 1 and 2 and Color3 for style 0.
      Bitmap Img = MyImage.NewImage(srcImg, cellCountX * cellSize, cellCountY * cellSize,(info.List1 == 1 || info.List1 == 2) ? info.Color2 : info.Color3);
      Graphics g = Graphics.FromImage(Img);
      g.SmoothingMode = SmoothingMode.None;
      bool[,] map = GetMap(cellCountX, cellCountY, tile);
      if (info.List1 == 0 || info.List1 == 2) ApplyMaze(g, map, cellCountX, cellCountY, cellSize, tile);
      else if (info.List1 == 1) ApplyMaze2(g, map, cellCountX, cellCountY, cellSize, tile);
      g.Dispose(); g = null;
      // The small tile is copied into a canvas four times as wide and tall, and the small image is
      // then released.
      if (info.Bool2)
      {
        Bitmap Img2 = MyImage.NewImage(Img, Img.Width * 4, Img.Height * 4);
        g = Graphics.FromImage(Img2);
        g.SmoothingMode = SmoothingMode.None;
        for (int u = 0; u < 4; u++)
        {
          for (int v = 0; v < 4; v++)
          {
            g.DrawImage(Img, u * Img.Width, v * Img.Height);
          }
        }
        g.Dispose(); g = null;
        Utility.DisposeImage(ref Img);
        Img = Img2;
      }
      return ApplyBrush(srcImg, Img);
      
    }

    private void ApplyMaze(Graphics g, bool[,] map, int cx, int cy, int s, bool tile)
    {
      g.SmoothingMode = SmoothingMode.None;
      SolidBrush brush = new SolidBrush(info.Color1);
      SolidBrush brush2 = new SolidBrush(info.Color2);
      // The border is a seventh of the cell, at least 1. Outline squares grow by the border on
      // each side, and the shadow steps 3*border pixels diagonally. For example, s=38 gives border
      // 5, size 48 and size2 15.
      int border = Math.Max(1,s / 7);
      int size = s + 2 * border;
      int size2 = 3 * border;
      if (info.List1 == 0)
      {
        for (int x = 0; x < cx; x++)
        {
          for (int y = 0; y < cy; y++)
          {
            if (!map[x, y])
            {
              g.FillRectangle(brush2, x * s - border, y * s - border, size, size);
              // Edge cells get copies one grid width or height beyond the opposite side, so
              // outlines spilling past one edge appear on the other.
              if (tile)
              {
                if (x == 0) g.FillRectangle(brush2, cx * s - border, y * s - border, size, size);
                if (x == cx - 1) g.FillRectangle(brush2, -1 * s - border, y * s - border, size, size);
                if (y == cy - 1) g.FillRectangle(brush2, x * s - border, -1 * s - border, size, size);
              }
              // Repeating the outline square one pixel further down and right on each step builds
              // a diagonal shadow toward the lower right.
              for (int i = 1; i <= size2; i++)
              {
                g.FillRectangle(brush2, x * s - border + i, y * s - border + i, size, size);
                if (tile)
                {
                  if (x == cx - 1) g.FillRectangle(brush2, -1 * s - border + i, y * s - border + i, size, size);
                  if (y == cy - 1) g.FillRectangle(brush2, x * s - border + i, -1 * s - border + i, size, size);
                }
              }
              // Cells in the first column or row get an extra Color2 strip that runs border+size2
              // pixels past the cell along that column or row.
              if (x == 0)
              {
                g.FillRectangle(brush2, x * s, y * s, s, s + border + size2);
                if (tile)
                {
                  if (tile && x == cx - 1) g.FillRectangle(brush2, -1 * s, y * s, s, s + border + size2);
                  if (tile && y == cy - 1) g.FillRectangle(brush2, x * s, -1 * s, s, s + border + size2);
                }
              }
              if (y == 0)
              {
                g.FillRectangle(brush2, x * s, y * s, s + border + size2, s);
              }
            }
          }
        }
      }
      // Faces are painted only after every outline and shadow, so no neighbour's shadow lands on
      // them. Style 2 skips the block above and reaches only this loop.
      for (int x = 0; x < cx; x++)
      {
        for (int y = 0; y < cy; y++)
        {
          if (!map[x, y])
          {
            g.FillRectangle(brush, x * s, y * s, s, s);
          }
        }
      }
      brush.Dispose(); brush = null;
      brush2.Dispose(); brush2 = null;
    }
    
    private void ApplyMaze2(Graphics g, bool[,] map, int cx, int cy, int s, bool tile)
    {
      // Style 1 strokes paths. The Color3 pen is three times the width of the Color1 pen and is
      // drawn first, leaving a Color3 rim around each Color1 stroke; s=26 gives widths 12 and 36.
      g.SmoothingMode = SmoothingMode.AntiAlias;
      Pen pen = new Pen(info.Color1, Math.Max(1,6 * s / 13.0f));
      pen.LineJoin = LineJoin.Round;
      pen.EndCap = pen.StartCap = LineCap.Round;
      Pen pen2 = new Pen(info.Color3, Math.Max(1, 18 * s / 13.0f));
      pen2.LineJoin = LineJoin.Round;
      pen2.EndCap = pen2.StartCap = LineCap.Round;

      bool[,] done=new bool[cx,cy];
      for (int x = 0; x < cx; x++)
      {
        for (int y = 0; y < cy; y++)
        {
          done[x, y] = false;
         
        }
      }
      // Open paths are traced first, starting from their ends; whatever remains untraced
      // afterwards is a closed loop, drawn as a polygon.
      Draw(g, pen, pen2, cx, cy, s, map, done,true);
      Draw(g, pen, pen2, cx, cy, s, map,done,false);
      pen.Dispose(); pen =null;
      pen2.Dispose(); pen2 = null;
    }
    private bool[,] GetMap(int cx, int cy, bool tile)
    {
      // Only the rows of pathways are randomised; the returned map is read as true = blocked,
      // false = painted.
      bool[,] map = new bool[cx, cy];
      for (int x = 0; x < cx; x++)
      {
        for (int y = 0; y < cy; y++)
        {
          map[x, y] = (y % 2 == 0);
        }
      }

      int[] previ = null;
      int[] firsti = null;

      {
        int d = tile ? cy - 1 : cy;
        for (int j = 0; j < d; j++)
        {
          if (j % 2 == 1) continue;
          // The number of crossings per row grows with the width. For example, cx=30 gives 2 plus
          // a random 0 to 2.
          int pc = 1 + cx / 25 + Utility.Rand(rand, 3);
          int[] curi = new int[pc];
          for (int i = 0; i < pc; i++)
            curi[i] = -1;
          for (int k = 0; k < pc; k++)
          {
            int ind = GetIndex(cx, cy, j, k, pc, curi, previ, firsti, tile);
            // A crossing GetIndex could not place is skipped, and its slot stays -1.
            if (ind == -1) continue;
            // The side cells in the blocked row open, and the cells above and below in the open
            // rows close, joining the two odd rows around the column.
            if (ind > 0) map[ind - 1, j] = false;
            if (ind < cx - 1) map[ind + 1, j] = false;
            if (j > 0) map[ind, j - 1] = true;
            if (j < cy - 1) map[ind, j + 1] = true;
            // In tile mode the last row sits above row 0, so a crossing in row 0 also closes that
            // row.
            if (tile && j == 0) map[ind, cy - 1] = true;
            curi[k] = ind;
          }
          // previ keeps this row's columns so the next even row keeps at least 3 columns away from
          // them.
          previ = new int[pc];
          for (int i = 0; i < pc; i++)
          {
            previ[i]=curi[i];
          }
          // firsti keeps row 0's columns for the last even row, which borders row 0 across the
          // wrap.
          if (tile && j == 0)
          {
            firsti=new int[pc];
            for (int i = 0; i < pc; i++)
            {
              firsti[i] = curi[i];
            }
          }
        }
      }
      return map;
    }
    private int GetIndex(int cx,int cy,int j,int k,int hcount,int[] curi,int[] previ,int[] firsti,bool tile)
    {
      // pmax bounds how far from an edge the first two tiled crossings may lie. For example, cx=14
      // with hcount=2 gives 4.
      int pmax = Math.Max(2, cx / (hcount + 1));
      int ind = -1;
      int counter = 0;
      // The loop retries while a column is within 4 of this row's crossings or within 3 of the
      // previous row's. Row cy-2 in tile mode must also keep within those rules against row 0.
      while (ind == -1 || Overlap(ind, curi, 4) || Overlap(ind, previ, 3) || (tile && j == cy - 2 && Overlap(ind, firsti, 3)))
      {
        if (tile)
        {
          if (k == 0)
          {
            // In tile mode the first crossing lies near the left edge, at column 1 or more, or 2
            // or more for style 1, so its left neighbour stays inside the grid.
            if (info.List1 == 1) ind = Utility.Rand(rand, 2, pmax);
            else ind = Utility.Rand(rand, 1, pmax);
          }
          else
            if (k == 1)
            {
              // The second crossing lies near the right edge, no further right than cx-3 when the
              // first is at 1, so the two stay at least 4 apart across the wrap. For example,
              // cx=14 gives columns 1 and 11, 1+(14-11)=4 apart.
              if (curi[0] == 1) ind = cx - 3 - Utility.Rand(rand, pmax - 3);
              else ind = cx - 2 - Utility.Rand(rand, pmax - 2);
            }
            else if (curi[1] - curi[0] >= 8) ind = curi[0] + Utility.Rand(rand, curi[1] - curi[0]);
            else return -1;
        }
        else ind = Utility.Rand(rand, cx);
        counter++;
        // After cx attempts the search gives up and returns -1.
        if (counter == cx)
          return -1;
      }
      return ind;
    }
    /// <summary>
    /// Reports true when any filled entry is strictly closer than distance; null arrays and -1
    /// entries never overlap. With distance 4, 5 and 8 overlap but 5 and 9 do not.
    /// </summary>
    private bool Overlap(int i,int[] previ,int distance)
    {
      if (previ != null)
      {
        for (int o = 0; o < previ.Length; o++)
        {
          if (previ[o]!=-1 && Math.Abs(i - previ[o]) < distance) return true;
        }
      }
      return false;
    }
    /// <summary>
    /// Traces chains of painted cells into point lists, in grid units, and strokes them with the
    /// wide pen, then the narrow one. The done flags are shared between the two passes, so each
    /// cell is traced once.
    /// </summary>
    private void Draw(Graphics g, Pen pen1, Pen pen2, int cx, int cy, int size, bool[,] map, bool[,] done, bool lines)
    {
      List<Point> list = new List<Point>();
      for (int x = 0; x < cx; x++)
      {
        for (int y = 0; y < cy;y++ )
        {
          if (done[x, y] || map[x, y]) continue;
          // nb counts untraced painted neighbours. The line pass starts only at ends or isolated
          // cells (nb at most 1); the loop pass starts only where nb is at least 2.
          int nb = 0;
          if (x - 1 >= 0 && !done[x - 1, y] && !map[x - 1, y]) nb++;
          if (x + 1 < cx && !done[x + 1, y] && !map[x + 1, y]) nb++;
          if (y - 1 >= 0 &&  !done[x, y - 1]  && !map[x, y - 1]) nb++;
          if (y + 1 < cy && !done[x, y + 1] && !map[x, y + 1]) nb++;
          if (lines && nb > 1) continue;
          if (!lines && nb < 2) continue;
          list.Clear();
          int ind=x, ind2=y;
          list.Add(new Point(ind, ind2));
          done[ind,ind2]=true;
          bool br=true;
          // The walk moves greedily, trying left, then right, then up, then down, marking each
          // cell so it is never revisited. It stops when no untraced neighbour remains.
          while (br)
          {
            br=false;
            if (ind - 1 >= 0 && !done[ind - 1, ind2] && !map[ind - 1, ind2])
            {
              ind--;
              br=true;
            }
            else if (ind + 1 < cx && !done[ind + 1, ind2] && !map[ind + 1, ind2])
            {
              ind++;
              br = true;
            }
            else  if (ind2 - 1 >= 0 && !done[ind, ind2 - 1] && !map[ind, ind2 - 1])
            {
              ind2--;
              br = true;
            }
            else if (ind2 + 1 < cy && !done[ind, ind2 + 1] && !map[ind, ind2 + 1])
            {
              ind2++;
              br = true;
            }
            if (br)
            {
              list.Add(new Point(ind, ind2));
              done[ind, ind2] = true;
            }
          }
          // An end on the left, right or bottom edge whose wrapped counterpart is also painted
          // gets an extra point just outside the grid, so the stroke runs off the edge toward the
          // tiled copy.
          if (lines)
          {
            int l = 0, l2=0,u=0,u2=0;
            int line = list[0].Y;
            if (list[0].X == 0 && !map[cx - 1, line]) l = 1;
            else if (list[0].X == cx - 1 && !map[0, line]) l = 2;
            int line2 = list[list.Count - 1].Y;
            if (list[list.Count - 1].X == 0 && !map[cx - 1, line2]) l2 = 1;
            else if (list[list.Count - 1].X == cx - 1 && !map[0, line2]) l2 = 2;
            int height = list[0].X;
            if (list[0].Y == cy - 1 && !map[height, 0]) u = 1;
            int height2 = list[list.Count - 1].X;
            if (list[list.Count - 1].Y == cy - 1 && !map[height2, 0]) u2 = 1;
            // A single cell has no direction, so at most one horizontal point goes before it and
            // one vertical point after it.
            if (list.Count == 1)
            {
              if (l == 1) list.Insert(0, new Point(-1, line));
              else if (l == 2) list.Insert(0, new Point(cx, line));
              else if (l2 == 1) list.Insert(0, new Point(-1, line2));
              else if (l2 == 2) list.Insert(0, new Point(cx, line2));
              if (u == 1) list.Add(new Point(height, cy));
              else if (u2 == 1) list.Add(new Point(height2, cy));
            }
            else
            {
              if (l == 1) list.Insert(0, new Point(-1, line));
              else if (l == 2) list.Insert(0, new Point(cx, line));
              if (l2 == 1) list.Add(new Point(-1, line2));
              else if (l2 == 2) list.Add(new Point(cx, line2));
              if (u == 1) list.Insert(0, new Point(height, cy));
              if (u2 == 1) list.Add(new Point(height2, cy));
            }
          }
          // Lists of one point are not drawn. Grid points scale by the cell size, so cell (3,1)
          // with size 38 becomes (114,38).
          if (list.Count > 1)
          {
            Point[] pointList = list.ToArray();
            for (int j = 0; j < pointList.Length; j++)
            {
              pointList[j].X = pointList[j].X * size;
              pointList[j].Y = pointList[j].Y * size;
            }
            if (lines)
            {
              g.DrawLines(pen2, pointList);
              g.DrawLines(pen1, pointList);
            }
            else
            {
              g.DrawPolygon(pen2, pointList);
              g.DrawPolygon(pen1, pointList);
            }
          }
        }
      }
    }
	}
}
