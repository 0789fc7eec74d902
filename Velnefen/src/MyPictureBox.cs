/*
 * Draws a document's layers and optional grid, and converts points between screen and document
 * coordinates. Location and Size give the visible rectangle, while VirtualLocation and VirtualSize
 * give the scaled document's origin and extent. That origin is what Offset, ScaleOffset and
 * SnapToGrid subtract. Paint draws the layers through the document, then the grid (DrawGrid1 at
 * normal zoom, DrawGrid2 otherwise), then the navigator.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using RenleZa;
namespace Velnefen
{
    public partial class MyPictureBox
    {
        private LayerBackGround layerBackGround = new LayerBackGround();

        private Document doc;
        private Workspace workspace;
        private bool visible;
        private Point location;
        private Size size;

        private Size virtualSize;
        private Point virtualLocation;

        /// <summary>
        /// Passed to the document and the navigator on each Paint, and stays set until a Paint with
        /// drawFloatingLayer true clears it.
        /// </summary>
        public bool updateLayers = false;

		public MyPictureBox(Workspace workspace)
		{
			this.workspace = workspace;
		}

		public Document Doc
		{
			get { return doc; }
			set { doc = value; }
        }
        public bool Visible
        {
            get { return visible; }
            set { visible = value; }
        }
        public Point Location
        {
            get { return location; }
            set { location = value; }
        }
        public Size Size
        {
            get { return size; }
            set { size = value; }
        }
        public Rectangle ClientRectangle
        {
            get { return new Rectangle(location, size); }
        }
        public Size VirtualSize
        {
            get { return virtualSize; }
            set { virtualSize = value; }
        }
        public Point VirtualLocation
        {
            get { return virtualLocation; }
            set {
                // Moving the view also refreshes the document form's rulers, but only once a
                // document is attached.
                virtualLocation = value;
                if (doc != null)
                    doc.form.SetRulers();
            }
        }
        #region Paint
        public void Paint(Graphics g, bool drawFloatingLayer)
        {
            // exit if current document is null
            if (doc == null)
                return;

            try
            {
                Rectangle rc = this.ClientRectangle;

                // draw document layers
                // NOTE: the only reason workspace is passed as param is to be able to specify its client
                // region as drawing boundaries
                doc.DrawLayers(g, workspace.ClientRectangle, rc, new Rectangle(this.virtualLocation, this.VirtualSize), this.virtualLocation,
                    doc.Scale, false, false, false, true, updateLayers, true, true);

                if (DrawGrid)
                {
                    // find origin
                    int xOrigin = Math.Min(virtualLocation.X, rc.X);
                    int yOrigin = Math.Min(virtualLocation.Y, rc.Y);

                    // Grid lines span the whole virtual size, not just the visible rectangle.
                    int w = this.VirtualSize.Width;
                    int h = this.VirtualSize.Height;

                    // Scale is a percentage, so 150 gives a factor of 1.5 screen pixels per grid
                    // unit.
                    double f = doc.Scale / 100.0;
                    
                    if (doc.zoomNormal)
                        DrawGrid1(g, xOrigin, yOrigin, w, h, f);
                    else
                        DrawGrid2(g, rc, xOrigin, yOrigin, f);
                }

                // When the document has cleared RefreshNavigator, this Paint skips the navigator
                // and sets the flag back, so exactly one navigator repaint is skipped.
                if (doc.RefreshNavigator)
                {
                    doc.form.navigator.RePaint(this.updateLayers);
                }
                else
                    doc.RefreshNavigator = true;
            }
            catch (Exception ex)
            {
                // Drawing errors are shown instead of thrown, and the updateLayers reset below
                // still runs afterwards.
                MyMsgBox.ErrorBoxDev(ex);
            }
            if (drawFloatingLayer)
                updateLayers = false;
        }
        #endregion
        private bool DrawGrid
        {
            get
            {
                // Because Scale is a percentage, the check asks for a cell of at least five screen
                // pixels: gridSize 10 draws at Scale 50 (500) but not at 40 (400).
                return doc != null &&
                    doc.grid &&
                    doc.gridSize * doc.Scale >= 500;    // don't draw if grid is so small to make the grid appear as a field of solid pixels
            }
        }
        #region DrawGrid1
		private void DrawGrid1(Graphics g, float x, float y, float w, float h, double f)
		{
			if (DrawGrid)
			{
				//Disable smoothing
				g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
				//Reset transform and clipping
				g.ResetTransform();
				g.ResetClip();

				Pen p = new Pen(doc.gridColor, 1);
				p.DashStyle = doc.gridDashStyle;

				for (int i = 0; i < w / f / doc.gridSize; i++)
				{
					float xNew = x + 1f + (int)(i * doc.gridSize * f);
					g.DrawLine(p, xNew, y, xNew, y + h);
				}

				for (int i = 0; i < h / f / doc.gridSize; i++)
				{
					float yNew = y + 1f + (int)(i * doc.gridSize * f);
					g.DrawLine(p, x, yNew, x + w, yNew);
				}

				p.Dispose();
			}
        }
        #endregion
        #region DrawGrid2
        private void DrawGrid2(Graphics g, Rectangle rc, float x, float y, double f)
        {
            if (DrawGrid)
            {
                //Disable smoothing
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
                //Reset transform and clipping
                g.ResetTransform();
                g.ResetClip();

                Pen p = new Pen(doc.gridColor, 1);
                // Lines are placed from rc's origin rather than the x and y passed in, which are
                // overwritten here, and start one grid step in because i begins at 1.
                for (int i = 1; i < rc.Width / f; i++)
                {
                    x = rc.X + 1 + (int)(i * doc.gridSize * f);
                    g.DrawLine(p, x, rc.Y, x, rc.Y + rc.Height);
                }
                for (int i = 1; i < rc.Height / f; i++)
                {
                    y = rc.Y + 1 + (int)(i * doc.gridSize * f);
                    g.DrawLine(p, rc.X, y, rc.X + rc.Width, y);
                }
                p.Dispose();
            }
        }
        #endregion
        #region Offset
        public PointF Offset(PointF p)
        {
            return Offset(p.X, p.Y);
        }
        public PointF Offset(float x, float y)
        {
            // Only the view origin is subtracted, so the result stays in screen pixels measured
            // from the document's top-left corner.
            return new PointF(x - virtualLocation.X, y - virtualLocation.Y);
        }
        public Point Offset(Point p)
        {
            return Offset(p.X, p.Y);
        }
        public Point Offset(int x, int y)
        {
            return new Point(x - virtualLocation.X, y - virtualLocation.Y);
        }
        #endregion
        #region ScaleOffset
        public Point ScaleOffset(Point p)
        {
            return ScaleOffset(p.X, p.Y);
        }

        public Point ScaleOffset(int x, int y)
        {
            int offsetX = x - virtualLocation.X;
            int offsetY = y - virtualLocation.Y;

            // Dividing by the percentage turns screen pixels into document units, and Math.Floor
            // rounds toward negative infinity: at Scale 200 an offset of 51 becomes 25 and -3
            // becomes -2. Without a document or at 100 the offset is returned unscaled.
            if (doc != null && doc.Scale != 100.0f)
            {
                float f1 = (offsetX * 100.0f) / doc.Scale;
                float f2 = (offsetY * 100.0f) / doc.Scale;

                offsetX = (int)Math.Floor(f1);
                offsetY = (int)Math.Floor(f2);
            }

            return new Point(offsetX, offsetY);
        }
        #endregion

        public Point SnapToGrid(int x, int y)
        {
            // With snapping off the cell is one document unit, so the check below only lets
            // snapping to whole units happen when zoomed past 100.
            int gridSize = 1;
            if (doc.snapToGrid)
            {
                gridSize = doc.gridSize;
            }

            // doc is read without a null check, so a document must be attached. A cell of one
            // screen pixel or less leaves the point unchanged.
            if (gridSize * doc.Scale <= 100)
                return new Point(x, y);

            int offsetX = x - virtualLocation.X;
            int offsetY = y - virtualLocation.Y;

            // Cell size in screen pixels: gridSize 10 at Scale 150 gives 15.
            float scaleAdjusted = (gridSize * doc.Scale) / 100;
            for (int i = 0; i < (this.virtualSize.Width / scaleAdjusted); i++)
            {
                // Bounds are inclusive, so a point on a shared edge goes to the lower cell. With a
                // cell of 15, offset 37 falls in cell 2 and snaps to 30 plus virtualLocation.X,
                // the cell's top-left corner in screen coordinates.
                if (offsetX >= i * scaleAdjusted && offsetX <= (i + 1) * scaleAdjusted)
                {
                    for (int j = 0; j < (this.virtualSize.Height / scaleAdjusted); j++)
                    {
                        if (offsetY >= j * scaleAdjusted && offsetY <= (j + 1) * scaleAdjusted)
                        {
                            offsetX = (int)Math.Floor(i * scaleAdjusted) + virtualLocation.X;
                            offsetY = (int)Math.Floor(j * scaleAdjusted) + virtualLocation.Y;
                            return new Point(offsetX, offsetY);
                        }
                    }
                }
            }
            // Points above or left of the virtual origin, or beyond VirtualSize, come back
            // unchanged.
            return new Point(x, y);
        }
    }
}
