/*
 * Turns an image into a jigsaw puzzle. Apply crops the input to a whole grid of square cells and
 * fills each cell with a piece shape from the per-style path tables built by InitPieces, painted
 * with a texture brush of the image. It strokes the seams between kept pieces with four layered
 * pens. Settings live in the shared info record behind the properties, and Apply copies them into
 * the remove, removeEdge and rotate fields that DrawPiece reads. When removal is on, a random
 * removedPieces grid is built first, kept pieces are drawn in two passes, and some removed pieces
 * are redrawn rotated at random spots and recorded in layerInfo; optional fade, drop-shadow and
 * MapImage stages then rework the board.
 */
using ColorSpace;
using RenleZa;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace PopArtLibrary
{
	public class Puzzle : Filter
	{
		#region constants and data members========================================
		/// <summary>
		/// Number of piece styles; every path table below holds one shape per style index, and
		/// InitPieces builds shapes only for indexes 0 to 11, so the style value must stay below
		/// this.
		/// </summary>
		public static int STYLE_COUNT = 12;

		/// <summary>
		/// Per-run switches that Apply derives from the settings before drawing; DrawPiece reads
		/// them, so they only carry meaning during and after an Apply call.
		/// </summary>
		bool remove = false;
		bool removeEdge = false;
		bool rotate = false;

		/// <summary>
		/// Seam pens; Apply replaces all four with texture-filled pens of decreasing width and sets
		/// them to null after disposing them, so DrawPiece can only stroke seams while Apply has
		/// them set.
		/// </summary>
		Pen pen1 = new Pen(Color.Black, 1f);
		Pen pen2 = new Pen(Color.Black, 1f);
		Pen pen3 = new Pen(Color.Black, 1f);
		Pen pen4 = new Pen(Color.Black, 1f);

		/// <summary>
		/// Shape tables in a 400 by 400 unit cell, one entry per style: pc1 and pc2 are interior
		/// pieces, c1 to c8 corners, s1 to s8 border pieces, and olu, old, oll and olr the open
		/// seam lines; DrawPiece clones an entry and scales it by w/400.
		/// </summary>
		GraphicsPath[] pc1 = new GraphicsPath[STYLE_COUNT];
		GraphicsPath[] pc2 = new GraphicsPath[STYLE_COUNT];
		GraphicsPath[] c1 = new GraphicsPath[STYLE_COUNT];
		GraphicsPath[] c2 = new GraphicsPath[STYLE_COUNT];
		GraphicsPath[] c3 = new GraphicsPath[STYLE_COUNT];
		GraphicsPath[] c4 = new GraphicsPath[STYLE_COUNT];
		GraphicsPath[] c5 = new GraphicsPath[STYLE_COUNT];
		GraphicsPath[] c6 = new GraphicsPath[STYLE_COUNT];
		GraphicsPath[] c7 = new GraphicsPath[STYLE_COUNT];
		GraphicsPath[] c8 = new GraphicsPath[STYLE_COUNT];
		GraphicsPath[] s1 = new GraphicsPath[STYLE_COUNT];
		GraphicsPath[] s2 = new GraphicsPath[STYLE_COUNT];
		GraphicsPath[] s3 = new GraphicsPath[STYLE_COUNT];
		GraphicsPath[] s4 = new GraphicsPath[STYLE_COUNT];
		GraphicsPath[] s5 = new GraphicsPath[STYLE_COUNT];
		GraphicsPath[] s6 = new GraphicsPath[STYLE_COUNT];
		GraphicsPath[] s7 = new GraphicsPath[STYLE_COUNT];
		GraphicsPath[] s8 = new GraphicsPath[STYLE_COUNT];
		GraphicsPath[] olu = new GraphicsPath[STYLE_COUNT];
		GraphicsPath[] old = new GraphicsPath[STYLE_COUNT];
		GraphicsPath[] oll = new GraphicsPath[STYLE_COUNT];
		GraphicsPath[] olr = new GraphicsPath[STYLE_COUNT];

		/// <summary>
		/// True for each cell Apply removed; sized piecesX by piecesY, and DrawPiece uses it to
		/// leave out the seam toward a removed neighbour.
		/// </summary>
		bool[,] removedPieces;
		TextureBrush textureBrush = null;
		/// <summary>
		/// Board with its drop shadow but before scattered pieces are composited; set only by the
		/// shadow stage of Apply and freed by Dispose or the next shadow run.
		/// </summary>
		public Bitmap bgImg = null;
		#endregion

		#region constructor, properties===============================================
		public Puzzle()
		{
			Init();
		}

		/// <summary>
		/// Requested pieces along the width, kept in info.Int1; Apply raises it to at least 2, or 3
		/// when edge pieces are removed.
		/// </summary>
		new int count //min 2
		{
			get { return info.Int1; }
			set { info.Int1 = value; }
		}

		/// <summary>
		/// Percentage of grid cells Apply removes; 80 with a 10 by 6 grid removes 80 * 60 / 100 =
		/// 48 cells.
		/// </summary>
		public int removeCount
		{
			get { return info.Int2; }
			set { info.Int2 = value; }
		}

		/// <summary>
		/// Percentage of the removed pieces that Apply scatters, before its extra factor of 3/2.
		/// </summary>
		public int scatterCount
		{
			get { return info.Int3; }
			set { info.Int3 = value; }
		}

		/// <summary>
		/// Kind of backdrop GetBackGroundImage paints behind the pieces, stored as an int in
		/// info.List2.
		/// </summary>
		new public BackgroundType Background
		{
			get { return (BackgroundType)info.List2; }
			set { info.List2 = (int)value; }
		}

		/// <summary>
		/// Gradient filter held in info.filter1; it doubles as the gradient backdrop, and
		/// RandomColors and OpenCSV act on it directly.
		/// </summary>
		new public MCGradient MCGradient
		{
			get { return (MCGradient)info.filter1; }
			set { info.filter1 = value; }
		}

		/// <summary>
		/// Flags in info.Bool1 to Bool7; Apply combines them, so shadow for example only has an
		/// effect together with removal or edge removal.
		/// </summary>
		bool shadow
		{
			get { return info.Bool1; }
			set { info.Bool1 = value; }
		}

		bool removePieces
		{
			get { return info.Bool2; }
			set { info.Bool2 = value; }
		}

		bool scatterPieces
		{
			get { return info.Bool3; }
			set { info.Bool3 = value; }
		}

		bool removeEdgePieces
		{
			get { return info.Bool4; }
			set { info.Bool4 = value; }
		}

		bool fade
		{
			get { return info.Bool5; }
			set { info.Bool5 = value; }
		}

		bool grayscale
		{
			get { return info.Bool6; }
			set { info.Bool6 = value; }
		}

		/// <summary>
		/// Selects the square-grid output that MapImage remaps, and overrides edge removal,
		/// scattering and fade.
		/// </summary>
		bool wikipedia
		{
			get { return info.Bool7; }
			set { info.Bool7 = value; }
		}

		/// <summary>
		/// Index into the shape tables; a value outside 0 to STYLE_COUNT-1 makes the lookups in
		/// DrawPiece throw.
		/// </summary>
		int style
		{
			get { return info.List1; }
			set { info.List1 = value; }
		}

		/// <summary>
		/// Setting disposes the brush held before, so the filter owns whatever brush it is given;
		/// Apply passes it to GetBackGroundImage for texture backdrops.
		/// </summary>
		public TextureBrush TextureBrush
		{
			get { return textureBrush; }
			set
			{
				if (textureBrush != null)
				{
					textureBrush.Dispose();
					textureBrush = null;
				}
				textureBrush = value;
			}
		}

		/// <summary>
		/// Returns the stored interior-piece path itself in 400-unit coordinates, not a copy, so
		/// transforming it changes what DrawPiece clones later.
		/// </summary>
		public GraphicsPath GetStyle(int aStyle)
		{
			return pc1[aStyle];
		}
		#endregion

		#region random filter===================================================
		public override void RandomColors()
		{
			// Color2 is the backdrop colour: white when a draw out of 100 is above 75, otherwise a
			// light palette colour; the gradient gets its own random colours.
			Color2 = Utility.Rand(rand, 100) > 75 ? Color.White : PMS.GetLightColor(rand);
			info.filter1.RandomColors();
		}

		public override void RandomValues()
		{
			base.RandomValues();
			// count becomes 2 plus a draw out of 9 in one case out of four, and 4 plus a draw out
			// of 29 otherwise, so both coarse and dense grids occur.
			info.Int1 = 2 + ((Utility.Rand(rand, 100) < 25) ? Utility.Rand(rand, 9) : 2 + Utility.Rand(rand, 29));
			info.Bool1 = Utility.Rand(rand, 100) < 50;
			info.Bool2 = Utility.Rand(rand, 100) < 50;
			info.Bool3 = Utility.Rand(rand, 100) < 50;
			info.Bool4 = Utility.Rand(rand, 100) < 25;
			info.Bool5 = Utility.Rand(rand, 100) < 10;
			info.Bool6 = Utility.Rand(rand, 100) < 10;
			info.Bool7 = Utility.Rand(rand, 100) < 5;
			{
				int ra = Utility.Rand(rand, 100);
				// Splits the draw into thirds: above 66 is a flat colour, 34 to 66 a gradient, 33
				// or less a texture.
				if (ra > 66)
					Background = BackgroundType.Color;
				else if (ra > 33)
					Background = BackgroundType.Gradient;
				else
					Background = BackgroundType.Texture;
			}
			// Half the time the style is redrawn from the first five styles; otherwise it keeps
			// its current value.
			if (Utility.Rand(rand, 100) < 50)
				info.List1 = rand.Next(5);
			RandomColors();
		}
		#endregion

		public override void Dispose()
		{
			// Frees the shadow board and every scattered-piece layer bitmap before the base
			// releases its own resources.
			Utility.DisposeImage(ref bgImg);
			ClearLayerInfo();
			base.Dispose();
		}

		public override IFilter Clone()
		{
			return base.Clone(new Puzzle());
		}

		#region open and save=====================================================
		public override void OpenCSV(string file)
		{
			try
			{
				// Reads fields in a fixed order: count, style, removeCount, scatterCount, seven
				// flags, two colours, backdrop type, then the gradient's own CSV; a missing or
				// malformed field throws, is reported, and leaves the fields read so far assigned.
				if (!Utility.ValidString(file))
					return;
				int i = 0;
				string[] ss = filterIO.Split(file);
				count = int.Parse(ss[i++]);
				style = int.Parse(ss[i++]);
				removeCount = int.Parse(ss[i++]);
				scatterCount = int.Parse(ss[i++]);

				shadow = bool.Parse(ss[i++]);
				removePieces = bool.Parse(ss[i++]);
				scatterPieces = bool.Parse(ss[i++]);
				removeEdgePieces = bool.Parse(ss[i++]);
				fade = bool.Parse(ss[i++]);
				grayscale = bool.Parse(ss[i++]);
				wikipedia = bool.Parse(ss[i++]);

				Color1 = FilterIO.StringToColor(ss[i++]);
				Color2 = FilterIO.StringToColor(ss[i++]);
				info.List2 = int.Parse(ss[i++]);

				info.filter1.OpenCSV(ss[i++]);

			}
			catch (Exception e) { MyMsgBox.ErrorBoxDev(e); }
		}
		#endregion

		#region parameters===========================================================
		public override int GetParamCount()
		{
			// Three preset groups of twelve grid sizes, matching the index ranges used by SetParam
			// and GetParamName.
			return 12 * 3;
		}

		public override void SetParam(int index)
		{
			info.filter1.RandomColors();
			// Uses count as it stands before this call, so in the first group edge removal follows
			// the parity of the previous count.
			removeEdgePieces = count % 2 == 1;
			if (index < 12)
			{
				// Each group maps its twelve indexes to counts 4 to 15; index 17, for example,
				// gives 4 + 17 - 12 = 9.
				count = 4 + index;
			}
			else if (index < 24)
			{
				count = 4 + index - 12;
				// Second group removes 80 percent and scatters all of them; the third removes 10
				// percent, scatters half and fades.
				removeCount = 80;
				scatterCount = 100;
				removeEdgePieces = false;
			}
			else
			{
				count = 4 + index - 24;
				removeCount = 10;
				scatterCount = 50;
				removeEdgePieces = false;
				fade = true;
			}
		}

		public override string GetParamName(int language, int index)
		{
			// Reads the current count and removeEdgePieces, so the label matches an index only
			// after SetParam has been called with it.
			if (index < 12)
			{
				return LP.Text(language, LanguageItem.P228) + " = " + count.ToString() + (removeEdgePieces ? ", " + LP.Text(language, LanguageItem.P1172) : "");
			}
			else if (index < 24)
			{
				return LP.Text(language, LanguageItem.P228) + " = " + count.ToString() + ", " + LP.Text(language, LanguageItem.P1170);
			}
			else
			{
				return LP.Text(language, LanguageItem.P228) + " = " + count.ToString() + ", " + LP.Text(language, LanguageItem.P1174);
			}
		}
		#endregion


		#region styles==============================================================

		/// <summary>
		/// Draws cell (i, j) of a cx by cy grid with cell size w. With drawRotPiece the piece is
		/// rendered on its own 2w square bitmap, turned to a random spot and recorded as a layer;
		/// otherwise it is filled in place, under an optional stacked offset shadow (drawD3Part)
		/// and with face and seams (drawPiece).
		/// </summary>
		void DrawPiece(Bitmap rotImg, bool drawRotPiece,
			bool drawD3Part, bool drawPiece,
			Graphics g, int cx, int cy, int i, int j, int w,
			Brush brush, Brush darkBrush)
		{
			// The condition reduces to i == 0, i == cx-1, j == 0 or j == cy-1, so with removeEdge
			// every border cell is skipped unless it is being scattered.
			if (removeEdge && !drawRotPiece &&
				(!(i != 0 && i != cx - 1 && j != 0) || j == cy - 1))
			{
				return;
			}

			GraphicsPath path = null;
			// Picks the shape by position (corner, border or interior) and by the parity of i + j;
			// pc2 is pc1 turned 90 degrees, so alternating them puts a tab against a notch across
			// every interior seam.
			if (i == 0)
			{
				if (j == 0)
				{
					// i + j is 0 here, so the top-left corner always uses c1.
					path = (GraphicsPath)c1[style].Clone();
				}
				else if (j == cy - 1)
				{
					if ((i + j) % 2 == 0)
					{
						path = (GraphicsPath)c5[style].Clone();
					}
					else
					{
						path = (GraphicsPath)c6[style].Clone();
					}

				}
				else
				{
					if ((i + j) % 2 == 0)
					{
						path = (GraphicsPath)s2[style].Clone();
					}
					else
					{
						path = (GraphicsPath)s1[style].Clone();
					}
				}
			}
			else if (i == cx - 1)
			{
				if (j == 0)
				{
					if ((i + j) % 2 == 0)
					{
						path = (GraphicsPath)c3[style].Clone();
					}
					else
					{
						path = (GraphicsPath)c4[style].Clone();
					}
				}
				else if (j == cy - 1)
				{
					if ((i + j) % 2 == 0)
					{
						path = (GraphicsPath)c7[style].Clone();
					}
					else
					{
						path = (GraphicsPath)c8[style].Clone();
					}
				}
				else
				{
					if ((i + j) % 2 == 0)
					{
						path = (GraphicsPath)s4[style].Clone();
					}
					else
					{
						path = (GraphicsPath)s3[style].Clone();
					}
				}
			}
			else
			{
				if (j == 0)
				{
					if ((i + j) % 2 == 0)
					{
						path = (GraphicsPath)s5[style].Clone();
					}
					else
					{
						path = (GraphicsPath)s6[style].Clone();
					}
				}
				else if (j == cy - 1)
				{
					if ((i + j) % 2 == 0)
					{
						path = (GraphicsPath)s7[style].Clone();
					}
					else
					{
						path = (GraphicsPath)s8[style].Clone();
					}
				}
				else
				{
					if ((i + j) % 2 == 0)
					{
						path = (GraphicsPath)pc1[style].Clone();
					}
					else
					{
						path = (GraphicsPath)pc2[style].Clone();
					}
				}
			}

			if (path != null)
			{
				// Used by both branches; the scattered branch disposes it itself, the in-place
				// branch at its end.
				Matrix matrix = new Matrix();
				if (rotImg != null & drawRotPiece)
				{
					GraphicsPath r1 = (GraphicsPath)path.Clone();

					// Maps the 400-unit shape to pixels and then to the cell's place on the board;
					// w = 100 at cell (2, 1) puts the unit point (400, 0) at (300, 100).
					float s = w / 400f;
					Matrix m1 = new Matrix(); m1.Scale(s, s);
					r1.Transform(m1);

					// The bitmap is two cells wide and the graphics are shifted so the cell origin
					// lands at (w/2, w/2), leaving a half-cell margin for tabs and shadow; since a
					// texture brush follows the world transform, it still samples the image under
					// that cell.
					Bitmap bm = MyImage.NewImage(rotImg, 2 * w, 2 * w);
					Graphics bmg = Graphics.FromImage(bm);
					bmg.SmoothingMode = SmoothingMode.AntiAlias;
					float dx = w / 2f;
					float dy = w / 2f;

					m1.Reset(); m1.Translate(i * w, j * w);
					r1.Transform(m1);
					bmg.TranslateTransform(-i * w + dx, -j * w + dy);

					GraphicsPath r2 = (GraphicsPath)r1.Clone();
					// The shadow is n copies of the piece, each moved one more pixel down-right,
					// or toward the inside in the last column or row; w = 250 gives n = 3 and
					// offsets of 1, 2 and 3 pixels.
					int n = 1 + w / 100;
					int ii = 1;
					if (i == cx - 1)
						ii = -1;
					int jj = 1;
					if (j == cy - 1)
						jj = -1;
					for (int k = 0; k < n; k++)
					{
						m1.Reset();
						m1.Translate(ii, jj, MatrixOrder.Append);
						r2.Transform(m1);
						bmg.FillPath(darkBrush, r2);
					}
					r2.Dispose(); r2 = null;
					// The face is filled last so it covers the inner part of the shadow stack.
					bmg.FillPath(brush, r1);
					bmg.Dispose(); bmg = null;

					// Random angle and a top-left spot from -w up to about the image size minus w,
					// so a piece may hang partly off the board; the bitmap stays in layerInfo
					// until ClearLayerInfo frees it.
					float angle = Utility.Rand(rand, 360);
					int x = -w + Utility.Rand(rand, rotImg.Width);
					int y = -w + Utility.Rand(rand, rotImg.Height);
					layerInfo.Add(new LayerInfo(bm, "Puzzle" + (layerInfo.Count + 1).ToString(), x, y, angle, 100));
					// Rotation is about the bitmap centre, so the piece turns in place at its
					// random spot.
					matrix.RotateAt(angle, new PointF(x + bm.Width / 2, y + bm.Height / 2));
					g.Transform = matrix;
					g.DrawImage(bm, x, y);
					g.ResetTransform();
					matrix.Dispose(); matrix = null;
				}
				else
				{

					// Scale first, then translate with Append, so the offset is in pixels rather
					// than in 400-unit space.
					matrix.Scale(w / 400f, w / 400f);
					matrix.Translate(i * w, j * w, MatrixOrder.Append);
					path.Transform(matrix);
					if (drawD3Part)
					{
						// Same stacked offset shadow as the scattered branch, drawn straight onto
						// the board with the darker brush.
						GraphicsPath d3path = (GraphicsPath)path.Clone();

						int n = 1 + w / 100;
						int ii = 1;
						if (i == cx - 1)
							ii = -1;
						int jj = 1;
						if (j == cy - 1)
							jj = -1;
						for (int k = 0; k < n; k++)
						{
							matrix.Reset();
							matrix.Translate(ii, jj, MatrixOrder.Append);
							d3path.Transform(matrix);
							g.FillPath(darkBrush, d3path);
						}
						d3path.Dispose(); d3path = null;
					}

					if (drawPiece)
					{
						// Only the right and bottom seams are stroked, so each edge shared by two
						// kept pieces is drawn once, by the piece left of it or above it.
						g.FillPath(brush, path);

						try
						{
							GraphicsPath rndPath = null;

							// No right seam in the last column, nor in the column before it when
							// removeEdge hides the last one, nor next to a removed piece.
							bool drawVert = true;
							if (i == cx - 1)
								drawVert = false;
							if (i == cx - 2 && removeEdge)
								drawVert = false;
							if (remove && i < cx - 1 && removedPieces[i + 1, j])
								drawVert = false;
							if (drawVert)
							{
								// olr or oll is chosen by parity so the seam line follows the tab
								// direction of this piece's right edge.
								if ((i + j) % 2 == 0)
								{
									rndPath = (GraphicsPath)olr[style].Clone();
								}
								else
								{
									rndPath = (GraphicsPath)oll[style].Clone();
								}
								matrix.Reset();
								matrix.Scale(w / 400f, w / 400f);
								// Places the vertical seam on the cell's right edge, x = (i + 1) *
								// w.
								matrix.Translate(w + i * w, j * w, MatrixOrder.Append);
								rndPath.Transform(matrix);

								// Four passes from the widest pen to the narrowest give the seam a
								// graded line.
								g.DrawPath(pen1, rndPath);
								g.DrawPath(pen2, rndPath);
								g.DrawPath(pen3, rndPath);
								g.DrawPath(pen4, rndPath);
								rndPath.Dispose(); rndPath = null;
							}

							bool drawHorz = true;
							if (j == cy - 1)
								drawHorz = false;
							if (j == cy - 2 && removeEdge)
								drawHorz = false;
							if (remove && j < cy - 1 && removedPieces[i, j + 1])
								drawHorz = false;
							if (drawHorz)
							{
								// olu or old follows the tab direction of this piece's bottom
								// edge, placed at y = (j + 1) * w.
								if ((i + j) % 2 == 0)
								{
									rndPath = (GraphicsPath)olu[style].Clone();
								}
								else
								{
									rndPath = (GraphicsPath)old[style].Clone();
								}
								matrix.Reset();
								matrix.Scale(w / 400f, w / 400f);
								matrix.Translate(i * w, w + j * w, MatrixOrder.Append);
								rndPath.Transform(matrix);

								g.DrawPath(pen1, rndPath);
								g.DrawPath(pen2, rndPath);
								g.DrawPath(pen3, rndPath);
								g.DrawPath(pen4, rndPath);
								rndPath.Dispose(); rndPath = null;
							}
						}
						catch (Exception e) { MyMsgBox.ErrorBoxDev(e); }
					}

					g.ResetTransform();
					matrix.Dispose(); matrix = null;
					path.Dispose(); path = null;
				}
			}
		}

		/// <summary>
		/// Parses "x,y|x,y|..." into points, the form PointsToString writes; each item goes through
		/// filterIO.StringToPoint.
		/// </summary>
		Point[] StringToPoints(string s)
		{
			char[] cs ={ '|' };
			Point[] ps;
			string[] ss = s.Split(cs);
			ps = new Point[ss.Length];
			for (int i = 0; i < ss.Length; i++)
			{
				ps[i] = filterIO.StringToPoint(ss[i]);
			}
			return ps;
		}

		/// <summary>
		/// Builds the same "x,y|x,y" form; an empty array gives an empty string.
		/// </summary>
		string PointsToString(Point[] points)
		{
			string s = "";
			for (int i = 0; i < points.Length; i++)
			{
				if (i > 0)
					s += "|";
				s += points[i].X.ToString() + "," +
					points[i].Y.ToString();
			}
			return s;
		}

		Point[] FlipX(Point[] points)
		{
			Point[] result = new Point[points.Length];
			for (int i = 0; i < points.Length; i++)
				result[i] = new Point(-points[i].X, points[i].Y);
			return result;
		}

		Point[] FlipY(Point[] points)
		{
			Point[] result = new Point[points.Length];
			for (int i = 0; i < points.Length; i++)
				result[i] = new Point(points[i].X, -points[i].Y);
			return result;
		}

		/// <summary>
		/// Turns (x, y) into (-y, x): the edge from (0, 0) to (400, 0) becomes the edge from (0, 0)
		/// to (0, 400), and its tab point (200, -130) moves to (130, 200).
		/// </summary>
		Point[] Rotate90(Point[] points)
		{
			Point[] result = new Point[points.Length];
			for (int i = 0; i < points.Length; i++)
				result[i] = new Point(-points[i].Y, points[i].X);
			return result;
		}

		Point[] Translate(Point[] points, int dx, int dy)
		{
			Point[] result = new Point[points.Length];
			for (int i = 0; i < points.Length; i++)
				result[i] = new Point(points[i].X + dx, points[i].Y + dy);
			return result;
		}

		/// <summary>
		/// Drops the first point so that joined edges don't repeat their shared corner; a
		/// zero-length array makes the new length negative and the allocation throws.
		/// </summary>
		Point[] RemoveFirst(Point[] points)
		{
			Point[] result = new Point[points.Length - 1];
			for (int i = 1; i < points.Length; i++)
				result[i - 1] = new Point(points[i].X, points[i].Y);
			return result;
		}

		/// <summary>
		/// Drops the last point, with the same failure on an empty array.
		/// </summary>
		Point[] RemoveLast(Point[] points)
		{
			Point[] result = new Point[points.Length - 1];
			for (int i = 0; i < points.Length - 1; i++)
				result[i] = new Point(points[i].X, points[i].Y);
			return result;
		}

		Point[] Reverse(Point[] points)
		{
			Point[] result = new Point[points.Length];
			for (int i = points.Length - 1; i >= 0; i--)
				result[points.Length - 1 - i] = new Point(points[i].X, points[i].Y);
			return result;
		}

		/// <summary>
		/// Builds every shape table for each style from one edge profile hor of n points running
		/// from (0, 0) to (400, 0), with its tab on the negative y side. Flips and quarter turns
		/// give the four edge directions, which are joined into closed pieces and also kept as open
		/// seam lines. Each string for Polygon.Open begins with a point count and, after the
		/// points, one value per point taken from front, bottom and top, which hold n, n-1 and n-2
		/// values.
		/// </summary>
		void InitPieces()
		{
			try
			{
				int n = 0;
				string hor, front, bottom, top;
				for (int k = 0; k < STYLE_COUNT; k++)
				{
					if (k == 0)
					{
						n = 25;
						hor = "0,0|50,-20|100,-20|150,0|200,20|170,-30|160,-40|150,-50|140,-60|140,-80|140,-100|160,-130|200,-130|240,-130|260,-100|260,-80|260,-60|250,-50|240,-40|230,-30|200,20|250,0|300,-20|350,-20|400,0";
						front = "1|0|0|1|0|0|2|0|0|2|0|0|2|0|0|2|0|0|2|0|0|1|0|0|1";
						bottom = "0|0|1|0|0|2|0|0|2|0|0|2|0|0|2|0|0|2|0|0|1|0|0|1";
						top = "0|0|1|0|0|2|0|0|2|0|0|2|0|0|2|0|0|2|0|0|1|0|0";
					}
					else if (k == 1)
					{
						n = 21;
						hor = "0,0|150,20|180,20|170,-30|160,-40|150,-50|140,-60|140,-80|140,-100|160,-130|200,-130|240,-130|260,-100|260,-80|260,-60|250,-50|240,-40|230,-30|220,20|250,20|400,0";
						front = "1|1|0|0|2|0|0|2|0|0|2|0|0|2|0|0|2|0|0|1|1";
						bottom = "1|0|0|2|0|0|2|0|0|2|0|0|2|0|0|2|0|0|1|1";
						top = "1|0|0|2|0|0|2|0|0|2|0|0|2|0|0|2|0|0|1";
					}
					else if (k == 2)
					{
						n = 21;
						hor = "0,0|150,0|180,0|170,-30|160,-40|150,-50|140,-60|140,-80|140,-100|160,-130|200,-130|240,-130|260,-100|260,-80|260,-60|250,-50|240,-40|230,-30|220,0|250,0|400,0";
						front = "1|1|0|0|2|0|0|2|0|0|2|0|0|2|0|0|2|0|0|1|1";
						bottom = "1|0|0|2|0|0|2|0|0|2|0|0|2|0|0|2|0|0|1|1";
						top = "1|0|0|2|0|0|2|0|0|2|0|0|2|0|0|2|0|0|1";
					}
					else if (k == 3)
					{
						n = 9;
						hor = "0,0|145,0|145,-75|145,-100|200,-100|255,-100|255,-75|255,0|400,0";
						front = "1|1|0|0|1|0|0|1|1";
						bottom = "1|0|0|1|0|0|1|1";
						top = "1|0|0|1|0|0|1";
					}
					else if (k == 4)
					{
						n = 9;
						hor = "0,0|110,0|110,-85|110,-120|200,-120|290,-120|290,-85|290,0|400,0";
						front = "1|1|0|0|1|0|0|1|1";
						bottom = "1|0|0|1|0|0|1|1";
						top = "1|0|0|1|0|0|1";
					}
					else if (k == 5)
					{
						n = 6;
						hor = "0,0|145,0|145,-110|255,-110|255,0|400,0";
						front = "1|1|1|1|1|1";
						bottom = "1|1|1|1|1";
						top = "1|1|1|1|";
					}
					else if (k == 6)
					{
						n = 6;
						hor = "0,0|133,0|133,-133|267,-133|267,0|400,0";
						front = "1|1|1|1|1|1";
						bottom = "1|1|1|1|1";
						top = "1|1|1|1|";
					}
					else if (k == 7)
					{
						n = 9;
						hor = "0,0|50,-50|100,0|150,-50|200,0|250,-50|300,0|350,-50|400,0";
						front = "1|1|1|1|1|1|1|1|1";
						bottom = "1|1|1|1|1|1|1|1";
						top = "1|1|1|1|1|1|1";
					}
					else if (k == 8)
					{
						n = 5;
						hor = "0,0|100,0|200,-100|300,0|400,0";
						front = "1|1|1|1|1";
						bottom = "1|1|1|1";
						top = "1|1|1|";
					}
					else if (k == 9)
					{
						n = 5;
						hor = "0,0|145,0|200,-100|255,0|400,0";
						front = "1|1|1|1|1";
						bottom = "1|1|1|1";
						top = "1|1|1|";
					}
					else if (k == 10)
					{
						n = 7;
						hor = "0,0|100,0|150,-100|200,0|250,-100|300,0|400,0";
						front = "1|1|1|1|1|1|1";
						bottom = "1|1|1|1|1|1";
						top = "1|1|1|1|1";
					}
					else if (k == 11)
					{
						n = 3;
						hor = "0,0|200,0|400,0";
						front = "1|1|1";
						bottom = "1|1";
						top = "1";
					}
					else
						return;

					string shor = n.ToString();
					Point[] point1 = StringToPoints(hor);
					// point2 has its tab on the positive y side, point3 is the profile turned onto
					// the left edge with its tab toward positive x, and point4 mirrors that toward
					// negative x.
					Point[] point2 = FlipY(point1);
					Point[] point3 = Rotate90(point1);
					Point[] point4 = FlipX(point3);

					// Open seam lines: up1 and up2 run along a horizontal edge with the tab up or
					// down, and up3 and up4 along a vertical edge with the tab left or right.
					string up1 = shor + "|" + hor + "|" + front;
					string up2 = shor + "|" + PointsToString(point2) + "|" + front;
					string up3 = shor + "|" + PointsToString(point4) + "|" + front;
					string up4 = shor + "|" + PointsToString(point3) + "|" + front;

					// Interior piece: top edge with its tab inward (point2), right edge outward
					// (point6), bottom traced right to left inward (point9), left traced upward
					// outward (point12); dropping shared corners leaves n + (n-1) + (n-1) + (n-2)
					// = 4n-4 points.
					shor = (n * 4 - 4).ToString();
					Point[] point5 = Translate(point3, 400, 0);
					Point[] point6 = RemoveFirst(point5);
					Point[] point7 = Translate(point1, 0, 400);
					Point[] point8 = Reverse(point7);
					Point[] point9 = RemoveFirst(point8);
					Point[] point10 = Reverse(point4);
					Point[] point11 = RemoveFirst(point10);
					Point[] point12 = RemoveLast(point11);
					string path1 = shor + "|" + PointsToString(point2) + "|" + PointsToString(point6) + "|" + PointsToString(point9) + "|"
						+ PointsToString(point12) + "|" + front + "|" + bottom + "|" + bottom + "|" + top;

					// Corner shapes: a flat top, then the right and bottom edges ending at (0,
					// 400), so the left side is the closing segment, 2 + (n-1) + (n-1) = 2n
					// points; path2 has the right tab outward and the bottom inward, path3 the
					// opposite pair.
					shor = (n * 2).ToString();
					Point[] point13 = Translate(point4, 400, 0);
					Point[] point14 = RemoveFirst(point13);
					Point[] point15 = Translate(point2, 0, 400);
					Point[] point16 = Reverse(point15);
					Point[] point17 = RemoveFirst(point16);
					string path2 = shor + "|0,0|400,0|" + PointsToString(point6) + "|" + PointsToString(point9) + "|1|1|" + bottom + "|" + bottom;
					string path3 = shor + "|0,0|400,0|" + PointsToString(point14) + "|" + PointsToString(point17) + "|1|1|" + bottom + "|" + bottom;

					// Left-border shapes of 3n-2 points with a straight closing left side; path4
					// has top and bottom tabs outward and the right one inward, path5 the reverse.
					shor = (n * 3 - 2).ToString();
					string path4 = shor + "|" + PointsToString(point1) + "|" + PointsToString(point14) + "|" + PointsToString(point17) + "|" + front + "|" + bottom + "|" + bottom;
					string path5 = shor + "|" + PointsToString(point2) + "|" + PointsToString(point6) + "|" + PointsToString(point9) + "|" + front + "|" + bottom + "|" + bottom;

					Polygon poly = new Polygon(ShapeType.PolygonLines, new RectangleF(0, 0, 100, 100), 0, true, false, true);

					// Seam lines are read with Closed off so their ends are not joined; it is
					// switched on before the piece outlines.
					poly.Closed = false;

					poly.Open(up1);
					olu[k] = poly.GetGraphicsPath();
					poly.Open(up2);
					old[k] = poly.GetGraphicsPath();
					poly.Open(up3);
					oll[k] = poly.GetGraphicsPath();
					poly.Open(up4);
					olr[k] = poly.GetGraphicsPath();

					poly.Closed = true;
					poly.Open(path1);

					pc1[k] = poly.GetGraphicsPath();

					poly.Open(path2);
					c1[k] = poly.GetGraphicsPath();
					poly.FlipXTranslate(400);
					c3[k] = poly.GetGraphicsPath();

					poly.Open(path3);
					c2[k] = poly.GetGraphicsPath();
					poly.FlipXTranslate(400);
					c4[k] = poly.GetGraphicsPath();


					// The flip calls act on the shape currently loaded, so c7 and c8 carry both
					// the Y and the X flip, and each Open starts again from the plain string.
					poly.Open(path2);
					poly.FlipYTranslate(400);
					c5[k] = poly.GetGraphicsPath();
					poly.FlipXTranslate(400);
					c7[k] = poly.GetGraphicsPath();

					poly.Open(path3);
					poly.FlipYTranslate(400);
					c6[k] = poly.GetGraphicsPath();
					poly.FlipXTranslate(400);
					c8[k] = poly.GetGraphicsPath();

					poly.Open(path4);
					s1[k] = poly.GetGraphicsPath();
					poly.FlipXTranslate(400);
					s3[k] = poly.GetGraphicsPath();

					poly.Open(path5);
					s2[k] = poly.GetGraphicsPath();
					poly.FlipXTranslate(400);
					s4[k] = poly.GetGraphicsPath();

					// A quarter turn about the cell centre (200, 200) makes pc2 the other-parity
					// interior piece and turns the left and right border pieces into top and
					// bottom ones.
					Matrix m = new Matrix();
					m.RotateAt(90, new PointF(200, 200));

					pc2[k] = (GraphicsPath)pc1[k].Clone(); pc2[k].Transform(m);

					s5[k] = (GraphicsPath)s1[k].Clone(); s5[k].Transform(m);
					s6[k] = (GraphicsPath)s2[k].Clone(); s6[k].Transform(m);
					s7[k] = (GraphicsPath)s3[k].Clone(); s7[k].Transform(m);
					s8[k] = (GraphicsPath)s4[k].Clone(); s8[k].Transform(m);
					m.Dispose(); m = null;
				}
			}
			catch (Exception e)
			{
				MyMsgBox.ErrorBoxDev(e);
			}
		}
		#endregion

		#region apply==============================================================
		void ClearLayerInfo()
		{
			// Frees each layer bitmap, skipping null entries, and empties the list; Apply calls it
			// first so layerInfo lists only the pieces scattered by the latest run.
			try
			{
				for (int i = 0; i < layerInfo.Count; i++)
				{
					if (layerInfo[i] != null)
						Utility.DisposeImage(ref layerInfo[i].bm);
				}
				layerInfo.Clear();
			}
			catch (Exception e)
			{
				MyMsgBox.ErrorBoxDev(e);
			}
		}

		/// <summary>
		/// Returns a newly built bitmap; removals and scatter are random on each call, and
		/// layerInfo and bgImg are rebuilt as side results.
		/// </summary>
		public override Bitmap Apply(Bitmap srcImg)
		{
			ClearLayerInfo();

			// These three switches are fixed here for the whole run; the wikipedia mode turns off
			// edge removal and scattering.
			remove = removePieces && removeCount > 0;
			removeEdge = removeEdgePieces && !wikipedia;
			rotate = scatterPieces && scatterCount > 0 && !wikipedia;
			// Edge removal needs at least three cells per side, since with two every cell is a
			// border cell.
			int n = Math.Max(removeEdge ? 3 : 2, count);
			int piecesX = n; int piecesY = n;

			int w;
			// The wikipedia mode uses a square n by n grid sized by the shorter side; otherwise
			// the width sets the cell size and the height the row count, so 1000 by 600 with count
			// 10 gives w = 100 and 6 rows.
			if (wikipedia)
			{
				w = Math.Min(srcImg.Width, srcImg.Height) / n;
			}
			else
			{
				w = Math.Max(4, srcImg.Width / n);
				piecesY = srcImg.Height / w;

				// Too few rows for a short, wide image: the row count is forced and the columns
				// recomputed from the height; 1000 by 150 with count 4 gives w = 250 and 0 rows,
				// then 2 rows, w = 75 and 13 columns.
				if (piecesY < 2 || (piecesY < 3 && removeEdge))
				{
					piecesY = removeEdge ? 3 : 2;
					w = Math.Max(4, srcImg.Height / piecesY);
					piecesX = srcImg.Width / w;
				}
			}

			// Only whole cells are kept; the image is cropped to dx by dy about its centre, so the
			// 1000 by 150 case takes 975 by 150 starting 12 pixels in.
			int dx = piecesX * w;
			int dy = piecesY * w;
			Bitmap inImg;
			if (wikipedia)
			{
				inImg = MyImage.Clone(srcImg, new Rectangle((srcImg.Width - dx) / 2, (srcImg.Height - dy) / 2, dx, dy));
			}
			else
			{
				inImg = MyImage.Clone(srcImg, new Rectangle((srcImg.Width - dx) / 2, (srcImg.Height - dy) / 2, dx, dy));
			}

			if (grayscale)
			{
				Bitmap bm = (new Grayscale()).Apply(inImg);
				Utility.DisposeImage(ref inImg);
				inImg = bm;
			}

			Bitmap resultImg = null;
			Bitmap shadowImg = null;
			// For shadow or wikipedia output the pieces go onto a fresh canvas and a backdrop is
			// added later; otherwise the backdrop is painted first. shadowImg is the separate
			// layer for scattered pieces.
			if ((shadow && (remove || removeEdge)) || wikipedia)
			{
				resultImg = MyImage.NewImage(inImg, dx, dy);
				shadowImg = MyImage.NewImage(inImg, dx, dy);
			}
			else
			{
				resultImg = Utility.GetBackGroundImage(inImg, dx, dy, Background, Color2, info.filter1 as MCGradient, textureBrush);
			}

			// Face brush plus four adjusted copies of the image; the seam pens are texture-filled
			// and range from max(4, w/20) down to a quarter of that, so w = 200 gives 10, 7.5, 5
			// and 2.5.
			TextureBrush brush = new TextureBrush(inImg);
			Bitmap tempImg = (new GammaCorrection(90)).Apply(inImg);
			TextureBrush lightBrush = new TextureBrush(tempImg);
			pen1 = new Pen(lightBrush, Math.Max(4, (float)w / 20f));
			Utility.DisposeImage(ref tempImg);

			tempImg = (new GammaCorrection(80)).Apply(inImg);
			TextureBrush light2Brush = new TextureBrush(tempImg);
			pen2 = new Pen(light2Brush, Math.Max(3, (float)pen1.Width * 3 / 4));
			Utility.DisposeImage(ref tempImg);

			tempImg = (new GammaCorrection(70)).Apply(inImg);
			TextureBrush dark2Brush = new TextureBrush(tempImg);
			pen3 = new Pen(dark2Brush, Math.Max(2, (float)pen1.Width / 2));
			Utility.DisposeImage(ref tempImg);

			tempImg = (new GammaCorrection(60)).Apply(inImg);
			(new Darken(60)).Apply(ref tempImg);
			TextureBrush darkBrush = new TextureBrush(tempImg);
			pen4 = new Pen(darkBrush, Math.Max(1, (float)pen1.Width / 4));
			Utility.DisposeImage(ref tempImg);

			Graphics g = Graphics.FromImage(resultImg);
			g.SmoothingMode = SmoothingMode.AntiAlias;

			// A fresh grid each run, so DrawPiece never sees removals from an earlier grid that
			// may have another size.
			removedPieces = new bool[piecesX, piecesY];
			for (int i = 0; i < piecesX; i++)
				for (int j = 0; j < piecesY; j++)
				{
					removedPieces[i, j] = false;
				}

			if (remove)
			{
				int ic = 0;
				// Target count of removed cells, 48 of 60 at 80 percent; the loop runs until that
				// many distinct cells are marked.
				int n1 = removeCount * piecesX * piecesY / 100;
				while (ic < n1)
				{
					int ii = Utility.Rand(rand, piecesX);
					int jj = Utility.Rand(rand, piecesY);
					if (!removedPieces[ii, jj])
					{
						removedPieces[ii, jj] = true;
						ic++;
					}
					else if ((ii < piecesX / 4 || ii > piecesX * 3 / 4) && (jj < piecesY / 4 || jj > piecesY * 3 / 4))
					{
						for (int ki = -1; ki < 2; ki++)
						{
							for (int kj = -1; kj < 2; kj++)
							{
								// C# % keeps the sign, so -1 is mapped to the last row or column
								// by hand, while ii + 1 past the far edge wraps to 0 through the
								// modulo.
								int li = (ii + ki) % piecesX;
								int lj = (jj + kj) % piecesY;
								if (li < 0)
									li = piecesX - 1;
								if (lj < 0)
									lj = piecesY - 1;
								if (ic < n1 && !removedPieces[li, lj])
								{
									removedPieces[li, lj] = true;
									ic++;
									break;
								}
							}
						}
					}
				}
			}

			// With removal, the first pass draws only offset shadows and the second the faces and
			// seams, so no shadow lies over a neighbour's face; without removal one pass draws
			// faces and seams with no shadow.
			for (int i = 0; i < piecesX; i++)
			{
				for (int j = 0; j < piecesY; j++)
				{
					if (!removedPieces[i, j])
					{
						DrawPiece(null, false,
							remove, !remove,
							g, piecesX, piecesY, i, j, w,
							brush, dark2Brush);
					}
				}
			}
			if (remove)
			{
				for (int i = 0; i < piecesX; i++)
				{
					for (int j = 0; j < piecesY; j++)
					{
						if (!removedPieces[i, j])
						{
							DrawPiece(null, false,
								false, true,
								g, piecesX, piecesY, i, j, w,
								brush, dark2Brush);
						}
					}
				}

				if (rotate)
				{
					// With a shadow, scattered pieces go onto shadowImg so they get their own
					// shadow later and stay out of bgImg.
					if (shadow && shadowImg != null)
					{
						g.Dispose(); g = null;
						g = Graphics.FromImage(shadowImg);
						g.SmoothingMode = SmoothingMode.AntiAlias;
					}
					// Scatter budget is scatterCount percent of the removed count, raised by half:
					// 48 removed at 100 percent gives 72, though only the 48 removed cells can use
					// it, taken column by column.
					int tt = scatterCount * (removeCount * piecesX * piecesY / 100) / 100;
					tt = 3 * tt / 2;
					int ic = 0;
					for (int i = 0; i < piecesX; i++)
					{
						for (int j = 0; j < piecesY; j++)
						{
							if (removedPieces[i, j] && ic < tt)
							{
								DrawPiece(shadowImg != null ? shadowImg : resultImg, true,
									false, false,
									g, piecesX, piecesY, i, j, w,
									brush, dark2Brush);
								ic++;
							}
						}
					}
				}
			}

			// Frees every brush and pen made for this run and the board graphics.
			brush.Dispose(); brush = null;
			lightBrush.Dispose(); lightBrush = null;
			light2Brush.Dispose(); light2Brush = null;
			dark2Brush.Dispose(); dark2Brush = null;
			darkBrush.Dispose(); darkBrush = null;
			pen1.Dispose(); pen1 = null;
			pen2.Dispose(); pen2 = null;
			pen3.Dispose(); pen3 = null;
			pen4.Dispose(); pen4 = null;
			g.Dispose(); g = null;

			// Fade: a copy of the cropped photo is overwritten from the board. The photo stays on
			// the left 40 percent where the board is opaque, the two blend linearly between 40 and
			// 70 percent of the width, and the board is taken as is on the right 30 percent and
			// wherever it is not fully opaque.
			if (fade && !wikipedia)
			{
				try
				{
					Bitmap tempImg1 = (Bitmap)inImg.Clone();
					BitmapData bmresData = tempImg1.LockBits(new Rectangle(0, 0, dx, dy), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
					BitmapData bmresData2 = resultImg.LockBits(new Rectangle(0, 0, dx, dy), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
					// Both bitmaps are locked at the same size and 32-bit format, so one
					// row-padding value serves both pointers.
					int resOffset = bmresData2.Stride - dx * 4;

					float x1 = dx * 4f / 10f;
					float x2 = dx * 7f / 10f;
					float x3 = dx * 3f / 10f;

					unsafe
					{
						byte* resultPtr = (byte*)(void*)bmresData2.Scan0;
						byte* wikiPtr = (byte*)(void*)bmresData.Scan0;
						for (int j = 0; j < dy; ++j)
						{
							for (int i = 0; i < dx; ++i, resultPtr += 4, wikiPtr += 4)
							{
								// In the 32bppArgb layout byte 3 is alpha and bytes 2, 1 and 0 are
								// red, green and blue.
								if (i >= x2 || resultPtr[3] < 255)
								{
									wikiPtr[3] = resultPtr[3];
									wikiPtr[2] = resultPtr[2];
									wikiPtr[1] = resultPtr[1];
									wikiPtr[0] = resultPtr[0];
								}
								else if (i > x1 && i < x2)
								{
									// For dx = 1000, pixel 550 gets a = (550 - 400) / 300 = 0.5,
									// an even mix.
									float a = (i - x1) / x3;
									float a1 = 1f - a;
									wikiPtr[3] = (byte)Math.Min(255, a1 * wikiPtr[3] + a * resultPtr[3]);
									wikiPtr[2] = (byte)Math.Min(255, a1 * wikiPtr[2] + a * resultPtr[2]);
									wikiPtr[1] = (byte)Math.Min(255, a1 * wikiPtr[1] + a * resultPtr[1]);
									wikiPtr[0] = (byte)Math.Min(255, a1 * wikiPtr[0] + a * resultPtr[0]);
								}
							}
							resultPtr += resOffset;
							wikiPtr += resOffset;
						}
					}

					tempImg1.UnlockBits(bmresData);
					resultImg.UnlockBits(bmresData2);
					Utility.DisposeImage(ref resultImg);
					resultImg = tempImg1;
				}
				catch (Exception e) { MyMsgBox.ErrorBoxDev(e); }
			}

			// Drop shadow: Threshold makes a silhouette of the board, which is set shadowDepth
			// pixels in on a canvas 2 * shadowDepth larger, blurred, and drawn at the origin under
			// the board so it shows shifted down and right; w = 200 gives depth 3, margin 2 and
			// blur 28.
			if (shadow && (remove || removeEdge))
			{
				try
				{
					Threshold threshold = new Threshold(0, Color.White, Color.Black);
					int shadowDepth = 1 + w / 80;
					int shadowMargin = Math.Max(1, shadowDepth * 2 / 3);
					GaussianBlur blurFilter = new GaussianBlur(25 + shadowDepth);
					Bitmap tempImg = threshold.Apply(resultImg);
					Bitmap resultImg2 = MyImage.NewImage(resultImg, resultImg.Width + 2 * shadowDepth, resultImg.Height + 2 * shadowDepth);
					g = Graphics.FromImage(resultImg2);
					g.DrawImage(tempImg,
						new Rectangle(shadowDepth, shadowDepth, tempImg.Width, tempImg.Height),
						0, 0, tempImg.Width, tempImg.Height, GraphicsUnit.Pixel);
					g.Dispose(); g = null;
					Bitmap tempImg2 = blurFilter.Apply(resultImg2);

					Bitmap shadowImg2 = null;
					// Scattered pieces get the same treatment, shifted by the smaller margin.
					if (shadowImg != null)
					{
						Bitmap tempImg1 = threshold.Apply(shadowImg);
						Bitmap shadowImg1 = MyImage.NewImage(shadowImg, shadowImg.Width + 2 * shadowMargin, shadowImg.Height + 2 * shadowMargin);
						g = Graphics.FromImage(shadowImg1);
						g.DrawImage(tempImg1,
							new Rectangle(shadowMargin, shadowMargin, tempImg1.Width, tempImg1.Height),
							0, 0, tempImg1.Width, tempImg1.Height, GraphicsUnit.Pixel);
						g.Dispose(); g = null;
						shadowImg2 = blurFilter.Apply(shadowImg1);
						Utility.DisposeImage(ref tempImg1);
						Utility.DisposeImage(ref shadowImg1);
					}

					Bitmap result2Img = wikipedia ? MyImage.NewImage(inImg, dx, dy) : Utility.GetBackGroundImage(inImg, dx, dy, Background, Color2, info.filter1 as MCGradient, textureBrush);
					g = Graphics.FromImage(result2Img);
					ImageAttributes imageAttr = MyGraphics.GetImageAttributes(60);
					g.DrawImage(tempImg2,
						new Rectangle(0, 0, tempImg2.Width, tempImg2.Height),
						0, 0, tempImg2.Width, tempImg2.Height, GraphicsUnit.Pixel, imageAttr);
					g.DrawImage(resultImg,
						new Rectangle(0, 0, resultImg.Width, resultImg.Height),
						0, 0, resultImg.Width, resultImg.Height, GraphicsUnit.Pixel);
					// bgImg keeps the board with its shadow before the scattered layer is drawn on
					// top.
					Utility.DisposeImage(ref bgImg);
					bgImg = (Bitmap)result2Img.Clone();

					if (shadowImg != null && shadowImg2 != null)
					{
						g.DrawImage(shadowImg2,
							new Rectangle(0, 0, shadowImg2.Width, shadowImg2.Height),
							0, 0, shadowImg2.Width, shadowImg2.Height, GraphicsUnit.Pixel, imageAttr);
						g.DrawImage(shadowImg,
							new Rectangle(0, 0, shadowImg.Width, shadowImg.Height),
							0, 0, shadowImg.Width, shadowImg.Height, GraphicsUnit.Pixel);
					}
					g.Dispose(); g = null;
					imageAttr.Dispose(); imageAttr = null;

					Utility.DisposeImage(ref tempImg);
					Utility.DisposeImage(ref resultImg2);
					Utility.DisposeImage(ref tempImg2);
					Utility.DisposeImage(ref shadowImg2);
					Utility.DisposeImage(ref resultImg);
					Utility.DisposeImage(ref shadowImg);
					resultImg = result2Img;
				}
				catch (Exception e) { MyMsgBox.ErrorBoxDev(e); }
			}

			// The board is remapped by MapImage, darkened, and centred on a backdrop the size of
			// the source image, so this output keeps the source dimensions.
			if (wikipedia)
			{
				try
				{
					MapImage map = new MapImage(EffectType.Spiral4);
					Bitmap wikiImg = map.Apply(resultImg);
					(new Darken(105)).Apply(ref wikiImg);
					Utility.DisposeImage(ref resultImg);
					resultImg = Utility.GetBackGroundImage(srcImg, srcImg.Width, srcImg.Height, Background, Color2, info.filter1 as MCGradient, textureBrush);
					g = Graphics.FromImage(resultImg);
					g.DrawImage(wikiImg, new Rectangle((resultImg.Width - wikiImg.Width) / 2, (resultImg.Height - wikiImg.Height) / 2, wikiImg.Width, wikiImg.Height),
						0, 0, wikiImg.Width, wikiImg.Height, GraphicsUnit.Pixel);
					g.Dispose(); g = null;
					Utility.DisposeImage(ref wikiImg);
				}
				catch (Exception e) { MyMsgBox.ErrorBoxDev(e); }
			}

			// Frees the cropped working copy; the returned bitmap is the only image left from this
			// run besides bgImg and the layers.
			Utility.DisposeImage(ref inImg);
			return resultImg;
		}
		#endregion
	}
}
