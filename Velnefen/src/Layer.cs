/*
 * Holds one layer of a document: a raster bitmap, an optional floating bitmap, and up to a dozen
 * effect filters, and draws them onto a Graphics at any zoom. The raster image can be written to a
 * PNG in the history folder and dropped from memory; the rasterImg getter reloads it on demand,
 * and _rasterID records the file name. Replacing either bitmap through its property disposes the
 * old one and every cache derived from it (navigator copies, tile maps, downscaled copies) and
 * marks the layer changed. Constructors end in one of two Init overloads: one deep-copies another
 * layer, the other builds a fresh layer of a given type. The draw methods build their caches
 * lazily and reuse them until an image or its resolution changes.
 */
namespace Velnefen
{
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Imaging;
    using System.IO;
    using RenleZa;
    using PopArtLibrary;

    /// <summary>
    /// The layer owns every bitmap, tile map and filter stored in its fields; Dispose releases them
    /// all, and the filter setters dispose whatever they replace.
    /// </summary>
    public class Layer
    {
        /// <summary>
        /// Supplies size, resolution, zoom and the main form; it may be null, and several members
        /// check for that before using it.
        /// </summary>
        public Document doc;
        /// <summary>
        /// Null while the image lives only on disk (see _rasterID); read through rasterImg so that
        /// it is reloaded first.
        /// </summary>
        private Bitmap _rasterImg;
        /// <summary>
        /// Thumbnails built by DrawLayerPicture, one for the normal list and one for tweening; each
        /// is rebuilt only after its clear method, or ClearImages for layerImg, disposes it.
        /// </summary>
        private Bitmap layerImg;
        private Bitmap tweenImg;

        /// <summary>
        /// Copies resized to the navigator's rectangle, rebuilt by CreateNavRasterImg or
        /// CreateNavFloatingImg whenever that rectangle's size differs.
        /// </summary>
        public Bitmap navRasterImg;
        public Bitmap navFloatingImg;
        /// <summary>
        /// Built lazily by DrawRasterLayer when tiles are used at a scale of 100 or more;
        /// DisposeTiles releases it.
        /// </summary>
        public TileMap imageTiles;

        private Bitmap _floatingImg;
        /// <summary>
        /// Built lazily by DrawFloatingImage; the floatingImg setter disposes it together with the
        /// old image.
        /// </summary>
        public TileMap floatingTiles;
        /// <summary>
        /// When set, GetFloatingImageAttributes keys out every color within colorRange of
        /// transparencyColor on each channel.
        /// </summary>
        public bool drawTransparent;
        public int colorRange;

        private BrushPen _brushPen;
        private TextTool _textTool;

        public Shape shape;
        public Shape shape1;
        public Shape clipArt1;
        public ClipArt clipArt2;
        public MCShape mcShape;
        public ClipArtPen circularShape;
        public Flags flags;
        public SolidColor solidColor;
        public GridLines gridLines;
        public MCGradient mcGradient;
        public PerCharFilter _perCharFilter;

        /// <summary>
        /// Every instance gets a new GUID from this initializer, so a layer made by Clone never
        /// shares its source's ID.
        /// </summary>
        public string ID = Guid.NewGuid().ToString();

        private LayerType type = LayerType.Vector;

        /// <summary>
        /// Starts true, but both Init overloads reset it to false once construction finishes.
        /// </summary>
        private bool changed = true;

        /// <summary>
        /// Empty means the raster image is not on disk; otherwise it holds the random PNG file name
        /// inside the history folder.
        /// </summary>
        private string _rasterID = "";

        public LayerType Type
        {
            get
            {
                return type;
            }
            set
            {
                type = value;
            }
        }

        /// <summary>
        /// The first read creates a "Basic" WordArtFilter. Because Changed reports true whenever
        /// _perCharFilter exists, a single read leaves the layer permanently changed. Members that
        /// must not create the filter use _perCharFilter directly.
        /// </summary>
        public PerCharFilter perCharFilter
        {
            get
            {
                if (_perCharFilter == null)
                {
                    _perCharFilter = new PopArtLibrary.WordArtFilter("Basic");
                }
                return _perCharFilter;
            }
            set
            {
                _perCharFilter = value;
            }
        }

        /// <summary>
        /// The previous tool is disposed before the new one is stored, so a caller must not keep
        /// using the old instance.
        /// </summary>
        public TextTool textTool
        {
            get
            {
                return _textTool;
            }
            set
            {
                if (_textTool != null)
                {
                    _textTool.Dispose();
                }
                _textTool = value;

                changed = true;
            }
        }

        /// <summary>
        /// Created on first read. SetOpacity, ScaleFilter and Dispose test _brushPen, so they leave
        /// alone a pen that was never read.
        /// </summary>
        public BrushPen brushPen
        {
            get
            {
                if (_brushPen == null)
                {
                    _brushPen = new BrushPen();
                }
                return _brushPen;
            }
        }

        /// <summary>
        /// Returns the backing field without reloading, so it is null while the image is cached on
        /// disk.
        /// </summary>
        public Bitmap HistoryGetRasterImg()
        {
            return _rasterImg;
        }

