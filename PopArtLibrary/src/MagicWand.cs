/*
 * Traces the outline of a flood-filled region into closed polygons. Apply runs PaintBucket from
 * the seed point. It then records, for each filled pixel, which of its four sides faces a pixel
 * outside the region, and AddPixel walks those sides corner to corner until each loop returns to
 * its start. Apply and AddPixel share three fields: ls holds the sides not yet traced, p the
 * corners of the current loop, and cur the pixel where a paused walk resumes. Each closed loop
 * becomes a figure in gp; in vectorize mode the first loop is returned as a point list instead.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

using RenleZa;

namespace PopArtLibrary {
	public class MagicWand {
		/// <summary>
		/// Pixel coordinates of the filled region from PaintBucket, index-aligned.
		/// </summary>
		List<int> pixelsX, pixelsY;
		/// <summary>
		/// Untraced boundary sides per pixel; null once a pixel has none left or never had any.
		/// </summary>
		LineSegments[,] ls;
		Point cur = new Point(-1, -1);
		int width, height;
		GraphicsPath gp = null;
		List<Point> p = new List<Point>();
		bool vectorize = false;

		public MagicWand() {
		}
		/// <summary>
		/// Walks boundary sides clockwise from pixel (x, y), appending each side's end corner to p
		/// and clearing it in ls. Returns true when the new corner equals p[0] (loop closed) or
		/// when depth d reaches 20.
		/// </summary>
		bool AddPixel(int x, int y, int d) {
			if(!(x >= 0 && x < width && y >= 0 && y < height) || ls[x, y] == null)
				return false;
			LineSegments ls1 = ls[x, y];
			bool flag = (ls1.top || ls1.right || ls1.bottom || ls1.left);
			if(!flag) {
				ls[x, y] = null;
				return false;
			}
			// Caps recursion: stores this pixel in cur so Apply calls again from it with d reset,
			// continuing from p's last corner.
			if(d == 20) {
				cur.X = x;
				cur.Y = y;
				return true;
			}
			bool first = (p.Count == 0);
			Point pt = (p.Count > 0 ? p[p.Count - 1] : new Point(-1, -1));
			bool ret = false;
			// Sides are tried top, right, bottom, left; the second pass lets a walk entering on
			// the left continue to top, right and bottom of the same pixel.
			for(int i = 0; i < 2; i++) {
				// A side is taken only if it starts at p's last corner; top runs from (x, y) to (x
				// + 1, y).
				if(ls1.top && (first || (pt.X == x && pt.Y == y))) {
					ls1.top = false;
					if(first)
						p.Add(new Point(x, y));
					p.Add(new Point(x + 1, y));
					if(p[0].X == x+1 && p[0].Y == y)
						return true;
					// When this pixel's next side is absent, the walk turns into a neighbour:
					// first the diagonal pixel, then the side-adjacent one.
					if(!ls1.right) {
						ret = AddPixel(x + 1, y - 1, d + 1);
						if(ret)
							return true;
						ret = AddPixel(x + 1, y, d + 1);
						if(ret)
							return true;
					}
					first = false;
					if(p.Count > 0)
						pt = p[p.Count - 1];
				}
				if(ls1.right && (first || (pt.X == x+1 && pt.Y == y))) {
					ls1.right = false;
					if(first)
						p.Add(new Point(x+1, y));
					p.Add(new Point(x + 1, y+1));
					if(p[0].X == x + 1 && p[0].Y == y+1)
						return true;
					if(!ls1.bottom) {
						ret = AddPixel(x + 1, y + 1, d + 1);
						if(ret)
							return true;
						ret = AddPixel(x, y + 1, d + 1);
						if(ret)
							return true;
					}
					first = false;
					if(p.Count > 0)
						pt = p[p.Count - 1];
				}
				if(ls1.bottom && (first || (pt.X == x+1 && pt.Y == y+1))) {
					ls1.bottom = false;
					if(first)
						p.Add(new Point(x+1, y+1));
					p.Add(new Point(x, y + 1));
					if(p[0].X == x && p[0].Y == y+1)
						return true;
					if(!ls1.left) {
						ret = AddPixel(x - 1, y + 1, d + 1);
						if(ret)
							return true;
						ret = AddPixel(x - 1, y, d + 1);
						if(ret)
							return true;
					}
					first = false;
					if(p.Count > 0)
						pt = p[p.Count - 1];
				}
				if(i == 0 && ls1.left && (first || (pt.X == x && pt.Y == y+1))) {
					ls1.left = false;
					if(first)
						p.Add(new Point(x, y + 1));
					p.Add(new Point(x, y));
					if(p[0].X == x && p[0].Y == y)
						return true;
					if(!ls1.top) {
						ret = AddPixel(x - 1, y - 1, d + 1);
						if(ret)
							return true;
						ret = AddPixel(x, y - 1, d + 1);
						if(ret)
							return true;
					}
					first = false;
					if(p.Count > 0)
						pt = p[p.Count - 1];
				}
			}
			// Fully traced pixels are cleared so the scan in Apply skips them.
			if(!ls1.top && !ls1.right && !ls1.bottom && !ls1.left) {
				ls[x, y] = null;
			}
			return false;
		}
		/// <summary>
		/// Runs Apply in COLOR mode with tolerance 1 and returns the first traced outline plus the
		/// region's pixel lists.
		/// </summary>
		public List<Point> ApplyVectorize(Bitmap srcImg, Point pt, out List<int> pX, out List<int> pY) {
			vectorize = true;
			Apply(srcImg, pt, FloodModeType.COLOR, 1);
			pX = pixelsX;
			pY = pixelsY;
			return p;
		}
		public GraphicsPath Apply(Bitmap srcImg, Point pt, FloodModeType floodMode, int toleranceARGB) {
			try {
				// A seed outside the image yields null.
				if(!(pt.X >= 0 && pt.X < srcImg.Width && pt.Y >= 0 && pt.Y < srcImg.Height))
					return null;
				PaintBucket pb = new PaintBucket(pt, floodMode, toleranceARGB, vectorize);
				pb.Apply(srcImg);
				byte[,] pc = pb.pixelsChecked;
				pixelsX = pb.pixelsX;
				pixelsY = pb.pixelsY;

				width = srcImg.Width;
				height = srcImg.Height;
				ls = new LineSegments[width, height];
				for(int i = 0; i < pixelsX.Count; i++) {
					bool top = true;
					bool right = true;
					bool bottom = true;
					bool left = true;
					int x = pixelsX[i];
					int y = pixelsY[i];

					// A side counts as boundary unless the neighbour across it is marked 2 in
					// pixelsChecked, so sides on the image edge are always boundaries.
					if(y > 0 && pc[x, y - 1] == 2)
						top = false;
					if(x < width - 1 && pc[x + 1, y] == 2)
						right = false;
					if(y < height - 1 && pc[x, y + 1] == 2)
						bottom = false;
					if(x > 0 && pc[x - 1, y] == 2)
						left = false;

					if(top || right || bottom || left) {
						ls[x, y] = new LineSegments(top, right, bottom, left);
					}
				}
				gp = new GraphicsPath(FillMode.Winding);
				// Column-major scan; each pixel with sides left starts a new loop, so holes and
				// separate parts give further figures.
				for(int x = 0; x < width; x++) {
					for(int y = 0; y < height; y++) {
						if(ls[x, y] != null) {
							p.Clear();
							bool done = false;
							cur = new Point(x, y);
							// Repeats until the loop closes or p is empty; later calls resume from
							// cur after a depth-capped return.
							while(!done) {
								AddPixel(cur.X, cur.Y, 0);
								if(p.Count == 0 || (p[0].X == p[p.Count - 1].X && p[0].Y == p[p.Count - 1].Y))
									done = true;
							}
							if(p.Count > 0) {
								// Vectorize mode stops at the first loop, leaving it in p for
								// ApplyVectorize.
								if(vectorize) {
									return null;
								}
								gp.AddLines(p.ToArray());
								gp.CloseFigure();
							}
						}
					}
				}
			}
			catch(Exception ex) {
				MyMsgBox.ErrorBoxDev(ex);
			}
			return gp;
		}
	}
}
