using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Xml;
using RenleZa;

namespace Velnefen
{
    /// <summary>
    /// One entry of a document's layer stack. The node holds what is drawn where: the layer it
    /// shows (found by LayerID in the document's layer table), its name, group, visibility and
    /// opacity, and for vector layers the selection rectangle, angle and outline. Visibility,
    /// opacity and geometry live in a FrameLayer: frameLayer for a still image, and one per frame
    /// while the document is an animation. selection0 is in document pixels; selection is the
    /// same rectangle at the current zoom (Scale percent).
    /// </summary>
    public class LayerNode
    {
        public Document doc;
        public string ID = Guid.NewGuid().ToString();
        private string layerID;
        public string Name = "";
        public bool Expanded;
        public int InGroup = -1;
        public string GroupID = "";

        public FrameLayer frameLayer;
        private List<FrameLayer> frameLayers = new List<FrameLayer>();
        public VectorData orgVectorData;

        public ShapeType shapeType = ShapeType.None;
        public bool selected;
        public bool invertSelection;
        public bool showBackground;
        public bool showText;
        public bool showTextArt;
        public EffectType showEffect = EffectType.Shape;
        public InterpolationMode interpolationMode = InterpolationMode.HighQualityBicubic;
        public List<PointF> lasso0;
        public GraphicsPath orgMagicWand0;

        public bool shadow;
        public bool shadowdrawn;
        public float shadowX = 5;
        public float shadowY = 5;
        public Brush shadowBrush = new SolidBrush(Color.FromArgb(128, 0, 0, 0));
        public Pen lightGrayPen = new Pen(Color.LightGray, 1);

        private float scale = 100;
        private bool disposed;

        public LayerNode(Document doc, string layerID, string name, bool expanded, int inGroup, bool visible, int opacity)
        {
            this.doc = doc;
            this.layerID = layerID;
            Name = name;
            Expanded = expanded;
            InGroup = inGroup;
            frameLayer = new FrameLayer(doc, visible, opacity);
            if (doc != null)
            {
                scale = doc.Scale;
            }
        }

        /// <summary>
        /// A new node for layerID with every setting of aNode, frames and outline copied.
        /// </summary>
        public LayerNode(Document doc, string layerID, LayerNode aNode)
        {
            this.doc = doc;
            this.layerID = layerID;
            Copy(aNode);
        }

        private void Copy(LayerNode aNode)
        {
            Name = aNode.Name;
            Expanded = aNode.Expanded;
            InGroup = aNode.InGroup;
            GroupID = aNode.GroupID;
            frameLayer = aNode.frameLayer.Clone();
            for (int i = 0; i < aNode.frameLayers.Count; i++)
            {
                frameLayers.Add(aNode.frameLayers[i] == null ? null : aNode.frameLayers[i].Clone());
            }
            orgVectorData = (aNode.orgVectorData == null) ? null : aNode.orgVectorData.Clone();
            shapeType = aNode.shapeType;
            selected = aNode.selected;
            invertSelection = aNode.invertSelection;
            showBackground = aNode.showBackground;
            showText = aNode.showText;
            showTextArt = aNode.showTextArt;
            showEffect = aNode.showEffect;
            interpolationMode = aNode.interpolationMode;
            lasso0 = (aNode.lasso0 == null) ? null : new List<PointF>(aNode.lasso0);
            orgMagicWand0 = (aNode.orgMagicWand0 == null) ? null : (GraphicsPath)aNode.orgMagicWand0.Clone();
            shadow = aNode.shadow;
            shadowX = aNode.shadowX;
            shadowY = aNode.shadowY;
            scale = aNode.scale;
        }

        /// <summary>
        /// An exact copy, same node ID and layer, as kept by the undo history.
        /// </summary>
        public LayerNode Clone()
        {
            LayerNode node = new LayerNode(doc, layerID, this);
            node.ID = ID;
            return node;
        }

        /// <summary>
        /// A copy that belongs to aDoc and shows the layer aLayerID.
        /// </summary>
        public LayerNode Clone(Document aDoc, string aLayerID)
        {
            return new LayerNode(aDoc, aLayerID, this);
        }

        #region Layer

        public string LayerID
        {
            get { return layerID; }
            set { layerID = value; }
        }

        /// <summary>
        /// The layer is looked up in the document's layer table each time, so a node copied into a
        /// history step follows the table the document shares with it.
        /// </summary>
        public Layer Layer
        {
            get
            {
                if (doc == null || doc.lm == null)
                {
                    return null;
                }
                return doc.lm.GetLayer(layerID);
            }
        }

        public bool IsGroup
        {
            get { Layer layer = Layer; return layer != null && layer.IsGroup; }
        }

