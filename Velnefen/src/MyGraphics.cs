/*
 * Helpers for the drawing code: they convert pen settings between enum values and small integer
 * indices or names, copy pen settings, draw small handle markers, blend 32bpp ARGB bitmaps pixel
 * by pixel through a mask, turn a 0..100 opacity into alpha or image attributes, build a text
 * outline anchored at the origin, and average image colours. Every method is static and none of
 * them shares state. Each index-to-enum method pairs with an enum-to-index overload, so the listed
 * indices survive a round trip. Unlisted inputs fall back to index 0 or its enum. The pixel loops
 * rely on the locked byte order blue, green, red, alpha.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace RenleZa {
	public static class MyGraphics {
		/// <summary>
		/// Intersects the clip with a closed path. libgdiplus (Mono) fails when a clip is intersected
		/// with a path region larger than about 1400 pixels, so a rectangular path is intersected as
		/// a rectangle.
		/// </summary>
		public static void SetClip(Graphics g, GraphicsPath path) {
			// A path counts as a rectangle when it has four points and each one lies on a corner
			// value of its bounds; for example (0,0),(10,0),(10,5),(0,5) passes, but a rotated
			// square fails because its points are off the bounding edges.
			RectangleF r = path.GetBounds();
			bool rectangle = path.PointCount == 4 && Array.TrueForAll(path.PathPoints, q => (q.X == r.Left || q.X == r.Right) && (q.Y == r.Top || q.Y == r.Bottom));
			if (rectangle)
				g.SetClip(r, CombineMode.Intersect);
			else
				g.SetClip(path, CombineMode.Intersect);
		}

		/// <summary>
		/// Index 0 and any index outside 1..4 give Solid; GetDashStyle(DashStyle) is the inverse.
		/// </summary>
		public static DashStyle GetDashStyle(int index) {
			switch (index) {
				case 1: {
					return DashStyle.Dash;
				}
				case 2: {
					return DashStyle.DashDot;
				}
				case 3: {
					return DashStyle.DashDotDot;
				}
				case 4: {
					return DashStyle.Dot;
				}
				case 0: {
					return DashStyle.Solid;
				}
				default: {
					return DashStyle.Solid;
				}
			}
		}

		/// <summary>
		/// Custom and any other style not listed give 0, so they come back as Solid through
		/// GetDashStyle(int).
		/// </summary>
		public static int GetDashStyle(DashStyle dashStyle) {
			if (dashStyle == DashStyle.Solid) {
				return 0;
			} else if (dashStyle == DashStyle.Dash) {
				return 1;
			} else if (dashStyle == DashStyle.DashDot) {
				return 2;
			} else if (dashStyle == DashStyle.DashDotDot) {
				return 3;
			} else if (dashStyle == DashStyle.Dot) {
				return 4;
			} else {
				return 0;
			}
		}

		/// <summary>
		/// Indices 1..6 select the listed caps, and 0 or any other index gives Flat.
		/// </summary>
		public static LineCap GetLineCap(int index) {
			switch (index) {
				case 1: {
					return LineCap.Round;
				}
				case 2: {
					return LineCap.Triangle;
				}
				case 3: {
					return LineCap.ArrowAnchor;
				}
				case 4: {
					return LineCap.SquareAnchor;
				}
				case 5: {
					return LineCap.RoundAnchor;
				}
				case 6: {
					return LineCap.DiamondAnchor;
				}
				case 0: {
					return LineCap.Flat;
				}
				default: {
					return LineCap.Flat;
				}
			}
		}

		/// <summary>
		/// Caps not listed, such as Square or Custom, map to 0 (Flat).
		/// </summary>
		public static int GetLineCap(LineCap lineCap) {
			if (lineCap == LineCap.Flat) {
				return 0;
			} else if (lineCap == LineCap.Round) {
				return 1;
			} else if (lineCap == LineCap.Triangle) {
				return 2;
			} else if (lineCap == LineCap.ArrowAnchor) {
				return 3;
			} else if (lineCap == LineCap.SquareAnchor) {
				return 4;
			} else if (lineCap == LineCap.RoundAnchor) {
				return 5;
			} else if (lineCap == LineCap.DiamondAnchor) {
				return 6;
			} else {
				return 0;
			}
		}

		/// <summary>
		/// Only 0..2 are mapped, and anything else gives Flat.
		/// </summary>
		public static DashCap GetDashCap(int index) {
			switch (index) {
				case 1: {
					return DashCap.Round;
				}
				case 2: {
					return DashCap.Triangle;
				}
				case 0: {
					return DashCap.Flat;
				}
				default: {
					return DashCap.Flat;
				}
			}
		}

		public static int GetDashCap(DashCap dashCap) {
			if (dashCap == DashCap.Flat) {
				return 0;
			} else if (dashCap == DashCap.Round) {
				return 1;
			} else if (dashCap == DashCap.Triangle) {
				return 2;
			} else {
				return 0;
			}
		}

		/// <summary>
		/// Only 0..2 are mapped, and anything else gives Miter.
		/// </summary>
		public static LineJoin GetLineJoin(int index) {
			switch (index) {
				case 1: {
					return LineJoin.Round;
				}
				case 2: {
					return LineJoin.Bevel;
				}
				case 0: {
					return LineJoin.Miter;
				}
				default: {
					return LineJoin.Miter;
				}
			}
		}

		public static int GetLineJoin(LineJoin lineJoin) {
			if (lineJoin == LineJoin.Miter) {
				return 0;
			} else if (lineJoin == LineJoin.Round) {
				return 1;
			} else if (lineJoin == LineJoin.Bevel) {
				return 2;
			} else {
				return 0;
			}
		}

		/// <summary>
		/// Parsing ignores case, and an exact "Miter" skips it. An unknown name, or a null or empty
		/// string, makes Enum.Parse throw; the exception goes to MyMessageBox.ErrorBoxDev and Miter
		/// is returned.
		/// </summary>
		public static LineJoin GetLineJoin(string lineJoin) {
			try {
				if (lineJoin != "Miter") {
					return (LineJoin)System.Enum.Parse(typeof(LineJoin), lineJoin, true);
				}
			} catch (Exception e) {
				MyMessageBox.ErrorBoxDev(e);
			}
			return LineJoin.Miter;
		}

		/// <summary>
		/// Works like GetLineJoin(string), but both "Solid" and a failed parse return
		/// BackwardDiagonal.
		/// </summary>
		public static HatchStyle GetHatchStyle(string hatchStyle) {
			try {
				if (hatchStyle != "Solid") {
					return (HatchStyle)System.Enum.Parse(typeof(HatchStyle), hatchStyle, true);
				}
			} catch (Exception e) {
				MyMessageBox.ErrorBoxDev(e);
			}
			return HatchStyle.BackwardDiagonal;
		}

		/// <summary>
		/// An exact "Center" or a failed parse returns Center; other names are parsed ignoring
		/// case.
		/// </summary>
		public static PenAlignment GetPenAlignment(string penAlignment) {
			try {
				if (penAlignment != "Center") {
					return (PenAlignment)System.Enum.Parse(typeof(PenAlignment), penAlignment, true);
				}
			} catch (Exception e) {
				MyMessageBox.ErrorBoxDev(e);
			}
			return PenAlignment.Center;
		}

		/// <summary>
		/// Copies the stroke settings onto an existing pen, leaving its colour and brush as they
		/// are.
		/// </summary>
		public static void CopyPenProperties(Pen pen, Pen fromPen) {
			pen.Alignment = fromPen.Alignment;
			pen.DashCap = fromPen.DashCap;
			pen.DashOffset = fromPen.DashOffset;
			pen.DashStyle = fromPen.DashStyle;
			pen.EndCap = fromPen.EndCap;
			pen.LineJoin = fromPen.LineJoin;
			pen.MiterLimit = fromPen.MiterLimit;
			pen.StartCap = fromPen.StartCap;
			pen.Width = fromPen.Width;
			// A custom dash is copied into a fresh array, so the two pens do not hold the same
			// array. An empty or null pattern turns the target Solid. An exception here is
			// swallowed, and the properties copied above stay in place.
			if (fromPen.DashStyle == DashStyle.Custom) {
				try {
					if (fromPen.DashPattern == null || fromPen.DashPattern.Length == 0) {
						pen.DashStyle = DashStyle.Solid;
					} else {
						float[] dashPattern = new float[fromPen.DashPattern.Length];
						for (int i = 0; i < dashPattern.Length; i++) {
							dashPattern[i] = fromPen.DashPattern[i];
						}
						pen.DashPattern = dashPattern;
					}
				} catch { }
			}
		}

		public static void DrawSquare(Graphics g, PointF p, int type, bool selectedSquare, bool endPoint) {
			DrawSquare(g, p.X, p.Y, type, selectedSquare, endPoint);
		}

		/// <summary>
		/// Draws a layered square centred on (X,Y): a selected handle has a white 8x8 border, a
		/// black 6x6 ring and an orange-red 4x4 centre. An end point has the same layers with a
		/// lime (type 2 or 3) or yellow centre, and any other point drops the white border.
		/// </summary>
		public static void DrawSquare(Graphics g, float X, float Y, int type, bool selectedSquare, bool endPoint) {
			if (selectedSquare) {
				g.FillRectangle(Brushes.White, X - 4f, Y - 4f, 8f, 8f);
				g.FillRectangle(Brushes.Black, X - 3f, Y - 3f, 6f, 6f);
				g.FillRectangle(Brushes.OrangeRed, X - 2f, Y - 2f, 4f, 4f);
			} else if (endPoint) {
				g.FillRectangle(Brushes.White, X - 4f, Y - 4f, 8f, 8f);
				g.FillRectangle(Brushes.Black, X - 3f, Y - 3f, 6f, 6f);
				g.FillRectangle((type == 2 || type == 3) ? Brushes.Lime : Brushes.Yellow, X - 2f, Y - 2f, 4f, 4f);
			} else {
				g.FillRectangle(Brushes.Black, X - 3f, Y - 3f, 6f, 6f);
				g.FillRectangle((type == 2 || type == 3) ? Brushes.Lime : Brushes.Yellow, X - 2f, Y - 2f, 4f, 4f);
			}
		}

		public static void DrawSquare(Graphics g, PointF p, Brush brush) {
			DrawSquare(g, p.X, p.Y, brush);
		}
 
		/// <summary>
		/// Draws a 6x6 black square spanning X-3..X+3, with a 4x4 centre in the given brush.
		/// </summary>
		public static void DrawSquare(Graphics g, float X, float Y, Brush brush) {
			g.FillRectangle(Brushes.Black, X - 3f, Y - 3f, 6f, 6f);
			g.FillRectangle(brush, X - 2f, Y - 2f, 4f, 4f);
		}
 
		/// <summary>
		/// Builds a rough disc from rectangles. A black 3x7 bar, a 7x3 bar and a 5x5 square make a
		/// blob from X-3 to X+4 with clipped corners. Two brush-filled crosses make the inside. The
		/// shape centres on (X+0.5, Y+0.5).
		/// </summary>
		public static void DrawCircle(Graphics g, float X, float Y, Brush brush) {
			g.FillRectangle(Brushes.Black, X - 1f, Y - 3f, 3f, 7f);
			g.FillRectangle(Brushes.Black, X - 3f, Y - 1f, 7f, 3f);
			g.FillRectangle(Brushes.Black, X - 2f, Y - 2f, 5f, 5f);
			g.FillRectangle(brush, X - 1f, Y - 2f, 3f, 5f);
			g.FillRectangle(brush, X - 2f, Y - 1f, 5f, 3f);
		}

		/// <summary>
		/// Writes into maskImg: each pixel takes the colour of srcImg, and its alpha is the source
		/// alpha scaled by how dark the mask's blue channel is. For example, mask blue 128 and
		/// source alpha 200 give (127*200)/255 = 99. srcImg is only read. Null or mismatched sizes
		/// return without change.
		/// </summary>
		public static unsafe void MergeMaskAndSource(Bitmap srcImg, Bitmap maskImg) {
			if (srcImg == null || maskImg == null) {
				return;
			}
			if (srcImg.Width != maskImg.Width || srcImg.Height != maskImg.Height) {
				return;
			}
			int imageWidth = srcImg.Width;
			int imageHeight = srcImg.Height;
			BitmapData srcData = srcImg.LockBits(new Rectangle(0, 0, imageWidth, imageHeight), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			BitmapData maskData = maskImg.LockBits(new Rectangle(0, 0, imageWidth, imageHeight), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			// Both bitmaps are locked at the same width and format, so this one row-padding value
			// advances both pointers.
			int scanlineDifference = srcData.Stride - imageWidth*4;
			try {
				byte* srcPtr = (byte*)srcData.Scan0.ToPointer();
				byte* maskPtr = (byte*)maskData.Scan0.ToPointer();
				int row, column;
				for (row = 0; row < imageHeight; row++) {
					for (column = 0; column < imageWidth; column++) {
						// Alpha must be computed first, because the mask's blue byte is
						// overwritten with the source blue two lines below.
						maskPtr[3] = (byte)(((255 - maskPtr[0])*srcPtr[3])/255);
						maskPtr[2] = srcPtr[2];
						maskPtr[1] = srcPtr[1];
						maskPtr[0] = srcPtr[0];
						srcPtr += 4;
						maskPtr += 4;
					}
					srcPtr += scanlineDifference;
					maskPtr += scanlineDifference;
				}
			} catch (Exception e) {
				MyMessageBox.ErrorBoxDev(e);
			}
			// Unlocking comes after the catch, so a failure inside the loop still releases both
			// bitmaps.
			srcImg.UnlockBits(srcData);
			maskImg.UnlockBits(maskData);
		}

		/// <summary>
		/// Blends srcImg into dstImg per channel, with the mask as weight: a mask byte of 0 takes
		/// the source and 255 keeps the destination. For example, mask red 64, source red 200 and
		/// destination red 100 give (191*200+64*100)/255 = 174. Pure-white mask pixels are skipped.
		/// </summary>
		public static unsafe void Merge(Bitmap dstImg, Bitmap srcImg, Bitmap maskImg) {
			try {
				if (srcImg == null || dstImg == null || maskImg == null) {
					return;
				}
				if (srcImg.Width != dstImg.Width || srcImg.Height != dstImg.Height) {
					return;
				}
				if (srcImg.Width != maskImg.Width || srcImg.Height != maskImg.Height) {
					return;
				}
				int imageWidth = srcImg.Width;
				int imageHeight = srcImg.Height;
				BitmapData srcData = srcImg.LockBits(new Rectangle(0, 0, imageWidth, imageHeight), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
				// The outer try catches failures in locking; the inner one catches failures in the
				// loop and still unlocks.
				BitmapData dataOrigen = dstImg.LockBits(new Rectangle(0, 0, imageWidth, imageHeight), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
				BitmapData maskData = maskImg.LockBits(new Rectangle(0, 0, imageWidth, imageHeight), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
				int scanlineDifference = srcData.Stride - imageWidth*4;
				try {
					byte* srcPtr = (byte*)srcData.Scan0.ToPointer();
					byte* dstPtr = (byte*)dataOrigen.Scan0.ToPointer();
					byte* maskPtr = (byte*)maskData.Scan0.ToPointer();
					int row, column;
					for (row = 0; row < imageHeight; row++) {
						for (column = 0; column < imageWidth; column++) {
							if (maskPtr[2] < 255 || maskPtr[1] < 255 || maskPtr[0] < 255) {
								dstPtr[2] = (byte)(
									((255 - maskPtr[2])*srcPtr[2]+(maskPtr[2])*dstPtr[2])
									/255
								);
								dstPtr[1] = (byte)(
									((255 - maskPtr[1])*srcPtr[1]+(maskPtr[1])*dstPtr[1])
									/255
								);
								dstPtr[0] = (byte)(
									((255 - maskPtr[0])*srcPtr[0]+(maskPtr[0])*dstPtr[0])
									/255
								);
								// Alpha is weighted by the mask's blue byte, as in
								// MergeMaskAndSource.
								dstPtr[3] = (byte)(
									((255 - maskPtr[0])*srcPtr[3]+(maskPtr[0])*dstPtr[3])
									/255
								);
							}
							srcPtr += 4;
							dstPtr += 4;
							maskPtr += 4;
						}
						srcPtr += scanlineDifference;
						dstPtr += scanlineDifference;
						maskPtr += scanlineDifference;
					}
				} catch (Exception e) {
					MyMessageBox.ErrorBoxDev(e);
				}
				srcImg.UnlockBits(srcData);
				dstImg.UnlockBits(dataOrigen);
				maskImg.UnlockBits(maskData);
			} catch (Exception ex) {
				MyMessageBox.ErrorBoxDev(ex);
			}
		}

			/// <summary>
		/// Alpha 0..255 of an opacity 0..100.
		/// </summary>
		public static int GetAlpha(int opacity) {
			// Integer division truncates: 50 gives 127, 150 gives 382 and is clamped to 255, and
			// -10 gives 0.
			return Math.Max(0, Math.Min(255, opacity * 255 / 100));
		}

		/// <summary>
		/// Image attributes that draw an image at the given opacity (0..100).
		/// </summary>
		public static ImageAttributes GetImageAttributes(int opacity) {
			// A new ColorMatrix is the identity, so only Matrix33, the alpha scale, changes.
			// Opacity is clamped to 0..100 first, and the caller owns and disposes the returned
			// attributes.
			ColorMatrix cm = new ColorMatrix();
			cm.Matrix33 = Math.Max(0, Math.Min(100, opacity)) / 100f;
			ImageAttributes ia = new ImageAttributes();
			ia.SetColorMatrix(cm, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
			return ia;
		}

		public static GraphicsPath GetNormalizedGraphicsPath(string text, Font font, StringFormat format) {
			return GetNormalizedGraphicsPath(text, font, format, 0);
		}

		/// <summary>
		/// The outline of the text, moved so that its bounds start at (0,0). A layout width above
		/// 0 wraps the text at that width.
		/// </summary>
		public static GraphicsPath GetNormalizedGraphicsPath(string text, Font font, StringFormat format, int layoutWidth) {
			GraphicsPath gp = new GraphicsPath();
			if (layoutWidth > 0)
				gp.AddString(text, font.FontFamily, (int)font.Style, font.Size, new RectangleF(0, 0, layoutWidth, float.MaxValue / 4), format);
			else
				gp.AddString(text, font.FontFamily, (int)font.Style, font.Size, new PointF(0, 0), format);
			RectangleF bounds = gp.GetBounds();
			using (Matrix m = new Matrix()) {
				// Shifting by the negated bounds puts the outline's top-left at (0,0), whatever
				// space AddString placed before the glyphs.
				m.Translate(-bounds.X, -bounds.Y);
				gp.Transform(m);
			}
			return gp;
		}

		/// <summary>
		/// Mean red, green and blue of the whole image (0..2) and of its border pixels (3..5).
		/// </summary>
		public static unsafe double[] Mean(Bitmap bmp) {
			double[] mean = new double[6];
			long count = 0, borderCount = 0;
			int width = bmp.Width, height = bmp.Height;
			BitmapData data = bmp.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			for (int y = 0; y < height; y++) {
				// Each row pointer is taken from Stride, so any row padding is never read.
				byte* p = (byte*)data.Scan0.ToPointer() + y * data.Stride;
				for (int x = 0; x < width; x++, p += 4) {
					// o is 3 for pixels on the outer edge, and it offsets those sums into slots
					// 3..5. A 3x3 image has 9 pixels in total and 8 border pixels, while a 1x1
					// image counts its single pixel as border.
					int o = (x == 0 || y == 0 || x == width - 1 || y == height - 1) ? 3 : -1;
					for (int c = 0; c < 3; c++) {
						// Bytes are stored blue, green, red, so reading p[2-c] fills the slots in
						// the order red, green, blue.
						mean[c] += p[2 - c];
						if (o > 0) mean[o + c] += p[2 - c];
					}
					count++;
					if (o > 0) borderCount++;
				}
			}
			bmp.UnlockBits(data);
			for (int c = 0; c < 3; c++) {
				// Math.Max keeps the division from hitting zero when no pixels were counted.
				mean[c] /= Math.Max(1, count);
				mean[3 + c] /= Math.Max(1, borderCount);
			}
			return mean;
		}
	}
}
