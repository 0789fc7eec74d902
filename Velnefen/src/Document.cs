/*
 * Holds one open image: a background raster, a table of further layer nodes kept by the
 * LayerManager, animation frames kept by the FrameManager, and an undo history. It routes loading,
 * saving, filtering, cropping, splitting and drawing between them and the main form. The
 * constructor picks a loader by file extension. The PAS, text and plain-image loaders all set the
 * background node before calling Init, which creates the history that later edits record into.
 * Filters pass through the public Apply overloads into the private Apply, whose new bitmap SetNode
 * installs and records. Scale and resolution are pushed to every node, and each IsDirty assignment
 * drops the cached thumbnail and statistics.
 */
using System;
using System.IO;
using System.Globalization;
using System.Text;
using System.Xml;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

using RenleZa;
using PopArtLibrary;
using Gif.Components;
using PhotoshopFile;

using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
using Size = System.Drawing.Size;
using Font = System.Drawing.Font;
using Brush = System.Drawing.Brush;
using Brushes = System.Drawing.Brushes;
using Cursor = System.Windows.Forms.Cursor;
using Cursors = System.Windows.Forms.Cursors;
using Accord.Video.VFW;
using Velnefen.Controls;

namespace Velnefen {
    /// <summary>
    /// Instances come from the public constructors, which load a file or wrap a bitmap, or from the
    /// protected constructor. Clone uses the protected one for an empty shell and then copies state
    /// into it with SetData.
    /// </summary>
    public class Document {

        /// <summary>
        /// Main window. Most methods call back into it for repaints, rulers, the title and the
        /// cursor, and dereference it without a check. Apply, OpenPas and DrawLayers each guard a
        /// single use.
        /// </summary>
        public FormMain form;
        /// <summary>
        /// Empty until set. Extension and DirectoryName derive from it, and Save overwrites it with
        /// the target name before writing.
        /// </summary>
        private string path = "";
        /// <summary>
        /// Optional. InitProgressBar and IncrementProgressBar do nothing while it is null. It is
        /// set by CreateImageDoc, by Save and by GIF export.
        /// </summary>
        private ProgressBar progressBar;

        /// <summary>
        /// When true, Init skips the pens, grid settings, history and vector layer, and
        /// CreateImageDoc does not demand a background. OpenPas creates no blank background, and
        /// DrawLayers and DrawWaterMark skip the red outline and the watermark.
        /// </summary>
        public bool templateForm = false;

        /// <summary>
        /// Fallback size, read by Width and Height only when there is neither a background raster
        /// nor _orgImg. OpenPas fills it from ImageWidth and ImageHeight, and SetData copies it.
        /// Zero means 1024 x 768.
        /// </summary>
        private int width, height;
        /*
         * Frames
         */
        public FrameManager fm;
        /// <summary>
        /// Shared between clones: SetData and Crop copy the reference, not the control.
        /// </summary>
        public FramesControl framesControl;
        /*
         * Layers
         */
        public LayerManager lm;
        /// <summary>
        /// Document-level vector layer that Init creates once. SetFilter writes filters here as
        /// well as into lm.layer, and GetFilter falls back to it.
        /// </summary>
        public Layer layer;
        /// <summary>
        /// Both default to 180. SetResolution only replaces them when both new values are above
        /// zero.
        /// </summary>
        private float horizontalResolution = 180, verticalResolution = 180;
        /*
         * Clipping Region
         */
        public Rectangle clipRegion;
        /// <summary>
        /// clipRegion is the brush outline that DrawUI draws. This flag is cleared by Init and
        /// again at the end of every DrawLayers call.
        /// </summary>
        public bool useClipRegion = false;
        public bool useOldClipRegion = true;
        /// <summary>
        /// Backing store of orgImg. Save and Dispose release it, so the next read of orgImg builds
        /// it again.
        /// </summary>
        private Bitmap _orgImg = null;
        /// <summary>
        /// Released on every IsDirty assignment, so any edit that marks the document dirty also
        /// forces a new thumbnail.
        /// </summary>
        public Bitmap thumbImg = null;
        public ImageStatistics statistics = null;
        /*
         * Graphics
         */

        Pen whitePen = new Pen(Color.White, 1);
        /*
         * Grid Info
         */

        float scale = 100;
        /// <summary>
        /// While false, the next Scale assignment puts scrollX and scrollY back to 1 and sets this
        /// flag to true again.
        /// </summary>
        public bool zoomNormal = true;
        
        public bool grid = false;
        public int gridSize = 20;
        public Color gridColor = MySettings.GRID_COLOR;
        public DashStyle gridDashStyle = DashStyle.Solid;
        public bool snapToGrid = false;


        public int scrollX = 1, scrollY = 1;
        /// <summary>
        /// Lazy cache with one slot per filter index, filled by GetBasicWarhol and emptied by
        /// Dispose. An index at or above FILTER_COUNT throws inside GetBasicWarhol, which reports
        /// it and returns null.
        /// </summary>
        private BasicWarhol[] basicWarhol = new BasicWarhol[BasicWarhol.FILTER_COUNT];

        public FilterCollection filterCollection = new FilterCollection(); 
        /*
         * Bits
         */

        public ClipArtPen clipartPen = new ClipArtPen();
        public RetroPen retroPen = new RetroPen();
        public TetrisPen tetrisPen = new TetrisPen();
        public bool isEffectBrush = false;      // set while an effect is picked for the effect brush, so that it is not applied
        /*
         * Commit
         */
        public History.History history;
        /// <summary>
        /// Starts true, so a newly created document counts as unsaved until Save clears it.
        /// </summary>
        bool isDirty = true;

        bool isCollage = false;

        bool refreshNavigator = true;

        /// <summary>
        /// Index into lm.nodes of the node that DrawLayers outlines in red. Any negative value
        /// turns the outline off.
        /// </summary>
        public int selectedNode = -1;

        Pen redPen = new Pen(Color.FromArgb(255, 74, 74), 1);
        /*
         * Clone
         */
        protected Document() {
        }

        /// <summary>
        /// Clones with the layer table, the thumbnail and an empty rectangle, then points the clone
        /// at fileName.
        /// </summary>
        public Document Clone(string fileName) {
            return Clone(fileName, true, new Rectangle(0, 0, 0, 0));
        }

        public Document Clone(bool cloneTable) {
            // The form is copied before Init because Init reads the grid settings from it and
            // creates the history. SetData then overwrites the rest.
            Document clone = new Document();
            clone.form = this.form;
            clone.Init();
            clone.SetData(this, cloneTable);
            return clone;
        }

        /// <summary>
        /// Same as the three-argument Clone, but the clone's path becomes fileName instead of this
        /// document's path.
        /// </summary>
        public Document Clone(string fileName, bool cloneThumbImg, Rectangle rect) {
            Document clone = Clone(true, cloneThumbImg, rect);
            clone.path = fileName;
            return clone;
        }

        /// <summary>
        /// rect is passed through SetData to LayerManager.Clone. Split passes its split area here,
        /// and every other caller passes an empty rectangle.
        /// </summary>
        public Document Clone(bool cloneTable, bool cloneThumbImg, Rectangle rect) {
            Document clone = new Document();
            clone.form = this.form;
            clone.Init();
            clone.SetData(this, cloneTable, cloneThumbImg, rect);
            return clone;
        }

        public string Path {
            get {
                return path;
            }
            set {
                path = value;
            }
        }

        /// <summary>
        /// Keeps the leading dot, for example "photo.pas" gives ".pas". CreateImageDoc upper-cases
        /// it before choosing a loader.
        /// </summary>
        public string Extension {
            get {
                return System.IO.Path.GetExtension(this.path);
            }
        }


        public string DirectoryName {
            get {
                return System.IO.Path.GetDirectoryName(this.path);
            }
        }

        public void SetData(Document doc, bool cloneTable) {
            // Short form of SetData that clones the thumbnail and passes an empty rectangle.
            SetData(doc, cloneTable, true, new Rectangle(0, 0, 0, 0));
        }

        /// <summary>
        /// Copies size, path, flags and resolution, and asks both managers for their own clones
        /// bound to this document. framesControl stays shared by reference. The thumbnail is cloned
        /// only when requested and present. Assigning Scale to itself runs the setter, which pushes
        /// the zoom to every cloned node and refreshes the rulers. An exception is reported, and
        /// whatever was copied up to that point stays.
        /// </summary>
        public void SetData(Document doc, bool cloneTable, bool cloneThumbImg, Rectangle rect) {
            try {
                this.form = doc.form;
                this.path = doc.path;
                this.templateForm = doc.templateForm;
                this.width = doc.width;
                this.height = doc.height;

                this.fm = doc.fm.Clone(this, cloneTable);
                this.framesControl = doc.framesControl;

                this.lm = doc.lm.Clone(this, cloneTable, rect);
                if (cloneThumbImg && doc.thumbImg != null) {
                    this.thumbImg = (Bitmap) doc.thumbImg.Clone();
                }
                this.isEffectBrush = false;
                this.refreshNavigator = true;
                this.Scale = this.Scale;
                // Resolution comes last so it reaches the freshly cloned background and layer
                // nodes.
                this.SetResolution(doc.horizontalResolution, doc.verticalResolution);
            } catch(Exception Exc) {
                MyMsgBox.ErrorBoxDev(Exc);
            }
        }

        /// <summary>
        /// Returns one clone of the background node's per-frame data for each entry of fm.frames,
        /// at the same index. Returns null after reporting an error.
        /// </summary>
        public FrameLayer[] CloneBgFrameLayers() {
            try {
                FrameLayer[] frameLayers = new FrameLayer[fm.frames.Length];
                for (int count = 0; count < fm.frames.Length; count++) {
                    frameLayers[count] = this.lm.bgNode.frames(count).Clone();
                }
                return frameLayers;
            } catch(Exception Exc) {
                MyMsgBox.ErrorBoxDev(Exc);
            }
            return null;
        }

        /// <summary>
        /// Indexed [node, frame], with nodeCount rows and one column per entry of fm.frames. The
        /// background node is not included; CloneBgFrameLayers covers it.
        /// </summary>
        public FrameLayer[,] CloneFrameLayers() {
            try {
                FrameLayer[,] frameLayers = new FrameLayer[this.lm.nodeCount, fm.frames.Length];
                for (int count1 = 0; count1 < this.lm.nodeCount; count1++) {
                    for (int count2 = 0; count2 < fm.frames.Length; count2++) {
                        frameLayers[count1, count2] = this.lm.nodes[count1].frames(count2).Clone();
                    }
                }
                return frameLayers;
            } catch(Exception Exc) {
                MyMsgBox.ErrorBoxDev(Exc);
            }
            return null;
        }

        /*
         * Constructors
         */
        public Document(FormMain form, string path) {
            // Creates a document with neither a frame nor a layer manager. Crop fills fm and lm
            // right after this constructor. Width, Scale and SetResolution read lm, so they cannot
            // be used until then.
            this.form = form;
            this.path = path;
            Init();
        }

        public Document(FormMain form, string path, Bitmap bm) {
            // Wraps an in-memory bitmap. bm goes through MyImage.Clone before it becomes the
            // background, and its resolution becomes the document's.
            CreateImageDoc(form, path, bm, false, false, null);
        }

        public Document(FormMain form, string path, bool template, bool isTemplateForm, ProgressBar progressBar) {
            CreateImageDoc(form, path, null, template, isTemplateForm, progressBar);
        }