        public bool IsRaster
        {
            get { Layer layer = Layer; return layer != null && layer.IsRaster; }
        }

        public bool IsVector
        {
            get { Layer layer = Layer; return layer != null && layer.IsVector; }
        }

        public bool Disposed
        {
            get { return disposed; }
        }

        #endregion

        #region Frames

        /// <summary>
        /// The frame data in use: the current animation frame, or frameLayer for a still image.
        /// </summary>
        private FrameLayer Current
        {
            get
            {
                if (doc != null && doc.IsAnimation && doc.fm.FrameCount > 0 && doc.fm.AnimationIndex >= 0)
                {
                    return frames(doc.fm.AnimationIndex);
                }
                return frameLayer;
            }
        }

        /// <summary>
        /// The data of frame index. Frames not set yet start as a copy of frameLayer.
        /// </summary>
        public FrameLayer frames(int index)
        {
            if (index < 0)
            {
                return frameLayer;
            }
            while (frameLayers.Count <= index)
            {
                frameLayers.Add(null);
            }
            if (frameLayers[index] == null)
            {
                frameLayers[index] = frameLayer.Clone();
            }
            return frameLayers[index];
        }

        public void frames(int index, FrameLayer aFrameLayer)
        {
            frames(index);
            frameLayers[index] = aFrameLayer;
        }

        /// <summary>
        /// Gives a node added to an animation the state of the current frame in every frame. It
        /// is shown in the current frame, and in the others only with visibleInFrames.
        /// </summary>
        public void InitFrameLayers(bool visibleInFrames)
        {
            if (doc == null || !doc.IsAnimation)
            {
                return;
            }
            FrameLayer current = Current.Clone();
            for (int i = 0; i < doc.fm.FrameCount; i++)
            {
                FrameLayer aFrameLayer = current.Clone();
                aFrameLayer.Visible = visibleInFrames || i == doc.fm.AnimationIndex;
                frames(i, aFrameLayer);
            }
        }

        public void SwapFrames(int index1, int index2)
        {
            FrameLayer aFrameLayer = frames(index1);
            frameLayers[index1] = frames(index2);
            frameLayers[index2] = aFrameLayer;
        }

        public bool Visible
        {
            get { return Current.Visible; }
            set { Current.Visible = value; }
        }

        public int Opacity
        {
            get { return Current.Opacity; }
            set { Current.Opacity = value; }
        }

        public VectorData VectorData
        {
            get
            {
                FrameLayer aFrameLayer = Current;
                if (aFrameLayer.vectorData == null)
                {
                    aFrameLayer.vectorData = new VectorData(doc);
                }
                return aFrameLayer.vectorData;
            }
        }

        #endregion

        #region Selection

        public RectangleF selection0
        {
            get { return VectorData.selection0; }
            set { VectorData.selection0 = value; }
        }

        /// <summary>
        /// selection0 at the current zoom.
        /// </summary>
        public RectangleF selection
        {
            get
            {
                RectangleF rect = selection0;
                return new RectangleF(rect.X * scale / 100f, rect.Y * scale / 100f, rect.Width * scale / 100f, rect.Height * scale / 100f);
            }
        }

        public float Scale
        {
            get { return scale; }
            set
            {
                scale = value;
                UpdateSelection(false);
            }
        }

        public float Angle
        {
            get { return VectorData.angle; }
            set { VectorData.angle = value; }
        }

        public Polygon polygon
        {
            get { return VectorData.polygon; }
            set { VectorData.polygon = value; }
        }

        public SymmetricShape symmetricShape
        {
            get { return VectorData.symmetricShape; }
            set { VectorData.symmetricShape = value; }
        }

        public PointF CenterRotation
        {
            get
            {
                RectangleF rect = selection;
                return new PointF(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);
            }
        }

        public bool ValidSelection
        {
            get { return selection0.Width > 0 && selection0.Height > 0; }
        }

        /// <summary>
        /// Sets the selection. isSelection says rect is at the current zoom (selection) rather
        /// than in document pixels (selection0).
        /// </summary>
        public void UpdateSelection(RectangleF rect, bool isSelection)
        {
            if (isSelection)
            {
                rect = new RectangleF(rect.X * 100f / scale, rect.Y * 100f / scale, rect.Width * 100f / scale, rect.Height * 100f / scale);
            }
            selection0 = rect;
            UpdateSelection(false);
        }

        /// <summary>
        /// Moves the selection to x, y and keeps its size.
        /// </summary>
        public void UpdateSelection(bool isSelection, float x, float y)
        {
            RectangleF rect = isSelection ? selection : selection0;
            UpdateSelection(new RectangleF(x, y, rect.Width, rect.Height), isSelection);
        }

