using System.Collections.Generic;
using System.Drawing;

namespace CollageMaker
{
	/// <summary>
	/// A collage layout: one rectangle per photo in unit coordinates (0..1 of the canvas).
	/// </summary>
	public class CollageTemplate
	{
		public List<RectangleF> rects = new List<RectangleF>();

		public int count
		{
			get { return rects.Count; }
		}

		/// <summary>
		/// Photo i on a width x height canvas with border pixels around and between the photos.
		/// </summary>
		public RectangleF getRectangle(int i, int width, int height, int border)
		{
			RectangleF r = rects[i];
			float w = width - border, h = height - border;
			return new RectangleF(border + r.X * w, border + r.Y * h, r.Width * w - border, r.Height * h - border);
		}

		public bool SameAs(CollageTemplate t)
		{
			if (t.count != count) return false;
			for (int i = 0; i < count; i++) if (!rects.Contains(t.rects[i])) return false;
			return true;
		}
	}
}
