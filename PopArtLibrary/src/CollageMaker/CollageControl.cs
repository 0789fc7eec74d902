using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace CollageMaker
{
	/// <summary>
	/// Shows a collage: the photos of effectPhoto placed in the cells of the chosen template, with
	/// Border pixels of BorderColor (or transparency) around them, on a canvas of the chosen aspect
	/// ratio. Clicking a photo and then another one swaps them (srcIndex is the first click,
	/// curIndex the photo last clicked). CopyEffectPhotos keeps copies of the photos as the
	/// sources the Warhol form renders from.
	/// </summary>
	public class CollageControl : UserControl
	{
		private static readonly Size[] aspectRatios = { new Size(1, 1), new Size(4, 3), new Size(3, 4), new Size(3, 2), new Size(2, 3),
			new Size(16, 9), new Size(9, 16), new Size(141, 100), new Size(100, 141) };

		public Collage collage = new Collage();
		public Bitmap[] effectPhoto = new Bitmap[Collage.MAX_PHOTOS];
		private Bitmap[] warholSource = new Bitmap[Collage.MAX_PHOTOS];
		private int[] order = new int[Collage.MAX_PHOTOS];
		public Brush rectBrush = new SolidBrush(Color.FromArgb(160, 160, 160));
		public int srcIndex = -1;
		public int curIndex = 0;
		private int aspectRatio = 0;
		private int templateIndex = 0;
		private int border = 5;
		private Color borderColor = Color.White;
		private bool transparent = false;

		public CollageControl()
		{
			DoubleBuffered = true;
			ResetCollage();
		}

		public int AspectRatio
		{
			get { return aspectRatio; }
			set { aspectRatio = Math.Max(0, Math.Min(aspectRatios.Length - 1, value)); Invalidate(); }
		}

		public Size GetAspectRatio()
		{
			return aspectRatios[aspectRatio];
		}

		public int PhotoCount
		{
			get { return collage.PhotoCount; }
			set
			{
				collage.PhotoCount = value;
				if (templateIndex >= collage.TemplateCount) templateIndex = 0;
				Invalidate();
			}
		}

		public int TemplateIndex
		{
			get { return templateIndex; }
			set { templateIndex = Math.Max(0, Math.Min(collage.TemplateCount - 1, value)); Invalidate(); }
		}

		public int Border
		{
			get { return border; }
			set { border = Math.Max(0, value); Invalidate(); }
		}

		public Color BorderColor
		{
			get { return borderColor; }
			set { borderColor = value; Invalidate(); }
		}

		public bool Transparent
		{
			get { return transparent; }
			set { transparent = value; Invalidate(); }
		}

		/// <summary>
		/// Photos back in their own cells, no photo picked.
		/// </summary>
		public void ResetCollage()
		{
			for (int i = 0; i < order.Length; i++) order[i] = i;
			srcIndex = -1;
			curIndex = 0;
			Invalidate();
		}

		/// <summary>
		/// Keeps a copy of every photo as its Warhol source; with clear, the photos are dropped so
		/// they are made again from the sources.
		/// </summary>
		public void CopyEffectPhotos(bool clear)
		{
			for (int i = 0; i < Collage.MAX_PHOTOS; i++)
			{
				if (effectPhoto[i] == null) continue;
				if (warholSource[i] != null) warholSource[i].Dispose();
				warholSource[i] = (Bitmap)effectPhoto[i].Clone();
				if (clear) { effectPhoto[i].Dispose(); effectPhoto[i] = null; }
			}
		}

		/// <summary>
		/// The photo in the cell last clicked.
		/// </summary>
		public int CurrentPhoto
		{
			get { return order[curIndex]; }
		}

		public Bitmap GetWarholSource(int i)
		{
			return i >= 0 && i < warholSource.Length ? warholSource[i] : null;
		}

		/// <summary>
		/// bm becomes photo i; with dispose the photo it replaces is disposed.
		/// </summary>
		public void AddEffectBitmap(Bitmap bm, int i, bool dispose)
		{
			if (i < 0 || i >= effectPhoto.Length) return;
			if (dispose && effectPhoto[i] != null && effectPhoto[i] != bm) effectPhoto[i].Dispose();
			effectPhoto[i] = bm;
			Invalidate();
		}

		/// <summary>
		/// Draws the collage over the whole of bm; each photo fills its cell, cut to the cell's shape.
		/// </summary>
		public void DrawBitmap(Bitmap bm)
		{
			using (Graphics g = Graphics.FromImage(bm)) Draw(g, new Rectangle(0, 0, bm.Width, bm.Height), false);
		}

		private void Draw(Graphics g, Rectangle canvas, bool marks)
		{
			g.SetClip(canvas);
			g.CompositingMode = CompositingMode.SourceCopy;
			using (SolidBrush b = new SolidBrush(transparent ? Color.Transparent : borderColor)) g.FillRectangle(b, canvas);
			g.CompositingMode = CompositingMode.SourceOver;
			g.InterpolationMode = InterpolationMode.HighQualityBicubic;
			CollageTemplate t = collage.GetTemplate(templateIndex);
			if (t == null) return;
			// The border is given for a 1000 pixel wide canvas.
			int scaledBorder = border * canvas.Width / 1000;
			for (int i = 0; i < t.count; i++)
			{
				RectangleF r = t.getRectangle(i, canvas.Width, canvas.Height, scaledBorder);
				r.Offset(canvas.X, canvas.Y);
				Bitmap photo = effectPhoto[order[i]];
				if (photo == null) g.FillRectangle(rectBrush, r);
				else
				{
					float s = Math.Max(r.Width / photo.Width, r.Height / photo.Height);
					float w = r.Width / s, h = r.Height / s;
					g.DrawImage(photo, r, new RectangleF((photo.Width - w) / 2, (photo.Height - h) / 2, w, h), GraphicsUnit.Pixel);
				}
				if (marks && i == srcIndex) g.DrawRectangle(Pens.Red, r.X, r.Y, r.Width - 1, r.Height - 1);
			}
			g.ResetClip();
		}

		/// <summary>
		/// The cell under a point of the control, or -1.
		/// </summary>
		private int GetIndex(Point p)
		{
			CollageTemplate t = collage.GetTemplate(templateIndex);
			Rectangle canvas = CanvasRectangle();
			for (int i = 0; t != null && i < t.count; i++)
			{
				RectangleF r = t.getRectangle(i, canvas.Width, canvas.Height, border * canvas.Width / 1000);
				r.Offset(canvas.X, canvas.Y);
				if (r.Contains(p)) return i;
			}
			return -1;
		}

		private Rectangle CanvasRectangle()
		{
			Size a = GetAspectRatio();
			Rectangle c = ClientRectangle;
			float s = Math.Min((float)c.Width / a.Width, (float)c.Height / a.Height);
			int w = (int)(a.Width * s), h = (int)(a.Height * s);
			return new Rectangle((c.Width - w) / 2, (c.Height - h) / 2, w, h);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Rectangle canvas = CanvasRectangle();
			if (canvas.Width > 0 && canvas.Height > 0) Draw(e.Graphics, canvas, true);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			int i = GetIndex(e.Location);
			if (i < 0) return;
			curIndex = i;
			if (srcIndex >= 0 && srcIndex != i)
			{
				int k = order[srcIndex];
				order[srcIndex] = order[i];
				order[i] = k;
				srcIndex = -1;
			}
			else srcIndex = srcIndex == i ? -1 : i;
			Invalidate();
		}
	}
}