        /// <summary>
        /// Fits the outline to the selection after selection0 or the zoom changed. With
        /// fromSelection, the selection is taken from the polygon's bounds instead.
        /// </summary>
        public void UpdateSelection(bool fromSelection)
        {
            if (fromSelection && polygon != null)
            {
                UpdateSelection(polygon.Bounds, true);
                return;
            }
            RectangleF rect = selection;
            if (rect.Width <= 0 || rect.Height <= 0)
            {
                return;
            }
            if (polygon != null)
            {
                polygon.MoveResize(rect);
            }
            if (symmetricShape != null)
            {
                symmetricShape.MoveResize(rect);
            }
        }

        public void SelectAll()
        {
            if (doc == null)
            {
                return;
            }
            shapeType = ShapeType.Rectangle;
            polygon = null;
            symmetricShape = null;
            lasso0 = null;
            Angle = 0;
            invertSelection = false;
            selected = true;
            UpdateSelection(new RectangleF(0, 0, doc.Width, doc.Height), false);
        }

        /// <summary>
        /// Turns the selection so its top points at x, y (at the current zoom).
        /// </summary>
        public void SetAngle(float x, float y)
        {
            PointF center = CenterRotation;
            float angle = (float)(Math.Atan2(y - center.Y, x - center.X) * 180.0 / Math.PI) + 90f;
            if (angle < 0)
            {
                angle += 360f;
            }
            Angle = angle;
        }

        public void RotatePolygon()
        {
            if (polygon != null)
            {
                polygon.Rotate(Angle);
            }
        }

        public void RotateSymmetricShape()
        {
            if (symmetricShape != null)
            {
                symmetricShape.Angle = Angle;
            }
        }

        /// <summary>
        /// Takes the selection from the outline points after they were turned or edited.
        /// </summary>
        public void GetPolygonBounds()
        {
            if (polygon != null)
            {
                UpdateSelection(polygon.Bounds, true);
            }
            else if (symmetricShape != null)
            {
                UpdateSelection(symmetricShape.Bounds, true);
            }
        }

        /// <summary>
        /// Moves selection0's top-left to the nearest point of the document grid.
        /// </summary>
        public void SnapToGrid()
        {
            if (doc == null || doc.gridSize <= 0)
            {
                return;
            }
            RectangleF rect = selection0;
            rect.X = (float)Math.Round(rect.X / doc.gridSize) * doc.gridSize;
            rect.Y = (float)Math.Round(rect.Y / doc.gridSize) * doc.gridSize;
            selection0 = rect;
        }

        /// <summary>
        /// Moves the lasso points; isSelection0 says dx, dy are document pixels, otherwise they
        /// are at the current zoom.
        /// </summary>
        public void LassoMove(bool isSelection0, float dx, float dy)
        {
            if (lasso0 == null)
            {
                return;
            }
            if (!isSelection0)
            {
                dx = dx * 100f / scale;
                dy = dy * 100f / scale;
            }
            for (int i = 0; i < lasso0.Count; i++)
            {
                lasso0[i] = new PointF(lasso0[i].X + dx, lasso0[i].Y + dy);
            }
        }

        /// <summary>
        /// Stretches the lasso points from the current selection into rect.
        /// </summary>
        public void LassoScale(bool isSelection0, RectangleF rect)
        {
            if (lasso0 == null)
            {
                return;
            }
            if (!isSelection0)
            {
                rect = new RectangleF(rect.X * 100f / scale, rect.Y * 100f / scale, rect.Width * 100f / scale, rect.Height * 100f / scale);
            }
            RectangleF org = selection0;
            if (org.Width == 0 || org.Height == 0)
            {
                return;
            }
            for (int i = 0; i < lasso0.Count; i++)
            {
                lasso0[i] = new PointF(rect.X + (lasso0[i].X - org.X) * rect.Width / org.Width, rect.Y + (lasso0[i].Y - org.Y) * rect.Height / org.Height);
            }
        }

        /// <summary>
        /// Puts back the geometry saved in orgVectorData.
        /// </summary>
        public void Restore()
        {
            if (orgVectorData == null)
            {
                return;
            }
            Current.vectorData = orgVectorData.Clone();
            UpdateSelection(false);
        }

        #endregion

        #region Shape

        public bool Curve
        {
            get
            {
                if (polygon != null)
                {
                    return polygon.Curve;
                }
                return symmetricShape != null && symmetricShape.Curve;
            }
        }

        public bool IsPolygon()
        {
            return polygon != null && symmetricShape == null;
        }

        public bool IsPath()
        {
            return shapeType == ShapeType.Path;
        }

