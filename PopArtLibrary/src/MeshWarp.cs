/*
 * Warps an image through a grid of control points stored in info.points in unit coordinates,
 * column index first. The grid starts evenly spaced. SetPointF moves points, with optional
 * mirroring and edge pinning, and records which image edges were touched; isClean and borders then
 * tell Apply whether to warp and which edges may move. Apply turns every grid row and column into
 * a spline in pixel space, inverts the mesh for each output pixel into a source position, and
 * hands that map to Deform.OffsetFilterAntiAlias. The frame overload blends from the even grid
 * toward the stored one.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

using RenleZa;

namespace PopArtLibrary {
	public class MeshWarp : Filter {
		public override void Init() {
			effectType = EffectType.MeshWarp;

			int minLen = 2;
			int maxLen = 41;
			int defaultLen = 5;
			// Allocated at the 41 x 41 maximum so the column and row counts can change without
			// reallocation; only the first Int1 x Int2 entries are read.
			PointF[,] points = new PointF[maxLen, maxLen];
			InitPoints(points, defaultLen, defaultLen);
			info.Initialize(effectType, false, false, true,
				new IntParameter(LS.TRID_MESH_WARP_COLUMNS, defaultLen, minLen, maxLen, LS.TRID_MESH_WARP_COLUMNS_TT),
				new IntParameter(LS.TRID_MESH_WARP_ROWS, defaultLen, minLen, maxLen, LS.TRID_MESH_WARP_ROWS_TT),
				new BoolParameter(LS.TRID_TILE, false, LS.TRID_HAVE_TO_CROP_THE_IMG),
				new BoolParameter(LS.TRID_INVERT_HORIZONTALLY, false, LS.TRID_INVERT_THE_IMG_HORIZONTALLY_FOR_TRANSIENT_EFFECT),
				new BoolParameter(LS.TRID_INVERT_VERTICALLY, false, LS.TRID_INVERT_THE_IMG_VERTICALLY_FOR_TRANSIENT_EFFECT),
				new BoolParameter(LS.TRID_FIX_INNER_POINTS, true, LS.TRID_FIX_INNER_POINTS_TT),
				new BoolParameter(LS.TRID_KEEP_ROW_COUNT, false, LS.TRID_KEEP_ROW_COUNT_TT),
				new BoolParameter(LS.TRID_KEEP_COLUMN_COUNT, false, LS.TRID_KEEP_COLUMN_COUNT_TT),
				new ColorParameter(LS.TRID_FILL_COLOR, Color.White, LS.TRID_FILL_BACKGROUND_WITH_SPECIFIED_COLOR),
				null, points);
			info.filterPar[0] = new FilterParameter(LS.TRID_SUITABLE_FOR_MERGE_EFFECTS, LS.TRID_SUITABLE_FOR_MERGE_EFFECTS_TT);
			info.filterPar[1] = new FilterParameter(LS.TRID_CHANGE_RESOLUTION_ON_APPLY, LS.TRID_CHANGE_RESOLUTION_ON_APPLY_TT);
		}
		public override IFilter Clone() {
			return base.Clone(new MeshWarp());
		}

		/// <summary>
		/// True while the grid is undeformed; Apply then returns a plain copy.
		/// </summary>
		bool isClean = true;
		/// <summary>
		/// Edges that had a point set: 0 left column, 1 right column, 2 top row, 3 bottom row. A
		/// touched edge makes Apply pad the image; untouched edges are restored from the source
		/// afterward.
		/// </summary>
		bool[] borders = new bool[4];
		public MeshWarp() {
			Init();
		}
		public void InitPoints() {
			InitPoints(info.points, info.Int1, info.Int2);
		}
		void InitPoints(PointF[,] points, int len0, int len1) {
			InitPoints2(points, len0, len1);
			isClean = true;
			borders[0] = borders[1] = borders[2] = borders[3] = false;
		}
		/// <summary>
		/// Spreads len0 columns and len1 rows evenly over [0, 1]. For len0 = 5 the step is 0.25,
		/// giving x = 0, 0.25, 0.5, 0.75, 1; the last index is set to exactly 1 so float rounding
		/// cannot leave it short.
		/// </summary>
		void InitPoints2(PointF[,] points, int len0, int len1) {
			float f = 1f / (len0 - 1);
			float f2 = 1f / (len1 - 1);
			for(int i = 0; i < len0; i++) {
				for(int j = 0; j < len1; j++) {
					float x = i == 0 ? 0 : i == (len0 - 1) ? 1f : (i * f);
					float y = j == 0 ? 0 : j == (len1 - 1) ? 1f : (j * f2);
					points[i, j] = new PointF(x, y);
				}
			}
		}
		/// <summary>
		/// Makes the next Apply warp and pad on all four sides.
		/// </summary>
		public void Invalidate() {
			isClean = false;
			borders[0] = borders[1] = borders[2] = borders[3] = true;
		}
		public PointF[,] Points {
			get {
				return info.points;
			}
		}
		/// <summary>
		/// Mirrors the move to the opposite column when info.Bool2 is set, to the opposite row when
		/// info.Bool3 is set, and to the diagonal point when both are. With Int1 = 5, moving column
		/// 1 to x = 0.2 sets column 3 to x = 0.8. The k != i and n != j checks skip a centre column
		/// or row, which would mirror onto itself.
		/// </summary>
		public void SetPointF(int i, int j, float x, float y) {
			SetPointF2(i, j, x, y);

			if(info.Bool2 || info.Bool3) {
				int k = info.Int1 - 1 - i;
				int n = info.Int2 - 1 - j;
				if(info.Bool2 && k != i)
					SetPointF2(k, j, 1-x, y);
				if(info.Bool3 && n != j)
					SetPointF2(i, n, x, 1-y);
				if(info.Bool2 && info.Bool3 && k != i && n != j)
					SetPointF2(k, n, 1-x, 1-y);
			}
			isClean = false;
		}
		void SetPointF2(int i, int j, float x, float y) {
			// Bounds are checked against the array size, not against Int1 and Int2.
			if(!(i >= 0 && i < info.points.GetLength(0) && j >= 0 && j < info.points.GetLength(1)))
				return;
			int i2 = info.Int1;
			int j2 = info.Int2;
			// Unless info.Bool5 is set, corners stay at the unit square's corners and other outer
			// points can slide only along their own edge.
			if(!info.Bool5) {
				if(i == 0 && j == 0) {
					info.points[i, j] = new PointF(0, 0);
					return;
				}
				if(i == 0 && j == j2 - 1) {
					info.points[i, j] = new PointF(0, 1);
					return;
				}
				if(i == i2 - 1 && j == 0) {
					info.points[i, j] = new PointF(1, 0);
					return;
				}
				if(i == i2 - 1 && j == j2 - 1) {
					info.points[i, j] = new PointF(1, 1);
					return;
				}
				if(i == 0)
					info.points[i, j] = new PointF(0, y);
				else if(i == i2 - 1)
					info.points[i, j] = new PointF(1, y);
				else if(j == 0)
					info.points[i, j] = new PointF(x, 0);
				else if(j == j2 - 1)
					info.points[i, j] = new PointF(x, 1);
				else info.points[i, j] = new PointF(x, y);
			}
			else {
				info.points[i, j] = new PointF(x, y);
			}
			// Edge flags are set even when the point was pinned.
			if(i == 0)
				borders[0] = true;
			if(i == i2 - 1)
				borders[1] = true;
			if(j == 0)
				borders[2] = true;
			if(j == j2 - 1)
				borders[3] = true;
		}
		/// <summary>
		/// Applies the same pinning as SetPointF2 to the whole active grid.
		/// </summary>
		public void FixatePoints() {
			if(info.Bool5)
				return;
			int len0 = info.Int1;
			int len1 = info.Int2;

			for(int i = 0; i < len0; i++) {
				for(int j = 0; j < len1; j++) {
					if(i == 0 && j == 0)
						info.points[i, j] = new PointF(0, 0);
					else if(i == 0 && j == len1 - 1)
						info.points[i, j] = new PointF(0, 1);
					else if(i == len0 - 1 && j == 0)
						info.points[i, j] = new PointF(1, 0);
					else if(i == len0 - 1 && j == len1 - 1)
						info.points[i, j] = new PointF(1, 1);
					else if(i == 0)
						info.points[i, j].X = 0;
					else if(i == len0 - 1)
						info.points[i, j].X = 1f;
					else if(j == 0)
						info.points[i, j].Y = 0;
					else if(j == len1 - 1)
						info.points[i, j].Y = 1f;
				}
			}
		}
		/// <summary>
		/// Fits a spline through one grid row (horizontal) or column scaled to rect, then samples
		/// it at len evenly spaced positions from one end of the rect to the other, inclusive. A
		/// row gives y as a function of x; a column gives x as a function of y. On an exception it
		/// reports it and returns null.
		/// </summary>
		public PointF[] GetSpline(PointF[,] points, RectangleF rect, bool horizontal, int index, int len) {
			try {
				PointF[] pts = new PointF[len];
				SplineInterpolator si = new SplineInterpolator(true);
				int len0 = info.Int1;
				int len1 = info.Int2;
				if(horizontal) {
					for(int i = 0; i < len0; i++) {
						si.Add((double)points[i, index].X * rect.Width, (double)points[i, index].Y * rect.Height);
					}
					double d1 = (double)rect.Width / (len - 1);
					for(int i = 0; i < len; i++) {
						double x = i * d1;
						pts[i].X = rect.X + (float)x;
						pts[i].Y = rect.Y + (float)si.Interpolate(x);
					}
				}
				else {
					for(int i = 0; i < len1; i++) {
						si.Add((double)points[index, i].Y * rect.Height, (double)points[index, i].X * rect.Width);
					}
					double d1 = (double)rect.Height / (len - 1);
					for(int i = 0; i < len; i++) {
						double y = i * d1;
						pts[i].X = rect.X + (float)si.Interpolate(y);
						pts[i].Y = rect.Y + (float)y;
					}
				}
				return pts;
			}
			catch(Exception ex) {
				MyMsgBox.ErrorBoxDev(ex);
			}
			return null;
		}
		public override Bitmap Apply(Bitmap srcImg) {
			return Apply(srcImg, info.points);
		}
		/// <summary>
		/// Blends each point linearly from the even grid (index 0) to info.points (index frameCount
		/// - 1); with frameCount 5 and index 2 every point sits halfway.
		/// </summary>
		public Bitmap Apply(Bitmap srcImg, int frameCount, int index) {
			int len0 = info.Int1;
			int len1 = info.Int2;
			PointF[,] points = new PointF[len0, len1];
			PointF[,] points2 = new PointF[len0, len1];
			InitPoints2(points, len0, len1);
			for(int i = 0; i < len0; i++) {
				for(int j = 0; j < len1; j++) {
					float x = points[i, j].X + ((info.points[i, j].X - points[i, j].X) * index / (frameCount - 1));
					float y = points[i, j].Y + ((info.points[i, j].Y - points[i, j].Y) * index / (frameCount - 1));
					points2[i, j] = new PointF(x, y);
				}
			}
			return Apply(srcImg, points2);
		}
		public unsafe Bitmap Apply(Bitmap srcImg, PointF[,] points) {
			if(isClean)
				return (Bitmap)srcImg.Clone();
			int w0 = srcImg.Width;
			int h0 = srcImg.Height;
			Bitmap srcCopy = null;
			// With any edge touched, the image is padded by one pixel on every side and drawn at
			// (1, 1). Pixels that map outside the mesh then read padding, and the result is
			// cropped back later.
			if(borders[0] || borders[1] || borders[2] || borders[3]) {
				srcCopy = info.Bool1 ? MyImage.NewImage(srcImg, srcImg.Width + 2, srcImg.Height + 2) :
					MyImage.NewImage(srcImg, srcImg.Width + 2, srcImg.Height + 2, info.Color1);
				Graphics g = Graphics.FromImage(srcCopy);
				g.DrawImage(srcImg, 1, 1);
				g.Dispose();
				g = null;

				w0 = srcCopy.Width;
				h0 = srcCopy.Height;
			}
			double[, ,] vals = new double[w0, h0, 2];

			int len0 = info.Int1;
			int len1 = info.Int2;
			// Each curve is sampled once per pixel plus one, so lookups by any x or y stay in
			// range.
			PointF[,] hLines = new PointF[len1, w0 + 1];
			PointF[,] vLines = new PointF[len0, h0 + 1];
			RectangleF rect = new RectangleF(0, 0, w0, h0);

			for(int i = 0; i < len0; i++) {
				PointF[] lines = GetSpline(points, rect, false, i, h0 + 1);
				for(int j = 0; j < h0 + 1; j++)
					vLines[i, j] = lines[j];
			}
			for(int i = 0; i < len1; i++) {
				PointF[] lines = GetSpline(points, rect, true, i, w0 + 1);
				for(int j = 0; j < w0 + 1; j++)
					hLines[i, j] = lines[j];
			}
			// Pixel spacing of the undeformed grid.
			double d0 = (double)w0 / (len0 - 1);
			double d1 = (double)h0 / (len1 - 1);
			for(int x = 0; x < w0; x++) {
				for(int y = 0; y < h0; y++) {
					double x2, y2;
					// Pixels left of or on the first column curve, right of the last one, above or
					// on the top row curve, or below the bottom one map to (0, 0).
					if(!(x > vLines[0, y].X && x <= vLines[len0 - 1, y].X && y > hLines[0, x].Y && y <= hLines[len1 - 1, x].Y)) {
						x2 = 0;
						y2 = 0;
					}
					else {
						// Finds the first column curve right of x, so x lies between curves i1 and
						// index. Their undeformed positions are then blended by distance. With d0
						// = 100, curves at x = 90 and 250, and x = 130: d2 = 40, d3 = 120, and x2
						// = (100·120 + 200·40) / 160 = 125.
						int index = 1;
						int i1 = 0;
						for(int i = 1; i < len0; i++) {
							index = i;
							if(vLines[i, y].X > x)
								break;
						}
						i1 = index - 1;
						float _x, _x2;
						_x = vLines[i1, y].X;
						_x2 = vLines[index, y].X;
						float d2 = x - _x;
						float d3 = _x2 - x;
						x2 = (i1 * d0 * d3 + index * d0 * d2) / (d2 + d3);

						// Same inverse lookup vertically against the row curves.
						index = 1;
						i1 = 0;
						for(int i = 1; i < len1; i++) {
							index = i;
							if(hLines[i, x].Y > y)
								break;
						}
						i1 = index - 1;
						float _y, _y2;
						_y = hLines[i1, x].Y;
						_y2 = hLines[index, x].Y;
						float d4 = y - _y;
						float d5 = _y2 - y;
						y2 = (i1 * d1 * d5 + index * d1 * d4) / (d4 + d5);

						if(x2 < 0) x2 = 0;
						if(y2 < 0) y2 = 0;
						if(x2 >= w0) x2 = w0 - 1;
						if(y2 >= h0) y2 = h0 - 1;
					}
					// For each output pixel, vals holds the source position it maps back to.
					vals[x, y, 0] = x2;
					vals[x, y, 1] = y2;
				}
			}
			Bitmap ret = null;
			if(srcCopy == null)
				ret = Deform.OffsetFilterAntiAlias(srcImg, vals, false);
			else {
				Bitmap res = Deform.OffsetFilterAntiAlias(srcCopy, vals, false);
				// Crops the one-pixel padding away, back to the source size.
				ret = MyImage.Clone(res, new Rectangle(1, 1, srcImg.Width, srcImg.Height));
				Utility.DisposeImage(ref srcCopy);
				Utility.DisposeImage(ref res);
			}
			// Copies the outermost pixel rows and columns of untouched edges back from the source,
			// 4 bytes per pixel; this is skipped when all four edges were touched.
			if(!((borders[0] && borders[1] && borders[2] && borders[3]))) {
				w0 = srcImg.Width;
				h0 = srcImg.Height;
				BitmapData db = Utility.LockBits(ret, w0, h0);
				BitmapData db2 = Utility.LockBits(srcImg, w0, h0, ImageLockMode.ReadOnly);
				// Row padding in bytes, taken from the source stride and used to advance both
				// pointers.
				int offset = db2.Stride - w0 * 4;

				byte* ptrSrc = (byte*)db2.Scan0.ToPointer();
				byte* ptrDst = (byte*)db.Scan0.ToPointer();
				for(int y = 0; y < h0; y++) {
					for(int x = 0; x < w0; x++, ptrSrc += 4, ptrDst += 4) {
						if((!borders[0] && x == 0) || (!borders[1] && x == (w0 - 1)) || (!borders[2] && y == 0) || (!borders[3] && y == (h0 - 1))) {
							*(ptrDst + 3) = *(ptrSrc + 3);
							*(ptrDst + 2) = *(ptrSrc + 2);
							*(ptrDst + 1) = *(ptrSrc + 1);
							*ptrDst = *ptrSrc;
						}
					}
					ptrSrc += offset;
					ptrDst += offset;
				}
				Utility.UnlockBits(ret, db);
				Utility.UnlockBits(srcImg, db2);
			}
			return ret;
		}
	}
}
