using System;
using System.Drawing;

namespace RenleZa
{
	/// <summary>
	/// Base of the four-corner distortions (CornerPin, OutOfBounds, ImageDeform). Corners are kept
	/// in a 0..Max space independent of the image size: in info.points when the effect has them,
	/// else in pr. CalculatePoint turns a corner into pixels (p).
	/// </summary>
	public abstract class BasicDistort : Filter
	{
		public const float Max = 10000f;

		protected PointF[] pr = new PointF[4];
		protected PointF[] p = new PointF[4];
		protected Color color = Color.White;
		protected bool transparent = false;

		public Color Color
		{
			get { return color; }
			set { color = value; }
		}

		public bool Transparent
		{
			get { return transparent; }
			set { transparent = value; }
		}

		/// <summary>
		/// The corners top-left, top-right, bottom-left, bottom-right of the undistorted image.
		/// </summary>
		public virtual void InitPositions()
		{
			pr[0] = new PointF(0, 0);
			pr[1] = new PointF(Max, 0);
			pr[2] = new PointF(0, Max);
			pr[3] = new PointF(Max, Max);
		}

		public virtual void InitPoints()
		{
			InitPositions();
		}

		public void SetPointF(int index, float x, float y)
		{
			pr[index] = new PointF(x, y);
			if (info.points != null && index < info.points.GetLength(0))
				info.points[index, 0] = pr[index];
		}

		public void SetPointF(int index, PointF point)
		{
			SetPointF(index, point.X, point.Y);
		}

		/// <summary>
		/// Corner index of pr in pixels of a width x height image; also kept in p.
		/// </summary>
		public PointF CalculatePoint(int index, int width, int height)
		{
			p[index] = CalculatePoint(pr[index], width, height);
			return p[index];
		}

		public PointF CalculatePoint(PointF[,] points, int index, int width, int height)
		{
			return CalculatePoint(points[index, 0], width, height);
		}

		private static PointF CalculatePoint(PointF point, int width, int height)
		{
			return new PointF(point.X * width / Max, point.Y * height / Max);
		}

		/// <summary>
		/// Effects without info.points save their corners, colour and transparency themselves.
		/// </summary>
		public override string Save()
		{
			if (info.points != null) return base.Save();
			return filterIO.SavePointFArray(pr, 2) + filterIO.SEPERATOR + filterIO.SaveColor1(color) + filterIO.SEPERATOR + transparent;
		}

		public override void Open(string file)
		{
			if (info.points != null) { base.Open(file); return; }
			string[] s = filterIO.Split(file);
			int n = Int32.Parse(s[0]);
			for (int i = 0; i < n && i < pr.Length; i++) pr[i] = filterIO.StringToPointF(s[1 + i]);
			color = FilterIO.StringToColor(s[1 + n]);
			transparent = bool.Parse(s[2 + n]);
		}
	}
}