        public bool IsSymmetricShape()
        {
            return symmetricShape != null;
        }

        public bool IsClosedFigure()
        {
            return polygon == null || polygon.Closed;
        }

        /// <summary>
        /// True while the paint bucket is the tool in use, so the filter applied to this
        /// selection is a PaintBucket.
        /// </summary>
        public bool IsPaintBucket
        {
            get { return doc != null && doc.form != null && doc.form.tool == EffectType.PaintBucket; }
        }

        public bool TextEllipse
        {
            get { return showText && shapeType == ShapeType.Ellipse; }
        }

        public bool TextPath
        {
            get { return showText && IsPolygon() && !polygon.Closed; }
        }

        public bool TextBezier
        {
            get { return showText && IsPolygon() && polygon.Closed && polygon.Bezier; }
        }

        public bool TextSpiral
        {
            get { return showText && shapeType == ShapeType.Spiral; }
        }

        public SmoothingMode GetSmoothingMode()
        {
            if (shapeType == ShapeType.Rectangle && Angle % 90 == 0 && !Curve)
            {
                return SmoothingMode.None;
            }
            return SmoothingMode.AntiAlias;
        }

        /// <summary>
        /// The outline of the selection in document pixels, turned by Angle. Polygon and symmetric
        /// shape points already hold their turn.
        /// </summary>
        public GraphicsPath GetGraphicsPath()
        {
            RectangleF rect = selection0;
            if (rect.Width <= 0 || rect.Height <= 0)
            {
                return null;
            }
            GraphicsPath path;
            if (polygon != null)
            {
                return GetGraphicsPath(polygon.ScalePoints(rect), rect);
            }
            if (symmetricShape != null)
            {
                return GetGraphicsPath(symmetricShape.ScalePoints(rect), rect);
            }
            if (shapeType == ShapeType.Lasso && lasso0 != null && lasso0.Count > 2)
            {
                path = new GraphicsPath();
                path.AddPolygon(lasso0.ToArray());
            }
            else
            {
                path = GetShapePath(rect);
            }
            if (Angle != 0)
            {
                using (Matrix m = new Matrix())
                {
                    m.RotateAt(Angle, new PointF(rect.X + rect.Width / 2, rect.Y + rect.Height / 2));
                    path.Transform(m);
                }
            }
            return path;
        }

        /// <summary>
        /// A path through points, with the polygon's curve and bezier rules when there is one. No
        /// points gives the selection shape in rect.
        /// </summary>
        public GraphicsPath GetGraphicsPath(PointF[] points, RectangleF rect)
        {
            if (points == null || points.Length < 2)
            {
                return GetShapePath(rect);
            }
            if (polygon != null && polygon.points != null && polygon.points.Length == points.Length)
            {
                return polygon.GetGraphicsPath(points);
            }
            GraphicsPath path = new GraphicsPath();
            if (Curve)
            {
                path.AddClosedCurve(points);
            }
            else
            {
                path.AddPolygon(points);
            }
            return path;
        }

        /// <summary>
        /// The unturned shape of shapeType in rect.
        /// </summary>
        private GraphicsPath GetShapePath(RectangleF rect)
        {
            GraphicsPath path = null;
            Layer layer = Layer;
            if (shapeType == ShapeType.Text && layer != null && layer.textTool != null)
            {
                path = layer.textTool.GetGraphicsPath(rect);
            }
            else if (shapeType == ShapeType.MagicWand && orgMagicWand0 != null)
            {
                path = (GraphicsPath)orgMagicWand0.Clone();
                FitGraphicsPath(path, rect);
            }
            else if (shapeType == ShapeType.Ellipse)
            {
                path = new GraphicsPath();
                path.AddEllipse(rect);
            }
            else if (shapeType != ShapeType.None && shapeType != ShapeType.Rectangle && shapeType != ShapeType.Lasso)
            {
                path = ShapeProvider.GetGraphicsPath(shapeType, rect, 0, Curve);
            }
            if (path == null)
            {
                path = new GraphicsPath();
                path.AddRectangle(rect);
            }
            return path;
        }

        /// <summary>
        /// Scales and moves path so its bounds fill rect.
        /// </summary>
        public static void FitGraphicsPath(GraphicsPath path, RectangleF rect)
        {
            RectangleF bounds = path.GetBounds();
            if (bounds.Width == 0 || bounds.Height == 0)
            {
                return;
            }
            using (Matrix m = new Matrix())
            {
                m.Translate(rect.X, rect.Y);
                m.Scale(rect.Width / bounds.Width, rect.Height / bounds.Height);
                m.Translate(-bounds.X, -bounds.Y);
                path.Transform(m);
            }
        }

