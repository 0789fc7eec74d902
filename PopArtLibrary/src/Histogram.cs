/*
 * Draws a histogram of integer counts as one vertical line per entry, scaled to the control's
 * client area. In channel mode the enabled red, green and blue arrays share one scale and are
 * drawn semi-transparent over each other; otherwise the single Values array is drawn in grey.
 * Every property setter invalidates, so the next paint uses the new data, and with IsLevels a
 * strip at the bottom shows the input black and white markers.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using RenleZa;

namespace PopArtLibrary
{
	/// <summary>
	/// Bars of a 256-value histogram: Values in grey (Gray, or when no channel values are set),
	/// else RedValues/GreenValues/BlueValues for the channels switched on, blended. Max is the value
	/// of a full bar, 0 for the largest value; LogView scales logarithmically. With IsLevels the
	/// input black and white points of SetInputLevels (Levels' Int1 and Int2) are marked.
	/// </summary>
	public class Histogram : UserControl
	{
		private int[] values, redValues, greenValues, blueValues;
		private bool red = true, green = true, blue = true, gray = false, logView = false, isLevels = false;
		private int max = 0;
		private int inputBlack = 0, inputWhite = 255;

		public Histogram()
		{
			DoubleBuffered = true;
		}

		public int[] Values { set { values = value; Invalidate(); } }
		public int[] RedValues { set { redValues = value; Invalidate(); } }
		public int[] GreenValues { set { greenValues = value; Invalidate(); } }
		public int[] BlueValues { set { blueValues = value; Invalidate(); } }
		public bool Red { get { return red; } set { red = value; Invalidate(); } }
		public bool Green { get { return green; } set { green = value; Invalidate(); } }
		public bool Blue { get { return blue; } set { blue = value; Invalidate(); } }
		public bool Gray { get { return gray; } set { gray = value; Invalidate(); } }
		public bool LogView { get { return logView; } set { logView = value; Invalidate(); } }
		public bool IsLevels { get { return isLevels; } set { isLevels = value; Invalidate(); } }
		public int Max { get { return max; } set { max = value; Invalidate(); } }

		public void SetInputLevels(FilterInfo info)
		{
			inputBlack = info.Int1;
			inputWhite = info.Int2;
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Graphics g = e.Graphics;
			// The bottom 6 pixels are kept free for the level triangles drawn below.
			Rectangle r = new Rectangle(0, 0, ClientSize.Width, ClientSize.Height - (isLevels ? 6 : 0));
			bool channels = !gray && (redValues != null || greenValues != null || blueValues != null);
			if (channels)
			{
				// Switched-off channels count as null, so they neither draw nor raise the shared
				// scale; a fixed Max overrides all three.
				int top = Math.Max(Top(red ? redValues : null), Math.Max(Top(green ? greenValues : null), Top(blue ? blueValues : null)));
				if (red) Bars(g, r, redValues, top, Color.FromArgb(128, 255, 0, 0));
				if (green) Bars(g, r, greenValues, top, Color.FromArgb(128, 0, 160, 0));
				if (blue) Bars(g, r, blueValues, top, Color.FromArgb(128, 0, 0, 255));
			}
			else
				Bars(g, r, values, Top(values), Color.DimGray);
			if (isLevels)
			{
				int y = ClientSize.Height - 1;
				// Maps levels 0..255 onto the bar span, e.g. inputBlack 64 on a 256-wide control
				// gives x = 64 * 255 / 255 = 64.
				float xb = inputBlack * (r.Width - 1) / 255f, xw = inputWhite * (r.Width - 1) / 255f;
				g.FillPolygon(Brushes.Black, new PointF[] { new PointF(xb, y - 6), new PointF(xb - 4, y), new PointF(xb + 4, y) });
				g.FillPolygon(Brushes.White, new PointF[] { new PointF(xw, y - 6), new PointF(xw - 4, y), new PointF(xw + 4, y) });
				g.DrawPolygon(Pens.Black, new PointF[] { new PointF(xw, y - 6), new PointF(xw - 4, y), new PointF(xw + 4, y) });
			}
		}

		private int Top(int[] v)
		{
			// A positive Max fixes the scale; values above it are clamped in Bars to a full-height
			// bar.
			if (max > 0) return max;
			int top = 0;
			if (v != null) foreach (int n in v) top = Math.Max(top, n);
			return top;
		}

		private void Bars(Graphics g, Rectangle r, int[] v, int top, Color color)
		{
			if (v == null || top <= 0) return;
			// With LogView a value n is drawn at log(1+n)/log(1+top) of the height, e.g. n = 100,
			// top = 1000 gives about 0.67.
			double scale = logView ? Math.Log(1 + top) : top;
			using (Pen pen = new Pen(color))
				for (int i = 0; i < v.Length; i++)
				{
					double n = Math.Min(v[i], top);
					float h = (float)((logView ? Math.Log(1 + n) : n) / scale * r.Height);
					// Spreads the entries over the full width, with the first at the left edge and
					// the last at the right edge.
					float x = r.X + i * (r.Width - 1) / (float)Math.Max(1, v.Length - 1);
					if (h > 0) g.DrawLine(pen, x, r.Bottom, x, r.Bottom - h);
				}
		}
	}
}
