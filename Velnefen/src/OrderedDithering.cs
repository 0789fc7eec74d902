/*
 * Turns an image into black and white by comparing each pixel's gray level with a threshold matrix
 * repeated across the image, then passes source and result to ApplyBrush. It keeps no stored
 * settings: Init, Open and Save do nothing, and Clone copies only the matrix.
 */
using System.Drawing;

namespace RenleZa
{
	public class OrderedDithering : Filter
	{
        public override void Init()
        {

        }

        public override IFilter Clone()
        {
            return new OrderedDithering((byte[,])matrix.Clone());
        }

        public override void Open(string file) { }

        public override string Save()
        {
            return "";
        }

        int rows = 4, cols = 4;
		byte[,] matrix = new byte[,] {
                {   15, 143,  47, 175 },
                {  207,  79, 239, 111 },
                {   63, 191,  31, 159 },
                {  255, 127, 223,  95 } };

		public OrderedDithering()
		{
		}

		/// <summary>
		/// Rows and columns come from the given matrix, whose reference is kept as passed.
		/// </summary>
		public OrderedDithering( byte[,] matrix )
		{
			rows = matrix.GetLength( 0 );
			cols = matrix.GetLength( 1 );
			this.matrix = matrix;
		}

        public override unsafe Bitmap Apply(Bitmap srcImg)
        {
			int width = srcImg.Width;
			int height = srcImg.Height;

			// lock destination image
			Bitmap dstImg = (Bitmap)srcImg.Clone( );
			System.Drawing.Imaging.BitmapData dstData = dstImg.LockBits(
				new System.Drawing.Rectangle( 0, 0, width, height ),
				System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb );

			System.Drawing.Imaging.BitmapData srcData = srcImg.LockBits(
				new System.Drawing.Rectangle( 0, 0, width, height ),
				System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb );

			// Padding bytes at the end of each row; the same value steps the destination, whose
			// lock has the same size and format.
			int offset	= srcData.Stride - width * 4;

			// do the work
			
				byte blue;
				byte* src = (byte*) srcData.Scan0.ToPointer( );
				byte* dst = (byte*) dstData.Scan0.ToPointer( );

				for ( int y = 0; y < height; y++ )
				{
					for ( int x = 0; x < width; x++, src += 4, dst += 4 )
					{
						// The weights sum to 1 over red, green and blue, which are bytes 2, 1 and
						// 0 of each pixel.
						blue  = (byte) ( .2125f * src[2] + .7154f * src[1] + .0721f * src[0] );
						// The matrix tiles by wrapping both coordinates: with 4 columns, x of 5
						// uses column 1.
						byte threshold = matrix[y % rows, x % cols];
						// A gray equal to its threshold goes black and only values above it go
						// white; the alpha byte keeps the source's value.
						blue = blue <= threshold ? (byte)0 : (byte)255;
						dst[2] = dst[1] = dst[0] = blue;
					}
					src += offset;
					dst += offset;
				} // src
			
			dstImg.UnlockBits( dstData );
			srcImg.UnlockBits( srcData );

			return ApplyBrush( srcImg, dstImg );
        }
    }
}