        #endregion

        #region Drawing

        /// <summary>
        /// Draws the vector content (floating image, background effect with its shadow, text) at
        /// rect in the coordinates of g, turned by Angle about rect's centre.
        /// </summary>
        private void DrawContent(Graphics g, RectangleF rect, int opacity, bool drawImage)
        {
            Layer layer = Layer;
            if (layer == null || rect.Width <= 0 || rect.Height <= 0)
            {
                return;
            }
            GraphicsState state = g.Save();
            try
            {
                g.SmoothingMode = GetSmoothingMode();
                g.InterpolationMode = interpolationMode;
                if (Angle != 0 && polygon == null && symmetricShape == null)
                {
                    Matrix m = g.Transform;
                    m.RotateAt(Angle, new PointF(rect.X + rect.Width / 2, rect.Y + rect.Height / 2));
                    g.Transform = m;
                }
                if (drawImage && layer.floatingImg != null)
                {
                    Bitmap img = layer.floatingImg;
                    using (ImageAttributes attr = MyGraphics.GetImageAttributes(opacity))
                    {
                        g.DrawImage(img, new Rectangle((int)rect.X, (int)rect.Y, (int)Math.Round(rect.Width), (int)Math.Round(rect.Height)), 0, 0, img.Width, img.Height, GraphicsUnit.Pixel, attr);
                    }
                }
                if (showBackground || showText)
                {
                    // The layer's effects draw at the opacity of this node (and frame).
                    layer.SetOpacity(opacity);
                    using (GraphicsPath path = GetContentPath(rect))
                    {
                        if (showBackground)
                        {
                            IFilter filter = layer.GetFilter(showEffect);
                            if (filter != null)
                            {
                                if (shadow)
                                {
                                    g.TranslateTransform(shadowX, shadowY);
                                    g.FillPath(shadowBrush, path);
                                    g.TranslateTransform(-shadowX, -shadowY);
                                }
                                Region clip = g.Clip;
                                MyGraphics.SetClip(g, path);
                                filter.Draw(g, rect, path, Angle);
                                g.Clip = clip;
                            }
                        }
                        if (showText && layer.textTool != null)
                        {
                            layer.textTool.Draw(g, rect, path, IsClosedFigure());
                        }
                    }
                }
            }
            catch (Exception e)
            {
                MyMessageBox.ErrorBoxDev(e);
            }
            g.Restore(state);
        }

        /// <summary>
        /// The outline in rect, unturned (DrawContent turns the Graphics instead), except polygon
        /// and symmetric shape points that carry their own turn.
        /// </summary>
        private GraphicsPath GetContentPath(RectangleF rect)
        {
            if (polygon != null)
            {
                return GetGraphicsPath(polygon.ScalePoints(rect), rect);
            }
            if (symmetricShape != null)
            {
                return GetGraphicsPath(symmetricShape.ScalePoints(rect), rect);
            }
            if (shapeType == ShapeType.Lasso && lasso0 != null && lasso0.Count > 2)
            {
                GraphicsPath path = new GraphicsPath();
                path.AddPolygon(lasso0.ToArray());
                FitGraphicsPath(path, rect);
                return path;
            }
            return GetShapePath(rect);
        }

        /// <summary>
        /// Draws the node on the screen. rect0 is the selection in document pixels and rect the
        /// same at the zoom; for the workspace rect is shifted by virtualLocation, the navigator,
        /// full screen and frame views give rect in their own coordinates. committed is false for
        /// the floating node being edited, which is drawn even while hidden.
        /// </summary>
        public void DrawSelection(Graphics g, Rectangle workspaceRect, RectangleF rect0, RectangleF rect, bool updateLayers, PointF virtualLocation, float aScale, bool isNavigator, bool isFullScreen, bool isFrame, bool committed, bool useTiles, bool useOpacity)
        {
            if (IsRaster || IsGroup || rect0.Width <= 0 || rect0.Height <= 0 || (committed && !Visible))
            {
                return;
            }
            if (!(isNavigator || isFullScreen || isFrame))
            {
                rect.Offset(virtualLocation.X, virtualLocation.Y);
            }
            int opacity = useOpacity ? Opacity : 100;
            Layer layer = Layer;
            GraphicsState state = g.Save();
            try
            {
                if (layer.floatingImg != null)
                {
                    if (Angle != 0)
                    {
                        Matrix m = g.Transform;
                        m.RotateAt(Angle, new PointF(rect.X + rect.Width / 2, rect.Y + rect.Height / 2));
                        g.Transform = m;
                    }
                    layer.DrawFloatingImage(g, workspaceRect, Utility.GetIntRectangle(rect), aScale, opacity, useOpacity, isNavigator, useTiles, this);
                    g.Restore(state);
                    state = g.Save();
                }
                // Effects and text are drawn in document pixels and scaled to the view.
                g.TranslateTransform(rect.X, rect.Y);
                g.ScaleTransform(rect.Width / rect0.Width, rect.Height / rect0.Height);
                g.TranslateTransform(-rect0.X, -rect0.Y);
                DrawContent(g, rect0, opacity, false);
                // The outline of the selection being edited, in the workspace only.
                if (!committed && selected && !(isNavigator || isFullScreen || isFrame))
                {
                    using (GraphicsPath path = GetGraphicsPath())
                    using (Pen pen = new Pen(Color.White, 0))
                    {
                        g.SmoothingMode = SmoothingMode.None;
                        g.DrawPath(pen, path);
                        pen.Color = Color.Black;
                        pen.DashStyle = DashStyle.Dash;
                        g.DrawPath(pen, path);
                    }
                }
            }
            catch (Exception e)
            {
                MyMessageBox.ErrorBoxDev(e);
            }
            g.Restore(state);
        }

