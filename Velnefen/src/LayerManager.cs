/*
 * Keeps the layer stack of one document: a background node, a fixed array of 5000 node slots above
 * it, and one floating node that holds the layer being edited. Slots are drawn from index 0
 * upward, so higher slots lie on top. A group is a node whose children sit in the slots just below
 * it and point back at its slot through InGroup, so every insert, move and delete also shifts
 * those indices. Nodes refer to their Layer by ID, and layers are registered in an ID-deduplicated
 * table before nodes use them. Edits happen on the floating node and are written back by Commit,
 * the merge methods or ApplyToBackground, which also record history; DrawLayers and GetFlatImage
 * walk the slots bottom to top.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using RenleZa;
using GraphingLibrary;
namespace Velnefen {
public class LayerManager {
    /// <summary>
    /// The floating node is built before the slot arrays exist; that works because
    /// CreateFloatingLayer only uses the layer table, which its field initializer has already made,
    /// and _node. Clone passes false because the copy takes its floating node from the source
    /// instead.
    /// </summary>
    public LayerManager(Document doc, bool createFloatingLayer) {
        this.doc = doc;
        if (createFloatingLayer) {
            CreateFloatingLayer();
        }
        // All three arrays share the fixed capacity of 5000 that New, Duplicate, GroupNew's
        // callers and Commit compare nodeCount against.
        nodes = new LayerNode[5000];
        expandedNodes = new LayerNode[5000];
        expandedIndices = new int[5000];
    }
    private FrameManager fm {
        get {
            return doc.fm;
        }
    }
    public Document doc;
    public List<Layer> layerTable = new List<Layer>();
    /// <summary>
    /// Slots in drawing order, bottom first. Only the first nodeCount entries are live;
    /// CleanUpNodeStack closes null holes and clears everything past nodeCount.
    /// </summary>
    public LayerNode[] nodes;
    /// <summary>
    /// Selected slot; -1 (FIRST_NODE) means the background node. RasterIndex and Recover reset it
    /// to -1 when it falls outside 0..nodeCount-1.
    /// </summary>
    public int nodeIndex = -1;
    public LayerNode bgNode;
    public int nodeCount;
    /// <summary>
    /// The floating node: a separate working node, not stored in any slot, that holds the state of
    /// whatever is being edited. The node and layer properties rebuild it whenever it is missing or
    /// disposed.
    /// </summary>
    private LayerNode _node;
    private string floatingLayerName = "Floating Layer";
    /// <summary>
    /// Copy of the raster target taken by BackupRasterImage; RestoreRasterImage and
    /// AddLayerAndRestore put it back.
    /// </summary>
    public Bitmap orgRasterImg;
    /// <summary>
    /// expandedNodes and expandedIndices are parallel lists built by UpdateExpandedLayers: the
    /// nodes shown as rows, and for each row the slot it occupies in nodes; expandedNodeCount gives
    /// how many entries are valid.
    /// </summary>
    public LayerNode[] expandedNodes;
    public int expandedNodeCount;
    public int[] expandedIndices;
    /// <summary>
    /// Default offset of a duplicated vector node, in document pixels. Duplicate may shrink or
    /// negate dupX and dupY to keep the copy on the canvas, and restores this magnitude on the next
    /// call.
    /// </summary>
    private const int DUP_X = 20;
    private const int DUP_Y = 20;
    private int dupX = DUP_X;
    private int dupY = DUP_Y;
    /// <summary>
    /// Manager-level copy of a selection rectangle; FloatingLayerFromHistory takes it from a
    /// restored node and Clone passes it to the copy.
    /// </summary>
    public RectangleF selection0;
    /// <summary>
    /// Drawn first by DrawLayers, into the whole client rectangle, before the background layer.
    /// </summary>
    LayerBackGround layerBackGround = new LayerBackGround();
    /// <summary>
    /// A node is usable only if the node and the Layer it resolves to both exist and are not
    /// disposed; Clone uses this to decide whether the floating node has to be rebuilt first.
    /// </summary>
    private bool ValidNode(LayerNode aNode) {
        if (aNode == null || aNode.Disposed || aNode.Layer == null || aNode.Layer.Disposed) {
            return false;
        }
        return true;
    }
    private bool ValidLayer(Layer aLayer) {
        if (aLayer == null || aLayer.Disposed) {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Unlike ValidNode, this checks a separately passed layer instead of the node's own, for the
    /// methods that attach a node's settings to another layer.
    /// </summary>
    private bool ValidNodeAndLayer(LayerNode aNode, Layer aLayer) {
        if (aNode == null || aNode.Disposed || aLayer == null || aLayer.Disposed) {
            return false;
        }
        return true;
    }
    /// <summary>
    /// An empty rectangle turns off the cropping branch, so each layer is either cloned or shared
    /// depending on cloneTable.
    /// </summary>
    public LayerManager Clone(Document aDoc, bool cloneTable) {
        return this.Clone(aDoc, cloneTable, new Rectangle(0, 0, 0, 0));
    }
    /// <summary>
    /// Copies the manager for another document. Each node (background, every slot, floating)
    /// follows one of three rules: with a non-empty rect a new Layer is built from the source layer
    /// and rect (for slots, raster ones only); otherwise with cloneTable the layer is cloned;
    /// otherwise the copy points at the same layer ID, and since the table list is then shared, at
    /// the same Layer object.
    /// </summary>
    public LayerManager Clone(Document aDoc, bool cloneTable, Rectangle rect) {
        LayerManager lm_out = new LayerManager(aDoc, false);
        // The copy then uses this very list, so a layer registered through either manager appears
        // in both.
        if (!cloneTable) {
            lm_out.layerTable = this.layerTable;
        }
        if (bgNode != null) {
            if (rect.Width > 0 && rect.Height > 0) {
                Layer newLayer = new Layer(aDoc, bgNode.Layer, rect);
                lm_out.AddLayerToTable(newLayer);
                lm_out.bgNode = bgNode.Clone(aDoc, newLayer.ID);
            } else if (cloneTable) {
                Layer newLayer = bgNode.Layer.Clone(aDoc);
                lm_out.AddLayerToTable(newLayer);
                lm_out.bgNode = bgNode.Clone(aDoc, newLayer.ID);
            } else {
                lm_out.bgNode = bgNode.Clone(aDoc, bgNode.LayerID);
            }
        }
        // Copies slot by slot, keeping null holes in place, so nodeIndex and any slot numbers
        // stored in nodes keep their meaning in the copy.
        for (int i = 0; i < nodeCount; ++i) {
            if (nodes[i] != null) {
                if (nodes[i].IsRaster && rect.Width > 0 && rect.Height > 0) {
                    Layer newLayer = new Layer(aDoc, nodes[i].Layer, rect);
                    lm_out.AddLayerToTable(newLayer);
                    lm_out.nodes[i] = nodes[i].Clone(aDoc, newLayer.ID);
                } else if (cloneTable) {
                    Layer newLayer = nodes[i].Layer.Clone(aDoc);
                    lm_out.AddLayerToTable(newLayer);
                    lm_out.nodes[i] = nodes[i].Clone(aDoc, newLayer.ID);
                } else {
                    lm_out.nodes[i] = nodes[i].Clone(aDoc, nodes[i].LayerID);
                }
            }
        }
        lm_out.nodeCount = nodeCount;
        lm_out.nodeIndex = nodeIndex;
        // The floating node must be usable to be copied; a missing or disposed one is rebuilt on
        // this manager before the copy is taken.
        if (!ValidNode(_node)) {
            CreateFloatingLayer();
        }
        if (rect.Width > 0 && rect.Height > 0) {
            Layer newLayer = new Layer(aDoc, _node.Layer, rect);
            lm_out.AddLayerToTable(newLayer);
            lm_out._node = _node.Clone(aDoc, newLayer.ID);
        } else if (cloneTable) {
            Layer newLayer = _node.Layer.Clone(aDoc);
            lm_out.AddLayerToTable(newLayer);
            lm_out._node = _node.Clone(aDoc, newLayer.ID);
        } else {
            lm_out._node = _node.Clone(aDoc, _node.LayerID);
        }
        lm_out.selection0 = this.selection0;
        return lm_out;
    }
    /// <summary>
    /// Returns 0 when the document has no form; otherwise reads a shared setting. The value is
    /// passed to LP.Text and LP.Name when default names are made.
    /// </summary>
    private int language {
        get {
            if (doc.form == null) {
                return 0;
            }
            return ToolTipForm.staticVariables.language;
        }
    }
    /// <summary>
    /// Never returns null: reading it can build a new floating node and register a new empty vector
    /// layer.
    /// </summary>
    public LayerNode node {
        get {
            if (_node == null || _node.Disposed) {
                CreateFloatingLayer();
            }
            return _node;
        }
    }
    /// <summary>
    /// If the floating node is missing, it is rebuilt. If only its Layer is missing or disposed, a
    /// fresh empty vector layer is registered and the node is re-pointed at it, keeping the node's
    /// own settings.
    /// </summary>
    public Layer layer {
        get {
            if (_node == null || _node.Disposed) {
                CreateFloatingLayer();
                return _node.Layer;
            }
            Layer nodeLayer = _node.Layer;
            if (nodeLayer == null || nodeLayer.Disposed) {
                nodeLayer = new Layer(doc, LayerType.Vector, null);
                AddLayerToTable(nodeLayer);
                _node.LayerID = nodeLayer.ID;
            }
            return nodeLayer;
        }
    }
    /// <summary>
    /// Unlike node, this reads _node directly and never builds one; a missing floating node counts
    /// as not selected.
    /// </summary>
    private bool nodeSelected {
        get {
            if (_node != null && _node.selected == true) {
                return true;
            }
            return false;
        }
    }
    public Layer bgLayer {
        get {
            return GetLayer(-1);
        }
    }
    /// <summary>
    /// -1 gives the background node and any other out-of-range index gives null, so callers can
    /// pass nodeIndex without checking it first.
    /// </summary>
    public LayerNode GetNode(int index) {
        if (index == -1) {
            return bgNode;
        }
        if (index < 0 || index >= nodeCount) {
            return null;
        }
        return nodes[index];
    }
    /// <summary>
    /// Searches the background first, then slots bottom to top, and returns the first match; the
    /// floating node is not searched, which Contains adds.
    /// </summary>
    public LayerNode GetNode(string LayerID) {
        if (bgNode != null && bgNode.LayerID == LayerID) {
            return bgNode;
        }
        for (int i = 0; i < nodeCount; ++i) {
            if (nodes[i] != null && nodes[i].LayerID == LayerID) {
                return nodes[i];
            }
        }
        return null;
    }
    public LayerNode CurNode {
        get {
            return GetNode(nodeIndex);
        }
    }
    /// <summary>
    /// Returns null for an empty or disposed node as well as for an index that names no node.
    /// </summary>
    public Layer GetLayer(int index) {
        LayerNode aNode = GetNode(index);
        if (aNode == null || aNode.Disposed) {
            return null;
        }
        return aNode.Layer;
    }
    /// <summary>
    /// Searches the table, not the slots, so it also finds registered layers that no slot uses,
    /// such as layers of earlier floating nodes.
    /// </summary>
    public Layer GetLayer(string ID) {
        for (int i = 0; i < layerTable.Count; ++i) {
            if (layerTable[i] != null && layerTable[i].ID == ID) {
                return layerTable[i];
            }
        }
        return null;
    }
    /// <summary>
    /// Requires nodeIndex to name an existing node; CurNode is null otherwise and this property
    /// then throws.
    /// </summary>
    public Layer CurLayer {
        get {
            return CurNode.Layer;
        }
    }
    /// <summary>
    /// Loads the selected node into the floating node: a new Layer made from the selected layer
    /// becomes the floating layer, and the floating node copies the selected node's settings.
    /// Raster selections are edited in place and leave the floating node alone. With the background
    /// selected, CurNode is the background node.
    /// </summary>
    public void SetFloatingLayer() {
        LayerNode aNode = CurNode;
        if (aNode.IsRaster) {
            return;
        }
        AddFloatingLayer(new Layer(doc, aNode.Layer, null, null), aNode, EffectType.FloatingLayer, false);
    }
    /// <summary>
    /// True when the ID belongs to the background, a slot or the floating node.
    /// </summary>
    public bool Contains(string LayerID) {
        if (GetNode(LayerID) != null) {
            return true;
        }
        if (_node != null && _node.LayerID == LayerID) {
            return true;
        }
        return false;
    }
    public int Width {
        get {
            return doc.Width;
        }
    }
    public int Height {
        get {
            return doc.Height;
        }
    }
    public float horizontalResolution {
        get {
            return doc.HorizontalResolution;
        }
    }
    public float verticalResolution {
        get {
            return doc.VerticalResolution;
        }
    }
    /// <summary>
    /// Picks the layer to paint into: the background when it is selected, the selected slot's layer
    /// when it is raster, otherwise the floating layer.
    /// </summary>
    public Layer curRasterLayerOrFloatingLayer {
        get {
            if (nodeIndex == FIRST_NODE) {
                return bgLayer;
            }
            if (GetLayer(nodeIndex).IsRaster) {
                return GetLayer(nodeIndex);
            }
            if (layer != null) {
                return layer;
            }
            return GetLayer(nodeIndex);
        }
    }
    /// <summary>
    /// Replaces the floating layer with an empty vector layer that keeps the pen colour and width
    /// (the paint tools use them). It keeps the old node's settings through the copy constructor,
    /// then clears its shape, selection, background and text flags.
    /// </summary>
    public void UnSelectFloatingLayer() {
        Layer aLayer = new Layer(doc, LayerType.Vector, null);
        // The pen settings are read from the outgoing floating layer here, before AddFloatingLayer
        // replaces _node.
        aLayer.brushPen.Color = layer.brushPen.Color;
        aLayer.brushPen.Width = layer.brushPen.Width;
        AddFloatingLayer(aLayer, _node, EffectType.FloatingLayer, false);
        _node.shapeType = ShapeType.None;
        _node.selected = false;
        _node.showBackground = false;
        _node.showText = false;
    }
    /// <summary>
    /// Starts an empty vector floating node. When _node is null or disposed, AddFloatingLayer makes
    /// a fresh default node; otherwise the new node copies the current one's settings. Unlike
    /// UnSelectFloatingLayer, the selected flag and show flags are left as they were.
    /// </summary>
    public void CreateFloatingLayer() {
        AddFloatingLayer(new Layer(doc, LayerType.Vector, null), _node, EffectType.FloatingLayer, false);
        _node.shapeType = ShapeType.None;
    }
    /// <summary>
    /// Adopts a node restored from history as the floating node itself, with no copy, marks it
    /// selected and applies the document's current scale. A null node leaves everything unchanged;
    /// errors are reported rather than thrown.
    /// </summary>
    public void FloatingLayerFromHistory(LayerNode aNode) {
        try {
            if (aNode != null) {
                selection0 = aNode.selection0;
                _node = aNode;
                _node.selected = true;
                _node.Scale = doc.Scale;
            }
        }
        catch (Exception ex) {
            MyMsgBox.ErrorBoxDev(ex);
        }
    }
    /// <summary>
    /// Places a bitmap as a new floating image. With expand, a bitmap larger than the canvas in
    /// either direction first enlarges the whole document to the larger size in each direction,
    /// filled white, with the old content at the top left, and the image goes at 0,0. Otherwise the
    /// image is centred on the canvas, or, on an axis where the view is scrolled past the edge
    /// (negative virtualLocation), centred in the visible area.
    /// </summary>
    public void SetImage(Bitmap bm, bool expand, EffectType effectType, InterpolationMode interpolationMode, Rectangle rc, float scale, Size size, Point virtualLocation) {
        try {
            float x = 0, y = 0;
            if (expand) {
                if (bm.Width > Width || bm.Height > Height) {
                    CanvasSize cs = new CanvasSize();
                    cs.FillColor = Color.White;
                    cs.NewSize = new Rectangle(0, 0, Math.Max(Width, bm.Width), Math.Max(Height, bm.Height));
                    cs.SrcRect = new Rectangle(0, 0, Width, Height);
                    cs.DstRect = cs.SrcRect;
                    doc.ApplyAll(cs);
                }
                else {
                    // Integer division: canvas 800 wide and bitmap 301 wide give (800 - 301) / 2 =
                    // 249, converted to float afterwards.
                    x = (Width - bm.Width) / 2;
                    y = (Height - bm.Height) / 2;
                    if (virtualLocation.X < 0) {
                        // size is in the same scaled units as bm.Width * scale / 100, and the
                        // result is turned back into document units by 100 / scale. Example: size
                        // 1000 wide, bitmap 400 at scale 50 shows 200 wide; (1000 - 200) / 2 =
                        // 400, minus virtualLocation.X of -100 gives 500, times 100 / 50 gives x =
                        // 1000.
                        x = ((size.Width - (bm.Width * scale / 100.0f)) / 2.0f - virtualLocation.X) * 100.0f / scale;
                    }
                    if (virtualLocation.Y < 0) {
                        y = ((size.Height - (bm.Height * scale / 100.0f)) / 2.0f - virtualLocation.Y) * 100.0f / scale;
                    }
                }
            }
            else {
                x = (Width - bm.Width) / 2;
                y = (Height - bm.Height) / 2;

                if (virtualLocation.X < 0) {
                    x = ((size.Width - (bm.Width * scale / 100.0f)) / 2.0f - virtualLocation.X) * 100.0f / scale;
                }
                if (virtualLocation.Y < 0) {
                    y = ((size.Height - (bm.Height * scale / 100.0f)) / 2.0f - virtualLocation.Y) * 100.0f / scale;
                }
            }
            // addToHistory is true here, so placing the image records a floating history entry.
            AddFloatingLayer(bm, effectType, true);
            // Default keeps the interpolation mode the new floating node copied from the previous
            // one.
            if (interpolationMode != InterpolationMode.Default) {
                _node.interpolationMode = interpolationMode;
            }
            // Replaces whatever selection AddFloatingLayer derived from the previous floating
            // image with the image's own size at x,y, unrotated.
            if (layer.floatingImg != null) {
                _node.Angle = 0;
                _node.shapeType = ShapeType.Image;
                _node.selected = true;
                _node.UpdateSelection(new RectangleF(x, y, layer.floatingImg.Width, layer.floatingImg.Height), false);
            }
        }
        catch (Exception ex) {
            MyMsgBox.ErrorBoxDev(ex);
        }
    }
    public void AddFloatingLayer(EffectType effectType) {
        doc.history.AddFloating(effectType);
    }
    /// <summary>
    /// Wraps a bitmap as the new floating image and adapts the selection rectangle. Without a
    /// previous floating image, the selection becomes the bitmap's size centred on the old
    /// selection. With one, the selection grows by the size change, scaled by the
    /// selection-to-image ratio and split evenly on both sides. A null bitmap does nothing.
    /// </summary>
    public void AddFloatingLayer(Bitmap floatingImg, EffectType effectType, bool addToHistory) {
        if (floatingImg == null) {
            return;
        }
        // Built from the current floating layer and the bitmap; it has to exist before
        // AddFloatingLayer replaces _node.
        Layer newFloatingLayer = new Layer(doc, layer, null, floatingImg);
        newFloatingLayer.Changed = true;//so that the FlatImage can be updated
        // The previous image size is read now, because the call below replaces the floating node
        // and its layer.
        int prevWidth = 0;
        int prevHeight = 0;
        if (layer != null && layer.floatingImg != null) {
            prevWidth = layer.floatingImg.Width;
            prevHeight = layer.floatingImg.Height;
        }
        AddFloatingLayer(newFloatingLayer, _node, effectType, addToHistory);
        if (prevWidth == 0 || prevHeight == 0) {
            if (_node.selection0.Width != floatingImg.Width || _node.selection0.Height != floatingImg.Height) {
                int x, y;
                // Centres the bitmap on the old selection: selection 0,0,100,100 and a 60 x 40
                // bitmap give x = 0 + (100 - 60) / 2 = 20 and y = 0 + (100 - 40) / 2 = 30.
                x = (int)(_node.selection0.X + ((_node.selection0.Width - floatingImg.Width) / 2.0f));
                y = (int)(_node.selection0.Y + ((_node.selection0.Height - floatingImg.Height) / 2.0f));
                _node.UpdateSelection(new RectangleF(x, y, floatingImg.Width, floatingImg.Height), false);
            }
        }
        else {
            if (floatingImg.Width != prevWidth || floatingImg.Height != prevHeight) {
                // Keeps the on-canvas ratio: selection 200 wide for a previous image 100 wide
                // (ratio 2) and a new image 150 wide give xd = 2 * 50 = 100, so the selection
                // becomes 300 wide and moves 50 to the left.
                float xd = _node.selection0.Width / prevWidth * (floatingImg.Width - prevWidth);
                float yd = _node.selection0.Height / prevHeight * (floatingImg.Height - prevHeight);

                _node.UpdateSelection(new RectangleF((int)(_node.selection0.X - xd / 2.0f), (int)(_node.selection0.Y - yd / 2.0f), _node.selection0.Width + xd, _node.selection0.Height + yd), false);
            }
        }
    }
    /// <summary>
    /// Makes aLayer the floating layer, substituting an empty vector layer when it is null or
    /// disposed, and registers it. The floating node is a new object in both branches: a copy of
    /// aNode's settings when aNode is usable, otherwise a default node named floatingLayerName.
    /// Passing _node as aNode keeps the current settings.
    /// </summary>
    public void AddFloatingLayer(Layer aLayer, LayerNode aNode, EffectType effectType, bool addToHistory) {
        if (!ValidLayer(aLayer)) {
            aLayer = new Layer(doc, LayerType.Vector, null);
        }
        AddLayerToTable(aLayer);
        if (aNode == null || aNode.Disposed) {
            _node = new LayerNode(doc, aLayer.ID, floatingLayerName, false, -1, true, 100);
        }
        else {
            _node = new LayerNode(doc, aLayer.ID, aNode);
        }
        if (addToHistory) {
            doc.history.AddFloating(effectType);
        }
    }
    /// <summary>
    /// For a raster selection, stores a clone of the current image into the slot through a new
    /// Layer and records history; the previous Layer object, no longer used by the slot, then gets
    /// orgRasterImg back when a backup exists. A non-raster selection does nothing.
    /// </summary>
    public void AddLayerAndRestore(EffectType effectType, bool isHistoryBrush) {
        Layer lyr = GetLayer(nodeIndex);
        if (!lyr.IsRaster) {
            return;
        }
        SetRasterNode(nodeIndex, (Bitmap)lyr.rasterImg.Clone());
        doc.history.AddLayer(effectType, isHistoryBrush, nodeIndex, true);

        if (orgRasterImg != null) {
            lyr.rasterImg = orgRasterImg;
        }
    }
    /// <summary>
    /// Index that stands for the background node in the index-based methods, and the value of
    /// InGroup that means "in no group".
    /// </summary>
    private const int FIRST_NODE = -1;
    /// <summary>
    /// Points slot index at aLayer. An empty slot gets a new node named with the localized raster
    /// layer name; an existing node keeps its name and settings and only changes LayerID. nodeCount
    /// is not changed, so the slot must already be counted or the caller raises it.
    /// </summary>
    public LayerNode SetNode(int index, Layer aLayer) {
        if (index == FIRST_NODE) {
            return SetBgNode(aLayer);
        }
        AddLayerToTable(aLayer);
        if (nodes[index] == null) {
            nodes[index] = new LayerNode(doc, aLayer.ID, LP.Text(language, LanguageItem.RasterLayerName), true, -1, true, 100);
        }
        else {
            nodes[index].LayerID = aLayer.ID;
        }
        return nodes[index];
    }
    /// <summary>
    /// Builds a new node with the given properties in the slot, or as the background for -1,
    /// replacing the previous node without disposing it. An unusable layer gives null and changes
    /// nothing.
    /// </summary>
    public LayerNode SetNode(int index, Layer aLayer, string name, bool expanded, int inGroup, bool visible, int opacity) {
        if (!ValidLayer(aLayer)) {
            return null;
        }
        AddLayerToTable(aLayer);
        if (index == FIRST_NODE) {
            bgNode = new LayerNode(doc, aLayer.ID, name, expanded, inGroup, visible, opacity);
            return bgNode;
        }
        nodes[index] = new LayerNode(doc, aLayer.ID, name, expanded, inGroup, visible, opacity);

        return nodes[index];
    }
    /// <summary>
    /// Puts a new node holding aNode's settings into the slot. For the background, SetBgNode stores
    /// aNode itself and only registers aLayer.
    /// </summary>
    public LayerNode SetNode(int index, Layer aLayer, LayerNode aNode) {
        if (!ValidNodeAndLayer(aNode, aLayer)) {
            return null;
        }
        if (index == FIRST_NODE) {
            return SetBgNode(aLayer, aNode);
        }
        AddLayerToTable(aLayer);
        nodes[index] = new LayerNode(doc, aLayer.ID, aNode);
        return nodes[index];
    }
    /// <summary>
    /// Wraps rasterImg in a new raster Layer and points the slot, or the background for -1, at it.
    /// An existing node keeps its name, opacity and other settings; only its LayerID changes. Empty
    /// slots get default names.
    /// </summary>
    public LayerNode SetRasterNode(int index, Bitmap rasterImg) {
        Layer aLayer = new Layer(doc, LayerType.Raster, rasterImg, null);
        AddLayerToTable(aLayer);
        if (index == FIRST_NODE) {
            if (bgNode == null) {
                bgNode = new LayerNode(doc, aLayer.ID, LP.Text(language, LanguageItem.Background), false, -1, true, 100);
            }
            else {
                bgNode.LayerID = aLayer.ID;
            }
            return bgNode;
        }
        if (nodes[index] == null) {
            nodes[index] = new LayerNode(doc, aLayer.ID, LP.Text(language, LanguageItem.RasterLayerName), false, -1, true, 100);
        }
        else {
            nodes[index].LayerID = aLayer.ID;
        }
        return nodes[index];
    }
    /// <summary>
    /// An existing background node keeps its settings and only switches to aLayer; a missing one is
    /// created visible, ungrouped, at full opacity.
    /// </summary>
    public LayerNode SetBgNode(Layer aLayer) {
        if (!ValidLayer(aLayer)) {
            return null;
        }
        AddLayerToTable(aLayer);
        if (bgNode == null) {
            bgNode = new LayerNode(doc, aLayer.ID, LP.Text(language, LanguageItem.Background), false, -1, true, 100);
        }
        else {
            bgNode.LayerID = aLayer.ID;
        }
        return bgNode;
    }
    public LayerNode SetBgNode(Layer aLayer, LayerNode aNode) {
        if (!ValidNodeAndLayer(aNode, aLayer)) {
            return null;
        }
        AddLayerToTable(aLayer);
        bgNode = aNode;
        return bgNode;
    }
    /// <summary>
    /// Appends a copy of aNode bound to aLayer in slot nodeCount, the top of the stack. The copy is
    /// ungrouped because a group must lie above its children and nothing lies above the top slot.
    /// Capacity is not checked here.
    /// </summary>
    public LayerNode NewNodeOnTop(Layer aLayer, LayerNode aNode) {
        if (!ValidNodeAndLayer(aNode, aLayer)) {
            return null;
        }
        AddLayerToTable(aLayer);
        nodes[nodeCount] = aNode.Clone(doc, aLayer.ID);
        nodes[nodeCount].InGroup = -1;
        ++nodeCount;
        return nodes[nodeCount - 1];
    }
    /// <summary>
    /// Unlike the overload above, the given inGroup is stored as passed.
    /// </summary>
    public LayerNode NewNodeOnTop(Layer aLayer, string name, bool expanded, int inGroup, bool visible, int opacity) {
        if (!ValidLayer(aLayer)) {
            return null;
        }
        AddLayerToTable(aLayer);
        nodes[nodeCount] = new LayerNode(doc, aLayer.ID, name, expanded, inGroup, visible, opacity);
        ++nodeCount;
        return nodes[nodeCount - 1];
    }
    /// <summary>
    /// Registers a layer once per ID: a second Layer object with an ID already present is ignored,
    /// so the first one stays the one GetLayer(string) finds. Null or disposed layers are skipped.
    /// </summary>
    public void AddLayerToTable(Layer aLayer) {
        if (!ValidLayer(aLayer)) {
            return;
        }
        for (int i = 0; i < layerTable.Count; ++i) {
            if (layerTable[i] != null && layerTable[i].ID == aLayer.ID) {
                return;
            }
        }
        layerTable.Add(aLayer);
    }
    /// <summary>
    /// Slot that raster operations target: the selected slot when it holds a raster node, otherwise
    /// the background (-1). As a side effect, a nodeIndex that is out of range or points at an
    /// empty slot is reset to -1.
    /// </summary>
    public int RasterIndex {
        get {
            if (nodeIndex == FIRST_NODE) {
                return FIRST_NODE;
            }
            if (nodeIndex < FIRST_NODE || nodeIndex >= nodeCount || nodes[nodeIndex] == null) {
                nodeIndex = FIRST_NODE;
                return FIRST_NODE;
            }
            if (nodes[nodeIndex].IsRaster) {
                return nodeIndex;
            }
            return FIRST_NODE;
        }
    }
    /// <summary>
    /// Null only when no raster target layer exists.
    /// </summary>
    public Bitmap RasterImage {
        get {
            Layer aLayer = GetRasterLayer();
            if (aLayer != null) {
                return aLayer.RasterImgNotNull();
            }
            return null;
        }
    }
    public Layer GetRasterLayer() {
        return GetLayer(RasterIndex);
    }
    /// <summary>
    /// Resizes the other raster layers to newWidth x newHeight around the layer at rasterIndex,
    /// which is left untouched. Each other raster image is drawn onto a new canvas shifted by half
    /// the difference between the new size and the target's current size, and vector nodes are
    /// moved by the same amount. Returns false when the target is not raster or the size already
    /// matches (the background's size with matchBgLayer, otherwise the target's).
    /// </summary>
    public bool UpdateSizes(int rasterIndex, int newWidth, int newHeight, bool matchBgLayer) {
        Layer raster = GetLayer(rasterIndex);
        if (raster.IsRaster == false) {
            return false;
        }
        if (matchBgLayer) {
            if (newWidth == bgLayer.rasterImg.Width && newHeight == bgLayer.rasterImg.Height) {
                return false;
            }

        }
        else {
            if (newWidth == raster.rasterImg.Width && newHeight == raster.rasterImg.Height) {
                return false;
            }
        }
        try {
            // Integer halves: target 100 wide and newWidth 141 give xd = 41 / 2 = 20.
            int xd = (newWidth - raster.rasterImg.Width) / 2;
            int yd = (newHeight - raster.rasterImg.Height) / 2;
            // The background is rebuilt the same way unless it is itself the target.
            if (rasterIndex != FIRST_NODE) {
                Bitmap bm_dst = MyImage.NewImage(newWidth, newHeight, horizontalResolution, verticalResolution);
                Graphics g = Graphics.FromImage(bm_dst);
                g.DrawImage(bgLayer.rasterImg, xd, yd);
                g.Dispose();
                SetRasterNode(FIRST_NODE, bm_dst);
            }
            for (int i = 0; i < nodeCount; ++i) {
                if (i != rasterIndex) {
                    if (nodes[i] != null) {
                        if (nodes[i].IsRaster) {
                            Bitmap bm_dst = MyImage.NewImage(newWidth, newHeight, horizontalResolution, verticalResolution);
                            if (GetLayer(i).rasterImg != null) {
                                Graphics g = Graphics.FromImage(bm_dst);
                                g.DrawImage(GetLayer(i).rasterImg, xd, yd);
                                g.Dispose();
                            }
                            SetNode(i, new Layer(doc, GetLayer(i), bm_dst, null));
                        }
                        else if (nodes[i].IsVector) {
                            // A vector node gets a new Layer made from its current one, and
                            // UpdateSelection is applied to the node SetNode returns, shifting its
                            // rectangle by the same half difference.
                            SetNode(i, new Layer(doc, GetLayer(i), null, null)).UpdateSelection(false, nodes[i].selection0.X + (newWidth - raster.rasterImg.Width) / 2, nodes[i].selection0.Y + (newHeight - raster.rasterImg.Height) / 2);
                        }
                    }
                }
            }
        }
        catch (Exception ex) {
            MyMsgBox.ErrorBoxDev(ex);
        }
        // Returns true once the size differs, even when an exception was reported during the
        // resize.
        return true;
    }
    /// <summary>
    /// Turns index-based group links into ID-based ones before slots are removed: a child stores
    /// its group's LayerID in GroupID, while groups, ungrouped nodes and nodes whose group slot is
    /// empty get an empty GroupID and InGroup -1. UpdateIndexByID turns them back after
    /// CleanUpNodeStack has moved slots.
    /// </summary>
    private void UpdateIDByIndex() {
        for (int i = 0; i < nodeCount; ++i) {
            if (nodes[i] != null) {
                if (nodes[i].IsGroup || nodes[i].InGroup == FIRST_NODE || nodes[nodes[i].InGroup] == null) {
                    nodes[i].InGroup = FIRST_NODE;
                    nodes[i].GroupID = "";
                }
                else {
                    nodes[i].GroupID = nodes[nodes[i].InGroup].LayerID;
                }
            }
        }
    }
    /// <summary>
    /// Closes null holes while keeping order, then clears every slot from the new nodeCount up to
    /// the capacity. Example: A, null, B becomes A, B with nodeCount 2. InGroup values are not
    /// adjusted here.
    /// </summary>
    public void CleanUpNodeStack() {
        int k = 0;
        for (int i = 0; i < nodeCount; ++i) {
            if (nodes[i] != null) {
                nodes[k] = nodes[i];
                ++k;
            }
        }
        nodeCount = k;
        for (int i = nodeCount; i < 5000; ++i) {
            nodes[i] = null;
        }
    }
    /// <summary>
    /// Rebuilds InGroup from GroupID by finding the slot whose LayerID matches. A group ID that no
    /// longer matches leaves InGroup at -1, so children of a removed group become ungrouped. Each
    /// node searches all slots, so the cost grows with the square of nodeCount.
    /// </summary>
    private void UpdateIndexByID() {
        for (int i = 0; i < nodeCount; ++i) {
            if (nodes[i] != null) {
                nodes[i].InGroup = FIRST_NODE;
                if (nodes[i].IsGroup == true || nodes[i].GroupID == "") {
                    nodes[i].GroupID = "";
                }
                else {
                    string groupID = nodes[i].GroupID;
                    for (int j = 0; j < nodeCount; ++j) {
                        if (nodes[j] != null && nodes[j].LayerID == groupID) {
                            nodes[i].InGroup = j;
                            break;
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Shallow copy: a new array of the live slots holding the same LayerNode objects, so InGroup
    /// changes made through it also change the nodes in the stack.
    /// </summary>
    private LayerNode[] GetCopy() {
        LayerNode[] nodesTemp = new LayerNode[nodeCount];
        for (int i = 0; i < nodeCount; ++i) {
            nodesTemp[i] = nodes[i];
        }
        return nodesTemp;
    }
    /// <summary>
    /// If the node at old slot i is a group, retargets its children, found below i in orgNodes,
    /// from i to inGroup, its new slot. Empty and non-group slots are left alone.
    /// </summary>
    private void UpdateGroupRef(LayerNode[] orgNodes, int i, int inGroup) {
        if (orgNodes[i] == null) {
            return;
        }
        if (orgNodes[i].IsGroup) {
            for (int j = 0; j < i; ++j) {
                if (orgNodes[j] != null) {
                    if (orgNodes[j].InGroup == i) {
                        orgNodes[j].InGroup = inGroup;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Returns 100 when the index names no node or an error is reported.
    /// </summary>
    public int Opacity(int index) {
        try {
            LayerNode aNode = GetNode(index);
            if (aNode != null) {
                return aNode.Opacity;
            }
        }
        catch (Exception ex) {
            MyMsgBox.ErrorBoxDev(ex);
        }
        return 100;
    }
    /// <summary>
    /// Sets the slot's opacity and, when the floating node is selected and editing that slot, the
    /// floating node's too, so the edit in progress shows the change. An index at or above
    /// nodeCount changes no slot. Reading node may build a floating node.
    /// </summary>
    public void Opacity(int index, int opacity, bool addToHistory) {
        try {
            if (index == -1) {
                bgNode.Opacity = opacity;
            }
            else if (index < nodeCount) {
                nodes[index].Opacity = opacity;
            }
            if (node.selected && nodeIndex == index) {
                _node.Opacity = opacity;
            }
            if (addToHistory) {
                doc.history.AddLayer(EffectType.LayerOpacity, index, false);
            }
        }
        catch (Exception ex) {
            MyMsgBox.ErrorBoxDev(ex);
        }
    }
    /// <summary>
    /// Returns false when the index names no node.
    /// </summary>
    public bool Visible(int index) {
        try {
            LayerNode aNode = GetNode(index);
            if (aNode != null) {
                return aNode.Visible;
            }
        }
        catch (Exception ex) {
            MyMsgBox.ErrorBoxDev(ex);
        }
        return false;
    }
    /// <summary>
    /// Same pattern as the opacity setter: slot first, the floating node when it is editing that
    /// slot, then an optional history entry that names the show or hide action.
    /// </summary>
    public void Visible(int index, bool visible, bool addToHistory) {
        try {
            if (index == -1) {
                bgNode.Visible = visible;
            }
            else if (index < nodeCount) {
                nodes[index].Visible = visible;
            }
            if (node.selected && nodeIndex == index) {
                _node.Visible = visible;
            }
            if (addToHistory) {
                doc.history.AddLayer((visible ? EffectType.ShowLayer : EffectType.HideLayer), index, false);
            }
        }
        catch (Exception ex) {
            MyMsgBox.ErrorBoxDev(ex);
        }
    }
    /// <summary>
    /// Applies name, opacity and visibility, then records one LayerProperties entry only if
    /// something changed; the nested Opacity and Visible calls pass false so they add no entries of
    /// their own. Returns whether anything changed.
    /// </summary>
    public bool SetLayerProperties(int index, string name, int opacity, bool visible) {
        bool layerChanged = false;
        try {
            if (index == -1) {
                if (bgNode.Name != name) {
                    bgNode.Name = name;
                    layerChanged = true;
                }
            }
            else {
                if (nodes[index].Name != name) {
                    // The floating node is renamed only when it is editing this slot.
                    nodes[index].Name = name;
                    layerChanged = true;
                    if (node.selected && nodeIndex == index) {
                        _node.Name = name;
                    }
                }
            }
            if (Opacity(index) != opacity) {
                Opacity(index, opacity, false);
                layerChanged = true;
            }
            if (Visible(index) != visible) {
                Visible(index, visible, false);
                layerChanged = true;
            }
            if (layerChanged) {
                doc.history.AddLayer(EffectType.LayerProperties, index, false);
            }
        }
        catch (Exception ex) {
            MyMsgBox.ErrorBoxDev(ex);
        }
        return layerChanged;
    }
    /// <summary>
    /// True for a group whose children are all visible, including a group with no children; false
    /// for an empty slot or a non-group.
    /// </summary>
    public bool AllLayerInGroupVisible(int index) {
        try {
            if (nodes[index] == null || nodes[index].IsGroup == false) {
                return false;
            }
            for (int i = 0; i < nodeCount; ++i) {
                if (nodes[i] != null) {
                    if (nodes[i].InGroup != index) {
                        continue;
                    }
                    if (nodes[i].Visible == false) {
                        return false;
                    }
                }
            }
            return true;
        }
        catch (Exception ex) {
            MyMsgBox.ErrorBoxDev(ex);
        }
        return false;
    }
    /// <summary>
    /// Effective visibility: a child shows only if it and its group are both visible. A child whose
    /// group slot is empty is ungrouped on the spot, as a side effect of this read.
    /// </summary>
    public bool NodeAndGroupVisible(int index) {
        try {
            if (index == -1) {
                return bgNode.Visible;
            }
            if (nodes[index].IsGroup || nodes[index].InGroup == -1) {
                return nodes[index].Visible;
            }
            if (nodes[nodes[index].InGroup] == null) {
                nodes[index].InGroup = -1;
                return nodes[index].Visible;
            }
            return nodes[index].Visible && nodes[nodes[index].InGroup].Visible;
        }
        catch (Exception ex) {
            MyMsgBox.ErrorBoxDev(ex);
        }
        return false;
    }
    /// <summary>
    /// Sets the background and every slot without history of their own, then records one entry for
    /// the whole change.
    /// </summary>
    public void ShowAll(bool visible) {
        try {
            Visible(-1, visible, false);
            for (int i = 0; i < nodeCount; ++i) {
                Visible(i, visible, false);
            }
            doc.history.AddLayers((visible ? EffectType.ShowAllLayers : EffectType.HideAllLayers));
        }
        catch (Exception ex) {
            MyMsgBox.ErrorBoxDev(ex);
        }
    }
    /// <summary>
    /// Moves the selection one step toward the top and returns whether anything changed. A group
    /// jumps, with its children, above the next group or ungrouped node, and the nodes it passes
    /// drop below it. An ungrouped node moving toward a group or a grouped node joins that group
    /// instead of changing slot. A grouped node swaps with the node above and leaves the group when
    /// that node is the group itself.
    /// </summary>
    public bool MoveUp() {
        if (nodeIndex == FIRST_NODE || nodeIndex == nodeCount - 1) {
            return false;
        }
        try {
            LayerNode aNode = nodes[nodeIndex + 1];
            LayerNode aNode0 = nodes[nodeIndex];
            if (aNode0.IsGroup) {
                // The first slot above that is a group or ungrouped node is where the moved
                // group's header lands; none found means the group is already at the top of what
                // it can pass.
                int newIndex = nodeIndex;
                for (int k = nodeIndex + 1; k < nodeCount; ++k) {
                    if (nodes[k].IsGroup || nodes[k].InGroup == -1) {
                        newIndex = k;
                        break;
                    }
                }
                if (newIndex == nodeIndex) {
                    return false;
                }
                // Counts the slots that point at the group; the copy below takes them as the block
                // directly under it.
                int numOfChildren = 0;
                for (int i = 0; i < nodeIndex; ++i) {
                    if (nodes[i].InGroup == nodeIndex) {
                        ++numOfChildren;
                    }
                }
                LayerNode[] nodesTemp = GetCopy();
                nodes[newIndex] = aNode0;
                for (int i = 1; i <= numOfChildren; ++i) {
                    nodes[newIndex - i] = nodes[nodeIndex - i];
                    nodes[newIndex - i].InGroup = newIndex;
                }
                // Refills the slots below the new header from the saved copy, top down, skipping
                // the moved group and its children, which already point at newIndex. A passed
                // group's children are retargeted to its new slot. Example: 0 free, 1-2 children
                // of G at 3, 4 a child of H at 5; moving G up gives 0 free, 1 H's child, 2 H, 3-4
                // G's children, 5 G.
                int j = 0;
                for (int i = newIndex; i >= 0; --i) {
                    if (object.ReferenceEquals(nodesTemp[i], aNode0)) {
                        continue;
                    }
                    if (nodesTemp[i].InGroup == newIndex) {
                        continue;
                    }
                    nodes[newIndex - 1 - numOfChildren - j] = nodesTemp[i];
                    if (nodesTemp[i].IsGroup) {
                        for (int k = i - 1; k >= 0; --k) {
                            if (nodesTemp[k].InGroup == FIRST_NODE) {
                                break;
                            }
                            nodesTemp[k].InGroup = newIndex - 1 - numOfChildren - j;
                        }
                    }
                    ++j;
                }
                nodeIndex = newIndex;
            }
            else if (aNode0.InGroup == -1) {
                if (aNode.IsGroup) {
                    aNode0.InGroup = _node.InGroup = nodeIndex + 1;
                    aNode.Expanded = true;
                }
                else if (aNode.InGroup != -1) {
                    aNode0.InGroup = _node.InGroup = aNode.InGroup;
                    nodes[aNode.InGroup].Expanded = true;
                }
                else {
                    nodes[nodeIndex + 1] = aNode0;
                    nodes[nodeIndex] = aNode;
                    ++nodeIndex;
                }
            }
            else {
                // A grouped node swaps with the node above. If that was its own group, the node
                // ends up above the group and outside it, and the group's remaining children are
                // retargeted to the group's new slot, one lower.
                nodes[nodeIndex + 1] = aNode0;
                nodes[nodeIndex] = aNode;
                if (aNode.IsGroup) {
                    aNode0.InGroup = _node.InGroup = -1;
                    for (int i = 0; i < nodeIndex; ++i) {
                        if (nodes[i].InGroup == nodeIndex + 1) {
                            nodes[i].InGroup = nodeIndex;
                        }
                    }
                }
                ++nodeIndex;
            }
            return true;
        }
        catch (Exception ex) {
            MyMsgBox.ErrorBoxDev(ex);
        }
        return false;
    }
    /// <summary>
    /// Moves the selection one step toward the bottom and returns whether anything changed. A group
    /// swaps places with the block below it: a whole group with its children, or one ungrouped
    /// node. An ungrouped node swaps with the node below and, if that is a group, enters it as its
    /// top child. A grouped node swaps with a sibling below, or leaves its group when it is already
    /// the lowest child.
    /// </summary>
    public bool MoveDown() {
        if (nodeIndex == FIRST_NODE) {
            return false;
        }
        try {
            LayerNode aNode = nodes[nodeIndex];
            if (aNode.IsGroup) {
                if (nodeIndex == 0) {
                    return false;
                }
                int newIndex = nodeIndex;
                int numOfChildren = 0;
                // Scans down for the first group or ungrouped node; for a group, the contiguous
                // grouped slots under it are counted as its children.
                for (int i = nodeIndex - 1; i >= 0; --i) {
                    if (nodes[i].IsGroup || nodes[i].InGroup == -1) {
                        newIndex = i;
                        if (nodes[i].IsGroup == false) {
                            break;
                        }
                        for (int j = i - 1; j >= 0; --j) {
                            if (nodes[j].InGroup == -1) {
                                break;
                            }
                            ++numOfChildren;
                        }
                        break;
                    }
                }

                if (newIndex == nodeIndex) {
                    return false;
                }
                // Example: 0-1 children of H at 2, 3 a child of G at 4; moving G down puts H's
                // block at 2-4, G at 1 and G's child at 0, and selects slot 1.
                LayerNode[] nodesTemp = GetCopy();
                nodes[nodeIndex] = nodes[newIndex];
                for (int i = 1; i <= numOfChildren; ++i) {
                    nodes[nodeIndex - i] = nodes[newIndex - i];
                    nodes[nodeIndex - i].InGroup = nodeIndex;
                }
                nodes[nodeIndex - numOfChildren - 1] = aNode;
                int j2 = 1;
                for (int i = nodeIndex - 1; i >= 0; --i) {
                    if (nodesTemp[i].InGroup == -1) {
                        break;
                    }
                    nodes[nodeIndex - numOfChildren - 1 - j2] = nodesTemp[i];
                    nodes[nodeIndex - numOfChildren - 1 - j2].InGroup = nodeIndex - numOfChildren - 1;
                    ++j2;
                }
                nodeIndex = nodeIndex - numOfChildren - 1;
            }
            else if (aNode.InGroup == -1) {
                if (nodeIndex == 0) {
                    return false;
                }
                LayerNode bNode = nodes[nodeIndex - 1];
                nodes[nodeIndex - 1] = aNode;
                nodes[nodeIndex] = bNode;
                // The group, now one slot higher, gets the moved node as its top child, and the
                // group's other children are retargeted from its old slot to the new one.
                if (bNode.IsGroup) {
                    aNode.InGroup = _node.InGroup = nodeIndex;
                    bNode.Expanded = true;
                    for (int i = 0; i < nodeIndex - 1; ++i) {
                        if (nodes[i].InGroup == nodeIndex - 1) {
                            nodes[i].InGroup = nodeIndex;
                        }
                    }
                }
                --nodeIndex;
            }
            else {
                // The lowest slot cannot go lower, so the node only leaves its group.
                if (nodeIndex == 0) {
                    aNode.InGroup = _node.InGroup = -1;
                    return true;
                }
                LayerNode bNode = nodes[nodeIndex - 1];
                if (bNode.IsGroup || bNode.InGroup == -1) {
                    aNode.InGroup = _node.InGroup = -1;
                }
                else {
                    nodes[nodeIndex - 1] = aNode;
                    nodes[nodeIndex] = bNode;
                    --nodeIndex;
                }
            }
            return true;
        }
        catch (Exception ex) {
            MyMsgBox.ErrorBoxDev(ex);
        }
        return false;
    }
    /// <summary>
    /// Moves the selection to the top of what contains it and returns whether anything changed. A
    /// group moves to the top of the stack with its children; an ungrouped node moves to the top
    /// slot; a grouped node moves to the top of its own group, just under the header.
    /// </summary>
    public bool BringToFront() {
        if (nodeIndex == FIRST_NODE || nodeIndex == nodeCount - 1) {
            return false;
        }
        try {
            LayerNode aNode = nodes[nodeIndex];
            if (aNode.IsGroup) {
                int numOfChildren = 0;
                for (int i = 0; i < nodeIndex; ++i) {
                    if (nodes[i].InGroup == nodeIndex) {
                        ++numOfChildren;
                    }
                }
                // Example: nodeCount 6, group at 2 with children at 0-1; the children go to 3-4,
                // the group to 5, and the old slots 3-5 drop to 0-2 with their InGroup values
                // lowered by 3.
                LayerNode[] nodesTemp = GetCopy();
                for (int i = 1; i <= numOfChildren; ++i) {
                    nodes[nodeCount - 1 - i] = nodes[nodeIndex - i];
                    nodes[nodeCount - 1 - i].InGroup = nodeCount - 1;
                }
                for (int i = nodeCount - 1; i > nodeIndex; --i) {
                    int newIndex = i - numOfChildren - 1;
                    nodes[newIndex] = nodesTemp[i];
                    if (nodes[newIndex].InGroup != -1) {
                        nodes[newIndex].InGroup -= numOfChildren + 1;
                    }
                }
                nodes[nodeCount - 1] = aNode;
                nodeIndex = nodeCount - 1;
            }
            else if (aNode.InGroup == -1) {
                // Every slot above moves down one; their groups move down too, so InGroup drops by
                // one.
                for (int i = nodeIndex; i < nodeCount - 1; ++i) {
                    nodes[i] = nodes[i + 1];
                    if (nodes[i].InGroup != -1) {
                        --nodes[i].InGroup;
                    }
                }
                aNode.InGroup = _node.InGroup = -1;
                nodes[nodeCount - 1] = aNode;
                nodeIndex = nodeCount - 1;
            }
            else if (aNode.InGroup != -1) {
                int inGroup = aNode.InGroup;
                // Example: a child at 2 of a group at 5; slots 3-4 move down to 2-3 and the child
                // goes to 4. The header does not move, so no InGroup changes.
                for (int i = nodeIndex; i < inGroup - 1; ++i) {
                    nodes[i] = nodes[i + 1];
                }
                nodes[inGroup - 1] = aNode;
                nodeIndex = inGroup - 1;
            }
            return true;
        }
        catch (Exception ex) {
            MyMsgBox.ErrorBoxDev(ex);
        }
        return false;
    }
    /// <summary>
    /// Moves the selection to the bottom of what contains it and returns whether anything changed.
    /// A group moves with its children to slots 0 upward; an ungrouped node moves to slot 0; a
    /// grouped node moves to the lowest slot of its group's block.
    /// </summary>
    public bool SendToBack() {
        if (nodeIndex == FIRST_NODE || nodeIndex == 0) {
            return false;
        }
        try {
            LayerNode aNode = nodes[nodeIndex];
            if (aNode.IsGroup) {
                int numOfChildren = 0;
                for (int i = 0; i < nodeIndex; ++i) {
                    if (nodes[i].InGroup == nodeIndex) {
                        ++numOfChildren;
                    }
                }
                // When every slot below belongs to the group, the block is already at the bottom.
                if (numOfChildren == nodeIndex) {
                    return false;
                }
                LayerNode[] nodesTemp = GetCopy();
                for (int i = 0; i < numOfChildren; ++i) {
                    nodes[i] = nodes[nodeIndex - numOfChildren + i];
                    nodes[i].InGroup = numOfChildren;
                }
                // The slots that were below the block move up by the block size, and their InGroup
                // values rise by the same amount.
                for (int i = 0; i < nodeIndex - numOfChildren; ++i) {
                    int newIndex = i + numOfChildren + 1;
                    nodes[newIndex] = nodesTemp[i];
                    if (nodes[newIndex].InGroup != -1) {
                        nodes[newIndex].InGroup += numOfChildren + 1;
                    }
                }
                nodes[numOfChildren] = aNode;
                nodeIndex = numOfChildren;
            }
            else if (aNode.InGroup == -1) {
                for (int i = nodeIndex; i > 0; --i) {
                    nodes[i] = nodes[i - 1];
                    if (nodes[i].InGroup != -1) {
                        ++nodes[i].InGroup;
                    }
                }
                aNode.InGroup = _node.InGroup = -1;
                nodes[0] = aNode;
                nodeIndex = 0;
            }
            else if (aNode.InGroup != -1) {
                // Counts the group's children to find the bottom of its block. Example: a group at
                // 5 with children at 2-4 and the selected child at 4; slots 2-3 move up one and
                // the child goes to 5 - 3 = 2.
                int inGroup = aNode.InGroup;
                int numOfChildren = 0;
                for (int i = 0; i < inGroup; ++i) {
                    if (nodes[i].InGroup == inGroup) {
                        ++numOfChildren;
                    }
                }
                for (int i = nodeIndex; i > inGroup - numOfChildren; --i) {
                    nodes[i] = nodes[i - 1];
                }
                nodes[inGroup - numOfChildren] = aNode;
                nodeIndex = inGroup - numOfChildren;
            }
            return true;
        }
        catch (Exception ex) {
            MyMsgBox.ErrorBoxDev(ex);
        }
        return false;
    }
    /// <summary>
    /// Adds a new layer and returns its slot, or -1 when the stack is full or an error is reported.
    /// With the background selected the layer goes on top; otherwise directly above the selection,
    /// in the selection's group if it has one. A pasted image names the layer Pasted_Layer;
    /// otherwise GetName names it from its content.
    /// </summary>
    public int New(LayerType layerType, Bitmap rasterImg, Bitmap pastedImage, bool visibleInFrames) {
        int selectedIndex = -1;
        try {
            if (nodeCount == 5000) {
                return selectedIndex;
            }
            LayerNode aNode = null;
            Layer aLayer = new Layer(doc, layerType, rasterImg);
            if (nodeIndex == FIRST_NODE) {
                aNode = NewNodeOnTop(aLayer, LP.Text(language, LanguageItem.RasterLayerName), false, -1, true, 100);
                selectedIndex = nodeCount - 1;
            }
            else {
                LayerNode selectedNode = nodes[nodeIndex];
                selectedIndex = nodeIndex + 1;
                // Opens slot selectedIndex by moving the slots from there up by one; the groups of
                // the moved nodes lie above them and move too, so their InGroup rises by one.
                for (int i = nodeCount; i > selectedIndex; --i) {
                    nodes[i] = nodes[i - 1];
                    if (nodes[i].InGroup != -1) {
                        ++nodes[i].InGroup;
                    }
                }
                // The selection's group index is raised by one because that group lies above the
                // insertion point and has just moved up.
                aNode = SetNode(nodeIndex + 1, aLayer, "", true, (selectedNode.InGroup == -1 ? -1 : (selectedNode.InGroup + 1)), true, 100);
                ++nodeCount;
            }
            aNode.InitFrameLayers(visibleInFrames);
            // Ownership of pastedImage passes here in both branches: a different-sized image is
            // drawn unscaled at the top left of a canvas-sized bitmap and then disposed, while a
            // same-sized one becomes the layer image directly.
            if (pastedImage != null) {
                aNode.Name = LP.Text(language, LanguageItem.Pasted_Layer);
                if (pastedImage.Width != Width || pastedImage.Height != Height) {
                    aLayer.rasterImg = MyImage.NewImage(Width, Height, horizontalResolution, verticalResolution);
                    Graphics g = Graphics.FromImage(aLayer.rasterImg);
                    g.DrawImageUnscaled(pastedImage, 0, 0);
                    g.Dispose();
                    pastedImage.Dispose();
                }
                else {
                    aLayer.rasterImg = pastedImage;
                }
            }
            else {
                aNode.Name = GetName(aNode);
            }
        }
        catch (Exception ex) {
            MyMsgBox.ErrorBoxDev(ex);
        }
        return selectedIndex;
    }
    /// <summary>
    /// Copies the selection into the slot directly above it, or, for a group, copies the group and
    /// its children as a block directly above the original block. Vector copies are moved by dupX
    /// and dupY; in animation documents the offset is zero. Nothing happens when the stack is full.
    /// </summary>
    public void Duplicate() {
        if (nodeCount == 5000) {
            return;
        }
        try {
            if (doc.IsAnimation) {
                dupX = 0;
                dupY = 0;
            }
            else if (nodeIndex != FIRST_NODE && !nodes[nodeIndex].IsRaster) {
                
                RectangleF rect = CurNode.selection0;
                int minDimension = 5;
                // Only the magnitude is compared, so a previous full-size negative offset keeps
                // its sign while a shrunk one is reset to the default.
                if (Math.Abs(dupX) != DUP_X) {
                    dupX = DUP_X;
                }
                if (Math.Abs(dupY) != DUP_Y) {
                    dupY = DUP_Y;
                }
                // Shrinks the offset, down to 5, while the copy would leave the canvas on one side
                // and the opposite direction would leave it too; the sign is then flipped if the
                // copy still overflows. Example: canvas 100 wide, rect 70 to 95: 95 + 20 > 100 but
                // 70 - 20 >= 0, so the loop stops at once and dupX becomes -20.
                while (rect.Right + dupX > Width && dupX > minDimension) {
                    if (rect.X - dupX < 0) {
                        --dupX;
                        continue;
                    }
                    break;
                }
                while (rect.Bottom + dupY > Height && dupY > minDimension) {
                    if (rect.Y - dupY < 0) {
                        --dupY;
                        continue;
                    }
                    break;
                }
                if (rect.Right + dupX > Width) {
                    dupX = -dupX;
                }
                if (rect.X + dupX < 0) {
                    dupX = -dupX;
                }
                if (rect.Bottom + dupY > Height) {
                    dupY = -dupY;
                }
                if (rect.Y + dupY < 0) {
                    dupY = -dupY;
                }
            }
            if (nodeIndex != FIRST_NODE && nodes[nodeIndex].IsGroup) {
                LayerNode aNode = nodes[nodeIndex];
                Layer aLayer = aNode.Layer;
                int numOfChildren = 0;
                for (int i = 0; i < nodeIndex; ++i) {
                    if (nodes[i].InGroup == nodeIndex) {
                        ++numOfChildren;
                    }
                }
                // The copied block needs one slot for the header plus one per child.
                if (nodeCount + 1 + numOfChildren > 5000) {
                    return;
                }
                // The copy of the old slots is taken before the new block is written over them, so
                // the nodes above can still be moved from it.
                LayerNode[] nodesTemp = GetCopy();
                int insertIndex = nodeIndex + numOfChildren + 1;
                SetNode(insertIndex, new Layer(doc, aLayer, null, null), nodes[nodeIndex]);
                for (int i = 1; i <= numOfChildren; ++i) {
                    aNode = nodes[nodeIndex - i];
                    LayerNode dstNode = SetNode(insertIndex - i, aNode.Layer, aNode);
                    dstNode.InGroup = insertIndex;
                    if (!dstNode.IsRaster) {
                        dstNode.selection0 = new RectangleF(aNode.selection0.X + dupX, aNode.selection0.Y + dupY, aNode.selection0.Width, aNode.selection0.Height);
                        dstNode.LassoMove(true, dupX, dupY);
                        dstNode.UpdateSelection(false);
                    }
                }
                // The old slots above the group move up by the block size; UpdateGroupRef works on
                // the shared node objects in nodesTemp, so moved groups' children follow them.
                for (int i = nodeIndex + 1; i < nodeCount; ++i) {
                    nodes[i + numOfChildren + 1] = nodesTemp[i];
                    UpdateGroupRef(nodesTemp, i, i + numOfChildren + 1);
                }
                nodeIndex = insertIndex;
                nodeCount += numOfChildren + 1;
                doc.LayerClick(nodeIndex);
            }
            else {
                LayerNode aNode;
                int insertIndex = 0;
                bool foundNode = false;
                // Single node: a background copy goes to slot 0 and a raster copy directly above
                // its source. For a selected vector node, the floating node is first written into
                // its slot when it differs from the slot or its layer changed, and then the
                // floating node is what gets copied.
                if (nodeIndex == FIRST_NODE) {
                    insertIndex = 0;
                    aNode = bgNode;
                }
                else if (nodes[nodeIndex].IsRaster) {
                    insertIndex = nodeIndex + 1;
                    aNode = nodes[nodeIndex];
                }
                else {//Selected vector
                    if (_node.selected) {
                        if (_node.Equals(GetNode(nodeIndex)) == false || layer.Changed) {
                            SetNode(nodeIndex, (layer.Changed ? new Layer(doc, layer, null, null) : layer), _node);
                        }
                    }
                    insertIndex = nodeIndex + 1;
                    aNode = _node;
                    foundNode = true;
                }
                // Same opening step as New: slots from insertIndex up move up one, and their
                // InGroup values follow their moved groups.
                for (int i = nodeCount; i > insertIndex; --i) {
                    nodes[i] = nodes[i - 1];
                    if (nodes[i].InGroup != -1) {
                        ++nodes[i].InGroup;
                    }
                }
                LayerNode dstNode = SetNode(insertIndex, aNode.Layer, aNode);
                // The copy's group index, if any, is raised by one because that group lies above
                // the insertion point and has just moved.
                if (dstNode.InGroup != -1) {
                    ++dstNode.InGroup;
                }
                if (foundNode) {
                    dstNode.selection0 = new RectangleF(node.selection0.X + dupX, node.selection0.Y + dupY, node.selection0.Width, node.selection0.Height);
                    dstNode.LassoMove(true, dupX, dupY);
                    dstNode.UpdateSelection(false);
                }
                // The copy becomes the selection and is loaded into the floating node.
                ++nodeIndex;
                ++nodeCount;
                SetFloatingLayer();
            }
        }
        catch (Exception ex) {
            MyMsgBox.ErrorBoxDev(ex);
        }
    }
    /// <summary>
    /// The background cannot be deleted; the result is 0.
    /// </summary>
    public int Delete(bool folderOnly, bool childrenOnly) {
        if (nodeIndex == FIRST_NODE) {
            return 0;
        }
        return Delete(nodeIndex, folderOnly, childrenOnly);
    }
    public int Delete(int index, bool folderOnly, bool childrenOnly) {
        bool cancelSelection = true;
        return Delete(index, folderOnly, childrenOnly, ref cancelSelection);
    }
    /// <summary>
    /// Removes a node and returns how many children its group had. folderOnly keeps the children,
    /// which become ungrouped because their group's ID no longer resolves; childrenOnly keeps the
    /// group node itself. The previous selection is found again by ID after slots are compacted.
    /// cancelSelection stays true unless a different node was selected and survives; otherwise the
    /// background becomes the selection.
    /// </summary>
    public int Delete(int index, bool folderOnly, bool childrenOnly, ref bool cancelSelection) {
        int i;
        int numOfChildren = 0;
        cancelSelection = true;
        try {
            if (index == -1 || nodes[index] == null) {
                return 0;
            }
            string IDtoSelect = null;
            if (nodeIndex != FIRST_NODE && index != nodeIndex) {
                IDtoSelect = nodes[nodeIndex].ID;
            }
            // Group links are saved as IDs before any slot is emptied, because compaction changes
            // slot numbers.
            UpdateIDByIndex();
            if (nodes[index].IsGroup) {
                for (i = 0; i < index; ++i) {
                    if (nodes[i] != null) {
                        if (nodes[i].InGroup == index) {
                            ++numOfChildren;
                            if (!folderOnly) {
                                nodes[i].Dispose();
                                nodes[i] = null;
                            }
                        }
                    }
                }
            }
            if (!childrenOnly) {
                nodes[index].Dispose();
                nodes[index] = null;
            }
            CleanUpNodeStack();
            UpdateIndexByID();
            nodeIndex = FIRST_NODE;
            if (!string.IsNullOrEmpty(IDtoSelect)) {
                for (i = 0; i < nodeCount; ++i) {
                    if (nodes[i].ID == IDtoSelect) {
                        nodeIndex = i;
                        cancelSelection = false;
                        break;
                    }
                }
            }
        }
        catch (Exception ex) {
            MyMsgBox.ErrorBoxDev(ex);
        }
        return numOfChildren;
    }
    /// <summary>
    /// Composites the visible stack into a new bitmap the caller owns, bottom to top. A visible
    /// background at full opacity is cloned; at lower opacity it is committed onto a new image;
    /// when hidden, a new image is made without it. Each visible non-group node is then committed;
    /// whenever Commit returns a bitmap, the previous one is disposed and replaced. Groups are
    /// skipped, as their children are drawn one by one. Null when there is no background layer or
    /// on error.
    /// </summary>
    public Bitmap GetFlatImage() {
        Bitmap bmp = null;
        try {
            if (Visible(-1)) {
                if (Opacity(-1) == 100) {
                    bmp = (Bitmap)bgLayer.rasterImg.Clone();
                }
                else {
                    bmp = MyImage.NewImage(bgLayer.rasterImg);
                    Bitmap bm2 = bgNode.Commit(bmp);
                    if (bm2 != null) {
                        bmp.Dispose();
                        bmp = null;
                        bmp = bm2;
                    }
                }
            }
            else {
                if (bgLayer != null) {
                    bmp = MyImage.NewImage(bgLayer.rasterImg);
                }
            }
            if (bmp != null) {
                for (int i = 0; i < nodeCount; ++i) {
                    if (nodes[i] == null) {
                        continue;
                    }
                    if (nodes[i].IsGroup) {
                        continue;
                    }
                    if (NodeAndGroupVisible(i)) {
                        Bitmap bm2 = nodes[i].Commit(bmp);
                        if (bm2 != null) {
                            bmp.Dispose();
                            bmp = null;
                            bmp = bm2;
                        }
                    }
                }
            }
        }
        catch (Exception ex) {
            MyMsgBox.ErrorBoxDev(ex);
        }
        return bmp;
    }
    /// <summary>
    /// Rasterizes the selected vector node into its own slot, using the floating node's current
    /// state; a selected group is merged into one raster layer instead. Requires the floating node
    /// to be selected and a non-raster slot to be selected. Ends by resetting the floating node.
    /// </summary>
    public void ConvertToRaster() {
        try {
            if (node.selected == false || nodeIndex == FIRST_NODE || nodes[nodeIndex].IsRaster) {
                return;
            }
            if (layer.IsGroup) {
                MergeGroup(true);
            }
            else {
                Layer aLayer = new Layer(doc, GetLayer(nodeIndex), null, null);
                aLayer.ConvertToRaster(node);
                SetNode(nodeIndex, aLayer);
            }
            UnSelectFloatingLayer();
        }
        catch (Exception ex) {
            MyMsgBox.ErrorBoxDev(ex);
        }
    }
    /// <summary>
    /// With the background selected and something floating, commits the floating node onto a new
    /// image and adds the result as a new raster layer. The reset at the end also runs after a
    /// reported error, but not after the early return.
    /// </summary>
    public void ConvertToNewRaster(bool visibleInFrames) {
        try {
            if (node.selected == false || nodeIndex != FIRST_NODE) {
                return;
            }
            Bitmap bm_dst = MyImage.NewImage(bgLayer.rasterImg);
            Bitmap bm = node.Commit(bm_dst);
            Utility.DisposeImage(ref bm_dst);
            New(LayerType.Raster, bm, null, visibleInFrames);
        }
        catch (Exception ex) {
            MyMsgBox.ErrorBoxDev(ex);
        }
        UnSelectFloatingLayer();
    }
    /// <summary>
    /// Flattens into the background: the visible composite becomes the background image, visible at
    /// full opacity. With visibleLayers only the nodes that took part are removed: visible
    /// non-group nodes in visible groups, and visible groups whose children are all visible; the
    /// rest stay and are re-indexed. Without it every slot is disposed. Returns false only on an
    /// exception, in which case the floating node is not reset.
    /// </summary>
    public bool Merge(bool visibleLayers) {
        try {
            SetRasterNode(FIRST_NODE, GetFlatImage());
            Visible(FIRST_NODE, true, false);
            Opacity(FIRST_NODE, 100, false);
            if (visibleLayers) {
                UpdateIDByIndex();
                for (int i = 0; i < nodeCount; ++i) {
                    if (nodes[i] != null) {
                        if (nodes[i].IsGroup) {
                            if (nodes[i].Visible && AllLayerInGroupVisible(i)) {
                                nodes[i].Dispose();
                                nodes[i] = null;
                            }
                        }
                        else {
                            if (NodeAndGroupVisible(i)) {
                                nodes[i].Dispose();
                                nodes[i] = null;
                            }
                        }
                    }
                }
                CleanUpNodeStack();
                UpdateIndexByID();
                nodeIndex = FIRST_NODE;
            }
            else {
                DisposeNodes(false);
            }
        }
        catch {
            return false;
        }
        UnSelectFloatingLayer();
        return true;
    }
    /// <summary>
    /// Replaces the children of the selected group with one layer drawn from the visible ones, and
    /// returns false when the selection is not a group or has no visible child. If any visible
    /// child is raster, or alwaysToRaster is set, they are drawn onto a new raster layer. Otherwise
    /// each is rendered to an image with its bounds, and the images are joined into one bitmap that
    /// becomes the floating image of a vector node.
    /// </summary>
    public bool MergeGroup(bool alwaysToRaster) {
        try {
            if (nodeIndex == FIRST_NODE || nodes[nodeIndex].IsGroup == false) {
                return false;
            }
            bool hasRasterChild = alwaysToRaster;
            int numOfChildren = 0;
            for (int i = 0; i < nodeIndex; ++i) {
                if (nodes[i].InGroup == nodeIndex && Visible(i)) {
                    ++numOfChildren;
                    if (nodes[i].IsRaster) {
                        hasRasterChild = true;
                    }
                }
            }
            if (numOfChildren == 0) {
                return false;
            }
            if (hasRasterChild) {
                Layer aLayer = new Layer(doc, LayerType.Raster, null);
                for (int i = 0; i < nodeIndex; ++i) {
                    if (nodes[i].InGroup == nodeIndex && Visible(i)) {
                        aLayer.DrawLayerOnRasterImg(nodes[i]);
                    }
                }
                nodeIndex -= Delete(false, true);
                SetNode(nodeIndex, aLayer, CurNode);
            }
            else {
                Rectangle[] rect = new Rectangle[numOfChildren];
                Bitmap[] bm = new Bitmap[numOfChildren];
                int count = 0;
                for (int i = 0; i < nodeIndex; ++i) {
                    if (nodes[i].InGroup == nodeIndex && Visible(i)) {
                        if (count >= numOfChildren) {
                            break;
                        }
                        rect[count] = nodes[i].ConvertVectorToFloatingImage(ref bm[count], this.horizontalResolution, this.verticalResolution);
                        ++count;
                    }
                }
                if (count > 0) {
                    // GetBounds gives the union: rectangles 0,0,10,10 and 20,5,10,10 give
                    // 0,0,30,15, and each image is drawn at its offset from that corner.
                    RectangleF bounds = GetBounds(rect, count);
                    Bitmap bm_dst = MyImage.NewImage((int)(bounds.Width), (int)(bounds.Height), this.horizontalResolution, this.verticalResolution);
                    Graphics g = Graphics.FromImage(bm_dst);
                    for (int i = 0; i < count; ++i) {
                        if (bm[i] != null) {
                            g.DrawImage(bm[i], new PointF(rect[i].X - bounds.X, rect[i].Y - bounds.Y));
                        }
                    }
                    g.Dispose();
                    g = null;
                    nodeIndex -= Delete(false, true);
                    LayerNode aNode = SetNode(nodeIndex, FromVectorToFloating(GetLayer(nodeIndex), bm_dst, bounds), nodes[nodeIndex].Name, false, -1, true, 100);
                    aNode.ResetLayer();
                    
                    aNode.interpolationMode = InterpolationMode.Bilinear;
                    aNode.Angle = 0;
                    aNode.UpdateSelection(bounds, false);
                }
            }
            return true;
        }
        catch (Exception ex) {
            MyMsgBox.ErrorBoxDev(ex);
        }
        return false;
    }
    /// <summary>
    /// Merges the selection into the node below. A selected group, or a group directly below, is
    /// first merged into one node. The lowest slot is drawn onto a copy of the background and
    /// deleted. Otherwise, if either node is raster, the lower one is made raster and the upper
    /// drawn onto it; if both are vector, they are rendered and joined into one vector node keeping
    /// the lower node's name and group. The upper slot is removed and the lower one selected.
    /// </summary>
    public bool MergeDown() {
        try {
            if (nodeIndex == -1) {
                return false;
            }
            if (nodes[nodeIndex].IsGroup) {
                if (MergeGroup(false) == false) {
                    return false;
                }
            }
            if (nodeIndex > 0 && nodes[nodeIndex - 1].IsGroup) {
                // MergeGroup works on nodeIndex, so the index is lowered for the call and put back
                // after it.
                --nodeIndex;
                if (MergeGroup(false) == false) {
                    ++nodeIndex;
                    return false;
                }
                ++nodeIndex;
            }
            if (nodeIndex == 0) {
                Layer aLayer = bgNode.Layer.Clone(doc);
                aLayer.DrawLayerOnRasterImg(nodes[0]);
                SetBgNode(aLayer);
                Delete(0, false, false);
                nodeIndex = -1;
                return true;
            }
            int srcIndex = nodeIndex;
            int dstIndex = nodeIndex - 1;
            if (nodes[srcIndex].IsRaster || nodes[dstIndex].IsRaster) {
                // The lower slot is re-pointed at a new Layer made from its current one, and the
                // drawing goes into that new Layer.
                LayerNode dstNode = SetNode(dstIndex, new Layer(doc, GetLayer(dstIndex), null, null));
                if (dstNode.IsRaster == false) {
                    dstNode.Layer.ConvertToRaster(dstNode);
                }
                dstNode.Layer.DrawLayerOnRasterImg(nodes[srcIndex]);
            }
            else {
                Rectangle[] rect = new Rectangle[2];
                Bitmap[] bm = new Bitmap[2];
                int count = 2;
                rect[0] = nodes[dstIndex].ConvertVectorToFloatingImage(ref bm[0], this.horizontalResolution, this.verticalResolution);
                rect[1] = nodes[srcIndex].ConvertVectorToFloatingImage(ref bm[1], this.horizontalResolution, this.verticalResolution);
                RectangleF bounds = GetBounds(rect, count);
                Bitmap bm_dst = MyImage.NewImage((int)(bounds.Width), (int)(bounds.Height), this.horizontalResolution, this.verticalResolution);
                Graphics g = Graphics.FromImage(bm_dst);
                for (int i = 0; i < count; ++i) {
                    if (bm[i] != null) {
                        g.DrawImage(bm[i], new PointF(rect[i].X - bounds.X, rect[i].Y - bounds.Y));
                    }
                }
                g.Dispose();
                g = null;
                LayerNode aNode = SetNode(dstIndex, FromVectorToFloating(GetLayer(dstIndex), bm_dst, bounds), nodes[dstIndex].Name, false, nodes[dstIndex].InGroup, true, 100);
                aNode.ResetLayer();
                
                aNode.interpolationMode = InterpolationMode.Bilinear;
                aNode.Angle = 0;
                aNode.UpdateSelection(bounds, false);
            }
            // Removing the upper slot does not move the lower one, so dstIndex is still the merged
            // node afterwards.
            Delete(srcIndex, false, false);
            nodeIndex = dstIndex;
            return true;
        }
        catch (Exception ex) {
            MyMsgBox.ErrorBoxDev(ex);
        }
        return false;
    }
    /// <summary>
    /// Builds a layer from orgLayer that carries floatingImg, with its type set to Vector.
    /// </summary>
    public Layer FromVectorToFloating(Layer orgLayer, Bitmap floatingImg, RectangleF bounds) {
        return new Layer(doc, orgLayer, null, floatingImg) { Type = LayerType.Vector };
    }
    /// <summary>
    /// Union of the first count rectangles, taken as the bounds of a path holding them all.
    /// </summary>
    private RectangleF GetBounds(Rectangle[] rect, int count) {
        using (GraphicsPath path = new GraphicsPath()) {
            for (int i = 0; i < count; ++i) {
                path.AddRectangle(rect[i]);
            }
            return path.GetBounds();
        }
    }
    /// <summary>
    /// Default name from content, first match wins: the first 20 characters of plain text (a
    /// 25-character text gives its first 20), the text-art filter name, the name of the background
    /// effect, the group name, else the raster layer name, which is also returned after an error.
    /// </summary>
    public string GetName(LayerNode aNode) {
        try {
            Layer aLayer = aNode.Layer;
            if (aLayer.textTool != null && aNode.showText && !aNode.showTextArt) {
                return (aLayer.textTool.Text.Length > 20 ? aLayer.textTool.Text.Substring(0, 20) : aLayer.textTool.Text);
            }
            if (aLayer.perCharFilter != null && aNode.showText && aNode.showTextArt) {
                return LP.Name(language, EffectType.TextArtFilter);
            }
            if (aNode.showBackground) {
                return LP.Name(language, aNode.showEffect);
            }
            if (aLayer.Type == LayerType.Group) {
                return LP.Text(language, LanguageItem.GroupName);
            }
            return LP.Text(language, LanguageItem.RasterLayerName);
        }
        catch (Exception ex) {
            MyMsgBox.ErrorBoxDev(ex);
        }
        return LP.Text(language, LanguageItem.RasterLayerName);
    }
    /// <summary>
    /// Writes the floating node back into the stack and resets it. Nothing happens unless the
    /// floating node is selected with a valid selection and either differs from the selected slot
    /// or has a changed layer. A group only records history. With newLayer or the background
    /// selected, a new node goes on top, named from name or, when that is empty, from its content;
    /// a raster selection receives the content through ApplyToBackground; a vector slot is replaced
    /// by a copy of the floating node.
    /// </summary>
    public void Commit(EffectType effectType, bool newLayer, string name, bool visibleInFrames) {
        try {
            if (_node.ValidSelection == false || nodeSelected == false || (_node.Equals(GetNode(nodeIndex)) && layer.Changed == false)) {
                return;
            }
            // Updating an existing slot needs at least one slot; a new layer does not.
            if (newLayer == false && nodeCount == 0) {
                return;
            }
            if (layer.IsGroup) {
                doc.history.AddLayers(effectType);
            }
            else {//Not group
                if (newLayer) {
                    // Forcing FIRST_NODE routes the content into the new-node branch below.
                    nodeIndex = FIRST_NODE;//New layer
                }
                if (nodeIndex == FIRST_NODE) {
                    // When the stack is full the content is not stored, but the floating node is
                    // still reset below.
                    if (nodeCount < 5000) {
                        LayerNode aNode = NewNodeOnTop(new Layer(doc, layer, null, null), _node);
                        aNode.Name = (name == "" ? GetName(_node) : name);
                        aNode.InitFrameLayers(visibleInFrames);
                        doc.history.AddLayers(effectType);
                    }
                }
                else if (nodes[nodeIndex].IsRaster) {
                    ApplyToBackground();
                }
                else {
                    // The floating layer itself is stored when it changed; otherwise the slot
                    // keeps its old Layer and takes only the node's settings.
                    SetNode(nodeIndex, (layer.Changed ? layer : nodes[nodeIndex].Layer), _node);
                    doc.history.AddLayer(effectType, nodeIndex, false);
                    int inGroup = nodes[nodeIndex].InGroup;
                    // The enclosing group's rectangle is recomputed from its vector children so it
                    // still surrounds the edited child.
                    if (inGroup != -1) {
                        nodes[inGroup].UpdateSelection(GroupGetBounds(inGroup, -1, false), false);
                    }
                }
            }
            UnSelectFloatingLayer();
        }
        catch (Exception ex) {
            MyMsgBox.ErrorBoxDev(ex);
        }
    }
    /// <summary>
    /// Draws the selected raster layer onto a copy of the background, installs the copy as the
    /// background and deletes the raster slot. Does nothing unless a raster slot is selected.
    /// </summary>
    public void ApplyRasterToBackground() {
        if (!(nodeIndex != FIRST_NODE && CurLayer.IsRaster)) {
            return;
        }
        try {
            Layer aLayer = bgNode.Layer.Clone(doc);
            aLayer.DrawLayerOnRasterImg(CurNode);
            SetBgNode(aLayer);
            Delete(false, false);
        }
        catch (Exception ex) {
            MyMsgBox.ErrorBoxDev(ex);
        }
    }
    /// <summary>
    /// Draws the floating content into the raster target from RasterIndex, the selected raster slot
    /// or the background. For a floating group, its visible vector children are drawn instead. A
    /// non-raster selection (a vector node, or a group with all its children) is then deleted,
    /// since its content now lives in the raster. The reset and the CombineAllLayers entry also run
    /// after a reported error.
    /// </summary>
    public void ApplyToBackground() {
        if (!nodeSelected) {
            return;
        }
        try {
            int rasterIndex = RasterIndex;
            Layer aLayer = GetLayer(rasterIndex).Clone(doc);
            if (layer.IsGroup) {
                for (int i = 0; i < nodeIndex; ++i) {
                    if (nodes[i].IsVector && nodes[i].InGroup == nodeIndex && Visible(i)) {
                        aLayer.DrawLayerOnRasterImg(nodes[i]);
                    }
                }
            }
            else {
                aLayer.DrawLayerOnRasterImg(_node);
            }
            SetNode(rasterIndex, aLayer);
            if (nodeIndex != FIRST_NODE) {
                if (nodes[nodeIndex].IsRaster == false) {
                    Delete(false, false);
                }
            }
        }
        catch (Exception ex) {
            MyMsgBox.ErrorBoxDev(ex);
        }
        UnSelectFloatingLayer();
        doc.history.AddLayers(EffectType.CombineAllLayers);
    }
    public void ClearLayerPictures() {
        if (bgLayer != null) {
            bgLayer.ClearLayerPicture();
        }
        for (int i = 0; i < nodeCount; ++i) {
            if (GetLayer(i) != null) {
                GetLayer(i).ClearLayerPicture();
            }
        }
    }
    /// <summary>
    /// With disposeTable, every registered Layer is disposed and the table emptied; without it the
    /// layers stay alive, which matters when the table list is shared with a clone. Nodes, the
    /// background node and the floating node are disposed in both cases.
    /// </summary>
    public void Dispose(bool disposeTable) {
        if (disposeTable) {
            for (int i = 0; i < layerTable.Count; ++i) {
                if (layerTable[i] != null) {
                    layerTable[i].Dispose();
                    layerTable[i] = null;
                }
            }
            layerTable.Clear();
        }
        DisposeNodes(true);
        if (_node != null) {
            _node.Dispose();
            _node = null;
        }
    }
    /// <summary>
    /// Disposes the slots, and the background node when asked; nodeCount becomes 0 and the
    /// background becomes the selection. Layers in the table are not touched.
    /// </summary>
    public void DisposeNodes(bool disposeBgNode) {
        try {
            if (disposeBgNode && bgNode != null) {
                bgNode.Dispose();
                bgNode = null;
            }
            for (int i = 0; i < nodeCount; ++i) {
                if (nodes[i] != null) {
                    nodes[i].Dispose();
                    nodes[i] = null;
                }
            }
            nodeCount = 0;
            nodeIndex = FIRST_NODE;
        }
        catch (Exception ex) {
            MyMsgBox.ErrorBoxDev(ex);
        }
    }
    /// <summary>
    /// Finds the row that shows the selection, or -1. If the first search fails, Recover repairs
    /// the stack and the search runs once more; Recover does not rebuild the row lists, it can only
    /// change nodeIndex.
    /// </summary>
    public int GetExpandedlayersIndex() {
        try {
            for (int i = 0; i < expandedNodeCount; ++i) {
                if (expandedIndices[i] == nodeIndex) {
                    return i;
                }
            }
        } catch (Exception ex) {
            MyMsgBox.ErrorBoxDev(ex);
        }
        Recover();
        try {
            for (int i = 0; i < expandedNodeCount; ++i) {
                if (expandedIndices[i] == nodeIndex) {
                    return i;
                }
            }
        }
        catch (Exception ex) {
            MyMsgBox.ErrorBoxDev(ex);
        }
        return -1;
    }
    /// <summary>
    /// Repairs an inconsistent stack: closes null holes, re-centres raster images whose size
    /// differs from the document onto document-size images, clears the background's group link,
    /// fixes group links, and resets an out-of-range nodeIndex to the background.
    /// </summary>
    public void Recover() {
        try {
            for (int i = 0; i < nodeCount; ++i) {
                if (nodes[i] == null) {
                    CleanUpNodeStack();
                    break;
                }
            }
            for (int i = 0; i < nodeCount; ++i) {
                Bitmap bm = GetLayer(i).rasterImg;
                if (nodes[i].IsRaster) {
                    if (bm != null) {
                        // Example: document 800 x 600 and an image 780 x 600 give xd = 10 and yd =
                        // 0; the image is drawn unscaled onto a new 800 x 600 image.
                        if (bm.Width != Width || bm.Height != Height) {
                            int xd = (Width - bm.Width) / 2;
                            int yd = (Height - bm.Height) / 2;
                            Bitmap aImg = MyImage.NewImage(Width, Height, horizontalResolution, verticalResolution);
                            Graphics g = Graphics.FromImage(aImg);
                            g.DrawImageUnscaled(bm, xd, yd);
                            g.Dispose();
                            SetRasterNode(i, aImg);
                        }
                    }
                }
            }
            if (bgNode != null) {
                bgNode.InGroup = FIRST_NODE;
            }
            // Walks from the top so the node above is already repaired. Groups and the top slot
            // become ungrouped; a grouped node right under an ungrouped non-group node is
            // ungrouped; a link that does not point above the node, is out of range, or points at
            // an empty slot or a non-group takes the value of the node above. Ungrouped nodes stay
            // as they are.
            for (int i = nodeCount - 1; i >= 0; --i) {
                LayerNode bNode = nodes[i];
                if (bNode.IsGroup || i == nodeCount - 1) {
                    bNode.InGroup = -1;
                    continue;
                }
                if (bNode.InGroup != -1) {
                    if (nodes[i + 1].InGroup == -1 && nodes[i + 1].IsGroup == false) {
                        bNode.InGroup = -1;
                    }
                    else {
                        if (bNode.InGroup <= i || bNode.InGroup < FIRST_NODE || bNode.InGroup >= nodeCount) {
                            bNode.InGroup = nodes[i + 1].InGroup;
                            continue;
                        }
                        if (nodes[bNode.InGroup] == null) {
                            bNode.InGroup = nodes[i + 1].InGroup;
                            continue;
                        }
                        if (nodes[bNode.InGroup].IsGroup == false) {
                            bNode.InGroup = nodes[i + 1].InGroup;
                            continue;
                        }
                    }
                }
            }
            if (nodeIndex < FIRST_NODE || nodeIndex > nodeCount - 1) {
                nodeIndex = FIRST_NODE;
            }
        }
        catch (Exception ex) {
            MyMsgBox.ErrorBoxDev(ex);
        }
    }
    /// <summary>
    /// Rebuilds the row lists: groups and ungrouped nodes always appear, grouped nodes only when
    /// their group is expanded. Recover runs first so the InGroup values used as indices here have
    /// been repaired.
    /// </summary>
    public void UpdateExpandedLayers() {
        Recover();
        int foundCount = 0;
        for (int i = 0; i < nodeCount; ++i) {
            bool found = false;
            if (nodes[i].IsGroup) {
                found = true;
            }
            else if (nodes[i].InGroup == -1) {
                found = true;
            }
            else if (nodes[nodes[i].InGroup].Expanded) {
                found = true;
            }
            if (found) {
                expandedNodes[foundCount] = nodes[i];
                expandedIndices[foundCount] = i;
                ++foundCount;
            }
        }
        expandedNodeCount = foundCount;
    }
    /// <summary>
    /// Inserts a new expanded group. With the background selected it goes on top and stays empty.
    /// Above a selected group it goes directly above that group; above an ungrouped node it goes
    /// directly above and takes that node as its first child; for a grouped node it goes directly
    /// above that node's group.
    /// </summary>
    public void GroupNew() {
        try {
            string name = LP.Text(language, LanguageItem.GroupName);
            if (nodeIndex == FIRST_NODE) {
                NewNodeOnTop(new Layer(doc, LayerType.Group, null), name, true, -1, true, 100);
                return;
            }
            LayerNode aNode = nodes[nodeIndex];
            int index = nodeCount;
            if (aNode.IsGroup) {
                index = nodeIndex + 1;
            }
            else if (aNode.InGroup == -1) {
                index = nodeIndex + 1;
                _node.InGroup = aNode.InGroup = index;
            }
            else {
                index = aNode.InGroup + 1;
            }
            // Opens slot index by moving slots from there up by one; moved nodes' group links rise
            // by one along with their groups.
            for (int i = nodeCount - 1; i >= index; --i) {
                nodes[i + 1] = nodes[i];
                if (nodes[i + 1].InGroup != -1) {
                    ++nodes[i + 1].InGroup;
                }
            }
            SetNode(index, new Layer(doc, LayerType.Group, null), name, true, -1, true, 100);
            ++nodeCount;
        }
        catch (Exception ex) {
            MyMsgBox.ErrorBoxDev(ex);
        }
    }
    /// <summary>
    /// Union of the rectangles of a group's vector children, either their current ones (frameIndex
    /// -1) or those stored for an animation frame. With saveOrginalData each child's vector data is
    /// also backed up to orgVectorData. Raster children are ignored; a non-group, an out-of-range
    /// index or a group without vector children gives an empty rectangle.
    /// </summary>
    public RectangleF GroupGetBounds(int index, int frameIndex, bool saveOrginalData) {
        RectangleF rect = new RectangleF(0, 0, 0, 0);
        if (index == -1 || index >= nodeCount) {
            return rect;
        }
        try {
            bool isFirst = true;
            if (nodes[index].IsGroup) {
                for (int i = 0; i < index; ++i) {
                    if (nodes[i].IsVector && nodes[i].InGroup == index) {
                        RectangleF aRect;
                        if (frameIndex == -1) {
                            aRect = nodes[i].selection0;
                        }
                        else {
                            aRect = nodes[i].frames(frameIndex).vectorData.selection0;
                        }
                        if (saveOrginalData) {
                            nodes[i].orgVectorData = nodes[i].VectorData.Clone();
                        }
                        if (isFirst == true) {
                            rect = aRect;
                            isFirst = false;
                        }
                        else {
                            // Grows rect to include aRect; on the left and top, Width and Height
                            // are raised before X and Y move. Example: rect 10,10,20,20 and aRect
                            // 5,15,40,5 give X 5 and Width 25, then aRect's right edge 45 exceeds
                            // 30, so Width = 45 - 5 = 40.
                            if (aRect.X < rect.X) {
                                rect.Width += rect.X - aRect.X;
                                rect.X = aRect.X;
                            }
                            if (aRect.Y < rect.Y) {
                                rect.Height += rect.Y - aRect.Y;
                                rect.Y = aRect.Y;
                            }
                            if (aRect.Right > rect.Right) {
                                rect.Width = aRect.Right - rect.X;
                            }
                            if (aRect.Bottom > rect.Bottom) {
                                rect.Height = aRect.Bottom - rect.Y;
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex) {
            MyMsgBox.ErrorBoxDev(ex);
        }
        return rect;
    }
    /// <summary>
    /// Draws a group's children: raster children draw their picture into rasterRect, while vector
    /// children are mapped from document space, where the group spans groupBounds, into vectorRect.
    /// Nothing is drawn for an out-of-range index or a non-group.
    /// </summary>
    public void GroupDraw(int index, Graphics g, RectangleF groupBounds, Rectangle rasterRect, RectangleF vectorRect, bool tween) {
        if (index == -1 || index >= nodeCount) {
            return;
        }
        int i;
        try {
            if (nodes[index].IsGroup) {
                for (i = 0; i < index; ++i) {
                    if (nodes[i].InGroup != index) {
                        continue;
                    }
                    // Each child starts from an untransformed, unclipped Graphics.
                    g.ResetTransform();
                    g.ResetClip();
                    if (nodes[i].IsRaster) {
                        nodes[i].Layer.DrawLayerPicture(g, rasterRect, tween);
                    }
                    else if (nodes[i].IsVector) {
                        RectangleF rect = nodes[i].selection0;
                        // Example: groupBounds at X 100 and 100 wide, drawn into a vectorRect 50
                        // wide, give xScale 0.5, so a child at X 140 lands 20 right of
                        // vectorRect.X. The drawing scale is the smaller ratio as a percentage.
                        float xScale = vectorRect.Width / groupBounds.Width;
                        float yScale = vectorRect.Height / groupBounds.Height;
                        RectangleF aRect = vectorRect;
                        aRect.X += (rect.X - groupBounds.X) * xScale;
                        aRect.Y += (rect.Y - groupBounds.Y) * yScale;
                        aRect.Width = rect.Width * xScale;
                        aRect.Height = rect.Height * yScale;
                        float scale = 100.0f * Math.Min(xScale, yScale);
                        nodes[i].DrawSelection(g, Utility.GetIntRectangle(aRect), rect, aRect, false, new PointF(0, 0), scale, false, false, false, true, false, true);
                    }
                }
            }
        }
        catch (Exception ex) {
            MyMsgBox.ErrorBoxDev(ex);
        }
    }
    /// <summary>
    /// Moves the floating node by dx, dy. For a group, the target rectangle is worked out and the
    /// other overload moves the children with it. With snap to grid, the snapped position is found
    /// by moving the node temporarily and then putting selection0 back, because the other overload
    /// needs the old rectangle to place the children.
    /// </summary>
    public void GroupMove(float dx, float dy) {
        try {
            if (layer.IsGroup) {
                if (doc.snapToGrid) {
                    RectangleF orgBounds = node.selection0;
                    node.selection0 = new RectangleF(node.selection0.X + dx, node.selection0.Y + dy, node.selection0.Width, node.selection0.Height);
                    node.SnapToGrid();
                    RectangleF bounds = node.selection0;
                    node.selection0 = orgBounds;
                    GroupMove(bounds, true);
                }
                else {
                    RectangleF bounds = node.selection0;
                    bounds.X += dx;
                    bounds.Y += dy;
                    GroupMove(bounds, true);
                }
            }
            else {
                // A single node moves its rectangle, lasso and selection together; snapping
                // happens after the move, and the selection is refreshed again.
                node.selection0 = new RectangleF(node.selection0.X + dx, node.selection0.Y + dy, node.selection0.Width, node.selection0.Height);
                node.LassoMove(true, dx, dy);
                node.UpdateSelection(false);
                if (doc.snapToGrid) {
                    node.SnapToGrid();
                    node.UpdateSelection(false);
                }
            }
        }
        catch (Exception ex) {
            MyMsgBox.ErrorBoxDev(ex);
        }
    }
    /// <summary>
    /// Maps each vector child from the group's current rectangle (selection0 or selection, as
    /// isSelection0 says) to bounds, scaling its offset and size by the width and height ratios,
    /// then sets the group's own rectangle to bounds. Example: group 0,0,100,100 to 50,0,200,100
    /// and a child at X 10, 20 wide: X = 0 + 10 * 2 + 50 = 70, width 40. A zero-size group
    /// rectangle gives infinite or NaN values, since float division does not throw.
    /// </summary>
    public void GroupMove(RectangleF bounds, bool isSelection0) {
        try {
            if (layer.IsGroup) {
                for (int i = 0; i < nodeIndex; ++i) {
                    if (nodes[i].IsVector && nodes[i].InGroup == nodeIndex) {
                        RectangleF rect = isSelection0 ? nodes[i].selection0 : nodes[i].selection;
                        RectangleF rect1 = isSelection0 ? node.selection0 : node.selection;
                        rect.X = rect1.X + (rect.X - rect1.X) * bounds.Width / rect1.Width;
                        rect.Y = rect1.Y + (rect.Y - rect1.Y) * bounds.Height / rect1.Height;
                        rect.X += bounds.X - rect1.X;
                        rect.Y += bounds.Y - rect1.Y;
                        rect.Width *= bounds.Width / rect1.Width;
                        rect.Height *= bounds.Height / rect1.Height;
                        if (isSelection0) {
                            nodes[i].LassoScale(true, rect);
                            nodes[i].UpdateSelection(rect, false);
                        }
                        else {
                            nodes[i].LassoScale(false, rect);
                            nodes[i].UpdateSelection(rect, true);
                        }
                    }
                }
                if (isSelection0) {
                    node.UpdateSelection(bounds, false);
                }
                else {
                    node.UpdateSelection(bounds, true);
                }
            }
        }
        catch (Exception ex) {
            MyMsgBox.ErrorBoxDev(ex);
        }
    }
    /// <summary>
    /// Rotates the floating node by a given angle or toward a point. For a group, each vector child
    /// is turned by the same change of angle around the group's rotation centre: its centre offset
    /// is rotated, the child is placed so its centre lands there, and its own angle rises by the
    /// same amount.
    /// </summary>
    public void GroupRotate(float angle, PointF point, bool useAngle) {
        try {
            if (layer.IsGroup) {
                PointF orgPoint = node.CenterRotation;
                float orgAngle = node.Angle;
                float dAngle = 0;
                if (useAngle) {
                    node.Angle = angle;
                }
                else {
                    node.SetAngle(point.X, point.Y);
                }
                dAngle = node.Angle - orgAngle;
                // Degrees to radians: a change of 90 gives π / 2, about 1.5708.
                double val = Math.PI / 180.0 * dAngle;
                for (int i = 0; i < nodeIndex; ++i) {
                    if (nodes[i].IsVector && nodes[i].InGroup == nodeIndex) {
                        PointF pt = nodes[i].CenterRotation;
                        float xd = pt.X - orgPoint.X;
                        float yd = pt.Y - orgPoint.Y;
                        PointF ptNew = MyMath.RotZ(val, xd, yd);
                        // UpdateSelection takes a top-left corner: the new centre minus half of
                        // the child's current size.
                        nodes[i].UpdateSelection(true, orgPoint.X + ptNew.X - nodes[i].selection.Width / 2, orgPoint.Y + ptNew.Y - nodes[i].selection.Height / 2);
                        nodes[i].Angle += dAngle;
                        nodes[i].RotatePolygon();
                        nodes[i].RotateSymmetricShape();
                    }
                }
            }
            else {
                if (useAngle) {
                    node.Angle = angle;
                }
                else {
                    node.SetAngle(point.X, point.Y);
                }
                node.RotatePolygon();
                node.RotateSymmetricShape();
            }
        }
        catch (Exception ex) {
            MyMsgBox.ErrorBoxDev(ex);
        }
    }
    /// <summary>
    /// Recomputes polygon bounds after a rotation, for the floating node or for each vector child
    /// of the selected group.
    /// </summary>
    public void GroupRotateEnd() {
        try {
            if (node.IsGroup) {
                for (int i = 0; i < nodeIndex; ++i) {
                    if (nodes[i].IsVector && nodes[i].InGroup == nodeIndex) {
                        if (nodes[i].IsPolygon()) {
                            nodes[i].polygon.UpdateBounds();
                        }
                        nodes[i].GetPolygonBounds();
                    }
                }
            }
            else {
                if (node.IsPolygon()) {
                    node.polygon.UpdateBounds();
                }
                node.GetPolygonBounds();
            }
        }
        catch (Exception ex) {
            MyMsgBox.ErrorBoxDev(ex);
        }
    }
    /// <summary>
    /// Flips text and clip art. In a group, each vector child showing text or clip art is mirrored
    /// inside the group's rectangle and has its flip flags toggled; other children are not moved.
    /// Example, horizontal: group from 0 to 100 and a child from 10 to 30 give a new X of 0 + 100 -
    /// 30 = 70, so the child spans 70 to 90. Nothing happens unless the floating node is selected.
    /// </summary>
    public void GroupFlip(bool horizontal) {
        if (!node.selected) {
            return;
        }
        try {
            if (layer.IsGroup) {
                for (int i = 0; i < nodeIndex; ++i) {
                    Layer aLayer = GetLayer(i);
                    if (nodes[i].IsVector && nodes[i].InGroup == nodeIndex) {
                        if ((nodes[i].showText && aLayer.textTool != null) || (nodes[i].showBackground && (aLayer.clipArt1 != null || aLayer.clipArt2 != null))) {
                            if (horizontal) {
                                nodes[i].UpdateSelection(false, node.selection0.X + node.selection0.Right - nodes[i].selection0.Right, nodes[i].selection0.Y);
                                if (nodes[i].showText && aLayer.textTool != null) {
                                    aLayer.textTool.FlipX = !aLayer.textTool.FlipX;
                                }
                                if (nodes[i].showBackground && aLayer.clipArt1 != null) {
                                    aLayer.clipArt1.FlipX = !aLayer.clipArt1.FlipX;
                                }
                                if (nodes[i].showBackground && aLayer.clipArt2 != null) {
                                    aLayer.clipArt2.FlipX = !aLayer.clipArt2.FlipX;
                                }
                            }
                            else {
                                nodes[i].UpdateSelection(false, nodes[i].selection0.X, node.selection0.Y + node.selection0.Bottom - nodes[i].selection0.Bottom);
                                if (nodes[i].showText && aLayer.textTool != null) {
                                    aLayer.textTool.FlipY = !aLayer.textTool.FlipY;
                                }
                                if (nodes[i].showBackground && aLayer.clipArt1 != null) {
                                    aLayer.clipArt1.FlipY = !aLayer.clipArt1.FlipY;
                                }
                                if (nodes[i].showBackground && aLayer.clipArt2 != null) {
                                    aLayer.clipArt2.FlipY = !aLayer.clipArt2.FlipY;
                                }
                            }
                        }
                    }
                }
            }
            else {
                if (node.showText && layer.textTool != null) {
                    if (horizontal) {
                        layer.textTool.FlipX = !layer.textTool.FlipX;
                    }
                    else {
                        layer.textTool.FlipY = !layer.textTool.FlipY;
                    }
                }
                if (node.showBackground && layer.clipArt1 != null) {
                    if (horizontal) {
                        layer.clipArt1.FlipX = !layer.clipArt1.FlipX;
                    }
                    else {
                        layer.clipArt1.FlipY = !layer.clipArt1.FlipY;
                    }
                }
                if (node.showBackground && layer.clipArt2 != null) {
                    if (horizontal) {
                        layer.clipArt2.FlipX = !layer.clipArt2.FlipX;
                    }
                    else {
                        layer.clipArt2.FlipY = !layer.clipArt2.FlipY;
                    }
                }
            }
        }
        catch (Exception ex) {
            MyMsgBox.ErrorBoxDev(ex);
        }
    }
    /// <summary>
    /// Same mirroring as GroupFlip, for polygon children only; a single node flips its polygon in
    /// place.
    /// </summary>
    public void GroupFlipPolygon(bool horizontal) {
        if (!node.selected) {
            return;
        }
        try {
            if (layer.IsGroup) {
                for (int i = 0; i < nodeIndex; ++i) {
                    if (nodes[i].IsVector && nodes[i].InGroup == nodeIndex && nodes[i].IsPolygon()) {
                        if (horizontal) {
                            nodes[i].UpdateSelection(false, node.selection0.X + node.selection0.Right - nodes[i].selection0.Right, nodes[i].selection0.Y);
                            nodes[i].polygon.FlipX();
                        }
                        else {
                            nodes[i].UpdateSelection(false, nodes[i].selection0.X, node.selection0.Y + node.selection0.Bottom - nodes[i].selection0.Bottom);
                            nodes[i].polygon.FlipY();
                        }
                    }
                }
            }
            else {
                if (node.IsPolygon()) {
                    if (horizontal) {
                        node.polygon.FlipX();
                    }
                    else {
                        node.polygon.FlipY();
                    }
                }
            }
        }
        catch (Exception ex) {
            MyMsgBox.ErrorBoxDev(ex);
        }
    }
    /// <summary>
    /// Calls Restore on each vector child of the selected group, then resets the floating node.
    /// </summary>
    public void GroupRestore() {
        try {
            for (int i = 0; i < nodeIndex; ++i) {
                if (nodes[i].IsVector && nodes[i].InGroup == nodeIndex) {
                    nodes[i].Restore();
                }
            }
            UnSelectFloatingLayer();
        }
        catch (Exception ex) {
            MyMsgBox.ErrorBoxDev(ex);
        }
    }
    /// <summary>
    /// Replaces frame 0 of the background and every slot with a clone of its frameLayer, disposing
    /// the old frame first. Requires the background node and all slots to exist.
    /// </summary>
    public void InitFrames() {
        if (bgNode.frames(0) != null)
            bgNode.frames(0).Dispose();
        bgNode.frames(0, bgNode.frameLayer.Clone());
        for (int i = 0; i < nodeCount; ++i) {
            if (nodes[i].frames(0) != null)
                nodes[i].frames(0).Dispose();
            nodes[i].frames(0, nodes[i].frameLayer.Clone());
        }
    }
    /// <summary>
    /// For frame j, slot j is the only slot initialized with true; the background is too, and all
    /// other slots get false.
    /// </summary>
    public void InitFrames(int j) {
        if (bgNode != null) {
            bgNode.frames(j).Init(true, 100);
        }
        for (int i = 0; i < nodeCount; ++i) {
            if (i == j) {
                nodes[i].frames(j).Init(true, 100);
            }
            else {
                nodes[i].frames(j).Init(false, 100);
            }
        }
    }
    /// <summary>
    /// Builds count frames per non-group node. k counts only non-group nodes, so the k-th one is
    /// visible in frame k alone and its group is made visible in that frame too; with count equal
    /// to NodeCountNoGroups each frame shows exactly one non-group layer.
    /// </summary>
    public void InitFramesPerLayer(int count) {
        try {
            int k;
            for (int i = 0; i < count; ++i) {
                bgNode.frames(i, bgNode.frameLayer.Clone());
            }
            k = 0;
            for (int i = 0; i < nodeCount; ++i) {
                if (GetLayer(i).IsGroup) {
                    continue;
                }
                for (int j = 0; j < count; ++j) {
                    nodes[i].frames(j, nodes[i].frameLayer.Clone());
                    nodes[i].frames(j).Visible = (j == k);
                }
                int inGroup = nodes[i].InGroup;
                if (inGroup != -1) {
                    nodes[inGroup].frames(k).Visible = true;
                }
                ++k;
            }
        }
        catch (Exception ex) {
            MyMsgBox.ErrorBoxDev(ex);
        }
    }
    /// <summary>
    /// Counts slots that are not groups; the background is not included.
    /// </summary>
    public int NodeCountNoGroups() {
        int k = 0;
        for (int i = 0; i < nodeCount; ++i) {
            if (!nodes[i].IsGroup) {
                ++k;
            }
        }
        return k;
    }
    /// <summary>
    /// Makes frame 0 the static state: each frameLayer is disposed and replaced by a clone of frame
    /// 0, for the background and every slot.
    /// </summary>
    public void AnimationConvertToImage() {
        try {
            if (bgNode.frameLayer != null) {
                bgNode.frameLayer.Dispose();
            }
            bgNode.frameLayer = bgNode.frames(0).Clone();
            for (int i = 0; i < nodeCount; ++i) {
                if (nodes[i].frameLayer != null) {
                    nodes[i].frameLayer.Dispose();
                }
                nodes[i].frameLayer = nodes[i].frames(0).Clone();
            }
        }
        catch (Exception ex) {
            MyMsgBox.ErrorBoxDev(ex);
        }
    }
    /// <summary>
    /// Keeps a clone of the current raster target for RestoreRasterImage and AddLayerAndRestore.
    /// </summary>
    public void BackupRasterImage() {
        try {
            if (RasterImage != null) {
                orgRasterImg = (Bitmap)RasterImage.Clone();
            }
        }
        catch (Exception ex) {
            MyMsgBox.ErrorBoxDev(ex);
        }
    }
    /// <summary>
    /// True for an empty stack; the background is not checked.
    /// </summary>
    public bool HasOnlyRasterLayers() {
        for (int i = 0; i < nodeCount; ++i) {
            if (!nodes[i].IsRaster) {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Hit-tests a document point from the top down and returns the slot, or -1. The selected
    /// floating node is tested by its rectangle alone. Other visible vector nodes need the point
    /// inside their rectangle and, when they have a floating image, a pixel with alpha above 1
    /// there; a point that maps outside the image still counts. Groups are tested only in a second
    /// pass, so a child is found before its group.
    /// </summary>
    public int GetNodeIndex(PointF p) {
        int i;
        for (i = nodeCount - 1; i >= 0; --i) {
            if (node.selected && i == nodeIndex) {
                if (node.selection.Contains(p.X, p.Y)) {
                    return i;
                }
            }
            else if (nodes[i].IsVector && NodeAndGroupVisible(i)) {
                nodes[i].UpdateSelection(false);
                if (nodes[i].selection.Contains(p.X, p.Y)) {
                    Bitmap bm = nodes[i].Layer.floatingImg;
                    if (bm != null) {
                        Point pp = GetPoint0(nodes[i], p);
                        if (pp.X >= 0 && pp.Y >= 0 && pp.X < bm.Width && pp.Y < bm.Height) {
                            if (bm.GetPixel(pp.X, pp.Y).A > 1) {
                                return i;
                            }
                        }
                        else {
                            return i;
                        }
                    }
                    else {
                        return i;
                    }
                }
            }
        }
        for (i = nodeCount - 1; i >= 0; --i) {
            if (nodes[i].IsGroup && NodeAndGroupVisible(i)) {
                nodes[i].UpdateSelection(false);
                if (nodes[i].selection.Contains(p.X, p.Y)) {
                    return i;
                }
            }
        }
        return -1;
    }
    /// <summary>
    /// Maps the point by the ratio of selection0 to selection and subtracts selection0's corner.
    /// Example: selection0 10,0,100,100 and selection 200 wide with p.X 50 give 100 * 50 / 200 - 10
    /// = 15.
    /// </summary>
    private Point GetPoint0(LayerNode aNode, PointF p) {
        RectangleF rect0 = aNode.selection0;
        RectangleF rect = aNode.selection;
        return new Point((int)(rect0.Width * p.X / rect.Width - rect0.X), (int)(rect0.Height * p.Y / rect.Height - rect0.Y));
    }
    /// <summary>
    /// A clone is stored, so the backup stays usable for another restore.
    /// </summary>
    public void RestoreRasterImage() {
        try {
            if (orgRasterImg != null) {
                GetRasterLayer().rasterImg = (Bitmap)orgRasterImg.Clone();
            }
        }
        catch (Exception ex) {
            MyMsgBox.ErrorBoxDev(ex);
        }
    }
    /// <summary>
    /// Paints the document: the backdrop and background layer, then the slots from the bottom up,
    /// then a floating node that sits over the background. The selected slot is drawn from the
    /// floating node instead of its stored node. For the navigator, full-screen and frame views
    /// (forInterface), node rectangles are scaled from document size into clientRect. The original
    /// clip is restored at the end, including after a reported error.
    /// </summary>
    public void DrawLayers(Graphics g, Rectangle workspaceRect, Rectangle clientRect, Rectangle virtualRect, Point virtualLocation, float aScale, bool isNavigator, bool isFullScreen, bool isFrame, bool drawBackgroundLayer, bool updateLayers, bool useOpacity, bool mouseDownDraw) {
        Region region0 = g.Clip;
        try {
            bool forInterface = isNavigator | isFullScreen | isFrame;
            RectangleF floatingSelection0 = this._node.selection0;
            RectangleF floatingSelection = this._node.selection;
            if (drawBackgroundLayer) {
                ((Filter)layerBackGround).Draw(g, clientRect, null, 0);
                if (doc.templateForm == false && Visible(FIRST_NODE)) {
                    bgNode.Layer.DrawRasterLayer(g, virtualRect, aScale, isNavigator, !forInterface, bgNode.Opacity, useOpacity);
                }
                if (nodeIndex == FIRST_NODE && doc.templateForm == false && forInterface == false) {
                    doc.DrawUI(g, Visible(FIRST_NODE));
                }
            }
            for (int i = 0; i < nodeCount; ++i) {
                Layer aLayer = nodes[i].Layer;
                if (!ValidLayer(aLayer)) {
                    continue;
                }
                RectangleF nodeSelection0 = nodes[i].selection0;
                RectangleF nodeSelection = nodes[i].selection;
                int opacity = nodes[i].Opacity;
                // A node being edited, directly or through its selected group, is drawn even if
                // hidden. Others are skipped when hidden, in a hidden group, or raster in a
                // template form; a hidden raster node that is the selection still gets the UI
                // overlay in the main view.
                if (!(nodeSelected && nodeIndex == i) && !(nodeSelected && nodes[i].InGroup != FIRST_NODE && nodeIndex == nodes[i].InGroup)) {
                    if ((doc.templateForm && aLayer.IsRaster) || !Visible(i) || (nodes[i].InGroup != FIRST_NODE && !Visible(nodes[i].InGroup))) {
                        if (!(nodeIndex == i && aLayer.IsRaster && forInterface == false)) {
                            continue;
                        }
                        doc.DrawUI(g, false);
                        continue;
                    }
                }
                g.ResetTransform();
                g.Clip = region0;
                RectangleF rect;
                // The selected slot takes the floating node's rectangle so edits in progress show.
                if (nodeSelected && nodeIndex == i) {
                    rect = floatingSelection0;
                }
                else {
                    rect = nodeSelection0;
                }
                if (forInterface) {
                    if (aLayer.IsRaster) {
                        aLayer.DrawRasterLayer(g, virtualRect, aScale, isNavigator, false, opacity, useOpacity);
                    }
                    g.SmoothingMode = SmoothingMode.None;
                    // Scales document coordinates into clientRect: document 1000 wide, clientRect
                    // 200 wide at X 0 and rect X 500 give 0 + 200 * 500 / 1000 = 100.
                    RectangleF rectVisible1 = new RectangleF(clientRect.X + clientRect.Width * rect.X / Width, clientRect.Y + clientRect.Height * rect.Y / Height, clientRect.Width * rect.Width / Width, clientRect.Height * rect.Height / Height);
                    if (nodeSelected && nodeIndex == i) {
                        // In frame views the floating node is drawn only when it is visible in the
                        // current animation frame.
                        if (!isFrame || _node.frames(doc.fm.AnimationIndex).Visible) {
                            if (layer.DrawFloatingImg(mouseDownDraw, aScale)) {
                                _node.DrawSelection(g, workspaceRect, rect, rectVisible1, updateLayers, virtualLocation, aScale, isNavigator, isFullScreen, isFrame, false, true, true);
                            }
                        }
                    }
                    else if (!aLayer.IsRaster) {
                        nodes[i].DrawSelection(g, workspaceRect, rect, rectVisible1, false, virtualLocation, aScale, isNavigator, isFullScreen, isFrame, true, true, true);
                    }
                    if ((nodeSelected && nodeIndex == i) && isNavigator) {
                        g.ResetClip();
                        g.ResetTransform();
                        g.SmoothingMode = SmoothingMode.None;
                        g.DrawRectangle(_node.lightGrayPen, rectVisible1.X, rectVisible1.Y, rectVisible1.Width, rectVisible1.Height);
                    }
                }
                else {
                    if (aLayer.IsRaster) {
                        aLayer.DrawRasterLayer(g, virtualRect, aScale, isNavigator, true, opacity, useOpacity);
                        if (nodeIndex == i) {
                            doc.DrawUI(g, true);
                        }
                    }

                    if (nodeSelected && nodeIndex == i) {
                        if (layer.DrawFloatingImg(mouseDownDraw, aScale)) {
                            _node.DrawSelection(g, workspaceRect, rect, floatingSelection, updateLayers, virtualLocation, aScale, false, false, false, false, true, true);
                        }
                    }
                    else if (!aLayer.IsRaster) {
                        nodes[i].DrawSelection(g, workspaceRect, rect, nodeSelection, false, virtualLocation, aScale, false, false, false, true, true, true);
                    }
                }
            }
            // A floating node over the background has no slot, so it is drawn last, above all
            // slots; frame views, template forms and raster floating layers skip it.
            if (isFrame == false && nodeSelected && nodeIndex == FIRST_NODE && !layer.IsRaster && doc.templateForm == false) {
                g.ResetTransform();
                g.Clip = region0;
                RectangleF rect;
                rect = floatingSelection0;
                if (forInterface) {
                    RectangleF rectVisible1 = new RectangleF(clientRect.X + clientRect.Width * rect.X / Width, clientRect.Y + clientRect.Height * rect.Y / Height, clientRect.Width * rect.Width / Width, clientRect.Height * rect.Height / Height);
                    _node.DrawSelection(g, workspaceRect, rect, rectVisible1, updateLayers, virtualLocation, aScale, isNavigator, isFullScreen, isFrame, true, true, true);
                    if (isNavigator) {
                        g.ResetClip();
                        g.ResetTransform();
                        g.SmoothingMode = SmoothingMode.None;
                        g.DrawRectangle(_node.lightGrayPen, rectVisible1.X, rectVisible1.Y, rectVisible1.Width, rectVisible1.Height);
                    }
                }
                else {
                    _node.DrawSelection(g, workspaceRect, rect, floatingSelection, updateLayers, virtualLocation, aScale, false, false, false, false, true, true);
                }
            }

        }
        catch (Exception ex) {
            MyMsgBox.ErrorBoxDev(ex);
        }
        g.Clip = region0;
    }
}
}