        /// <summary>
        /// A supplied bitmap wins over the file. Otherwise the upper-cased extension selects the
        /// PAS, PSD or text loader, and anything else, for example "photo.Png" giving ".PNG", goes
        /// through MyImage.FromFile. Outside template forms the method throws IOException when no
        /// background node or layer resulted. Callers must therefore catch it for unreadable or
        /// empty files.
        /// </summary>
        public void CreateImageDoc(FormMain form, string path, Bitmap bm, bool template, bool isTemplateForm, ProgressBar progressBar) {

            this.form = form;
            this.path = path;
            this.templateForm = isTemplateForm;
            this.progressBar = progressBar;

            this.fm = new FrameManager(this);
            this.lm = new LayerManager(this, true);

            string extension = Extension.ToUpper();

            if (bm != null) {
                lm.SetBgNode(new Layer(this, LayerType.Raster, MyImage.Clone(bm)));
                SetResolution(bm.HorizontalResolution, bm.VerticalResolution);
                Init();
            } else if (extension == ".PAS") {
                OpenPas(template);
            } else if (extension == ".PSD") {
                MyPsdFile.Open(this, ToolTipForm.staticVariables.language);
            } else if (extension == ".TXT") {
                OpenText();
            } else {
                // Three steps: reading the file, setting the layer and Init. When FromFile returns
                // null, none of the later steps run and no history is created. The check at the
                // end then throws.
                InitProgressBar(3);
                Bitmap orgBm = MyImage.FromFile(path);
                IncrementProgressBar();
                if (orgBm != null) {
                    lm.SetBgNode(new Layer(this, LayerType.Raster, MyImage.Clone(orgBm)));
                    SetResolution(orgBm.HorizontalResolution, orgBm.VerticalResolution);
                    // orgBm is released once MyImage.Clone has produced the layer's bitmap and its
                    // resolution has been read.
                    Utility.DisposeImage(ref orgBm);
                    IncrementProgressBar();
                    Init();
                    IncrementProgressBar();
                }
            }

            if (!isTemplateForm) {
                if (lm.bgNode == null || lm.bgLayer == null) {
                    throw new IOException();
                }
            }
        }


        /// <summary>
        /// Clears the clip region on every call. The rest runs only outside template forms and
        /// reads gridSize, gridColor and gridDashStyle from form, so form must already be set. Each
        /// call creates a new History, which replaces any earlier one. The document vector layer is
        /// created only when none exists yet.
        /// </summary>
        public void Init() {
            clipRegion = new Rectangle(0, 0, 0, 0);
            useClipRegion = false;
            if (!templateForm) {
                // A custom pattern of 4 on and 4 off. DrawUI draws this white pen over a solid
                // black one, which gives a black and white dashed outline.
                float[] dashPattern = new float[2];
                dashPattern[0] = 4; dashPattern[1] = 4;
                whitePen.DashStyle = DashStyle.Custom;
                whitePen.DashPattern = dashPattern;
                gridSize = this.form.gridSize;
                gridColor = this.form.gridColor;
                gridDashStyle = this.form.gridDashStyle;
                history = new History.History(this, this.form.performanceCounter);
                if (layer == null) {
                    layer = new Layer(this, LayerType.Vector, null);
                }
            }
        }

        /// <summary>
        /// Builds the background lazily from the first source that works. It tries
        /// history.Action0's document, then Action0's layer manager, then the current background,
        /// and finally a blank Width x Height image at the document resolution. Exceptions from the
        /// first two sources are swallowed so the next one is tried. The result stays cached until
        /// Save or Dispose releases _orgImg.
        /// </summary>
        public Bitmap orgImg {
            get {
                if (_orgImg == null) {
                    if (history != null) {
                        try {
                            History.Action action = history.Action0;
                            if (action != null) {
                                if (action.doc != null) {
                                    _orgImg = (Bitmap) action.doc.lm.bgNode.Layer.rasterImg.Clone();
                                } else if (action.lm != null) {
                                    _orgImg = (Bitmap) action.lm.bgNode.Layer.rasterImg.Clone();
                                }
                            }
                        } catch {
                        }
                    }
                    if (_orgImg == null) {
                        try {
                            _orgImg = (Bitmap) lm.bgNode.Layer.rasterImg.Clone();
                        } catch {
                        }
                    }
                    if (_orgImg == null) {
                        _orgImg = RenleZa.MyImage.NewImage(Width, Height, horizontalResolution, verticalResolution);
                    }
                }
                return _orgImg;
            }
        }

        /// <summary>
        /// The form title refreshes only when the value actually changes. Every assignment,
        /// including one that keeps the value, releases the thumbnail and clears the statistics, so
        /// assigning it after an edit also invalidates those caches.
        /// </summary>
        public bool IsDirty {
            get {
                return isDirty;
            }
            set {
                if (isDirty != value) {
                    isDirty = value;
                    form.SetTitle();
                }
                RenleZa.Utility.DisposeImage(ref thumbImg);
                statistics = null;
            }
        }

        public bool IsCollage {
            get {
                return isCollage;
            }
            set {
                isCollage = value;
            }
        }

        /// <summary>
        /// Reads false and ignores assignments while fm is null, which is the case in a document
        /// made by the two-argument constructor before Crop fills it.
        /// </summary>
        public bool IsAnimation {
            get {
                return fm != null && fm.isAnimation;
            }
            set {
                if (fm != null) {
                    fm.isAnimation = value;
                }
            }
        }

        /// <summary>
        /// Installs a filter result on the current raster node and records it. When UpdateSizes
        /// reports a size change, the whole layer set is recorded with AddLayers, and otherwise
        /// only this node with AddLayer. When bm is the very bitmap already on the layer
        /// (Bitmap.Equals compares references), nothing is recorded and only the layer's cached
        /// images are cleared. That is the case when a filter changed the bitmap in place.
        /// </summary>
        private void SetNode(Bitmap bm, EffectType effectType) {
            try {
                if (bm == null) {
                    return;
                }
                int node = lm.RasterIndex;
                LayerNode layerNode = lm.GetNode(node);
                Layer layer = layerNode.Layer;
                if (layer.rasterImg == null || !layer.rasterImg.Equals(bm)) {
                    bool updated = lm.UpdateSizes(node, bm.Width, bm.Height, false);
                    layerNode = lm.SetNode(node, new Layer(this, layer, bm, null));
                    if (updated) {
                        history.AddLayers(effectType);
                    } else {
                        history.AddLayer(effectType, node, true);
                    }
                } else {
                    layer.ClearImages();
                }
                // Outside animations, a result that lands on a hidden layer would not show on
                // screen, so the user is asked whether to make that layer visible.
                if (!layerNode.Visible && !IsAnimation) {
                    if (MyMsgBox.AskYesNo(form, LP.Text(ToolTipForm.staticVariables.language, LanguageItem.GROUP_FILTER_INVISIBLE_LAYER), ToolTipForm.staticVariables) == DialogResult.Yes) {
                        layerNode.Visible = true;
                        form.layerContainer.UpdateCurrenLayerControl();
                        form.workspace.RePaint();
                    }
                }
            } catch(Exception Exc) {
                MyMsgBox.ErrorBoxDev(Exc);
            }
        }

        /// <summary>
        /// Order of sources: the background raster, then the cached original, then the stored
        /// width, then 1024 when that is zero. For example, a document built only by the
        /// two-argument constructor has neither image, so it reports 1024 until a background
        /// exists.
        /// </summary>
        public int Width {
            get {
                if (lm.bgLayer != null && lm.bgLayer.rasterImg != null) {
                    return lm.bgLayer.rasterImg.Width;
                } else if (_orgImg != null) {
                    return _orgImg.Width;
                } else {
                    if (width == 0) {
                        return 1024;
                    } else {
                        return width;
                    }
                }
            }
        }

        /// <summary>
        /// Same order as Width, with 768 as the last fallback.
        /// </summary>
        public int Height {
            get {
                if (lm.bgLayer != null && lm.bgLayer.rasterImg != null) {
                    return lm.bgLayer.rasterImg.Height;
                } else if (_orgImg != null) {
                    return _orgImg.Height;
                } else {
                    if (height == 0) {
                        return 768;
                    } else {
                        return height;
                    }
                }
            }
        }

        public bool RefreshNavigator {
            get {
                return refreshNavigator;
            }
            set {
                refreshNavigator = value;
            }
        }

        /*
         * text
         */
        private void OpenText() {
            /*
             * Create a new document with a size of 1488 x 2104 pixels
             * Set background color : white
             * Set default text : Arial
             * Set font size : 20
             * Set alignment : Left
             */
            lm.SetBgNode(new Layer(this, LayerType.Raster, RenleZa.MyImage.NewImage(1488, 2104, Color.White, 180, 180)));
            // Resolution is set once the background exists so that it reaches it. Init then
            // creates the history before the text layer is added.
            SetResolution(180, 180);
            Init();
            try {
                // The whole file is decoded as ASCII, so any byte above 127 turns into '?'. A read
                // error is shown to the user and leaves only the blank page.
                StreamReader sr = new StreamReader(path, Encoding.ASCII);
                string str = sr.ReadToEnd();
                sr.Close();
                TextTool textTool = new TextTool(Color.Black, Color.White, 0, null);
                textTool.FamilyName = RenleZa.Fonts.ArialFontFamilyName;
                textTool.TextSize = 20;
                textTool.Alignment = StringAlignment.Near;
                textTool.Text = str;
                Layer layer = new Layer(this, LayerType.Vector, null);
                layer.textTool = textTool;
                // The text box is inset 90 px on every side. On the 1488 x 2104 page it spans
                // 90,90 to 1398,2014, a 1308 x 1924 box.
                LayerNode node = new LayerNode(this, layer.ID, "", false, -1, true, 100);
                node.showText = true;
                node.UpdateSelection(new RectangleF(90, 90, Width - 180, Height - 180), false);
                // A node is appended by writing to nodes[nodeCount] and then incrementing the
                // count, the same pattern LayerOpen uses. The nodes array must have a free slot at
                // that index.
                lm.AddLayerToTable(layer);
                lm.nodes[lm.nodeCount] = node;
                lm.nodeCount++;
            } catch (Exception Exc) {
                MyMsgBox.ErrorBox(null, Exc, ToolTipForm.staticVariables);
            }
        }