        /// <summary>
        /// Returns a new bitmap: bm with this node drawn over it at its opacity. A raster node
        /// draws its image at 0,0; a vector node its content at selection0. A group gives null.
        /// </summary>
        public Bitmap Commit(Bitmap bm)
        {
            Layer layer = Layer;
            if (bm == null || layer == null || layer.IsGroup)
            {
                return null;
            }
            Bitmap result = MyImage.Clone(bm);
            result.SetResolution(bm.HorizontalResolution, bm.VerticalResolution);
            using (Graphics g = Graphics.FromImage(result))
            {
                if (layer.IsRaster)
                {
                    Bitmap img = layer.rasterImg;
                    if (img != null)
                    {
                        using (ImageAttributes attr = MyGraphics.GetImageAttributes(Opacity))
                        {
                            g.DrawImage(img, new Rectangle(0, 0, img.Width, img.Height), 0, 0, img.Width, img.Height, GraphicsUnit.Pixel, attr);
                        }
                    }
                }
                else
                {
                    DrawContent(g, selection0, Opacity, true);
                }
            }
            return result;
        }

        /// <summary>
        /// Renders the vector content into a new bitmap bm just large enough for the turned
        /// selection, and returns where that bitmap lies in the document.
        /// </summary>
        public Rectangle ConvertVectorToFloatingImage(ref Bitmap bm, float horizontalResolution, float verticalResolution)
        {
            RectangleF rect0 = selection0;
            RectangleF bounds = rect0;
            using (GraphicsPath path = new GraphicsPath())
            {
                path.AddRectangle(rect0);
                if (Angle != 0)
                {
                    using (Matrix m = new Matrix())
                    {
                        m.RotateAt(Angle, new PointF(rect0.X + rect0.Width / 2, rect0.Y + rect0.Height / 2));
                        path.Transform(m);
                    }
                }
                bounds = path.GetBounds();
            }
            Rectangle rect = new Rectangle((int)Math.Floor(bounds.X), (int)Math.Floor(bounds.Y), Math.Max(1, (int)Math.Ceiling(bounds.Width)), Math.Max(1, (int)Math.Ceiling(bounds.Height)));
            bm = MyImage.NewImage(rect.Width, rect.Height, horizontalResolution, verticalResolution);
            using (Graphics g = Graphics.FromImage(bm))
            {
                g.TranslateTransform(-rect.X, -rect.Y);
                DrawContent(g, rect0, Opacity, true);
            }
            return rect;
        }

        /// <summary>
        /// Cuts the pixels of this raster node that lie inside aNode's selection outline. The
        /// result is the outline's bounds inside the image, transparent outside the outline.
        /// </summary>
        public Bitmap CopyPixels(LayerNode aNode)
        {
            Layer layer = Layer;
            if (layer == null || layer.rasterImg == null || !aNode.ValidSelection)
            {
                return null;
            }
            Bitmap src = layer.rasterImg;
            using (GraphicsPath path = aNode.GetGraphicsPath())
            {
                if (path == null)
                {
                    return null;
                }
                RectangleF bounds = path.GetBounds();
                bounds.Intersect(new RectangleF(0, 0, src.Width, src.Height));
                Rectangle rect = Rectangle.Round(bounds);
                if (rect.Width <= 0 || rect.Height <= 0)
                {
                    return null;
                }
                Bitmap bm = MyImage.NewImage(rect.Width, rect.Height, src.HorizontalResolution, src.VerticalResolution);
                using (Graphics g = Graphics.FromImage(bm))
                {
                    g.TranslateTransform(-rect.X, -rect.Y);
                    g.SetClip(path);
                    g.DrawImage(src, new Rectangle(0, 0, src.Width, src.Height), 0, 0, src.Width, src.Height, GraphicsUnit.Pixel);
                }
                return bm;
            }
        }

