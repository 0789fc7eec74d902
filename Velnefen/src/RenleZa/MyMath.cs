using System;
using System.Drawing;

namespace RenleZa
{
	public static class MyMath
	{
		public static float Pythagoras(int a, int b) { return (float)Math.Sqrt((double)a * a + (double)b * b); }

		public static double Pythagoras(double a, double b) { return Math.Sqrt(a * a + b * b); }

		public static float Pythagoras(float a, float b) { return (float)Math.Sqrt(a * a + b * b); }

		public static PointF Center(RectangleF rect)
		{
			return new PointF(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);
		}

		/// <summary>
		/// Sets the transform so that what is drawn at (0,0) with the size of rect lands on rect,
		/// turned by angle degrees about the centre of rect.
		/// </summary>
		public static void RotateGraphics(Graphics g, RectangleF rect, float angle)
		{
			g.TranslateTransform(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);
			g.RotateTransform(angle);
			g.TranslateTransform(-rect.Width / 2, -rect.Height / 2);
		}

		/// <summary>
		/// The numbers 0..count-1 in random order.
		/// </summary>
		public static int[] Shuffle(int count, Random rand)
		{
			int[] result = new int[count];
			for (int i = 0; i < count; i++)
				result[i] = i;
			Shuffle(result, rand);
			return result;
		}

		public static void Shuffle<T>(T[] array, Random rand)
		{
			for (int i = array.Length - 1; i > 0; i--)
			{
				int j = rand.Next(i + 1);
				T t = array[i];
				array[i] = array[j];
				array[j] = t;
			}
		}

		/// <summary>
		/// Turns the point by angle radians about the origin.
		/// </summary>
		public static PointF Rotate(double angle, PointF p)
		{
			return RotZ(angle, p.X, p.Y);
		}

		public static PointF RotZ(double angle, float x, float y)
		{
			double cos = Math.Cos(angle), sin = Math.Sin(angle);
			return new PointF((float)(x * cos - y * sin), (float)(x * sin + y * cos));
		}

		/// <summary>
		/// Turns the points by angle degrees about center.
		/// </summary>
		public static void RotatePoints(PointF center, ref PointF[] points, float angle)
		{
			double a = angle * Math.PI / 180;
			for (int i = 0; i < points.Length; i++)
			{
				PointF p = RotZ(a, points[i].X - center.X, points[i].Y - center.Y);
				points[i] = new PointF(center.X + p.X, center.Y + p.Y);
			}
		}

		public static void RotatePoints(RectangleF rect, ref PointF[] points, float angle)
		{
			RotatePoints(Center(rect), ref points, angle);
		}

		/// <summary>
		/// The two points where the line through p1 and p2 crosses the border of rect, or null when
		/// it misses rect or p1 equals p2.
		/// </summary>
		public static PointF[] LineIntercept(RectangleF rect, PointF p1, PointF p2)
		{
			double dx = p2.X - p1.X, dy = p2.Y - p1.Y;
			double tMin = double.NegativeInfinity, tMax = double.PositiveInfinity;
			if (dx == 0 && dy == 0) return null;
			if (!Clip(-dx, p1.X - rect.Left, ref tMin, ref tMax) || !Clip(dx, rect.Right - p1.X, ref tMin, ref tMax)
				|| !Clip(-dy, p1.Y - rect.Top, ref tMin, ref tMax) || !Clip(dy, rect.Bottom - p1.Y, ref tMin, ref tMax))
				return null;
			return new PointF[] { new PointF((float)(p1.X + tMin * dx), (float)(p1.Y + tMin * dy)), new PointF((float)(p1.X + tMax * dx), (float)(p1.Y + tMax * dy)) };
		}

		private static bool Clip(double p, double q, ref double tMin, ref double tMax)
		{
			if (p == 0) return q >= 0;
			double t = q / p;
			if (p < 0) tMin = Math.Max(tMin, t);
			else tMax = Math.Min(tMax, t);
			return tMin <= tMax;
		}

		/// <summary>
		/// Squared distance from (x,y) to the segment p1-p2, found by halving the segment: pm is
		/// the middle point to start from, depth the number of halvings and the search stops when
		/// a half is shorter than tolerance.
		/// </summary>
		public static double DistanceToLine(float x, float y, PointF p1, PointF p2, PointF pm, int depth, int tolerance)
		{
			for (int i = 0; i < depth && Pythagoras(p2.X - p1.X, p2.Y - p1.Y) > tolerance; i++)
			{
				if (Square(x - p1.X, y - p1.Y) < Square(x - p2.X, y - p2.Y)) p2 = pm;
				else p1 = pm;
				pm = new PointF((p1.X + p2.X) / 2, (p1.Y + p2.Y) / 2);
			}
			return Math.Min(Square(x - pm.X, y - pm.Y), Math.Min(Square(x - p1.X, y - p1.Y), Square(x - p2.X, y - p2.Y)));
		}

		/// <summary>
		/// Squared distance from (x,y) to the cubic bezier p0..p3, taken over 64 points of the
		/// curve.
		/// </summary>
		public static double DistanceToBezier(float x, float y, PointF p0, PointF p1, PointF p2, PointF p3)
		{
			double min = double.MaxValue;
			for (int i = 0; i <= 64; i++)
			{
				double t = i / 64.0, u = 1 - t;
				double bx = u * u * u * p0.X + 3 * u * u * t * p1.X + 3 * u * t * t * p2.X + t * t * t * p3.X;
				double by = u * u * u * p0.Y + 3 * u * u * t * p1.Y + 3 * u * t * t * p2.Y + t * t * t * p3.Y;
				min = Math.Min(min, Square(x - bx, y - by));
			}
			return min;
		}

		private static double Square(double dx, double dy) { return dx * dx + dy * dy; }
	}
}