        /// <summary>
        /// True only when the image is in memory and has not already been written out; a reloaded
        /// image keeps its _rasterID and is therefore not written again.
        /// </summary>
        public bool HistoryCanCacheRasterImg()
        {
            if ((_rasterImg != null) && (_rasterID == ""))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes the in-memory raster image to a random PNG file in the history folder, then frees
        /// it and the caches built from it. It expects _rasterImg to be non-null, which
        /// HistoryCanCacheRasterImg checks. It returns false when the folder is missing or any step
        /// throws.
        /// </summary>
        public bool HistoryCacheRasterImg()
        {
            try
            {
                string path = History.History.HistoryPath();
                if (Directory.Exists(path))
                {
                    string s = Path.GetRandomFileName() + ".png";
                    string s1 = Path.Combine(path, s);
                    _rasterImg.Save(s1, ImageFormat.Png);
                    // Saving comes before disposing, and _rasterID is set last. If Save throws,
                    // the image stays in memory and the ID stays empty.
                    Utility.DisposeImage(ref _rasterImg);
                    _rasterID = s;

                    // Navigator copies and tiles come from the old pixels, so they are dropped to
                    // free memory; the next draw rebuilds them.
                    Utility.DisposeImage(ref navRasterImg);
                    Utility.DisposeImage(ref navFloatingImg);
                    DisposeTiles();

                    return true;
                }
            }
            catch (Exception e)
            {
                MyMsgBox.ErrorBoxDev(e);
            }
            return false;
        }

        /// <summary>
        /// The getter reloads the image from the history file when it is only on disk. If the
        /// folder or file is gone, or loading throws, it returns null.
        /// </summary>
        public Bitmap rasterImg
        {
            get
            {
                if ((_rasterImg == null) && (_rasterID != ""))
                {
                    try
                    {
                        string path = History.History.HistoryPath();
                        if (Directory.Exists(path))
                        {
                            string s = Path.Combine(path, _rasterID);
                            if (File.Exists(s))
                            {
                                // The reloaded bitmap comes from Image.FromFile, which keeps the
                                // file open until the bitmap is disposed. _rasterID stays set, so
                                // the file remains the stored copy.
                                _rasterImg = (Bitmap)Image.FromFile(s);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        MyMsgBox.ErrorBoxDev(e);
                    }
                }
                return _rasterImg;
            }
            // The setter disposes the current image, deletes its history file if there is one,
            // stores the new bitmap without copying it, and clears the derived caches. Assigning
            // null therefore both frees memory and removes the file.
            set
            {
                try
                {
                    // Disposing first releases the file handle Image.FromFile may hold, so the
                    // File.Delete below can succeed.
                    Utility.DisposeImage(ref _rasterImg);
                    if (_rasterID != "")
                    {
                        try
                        {
                            string path = History.History.HistoryPath();
                            if (Directory.Exists(path))
                            {
                                string s = Path.Combine(path, _rasterID);
                                if (File.Exists(s))
                                {
                                    File.Delete(s);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            MyMsgBox.ErrorBoxDev(e);
                        }
                        // Cleared even when deletion failed, so the layer never points at a stale
                        // file after a new image is set.
                        _rasterID = "";
                    }

                    _rasterImg = value;
                    if ((doc != null) && (_rasterImg != null))
                    {
                        // The stored bitmap is changed in place to the document's DPI. During the
                        // copying Init, doc is still null here, so a copied image keeps the
                        // resolution of its source.
                        _rasterImg.SetResolution(doc.HorizontalResolution, doc.VerticalResolution);
                    }
                    // Thumbnails, navigator copies and tiles describe the old pixels and would
                    // otherwise show stale content.
                    ClearImages();
                    changed = true;
                }
                catch (Exception e)
                {
                    MyMsgBox.ErrorBoxDev(e);
                }
            }
        }

        /// <summary>
        /// Decides whether the floating image may be drawn at this scale. It returns true while the
        /// mouse is down, when there is no image, when the image has at most 4,000,000 pixels, or
        /// when pixels × aScale² is at most 4e10. For example, 5000×2000 is 10,000,000 pixels: at
        /// aScale 50 that gives 2.5e10 and it is drawn; at aScale 100 it gives 1e11 and it is not.
        /// </summary>
        public bool DrawFloatingImg(bool mouseDownDraw, float aScale)
        {
            if (mouseDownDraw || (floatingImg == null))
            {
                return true;
            }
            if (floatingImg.Width * floatingImg.Height <= 4000 * 1000)
            {
                return true;
            }
            if ((floatingImg.Width * floatingImg.Height * aScale * aScale) <= 4e10f)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The setter disposes the old floating image, its downscaled copies, its navigator copy
        /// and its tiles before storing the new bitmap uncopied. Assigning null clears all of them.
        /// </summary>
        public Bitmap floatingImg
        {
            get
            {
                return _floatingImg;
            }
            set
            {
                try
                {
                    Utility.DisposeImage(ref _floatingImg);
                    // floatingImgs comes from a field initializer, which runs before any
                    // constructor body, so it exists when Init calls this setter.
                    for (int i = 0; i < floatingImgs.Length; i++)
                    {
                        Utility.DisposeImage(ref floatingImgs[i]);
                    }
                    Utility.DisposeImage(ref navFloatingImg);
                    if (floatingTiles != null)
                    {
                        floatingTiles.Dispose();
                        floatingTiles = null;
                    }
                    _floatingImg = value;
                    changed = true;
                }
                catch (Exception e)
                {
                    MyMsgBox.ErrorBoxDev(e);
                }
            }
        }

        /// <summary>
        /// Null when the layer has no document.
        /// </summary>
        private FormMain form
        {
            get
            {
                if (doc != null)
                {
                    return doc.form;
                }
                return null;
            }
        }

        /// <summary>
        /// Pushes one opacity value to every filter the layer holds. Raster layers are skipped
        /// entirely. _perCharFilter and _brushPen are tested directly so that no default filter or
        /// pen gets created.
        /// </summary>
        public void SetOpacity(int value)
        {
            if (IsRaster)
            {
                return;
            }

            try
            {
                if (_textTool != null)
                {
                    _textTool.Opacity = value;
                }
                if (shape != null)
                {
                    shape.Opacity = value;
                }
                if (shape1 != null)
                {
                    shape1.Opacity = value;
                }
                if (clipArt1 != null)
                {
                    clipArt1.Opacity = value;
                }
                if (clipArt2 != null)
                {
                    clipArt2.Opacity = value;
                }
                if (mcShape != null)
                {
                    mcShape.Opacity = value;
                }
                if (circularShape != null)
                {
                    circularShape.Opacity = value;
                }
                if (flags != null)
                {
                    flags.opacity = value;
                }
                if (solidColor != null)
                {
                    solidColor.Opacity = value;
                }
                if (gridLines != null)
                {
                    gridLines.Opacity = value;
                }
                if (mcGradient != null)
                {
                    mcGradient.Opacity = value;
                }
                if (_perCharFilter != null)
                {
                    _perCharFilter.Opacity = value;
                }
                if (_brushPen != null)
                {
                    brushPen.opacity = value;
                }
            }
            catch (Exception e)
            {
                MyMsgBox.ErrorBoxDev(e);
            }
        }

        public bool IsGroup
        {
            get
            {
                return type == LayerType.Group;
            }
        }

        public bool IsRaster
        {
            get
            {
                return type == LayerType.Raster;
            }
        }

        public bool IsVector
        {
            get
            {
                return type == LayerType.Vector;
            }
        }

        /// <summary>
        /// Passing null images makes the copying Init clone the raster and floating images of this
        /// layer.
        /// </summary>
        public Layer Clone(Document document)
        {
            return new Layer(document, this, (Bitmap)null, (Bitmap)null);
        }

        /// <summary>
        /// Builds a raster layer from the part of aLayer's raster image inside rect. A raster
        /// source with an image is fully copied, filters included, with the cropped bitmap in place
        /// of its image. Any other source yields a plain raster layer holding the crop.
        /// </summary>
        public Layer(Document document, Layer aLayer, Rectangle rect)
        {
            ID = Guid.NewGuid().ToString();
            type = LayerType.Vector;
            changed = true;
            _rasterID = "";
            tileMap2 = new TileMap2[11];
            floatingImgs = new Bitmap[10];
            transparencyColor = Color.White;
            disposed = true;

            // r is a new crop. The copying Init clones it again, so it is disposed afterwards. The
            // fresh Init stores it directly, so in that branch the layer owns it.
            var r = MyImage.Clone(aLayer.rasterImg, rect);
            if ((aLayer.Type == LayerType.Raster) && (aLayer.rasterImg != null))
            {
                Init(document, aLayer, r, null);
                Utility.DisposeImage(ref r);
            }
            else
            {
                // When the crop is null, allowRasterImageNull false makes Init fall back to a
                // blank image of document size.
                Init(document, LayerType.Raster, r, null, false);
            }
        }

        /// <summary>
        /// Cache slots for DrawRasterLayer below scale 100. Slot 0 is for scale 5, slots 1–9 for
        /// scales 10–90 in steps of ten, and slot 10 is shared by every other scale and rebuilt
        /// whenever the scale changes.
        /// </summary>
        public TileMap2[] tileMap2 = new TileMap2[11];

        /// <summary>
        /// Downscaled floating copies for DrawFloatingImage. Slot 0 holds a 1/20-size copy, and
        /// slot k (1–9) holds a copy at k tenths of full size.
        /// </summary>
        private Bitmap[] floatingImgs = new Bitmap[10];

        public Color transparencyColor = Color.White;

        /// <summary>
        /// True until an Init finishes, and set back to true by Dispose.
        /// </summary>
        private bool disposed = true;

        public Layer(Document document, Layer aLayer, Bitmap rasterImage, Bitmap floatingImage)
        {
            Init(document, aLayer, rasterImage, floatingImage);
        }

        /// <summary>
        /// Copies another layer: its images (or the replacements passed in), its type, its
        /// transparency settings and a deep copy of each filter it has. Images are cloned, so the
        /// caller keeps ownership of the bitmaps it passes. A text tool is copied only if the
        /// source has one, unlike the fresh Init, which always creates one.
        /// </summary>
        private void Init(Document document, Layer aLayer, Bitmap rasterImage, Bitmap floatingImage)
        {
            try
            {
                if (rasterImage != null)
                {
                    // Runs before doc is assigned, so the setter does not apply the document's
                    // resolution to this copy.
                    rasterImg = (Bitmap)rasterImage.Clone();
                }
                else
                {
                    if (aLayer.rasterImg != null)
                    {
                        rasterImg = (Bitmap)aLayer.rasterImg.Clone();
                    }
                }
                doc = document;
                type = aLayer.Type;

                if (floatingImage != null)
                {
                    floatingImg = (Bitmap)floatingImage.Clone();
                }
                else
                {
                    if (aLayer.floatingImg != null)
                    {
                        floatingImg = (Bitmap)aLayer.floatingImg.Clone();
                    }
                }

                // Transparency settings matter only when a floating image exists, so they are
                // copied only then.
                if (floatingImg != null)
                {
                    drawTransparent = aLayer.drawTransparent;
                    transparencyColor = aLayer.transparencyColor;
                    colorRange = aLayer.colorRange;
                }

                // Each filter is rebuilt through its copy constructor, so later edits to either
                // layer do not affect the other.
                if (aLayer._brushPen != null)
                {
                    _brushPen = new BrushPen(aLayer._brushPen);
                }
                if (aLayer._textTool != null)
                {
                    _textTool = new TextTool(aLayer._textTool);
                }
                if (aLayer.shape != null)
                {
                    shape = new Shape(aLayer.shape);
                }
                if (aLayer.shape1 != null)
                {
                    shape1 = new Shape(aLayer.shape1);
                }
                if (aLayer.clipArt1 != null)
                {
                    clipArt1 = new Shape(aLayer.clipArt1);
                }
                if (aLayer.clipArt2 != null)
                {
                    clipArt2 = new ClipArt(EffectType.ClipArt, aLayer.clipArt2);
                }
                if (aLayer.mcShape != null)
                {
                    mcShape = new MCShape(aLayer.mcShape);
                }
                if (aLayer.circularShape != null)
                {
                    circularShape = new ClipArtPen(aLayer.circularShape);
                }
                if (aLayer.flags != null)
                {
                    flags = new Flags(aLayer.flags);
                }
                if (aLayer.solidColor != null)
                {
                    solidColor = new SolidColor(aLayer.solidColor);
                }
                if (aLayer.gridLines != null)
                {
                    gridLines = new GridLines(aLayer.gridLines);
                }
                if (aLayer.mcGradient != null)
                {
                    mcGradient = new MCGradient(aLayer.mcGradient);
                }
                if (aLayer._perCharFilter != null)
                {
                    _perCharFilter = (PerCharFilter)aLayer._perCharFilter.Clone();
                }
            }
            catch (Exception e)
            {
                MyMsgBox.ErrorBoxDev(e);
            }

            // Set outside the try block, so the layer counts as live even if copying stopped
            // partway through an exception.
            disposed = false;
            changed = false;
        }

        public Layer(Document document, LayerType type, Bitmap rasterImage)
        {
            Init(document, type, rasterImage, null, false);
        }

        public Layer(Document document, LayerType type, Bitmap rasterImage, bool allowRasterImageNull)
        {
            Init(document, type, rasterImage, null, allowRasterImageNull);
        }

        public Layer(Document document, LayerType type, Bitmap rasterImage, Bitmap floatingImage)
        {
            Init(document, type, rasterImage, floatingImage, false);
        }

        /// <summary>
        /// Builds a fresh layer of the given type with a default black and white text tool. A
        /// raster layer stores rasterImage uncopied; when it is null and allowRasterImageNull is
        /// false, it gets a blank image of document size. A vector layer stores floatingImage
        /// uncopied. A group layer stores neither bitmap. The layer takes ownership of any bitmap
        /// it stores.
        /// </summary>
        public void Init(Document document, LayerType type, Bitmap rasterImage, Bitmap floatingImage, bool allowRasterImageNull)
        {
            try
            {
                doc = document;
                this.type = type;
                // Uses the form's private font families, or null when there is no document. This
                // reads form, which depends on doc, so doc must be assigned first.
                _textTool = new TextTool(Color.Black, Color.White, 0, (form == null) ? null : form.privateFontCollection.Families);
                if (Type == LayerType.Raster)
                {
                    if (rasterImage != null)
                    {
                        rasterImg = rasterImage;
                    }
                    else if (allowRasterImageNull == false)
                    {
                        RasterImgNotNull();
                    }
                }
                else if (Type == LayerType.Vector)
                {
                    if (floatingImage != null)
                    {
                        floatingImg = floatingImage;
                    }
                }
            }
            catch (Exception e)
            {
                MyMsgBox.ErrorBoxDev(e);
            }
            disposed = false;
            changed = false;
        }

        /// <summary>
        /// Reads through rasterImg, so an image cached on disk is reloaded rather than replaced.
        /// Only when there is no image and a document exists does it create a blank image with the
        /// document's size and resolution. It returns null without a document.
        /// </summary>
        public Bitmap RasterImgNotNull()
        {
            if ((rasterImg == null) && (doc != null))
            {
                rasterImg = MyImage.NewImage(doc.Width, doc.Height, doc.HorizontalResolution, doc.VerticalResolution);
            }
            return rasterImg;
        }

        /// <summary>
        /// Reports true whenever a per-character filter exists, whatever the flag says, so setting
        /// false has no visible effect on such a layer.
        /// </summary>
        public bool Changed
        {
            get
            {
                if (changed || (_perCharFilter != null))
                {
                    return true;
                }
                return false;
            }
            set
            {
                changed = value;
            }
        }

        /// <summary>
        /// Scales each filter by aScale. The brush pen's width is multiplied by aScale / 100; for
        /// example, 50 turns a width of 4 into 2. The other filters receive aScale directly
        /// together with their own second argument.
        /// </summary>
        public void ScaleFilter(float aScale)
        {
            if (_brushPen != null)
            {
                _brushPen.pen.Width *= aScale / 100.0F;
            }
            if (_textTool != null)
            {
                _textTool.ScaleFilter(aScale, 0);
            }
            if (shape != null)
            {
                shape.ScaleFilter(aScale, -1);
            }
            if (shape1 != null)
            {
                shape1.ScaleFilter(aScale, -1);
            }
            if (clipArt1 != null)
            {
                clipArt1.ScaleFilter(aScale, -1);
            }
            if (clipArt2 != null)
            {
                clipArt2.ScaleFilter(aScale, -1);
            }
            if (mcShape != null)
            {
                mcShape.ScaleFilter(aScale, 0);
            }
            if (circularShape != null)
            {
                circularShape.ScaleFilter(aScale, 0);
            }
            if (flags != null)
            {
                flags.ScaleFilter(aScale, 0);
            }
            if (solidColor != null)
            {
                solidColor.ScaleFilter(aScale, 0);
            }
            if (gridLines != null)
            {
                gridLines.ScaleFilter(aScale, 0);
            }
            if (mcGradient != null)
            {
                mcGradient.ScaleFilter(aScale, 0);
            }
            if (_perCharFilter != null)
            {
                _perCharFilter.ScaleFilter(aScale, 0);
            }
        }

        public bool Disposed
        {
            get
            {
                return disposed;
            }
        }

        /// <summary>
        /// Assigning null through rasterImg also deletes any history file, and assigning null
        /// through floatingImg disposes the downscaled copies and floating tiles. Each filter is
        /// then disposed and nulled, so GetFilter afterwards returns null for every type except
        /// WordArt, whose getter creates a new default.
        /// </summary>
        public void Dispose()
        {
            try
            {
                disposed = true;
                rasterImg = null;
                floatingImg = null;
                ClearImages();

                if (_brushPen != null)
                {
                    _brushPen.Dispose();
                    _brushPen = null;
                }
                if (_textTool != null)
                {
                    _textTool.Dispose();
                    _textTool = null;
                }
                if (shape != null)
                {
                    shape.Dispose();
                    shape = null;
                }
                if (shape1 != null)
                {
                    shape1.Dispose();
                    shape1 = null;
                }
                if (clipArt1 != null)
                {
                    clipArt1.Dispose();
                    clipArt1 = null;
                }
                if (clipArt2 != null)
                {
                    clipArt2.Dispose();
                    clipArt2 = null;
                }
                if (mcShape != null)
                {
                    mcShape.Dispose();
                    mcShape = null;
                }
                if (circularShape != null)
                {
                    circularShape.Dispose();
                    circularShape = null;
                }
                if (flags != null)
                {
                    flags.Dispose();
                    flags = null;
                }
                if (solidColor != null)
                {
                    solidColor.Dispose();
                    solidColor = null;
                }
                if (gridLines != null)
                {
                    gridLines.Dispose();
                    gridLines = null;
                }
                if (mcGradient != null)
                {
                    mcGradient.Dispose();
                    mcGradient = null;
                }
                if (_perCharFilter != null)
                {
                    _perCharFilter.Dispose();
                    _perCharFilter = null;
                }
            }
            catch (Exception e)
            {
                MyMsgBox.ErrorBoxDev(e);
            }
        }

        /// <summary>
        /// Returns the filter stored for the effect type, or null if that slot is empty or the type
        /// has no slot. WordArt goes through the lazy getter, so it never returns null and creates
        /// a default filter on first use.
        /// </summary>
        public IFilter GetFilter(EffectType effectType)
        {
            if ((effectType == EffectType.Shape) && (shape != null))
            {
                return shape;
            }
            if ((effectType == EffectType.Shape1) && (shape1 != null))
            {
                return shape1;
            }
            if ((effectType == EffectType.ClipArt1) && (clipArt1 != null))
            {
                return clipArt1;
            }
            if ((effectType == EffectType.ClipArt) && (clipArt2 != null))
            {
                return clipArt2;
            }
            if ((effectType == EffectType.MCShape) && (mcShape != null))
            {
                return mcShape;
            }
            if ((effectType == EffectType.ClipArtPen) && (circularShape != null))
            {
                return circularShape;
            }
            if ((effectType == EffectType.Flags) && (flags != null))
            {
                return flags;
            }
            if ((effectType == EffectType.SolidColor) && (solidColor != null))
            {
                return solidColor;
            }
            if ((effectType == EffectType.GridLines) && (gridLines != null))
            {
                return gridLines;
            }
            if ((effectType == EffectType.MCGradient) && (mcGradient != null))
            {
                return mcGradient;
            }
            if ((effectType == EffectType.WordArt) && (perCharFilter != null))
            {
                return perCharFilter;
            }
            return null;
        }

        /// <summary>
        /// Stores a filter in the slot matching the effect type, disposing the filter it replaces.
        /// A filter of the wrong class makes its cast throw InvalidCastException, and null empties
        /// the slot. changed is set even when the type matches no slot.
        /// </summary>
        public void SetFilter(EffectType effectType, IFilter filter)
        {
            if (effectType == EffectType.Shape)
            {
                if (shape != null)
                {
                    shape.Dispose();
                }
                shape = (Shape)filter;
            }
            else if (effectType == EffectType.Shape1)
            {
                if (shape1 != null)
                {
                    shape1.Dispose();
                }
                shape1 = (Shape)filter;
            }
            else if (effectType == EffectType.ClipArt1)
            {
                if (clipArt1 != null)
                {
                    clipArt1.Dispose();
                }
                clipArt1 = (Shape)filter;
            }
            else if (effectType == EffectType.ClipArt)
            {
                if (clipArt2 != null)
                {
                    clipArt2.Dispose();
                }
                clipArt2 = (ClipArt)filter;
            }
            else if (effectType == EffectType.MCShape)
            {
                if (mcShape != null)
                {
                    mcShape.Dispose();
                }
                mcShape = (MCShape)filter;
            }
            else if (effectType == EffectType.ClipArtPen)
            {
                if (circularShape != null)
                {
                    circularShape.Dispose();
                }
                circularShape = (ClipArtPen)filter;
            }
            else if (effectType == EffectType.Flags)
            {
                if (flags != null)
                {
                    flags.Dispose();
                }
                flags = (Flags)filter;
            }
            else if (effectType == EffectType.SolidColor)
            {
                if (solidColor != null)
                {
                    solidColor.Dispose();
                }
                solidColor = (SolidColor)filter;
            }
            else if (effectType == EffectType.GridLines)
            {
                if (gridLines != null)
                {
                    gridLines.Dispose();
                }
                gridLines = (GridLines)filter;
            }
            else if (effectType == EffectType.MCGradient)
            {
                if (mcGradient != null)
                {
                    mcGradient.Dispose();
                }
                mcGradient = (MCGradient)filter;
            }
            else if (effectType == EffectType.WordArt)
            {
                perCharFilter = (PerCharFilter)filter;
            }
            changed = true;
        }

        /// <summary>
        /// Frees the cached normal thumbnail so the next DrawLayerPicture call rebuilds it.
        /// </summary>
        public void ClearLayerPicture()
        {
            Utility.DisposeImage(ref layerImg);
        }

        /// <summary>
        /// Frees the cached tween thumbnail, which ClearImages does not touch.
        /// </summary>
        public void ClearTweenPicture()
        {
            Utility.DisposeImage(ref tweenImg);
        }

        /// <summary>
        /// Draws the floating image into virtualRect. It tries tiles first, then a navigator copy,
        /// then a cached downscaled copy or the full image. n is the integer zoom percentage of the
        /// larger axis ratio. For example, a 2000-pixel-wide image drawn 500 pixels wide gives 25.
        /// </summary>
        public void DrawFloatingImage(Graphics g, Rectangle clientRect, Rectangle virtualRect, float aScale, int opacity, bool useOpacity, bool isNavigator, bool useTiles, LayerNode aNode)
        {
            if (_floatingImg == null)
            {
                return;
            }

            try
            {
                float angle = aNode.Angle;
                RectangleF rrc = aNode.selection0;
                int n = Math.Max(100 * virtualRect.Width / _floatingImg.Width, 100 * virtualRect.Height / _floatingImg.Height);

                bool tileOK = false;
                // Tiles are used only outside the navigator, above 50% zoom, at a rotation that is
                // a multiple of 90°, when the selection is exactly the image size, and when the
                // image is larger than a single tile. In every other case, or when Draw returns
                // false, the fallback path below runs.
                if (!isNavigator && useTiles && (n > 50) && ((angle % 90F) == 0) && ((int)rrc.Width == _floatingImg.Width) && ((int)rrc.Height == _floatingImg.Height) && (_floatingImg.Width * _floatingImg.Height > TileMap.TILE_SIZE_SQUARE))
                {
                    g.SmoothingMode = SmoothingMode.AntiAlias;
                    g.InterpolationMode = InterpolationMode.NearestNeighbor;
                    var attr = GetFloatingImageAttributes(opacity, useOpacity);

                    // Tiles are built once and reused until the floatingImg setter disposes them.
                    if (floatingTiles == null)
                    {
                        floatingTiles = new TileMap();
                        floatingTiles.CreateTiles(_floatingImg);
                    }
                    tileOK = floatingTiles.Draw(true, g, _floatingImg, clientRect, virtualRect, aScale, attr, doc.form.OutOfMemory, doc.zoomNormal);

                    if (attr != null)
                    {
                        attr.Dispose();
                        attr = null;
                    }
                }

                if (!tileOK)
                {
                    // With no rotation and no resizing, pixels map straight across, so
                    // nearest-neighbour sampling is used. Otherwise the node's own smoothing and
                    // interpolation are used.
                    if (angle == 0 && ((int)rrc.Width == _floatingImg.Width) && ((int)rrc.Height == _floatingImg.Height))
                    {
                        g.SmoothingMode = SmoothingMode.AntiAlias;
                        g.InterpolationMode = InterpolationMode.NearestNeighbor;
                    }
                    else
                    {
                        g.SmoothingMode = aNode.GetSmoothingMode();
                        g.PixelOffsetMode = PixelOffsetMode.Half;
                        g.InterpolationMode = aNode.interpolationMode;
                    }

                    var saveClip = g.Clip;
                    // A rotated image can reach beyond the current clip, so the clip is removed
                    // while drawing and restored afterwards.
                    if ((angle != 0) && (aNode.shapeType == ShapeType.RotateImage))
                    {
                        g.ResetClip();
                    }

                    ImageAttributes attr = GetFloatingImageAttributes(opacity, useOpacity);

                    if (isNavigator)
                    {
                        CreateNavFloatingImg(virtualRect);
                    }

                    if ((isNavigator == true) && (navFloatingImg != null))
                    {
                        if (attr != null)
                        {
                            g.DrawImage(navFloatingImg, virtualRect, 0, 0, navFloatingImg.Width, navFloatingImg.Height, GraphicsUnit.Pixel, attr);
                        }
                        else
                        {
                            g.DrawImage(navFloatingImg, virtualRect, new Rectangle(0, 0, navFloatingImg.Width, navFloatingImg.Height), GraphicsUnit.Pixel);
                        }
                    }
                    else
                    {
                        Bitmap img = _floatingImg;
                        // Picks a cached copy at least as large as the drawn size. n ≤ 5 uses the
                        // 1/20 copy. For n up to 90, k = (n + 9) / 10 rounds up to tenths: n = 25
                        // gives k = 3, a 30% copy. Above 90 the full image is drawn. The copies
                        // live until the floatingImg setter disposes them.
                        if (n <= 5)
                        {
                            if (floatingImgs[0] == null)
                            {
                                floatingImgs[0] = new Resize(_floatingImg.Width / 20, _floatingImg.Height / 20, InterpolationMode.Bicubic).Apply(_floatingImg);
                            }
                            img = floatingImgs[0];
                        }
                        else if (n <= 90)
                        {
                            int k = (n + 9) / 10;
                            if (floatingImgs[k] == null)
                            {
                                floatingImgs[k] = new Resize(_floatingImg.Width * k / 10, _floatingImg.Height * k / 10, InterpolationMode.Bicubic).Apply(_floatingImg);
                            }
                            img = floatingImgs[k];
                        }

                        if (attr != null)
                        {
                            g.DrawImage(img, virtualRect, 0, 0, img.Width, img.Height, GraphicsUnit.Pixel, attr);
                        }
                        else
                        {
                            g.DrawImage(img, virtualRect, new Rectangle(0, 0, img.Width, img.Height), GraphicsUnit.Pixel);
                        }
                    }
                    if (attr != null)
                    {
                        attr.Dispose();
                        attr = null;
                    }

                    if ((angle != 0) && (aNode.shapeType == ShapeType.RotateImage))
                    {
                        g.Clip = saveClip;
                    }
                }
            }
            catch (Exception e)
            {
                MyMsgBox.ErrorBoxDev(e);
            }
        }

        /// <summary>
        /// Keeps a copy of the floating image resized to the navigator rectangle, rebuilding it
        /// only when that rectangle's size changes.
        /// </summary>
        private void CreateNavFloatingImg(Rectangle virtualRect)
        {
            if (navFloatingImg != null)
            {
                if (navFloatingImg.Width != virtualRect.Width || navFloatingImg.Height != virtualRect.Height)
                {
                    Utility.DisposeImage(ref navFloatingImg);
                }
            }
            if (navFloatingImg == null)
            {
                var filter = new Resize(virtualRect.Width, virtualRect.Height);
                navFloatingImg = filter.Apply(floatingImg);
            }
        }

        /// <summary>
        /// Returns null when there is neither a color key nor an opacity to apply, so callers can
        /// use the faster DrawImage overload. The caller must dispose any non-null result. The
        /// opacity is passed in even when only the color key is wanted.
        /// </summary>
        public ImageAttributes GetFloatingImageAttributes(int opacity, bool useOpacity)
        {
            ImageAttributes attr = null;
            if (drawTransparent || (useOpacity && (opacity != 100)))
            {
                try
                {
                    attr = MyGraphics.GetImageAttributes(opacity);
                    if (drawTransparent)
                    {
                        // Each channel is widened by colorRange and clamped to 0–255. For example,
                        // white with a range of 10 keys out everything from (245,245,245) to
                        // (255,255,255).
                        attr.SetColorKey(
                            Color.FromArgb(Math.Max(0, transparencyColor.R - colorRange), Math.Max(0, transparencyColor.G - colorRange), Math.Max(0, transparencyColor.B - colorRange)),
                            Color.FromArgb(Math.Min(255, transparencyColor.R + colorRange), Math.Min(255, transparencyColor.G + colorRange), Math.Min(255, transparencyColor.B + colorRange))
                            );
                    }
                }
                catch (Exception e)
                {
                    MyMsgBox.ErrorBoxDev(e);
                }
            }
            return attr;
        }

        /// <summary>
        /// Draws a raster layer into virtualRect; other layer types draw nothing. The navigator
        /// uses a cached resized copy. Without tiles, or for an image no larger than one tile, the
        /// image is drawn directly. At scale 100 or more a TileMap is used, and below that a
        /// TileMap2 slot. A tile draw that returns false falls back to drawing the image directly.
        /// </summary>
        public void DrawRasterLayer(Graphics g, Rectangle virtualRect, float aScale, bool isNavigator, bool useTiles, int opactity, bool useOpacity)
        {
            try
            {
                if (IsRaster)
                {
                    RasterImgNotNull();
                    if (aScale >= 100 || useTiles)
                    {
                        g.SmoothingMode = SmoothingMode.None;
                        g.InterpolationMode = InterpolationMode.NearestNeighbor;
                    }
                    else
                    {
                        g.InterpolationMode = InterpolationMode.Bilinear;
                    }
                    g.PixelOffsetMode = PixelOffsetMode.Half;

                    // Always created and disposed at the end, but handed to DrawImage only when
                    // opacity applies.
                    var attr = MyGraphics.GetImageAttributes(opactity);
                    if (isNavigator)
                    {
                        CreateNavRasterImg(virtualRect);
                    }

                    bool useDefaultMethod = false;
                    if ((isNavigator == true) && (navRasterImg != null))
                    {
                        if (useOpacity && (opactity != 100))
                        {
                            g.DrawImage(navRasterImg, virtualRect, 0, 0, navRasterImg.Width, navRasterImg.Height, GraphicsUnit.Pixel, attr);
                        }
                        else
                        {
                            g.DrawImage(navRasterImg, virtualRect, new Rectangle(0, 0, navRasterImg.Width, navRasterImg.Height), GraphicsUnit.Pixel);
                        }
                    }
                    else if (useTiles == false || rasterImg.Width * rasterImg.Height <= TileMap.TILE_SIZE_SQUARE)
                    {
                        useDefaultMethod = true;
                    }
                    else if (aScale >= 100)
                    {
                        if (imageTiles == null)
                        {
                            imageTiles = new TileMap();
                            imageTiles.CreateTiles(rasterImg);
                        }
                        bool drawOK = imageTiles.Draw(false, g, rasterImg, virtualRect, aScale, useOpacity && (opactity != 100) ? attr : null, doc.form.OutOfMemory, doc.zoomNormal);
                        if (drawOK == false)
                        {
                            useDefaultMethod = true;
                        }
                    }
                    else
                    {
                        #region Handle TileMap

                        // Chooses the tileMap2 slot: scale 5 uses slot 0, scale 30 uses slot 3,
                        // and scale 75 uses the shared slot 10. Slot 10 is disposed whenever it
                        // was built for a different scale.
                        int n;
                        if (aScale == 5)
                        {
                            n = 0;
                        }
                        else if (aScale % 10 == 0)
                        {
                            n = (int)aScale / 10;
                        }
                        else
                        {
                            n = 10;
                            if (tileMap2[n] != null && aScale != tileMap2[n].scale)
                            {
                                tileMap2[n].Dispose();
                                tileMap2[n] = null;
                            }
                        }

                        if (tileMap2[n] != null)
                        {
                            // A cached map whose extent (count × TILE_SIZE) is smaller than the
                            // target rectangle in either direction cannot cover it and is rebuilt.
                            if (tileMap2[n].GetLength(0) * TileMap.TILE_SIZE < virtualRect.Width || tileMap2[n].GetLength(1) * TileMap.TILE_SIZE < virtualRect.Height)
                            {
                                tileMap2[n].Dispose();
                                tileMap2[n] = null;
                            }
                        }
                        if (tileMap2[n] == null)
                        {
                            tileMap2[n] = new TileMap2(rasterImg, virtualRect, aScale);
                        }
                        bool drawOK = tileMap2[n].Draw(g, rasterImg, virtualRect, aScale, useOpacity, opactity, attr, tileMap2, n, doc);
                        if (drawOK == false)
                        {
                            useDefaultMethod = true;
                        }
                        #endregion
                    }

                    // The direct draw sets its sampling from aScale alone, because the settings
                    // above may have been chosen for tiles. For example, with useTiles on at scale
                    // 50 and a small image, the first block chose nearest neighbour and this one
                    // switches to bilinear.
                    if (useDefaultMethod)
                    {
                        if (aScale >= 100)
                        {
                            g.SmoothingMode = SmoothingMode.None;
                            g.InterpolationMode = InterpolationMode.NearestNeighbor;
                        }
                        else
                        {
                            g.InterpolationMode = InterpolationMode.Bilinear;
                        }

                        if (useOpacity && (opactity != 100))
                        {
                            g.DrawImage(rasterImg, virtualRect, 0, 0, rasterImg.Width, rasterImg.Height, GraphicsUnit.Pixel, attr);
                        }
                        else
                        {
                            g.DrawImage(rasterImg, virtualRect, new Rectangle(0, 0, rasterImg.Width, rasterImg.Height), GraphicsUnit.Pixel);
                        }
                    }

                    attr.Dispose();
                }
            }
            catch (Exception e)
            {
                string s = e.Message;
            }
        }

        /// <summary>
        /// Keeps a copy of the raster image resized to the navigator rectangle, rebuilding it only
        /// when that rectangle's size changes.
        /// </summary>
        private void CreateNavRasterImg(Rectangle virtualRect)
        {
            if (navRasterImg != null)
            {
                if (virtualRect.Width != navRasterImg.Width || virtualRect.Height != navRasterImg.Height)
                {
                    Utility.DisposeImage(ref navRasterImg);
                }
            }

            if (navRasterImg == null)
            {
                var filter = new Resize(virtualRect.Width, virtualRect.Height);
                navRasterImg = filter.Apply(rasterImg);
            }
        }

        /// <summary>
        /// Draws a cached thumbnail of a raster layer centred in rc. Only the longer side is
        /// capped, at the smaller of rc's size and the image's own size, and the other side follows
        /// the aspect ratio. For example, an 800×400 image in a 100×100 rc becomes 100×50, drawn 25
        /// pixels down. The thumbnail is not rebuilt when rc changes until it is cleared.
        /// </summary>
        public void DrawLayerPicture(Graphics g, Rectangle rc, bool tween)
        {
            try
            {
                Bitmap img = tween ? tweenImg : layerImg;
                if (IsRaster && (rasterImg != null))
                {
                    if (img == null)
                    {
                        int cx = rc.Width;
                        int cy = rc.Height;
                        if (rasterImg.Width >= rasterImg.Height)
                        {
                            cx = Math.Min(rc.Width, rasterImg.Width);
                            cy = cx * rasterImg.Height / rasterImg.Width;
                        }
                        else
                        {
                            cy = Math.Min(rc.Height, rasterImg.Height);
                            cx = cy * rasterImg.Width / rasterImg.Height;
                        }
                        img = MyImage.CreateThumbnail(rasterImg, cx, cy);
                        // Giving the thumbnail the target's DPI makes the unscaled DrawImage below
                        // draw it at its pixel size.
                        img.SetResolution(g.DpiX, g.DpiY);
                        if (tween)
                        {
                            tweenImg = img;
                        }
                        else
                        {
                            layerImg = img;
                        }
                    }
                    if (img != null)
                    {
                        g.DrawImage(img, rc.X + (rc.Width - img.Width) / 2, rc.Y + (rc.Height - img.Height) / 2);
                    }
                }
            }
            catch (Exception e)
            {
                MyMsgBox.ErrorBoxDev(e);
            }
        }

        /// <summary>
        /// Commits the node onto the raster image before changing the type. Reversing the order
        /// would make RasterImgNotNull and the drawing code treat the layer as raster before it has
        /// pixels.
        /// </summary>
        public void ConvertToRaster(LayerNode aNode)
        {
            DrawLayerOnRasterImg(aNode);
            Type = LayerType.Raster;
        }

        /// <summary>
        /// Makes sure a target image exists, then stores whatever the node's Commit returns through
        /// the setter. The setter applies the document's resolution and clears every derived cache.
        /// </summary>
        public void DrawLayerOnRasterImg(LayerNode aNode)
        {
            try
            {
                RasterImgNotNull();
                rasterImg = aNode.Commit(rasterImg);
            }
            catch (Exception e)
            {
                MyMsgBox.ErrorBoxDev(e);
            }
        }

        /// <summary>
        /// Drops the normal thumbnail, both navigator copies and all raster tiles. The tween
        /// thumbnail, the floating tiles and the downscaled floating copies stay.
        /// </summary>
        public void ClearImages()
        {
            try
            {
                Utility.DisposeImage(ref layerImg);
                Utility.DisposeImage(ref navRasterImg);
                Utility.DisposeImage(ref navFloatingImg);
                DisposeTiles();
            }
            catch (Exception e)
            {
                MyMsgBox.ErrorBoxDev(e);
            }
        }

        /// <summary>
        /// Releases the raster TileMap and every TileMap2 slot, so the next DrawRasterLayer call
        /// rebuilds whichever one it needs.
        /// </summary>
        public void DisposeTiles()
        {
            try
            {
                if (imageTiles != null)
                {
                    imageTiles.Dispose();
                    imageTiles = null;
                }
                if (tileMap2 != null)
                {
                    for (int i = 0; i < tileMap2.Length; i++)
                    {
                        if (tileMap2[i] != null)
                        {
                            tileMap2[i].Dispose();
                            tileMap2[i] = null;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                MyMsgBox.ErrorBoxDev(e);
            }
        }

        /// <summary>
        /// Changes only the raster image's DPI, reloading it from disk first if needed, and does
        /// nothing when there is no image. The caches are cleared because thumbnails and tiles
        /// depend on the resolution.
        /// </summary>
        public void SetResolution(float horizontalResolution, float verticalResolution)
        {
            if (rasterImg != null)
            {
                rasterImg.SetResolution(horizontalResolution, verticalResolution);
                ClearImages();
            }
        }
    }
}
