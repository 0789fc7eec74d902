/*
 * Warps 32bpp ARGB bitmaps by moving pixels, working directly on memory locked with LockBits.
 * OffsetFilter and OffsetFilterAbs copy whole pixels using integer offsets, either relative to
 * each pixel or as absolute source positions. The OffsetFilterAntiAlias overloads instead read the
 * source at fractional positions through the Filter sampling helpers. ClampBilinear interpolates a
 * value from a double map, and UpdateMapAndDeform writes one patch into such a map and renders
 * that patch. Each image method locks and unlocks its own bitmaps, so its inputs must not already
 * be locked, and it returns a new bitmap that the caller must dispose.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
namespace RenleZa
{
	public class Deform
	{
		public Deform() {
		}
		// 各ピクセルにオフセットを与える
		public static unsafe Bitmap OffsetFilter(Bitmap srcImg, Point[,] offset) {
			int srcWidth = srcImg.Width;
			int srcHeight = srcImg.Height;
			// The returned image starts as a copy, so a pixel whose offset points outside the
			// image keeps its original colour.
			Bitmap buffer = (Bitmap)srcImg.Clone();
			BitmapData dstData = srcImg.LockBits(new Rectangle(0, 0, srcImg.Width, srcImg.Height),
			                                     ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			BitmapData srcData = buffer.LockBits(new Rectangle(0, 0, buffer.Width, buffer.Height),
			                                     ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			// Names are swapped: dst walks the clone being returned and src reads the locked
			// input.
			byte* dst = (byte*)srcData.Scan0.ToPointer();
			byte* src = (byte*)dstData.Scan0.ToPointer();
			byte* ptr2 = (byte*)dstData.Scan0.ToPointer();
			// Row padding is taken from the input's stride and applied to the clone; this works
			// because both have the same size and format.
			int num8 = dstData.Stride - (srcImg.Width * 4);
			for (int i = 0; i < srcHeight; i++)
			{
				for (int num2 = 0; num2 < srcWidth; num2++)
				{
					int num5=offset[num2, i].X, num6=offset[num2, i].Y;
					// offset is indexed [x, y] and must be at least width by height.
					if ((((i + num6) >= 0) && ((i + num6) < srcHeight)) && (((num2 + num5) >= 0) && ((num2 + num5) < srcWidth)))
					{
						// For example, offset (3, -1) at pixel (10, 5) copies the input pixel at
						// (13, 4).
						src = ptr2 + ((i + num6) * dstData.Stride) + ((num2 + num5) * 4);
						dst[2] = src[2];
						dst[1] = src[1];
						dst[0] = src[0];
						dst[3] = src[3];
					}
					dst += 4;
				}
				dst += num8;
			}
			srcImg.UnlockBits(dstData);
			buffer.UnlockBits(srcData);
			// The input is unlocked and unchanged, and the clone belongs to the caller.
			return buffer;
		}
		// 各ピクセルにオフセットを与える、加算ではない
		public static unsafe Bitmap OffsetFilterAbs(Bitmap srcImg, Point[,] offset) {
			int srcWidth = srcImg.Width;
			int srcHeight = srcImg.Height;
			Bitmap buffer = (Bitmap)srcImg.Clone();
			BitmapData dstData = srcImg.LockBits(new Rectangle(0, 0, srcImg.Width, srcImg.Height),
			                                     ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			BitmapData srcData = buffer.LockBits(new Rectangle(0, 0, buffer.Width, buffer.Height),
			                                     ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			byte* dst = (byte*)srcData.Scan0.ToPointer();
			byte* src = (byte*)dstData.Scan0.ToPointer();
			byte* ptr2 = (byte*)dstData.Scan0.ToPointer();
			int num8 = dstData.Stride - (srcImg.Width * 4);
			for (int i = 0; i < srcHeight; i++)
			{
				for (int num2 = 0; num2 < srcWidth; num2++)
				{
					int num5=offset[num2, i].X, num6=offset[num2, i].Y;
					// Here the offset is the source position itself, so an offset of (0, 0)
					// everywhere fills the image with the top-left pixel.
					if ((((num6) >= 0) && ((num6) < srcHeight)) && (((num5) >= 0) && ((num5) < srcWidth)))
					{
						src = ptr2 + ((num6) * dstData.Stride) + ((num5) * 4);
						dst[2] = src[2];
						dst[1] = src[1];
						dst[0] = src[0];
						dst[3] = src[3];
					}
					dst += 4;
				}
				dst += num8;
			}
			srcImg.UnlockBits(dstData);
			buffer.UnlockBits(srcData);
			return buffer;
		}
		// 歪む可能性のあるものに有効
		// アンチエイリアスあり
		public static unsafe Bitmap OffsetFilterAntiAlias(Bitmap srcImg, FloatPoint[,] fp, bool transparent) {
			int srcWidth = srcImg.Width;
			int srcHeight = srcImg.Height;
			// 画像を作る
			Bitmap bmpBuffer;
			if(transparent) {
				bmpBuffer = MyImage.NewImage(srcImg);
			}else{
				// 高速化
				bmpBuffer = (Bitmap)srcImg.Clone();
			}

			// 画像のロック
			BitmapData dstData = bmpBuffer.LockBits(new Rectangle(0, 0, srcWidth, srcHeight),
			                                        ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			BitmapData srcData = srcImg.LockBits(new Rectangle(0, 0, srcWidth, srcHeight),
			                                     ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			int pad = srcData.Stride - srcWidth * 4;
			byte* ptrSrcOrg = (byte*)srcData.Scan0.ToPointer();
			byte* ptrSrc = ptrSrcOrg;
			byte* ptrDst = (byte*)dstData.Scan0.ToPointer();
			
			for(int y=0;y<srcHeight;y++) {
				for(int x=0;x<srcWidth;x++) {
					// 本処理演算
					Filter.ClampBicubic(srcWidth, srcHeight, fp[x, y].X, fp[x, y].Y, ptrDst, ptrSrcOrg, srcData.Stride);
					ptrSrc += sizeof(System.Int32); // 4;
					ptrDst += 4;
				}
				ptrSrc += pad;
				// Padding comes from the source stride but advances the destination, which holds
				// because both bitmaps share size and format.
				ptrDst += pad;
			}
			// 画像のロック解除
			bmpBuffer.UnlockBits(dstData);
			srcImg.UnlockBits(srcData);

			return bmpBuffer;
		}
			public static Bitmap OffsetFilterAntiAlias(Bitmap srcImg, double[,,] offset, bool transparent) {
			// Without an explicit mode, the source is sampled bicubic.
			return OffsetFilterAntiAlias(srcImg, offset, InterpolationMode.Bicubic, transparent);
		}

		/// <summary>
		/// offset[x, y, 0] and offset[x, y, 1] give the source position of each pixel; the source
		/// is read there bilinear, nearest or (any other mode) bicubic.
		/// </summary>
		public static unsafe Bitmap OffsetFilterAntiAlias(Bitmap srcImg, double[,,] offset, InterpolationMode mode, bool transparent) {
			int srcWidth = srcImg.Width;
			int srcHeight = srcImg.Height;
			Bitmap bmpBuffer = transparent ? MyImage.NewImage(srcImg) : (Bitmap)srcImg.Clone();
			BitmapData dstData = bmpBuffer.LockBits(new Rectangle(0, 0, srcWidth, srcHeight), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			BitmapData srcData = srcImg.LockBits(new Rectangle(0, 0, srcWidth, srcHeight), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			byte* ptrSrc = (byte*)srcData.Scan0.ToPointer();
			// The loop covers only the overlap of image and map, so pixels past the map keep the
			// buffer's starting content.
			int w = Math.Min(srcWidth, offset.GetLength(0)), h = Math.Min(srcHeight, offset.GetLength(1));
			for (int y = 0; y < h; y++) {
				// Each row pointer is computed from the stride, so no padding has to be tracked
				// between rows.
				byte* ptrDst = (byte*)dstData.Scan0.ToPointer() + y * dstData.Stride;
				for (int x = 0; x < w; x++, ptrDst += 4) {
					double sx = offset[x, y, 0], sy = offset[x, y, 1];
					if (mode == InterpolationMode.Bilinear || mode == InterpolationMode.HighQualityBilinear)
						Filter.ClampBilinear(srcWidth, srcHeight, sx, sy, ptrDst, ptrSrc, srcData.Stride);
					else if (mode == InterpolationMode.NearestNeighbor) {
						// Nearest rounds first and then clamps, for example sx = -0.7 rounds to -1
						// and is clamped to column 0.
						int ix = Math.Max(0, Math.Min(srcWidth - 1, (int)Math.Round(sx)));
						int iy = Math.Max(0, Math.Min(srcHeight - 1, (int)Math.Round(sy)));
						*(int*)ptrDst = *(int*)(ptrSrc + iy * srcData.Stride + ix * 4);
					}
					else
						Filter.ClampBicubic(srcWidth, srcHeight, sx, sy, ptrDst, ptrSrc, srcData.Stride);
				}
			}
			bmpBuffer.UnlockBits(dstData);
			srcImg.UnlockBits(srcData);
			return bmpBuffer;
		}

		/// <summary>
		/// The map value at (x, y), read bilinear from the four entries around it; positions
		/// outside the map are moved onto its edge.
		/// </summary>
		public static double[] ClampBilinear(double x, double y, double[,,] map, int width, int height) {
			// After clamping, x and y are non-negative, so the int casts below act as floor.
			x = Math.Max(0, Math.Min(width - 1, x));
			y = Math.Max(0, Math.Min(height - 1, y));
			int x0 = (int)x, y0 = (int)y;
			// At the last column or row the neighbour is the same entry, e.g. x = width-1 gives x1
			// = x0 and fx = 0.
			int x1 = Math.Min(width - 1, x0 + 1), y1 = Math.Min(height - 1, y0 + 1);
			double fx = x - x0, fy = y - y0;
			int depth = map.GetLength(2);
			double[] result = new double[depth];
			for (int i = 0; i < depth; i++) {
				// For example, x = 2.25 gives x0 = 2, x1 = 3 and fx = 0.25, so top =
				// 0.75*map[2,y0] + 0.25*map[3,y0]; each depth channel is done the same way.
				double top = map[x0, y0, i] * (1 - fx) + map[x1, y0, i] * fx;
				double bottom = map[x0, y1, i] * (1 - fx) + map[x1, y1, i] * fx;
				result[i] = top * (1 - fy) + bottom * fy;
			}
			return result;
		}

		/// <summary>
		/// Stores the patch map mapc (source positions of the patch at X, Y) into map and returns
		/// the patch drawn from orgImg at those positions. srcImg gives the patch size.
		/// </summary>
		public static unsafe Bitmap UpdateMapAndDeform(Bitmap srcImg, Bitmap orgImg, double[,,] map, int X, int Y, double[,,] mapc) {
			// The patch size is the overlap of srcImg and mapc.
			int w = Math.Min(srcImg.Width, mapc.GetLength(0)), h = Math.Min(srcImg.Height, mapc.GetLength(1));
			for (int x = 0; x < w; x++)
				for (int y = 0; y < h; y++)
					if (X + x < map.GetLength(0) && Y + y < map.GetLength(1)) {
						map[X + x, Y + y, 0] = mapc[x, y, 0];
						map[X + x, Y + y, 1] = mapc[x, y, 1];
					}
			// Pixels of the patch outside the w by h overlap keep srcImg's colour.
			Bitmap dstImg = (Bitmap)srcImg.Clone();
			BitmapData dstData = dstImg.LockBits(new Rectangle(0, 0, dstImg.Width, dstImg.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			BitmapData orgData = orgImg.LockBits(new Rectangle(0, 0, orgImg.Width, orgImg.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			byte* ptrOrg = (byte*)orgData.Scan0.ToPointer();
			for (int y = 0; y < h; y++) {
				byte* ptrDst = (byte*)dstData.Scan0.ToPointer() + y * dstData.Stride;
				for (int x = 0; x < w; x++, ptrDst += 4)
					Filter.ClampBilinear(orgImg.Width, orgImg.Height, mapc[x, y, 0], mapc[x, y, 1], ptrDst, ptrOrg, orgData.Stride);
			}
			dstImg.UnlockBits(dstData);
			orgImg.UnlockBits(orgData);
			return dstImg;
		}
	}
}