        /// <summary>
        /// Reads the PAS XML in order: the size, then the background layer, then the remaining
        /// layers through LayerOpen, which loads the same file again. A template skips the stored
        /// background and gets a blank one, and so does a file whose background failed to load.
        /// xmlDoc.Load sits outside every try, so a missing file or malformed XML reaches the
        /// caller.
        /// </summary>
        private void OpenPas(bool template) {
            // Language 0 is used when there is no form.
            int language = form == null ? 0 : ToolTipForm.staticVariables.language;
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(path);
            XmlElement xeRoot = xmlDoc.DocumentElement;
            try {
                // The defaults stay when either element is missing. If ImageWidth parses but
                // ImageHeight does not, width keeps the parsed value while height stays at 768.
                width = 1024;
                height = 768;
                XmlElement xeWidth = (XmlElement) xeRoot.SelectSingleNode("ImageWidth");
                XmlElement xeHeight = (XmlElement) xeRoot.SelectSingleNode("ImageHeight");
                if (xeWidth != null && xeHeight != null) {
                    width = int.Parse(xeWidth.InnerText);
                    height = int.Parse(xeHeight.InnerText);
                }
            } catch (Exception Exc) {
                MyMsgBox.ErrorBoxDev(Exc);
            }
            // The total is count + 2: one step after the background, one after Init, and one per
            // Layer element in LayerOpen.
            int count = 0;
            try {
                count = xeRoot.SelectNodes("Layers/Layer").Count;
            } catch { }
            // max + background
            InitProgressBar(count + 2);

            //Load Bg layer
            if (!template) {
                XmlElement bgnode = (XmlElement) xeRoot.SelectSingleNode("BackgroundLayer/Layer");
                if (bgnode != null) {
                    try {
                        // The document is marked as an animation before the background node reads
                        // its XML.
                        if (((XmlElement) xeRoot.SelectSingleNode("Animation")) != null) {
                            this.IsAnimation = true;
                        }

                        // LayerNodeIO with false reads the background element into bgLayer. When
                        // no raster comes out, a blank image of the stored size takes its place.
                        // Any exception here is swallowed, and the check below then supplies a
                        // blank background.
                        Layer bgLayer = new Layer(this, LayerType.Raster, null, true);
                        LayerNode node = new LayerNode(this, bgLayer.ID, LP.Text(language, LanguageItem.GROUP_LAYERS_BACKGROUND), false, -1, true, 100);
                        node.LayerNodeIO(false, this, xmlDoc, bgnode, -1, bgLayer);
                        if (bgLayer.rasterImg == null) {
                            bgLayer.rasterImg = MyImage.NewImage(width, height, HorizontalResolution, VerticalResolution);
                        }
                        lm.SetBgNode(bgLayer, node);
                    } catch {
                    }
                }
            }
            // In a template form nothing is created here, so the document may end up with no
            // background at all.
            if (template || lm.bgNode == null || lm.bgNode.Layer == null) {
                if (!templateForm) {
                    Bitmap bm = MyImage.NewImage(width, height, 180, 180);
                    lm.SetBgNode(new Layer(this, LayerType.Raster, bm));

                }
            }
            IncrementProgressBar();
            // Once a background bitmap exists, its resolution becomes the document's and is pushed
            // to every layer.
            if (lm.bgNode != null && lm.bgNode.Layer != null && (lm.bgNode.Layer.rasterImg != null)) {
                SetResolution(lm.bgNode.Layer.rasterImg.HorizontalResolution, lm.bgNode.Layer.rasterImg.VerticalResolution);
            }
            
            Init();
            IncrementProgressBar();

            //Load layers
            LayerOpen(path);
        }

        /*
         * Save the image and layers in respective format
         */
        public void Save(string name, string format, int quality, int threshold, int dithering, ProgressBar progressBar) {
            // Records the new path first. The animated-GIF route returns early and does not reach
            // the _orgImg release or the IsDirty reset at the end.
            path = name;
            this.progressBar = progressBar;

            // PAS format
            if (format == "PAS") {
                // Steps: one after the PNG, one per layer node, and one after the XML is saved.
                InitProgressBar(2 + lm.nodeCount);
                // 1) create a PNG image file
                if (lm.bgLayer != null) {
                    string imageName;
                    // The background PNG sits next to the PAS file. Examples: "photo.pas" gives
                    // "photo.png", "photoPAS" gives "photo.png", and a name without that ending,
                    // such as "photo", gives "photo.png".
                    if (name.Length > 4 && name.ToUpper().EndsWith(".PAS")) {
                        imageName = name.Substring(0, name.Length - 4) + ".png";
                    } else if (name.Length > 3 && name.ToUpper().EndsWith("PAS")) {
                        imageName = name.Substring(0, name.Length - 3) + ".png";
                    } else {
                        imageName = name + ".png";
                    }
                    // The background is written at quality 100, threshold 128 and dithering 7. The
                    // vector and other layers are stored in the XML that LayerSave writes.
                    SaveImage(lm.bgLayer.rasterImg, imageName, "PNG", 100, 128, 7);
                }
                IncrementProgressBar();
                // 2) create a XML file 
                LayerSave(name);
            } else if (format == "PSD") {
                MyPsdFile.Save(this, name);
            } else {
                if (format == "GIF" && IsAnimation) {
                    AnimationExportToGif(name, progressBar);
                    return;
                }
                // Lossy JPG and any GIF get a third step. The written file is read back and
                // installed through SetNode as a SAVE history entry, so the canvas shows what the
                // encoder actually kept.
                if ((format == "JPG" && quality < 100) || format == "GIF") {
                    InitProgressBar(3);
                } else {
                    InitProgressBar(2);
                }
                IncrementProgressBar();
                // Only lm.bgLayer.rasterImg is passed to the encoder here.
                SaveImage(lm.bgLayer.rasterImg, name, format, quality, threshold, dithering);
                IncrementProgressBar();
                if ((format == "JPG" && quality < 100) || format == "GIF") {
                    Bitmap bm1 = RenleZa.MyImage.FromFile(name);
                    if (bm1 != null) {
                        SetNode(bm1, EffectType.SAVE);
                        form.UpdateCurrentDoc();
                    }
                    IncrementProgressBar();
                }
            }
            RenleZa.Utility.DisposeImage(ref _orgImg);
            IsDirty = false;
        }

        public void SaveImage(Bitmap bm, string name, string format) {
            SaveImage(bm, name, format, 100, 128, 7);
        }

        /// <summary>
        /// A null bitmap is ignored. While regType is UnRegistered, Watermarker.Draw is called on
        /// bm first, and a false result returns without writing anything.
        /// </summary>
        public void SaveImage(Bitmap bm, string name, string format, int quality, int threshold, int dithering) {
            if (bm == null) {
                return;
            }
            if (ToolTipForm.staticVariables.regType == RegistrationType.UnRegistered && !Watermarker.Draw(bm, true)) {
                return;
            }
            RenleZa.MyImage.Save(ToolTipForm.staticVariables, bm, name, format, quality, threshold, dithering);
        }

        /// <summary>
        /// disposeTable is passed on to both managers. Afterwards history is null, so Undo, Redo
        /// and other history calls must not run on this document. An exception is reported and
        /// skips the cleanup steps that follow it.
        /// </summary>
        public void Dispose(bool disposeTable) {
            try {
                this.lm.Dispose(disposeTable);
                this.fm.Dispose(disposeTable);
                RenleZa.Utility.DisposeImage(ref _orgImg);
                RenleZa.Utility.DisposeImage(ref thumbImg);
                statistics = null;
                if (history != null) {
                    this.history.Dispose();
                    this.history = null;
                }

                // Only the slots that GetBasicWarhol filled are disposed and cleared.
                for (int count = 0; count < this.basicWarhol.Length; count++) {
                    if (basicWarhol[count] != null) {
                        this.basicWarhol[count].Dispose();
                        this.basicWarhol[count] = null;
                    }
                }
            } catch(Exception Exc) {
                MyMsgBox.ErrorBoxDev(Exc);
            }
        }

        /// <summary>
        /// Zoom in percent, default 100. The setter pushes the value to lm.node and to every
        /// non-null entry of lm.nodes and refreshes the rulers. That is why code elsewhere assigns
        /// Scale = Scale after nodes change: it brings them back to the current zoom.
        /// </summary>
        public float Scale {
            get {
                return scale;
            }
            set {
                if (!zoomNormal) { 
                    scrollX = 1;
                    scrollY = 1;
                    zoomNormal = true;
                }
                this.scale = value;
                lm.node.Scale = value;
                for (int count = 0; count < this.lm.nodeCount; count++) {
                    if (this.lm.nodes[count] != null) {
                        this.lm.nodes[count].Scale = value;
                    }
                }
                form.SetRulers();
            }
        }

        /// <summary>
        /// Asks the history for the previous index. UpdateForm does nothing when the history
        /// answers ActionScope.None.
        /// </summary>
        public void Undo() {
            UndoRedo(history.Index - 1);
        }

        public void Redo() {
            UndoRedo(history.Index + 1);
        }

        /// <summary>
        /// The only route that passes clearList as true to the form's history list.
        /// </summary>
        public void Reload() {
            UpdateForm(history.Reload(), true);
        }

        public void UndoRedo(int index) {
            UpdateForm(history.UndoRedo(index), false);
        }

        /// <summary>
        /// Refreshes the form to the extent of the change the history restored. FloatingLayer only
        /// re-syncs the floating selection. Every other scope re-syncs zoom and navigator, switches
        /// the animation panel when its visibility disagrees with IsAnimation, rebuilds the layer
        /// list as needed, and re-selects the current node.
        /// </summary>
        private void UpdateForm(History.ActionScope scope, bool clearList) {
            try {
                if (scope == History.ActionScope.None) {
                    return;
                }
                this.form.UpdateHistory(clearList);

                // For a vector layer, the node's own selection0 is saved in rect before the node
                // takes the manager's selection0. GroupMove then moves to the saved rect.
                if (scope == History.ActionScope.FloatingLayer) {
                    if (this.lm.layer.Type == LayerType.Vector) {
                        RectangleF rect = lm.node.selection0;
                        lm.node.UpdateSelection(lm.selection0, false);
                        lm.GroupMove(rect, true);
                    }
                    this.Scale = this.Scale;
                    form.UpdateCurrentDoc();
                    form.timerSelection.Start();
                } else {
                    refreshNavigator = true;
                    Scale = Scale;
                    // The Document scope skips this panel check because it calls SetControls
                    // unconditionally below.
                    if (scope != History.ActionScope.Document) {
                        if ((IsAnimation && !form.panelAnimation.Visible) || (!IsAnimation && form.panelAnimation.Visible)) {
                            form.SetControls();
                        } else if (IsAnimation && framesControl != null) {
                            framesControl.Invalidate();
                        }
                    }
                    if (scope == History.ActionScope.Frames) {
                        form.UpdateLayerContainer(false);
                    } else if (scope == History.ActionScope.Document) {
                        form.SetControls();
                        form.UpdateLayerContainer(true);
                        form.UnSelect(true, true, false);
                    } else if (scope == History.ActionScope.Layer) {
                        form.UpdateLayerContainer(true);
                        // An index of -1 clears the whole selection, a raster node gets a lighter
                        // reset, and any other node is re-selected through LayerClick without
                        // committing.
                        if (lm.nodeIndex == -1) {
                            form.UnSelect(true, false);
                        } else if (lm.GetNode(lm.nodeIndex).IsRaster) {
                            form.UnSelect(false, false);
                        } else {
                            LayerClick(lm.nodeIndex, false);
                        }
                    } else if (scope == History.ActionScope.Layers) {
                        form.UpdateLayerContainer(true);
                        if (lm.nodeIndex == -1) {
                            form.UnSelect(true, true);
                        } else {
                            LayerClick(lm.nodeIndex, false);
                        }
                    }
                    form.UpdateCurrentDoc(true);
                }
            } catch(Exception Exc) {
                MyMsgBox.ErrorBoxDev(Exc);
            }
        }

        /// <summary>
        /// The layer manager also gets the workspace rectangle, the zoom and the picture box
        /// geometry together with the bitmap.
        /// </summary>
        public void SetImage(Bitmap bm, bool expand, EffectType effectType, System.Drawing.Drawing2D.InterpolationMode interpolationMode) {
            lm.SetImage(bm, expand, effectType, interpolationMode, form.workspace.ClientRectangle, scale, form.picMain.Size, form.picMain.VirtualLocation);
            form.UpdateCurrentDoc();
        }

