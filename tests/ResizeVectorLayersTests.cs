using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;
using RenleZa;
using Xunit;

namespace Velnefen.Tests
{
    /// <summary>
    /// Image > Resize with Resize Vector Layers ticked scales a text layer by the resize's
    /// percentage, one undo brings the layer back as it was, and a .pas file keeps the scale.
    /// </summary>
    [Collection("FormMain")]
    public class ResizeVectorLayersTests
    {
        /// <summary>The height of the text layer's letters as drawn in its box.</summary>
        static float TextHeight(Document doc)
        {
            using (GraphicsPath gp = doc.lm.GetLayer(0).textTool.GetGraphicsPath(doc.lm.GetNode(0).selection0))
                return gp.GetBounds().Height;
        }

        [Fact]
        public void ResizeHalvesTheTextLayerAndOneUndoTakesItBack()
        {
            using (FormMain form = CanvasToolsTests.Open())
            {
                CanvasToolsTests.Drag(form, EffectType.SelectionText, 10, 10, 90, 60);
                CanvasToolsTests.Raise(form.workspace, "OnKeyPress", new KeyPressEventArgs('H'));
                form.Command(EffectType.SelectionUnselect);
                RectangleF box = form.doc.lm.GetNode(0).selection0;
                float height = TextHeight(form.doc);
                Resize resize = (Resize)form.doc.GetFilter(EffectType.Resize).Clone();
                resize.NewWidth = 50;
                resize.NewHeight = 50;
                resize.ResizeVectorLayers = true;
                form.doc.ApplyAll(resize);
                Assert.Equal(box.Width / 2, form.doc.lm.GetNode(0).selection0.Width);
                Assert.Equal(height / 2, TextHeight(form.doc), 1f);

                form.doc.Undo();
                Assert.Equal(box, form.doc.lm.GetNode(0).selection0);
                Assert.Equal(height, TextHeight(form.doc), 1f);
                form.doc.Redo();
                Assert.Equal(height / 2, TextHeight(form.doc), 1f);

                string pas = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".pas");
                form.Save(pas);
                form.OpenFile(pas);
                Assert.Equal(height / 2, TextHeight(form.doc), 1f);
            }
        }
    }
}
