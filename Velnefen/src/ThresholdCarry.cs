/*
 * Turns the image into pure black and white by error diffusion: each pixel's gray level is added
 * to a running carry, the pixel becomes white once the carry passes 127, and 255 is then taken
 * back out. The work is done on a locked copy, which is handed with the source to ApplyBrush.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

using System.Threading;
namespace RenleZa
{
	public class ThresholdCarry:Filter
	{
		public override void Init(){}
		public override IFilter Clone(){
			return new ThresholdCarry();
		}
		public override void Open(string file) {}
		public override string Save() {
			return "";
		}
		// 画像の書き込み
		public unsafe override Bitmap Apply(Bitmap srcImg)
		{
			// Get the size of the image
			int srcWidth = srcImg.Width;
			int srcHeight = srcImg.Height;
			// Create a buffer
			Bitmap buffer = (Bitmap)srcImg.Clone();

			// Lock the bitmap's bits
			BitmapData dataBuffer = buffer.LockBits(new Rectangle(0, 0, buffer.Width, buffer.Height),
			                                        ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			BitmapData dataSrc = srcImg.LockBits(new Rectangle(0, 0, srcWidth, srcHeight),
			                                     ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			// Padding after each row; both bitmaps share size and 32bpp format, so one value
			// serves both pointers.
			int num = dataSrc.Stride - (srcWidth * 4);

			short carry = 0;
			byte gray;
			int ww = dataBuffer.Width;
			int hh = dataBuffer.Height;

			byte* dst = (byte*)dataBuffer.Scan0.ToPointer();byte* src = (byte*)dataSrc.Scan0.ToPointer();
			for (int y = 0; y < hh; y++)
			{
				for (int x = 0; x < ww; x++)
				{
					gray=(byte)(0.2125f*src[2]+0.7154f*src[1]+0.0721f*src[0]);
					// carry is not reset per row. Example: gray 100 gives carry 100 (black), 200
					// (white, then -55), 45 (black), 145 (white), so about 100 of every 255 pixels
					// become white.
					carry += gray;
					if (carry>127){
						dst[2]=255;
						dst[1]=255;
						dst[0]=255;
						carry-=255;
					}else{
						dst[2]=0;
						dst[1]=0;
						dst[0]=0;
					}
					dst += 4;
					src += 4;
				}

				dst += num;
				src += num;
				
			}
			buffer.UnlockBits(dataBuffer);
			srcImg.UnlockBits(dataSrc);
			return ApplyBrush(srcImg, buffer);
		}
	}
}
