using System;

namespace RenleZa
{
	public static class Interpolation
	{
		/// <summary>
		/// Weight of the cubic B-spline kernel at distance x: (2/3 at 0, 0 from 2 on).
		/// </summary>
		public static float BiCubicKernel(float x)
		{
			x = Math.Abs(x);
			if (x <= 1)
				return (0.5f * x - 1) * x * x + 2f / 3;
			if (x < 2)
			{
				float t = 2 - x;
				return t * t * t / 6;
			}
			return 0;
		}
	}
}
