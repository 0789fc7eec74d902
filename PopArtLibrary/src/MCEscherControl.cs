/*
 * Shows and edits two polylines of points and up to two eye positions held by an MCEscher object,
 * on a square grid with red guide lines chosen by its EscherType. Points are stored in a
 * normalized space where 0..w maps onto a 10-cell square placed 4 cells in from the top-left.
 * GetControlPoint and GetNormalizedPoint convert between the two spaces. The mouse handlers pick
 * the eye or interior point under the cursor. Left click on empty space inserts a point into the
 * nearest segment, right click deletes the nearest interior point, and a left drag moves the
 * picked item until mouse-up raises ValueChanged. All edits go straight into mcEscher; with it
 * null, only the grid is drawn.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Windows.Forms;

using RenleZa;

namespace PopArtLibrary
{
	public class MCEscherControl : System.Windows.Forms.UserControl
	{
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Forwards to mcEscher. Insert and delete assign a whole new array through the setter,
		/// which does nothing while mcEscher is null; dragging instead writes into the existing
		/// array in place.
		/// </summary>
		private PointF[] p1 { get { return mcEscher == null ? null : mcEscher.P1; } set { if (mcEscher != null) mcEscher.P1 = value; } }
		private PointF[] p2 { get { return mcEscher == null ? null : mcEscher.P2; } set { if (mcEscher != null) mcEscher.P2 = value; } }
		private bool curve { get { return mcEscher != null && mcEscher.info.Bool2; } }
		/// <summary>
		/// When false, eyes are neither drawn nor hit-tested.
		/// </summary>
		private bool eyes { get { return mcEscher != null && mcEscher.info.Bool4; } }

		/// <summary>
		/// Starts negative so no crosshair is drawn before the first mouse move records a real
		/// position.
		/// </summary>
		Point lastMouseXY = new Point(Int32.MinValue, Int32.MinValue);
		/// <summary>
		/// True while a left drag of a point or eye is in progress.
		/// </summary>
		bool tracking = false;

		/// <summary>
		/// X is the polyline (0 for p1, 1 for p2) and Y the index in it; (-1,-1) means nothing is
		/// hovered. Painting uses it to highlight the hovered point.
		/// </summary>
		Point nearestIndex = new Point(-1, -1);
		/// <summary>
		/// 1 or 2 for the eye hovered or being dragged, -1 for none.
		/// </summary>
		int eyeIndex = -1;
		/// <summary>
		/// The point being dragged, in the same form as nearestIndex.
		/// </summary>
		Point curIndex = new Point(-1, -1);

		/// <summary>
		/// With 18 cells, origin 4 and w 100, the normalized square spans cells 4..14. Example: a
		/// 360-pixel client gives gridSize 20 and zoom 2, so (50,50) maps to pixel (180,180).
		/// </summary>
		int gridCount = 18;
		float origin = 4;
		int eyeSize = 5;
		int eyeSizeSelected = 7;
		float w = 100;	// size of unit square from 0-w

		public MCEscher mcEscher = null;

		public MCEscherControl()
		{
			// Double-buffered painting, repainted on resize, to avoid flicker while dragging.
			SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);

            InitializeComponent();
            new SortTabIndex().Sort(this);
        }

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
					components = null;
				}
			}
			base.Dispose( disposing );
		}
		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// MCEscherControl
			// 
			this.BackColor = System.Drawing.Color.White;
			this.Name = "MCEscherControl";
			this.ResumeLayout(false);
		}
		#endregion

		#region Value Changed event
		public event EventHandler ValueChanged;
		protected virtual void OnValueChanged() {Utility.RaiseEvent(this, ValueChanged);}
		#endregion

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			DrawToGraphics(e.Graphics);
			base.OnPaint(e);
		}
		private void DrawToGraphics(Graphics g)
		{
			try
			{
				g.Clear(this.BackColor);

				g.SmoothingMode = SmoothingMode.None;
				
				// draw grid
				Pen penLightGray = new Pen(Color.FromArgb(128,128,128,128), 1);
				penLightGray.DashStyle = DashStyle.Dash;
				Rectangle r = this.ClientRectangle;
				// Uses the largest square that fits, anchored at the top-left corner.
				r.Width = Math.Min(r.Width,r.Height);
				r.Height = r.Width;
				// Both operands are int, so gridSize is a whole number of pixels: 370/18 gives 20.
				float gridSize = r.Width / gridCount;
				float zoom = (gridCount - 2*origin) * gridSize / w;

				// Only interior lines are drawn, from 1 to gridCount-1.
				for(int i = 1; i < gridCount; i++)
				{
					float x = r.Left + i*gridSize;
					float y = r.Top + i*gridSize;
					g.DrawLine(penLightGray, x, r.Top, x, r.Bottom);
					g.DrawLine(penLightGray, r.Left, y, r.Right, y);
				}

                g.SmoothingMode = SmoothingMode.AntiAlias;

                if (mcEscher == null)
                    return;

				float xOrigin = r.Left+origin*gridSize;
				float yOrigin = r.Top+origin*gridSize;

				// Square tiles get lines along all four edges of the 0..w square. StrongMen adds
				// the diagonal from its bottom-left to its top-right corner.
				if (mcEscher.EscherType != EscherType.FlyingFish && mcEscher.EscherType != EscherType.Birds)
				{
					// draw symmetry lines
					float xBounds = r.Left+origin*gridSize + 10*gridSize;
					float yBounds = r.Top+origin*gridSize + 10*gridSize;
					g.DrawLine(Pens.Red, xOrigin, r.Top, xOrigin, r.Bottom);
					g.DrawLine(Pens.Red, xBounds, r.Top, xBounds, r.Bottom);
					g.DrawLine(Pens.Red, r.Left, yOrigin, r.Right, yOrigin);
					g.DrawLine(Pens.Red, r.Left, yBounds, r.Right, yBounds);
					if (mcEscher.EscherType == EscherType.StrongMen)
					{
						g.DrawLine(Pens.Red, xOrigin, yBounds, xBounds, yOrigin);
					}
				}
				else
				{
					// draw symmetry lines
					float xBounds = xOrigin + 5*gridSize;
					// The apex lies sqrt(3)*5 cells below the 10-cell base, forming an equilateral
					// triangle that opens downward in screen coordinates; the vertical line runs
					// through the apex.
					float yBound = yOrigin + (float)Math.Sqrt(3)*5*gridSize;

					g.DrawLine(Pens.Red, xBounds, r.Top, xBounds, r.Bottom);
					g.DrawLine(Pens.Red, xOrigin, yOrigin, xOrigin+10*gridSize, yOrigin);
					g.DrawLine(Pens.Red, xBounds, yBound, xOrigin, yOrigin);
					g.DrawLine(Pens.Red, xBounds, yBound, xOrigin+10*gridSize, yOrigin);
				}


				penLightGray.Dispose();

				// cursor during tracking
				Pen penCursor = new Pen(Color.FromArgb(128,0,0,255), 1);
				if (tracking)
				{
					if (lastMouseXY.Y >= 0)
					{
						g.DrawLine(penCursor, 0, lastMouseXY.Y, this.Width, lastMouseXY.Y);
					}
					if (lastMouseXY.X >= 0)
					{
						g.DrawLine(penCursor, lastMouseXY.X, 0, lastMouseXY.X, this.Height);
					}
				}
				penCursor.Dispose();

				if ((p1 == null) && (p2 == null))
					return;

				SolidBrush fillBrush = new SolidBrush(this.ForeColor);
				Pen penLine = new Pen(this.ForeColor, 1);

				Pen penPoint = new Pen(Color.Black, 1);
				penPoint.LineJoin = LineJoin.Round;

				// draw 1st seg array
				if (p1 != null)
				{
					PointF[] lineA1 = new PointF[p1.Length];
					for (int i = 0; i < p1.Length; i++)
						lineA1[i] = GetControlPoint(p1[i], gridSize, zoom);
					g.DrawLines(penPoint, lineA1);

					// Endpoints get no dot, since only interior points can be picked. The hovered
					// point is drawn larger and white, and it is hidden while being dragged.
					for (int i = 1; i < lineA1.Length-1; i++)
					{
						bool big = nearestIndex.X == 0 && nearestIndex.Y == i;
						if (big && tracking)
							continue;	// don't draw

						RectangleF rf = Utility.RectangleFromCenter(lineA1[i], big ? 4 : 2);
						g.FillEllipse(big ? Brushes.White : fillBrush, rf);
						if (big)
							g.DrawEllipse(penPoint, rf);
					}
				}

				// draw 2nd seg array
				if (p2 != null)
				{
					PointF[] lineA2 = new PointF[p2.Length];
					for (int i = 0; i < p2.Length; i++)
						lineA2[i] = GetControlPoint(p2[i], gridSize, zoom);
					g.DrawLines(penPoint, lineA2);

					for (int i = 1; i < lineA2.Length-1; i++)
					{
						bool big = nearestIndex.X == 1 && nearestIndex.Y == i;
						if (big && tracking)
							continue;	// don't draw

						RectangleF rf = Utility.RectangleFromCenter(lineA2[i], big ? 4 : 2);
						g.FillEllipse(big ? Brushes.White : fillBrush, rf);
						if (big)
							g.DrawEllipse(penPoint, rf);
					}
				}

				if (eyes)
				{
					// A selected eye is drawn at radius 7 instead of 5.
					g.DrawEllipse(penPoint, Utility.RectangleFromCenter(GetControlPoint(mcEscher.Eye1, gridSize, zoom), eyeIndex == 1 ? eyeSizeSelected : eyeSize));
					if (DrawEye2())
						g.DrawEllipse(penPoint, Utility.RectangleFromCenter(GetControlPoint(mcEscher.Eye2, gridSize, zoom), eyeIndex == 2 ? eyeSizeSelected : eyeSize));
				}

				penPoint.Dispose();
				penLine.Dispose();
				fillBrush.Dispose();
			}
			catch (Exception exc)
			{
				MyMsgBox.ErrorBoxDev(this, exc);
			}
		}
		/// <summary>
		/// Only these types use a second eye, for both drawing and hit-testing.
		/// </summary>
		private bool DrawEye2()
		{
			if (mcEscher.EscherType == default(EscherType) || mcEscher.EscherType == EscherType.Horsemen || mcEscher.EscherType == EscherType.StrongMen || mcEscher.EscherType == EscherType.FlyingFish)
				return true; else return false;
		}

		private PointF GetControlPoint (PointF p, float s, float f)
		{
			return new PointF(origin*s + p.X*f, origin*s + p.Y*f);
		}
		/// <summary>
		/// Inverse of GetControlPoint, clamped to -0.4w..1.4w, i.e. the 4 border cells. Example:
		/// pixel 0 with gridSize 20 and zoom 2 gives (0-80)/2 = -40, which is exactly the limit.
		/// </summary>
		private PointF GetNormalizedPoint(int x, int y)
		{
			Rectangle r = this.ClientRectangle;
			float gridSize = Math.Min(r.Width,r.Height) / gridCount;
			float zoom = (gridCount - 2*origin) * gridSize / w;
			float x1 = ((float)x - origin*gridSize)/zoom;
			float y1 = ((float)y - origin*gridSize)/zoom;
			return new PointF(Math.Max(-4f*w/10, Math.Min(14f*w/10, x1)), Math.Max(-4f*w/10, Math.Min(14f*w/10, y1)) );
		}
		private int EyeIndex(int x, int y)
		{
			if (!eyes)
				return -1;

			try
			{
				Rectangle r = this.ClientRectangle;
				float gridSize = Math.Min(r.Width,r.Height) / gridCount;
				float zoom = (gridCount - 2*origin) * gridSize / w;
				// Hit test in pixels within eyeSize. Eye 1 is tested first, so it wins where the
				// two overlap.
				float tol = eyeSize;

				PointF p1 = GetControlPoint(mcEscher.Eye1, gridSize, zoom);
				float dx = p1.X - x;
				float dy = p1.Y - y;
				if (dx*dx + dy*dy < tol * tol)
					return 1;

				if (DrawEye2())
				{
					PointF p2 = GetControlPoint(mcEscher.Eye2, gridSize, zoom);
					dx = p2.X - x;
					dy = p2.Y - y;
					if (dx*dx + dy*dy < tol * tol)
					return 2;
				}
				return -1;
			}
			catch (Exception exc)
			{
				MyMsgBox.ErrorBoxDev(this, exc);
			}
			return -1;
		}
		private Point NearestIndex(int x, int y)
		{
			Point p = new Point(-1,-1);

			try
			{
				Rectangle r = this.ClientRectangle;
				float gridSize = Math.Min(r.Width,r.Height) / gridCount;
				float zoom = (gridCount - 2*origin) * gridSize / w;

				// Works in normalized units, so the 4-pixel tolerance is divided by zoom. Example:
				// with zoom 2 a point must lie within 2 units.
				float x1 = (x-origin*gridSize)/zoom;	// normalized coords
				float y1 = (y-origin*gridSize)/zoom;

				float tol = 4;
				float tol1 = tol/zoom;

				float minDistance = float.MaxValue;	// of mouse to point

				for (int i = 0; i < 2; i++)
				{
					PointF[] pa = i == 0 ? p1 : p2;
					if (pa == null)
						continue;

					for (int j = 1; j < pa.Length-1; j++)	// don't do 1st/last point
					{
						float dx = x1 - pa[j].X;
						float dy = y1 - pa[j].Y;
						float d = MyMath.Pythagoras(dx, dy);
						// Strict comparison keeps the first match on ties, so p1 is preferred over
						// p2.
						if (d < tol1 && d < minDistance)
						{
							p.X = i;
							p.Y = j;
							minDistance = d;
						}
					}
				}
			}
			catch (Exception exc)
			{
				MyMsgBox.ErrorBoxDev(this, exc);
			}
			return p;
		}
		private Point NearestLineIndex(int x, int y)
		{
			Point p = new Point(-1,-1);

			try
			{
				Rectangle r = this.ClientRectangle;
				float gridSize = Math.Min(r.Width,r.Height) / gridCount;
				float zoom = (gridCount - 2*origin) * gridSize / w;

				float x1 = (x-origin*gridSize)/zoom;	// normalized coords
				float y1 = (y-origin*gridSize)/zoom;

				// Has no tolerance, so any polyline with at least two points yields a segment. Y
				// is j, the segment from point j to j+1.
				float minDistance = float.MaxValue;	// of mouse to line

				for (int i = 0; i < 2; i++)
				{
					PointF[] pa = i == 0 ? p1 : p2;
					if (pa == null)
						continue;

					for (int j = 0; j < pa.Length-1; j++)
					{
						PointF pm = new PointF((pa[j].X + pa[j+1].X)/2, (pa[j].Y + pa[j+1].Y)/2);	// mid point
						float d = (float)Math.Sqrt(MyMath.DistanceToLine(x1, y1, pa[j], pa[j+1], pm, 8, 1));
						if (d < minDistance)
						{
							p.X = i;
							p.Y = j;
							minDistance = d;
						}
					}
				}
			}
			catch (Exception exc)
			{
				MyMsgBox.ErrorBoxDev(this, exc);
			}
			return p;
		}

		protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
		{
			base.OnMouseDown (e);

			try
			{
				// Each press starts with nothing selected.
				nearestIndex = new Point(-1,-1);
				curIndex = nearestIndex;
				eyeIndex = -1;

				if (e.Button == MouseButtons.Left)
				{
					// An eye under the cursor takes priority over points and starts an eye drag at
					// once.
					eyeIndex = EyeIndex(e.X, e.Y);
					if (eyeIndex != -1)
					{
						tracking = true;
						return;
					}
				}

				nearestIndex = NearestIndex(e.X, e.Y);

				if (e.Button == MouseButtons.Right)
				{
					// Deletion copies every point except index Y. Example: 4 points with Y=2 keep
					// points 0, 1 and 3.
					if (nearestIndex.X != -1 && nearestIndex.Y != -1)
					{
						int j = 0;
						if (nearestIndex.X == 0 && p1 != null)
						{
							PointF[] pa = new PointF[p1.Length-1];
							for (int i = 0; i < p1.Length; i++)
								if (i != nearestIndex.Y)
									pa[j++] = p1[i];

							p1 = pa;
						}
						else if (nearestIndex.X == 1 && p2 != null)
						{
							PointF[] pa = new PointF[p2.Length-1];
							for (int i = 0; i < p2.Length; i++)
								if (i != nearestIndex.Y)
									pa[j++] = p2[i];

							p2 = pa;
						}
						nearestIndex = new Point(-1,-1);
						OnValueChanged();
					}
				}
				else if (e.Button == MouseButtons.Left)
				{
					// add a point
					curIndex = nearestIndex;
					// A miss on existing points inserts the mouse position just after index y.
					// Example: nearest segment (0,1) in a 3-point p1 yields 4 points with the new
					// one at index 2.
					if (curIndex.X == -1 || curIndex.Y == -1)
					{
						Point lp = NearestLineIndex(e.X, e.Y);
						int x = lp.X;
						int y = lp.Y;
						int j = 0;
						if (x == 0 && p1 != null)
						{
							PointF[] pa = new PointF[p1.Length+1];
							for (int i = 0; i < p1.Length; i++)
							{
								pa[j++] = p1[i];
								if (y == i)
									pa[j++] = GetNormalizedPoint(e.X, e.Y);
							}
							p1 = pa;
						}
						else if (x == 1 && p2 != null)
						{
							PointF[] pa = new PointF[p2.Length+1];
							for (int i = 0; i < p2.Length; i++)
							{
								pa[j++] = p2[i];
								if (y == i)
									pa[j++] = GetNormalizedPoint(e.X, e.Y);
							}
							p2 = pa;
						}

						// Re-running the hit test selects the inserted point so the same press can
						// drag it.
						nearestIndex = NearestIndex(e.X, e.Y);	// find new points
						curIndex = nearestIndex;
					}

					tracking = true;
				}
			}
			catch (Exception exc)
			{
				MyMsgBox.ErrorBoxDev(this, exc);
			}

			// Moves the picked item to the press position and repaints at once.
			OnMouseMove(e);
		}
		protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
		{
			base.OnMouseUp (e);

			try
			{
				// The only ValueChanged raised for drags and insertions; dragging itself does not
				// raise it.
				if (tracking && e.Button == MouseButtons.Left)
				{
					tracking = false;
					OnValueChanged();
				}
			}
			catch (Exception exc)
			{
				MyMsgBox.ErrorBoxDev(this, exc);
			}
		}
		protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs e)
		{
			base.OnMouseMove (e);

			try
			{
				// No button held while tracking means the release was missed.
				if (tracking && e.Button == MouseButtons.None)
				{
					tracking = false;	// in case we lost the mouse up event
				}

				// Covers an insertion whose new point was not picked up by the hit test, leaving
				// nothing to drag.
				if (tracking && eyeIndex == -1 && (curIndex.X == -1 || curIndex.Y == -1))
				{
					tracking = false;	// not tracking anything
				}

				// While dragging, the new normalized position is written directly into mcEscher.
				if (tracking)
				{
					if (eyeIndex == 1)
					{
						mcEscher.Eye1 = GetNormalizedPoint(e.X, e.Y);
					}
					else if (eyeIndex == 2)
					{
						mcEscher.Eye2 = GetNormalizedPoint(e.X, e.Y);
					}
					else if (curIndex.X == 0)
					{
						if (p1 != null)
							p1[curIndex.Y] = GetNormalizedPoint(e.X, e.Y);
					}
					else if (curIndex.X == 1)
					{
						if (p2 != null)
							p2[curIndex.Y] = GetNormalizedPoint(e.X, e.Y);
					}
				}
				else
				{
					// When hovering, an eye takes precedence and clears any point highlight.
					eyeIndex = EyeIndex(e.X, e.Y);
					if (eyeIndex == -1)
					{
						nearestIndex = NearestIndex(e.X, e.Y);
					}
					else
					{
						nearestIndex = new Point(-1,-1);
					}
				}

				// Stored for the crosshair drawn while tracking.
				lastMouseXY = new Point(e.X, e.Y);
				this.Invalidate();
			}
			catch (Exception exc)
			{
				MyMsgBox.ErrorBoxDev(this, exc);
			}
		}
		protected override void OnMouseLeave (System.EventArgs e)
		{
			try
			{
				// Clears the hover highlight once the pointer leaves the control.
				nearestIndex = new Point(-1,-1);
				this.Invalidate();
			}
			catch (Exception exc)
			{
				MyMsgBox.ErrorBoxDev(this, exc);
			}
			base.OnMouseLeave (e);
		}


	}
}
