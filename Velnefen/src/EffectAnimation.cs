/*
 * Holds three kinds of editor state: filter preview entries, animation frames and per-frame layer
 * settings. EffectBrowserItem pairs a filter with a parameter index and builds a preview bitmap on
 * first request. It applies the filter to a source image, draws the result over a background and
 * keeps that bitmap until DisposeBitmap. AnimationFrame and FrameLayer each read and write XML
 * through one method whose save flag picks the direction. FrameLayer's copy paths clone the
 * incoming vector data and dispose the data they replace.
 */
namespace Velnefen {
    using RenleZa;
    using System;
    using System.Drawing;
    using System.Xml;
    public class EffectBrowserItem {
        public string key;
        private Bitmap bm;
        private IFilter filter;
        private int index;
        private bool clone;
        private int textType;

        /// <summary>
        /// With clone true the parameter index is applied to the filter once, here; with clone
        /// false the Filter getter applies it again on every read instead.
        /// </summary>
        public EffectBrowserItem(string key, IFilter filter, int index, bool clone, int textType) {
            this.key = key;
            this.filter = filter;
            this.index = index;
            this.clone = clone;
            this.textType = textType;
            if ((clone && (filter != null)) && (filter.GetParamCount() > 0)) {
                filter.SetParam(index);
            }
        }

        public string GetText(int language) {
            // A textType of 1 gives the name of the parameter at index; any other value gives the
            // filter's own name.
            if (textType == 1) {
                return filter.GetParamName(language, index);
            }
            return filter.Name(language);
        }

        public Bitmap GetBitmap(Bitmap srcImg, LayerBackGround layerBackGround) {
            // The bitmap is built only once, so later calls return the cached image even when a
            // different srcImg or background is passed.
            if ((bm == null) && (srcImg != null) && (filter != null)) {
                try {
                    // Goes through the Filter property rather than the field, so an item with
                    // clone false sets its parameter index before the filter runs.
                    Bitmap im = Filter.Apply(srcImg);
                    // The background is built from the filtered image, then the filtered image is
                    // drawn over it at the origin; the temporary filtered image is disposed, while
                    // bm stays owned by this item.
                    bm = layerBackGround.Apply(im);
                    Graphics graphics = Graphics.FromImage(bm);
                    graphics.DrawImage(im, 0, 0);
                    graphics.Dispose();
                    Utility.DisposeImage(ref im);
                } catch (Exception exception0) {
                    MyMsgBox.ErrorBoxDev(exception0);
                }
            }
            return bm;
        }

        public IFilter Filter {
            get {
                // Reapplying the index on each read leaves the returned filter set to this item's
                // parameter.
                if ((!clone && (filter != null)) && (filter.GetParamCount() > 0)) {
                    filter.SetParam(index);
                }
                return filter;
            }
        }

        public bool Match(string aKey) {
            // Plain string equality: case-sensitive, and a null key matches a null aKey.
            if (key == aKey) {
                return true;
            }
            return false;
        }

        public void DisposeBitmap() {
            Utility.DisposeImage(ref bm);
        }
    }

    public class AnimationFrame {

        public AnimationFrame(int duration) {
            this.duration = duration;
        }

        public AnimationFrame Clone() {
            // Only the duration is copied; the new frame gets its own fresh ID.
            AnimationFrame frame = new AnimationFrame(this.duration);
            return frame;
        }

        public void Dispose() {
        }

        /// <summary>
        /// Saving creates a detached "Frame" element that the caller must append; loading uses
        /// xmlNode itself and reads Duration into the field, with 200 passed as the default.
        /// </summary>
        public XmlElement FrameIO(bool save, XmlDocument xmlDoc, XmlNode xmlNode) {
            XmlElement element = null;
            if (save) {
                element = xmlDoc.CreateElement(string.Empty, "Frame", string.Empty);
            }
            else {
                element = (XmlElement)xmlNode;
            }
            XML.SetInt(save, xmlDoc, element, "Duration", ref this.duration, 200, null, null);
            return element;
        }

