using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using RenleZa;

namespace PopArtLibrary
{
	/// <summary>
	/// Editor of three transfer curves, one SortedList of control points (input to output, both
	/// 0..max) per channel, drawn through SplineInterpolator (Curve: smooth, else straight lines).
	/// A click adds a point to the selected channels or takes the point under the mouse, dragging
	/// moves it, dragging it out of the box or a right click removes it (the end points stay).
	/// ValueChanged tells of every change.
	/// </summary>
	public abstract class CurveControl : UserControl
	{
		private SortedList<int, int>[] controlPoints;
		private bool[] selected = { true, true, true };
		private bool curve = false;
		private int dragChannel = -1, dragKey = -1;

		public event EventHandler ValueChanged;

		protected CurveControl()
		{
			DoubleBuffered = true;
			ResetControlPoints();
		}

		protected abstract int MaxValue { get; }
		protected abstract Color[] ChannelColors { get; }

		public SortedList<int, int>[] ControlPoints
		{
			get { return controlPoints; }
			set
			{
				controlPoints = value ?? new SortedList<int, int>[3];
				for (int i = 0; i < controlPoints.Length; i++)
					if (controlPoints[i] == null || controlPoints[i].Count == 0) controlPoints[i] = Line();
				Invalidate();
			}
		}

		public bool Curve
		{
			get { return curve; }
			set { curve = value; Invalidate(); }
		}

		public void ResetControlPoints()
		{
			controlPoints = new SortedList<int, int>[] { Line(), Line(), Line() };
			Invalidate();
		}

		public void SetSelected(int channel, bool value)
		{
			if (channel >= 0 && channel < selected.Length) selected[channel] = value;
			Invalidate();
		}

		private SortedList<int, int> Line()
		{
			SortedList<int, int> list = new SortedList<int, int>();
			list.Add(0, 0);
			list.Add(MaxValue, MaxValue);
			return list;
		}

		private Rectangle Box
		{
			get { return new Rectangle(4, 4, Math.Max(1, ClientSize.Width - 9), Math.Max(1, ClientSize.Height - 9)); }
		}

		private PointF ToScreen(double x, double y)
		{
			Rectangle r = Box;
			return new PointF(r.X + (float)(x * r.Width / MaxValue), r.Bottom - (float)(y * r.Height / MaxValue));
		}

		private Point ToValue(Point p)
		{
			Rectangle r = Box;
			return new Point((p.X - r.X) * MaxValue / r.Width, (r.Bottom - p.Y) * MaxValue / r.Height);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Graphics g = e.Graphics;
			Rectangle r = Box;
			g.DrawRectangle(Pens.Gray, r);
			for (int i = 1; i < 4; i++)
			{
				g.DrawLine(Pens.LightGray, r.X + r.Width * i / 4, r.Y, r.X + r.Width * i / 4, r.Bottom);
				g.DrawLine(Pens.LightGray, r.X, r.Y + r.Height * i / 4, r.Right, r.Y + r.Height * i / 4);
			}
			g.SmoothingMode = SmoothingMode.AntiAlias;
			for (int c = 0; c < controlPoints.Length && c < 3; c++)
			{
				if (!selected[c]) continue;
				SplineInterpolator spline = new SplineInterpolator(curve);
				foreach (KeyValuePair<int, int> p in controlPoints[c]) spline.Add(p.Key, p.Value);
				PointF[] points = new PointF[r.Width + 1];
				for (int x = 0; x <= r.Width; x++)
				{
					double v = (double)x * MaxValue / r.Width;
					points[x] = ToScreen(v, Math.Max(0, Math.Min(MaxValue, spline.Interpolate(v))));
				}
				using (Pen pen = new Pen(ChannelColors[c]))
				{
					g.DrawLines(pen, points);
					foreach (KeyValuePair<int, int> p in controlPoints[c])
					{
						PointF s = ToScreen(p.Key, p.Value);
						g.DrawRectangle(pen, s.X - 3, s.Y - 3, 6, 6);
					}
				}
			}
		}

		/// <summary>
		/// The selected channel with a point near p, or -1.
		/// </summary>
		private int Hit(Point p, out int key)
		{
			for (int c = 0; c < controlPoints.Length && c < 3; c++)
			{
				if (!selected[c]) continue;
				foreach (KeyValuePair<int, int> cp in controlPoints[c])
				{
					PointF s = ToScreen(cp.Key, cp.Value);
					if (Math.Abs(s.X - p.X) <= 4 && Math.Abs(s.Y - p.Y) <= 4) { key = cp.Key; return c; }
				}
			}
			key = -1;
			return -1;
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			int key;
			int c = Hit(e.Location, out key);
			if (e.Button == MouseButtons.Right)
			{
				if (c >= 0 && key != 0 && key != MaxValue) { controlPoints[c].Remove(key); Changed(); }
				return;
			}
			if (c < 0)
			{
				Point v = ToValue(e.Location);
				if (v.X <= 0 || v.X >= MaxValue) return;
				v.Y = Math.Max(0, Math.Min(MaxValue, v.Y));
				for (int i = 0; i < controlPoints.Length && i < 3; i++)
					if (selected[i]) { controlPoints[i][v.X] = v.Y; if (c < 0) c = i; }
				key = v.X;
				Changed();
			}
			dragChannel = c;
			dragKey = key;
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (dragChannel < 0) return;
			Point v = ToValue(e.Location);
			SortedList<int, int> list = controlPoints[dragChannel];
			bool end = dragKey == 0 || dragKey == MaxValue;
			list.Remove(dragKey);
			if (!end && (v.Y < -MaxValue / 10 || v.Y > MaxValue * 11 / 10)) { dragChannel = -1; Changed(); return; }
			// An end point moves only up and down; an inner one stays between its neighbours.
			int x = end ? dragKey : Math.Max(1, Math.Min(MaxValue - 1, v.X));
			while (!end && list.ContainsKey(x)) x += x < MaxValue / 2 ? 1 : -1;
			list[x] = Math.Max(0, Math.Min(MaxValue, v.Y));
			dragKey = x;
			Changed();
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			dragChannel = -1;
		}

		private void Changed()
		{
			Invalidate();
			if (ValueChanged != null) ValueChanged(this, EventArgs.Empty);
		}
	}
}
