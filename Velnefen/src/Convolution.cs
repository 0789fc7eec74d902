/*
 * Builds a kernel for the Correlation base class by checking that the input is a square, odd-sized
 * kernel and storing it rotated 180 degrees.
 */
using System;

namespace RenleZa
{
	public class Convolution : Correlation
	{
		public Convolution(int[,] kernel)
		{
			int size = kernel.GetLength(0);
			if ((size != kernel.GetLength(1)) || (size < 3) || (size > 25) || (size % 2 == 0))
            {
                throw new ArgumentException();
            }
			this.kernel = new int[size, size];
			this.size = size;
			for (int i = 0; i < size; i++)
			{
				for (int j = 0; j < size; j++)
				{
					// Each element comes from the opposite corner, so [0,0] takes [size-1,size-1].
					this.kernel[i, j] = kernel[size - i - 1, size - j - 1];
				}
			}
		}
	}
}