        /// <summary>
        /// srcImg cut to selection0 (kept inside the image).
        /// </summary>
        public Bitmap CloneToSelection(Bitmap srcImg)
        {
            RectangleF rect = selection0;
            rect.Intersect(new RectangleF(0, 0, srcImg.Width, srcImg.Height));
            if (rect.Width < 1 || rect.Height < 1)
            {
                return (Bitmap)srcImg.Clone();
            }
            return MyImage.Clone(srcImg, rect);
        }

        /// <summary>
        /// Scales the node by aScale percent, as when the document is resized: the selection and
        /// the layer's effects grow or shrink together.
        /// </summary>
        public void ScaleFilter(float aScale)
        {
            RectangleF rect = selection0;
            float f = aScale / 100f;
            UpdateSelection(new RectangleF(rect.X * f, rect.Y * f, rect.Width * f, rect.Height * f), false);
            Layer layer = Layer;
            if (layer != null)
            {
                layer.ScaleFilter(aScale);
            }
        }

        /// <summary>
        /// After the content was rendered into a floating image, the node shows only that image.
        /// </summary>
        public void ResetLayer()
        {
            shapeType = ShapeType.Rectangle;
            showBackground = false;
            showText = false;
            showTextArt = false;
            invertSelection = false;
            shadow = false;
            polygon = null;
            symmetricShape = null;
            lasso0 = null;
            orgMagicWand0 = null;
        }

        #endregion

        /// <summary>
        /// True when aNode shows the same layer in the same place and way.
        /// </summary>
        public bool Equals(LayerNode aNode)
        {
            if (aNode == null)
            {
                return false;
            }
            return layerID == aNode.layerID && shapeType == aNode.shapeType && Visible == aNode.Visible && Opacity == aNode.Opacity
                && showBackground == aNode.showBackground && showText == aNode.showText && showTextArt == aNode.showTextArt && showEffect == aNode.showEffect
                && VectorData.Equals(aNode.VectorData);
        }

        #region IO