        /// <summary>
        /// Lifts the selected pixels of the current raster layer into lm.layer.floatingImg and
        /// returns false when the node yields no bitmap. With erase, the copied pixels are also
        /// made transparent in the layer. The node then becomes an unrotated, selected rectangle
        /// exactly over the copy.
        /// </summary>
        public bool CopyPixels(bool erase) {
            try {
                int node = lm.RasterIndex;
                LayerNode layerNode = lm.GetNode(node);
                Layer layer = layerNode.Layer;
                Bitmap rotatedBm = layerNode.CopyPixels(lm.node);
                if (rotatedBm == null) {
                    return false;
                }
                // The copy is centred over selection0 and clamped at 0. Example: selection X 100
                // and width 200 with a 260-wide copy gives 100 + (200 - 260) / 2 = 70.
                int x = (int)Math.Max(0, lm.node.selection0.X + (lm.node.selection0.Width - rotatedBm.Width) / 2);
                int y = (int)Math.Max(0, lm.node.selection0.Y + (lm.node.selection0.Height - rotatedBm.Height) / 2);
                if (rotatedBm != null & erase) {
                    try {
                        int width = rotatedBm.Width;
                        int height = rotatedBm.Height;
                        // The erase works on a clone of the layer bitmap. The layer is replaced
                        // through SetNode and recorded as CUT_COPY, so the undo entry keeps the
                        // unerased image.
                        Bitmap bm = (Bitmap)layer.rasterImg.Clone();
                        BitmapData orgData = bm.LockBits(new Rectangle(0, 0, bm.Width, bm.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
                        BitmapData newData = rotatedBm.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                        // Bytes of row padding at the end of each row in the copy, skipped after
                        // each row so pNew stays at the start of the next row.
                        int offset = newData.Stride - width * 4;
                        unsafe {
                            byte* pNew, pOrg;
                            pNew = (byte*)newData.Scan0.ToPointer();
                            pOrg = (byte*)orgData.Scan0.ToPointer();
                            for (int row = 0; row < height; row ++) {
                                if (y + row < 0 || y + row >= bm.Height) {
                                    continue;
                                }
                                for (int col = 0; col < width; col++) {
                                    if (x + col < 0 || x + col >= bm.Width || *(pNew + 3) < 1) {
                                        pNew += 4;
                                        continue;
                                    }
                                    *(pOrg + orgData.Stride * (y + row) + (x + col) * 4 + 3) = 0;
                                    pNew += 4;
                                }
                                pNew += offset;
                            }
                        }
                        bm.UnlockBits(orgData);
                        rotatedBm.UnlockBits(newData);
                        lm.SetNode(node, new Layer(this, layer, bm, null));
                        history.AddLayer(EffectType.CUT_COPY, node, true);
                        layer.ClearImages();
                    } catch(Exception Exc) {
                        MyMsgBox.ErrorBoxDev(Exc);
                    }
                }
                if (lm.node.Angle != 0) {
                    lm.node.Angle = 0;
                }
                lm.node.UpdateSelection(new RectangleF(x, y, rotatedBm.Width, rotatedBm.Height), false);
                lm.node.shapeType = ShapeType.Rectangle;
                lm.layer.floatingImg = rotatedBm;
                lm.node.selected = true;
                return true;
            } catch(Exception Exc) {
                MyMsgBox.ErrorBoxDev(Exc);
            }
            return false;
        }

        /// <summary>
        /// Filters every layer in full and does nothing while a floating image exists. For Resize,
        /// percent = 100 * NewWidth / Width, for example 800 from a 1600-wide image gives 50.
        /// Vector and group nodes are scaled by that percent only when ResizeVectorLayers is set.
        /// useSelection is false, so the private Apply ignores the selection.
        /// </summary>
        public void ApplyAll(IFilter filter) {
            try {
                if (lm.layer.floatingImg == null) {
                    bool vectorLayers = false;
                    float percent = 100;
                    Type type = filter.GetType();
                    if (type == typeof(RenleZa.Resize)) {
                        RenleZa.Resize r = (RenleZa.Resize)filter;
                        vectorLayers = r.ResizeVectorLayers;
                        percent = 100f * r.NewWidth / Width;
                    }
                    // The whole of every layer changes size, whatever is selected.
                    lm.SetRasterNode(-1, Apply((RenleZa.Filter)filter, lm.bgLayer.rasterImg, lm.node, false, false, false, false));
                    // The layers above the background keep their transparency: they take no fill colour.
                    filter = filter.Clone();
                    filter.GetFilterInfo().Color1 = Color.Transparent;
                    for (int count = 0; count < this.lm.nodeCount; count++) {
                        Layer toLayer = lm.GetLayer(count);
                        if (toLayer != null) {
                            if (toLayer.IsRaster) {
                                lm.SetRasterNode(count, Apply((RenleZa.Filter)filter, toLayer.rasterImg, lm.node, false, false, false, false));
                            } else if (vectorLayers) {
                                // A copy is scaled, so the undo steps, which share the layer
                                // table, keep the layer as it was.
                                lm.SetNode(count, toLayer.Clone(this));
                                if (toLayer.IsVector) {
                                    lm.GetNode(count).ScaleFilter(percent);
                                } else if (toLayer.IsGroup) {
                                    LayerNode node = lm.GetNode(count);
                                    node.ScaleFilter(percent);
                                }
                            }
                        }
                    }
                    // A single AddLayers entry covers the background and every changed layer,
                    // recorded under the effect type of the cloned filter.
                    history.AddLayers(filter.GetEffectType());
                    form.UpdateCurrentDoc();
                }
            } catch(Exception Exc) {
                MyMsgBox.ErrorBoxDev(Exc);
            }
        }

        /// <summary>
        /// Only the two flip values and the three plain rotations are handled; any other value
        /// returns at once. A selected floating image turns on its own and is added back as a
        /// floating layer. A flip changes only the current raster layer. A rotation turns the
        /// background and every raster node together, so all of them keep the same orientation and
        /// size.
        /// </summary>
        public void FlipRotate(RotateFlipType rotateFlipType) {
            try {
                EffectType et;
                if (rotateFlipType == RotateFlipType.RotateNoneFlipX || rotateFlipType == RotateFlipType.Rotate180FlipX) {
                    et = EffectType.FLIP;
                } else if (rotateFlipType == RotateFlipType.Rotate180FlipNone) {
                    et = EffectType.ROTATE_180;
                } else if (rotateFlipType == RotateFlipType.Rotate270FlipNone) {
                    et = EffectType.ROTATE_270;
                } else if (rotateFlipType == RotateFlipType.Rotate90FlipNone) {
                    et = EffectType.ROTATE_90;
                } else {
                    return;
                }
                if (lm.node.selected && lm.layer.floatingImg != null) {
                    Bitmap bm = (Bitmap)lm.layer.floatingImg.Clone();
                    bm.RotateFlip(rotateFlipType);
                    lm.AddFloatingLayer(bm, et, true);
                    form.workspace.RePaint(false);
                } else {
                    if (et == EffectType.FLIP) {
                        int node = lm.RasterIndex;
                        Bitmap bm = (Bitmap)lm.GetLayer(node).rasterImg.Clone();
                        bm.RotateFlip(rotateFlipType);
                        lm.SetRasterNode(node, bm);
                        history.AddLayer(et, node, true);
                    } else {
                        Bitmap bm = (Bitmap)lm.bgLayer.rasterImg.Clone();
                        bm.RotateFlip(rotateFlipType);
                        lm.SetRasterNode(-1, bm);
                        for (int count = 0; count < lm.nodeCount; count++) {
                            Layer layer = lm.nodes[count].Layer;
                            if (layer.IsRaster) {
                                bm = (Bitmap)layer.rasterImg.Clone();
                                bm.RotateFlip(rotateFlipType);
                                lm.SetRasterNode(count, bm);
                            }
                        }
                        history.AddLayers(et);
                    }
                    form.UpdateCurrentDoc();
                }
            } catch(Exception Exc) {
                MyMsgBox.ErrorBoxDev(Exc);
            }
        }

        /// <summary>
        /// Defaults: selection used, antialias on, navigator refreshed, wait cursor shown, result
        /// installed.
        /// </summary>
        public void Apply(IFilter filter) {
            Apply(filter, true, true);
        }

        public void Apply(IFilter filter, bool Antialias) {
            Apply(filter, Antialias, true);
        }

        public void Apply(IFilter filter, bool Antialias, bool updatePrevResult) {
            Apply(filter, true, Antialias, updatePrevResult, true, true);
        }

        /// <summary>
        /// Filters a clone of srcImg, so srcImg itself is left untouched. count 1 marks the
        /// top-level call for the blend-gradient case. The clone is disposed on return, and the
        /// returned bitmap is a new one.
        /// </summary>
        public Bitmap Apply(RenleZa.Filter filter, Bitmap srcImg, LayerNode aNode, bool useSelection, bool Antialias, bool useGraphics, bool invert) {
            using (Bitmap dlg = (Bitmap)srcImg.Clone()) {
                return Apply(filter, dlg, aNode, useSelection, Antialias, useGraphics, invert, 1);
            }
        }

        /// <summary>
        /// Path and symmetric-shape selections never take filters here. A pending effect-brush flag
        /// swallows exactly one call and is then cleared; the filter swallowed is still the last
        /// filter, which the effect brush paints.
        /// </summary>
        public void Apply(IFilter filter, bool useSelection, bool Antialias, bool updatePrevResult, bool waitCursor, bool useResult) {
            if (lm.node.IsPath() || lm.node.IsSymmetricShape()) {
                return;
            }
            // SetLastFilter runs before the effect-brush check, so even a swallowed call updates
            // the last filter.
            filter.IsPreview(false);
            if (this.form != null) { 
                this.form.SetLastFilter(filter);
            }
            if (isEffectBrush) {
                isEffectBrush = false;
                return;
            }
             
            Bitmap bm = null;
            bool floatingImg = false;

            // Target choice: a selected floating image first, then the current raster image.
            // Vector and group layers get nothing.
            if (lm.node.selected && lm.layer.floatingImg != null) {
                bm = this.lm.layer.floatingImg;
                floatingImg = true;
            } else if (lm.CurLayer.IsRaster) {
                bm = this.lm.RasterImage;
            } else {
                return;
            }
            if (bm == null) {
                return;
            }
            // The previous cursor is kept and restored after the try block. A filter exception is
            // caught, so the restore still happens.
            Cursor cursor = this.form.Cursor;
            if (waitCursor) {
                this.form.Cursor = Cursors.WaitCursor;
            }
            try {
                // Three routes: a floating image becomes a new floating layer, useResult installs
                // the new bitmap through SetNode, and otherwise the filter is handed bm and
                // lm.orgRasterImg and its return value is not taken.
                if (floatingImg) {
                    lm.AddFloatingLayer(filter.Apply(bm), filter.GetEffectType(), true);
                } else if (useResult) {
                    SetNode(Apply((RenleZa.Filter)filter, bm, lm.node, useSelection, Antialias, false, lm.node.invertSelection), filter.GetEffectType());
                } else {
                    filter.Apply(bm, lm.orgRasterImg);
                    // The raster layer's cached images are cleared so the next paint uses the
                    // changed bitmap.
                    this.lm.GetRasterLayer().ClearImages();
                }
                // The filter's settings are stored in the shared settings on every successful
                // application.
                FormMain.settings.SaveFilter(filter);
                this.RefreshNavigator = updatePrevResult;
                form.UpdateCurrentDoc(true);
            } catch(Exception Exc) {
                MyMsgBox.ErrorBoxDev(Exc);
            }
            if (waitCursor) {
                this.form.Cursor = cursor;
            }
        }

        /// <summary>
        /// Draws the current tool's overlay. The brush outline is drawn black under the dashed
        /// white pen so it stays visible on both light and dark pixels. An outline 4 px or less on
        /// either side is not drawn; in that case the selection brush, pencil or line preview may
        /// draw instead. Pencil and line previews only draw at a zoom of 200 or below and when the
        /// layer is visible.
        /// </summary>
        public void DrawUI(Graphics g, bool layerVisible) {
            try {
                BrushTipType brushSelectionTipType = form.BrushSelectionFrame;
                if (clipRegion.Width <= 4 || clipRegion.Height <= 4) {
                    brushSelectionTipType = BrushTipType.None;
                }
                if (brushSelectionTipType == BrushTipType.Custom) {
                    GraphicsPath gp = form.BrushGp(this.clipRegion);
                    if (gp == null) {
                        g.DrawRectangle(Pens.Black, this.clipRegion);
                        g.DrawRectangle(whitePen, this.clipRegion);
                    } else {
                        g.DrawPath(Pens.Black, gp);
                        g.DrawPath(whitePen, gp);
                    }
                } else if (brushSelectionTipType == BrushTipType.Round) {
                    g.DrawEllipse(Pens.Black, this.clipRegion);
                    g.DrawEllipse(whitePen, this.clipRegion);
                } else if (brushSelectionTipType == BrushTipType.Square) {
                    g.DrawRectangle(Pens.Black, this.clipRegion);
                    g.DrawRectangle(whitePen, this.clipRegion);
                } else if (form.IsSelectionBrush & layerVisible && form.pencilPoints.Count > 0) {
                    form.pencilFilter.Draw(g, scale);
                } else if (scale <= 200 & layerVisible) {
                    if (form.IsPencilOrBrush && form.pencilPoints.Count > 0) {
                        form.pencilFilter.Draw(g, scale);
                    } else if (form.tool == EffectType.SHAPE_LINE && form.filterLine != null) {
                                form.filterLine.Draw(g, form.start, form.end, scale);
                    }
                }
            } catch(Exception Exc) {
                MyMsgBox.ErrorBoxDev(Exc);
            }
        }

        /// <summary>
        /// Uses clientRect as the workspace, client and virtual rectangle all at once.
        /// </summary>
        public void DrawLayers(Graphics g, Rectangle clientRect, Point virtualLocation, float aScale, bool isNavigator, bool isFullScreen, bool isFrame, bool drawBackgroundLayer, bool updateLayers, bool useOpacity, bool drawWatermark) {
            DrawLayers(g, clientRect, clientRect, clientRect, virtualLocation, aScale, isNavigator, isFullScreen, isFrame, drawBackgroundLayer, updateLayers, useOpacity, drawWatermark);
        }

        /// <summary>
        /// The layer manager draws first. Transform and clip are then reset so the overlay uses
        /// plain device coordinates. The red outline of selectedNode appears only in the main view,
        /// not in the navigator, full screen or frame views. It is shifted by virtualLocation and
        /// rotated about its centre by the node angle. Raster nodes get no outline.
        /// </summary>
        public void DrawLayers(Graphics g, Rectangle workspaceRect, Rectangle clientRect, Rectangle virtualRect, Point virtualLocation, float aScale, bool isNavigator, bool isFullScreen, bool isFrame, bool drawBackgroundLayer, bool updateLayers, bool useOpacity, bool drawWatermark) {
            // The last argument is true when there is no form, and otherwise follows the form's
            // mouseDownDraw.
            lm.DrawLayers(g, workspaceRect, clientRect, virtualRect, virtualLocation, aScale, isNavigator, isFullScreen, isFrame, drawBackgroundLayer, updateLayers, useOpacity, form == null || form.mouseDownDraw);
            g.ResetTransform();
            g.ResetClip();
            bool fullScreenOrframe = (isNavigator | isFullScreen | isFrame);
            if (!templateForm && !fullScreenOrframe && this.selectedNode >= 0) {
                LayerNode node = lm.GetNode(this.selectedNode);
                if (node != null && !node.IsRaster) {
                    float x = node.selection.X + virtualLocation.X;
                    float y = node.selection.Y + virtualLocation.Y;
                    float width = node.selection.Width;
                    float height = node.selection.Height;
                    if (node.Angle != 0) {
                        Matrix m = new Matrix();
                        m.RotateAt(node.Angle, new PointF(x + width / 2, y + height / 2));
                        g.Transform = m;
                    }
                    g.DrawRectangle(redPen, x, y, width, height);
                    g.ResetTransform();
                }
            }
            if (drawWatermark) {
                DrawWaterMark(g, clientRect, false);
            }
            useClipRegion = false;
        }

        /// <summary>
        /// Draws nothing in template forms or when regType is not UnRegistered. Errors are reported
        /// and not rethrown.
        /// </summary>
        public void DrawWaterMark(Graphics g, Rectangle rect, bool save) {
            try {
                if (!templateForm && ToolTipForm.staticVariables.regType == RegistrationType.UnRegistered) {
                    Watermarker.Draw(g, rect, save);
                }
            } catch(Exception Exc) {
                MyMsgBox.ErrorBoxDev(Exc);
            }
        }

        /// <summary>
        /// Creates the instance on first request and returns the cached one afterwards.
        /// </summary>
        public BasicWarhol GetBasicWarhol(int filter) {
            try {
                if (this.basicWarhol[filter] == null) {
                    this.basicWarhol[filter] = new BasicWarhol(ToolTipForm.staticVariables, filter);
                }
                return this.basicWarhol[filter];
            } catch(Exception Exc) {
                MyMsgBox.ErrorBoxDev(Exc);
            }
            return null;
        }

        /// <summary>
        /// The filter is stored in both the document layer and lm.layer, so GetFilter finds it from
        /// either.
        /// </summary>
        public void SetFilter(EffectType effectType, IFilter filter) {
            try {
                if (layer != null) {
                    layer.SetFilter(effectType, filter);
                }
                if (lm != null) {
                    lm.layer.SetFilter(effectType, filter);
                }
            } catch(Exception Exc) {
                MyMsgBox.ErrorBoxDev(Exc);
            }
        }

        /// <summary>
        /// Lookup order: lm.layer, then the document layer, then filterCollection. The first
        /// non-null result wins, and null comes back when all three miss.
        /// </summary>
        public IFilter GetFilter(EffectType effectType) {
            IFilter filter = null;
            try {
                if (lm != null) {
                    filter = lm.layer.GetFilter(effectType);
                }
                if (filter == null) {
                    filter = layer.GetFilter(effectType);
                }
                if (filter == null) {
                    filter = this.filterCollection.GetFilter(effectType);
                }
            } catch(Exception Exc) {
                MyMsgBox.ErrorBoxDev(Exc);
            }
            return filter;
        }

        public void LayerClick(int index) {
            LayerClick(index, true);
        }

        /// <summary>
        /// Stops playback and commits a pending edit when leaving a non-raster layer, unless commit
        /// is false. It then makes index current and drops any floating selection. A raster target
        /// leaves its group and either resets the tools or only repaints. A group or vector target
        /// sets up its selection for the selection tools. Any exception ends in a full rebuild of
        /// the layer list.
        /// </summary>
        public void LayerClick(int index, bool commit) {
            AnimationStop();
            try {
                bool newLayer = !lm.CurLayer.IsRaster;
                if (commit && newLayer) {
                    lm.Commit(EffectType.LAYER_DESELECT, false, "", false);
                }
                lm.nodeIndex = index;
                form.layerContainer.UpdateSelectedIndex();
                lm.UnSelectFloatingLayer();
                if (lm.CurLayer.IsRaster) {
                    lm.node.InGroup = -1;
                    if (newLayer) {
                        form.UnSelect(false);
                    } else {
                        form.workspace.RePaint();
                    }
                } else {
                    form.UnSelectTools(true);
                    LayerNode node = lm.CurNode;
                    if (node.IsGroup) {
                        node.selection0 = lm.GroupGetBounds(lm.nodeIndex, -1, true);
                        // A zero width or height means the group has no measurable bounds. The
                        // selection tabs are then hidden instead of shown.
                        if (node.selection0.Width * node.selection0.Height != 0f) {
                            node.UpdateSelection(false);
                            node.shapeType = ShapeType.Rectangle;
                            SetLayer();
                            form.Selection(node.shapeType, true);
                        } else {
                            SetLayer();
                            form.tabControlSelection.Visible = false;
                        }
                    } else if (node.IsVector) {
                        SetLayer();
                        form.Selection(node.shapeType, true);
                    }
                    form.layerContainer.UpdateLayerControls(); 
                }
            } catch {
                form.UpdateLayerContainer(true);
            }
        }

        /// <summary>
        /// Only a non-raster current node gets a floating layer. The form is then pointed back at
        /// this document.
        /// </summary>
        public void SetLayer() {
            if (lm.nodeIndex == -1 || lm.CurLayer.IsRaster) {
                return;
            }
            lm.SetFloatingLayer();
            form.SetDoc(this);
        }

        public void SelectAll() {
            try {
                // A group is moved to fill the whole canvas, 0,0 to Width x Height, and is left
                // unrotated.
                if (lm.layer.IsGroup) {  //groups
                    lm.GroupMove(new RectangleF(0, 0, Width, Height), true);
                    lm.node.selected = true;
                    lm.node.Angle = 0;
                    form.workspace.RePaint();
                } else {
                    lm.node.SelectAll();
                    form.Selection();
                    if (lm.node.selected && lm.node.showText && lm.node.showTextArt) {
                        form.workspace.RePaint(true);
                    }
                }
            } catch (Exception Exc) {
                MyMsgBox.ErrorBoxDev(Exc);
            }
        }

        /*
         * Layers Table
         */
        public void LayerVisible(int index, bool visible) {
            // The third argument to lm.Visible is always true from this method.
            lm.Visible(index, visible, true);
            form.workspace.RePaint(false);
        }

        public void LayerOpacity(int index, int opacity, bool addToHistory) {
            lm.Opacity(index, opacity, addToHistory);
            form.workspace.RePaint(false);
        }
        /*
         * Save Table
         */
        public void LayerOpen(string fileName) {

            // Fills the frame list and the layer table from a PAS XML file. Each failing frame or
            // layer is reported and skipped, so one bad element does not stop the rest.
            try {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(fileName);
                XmlElement xeRoot = xmlDoc.DocumentElement;
                /*
                 * Version
                 */
                try {
                    XmlElement xeVersion = (XmlElement) xeRoot.SelectSingleNode("Version");
                    if (xeVersion != null) {
                        float.Parse(xeVersion.InnerText, NumberFormatInfo.InvariantInfo);
                    }
                } catch(Exception Exc) {
                    MyMsgBox.ErrorBoxDev(Exc);
                }
                /*
                 * Animation
                 */
                XmlElement xeAnimation = (XmlElement) xeRoot.SelectSingleNode("Animation");
                // The loop count is read into fm.loop. fm.frames is then sized to the number of
                // Frame elements before each frame is read and added at its index.
                if (xeAnimation != null) {
                    IsAnimation = true;
                    RenleZa.XML.SetInt(false, xmlDoc, xeAnimation, "Loop", ref fm.loop, 0, null, null);
                    XmlNodeList xnList = xeRoot.SelectNodes("Animation/Frames/Frame");
                    fm.frames = new string[xnList.Count];
                    for (int count = 0; count < xnList.Count; count++) {
                        try {
                            AnimationFrame frame = new AnimationFrame(200);
                            frame.FrameIO(false, null, xnList[count]);
                            fm.AddFrame(count, frame);
                        } catch(Exception Exc) {
                            MyMsgBox.ErrorBoxDev(Exc);
                        }
                    }
                }
                /*
                 * Read the layers from the xml file and store them in the table:
                 * create a layer node and assign it to the corresponding layer
                 */
                XmlNodeList xnList1 = xeRoot.SelectNodes("Layers/Layer");
                // The table restarts at index 0. nodeCount grows only when a layer was read
                // without an exception, so a failed layer leaves no gap. The progress bar still
                // advances once for every element.
                lm.nodeCount = 0;
                for (int count = 0; count < xnList1.Count; count++) {
                    try {
                        Layer layer = new Layer(this, LayerType.Vector, null);
                        LayerNode node = new LayerNode(this, layer.ID, "", false, -1, true, 100);
                        node.LayerNodeIO(false, this, xmlDoc, xnList1[count], count, layer);
                        node.UpdateSelection(false);
                        // The brush fill of each loaded layer is fitted to the whole canvas
                        // rectangle.
                        layer.brushPen.UpdateBrush(new Rectangle(0, 0, Width, Height));
                        lm.AddLayerToTable(layer);
                        lm.nodes[lm.nodeCount] = node;
                        lm.nodeCount++;
                    } catch (Exception Exc) {
                        MyMsgBox.ErrorBoxDev(Exc);
                    }
                    IncrementProgressBar();
                }
            } catch (Exception Exc) {
                MyMsgBox.ErrorBoxDev(Exc);
            }
        }

        /// <summary>
        /// Writes the XML half of a PAS file. The PAS root holds Name, Version, ImageWidth and
        /// ImageHeight, then an optional Animation element with Loop and one element per frame,
        /// then BackgroundLayer and Layers. These are the element names that OpenPas and LayerOpen
        /// read back. Nodes whose LayerNodeIO returns null are left out.
        /// </summary>
        public void LayerSave(string fileName) {
            try {
                XmlElement xe;
                XmlDocument xmlDoc = new XmlDocument();
                XmlNode node = xmlDoc.CreateNode(XmlNodeType.XmlDeclaration, "", "");
                xmlDoc.AppendChild(node);
                XmlElement root = RenleZa.XML.CreateElement(xmlDoc, "PAS", "");
                xmlDoc.AppendChild(root);

                RenleZa.XML.AppendChild(xmlDoc, root, "Name", FormMain.settings.NAME, false, null, null);
                RenleZa.XML.AppendChild(xmlDoc, root, "Version", FormMain.settings.VERSION, false, null, null);
                RenleZa.XML.AppendChild(xmlDoc, root, "ImageWidth", Width.ToString(), false, null, null);
                RenleZa.XML.AppendChild(xmlDoc, root, "ImageHeight", Height.ToString(), false, null, null);
                if (IsAnimation) {
                    XmlElement animeElement = RenleZa.XML.CreateElement(xmlDoc, "Animation", "");
                    root.AppendChild(animeElement);
                    RenleZa.XML.SetInt(true, xmlDoc, animeElement, "Loop", ref fm.loop, 0, null, null);
                    XmlElement framesElement = RenleZa.XML.CreateElement(xmlDoc, "Frames", "");
                    animeElement.AppendChild(framesElement);
                    if (fm.frames != null) {
                        for (int count = 0; count < fm.frames.Length; count++) {
                            AnimationFrame frame = fm.GetFrame(count);
                            if (frame != null) {
                                xe = frame.FrameIO(true, xmlDoc, null);
                                if (xe != null) {
                                    framesElement.AppendChild(xe);
                                }
                            }
                        }
                    }
                }
                //Bg-Layer
                if (lm.bgNode != null) {
                    XmlElement nodeElement = RenleZa.XML.CreateElement(xmlDoc, "BackgroundLayer", "");
                    root.AppendChild(nodeElement);
                    xe = lm.bgNode.LayerNodeIO(true, this, xmlDoc, null, -1, lm.bgNode.Layer);
                    if (xe != null) {
                        nodeElement.AppendChild(xe);
                    }
                }
                //Other layers
                XmlElement layersElement = RenleZa.XML.CreateElement(xmlDoc, "Layers", "");
                root.AppendChild(layersElement);
                for (int count = 0; count < lm.nodeCount; count++) {
                    xe = lm.nodes[count].LayerNodeIO(true, this, xmlDoc, null, count, lm.nodes[count].Layer);
                    if (xe != null) {
                        layersElement.AppendChild(xe);
                    }
                    IncrementProgressBar();
                }

                xmlDoc.Save(fileName);
                xmlDoc = null;
                IncrementProgressBar();
            } catch(Exception Exc) {
                MyMsgBox.ErrorBoxDev(Exc);
            }
        }

        /// <summary>
        /// Recomputes a group's selection from its members' bounds. When the bounds have zero area,
        /// the previous selection stays in place.
        /// </summary>
        public void GroupUpdateBounds() {
            try {
                LayerNode node = lm.CurNode;
                if (node.IsGroup) {
                    node.selection0 = lm.GroupGetBounds(lm.nodeIndex, -1, true);
                    if (node.selection0.Width * node.selection0.Height != 0f) {
                        node.UpdateSelection(false);
                        node.shapeType = ShapeType.Rectangle;
                        SetLayer();
                        form.Selection(node.shapeType);
                    }
                }
            } catch(Exception Exc) {
                MyMsgBox.ErrorBoxDev(Exc);
            }
        }

        /// <summary>
        /// Moves the group by a delta, then repaints and updates the rulers so they follow the new
        /// position.
        /// </summary>
        public void GroupMove(float dx, float dy) {
            lm.GroupMove(dx, dy);
            form.workspace.RePaint(false);
            form.SetRulers();
        }

        public void GroupMove(RectangleF bounds, bool isSelection0) {
            lm.GroupMove(bounds, isSelection0);
            form.workspace.RePaint(false);
            form.SetRulers();
        }

        /// <summary>
        /// Does nothing unless the current node is selected.
        /// </summary>
        public void GroupFlip(bool horizontal) {
            if (!lm.node.selected) {
                return;
            }
            lm.GroupFlip(horizontal);
            form.workspace.RePaint(true);
        }

        public void GroupFlipPolygon(bool horizontal) {
            lm.GroupFlipPolygon(horizontal);
            form.workspace.RePaint(false);
        }

        /// <summary>
        /// Builds a new document for rect. A non-raster node whose selection centre lies outside
        /// rect is deleted when it is a group or belongs to no group. The remaining non-raster
        /// nodes are shifted by -rect.X and -rect.Y. Edges count as inside: a centre exactly on
        /// rect.Right is kept.
        /// </summary>
        public Document Split(string name, Rectangle rect) {
            try {
                Document clone = Clone(name, false, rect);
                bool found = true;
                // Deleting shifts the indexes that follow, so the scan starts over after each
                // delete until a full pass deletes nothing.
                while (found) {
                    found = false;
                    for (int count = 0; count < clone.lm.nodeCount; count++) {
                        Layer layer = clone.lm.GetLayer(count);
                        if (!layer.IsRaster) {
                            RectangleF rectF = clone.lm.nodes[count].selection0;
                            // Example: a node at 10,10 sized 20 x 20 has its centre at 20,20. With
                            // rect starting at X 100, 20 < 100, so the node is deleted.
                            Point pt = new Point(Math.Max(0, (int)(rectF.X + rectF.Width / 2)), Math.Max(0, (int)(rectF.Y + rectF.Height / 2)));
                            if (pt.X < rect.X || pt.X > rect.Right || pt.Y < rect.Y || pt.Y > rect.Bottom) {
                                if (layer.IsGroup || clone.lm.nodes[count].InGroup == -1) {
                                    clone.lm.Delete(count, false, false);
                                    found = true;
                                    break;
                                }
                            }
                        }
                    }
                }
                for (int count = 0; count < clone.lm.nodeCount; count++) {
                    if (!clone.lm.GetLayer(count).IsRaster) {
                        RectangleF rectF = clone.lm.nodes[count].selection0;
                        clone.lm.nodes[count].UpdateSelection(new RectangleF(rectF.X - rect.X, rectF.Y - rect.Y, rectF.Width, rectF.Height), false);
                    }
                }
                return clone;
            } catch(Exception Exc) {
                MyMsgBox.ErrorBoxDev(Exc);
            }
            return null;
        }

        /// <summary>
        /// Clones both managers into a fresh document and crops the background and every raster
        /// layer to the current selection. color fills any area outside the shape. Vector nodes
        /// shift by the selection's top-left, clamped at 0. Returns null after reporting an error.
        /// </summary>
        public Document Crop(string name, Color color, bool antialias) {
            try {
                Document clone = new Document(form, name);
                clone.fm = fm.Clone(clone, true);
                clone.framesControl = framesControl;
                clone.lm = lm.Clone(clone, true);
                clone.lm.bgLayer.rasterImg = Crop(lm.bgLayer.rasterImg, color, lm.node, antialias);
                PointF pt = new PointF(Math.Max(0, lm.node.selection0.X), Math.Max(0, lm.node.selection0.Y));
                for (int count = 0; count < clone.lm.nodeCount; count++) {
                    if (clone.lm.GetLayer(count).IsRaster) {
                        // RasterImgNotNull is called on each raster layer before its image is
                        // cropped.
                        clone.lm.GetLayer(count).RasterImgNotNull();
                        clone.lm.GetLayer(count).rasterImg = Crop(clone.lm.GetLayer(count).rasterImg, color, lm.node, antialias);
                    } else {
                        RectangleF rectF = clone.lm.nodes[count].selection0;
                        clone.lm.nodes[count].UpdateSelection(new RectangleF(rectF.X - pt.X, rectF.Y - pt.Y, rectF.Width, rectF.Height), false);
                    }
                }
                return clone;
            } catch(Exception Exc) {
                MyMsgBox.ErrorBoxDev(Exc);
            }
            return null;
        }

        /// <summary>
        /// Returns the cursor that was showing so the caller can pass it back to SetCursor.
        /// </summary>
        public Cursor SetWaitCursor() {
            Cursor cursor = form.Cursor;
            form.Cursor = Cursors.WaitCursor;
            return cursor;
        }

        public void SetCursor(Cursor cursor) {
            form.Cursor = cursor;
        }

        public float HorizontalResolution {
            get {
                return horizontalResolution;
            }
        }

        public float VerticalResolution {
            get {
                return verticalResolution;
            }
        }

        /// <summary>
        /// A zero or negative value in either argument leaves everything unchanged. Otherwise the
        /// resolution goes to _orgImg, the background and every node's layer.
        /// </summary>
        public void SetResolution(float horizontalResolution, float verticalResolution) {
            try {
                if (horizontalResolution > 0f && verticalResolution > 0f) {
                    this.horizontalResolution = horizontalResolution;
                    this.verticalResolution = verticalResolution;
                    if (_orgImg != null) {
                        this._orgImg.SetResolution(horizontalResolution, verticalResolution);
                    }
                    if (this.lm.bgLayer != null) {
                        this.lm.bgLayer.SetResolution(horizontalResolution, verticalResolution);
                    }
                    for (int count = 0; count < this.lm.nodeCount; count++) {
                        Layer layer = this.lm.nodes[count].Layer;
                        if (layer != null) {
                            layer.SetResolution(horizontalResolution, verticalResolution);
                        }
                    }
                }
            } catch(Exception Exc) {
                MyMsgBox.ErrorBoxDev(Exc);
            }
        }

        public void AnimationStop() {
            try {
                if (IsAnimation && framesControl != null) {
                    framesControl.Play(false);
                }
            } catch(Exception Exc) {
                MyMsgBox.ErrorBoxDev(Exc);
            }
        }

        /// <summary>
        /// Renders each frame by setting fm.animationIndex and flattening the layers, then adds it
        /// with that frame's duration as delay. The caller's frame index is restored at the end. A
        /// frame that throws is reported and skipped.
        /// </summary>
        public void AnimationExportToGif(string fileName, ProgressBar progressBar) {
            AnimationStop();
            if (fm.FrameCount == 0) {
                return;
            }
            int index = fm.animationIndex;
            try {
                this.progressBar = progressBar;
                // One step for starting the encoder, plus one per frame.
                InitProgressBar(1 + fm.frames.Length);
                AnimatedGifEncoder e = new AnimatedGifEncoder();
                e.Start(fileName);
                e.SetRepeat(fm.Loop);
                e.SetQuality(1);
                IncrementProgressBar();
                for (int count = 0; count < fm.frames.Length; count++) {
                    try {
                        fm.animationIndex = count;
                        Bitmap bm = lm.GetFlatImage();
                        if (bm == null) {
                            continue;
                        }
                        if (ToolTipForm.staticVariables.regType == RegistrationType.UnRegistered && !Watermarker.Draw(bm, true)) {
                            return;
                        }
                        e.SetDelay(fm.GetFrame(count).duration);
                        e.AddFrame(bm, 128, 7);
                        bm.Dispose();
                        bm = null;
                    } catch (Exception Exc) {
                        MyMsgBox.ErrorBoxDev(Exc);
                    }
                    IncrementProgressBar();
                }
                e.Finish();
            } catch (Exception Exc) {
                MyMsgBox.ErrorBoxDev(Exc);
            }
            fm.animationIndex = index;
        }

        /// <summary>
        /// Writes an AVI. The frame rate is 1000 divided by the shortest duration, clamped to
        /// 1..25, and each frame is repeated duration / shortest times, clamped to 1..5. Example:
        /// durations 100, 250 and 700 give 10 fps and repeats of 1, 2 and 5, because 700 / 100 = 7
        /// is clamped to 5.
        /// </summary>
        public bool AnimationExportToAvi(string name, int width, int height) {
            AnimationStop();
            if (fm.FrameCount == 0) {
                return false;
            }
            int index = fm.animationIndex;
            try {
                AVIWriter aw = null;
                // set framerate
                double duration = fm.GetFrame(0).duration;
                for (int count = 1; count < fm.frames.Length; count++) {
                    if (fm.GetFrame(count).duration < duration) {
                        duration = fm.GetFrame(count).duration;
                    }
                }
                // Each side of the size CreateThumbnail returns is rounded down to an even number
                // of at least 2, for example 1201 becomes 1200 and 1 becomes 2.
                Size size = RenleZa.MyImage.CreateThumbnail(width, height, 1200, 1200);
                int objWidth = 2 * Math.Max(1, size.Width / 2);
                int objHeight = 2 * Math.Max(1, size.Height / 2);
                for (int count = 0; count < fm.frames.Length; count++) {
                    try {
                        fm.animationIndex = count;
                        Bitmap bm = lm.GetFlatImage();
                        if (bm == null) {
                            continue;
                        }
                        // Each frame is drawn at the output size onto a white 24-bit bitmap, so
                        // transparent pixels come out white.
                        Bitmap bm1 = new Bitmap(objWidth, objHeight, PixelFormat.Format24bppRgb);
                        using (Graphics graphics = Graphics.FromImage(bm1)) {
                            graphics.InterpolationMode = InterpolationMode.Bicubic;
                            graphics.Clear(Color.White);
                            graphics.DrawImage(bm, new Rectangle(0, 0, objWidth, objHeight), 0, 0, bm.Width, bm.Height, GraphicsUnit.Pixel);
                        }
                        Utility.DisposeImage(ref bm);
                        
                        int num = Utility.Clamp((int)(fm.GetFrame(count).duration / duration), 1, 5);
                        // The writer opens on the first frame that renders. If every frame fails,
                        // no file is written, yet the method still returns true.
                        if (aw == null) {
                            aw = new AVIWriter();
                            aw.FrameRate = Utility.Clamp((int)(1000 / duration), 1, 25);
                            aw.Open(name, objWidth, objHeight);
                        }
                        for (int accum = 0; accum < num; accum++) {
                            aw.AddFrame(bm1);
                        }
                        Utility.DisposeImage(ref bm1);
                    } catch(Exception Exc) {
                        MyMsgBox.ErrorBoxDev(Exc);
                    }
                }
                if (aw != null) {
                    aw.Close();
                }
            } catch (Exception Exc) {
                // On failure the caller's frame index is restored before returning false.
                MyMsgBox.ErrorBoxSave(form, Exc, name, ToolTipForm.staticVariables);
                fm.animationIndex = index;
                return false;
            }
            fm.animationIndex = index;
            return true;
        }

        /// <summary>
        /// Saves each frame as a separate file. The frame number goes before the last dot, so
        /// "anim.png" gives "anim0.png", "anim1.png" and so on. A name with no dot, or whose only
        /// dot is its first character, gets the number plus "." and the lower-cased format
        /// appended, for example "anim" with PNG gives "anim0.png".
        /// </summary>
        public void AnimationSaveFrames(string name, string format, int quality, int threshold, int dithering) {
            AnimationStop();
            if (fm.FrameCount == 0) {
                return;
            }
            int index = fm.animationIndex;
            try {
                for (int count = 0; count < fm.frames.Length; count++) {
                    try {
                        fm.animationIndex = count;
                        Bitmap bm = lm.GetFlatImage();
                        if (bm == null) {
                            continue;
                        }
                        if (ToolTipForm.staticVariables.regType == RegistrationType.UnRegistered && !Watermarker.Draw(bm, true)) {
                            return;
                        }
                        string fileName;
                        int index2 = name.LastIndexOf(".");
                        if (index2 > 0) {
                            int length = name.Length;
                            fileName = name.Substring(0, index2) + count.ToString() + name.Substring(index2, length - index2);
                        } else {
                            fileName = name + count.ToString()  + "." + format.ToLower();
                        }
                        MyImage.Save(ToolTipForm.staticVariables, bm, fileName, format, quality, threshold, dithering);
                        bm.Dispose();
                        bm = null;
                    } catch (Exception Exc) {
                        MyMsgBox.ErrorBoxDev(Exc);
                    }
                }
            } catch (Exception Exc) {
                MyMsgBox.ErrorBoxSave(form, Exc, name, ToolTipForm.staticVariables);
            }
            fm.animationIndex = index;
        }

        /// <summary>
        /// The range is 0..maximum + 1 with the value starting at 1, so exactly maximum increments
        /// fill the bar. Example: 3 gives 0..4, and three increments reach 4. An increment past the
        /// maximum makes ProgressBar throw, which is reported here.
        /// </summary>
        public void InitProgressBar(int maximum) {
            if (progressBar != null) {
                try {
                    progressBar.Minimum = 0;
                    progressBar.Maximum = maximum + 1;
                    progressBar.Value = 1;
                    progressBar.Step = 1;
                    progressBar.Refresh();
                } catch(Exception Exc) {
                    MyMsgBox.ErrorBoxDev(Exc);
                }
            }
        }

        public void IncrementProgressBar() {
            if (progressBar != null) {
                try {
                    progressBar.Value = progressBar.Value + 1;
                    progressBar.Refresh();
                } catch(Exception Exc) {
                    MyMsgBox.ErrorBoxDev(Exc);
                }
            }
        }

        /*
         * Private
         */
        private unsafe Bitmap Apply(RenleZa.Filter filter, Bitmap srcImg, LayerNode aNode, bool useSelection, bool Antialias, bool useGraphics, bool invert, int count) {
            // Core filter step. Without an active selection, or when useSelection is false, the
            // whole image is filtered. A selection lying wholly outside the image returns an
            // unchanged copy. With useGraphics, the filter draws into a copy clipped to the
            // selection shape. Otherwise it runs on the shape's bounding box, and the result is
            // painted back through the shape with a texture brush.
            Layer layer = aNode.Layer;
            if (!aNode.selected || !useSelection) {
                return filter.Apply(srcImg, ToolTipForm.staticVariables.languageType);
            }

            // Example: with a 1024-wide image, a selection starting at X 1200 is outside, and so
            // is one at X -300 that is 250 wide, since -300 + 250 <= 0.
            if (aNode.selection0.X >= srcImg.Width || aNode.selection0.Y >= srcImg.Height || aNode.selection0.X + aNode.selection0.Width <= 0 || aNode.selection0.Y + aNode.selection0.Height <= 0) {
                return (Bitmap)srcImg.Clone();
            }

            PointF[] ptF = null;
            RectangleF rectangleF;
            Graphics graphics = null;
            Bitmap retValue = null;
            GraphicsPath path = null;
            
            if (useGraphics) {
                retValue = (Bitmap) srcImg.Clone();
                graphics = Graphics.FromImage(retValue);
                graphics.SmoothingMode = aNode.GetSmoothingMode();
                rectangleF = aNode.selection0;
                PointF tmpPt = new PointF(rectangleF.X, rectangleF.Y);
                // The rotation is applied about the selection centre, except for polygons and
                // symmetric shapes.
                if (aNode.Angle != 0 && !aNode.IsPolygon() && !aNode.IsSymmetricShape()) {
                    Matrix m = new Matrix();
                    m.RotateAt(aNode.Angle, new PointF(rectangleF.X + rectangleF.Width / 2, rectangleF.Y + rectangleF.Height / 2));
                    graphics.Transform = m;
                }
                // A filter that carries its own layer image stretches it into the selection and
                // returns at once, with no shape clip.
                if (filter.layerImg != null) {
                    graphics.DrawImage(filter.layerImg, rectangleF, new Rectangle(0, 0, filter.layerImg.Width, filter.layerImg.Height), GraphicsUnit.Pixel);
                    graphics.Dispose();
                    return retValue;
                }
                Region region;
                if (aNode.shapeType == ShapeType.Text && layer.textTool != null) {
                    path = layer.textTool.GetGraphicsPath(rectangleF);
                    region = new Region(path);
                } else if (aNode.shapeType == ShapeType.MagicWand) {
                    path = (GraphicsPath) aNode.orgMagicWand0.Clone();
                    LayerNode.FitGraphicsPath(path, rectangleF);
                    region = new Region(path);
                } else {
                    if (aNode.shapeType == ShapeType.Lasso) {
                        ptF = new PointF[aNode.lasso0.Count];
                        for (int pointIndex = 0; pointIndex < aNode.lasso0.Count; pointIndex++) {
                            // Lasso points are made relative to the selection's top-left only
                            // while the node is rotated.
                            ptF[pointIndex].X = aNode.lasso0[pointIndex].X - (aNode.Angle == 0 ? 0 : tmpPt.X);
                            ptF[pointIndex].Y = aNode.lasso0[pointIndex].Y - (aNode.Angle == 0 ? 0 : tmpPt.Y);
                        }
                    } else if (aNode.IsPolygon()) {
                        // The polygon is fitted to selection0 only long enough to copy its points,
                        // then fitted back to selection. The same is done for the symmetric shape
                        // below.
                        aNode.polygon.MoveResize(aNode.selection0);
                        ptF = new PointF[aNode.polygon.points.Length];
                        for (int pointIndex = 0; pointIndex < aNode.polygon.points.Length; pointIndex++) {
                            ptF[pointIndex] = new PointF(aNode.polygon.points[pointIndex].X, aNode.polygon.points[pointIndex].Y);
                        }
                        aNode.polygon.MoveResize(aNode.selection);
                    } else if (aNode.IsSymmetricShape()) {
                        aNode.symmetricShape.MoveResize(aNode.selection0);
                        ptF = new PointF[aNode.symmetricShape.points.Length];
                        for (int pointIndex = 0; pointIndex < aNode.symmetricShape.points.Length; pointIndex++) {
                            ptF[pointIndex] = new PointF(aNode.symmetricShape.points[pointIndex].X, aNode.symmetricShape.points[pointIndex].Y);
                        }
                        aNode.symmetricShape.MoveResize(aNode.selection);
                    } else {
                        path = ShapeProvider.GetGraphicsPath(aNode.shapeType, rectangleF, 0, aNode.Curve);
                    }
                    if (path == null) {
                        if (ptF == null) {
                            if (aNode.shapeType == ShapeType.Ellipse) {
                                path = new GraphicsPath();
                                path.AddEllipse(rectangleF);
                            }
                        } else {
                            path = aNode.GetGraphicsPath(ptF, aNode.selection0);
                        }
                    }
                    // With no path, the clip falls back to the plain selection rectangle.
                    if (path == null) {
                        region = new Region(rectangleF);
                    } else {
                        region = new Region(path);
                    }
                }
                // Text laid on an ellipse, path, bezier or spiral is drawn with the layer's text
                // tool when the node shows text. Otherwise the shadow is painted once and the
                // filter draws inside the clip.
                if (aNode.TextEllipse || aNode.TextPath || aNode.TextBezier || aNode.TextSpiral) {  
                    if (aNode.showText) {
                        if (path != null) {
                            path.Dispose();
                        }
                        path = new GraphicsPath();
                        if (aNode.TextEllipse) {
                            path.AddEllipse(rectangleF);
                        } else {
                            path = aNode.GetGraphicsPath(ptF, rectangleF);
                        }
                        layer.textTool.Draw(graphics, rectangleF, path, aNode.IsClosedFigure());
                    } else {
                        if (aNode.shadow && aNode.showBackground && !aNode.shadowdrawn) {
                            // shadowdrawn is set before painting, so the shadow is painted only
                            // once for the node.
                            aNode.shadowdrawn = true;
                            graphics.TranslateTransform(aNode.shadowX, aNode.shadowY);
                            graphics.FillPath(aNode.shadowBrush, path);
                            graphics.TranslateTransform(-aNode.shadowX, -aNode.shadowY);
                        }
                        graphics.Clip = region;
                        filter.Draw(graphics, rectangleF, path, aNode.Angle);
                    }
                } else {
                    if (aNode.shadow && aNode.showBackground && !aNode.shadowdrawn) {
                        aNode.shadowdrawn = true;
                        graphics.TranslateTransform(aNode.shadowX, aNode.shadowY);
                        graphics.FillPath(aNode.shadowBrush, path);
                        graphics.TranslateTransform(-aNode.shadowX, -aNode.shadowY);
                    }
                    graphics.Clip = region;
                    filter.Draw(graphics, rectangleF, path, aNode.Angle);
                }
                if (region != null) {
                    region.Dispose();
                    region = null;
                }
                if (path != null) {
                    path.Dispose();
                    path = null;
                }
                graphics.Dispose();
                graphics = null;
                return retValue;
            } else {
                Bitmap srcImgCopy = null;
                Bitmap dstImg = null;
                // At the top level, a blend gradient is first run on a white image of the same
                // size with isSelection set; count 2 stops further recursion. The brightness of
                // that result then limits alpha: each pixel's alpha becomes min(alpha, (R + G + B)
                // / 3). Example: a result pixel of 90, 120, 150 averages 120, so an opaque pixel
                // ends at 120, while a pixel at 80 stays 80.
                if (filter.GetEffectType() == EffectType.BLEND_GRADIENT && count == 1) {
                    retValue = (Bitmap)srcImg.Clone();
                    try {
                        Bitmap srcImg1 = RenleZa.MyImage.NewImage(srcImg, Color.White);
                        filter.isSelection = true;
                        Bitmap dstImg1 = Apply(filter, srcImg1, aNode, true, Antialias, false, invert, 2);
                        Utility.DisposeImage(ref srcImg1);
                        int width = srcImg.Width;
                        int height = srcImg.Height;
                        BitmapData data1 = retValue.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
                        BitmapData data2 = dstImg1.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                        int offset = data2.Stride - width * 4;
                        unsafe {
                            byte* p = (byte*)data2.Scan0.ToPointer();
                            byte* p1 = (byte*)data1.Scan0.ToPointer();
                            for (int y = 0; y < height; y++) {
                                for (int x = 0; x < width; x++) {
                                    p1[3] = (byte)Math.Min(p1[3], (p[2] + p[1] + p[0]) / 3);
                                    p += 4;
                                    p1 += 4;
                                }
                                p += offset;
                                p1 += offset;
                            }
                        }
                        retValue.UnlockBits(data1);
                        dstImg1.UnlockBits(data2);
                        Utility.DisposeImage(ref dstImg1);
                    } catch (Exception Exc) {
                        MyMsgBox.ErrorBoxDev(Exc);
                    }
                    filter.isSelection = false;
                    return retValue;
                }
                srcImgCopy = null;
                dstImg = null;
                // A node that yields no path returns an unchanged copy.
                path = aNode.GetGraphicsPath();
                if (path == null) {
                    return (Bitmap)srcImg.Clone();
                }
                // The bounds are clipped to the image. Example: X -20 and width 100 become X 0 and
                // width 80. The width is then capped at image width minus X.
                rectangleF = path.GetBounds();
                rectangleF.Width = rectangleF.Width + Math.Min(0, rectangleF.X);
                rectangleF.Height = rectangleF.Height + Math.Min(0, rectangleF.Y);
                rectangleF.X = Math.Max(0, rectangleF.X);
                rectangleF.Y = Math.Max(0, rectangleF.Y);
                rectangleF.Width = Math.Min(rectangleF.Width, srcImg.Width - rectangleF.X);
                rectangleF.Height = Math.Min(rectangleF.Height, srcImg.Height - rectangleF.Y);
                // The paint bucket's start point is moved into the cropped area's coordinates,
                // using selection0's top-left clamped at 0.
                if (aNode.IsPaintBucket && !invert) {
                    PaintBucket paintBucket = (PaintBucket)filter;
                    paintBucket.StartPoint = new Point(paintBucket.StartPoint.X - (int)Math.Max(0, aNode.selection0.X), paintBucket.StartPoint.Y - (int)Math.Max(0, aNode.selection0.Y));
                }

                // Inverted: the whole image is filtered, then the original is painted back through
                // the path, so only the outside changes. Otherwise the filtered bounding box is
                // pasted onto a copy, and that copy is painted through the path, so only the
                // inside changes.
                if (invert) {
                    retValue = filter.Apply(srcImg, ToolTipForm.staticVariables.languageType);
                    srcImgCopy = (Bitmap)srcImg.Clone();
                } else {
                    retValue = (Bitmap)srcImg.Clone();
                    srcImgCopy = RenleZa.MyImage.Clone(srcImg, rectangleF);
                    dstImg = filter.Apply(srcImgCopy, ToolTipForm.staticVariables.languageType);
                    Utility.DisposeImage(ref srcImgCopy);
                    srcImgCopy = (Bitmap)srcImg.Clone();
                    graphics = Graphics.FromImage(srcImgCopy);
                    graphics.DrawImage(dstImg, rectangleF);
                    graphics.Dispose();
                    graphics = null;
                    Utility.DisposeImage(ref dstImg);
                }
                graphics = Graphics.FromImage(retValue);
                // Antialiasing requires Antialias to be on and the node not to be a paint bucket.
                // It also needs one of the following: a shape other than rectangle, line, pencil,
                // brush or a grid-snapped lasso; an angle that is not a multiple of 90; or Curve.
                // Example: a rectangle at 45 degrees is antialiased, one at 90 degrees is not.
                if (Antialias && !aNode.IsPaintBucket && (!(aNode.shapeType == ShapeType.Rectangle || aNode.shapeType == ShapeType.LINE || aNode.shapeType == ShapeType.PENCIL || aNode.shapeType == ShapeType.BRUSH || aNode.shapeType == ShapeType.Lasso && snapToGrid) || aNode.Angle % 90 != 0 || aNode.Curve)) {
                    graphics.SmoothingMode = SmoothingMode.AntiAlias;
                } else {
                    graphics.SmoothingMode = SmoothingMode.None;
                }
                if (aNode.shapeType == ShapeType.Text) {
                    graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                }
                // A TextureBrush tiles from 0,0, so the copy lines up pixel for pixel with
                // retValue when the path is filled.
                TextureBrush textureBrush1 = new TextureBrush(srcImgCopy);
                graphics.FillPath(textureBrush1, path);
                path.Dispose();
                path = null;
                Utility.DisposeImage(ref srcImgCopy);
                textureBrush1.Dispose();
                graphics.Dispose();
                ptF = null;
                return retValue;
            }
        }

        /// <summary>
        /// Always returns a new bitmap. An invalid selection returns a copy of the whole image. An
        /// inverted selection clears the inside to color and keeps the image size. An unrotated
        /// rectangle is cut directly. Any other shape is filled from the source onto a color canvas
        /// and cut to the shape's bounds.
        /// </summary>
        public Bitmap Crop(Bitmap srcImg, Color color, LayerNode aNode, bool Antialias) {
            if (!aNode.ValidSelection) {
                return (Bitmap)srcImg.Clone();
            }
            if (aNode.invertSelection) {
                ClearImage clearImage = new ClearImage(EffectType.CROP_INVERT, color);
                return Apply(clearImage, srcImg, aNode, true, Antialias, false, false);
            }
            // Only angles that are multiples of 180 take the direct cut; a rectangle at 90 degrees
            // goes through the path route below.
            if (aNode.shapeType == ShapeType.Rectangle && aNode.Angle % 180 == 0) {
                return aNode.CloneToSelection(srcImg);
            }
            GraphicsPath graphicsPath = aNode.GetGraphicsPath();
            if (graphicsPath == null) {
                return (Bitmap)srcImg.Clone();
            }
            TextureBrush textureBrush = new TextureBrush(srcImg);
            Bitmap retValue = RenleZa.MyImage.NewImage(srcImg, color);
            Graphics graphics = Graphics.FromImage(retValue);
            if (Antialias && (!(aNode.shapeType == ShapeType.Rectangle || aNode.shapeType == ShapeType.LINE || aNode.shapeType == ShapeType.PENCIL || aNode.shapeType == ShapeType.BRUSH || aNode.shapeType == ShapeType.Lasso && snapToGrid) || aNode.Angle % 90 != 0 || aNode.Curve)) {
                graphics.SmoothingMode = SmoothingMode.AntiAlias;
            } else {
                graphics.SmoothingMode = SmoothingMode.None;
            }
            if (aNode.shapeType == ShapeType.Text) {
                graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
            }
            graphics.FillPath(textureBrush, graphicsPath);
            RectangleF rectangleF = graphicsPath.GetBounds();
            // The shape's bounds are cut back to the canvas, so a selection that runs over the
            // edge crops only to the image.
            rectangleF.Intersect(new RectangleF(0, 0, retValue.Width, retValue.Height));
            Bitmap retValue1 = RenleZa.MyImage.Clone(retValue, rectangleF);
            Utility.DisposeImage(ref retValue);
            graphicsPath.Dispose();
            graphicsPath = null;
            graphics.Dispose();
            graphics = null;
            textureBrush.Dispose();
            textureBrush = null;
            return retValue1;
        }
    }
}
