/*
 * Shows a preview of a content-aware scaling filter and lets the user edit the filter's guide
 * lines and red rectangle with the mouse. Painting makes a copy of the assigned image sized to fit
 * the control, runs the filter on that copy, and keeps both bitmaps until the size, the image or a
 * refresh throws them away. The filter stores its lines and rectangle as percentages of the source
 * picture. DrawRectangle turns them into client pixels on each paint, the mouse handlers hit-test
 * against those pixels, and MouseUp turns the drop point back into percentages before raising
 * ValueChanged.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Windows.Forms;
using System.Security.Cryptography;
using RenleZa;

namespace PopArtLibrary
{
	public class ContentAwareScaleControl : Control
	{
		/// <summary>
		/// Supplies only the background colour; while Init has not been called, painting uses the
		/// system control colour.
		/// </summary>
		StaticVariables staticVariables = null;

		/// <summary>
		/// orgImg is the caller's image and is never disposed here; srcImg is the fitted copy and
		/// dstImg is the filter's output for srcImg.
		/// </summary>
		Bitmap orgImg = null, srcImg = null, dstImg = null;
		[Browsable(false)]
		public Bitmap Image
		{
			get { return orgImg; }
			set
			{
				orgImg = value;
				// Discarding the fitted copy makes the next paint rebuild it from the new image,
				// and that also discards the filtered result.
				Utility.DisposeImage(ref srcImg);
			}
		}

		/// <summary>
		/// srcRect is the client-space area that the filter's percentages map onto; redRect and
		/// x1..y2 are pixel positions recomputed on every paint, so hit tests use the last painted
		/// layout.
		/// </summary>
		RectangleF srcRect, dstRect;
		Rectangle redRect;
		int x1, x2, y1, y2;

		ContentAwareScale filter = null;
		[Browsable(false)]
		public ContentAwareScale Filter
		{
			get { return filter; }
			set
			{
				filter = value;
				index = 0;
				Invalidate();
			}
		}

		public event EventHandler ValueChanged;

		public ContentAwareScaleControl()
		{
			InitializeComponent();
			new SortTabIndex().Sort(this);

			// Double buffering avoids flicker from the overlay being redrawn on every mouse move,
			// and ResizeRedraw repaints so the image is refitted after a resize.
			SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
		}

		public void Init(StaticVariables staticVariables)
		{
			this.staticVariables = staticVariables;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			//
			// ContentAwareScaleControl
			//
			this.Name = "ContentAwareScaleControl";
			this.Size = new System.Drawing.Size(144, 136);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ContentAwareScaleControl_MouseUp);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ContentAwareScaleControl_MouseMove);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ContentAwareScaleControl_MouseDown);

		}

		#endregion

		protected override void OnPaint(PaintEventArgs pe)
		{
			Graphics g = pe.Graphics;
			Rectangle rc = ClientRectangle;
			ControlPaint.DrawBorder3D(g, rc, Border3DStyle.Sunken, Border3DSide.All);
			Rectangle rc2 = rc;
			rc2.Inflate(-2, -2);
			SolidBrush brush = new SolidBrush(staticVariables == null ? SystemColors.Control : staticVariables.bgColor);
			g.FillRectangle(brush, rc2);
			brush.Dispose();

			try
			{
				int margin = 40;
				// The preview is drawn only when the control is wider and taller than twice the
				// 40-pixel margin; otherwise only the border and background appear.
				if (orgImg != null && filter != null && rc.Width > 2*margin && rc.Height > 2*margin)
				{
					RectangleF rcF = Utility.FitPicture(rc, orgImg.Width, orgImg.Height, margin, false);
					// A change in the fitted size, for example after the control is resized,
					// forces a new copy and a new filter run.
					if (srcImg == null || (srcImg != null && ((int)rcF.Width != srcImg.Width || (int)rcF.Height != srcImg.Height)))
					{
						Utility.DisposeImage(ref srcImg);
						// The image is only scaled down; if it already fits, an unscaled clone is
						// used.
						if (rcF.Width < orgImg.Width || rcF.Height < orgImg.Height)
							srcImg = ((Filter)new Resize((int)rcF.Width, (int)rcF.Height)).Apply(orgImg);
						else
							srcImg = (Bitmap)orgImg.Clone();

						Utility.DisposeImage(ref dstImg);
					}
					// Filter failures are swallowed, so dstImg stays null, nothing is drawn, and
					// the next paint tries again.
					if (srcImg != null && dstImg == null)
					{
						try
						{
							this.Cursor = Cursors.WaitCursor;
							dstImg = filter.Apply(srcImg);
						}
						catch {}
						this.Cursor = Cursors.Default;
					}
					if (dstImg != null)
					{
						dstRect = Utility.FitPicture(rc, dstImg.Width, dstImg.Height, margin, false);
						// Adjust srcRect so that it corresponds to dstRect
						if (srcImg.Width == dstImg.Width && srcImg.Height == dstImg.Height)
							srcRect = dstRect;
						else
						{
							// Scales dstRect by the source/output size ratio, so percentages
							// address the unscaled source; for example, a 400-pixel source, a
							// 200-pixel output and a 200-pixel dstRect give a 400-pixel srcRect.
							srcRect = new RectangleF(dstRect.X, dstRect.Y, dstRect.Width * srcImg.Width / dstImg.Width, dstRect.Height * srcImg.Height / dstImg.Height);
							// A negative X1 shifts the frame right; with X1 = -10 and a width of
							// 400, X moves by +40, so x1 = X + (-10)*4 lands on dstRect's left
							// edge.
							if (filter.X1 < 0)
								srcRect.X = srcRect.X - filter.X1 * srcRect.Width / 100;
							if (filter.Y1 < 0)
								srcRect.Y = srcRect.Y - filter.Y1 * srcRect.Height / 100;
						}
						Rectangle rcInt = new Rectangle((int)dstRect.X, (int)dstRect.Y, (int)dstRect.Width, (int)dstRect.Height);
						((Filter)layerBackGround).Draw(g, rcInt, null, 0f);
						// High-quality interpolation is switched on only when the bitmap has to be
						// stretched to fit rcInt.
						if (dstImg.Width != rcInt.Width || dstImg.Height != rcInt.Height)
						{
							g.InterpolationMode = InterpolationMode.HighQualityBilinear;
							g.PixelOffsetMode = PixelOffsetMode.Half;
							g.SmoothingMode = SmoothingMode.AntiAlias;
						}
						g.DrawImage(dstImg, rcInt, 0, 0, dstImg.Width, dstImg.Height, GraphicsUnit.Pixel);
						DrawRectangle(g, rc);
					}
				}
			}
			catch (Exception e)
			{
				MyMsgBox.ErrorBoxDev(this, e);
			}
		}

		/// <summary>
		/// Pens and the brush are held for the control's lifetime; the brush is black at alpha 64,
		/// so it darkens the rectangle's area without hiding it.
		/// </summary>
		Pen bluePen = new Pen(Color.FromArgb(64, 64, 64), 2);
		Pen redPen = new Pen(Color.FromArgb(255, 74, 74), 2);
		SolidBrush greyBrush = new SolidBrush(Color.FromArgb(64, 0, 0, 0));
		LayerBackGround layerBackGround = new LayerBackGround();

		/// <summary>
		/// xy is the current drag point or the hit handle's position; dxy is the grab offset inside
		/// the rectangle when moving it.
		/// </summary>
		Point xy = new Point(0, 0), dxy = new Point(0, 0);
		/// <summary>
		/// 0 and 1 are the x1 and x2 lines, 2 and 3 are the y1 and y2 lines, 4 to 7 are the left,
		/// right, top and bottom edges, 8 to 11 are corners, 12 is a whole-rectangle move, and -1
		/// is none.
		/// </summary>
		int index = 0;
		bool tracking = false;
		private void DrawRectangle(Graphics g, Rectangle rc)
		{
			if (filter == null)
				return;

			try
			{
				g.SmoothingMode = SmoothingMode.None;

				// One percent of the source width or height in pixels; with srcRect.X = 40, Width
				// = 200 and X1 = 25, x1 = 40 + 25*2 = 90.
				float fx = srcRect.Width / 100, fy = srcRect.Height / 100;
				x1 = (int)(srcRect.X + filter.X1 * fx); x2 = (int)(srcRect.X + filter.X2 * fx); y1 = (int)(srcRect.Y + filter.Y1 * fy); y2 = (int)(srcRect.Y + filter.Y2 * fy);
				RectangleF rcF = filter.RedRect;
				redRect = new Rectangle((int)(srcRect.X + rcF.X * fx), (int)(srcRect.Y + rcF.Y * fy), (int)(rcF.Width * fx), (int)(rcF.Height * fy));
				// During a rectangle drag, a preview is drawn that keeps the opposite edges fixed
				// and moves the grabbed edge or corner to the mouse.
				if (tracking && index >= 4 && index <= 12)
				{
					Rectangle rc2;
					if (index == 4)
						rc2 = new Rectangle(xy.X, redRect.Y, redRect.Width - (xy.X - redRect.X), redRect.Height);
					else if (index == 5)
						rc2 = new Rectangle(redRect.X, redRect.Y, xy.X - redRect.X, redRect.Height);
					else if (index == 6)
						rc2 = new Rectangle(redRect.X, xy.Y, redRect.Width, redRect.Height - (xy.Y - redRect.Y));
					else if (index == 7)
						rc2 = new Rectangle(redRect.X, redRect.Y, redRect.Width, xy.Y - redRect.Y);
					else if (index == 8)
						rc2 = new Rectangle(xy.X, xy.Y, redRect.Width - (xy.X - redRect.X), redRect.Height - (xy.Y - redRect.Y));
					else if (index == 9)
						rc2 = new Rectangle(redRect.X, xy.Y, xy.X - redRect.X, redRect.Height - (xy.Y - redRect.Y));
					else if (index == 10)
						rc2 = new Rectangle(xy.X, redRect.Y, redRect.Width - (xy.X - redRect.X), xy.Y - redRect.Y);
					else if (index == 11)
						rc2 = new Rectangle(redRect.X, redRect.Y, xy.X - redRect.X, xy.Y - redRect.Y);
					else if (index == 12)
						rc2 = new Rectangle(xy.X-dxy.X, xy.Y - dxy.Y, redRect.Width, redRect.Height);
					else
						rc2 = redRect;
					g.FillRectangle(greyBrush, rc2);
					g.DrawRectangle(redPen, rc2);
				}
				else
				{
					g.FillRectangle(greyBrush, redRect);
					g.DrawRectangle(redPen, redRect);
				}
		
				// During a line drag, a full-height or full-width grey line follows the mouse
				// instead of the filter's stored line.
				if (tracking && index < 4)
				{
					if (index == 0 || index == 1)
						g.DrawLine(Pens.Gray, xy.X, rc.Y, xy.X, rc.Bottom);
					else
						g.DrawLine(Pens.Gray, rc.X, xy.Y, rc.Right, xy.Y);
				}
			}
			catch (Exception e)
			{
				MyMsgBox.ErrorBoxDev(this, e);
			}
		}

		public void ClearImage()
		{
			// With srcImg null, the next paint rebuilds both the copy and the filtered result.
			Utility.DisposeImage(ref srcImg);
			Invalidate();
		}

		public void RefreshFilter()
		{
			try
			{
				this.Cursor = Cursors.WaitCursor;
				// Only the filtered result is dropped, so the next paint re-applies the filter to
				// the existing fitted copy.
				Utility.DisposeImage(ref dstImg);
				Invalidate();
			}
			catch (Exception e)
			{
				MyMsgBox.ErrorBoxDev(this, e);
			}
			this.Cursor = Cursors.Default;
		}

		/// <summary>
		/// Guide-line press test with a 5-pixel tolerance; a hit starts tracking and captures the
		/// mouse so the drag continues outside the control.
		/// </summary>
		bool HitTest(int x, int px, int ix, Cursor cursor)
		{
			if (px >= x - 5 && px <= x + 5)
			{
				xy.X = x; xy.Y = x;
				index = ix;
				this.Cursor = cursor;
				tracking = true;
				this.Capture = true;
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Hover-only variant that changes just the cursor and leaves tracking state alone.
		/// </summary>
		bool HitTest(int x, int px, Cursor cursor)
		{
			if (px >= x - 5 && px <= x + 5)
			{
				this.Cursor = cursor;
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Edge test: within 5 pixels of the line at x and between y1 and y2; horizontal edges call
		/// it with the coordinates swapped.
		/// </summary>
		bool HitTest(int x, int y1, int y2, int px, int py, int ix, Cursor cursor)
		{
			if (px >= x - 5 && px <= x + 5 && py >= y1 && py <= y2)
			{
				xy.X = x; xy.Y = x;
				index = ix;
				this.Cursor = cursor;
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Corner test over a 10-pixel square centred on the corner.
		/// </summary>
		bool HitTest(int x, int y, int px, int py, int ix, Cursor cursor)
		{
			if (px >= x - 5 && px <= x + 5 && py >= y - 5 && py <= y + 5)
			{
				xy.X = x; xy.Y = y;
				index = ix;
				this.Cursor = cursor;
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Corners are tested before edges and edges before the interior, so a press near a corner
		/// resizes in both directions instead of along one edge.
		/// </summary>
		bool HitTest(int px, int py, bool mouseDown)
		{
			if (HitTest(redRect.X, redRect.Y, px, py, 8, Cursors.SizeNWSE));
			else if (HitTest(redRect.Right, redRect.Y, px, py, 9, Cursors.SizeNESW));
			else if (HitTest(redRect.X, redRect.Bottom, px, py, 10, Cursors.SizeNESW));
			else if (HitTest(redRect.Right, redRect.Bottom, px, py, 11, Cursors.SizeNWSE));
			else if (HitTest(redRect.X, redRect.Y, redRect.Bottom, px, py, 4, Cursors.SizeWE));
			else if (HitTest(redRect.Right, redRect.Y, redRect.Bottom, px, py, 5, Cursors.SizeWE));
			else if (HitTest(redRect.Y, redRect.X, redRect.Right, py, px, 6, Cursors.SizeNS));
			else if (HitTest(redRect.Bottom, redRect.X, redRect.Right, py, px, 7, Cursors.SizeNS));
			else if (redRect.Contains(px, py))
			{
				index = 12;
				if (mouseDown)
					dxy = new Point(px - redRect.X, py - redRect.Y);
				Cursor = Cursors.SizeAll;
			}
	
			// Relies on the index set by the tests above; on hover the index is cleared again so
			// only the cursor changes.
			if (index >= 4 && index <= 12)
			{
				if (mouseDown)
				{
					tracking = true;
					this.Capture = true;
				}
				else
				{
					index = -1;
				}
				return true;
			}
			else
				return false;
		}

		private void ContentAwareScaleControl_MouseDown(object sender, MouseEventArgs e)
		{
			try
			{
				if (srcImg != null && filter != null && e.Button == MouseButtons.Left)
				{
					// The rectangle takes priority over the guide lines; each hit returns before
					// the reset below, which would otherwise cancel tracking.
					if (HitTest(e.X, e.Y, true)) return;
					if (HitTest(x1, e.X, 0, Cursors.SizeWE)) return;
					if (HitTest(x2, e.X, 1, Cursors.SizeWE)) return;
					if (HitTest(y1, e.Y, 2, Cursors.SizeNS)) return;
					if (HitTest(y2, e.Y, 3, Cursors.SizeNS)) return;
				}
			}
			catch (Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
			tracking = false;
			this.Capture = false;
			this.Cursor = Cursors.Default;
		}

		private void ContentAwareScaleControl_MouseMove(object sender, MouseEventArgs e)
		{
			// The cursor is reset first so that it returns to default when no hover test matches.
			this.Cursor = Cursors.Default;
			try
			{
				if (srcImg != null && filter != null)
				{
					if (tracking)
					{
						// Only the preview follows the mouse; the filter itself is changed on
						// release.
						xy.X = e.X; xy.Y = e.Y;
						Invalidate();
					}
					else
					{
						if (HitTest(e.X, e.Y, false)) return;
						if (HitTest(x1, e.X, Cursors.SizeWE)) return;
						if (HitTest(x2, e.X, Cursors.SizeWE)) return;
						if (HitTest(y1, e.Y, Cursors.SizeNS)) return;
						if (HitTest(y2, e.Y, Cursors.SizeNS)) return;
					}
				}
			}
			catch (Exception xe)
			{
				MyMsgBox.ErrorBoxDev(this, xe);
			}
		}

		private void ContentAwareScaleControl_MouseUp(object sender, MouseEventArgs e)
		{
			try
			{
				if (srcImg != null && filter != null)
				{
					if (tracking)
					{
						if (index == 0 || index == 1)
							filter.SetXY(index, (e.X - srcRect.X) * 100 / srcRect.Width);
						else if (index == 2 || index == 3)
							filter.SetXY(index, (e.Y - srcRect.Y) * 100 / srcRect.Height);
						else if (index >= 4 && index <= 11)
							filter.SetRectangle(index, (e.X - srcRect.X) * 100 / srcRect.Width, (e.Y - srcRect.Y) * 100 / srcRect.Height);
						else if (index == 12)
							filter.SetRectangle(index, (e.X - dxy.X - srcRect.X) * 100 / srcRect.Width, (e.Y - dxy.Y - srcRect.Y) * 100 / srcRect.Height);
						Utility.RaiseEvent(this, ValueChanged);
					}
				}
			}
			catch (Exception xe)
			{
				MyMsgBox.ErrorBoxDev(this, xe);
			}
			tracking = false;
			this.Capture = false;
			this.Cursor = Cursors.Default;
		}
	}
}
