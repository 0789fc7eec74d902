/*
 * Tests for the layer model that a Document carries, run without a main window. Each test opens a
 * document over a white 8x8 PNG and adds solid-colour layers through doc.lm. It then checks the
 * colour of the flattened image after changes to visibility, opacity, order, merging, undo and
 * redo, animation frames and vector selections. One test writes a .pas file the way Document.Save
 * does and opens it again to compare each node.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Xml;
using RenleZa;
using Xunit;

namespace Velnefen.Tests
{
    /// <summary>The layer model: a document's layers, their flat image, undo, animation frames and .pas files.</summary>
    public class DocumentModelTests
    {
        /// <summary>
        /// The GUID in "N" format gives 32 hex digits with no dashes, so every call names a new
        /// file in the temp folder.
        /// </summary>
        static string TempFile(string extension)
        {
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + extension);
        }

        /// <summary>
        /// The 8-pixel default matches the white background of WhiteDocument, so a solid layer
        /// covers the whole picture.
        /// </summary>
        static Bitmap Solid(Color color)
        {
            return Solid(color, 8);
        }

        static Bitmap Solid(Color color, int size)
        {
            // 32bpp ARGB gives every pixel alpha 255, so ToArgb comparisons against named colours
            // such as Color.Red can match exactly.
            Bitmap bm = new Bitmap(size, size, PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(bm))
            {
                g.Clear(color);
            }
            return bm;
        }

        /// <summary>A document over a white 8x8 background, opened from a PNG without a main window.</summary>
        static Document WhiteDocument()
        {
            string file = TempFile(".png");
            using (Bitmap bm = Solid(Color.White))
            {
                bm.Save(file, ImageFormat.Png);
            }
            Document doc = new Document(null, file, false, true, null);
            // A history is attached here, with a null second argument, because the undo test calls
            // AddLayers, Undo and Redo on it.
            doc.history = new global::History.History(doc, null);
            return doc;
        }

        /// <summary>
        /// The sample point (1,1) lies inside every 8x8 layer. The Color is a value, so it stays
        /// valid after the flat bitmap is disposed.
        /// </summary>
        static Color Flat(Document doc)
        {
            using (Bitmap bm = doc.lm.GetFlatImage())
            {
                return bm.GetPixel(1, 1);
            }
        }

        [Fact]
        public void FlatImageFollowsOrderVisibilityAndOpacity()
        {
            Document doc = WhiteDocument();
            doc.lm.New(LayerType.Raster, Solid(Color.Red), null, false);
            doc.lm.New(LayerType.Raster, Solid(Color.Blue), null, false);
            Assert.Equal(2, doc.lm.nodeCount);
            // The layer at the higher index is drawn over the lower one, so blue at index 1 hides
            // red.
            Assert.Equal(Color.Blue.ToArgb(), Flat(doc).ToArgb());

            doc.lm.Visible(1, false, false);
            Assert.Equal(Color.Red.ToArgb(), Flat(doc).ToArgb());

            doc.lm.Visible(1, true, false);
            // Blue at 50% over red gives roughly 128 in both R and B. The 120 to 135 range leaves
            // room for rounding.
            doc.lm.Opacity(1, 50, false);
            Color c = Flat(doc);
            Assert.InRange(c.R, 120, 135);
            Assert.InRange(c.B, 120, 135);

            doc.lm.Opacity(1, 100, false);
            doc.lm.nodeIndex = 1;
            // With index 1 selected, MoveDown puts blue below red, so the flat pixel turns red.
            Assert.True(doc.lm.MoveDown());
            Assert.Equal(Color.Red.ToArgb(), Flat(doc).ToArgb());
        }

        [Fact]
        public void MergeDownKeepsThePicture()
        {
            Document doc = WhiteDocument();
            doc.lm.New(LayerType.Raster, Solid(Color.Red), null, false);
            doc.lm.New(LayerType.Raster, Solid(Color.Blue), null, false);
            doc.lm.Opacity(1, 50, false);
            Color before = Flat(doc);

            doc.lm.nodeIndex = 1;
            // Merging blue into red must keep the blended colour captured in 'before' and leave a
            // single raster layer.
            Assert.True(doc.lm.MergeDown());
            Assert.Equal(1, doc.lm.nodeCount);
            Assert.True(doc.lm.nodes[0].IsRaster);
            Assert.Equal(before.ToArgb(), Flat(doc).ToArgb());

            doc.lm.nodeIndex = 0;
            // Merging the last layer down goes into the background. No nodes are left, and the
            // background pixel holds the blend.
            Assert.True(doc.lm.MergeDown());
            Assert.Equal(0, doc.lm.nodeCount);
            Assert.Equal(before.ToArgb(), doc.lm.bgLayer.rasterImg.GetPixel(1, 1).ToArgb());
        }

        [Fact]
        public void UndoAndRedoRestoreTheLayers()
        {
            // Steps are undone between entries 1 and 2 only: going back to entry 0 marks the
            // document clean, which refreshes the title of a main window this test has not got.
            Document doc = WhiteDocument();
            // History entries: 0 before any layer, 1 after red, 2 after blue. Undo then steps from
            // entry 2 to entry 1.
            doc.history.AddLayers(EffectType.NEW_IMAGE);
            doc.lm.New(LayerType.Raster, Solid(Color.Red), null, false);
            doc.history.AddLayers(EffectType.NEW_IMAGE);
            doc.lm.New(LayerType.Raster, Solid(Color.Blue), null, false);
            doc.history.AddLayers(EffectType.NEW_IMAGE);

            doc.Undo();
            Assert.Equal(1, doc.lm.nodeCount);
            Assert.Equal(Color.Red.ToArgb(), Flat(doc).ToArgb());

            doc.Redo();
            Assert.Equal(2, doc.lm.nodeCount);
            Assert.Equal(Color.Blue.ToArgb(), Flat(doc).ToArgb());
        }

        [Fact]
        public void FramesKeepTheirLayerStateWhenDuplicatedMovedAndDeleted()
        {
            Document doc = WhiteDocument();
            doc.lm.New(LayerType.Raster, Solid(Color.Red), null, false);
            doc.fm.AnimationInit(200);
            // Duplicating gives two frames and selects the new one at index 1. Layer state set
            // after this applies to that frame only.
            doc.fm.AnimationDuplicate();
            Assert.Equal(2, doc.fm.FrameCount);
            Assert.Equal(1, doc.fm.animationIndex);

            // The red layer is hidden in the selected (second) frame only.
            doc.lm.nodes[0].Visible = false;
            Assert.Equal(Color.White.ToArgb(), Flat(doc).ToArgb());
            doc.fm.animationIndex = 0;
            Assert.Equal(Color.Red.ToArgb(), Flat(doc).ToArgb());

            // Moving the first frame right takes its state along.
            doc.fm.AnimationMoveRight();
            // The moved frame lands at index 1 and stays selected, so its red layer still shows.
            Assert.Equal(1, doc.fm.animationIndex);
            Assert.Equal(Color.Red.ToArgb(), Flat(doc).ToArgb());
            doc.fm.animationIndex = 0;
            Assert.Equal(Color.White.ToArgb(), Flat(doc).ToArgb());

            // The selected frame at index 0 has red hidden. Deleting it leaves the frame in which
            // red is visible.
            doc.fm.AnimationDeleteFrame();
            Assert.Equal(1, doc.fm.FrameCount);
            Assert.Equal(Color.Red.ToArgb(), Flat(doc).ToArgb());
        }

        [Fact]
        public void PasFileSavedAndOpenedKeepsTheLayers()
        {
            Document doc = WhiteDocument();
            doc.lm.New(LayerType.Raster, Solid(Color.Red), null, false);
            doc.lm.nodes[0].Name = "red";
            // The opacity of 40 is read back after the file is reopened.
            doc.lm.Opacity(0, 40, false);
            Layer vector = new Layer(doc, LayerType.Vector, null, Solid(Color.Lime));
            // This node is added with false as the fifth argument, where
            // VectorNodeIsDrawnInItsSelection passes true. The reopened node is expected to be
            // hidden.
            LayerNode node = doc.lm.NewNodeOnTop(vector, "lime", false, -1, false, 100);
            // The rectangle (1,2,3,2) must come back unchanged as selection0.
            node.UpdateSelection(new RectangleF(1, 2, 3, 2), false);

            // Written as Document.Save writes PAS: the background PNG beside the XML of the nodes.
            string pas = TempFile(".pas");
            // The background is written as a PNG with the same name as the .pas file, in the same
            // folder.
            doc.lm.bgLayer.rasterImg.Save(Path.ChangeExtension(pas, ".png"), ImageFormat.Png);
            XmlDocument xmlDoc = new XmlDocument();
            XmlElement root = xmlDoc.CreateElement("PAS");
            xmlDoc.AppendChild(root);
            XmlElement bg = xmlDoc.CreateElement("BackgroundLayer");
            root.AppendChild(bg);
            // The background node is written with index -1; the layers use their own index i.
            bg.AppendChild(doc.lm.bgNode.LayerNodeIO(true, doc, xmlDoc, null, -1, doc.lm.bgNode.Layer));
            XmlElement layers = xmlDoc.CreateElement("Layers");
            root.AppendChild(layers);
            for (int i = 0; i < doc.lm.nodeCount; i++)
            {
                layers.AppendChild(doc.lm.nodes[i].LayerNodeIO(true, doc, xmlDoc, null, i, doc.lm.nodes[i].Layer));
            }
            xmlDoc.Save(pas);

            Document opened = new Document(null, pas, false, true, null);
            Assert.Equal(2, opened.lm.nodeCount);
            Assert.Equal("red", opened.lm.nodes[0].Name);
            Assert.True(opened.lm.nodes[0].IsRaster);
            Assert.Equal(40, opened.lm.nodes[0].Opacity);
            Assert.Equal(Color.Red.ToArgb(), opened.lm.nodes[0].Layer.rasterImg.GetPixel(0, 0).ToArgb());
            Assert.Equal("lime", opened.lm.nodes[1].Name);
            Assert.True(opened.lm.nodes[1].IsVector);
            Assert.False(opened.lm.nodes[1].Visible);
            Assert.Equal(new RectangleF(1, 2, 3, 2), opened.lm.nodes[1].selection0);
            // A vector layer keeps its picture in floatingImg, not in rasterImg.
            Assert.Equal(Color.Lime.ToArgb(), opened.lm.nodes[1].Layer.floatingImg.GetPixel(0, 0).ToArgb());
            // (7,7) is the far corner of the 8x8 background, so it checks that the whole PNG came
            // back white.
            Assert.Equal(Color.White.ToArgb(), opened.lm.bgLayer.rasterImg.GetPixel(7, 7).ToArgb());
        }

        [Fact]
        public void VectorNodeIsDrawnInItsSelection()
        {
            Document doc = WhiteDocument();
            Layer vector = new Layer(doc, LayerType.Vector, null, Solid(Color.Lime, 4));
            LayerNode node = doc.lm.NewNodeOnTop(vector, "lime", false, -1, true, 100);
            // The 4x4 lime picture is placed in the bottom-right quarter (4..8). Pixel (6,6) lies
            // inside it and pixel (1,1) lies outside.
            node.UpdateSelection(new RectangleF(4, 4, 4, 4), false);
            using (Bitmap bm = doc.lm.GetFlatImage())
            {
                Assert.Equal(Color.White.ToArgb(), bm.GetPixel(1, 1).ToArgb());
                Assert.Equal(Color.Lime.ToArgb(), bm.GetPixel(6, 6).ToArgb());
            }
        }

        [Fact]
        public void AFlagsLayerTakesTheOpacityOfItsNode()
        {
            Document doc = WhiteDocument();
            Layer vector = new Layer(doc, LayerType.Vector, null, null);
            Flags flags = new Flags(EffectType.Flags);
            vector.SetFilter(EffectType.Flags, flags);
            // The last argument, 40, is the node's opacity, which the Flags filter is expected to
            // take on.
            LayerNode node = doc.lm.NewNodeOnTop(vector, "flag", false, -1, true, 40);
            node.showBackground = true;
            node.showEffect = EffectType.Flags;
            node.UpdateSelection(new RectangleF(0, 0, 8, 8), false);
            // The flat image is built only so the node is drawn, which passes its opacity to
            // flags.opacity.
            doc.lm.GetFlatImage().Dispose();
            Assert.Equal(40, flags.opacity);
        }
    }
}
