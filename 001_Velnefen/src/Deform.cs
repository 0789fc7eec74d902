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
			int num8 = dstData.Stride - (srcImg.Width * 4);
			for (int i = 0; i < srcHeight; i++)
			{
				for (int num2 = 0; num2 < srcWidth; num2++)
				{
					int num5=offset[num2, i].X, num6=offset[num2, i].Y;
					// offset is indexed [x, y] and must be at least width by height.
					if ((((i + num6) >= 0) && ((i + num6) < srcHeight)) && (((num2 + num5) >= 0) && ((num2 + num5) < srcWidth)))
					{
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
				ptrDst += pad;
			}
			// 画像のロック解除
			bmpBuffer.UnlockBits(dstData);
			srcImg.UnlockBits(srcData);

			return bmpBuffer;
		}
	}
}
