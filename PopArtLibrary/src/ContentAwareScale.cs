/*
 * Resizes an image by moving its outer bounds X1, X2, Y1 and Y2 (percent of source size, clamped
 * to -100..200) while keeping an inner red rectangle at its original scale, so only the bands
 * around it stretch or squeeze. Every setting lives in info.points: row 0 holds X1/X2, row 1
 * Y1/Y2, row 2 the rectangle's position and row 3 its size. The RedRect setter clips the rectangle
 * to the bounds, and the bound setters keep each bound outside the rectangle, so each setter
 * depends on the other's current values. Apply remaps pixels outside the rectangle through
 * ClampBicubic, copies those inside it, and crops the result unless previewing.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using RenleZa;
using System.Windows.Forms;

namespace PopArtLibrary
{
	public class ContentAwareScale : Filter
	{
		/// <summary>
		/// Smallest width or height, in percent units, the rectangle may shrink to.
		/// </summary>
		private float minSize = 1.0f;
		
		public ContentAwareScale()
		{
			Init();
		}
		
		override public void Init()
		{
			effectType = EffectType.PopArt_ContentAwareScale;
			PointF[,] points = new PointF[4,1];
			InitPoints(points);
			info.points = points;
			info.Initialize(effectType, false, false, true);
		}
		
		public override IFilter Clone()
		{
			return base.Clone(new ContentAwareScale());
		}
		
		public void InitPoints()
		{
			InitPoints(info.points);
		}
		/// <summary>
		/// Defaults put both bounds at 0..100, which makes Apply return a clone, and the rectangle
		/// at (35,5) with size 30x90.
		/// </summary>
		private void InitPoints(PointF[,] points)
		{
			points[0,0] = new PointF(0,100);
			points[1,0] = new PointF(0,100);
			points[2,0] = new PointF(35,5);
			points[3,0] = new PointF(30,90);
		}
		
		/// <summary>
		/// Index picks a handle: 4/5 move the left/right edge, 6/7 the top/bottom, 8 to 11 are
		/// corners combining them, and 12 moves the whole rectangle. Moving the left edge keeps the
		/// right edge fixed, e.g. X=35, W=30 and x=40 give X=40, W=25.
		/// </summary>
		public void SetRectangle(int index, float x, float y)
		{
			RectangleF fixedR = RedRect, r = RedRect;
			if (index == 4 || index == 8 || index == 10) {
				r.X = Utility.Clamp(x, Math.Max(0,X1), Math.Min(100,X2));
				r.Width = Math.Max(minSize, fixedR.Width - (r.X - fixedR.X));
			}
			if (index == 5 || index == 9 || index == 11) {
				r.Width = Math.Max(minSize,x - r.X);
			}
			if (index == 6 || index == 8 || index == 9) {
				r.Y = Utility.Clamp(y, Math.Max(0,Y1), Math.Min(100,Y2));
				r.Height = Math.Max(minSize, fixedR.Height - (r.Y - fixedR.Y));
			}
			if (index == 7 || index == 10 || index == 11) {
				r.Height = Math.Max(minSize, y - r.Y);
			}
			if (index == 12) {
				r.X = x;
				r.Y = y;
			}
			RedRect = r;
		}
		public RectangleF RedRect
		{
			get {
				return new RectangleF(info.points[2,0].X, info.points[2,0].Y, info.points[3,0].X, info.points[3,0].Y);
			}
			// A rectangle that does not overlap the bounds (limited to 0..100) is ignored;
			// otherwise it is intersected with them.
			set {
				RectangleF r = value;
				float rLeft = Math.Max(0,X1), rTop = Math.Max(0,Y1), rRight = Math.Min(100,X2), rBottom = Math.Min(100,Y2);
				if (r.X + r.Width > rLeft && r.X < rRight) {
					if (r.Y + r.Height > rTop && r.Y < rBottom) {
						r.Intersect(new RectangleF(rLeft,rTop,rRight-rLeft,rBottom-rTop));
						info.points[2,0].X = r.X;
						info.points[2,0].Y = r.Y;
						info.points[3,0].X = Math.Max(minSize, r.Width);
						info.points[3,0].Y = Math.Max(minSize, r.Height);
					}
				}
			}
		}
		
		public void SetXY(int index, float value)
		{
			if		(index == 0) 	X1 = value;
			else if	(index == 1)	X2 = value;
			else if	(index == 2)	Y1 = value;
			else if	(index == 3)	Y2 = value;
		}
		public float X1
		{
			get { return info.points[0,0].X; }
			// The left bound can never pass the rectangle's left edge.
			set { info.points[0,0].X = Utility.Clamp(value,-100,RedRect.X); }
		}
		public float X2
		{
			get { return info.points[0,0].Y; }
			set { info.points[0,0].Y = Utility.Clamp(value,RedRect.Right,200); }
		}
		public float Y1
		{
			get { return info.points[1,0].X; }
			set { info.points[1,0].X = Utility.Clamp(value,-100,RedRect.Y); }
		}
		public float Y2
		{
			get { return info.points[1,0].Y; }
			set { info.points[1,0].Y = Utility.Clamp(value,RedRect.Bottom,200); }
		}
		
		public Size GetSize(Bitmap srcImg)
		{
			int w = srcImg.Width, h = srcImg.Height;
			// Percent becomes pixels before subtracting, e.g. width 200 with X1=-10, X2=110 gives
			// -20 and 220, so width 240.
			int ix1 = (int)(X1*w/100.0f), ix2 = (int)(X2*w/100.0f), iy1 = (int)(Y1*h/100.0f), iy2 = (int)(Y2*h/100.0f);
			w = ix2 - ix1;
			h = iy2 - iy1;
			return new Size(w,h);
		}
		
		public override unsafe Bitmap Apply(Bitmap srcImg)
		{
			int w = srcImg.Width, h = srcImg.Height;
			int x1 = (int)(X1*w/100.0f), x2 = (int)(X2*w/100.0f), y1 = (int)(Y1*h/100.0f), y2 = (int)(Y2*h/100.0f);
			if (x1 == 0 && x2 == w && y1 == 0 && y2 == h) {
				return (Bitmap)srcImg.Clone();
			}
			RectangleF rect = RedRect;
			float w1 = rect.Width*w/100.0f, h1 = rect.Height*h/100.0f;
			float xL = rect.X*w/100.0f, xR = xL + w1;
			float yT = rect.Y*h/100.0f, yB = yT + h1;
			
			int newW = w, newH = h;
			int dx = 0, dy = 0;
			// Negative or over-100 bounds enlarge the canvas; dx and dy shift the source right and
			// down so padding lands on the left and top, and x1, y1 become 0.
			if (x1 < 0 || x2 > w || y1 < 0 || y2 > h) {
				if (x1 < 0) newW -= x1;
				if (y1 < 0) newH -= y1;
				if (x2 > w) newW += x2 - w;
				if (y2 > h) newH += y2 - h;
				if (x1 < 0) { dx = -x1; xL += -x1; xR = xL+w1; x2 += -x1; x1 = 0; }
				if (y1 < 0) { dy = -y1; yT += -y1; yB = yT+h1; y2 += -y1; y1 = 0; }
				if (x2 > newW) x2 = newW;
				if (y2 > newH) y2 = newH;
			}
			
			// Each scale is the source band width over its destination band width. With w=100,
			// X1=-10 and rect X=35: dx=10, xL=45, x1=0, so s1=35/45.
			float s1 = (xL-dx)/(xL-x1), s2 = (yT-dy)/(yT-y1);
			float s3 = (w + dx-xR)/(x2-xR), s4 = (h + dy-yB)/(y2-yB);
			Bitmap dstImg = MyImage.NewImage(srcImg, newW, newH);
			BitmapData data  = Utility.LockBits(srcImg, w, h, ImageLockMode.ReadOnly);
			BitmapData dstData = dstImg.LockBits(new Rectangle(0,0,newW,newH), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
			
			int offset = dstData.Stride - newW*4;
			byte* src = (byte*)(void*)data.Scan0;
			byte* dst = (byte*)dstData.Scan0.ToPointer();
			// Pixels outside x1..x2 or y1..y2 are not written.
			for (int y = 0; y < newH; y++) {
				for (int x = 0; x < newW; x++, dst+=4)  {
					if (x >= x1 && x <= x2 && y >= y1 &&  y <= y2)
					{
						// Each axis is remapped only on the side where the pixel leaves the
						// rectangle; the other axis is just shifted by dx or dy.
						if (x < xL || x > xR || y < yT || y > yB) {
							float xx = x-dx, yy = y-dy;
							if (x < xL) {
								xx = (x-x1)*s1;
							} else if (x > xR) {
								xx = xR-dx+(x-xR)*s3;
							}
							if (y < yT) {
								yy = (y-y1)*s2;
							} else if (y > yB) {
								yy = yB-dy+(y-yB)*s4;
							}
							ClampBicubic(w,h,xx,yy,dst,src,data.Stride);
						}
						else {
							if (x >= dx && y >= dy && (x-dx) < w && (y-dy) < h) {
								byte* tptr = src + (y-dy) * data.Stride + (x-dx)*4;
								dst[3] = tptr[3];
								dst[2] = tptr[2];
								dst[1] = tptr[1];
								dst[0] = *tptr;
							}
						}
					}
				}
				// Skips the stride padding at the end of each destination row.
				dst += offset;
			}

			Utility.UnlockBits(srcImg, data);
			Utility.UnlockBits(dstImg, dstData);

			// A preview returns the whole padded canvas; otherwise the canvas is drawn at -x1, -y1
			// into a bitmap sized to the bounds.
			if (!isPreview) {
				w = x2 - x1; h = y2 - y1;
				Bitmap newImg = MyImage.NewImage(srcImg, w, h);
				Graphics g = Graphics.FromImage(newImg);
				g.DrawImage(dstImg, -x1, -y1);
				g.Dispose();
				g = null;
				Utility.DisposeImage(ref dstImg);
				dstImg = newImg;
			}
			return dstImg;
		}
	}
}
