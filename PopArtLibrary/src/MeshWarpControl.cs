/*
 * Previews a mesh warp on a size-fitted copy of an image and lets the user drag the mesh's control
 * points with the mouse. OnPaint lazily builds srcImg (the original fitted to the client area) and
 * dstImg (the filter applied to srcImg), and keeps both cached until a size change, ClearImage,
 * RefreshFilter or the Image setter discards them. Control points are held in normalized 0..1
 * coordinates and mapped to pixels through rect, which only OnPaint sets, so a paint must happen
 * before hit testing works. A drag moves a filter point on each mouse move and raises ValueChanged
 * on release.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using RenleZa;

namespace PopArtLibrary
{
	public partial class MeshWarpControl : Control
    {
		public event System.EventHandler ValueChanged;

		StaticVariables staticVariables = null;

        Bitmap orgImg = null;
        /// <summary>
        /// srcImg is orgImg scaled to fit the control and dstImg is the filter output for srcImg;
        /// disposing either makes the next paint rebuild it and whatever is derived from it.
        /// </summary>
        Bitmap srcImg = null;
        Bitmap dstImg = null;
        MeshWarp filter = null;
		FilterInfo info = null;

		Pen	whitePen = new Pen(Color.White, 1f);
		Pen blackPen = new Pen(Color.Black, 1f);
		float[] dashPattern = new float[] { 4f, 4f };

		/// <summary>
		/// Area where dstImg was drawn on the last paint; both drawing and hit testing convert
		/// between control pixels and normalized mesh coordinates through it.
		/// </summary>
		RectangleF rect;
		
		/// <summary>
		/// Grid indices (s, t) of the point being dragged; they are reset to 0 when Filter is set.
		/// </summary>
		public int ix = 0;
		public int iy = 0;
		private bool tracking = false;

		LayerBackGround	layerBackGround = new LayerBackGround();

        [System.ComponentModel.Browsable(false)]
        public Bitmap Image
        {
            get { return orgImg; }
            set
            {
                orgImg = value;
                // Only srcImg is discarded; the next paint rebuilds it and then disposes dstImg,
                // so the warp is recomputed for the new image.
                Utility.DisposeImage(ref srcImg);
            }
        }

        [System.ComponentModel.Browsable(false)]
        public MeshWarp Filter
        {
            get { return filter; }
            set
            {
                filter = value;
                // info supplies the grid counts and the mesh-visibility flag read by DrawSquares
                // and the mouse handlers.
                if (filter != null) info = filter.GetFilterInfo();
                ix = 0;
                iy = 0;
                Invalidate();
            }
        }

		public MeshWarpControl()
        {
			InitializeComponent();
			new SortTabIndex().Sort(this);

			SetStyle(
				ControlStyles.UserPaint | ControlStyles.ResizeRedraw |
				ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);

			// Both pens use the same 4-on, 4-off dash; DrawSquares shifts the black one by 4 so
			// the two interleave into a black-and-white line that shows on any background.
			whitePen.DashStyle = DashStyle.Custom; whitePen.DashPattern = dashPattern;
			blackPen.DashStyle = DashStyle.Custom; blackPen.DashPattern = dashPattern;
		}

		public void Init(StaticVariables staticVariables)
		{
			this.staticVariables = staticVariables;
		}

		protected override void OnPaint(PaintEventArgs pe)
        {
            Graphics g = pe.Graphics;
			Rectangle bounds = this.ClientRectangle;
			ControlPaint.DrawBorder3D(g, bounds, Border3DStyle.Sunken, Border3DSide.All);

			Rectangle fillRect = bounds; fillRect.Inflate(-2, -2);
			SolidBrush bgBrush = new SolidBrush(staticVariables == null ? SystemColors.Control : staticVariables.bgColor);
			g.FillRectangle(bgBrush, fillRect);
			bgBrush.Dispose();

            try
            {
                // A 12-pixel margin is kept around the image, so nothing is drawn unless the
                // client area exceeds 24 pixels in each dimension.
                int inflate = 12;
                if (orgImg != null && filter != null && bounds.Width > 2 * inflate && bounds.Height > 2 * inflate)
                {
                    RectangleF srcRect = Utility.FitPicture(bounds, orgImg.Width, orgImg.Height, inflate, false);

					if (srcImg == null || (srcImg != null && ((int)srcRect.Width != srcImg.Width || (int)srcRect.Height != srcImg.Height)))
					{
						Utility.DisposeImage(ref srcImg);
						// The original is only ever scaled down; when the fitted area is at least
						// its size it is cloned unchanged and DrawImage scales it for display.
						if (srcRect.Width < orgImg.Width || srcRect.Height < orgImg.Height)
						{
							Filter resizeFilter = new Resize((int)srcRect.Width, (int)srcRect.Height);
							srcImg = resizeFilter.Apply(orgImg);
						}
						else
						{
							srcImg = (Bitmap)orgImg.Clone();
						}
						
						// dstImg was computed from the old srcImg, so it is dropped too and
						// rebuilt below.
						Utility.DisposeImage(ref dstImg);
					}

					if (srcImg != null && dstImg == null)
					{
						try
						{
							Cursor = Cursors.WaitCursor;

							// If the filter throws, dstImg stays null, nothing is drawn, and the
							// next paint tries again.
							dstImg = filter.Apply(srcImg);
						}
						catch { }

						Cursor = Cursors.Default;
					}

					if (dstImg != null)
					{
						rect = Utility.FitPicture(bounds, dstImg.Width, dstImg.Height, inflate, false);

						Rectangle dstRect = new Rectangle((int)rect.X, (int)rect.Y, (int)rect.Width, (int)rect.Height);

						layerBackGround.Draw(g, dstRect, null, 0f);

						// Smoothing is only switched on when the image is stretched, for example
						// when a cloned original smaller than the fitted area is enlarged.
						if (dstImg.Width != dstRect.Width || dstImg.Height != dstRect.Height)
						{
							g.InterpolationMode = InterpolationMode.HighQualityBilinear;
							g.PixelOffsetMode = PixelOffsetMode.Half;
							g.SmoothingMode = SmoothingMode.AntiAlias;
						}

						g.DrawImage(dstImg, dstRect, 0, 0, dstImg.Width, dstImg.Height, GraphicsUnit.Pixel);

						this.DrawSquares(g);
					}
                }
            }
            catch (Exception ex)
            {
				MyMsgBox.ErrorBoxDev(this, ex);
            }
        }

		private void DrawSquares(Graphics g)
		{
			if (filter != null && info.Bool4)
			{
				g.SmoothingMode = SmoothingMode.None;

				whitePen.DashOffset = 0; blackPen.DashOffset = 4f;
				PointF[,] points = filter.Points;

				int sCnt = info.Int1, tCnt = info.Int2;
				for (int s = 0; s < sCnt; s++)
				{
					// One set of curves is fetched with false and index s, the other with true and
					// index t, each with 101 samples; a null result is skipped.
					PointF[] pointFs = filter.GetSpline(info.points, rect, false, s, 101);
					if (pointFs != null)
					{
						g.DrawCurve(blackPen, pointFs);
						g.DrawCurve(whitePen, pointFs);
					}
				}

				for (int t = 0; t < tCnt; t++)
				{
					PointF[] pointFs = filter.GetSpline(info.points, rect, true, t, 101);
					if (pointFs != null)
					{
						g.DrawCurve(blackPen, pointFs);
						g.DrawCurve(whitePen, pointFs);
					}
				}

				for (int s = 0; s < sCnt; s++)
                {
					for (int t = 0; t < tCnt; t++)
					{
						// Points are normalized, so (0.5, 0.25) in a rect at (12, 20) sized 100x80
						// lands at (62, 40).
						GraphicsExtension.DrawSquare(g, rect.X + points[s, t].X * rect.Width, rect.Y + points[s, t].Y * rect.Height, Brushes.White);
					}
				}
			}
		}

		public void ClearImage()
		{
			Utility.DisposeImage(ref srcImg);

			this.Invalidate();
		}

		/// <summary>
		/// Discards only dstImg, so the filter is applied again to the cached srcImg on the next
		/// paint.
		/// </summary>
		public void RefreshFilter()
		{
			try
			{
				Utility.DisposeImage(ref dstImg);

				this.Invalidate();
			}
			catch (Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
		}
		
		private void MeshWarpControl_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			this.Cursor = Cursors.Default;
			try
			{
				if (srcImg != null && filter != null)
				{
					if (e.Button == System.Windows.Forms.MouseButtons.Left)
					{
						PointF[,] points = filter.Points;

						int sCnt = info.Int1, tCnt = info.Int2;
						// The first point in s-then-t order whose box of plus or minus 5 pixels
						// contains the cursor is picked; capturing the mouse keeps moves and the
						// release coming even outside the control.
						for (int s = 0; s < sCnt; s++)
                        {
							for (int t = 0; t < tCnt; t++)
							{
								float x = rect.X + points[s, t].X * rect.Width;
								float y = rect.Y + points[s, t].Y * rect.Height;
								if (e.X >= x - 5 && e.X <= x + 5 && e.Y >= y - 5 && e.Y <= y + 5)
								{
									ix = s;
									iy = t;

									tracking = true;
									this.Capture = true;
									return;
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
			// Reached on any other button, a miss or an exception, and ends any drag.
			tracking = false;
			this.Capture = false;
		}

		private void MeshWarpControl_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			try
			{
				if (srcImg != null && filter != null)
				{
					if (tracking)
					{
						// Converts the cursor back to normalized coordinates with no clamping, so
						// dragging past the image gives values outside 0..1; only the overlay is
						// repainted because dstImg is kept.
						filter.SetPointF(ix, iy, (e.X - rect.X)/rect.Width, (e.Y - rect.Y)/rect.Height);
						this.Invalidate();
					}
					else
                    {
						PointF[,] points = filter.Points;

						int sCnt = info.Int1, tCnt = info.Int2;
						for (int s = 0; s < sCnt; s++)
						{
							for (int t = 0; t < tCnt; t++)
							{
								float x = rect.X + points[s, t].X * rect.Width;
								float y = rect.Y + points[s, t].Y * rect.Height;
								if (e.X >= x - 5 && e.X <= x + 5 && e.Y >= y - 5 && e.Y <= y + 5)
								{
									this.Cursor = Cursors.Hand;
									return;
								}
							}
						}
						this.Cursor = Cursors.Default;
					}
				}
			}
			catch (Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
		}

		private void MeshWarpControl_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			try
			{
				if (srcImg != null && filter != null)
				{
					if (tracking)
					{
						// The release position is written once more before listeners are told
						// through ValueChanged.
						filter.SetPointF(ix, iy, (e.X - rect.X) / rect.Width, (e.Y - rect.Y) / rect.Height);

						Utility.RaiseEvent(this, ValueChanged);
					}
				}
			}
			catch (Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
			// Tracking, capture and cursor are reset whether or not a drag was active or an error
			// occurred.
			tracking = false;
			this.Capture = false;
			this.Cursor = Cursors.Default;
		}
	}
}