        /// <summary>
        /// Reads or writes the node and its layer as a Layer element of a .pas file. Saving
        /// returns the new element (the caller appends it); loading reads xmlNode into this node
        /// and aLayer. Layer pixels are kept in the element as PNG (base 64), except for the
        /// background (index -1), whose pixels are the PNG beside the .pas file.
        /// </summary>
        public XmlElement LayerNodeIO(bool save, Document aDoc, XmlDocument xmlDoc, XmlNode xmlNode, int index, Layer aLayer)
        {
            XmlElement element = null;
            try
            {
                element = save ? xmlDoc.CreateElement(string.Empty, "Layer", string.Empty) : (XmlElement)xmlNode;
                string type = aLayer.Type.ToString();
                string shape = shapeType.ToString();
                string effect = showEffect.ToString();
                bool visible = frameLayer.Visible;
                int opacity = frameLayer.Opacity;
                XML.SetString(save, xmlDoc, element, "Name", ref Name, "");
                XML.SetString(save, xmlDoc, element, "Type", ref type, "Vector");
                XML.SetBool(save, xmlDoc, element, "Visible", ref visible, true);
                XML.SetInt(save, xmlDoc, element, "Opacity", ref opacity, 100);
                XML.SetBool(save, xmlDoc, element, "Expanded", ref Expanded, false);
                XML.SetInt(save, xmlDoc, element, "InGroup", ref InGroup, -1);
                XML.SetString(save, xmlDoc, element, "ShapeType", ref shape, "None");
                XML.SetBool(save, xmlDoc, element, "ShowBackground", ref showBackground, false);
                XML.SetBool(save, xmlDoc, element, "ShowText", ref showText, false);
                XML.SetBool(save, xmlDoc, element, "ShowTextArt", ref showTextArt, false);
                XML.SetString(save, xmlDoc, element, "ShowEffect", ref effect, "Shape");
                if (!save)
                {
                    aLayer.Type = (LayerType)Enum.Parse(typeof(LayerType), type, true);
                    shapeType = (ShapeType)Enum.Parse(typeof(ShapeType), shape, true);
                    showEffect = (EffectType)Enum.Parse(typeof(EffectType), effect, true);
                    frameLayer.Visible = visible;
                    frameLayer.Opacity = opacity;
                    layerID = aLayer.ID;
                }
                // The geometry of the still image.
                XmlElement xe = save ? xmlDoc.CreateElement(string.Empty, "VectorData", string.Empty) : (XmlElement)element.SelectSingleNode("VectorData");
                if (save)
                {
                    element.AppendChild(xe);
                }
                if (xe != null)
                {
                    if (frameLayer.vectorData == null)
                    {
                        frameLayer.vectorData = new VectorData(aDoc);
                    }
                    frameLayer.vectorData.VectorDataIO(save, xmlDoc, xe);
                }
                // The frames of an animation.
                if (save)
                {
                    if (aDoc.IsAnimation)
                    {
                        xe = xmlDoc.CreateElement(string.Empty, "Frames", string.Empty);
                        element.AppendChild(xe);
                        for (int i = 0; i < aDoc.fm.FrameCount; i++)
                        {
                            frames(i).FrameLayerIO(true, aDoc, xmlDoc, xe);
                        }
                    }
                }
                else
                {
                    XmlNodeList xnList = element.SelectNodes("Frames/Frame");
                    for (int i = 0; i < xnList.Count; i++)
                    {
                        FrameLayer aFrameLayer = new FrameLayer(aDoc, true, 100);
                        aFrameLayer.FrameLayerIO(false, aDoc, xmlDoc, xnList[i]);
                        frames(i, aFrameLayer);
                    }
                }
                // Pixels.
                if (index == -1)
                {
                    if (!save)
                    {
                        string file = System.IO.Path.ChangeExtension(aDoc.Path, ".png");
                        if (File.Exists(file))
                        {
                            aLayer.rasterImg = MyImage.FromFile(file);
                        }
                    }
                }
                else
                {
                    Bitmap img = aLayer.rasterImg;
                    ImageIO(save, xmlDoc, element, "RasterImage", ref img);
                    if (!save && img != null)
                    {
                        aLayer.rasterImg = img;
                    }
                }
                Bitmap floating = aLayer.floatingImg;
                ImageIO(save, xmlDoc, element, "FloatingImage", ref floating);
                if (!save && floating != null)
                {
                    aLayer.floatingImg = floating;
                }
                // The text, the per-character filter of text art (with the text it edits) and the
                // pen.
                if (showText)
                {
                    aLayer.textTool.SetXML(save, xmlDoc, XML.GetElement(save, xmlDoc, element, "TextTool"));
                }
                if (showTextArt)
                {
                    xe = XML.GetElement(save, xmlDoc, element, "PerCharFilter");
                    string style = aLayer.perCharFilter.style;
                    XML.SetString(save, xmlDoc, xe, "Style", ref style, "Basic");
                    if (!save)
                    {
                        aLayer.perCharFilter = new PopArtLibrary.WordArtFilter(style);
                    }
                    XML.SetFilter(save, xmlDoc, xe, "Parameters", aLayer.perCharFilter);
                    if (aLayer.perCharFilter is PopArtLibrary.WordArtFilter)
                    {
                        ((PopArtLibrary.WordArtFilter)aLayer.perCharFilter).textTool.SetXML(save, xmlDoc, XML.GetElement(save, xmlDoc, xe, "TextTool"));
                    }
                }
                if (aLayer.IsVector)
                {
                    aLayer.brushPen.SetXML(save, xmlDoc, element, "Pen");
                }
            }
            catch (Exception e)
            {
                MyMessageBox.ErrorBoxDev(e);
            }
            return element;
        }

        private static void ImageIO(bool save, XmlDocument xmlDoc, XmlElement element, string name, ref Bitmap bm)
        {
            if (save)
            {
                if (bm != null)
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        bm.Save(ms, ImageFormat.Png);
                        XmlElement xe = xmlDoc.CreateElement(string.Empty, name, string.Empty);
                        xe.InnerText = Convert.ToBase64String(ms.ToArray());
                        element.AppendChild(xe);
                    }
                }
            }
            else
            {
                bm = null;
                XmlNode xn = element.SelectSingleNode(name);
                if (xn != null && xn.InnerText.Length > 0)
                {
                    using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(xn.InnerText)))
                    using (Bitmap bm1 = new Bitmap(ms))
                    {
                        bm = MyImage.Clone(bm1);
                    }
                }
            }
        }

        #endregion

        public void Dispose()
        {
            disposed = true;
            if (frameLayer != null)
            {
                frameLayer.Dispose();
            }
            for (int i = 0; i < frameLayers.Count; i++)
            {
                if (frameLayers[i] != null)
                {
                    frameLayers[i].Dispose();
                }
            }
            frameLayers.Clear();
            if (orgMagicWand0 != null)
            {
                orgMagicWand0.Dispose();
                orgMagicWand0 = null;
            }
        }
    }
}