        /// <summary>
        /// Each instance receives a new GUID string.
        /// </summary>
        public string ID = Guid.NewGuid().ToString();
        public int duration = 200;
    }

    public class FrameLayer {
        public bool visible;
        public VectorData vectorData;
        public int opacity = 100;

        /// <summary>
        /// Leaves vectorData null; Clone depends on Copy to fill it.
        /// </summary>
        protected FrameLayer() {
        }

        public FrameLayer(Document doc, bool visible, int opacity) {
            this.visible = visible;
            this.opacity = opacity;
            this.vectorData = new VectorData(doc);
        }

        public void Init(bool visible, int opacity) {
            this.Visible = visible;
            this.Opacity = opacity;
        }

        /// <summary>
        /// A null vectorData keeps the current data; otherwise the old data is disposed and
        /// replaced by a clone, so the caller still owns what it passed.
        /// </summary>
        public void Init(bool visible, int opacity, VectorData vectorData) {
            this.Visible = visible;
            this.Opacity = opacity;
            if (vectorData != null) {
                if (this.vectorData != null) {
                    this.vectorData.Dispose();
                }
                this.vectorData = vectorData.Clone();
            }
        }

        /// <summary>
        /// An overload, not an override of object.Equals; it compares visibility, opacity and then
        /// vector data, and any exception is reported and yields false.
        /// </summary>
        public bool Equals(FrameLayer aFrameLayer) {
            try {
                if (aFrameLayer == null) {
                    return false;
                }
                if (this.visible != aFrameLayer.visible) {
                    return false;
                }
                if (this.opacity != aFrameLayer.opacity) {
                    return false;
                }
                if (!this.vectorData.Equals(aFrameLayer.vectorData)) {
                    return false;
                }
                return true;
            } catch (Exception exception) {
                MyMsgBox.ErrorBoxDev(exception);
            }
            return false;
        }

        public bool Visible {
            get {
                return this.visible;
            }
            set{ 
                this.visible = value;
            }
        }

        public int Opacity {
            get {
                return this.opacity;
            }
            set{ 
                this.opacity = value;
            }
        }

        public void Copy(FrameLayer frameLayer) {
            this.visible = frameLayer.visible;
            this.opacity = frameLayer.opacity;
            // A source without vector data leaves this layer's data in place, so a clone of such a
            // layer keeps a null vectorData.
            if (frameLayer.vectorData != null) {
                if (this.vectorData != null) {
                    this.vectorData.Dispose();
                }
                this.vectorData = frameLayer.vectorData.Clone();
            }
        }

        public FrameLayer Clone() {
            FrameLayer frameLayer = new FrameLayer();
            frameLayer.Copy(this);
            return frameLayer;
        }
        
        public void FrameLayerIO(bool save, Document imageDoc, XmlDocument xmlDoc, XmlNode xmlNode) {
            try {
                XmlElement element = null;
                // Unlike AnimationFrame.FrameIO, saving here appends the new element under
                // xmlNode; loading treats xmlNode as the element.
                if (save) {
                    element = xmlDoc.CreateElement(string.Empty, "Frame", string.Empty);
                    xmlNode.AppendChild(element);
                }
                else {
                    element = (XmlElement)xmlNode;
                }
                XML.SetBool(save, xmlDoc, element, "Visible", ref this.visible, false, null, null);
                XML.SetInt(save, xmlDoc, element, "Opacity", ref this.opacity, 100, null, null);
                // Vector data is written to or read from the same element after the Visible and
                // Opacity values.
                this.vectorData.VectorDataIO(save, xmlDoc, element);
            } catch (Exception exception) {
                MyMsgBox.ErrorBoxDev(exception);
            }
        }

        public void Dispose() {
            if (this.vectorData != null) {
                this.vectorData.Dispose();
                // Clearing the reference means a second Dispose call finds nothing to dispose.
                this.vectorData = null;
            }
        }
    }
}
