/*
 * Checks that the layer panel follows the layer manager when Layers > Properties is undone and
 * redone. Also checks that renaming one layer while a text layer is being typed into leaves the
 * text layer's name alone. Both tests use CanvasToolsTests.Open and Drag to get a document with a
 * new raster layer and something drawn on it.
 */
using RenleZa;
using Xunit;

namespace Velnefen.Tests
{
    /// <summary>
    /// Undo and Redo of Layers > Properties show in the layer panel the layer that is there now.
    /// </summary>
    public class LayerPropertiesUndoTests
    {
        /// <summary>The name and opacity the panel's top row (the raster layer) shows.</summary>
        static string Row(FormMain form)
        {
            // The row is built from the first lblName label and the first trackOpacity trackbar
            // found in the layer container, for example "Strokes 50".
            return EffectDialogTests.Find<System.Windows.Forms.Label>(form.layerContainer, l => l.Name == "lblName").Text + " "
                + EffectDialogTests.Find<MyTrackbar>(form.layerContainer, t => t.Name == "trackOpacity").Value;
        }

        [Fact]
        public void UndoAndRedoOfLayerPropertiesShowTheRestoredLayerInThePanel()
        {
            using (FormMain form = CanvasToolsTests.Open())
            {
                form.Command(EffectType.LayerNewRasterLayer);
                CanvasToolsTests.Drag(form, EffectType.ToolsBrush, 10, 50, 90, 50);
                LayerManager lm = form.doc.lm;
                string name = lm.CurNode.Name;
                // What Layers > Properties does once its dialog is confirmed.
                Assert.True(lm.SetLayerProperties(lm.nodeIndex, "Strokes", 50, true));
                // The panel is refreshed here as the dialog would do it; the undo and redo that
                // follow must refresh it themselves for the assertions to hold.
                form.UpdateLayerContainer(true);
                form.Command(EffectType.EditUndo);
                Assert.Equal(name + " 100", Row(form));
                form.Command(EffectType.EditRedo);
                Assert.Equal("Strokes 50", Row(form));
            }
        }

        [Fact]
        public void RenamingAnotherLayerLeavesTheTextBeingEditedItsName()
        {
            using (FormMain form = CanvasToolsTests.Open())
            {
                form.Command(EffectType.LayerNewRasterLayer);
                CanvasToolsTests.Drag(form, EffectType.SelectionText, 10, 10, 90, 40);
                CanvasToolsTests.Raise(form.workspace, "OnKeyPress", new System.Windows.Forms.KeyPressEventArgs('H'));
                LayerManager lm = form.doc.lm;
                // The text layer's index and name are taken before the rename, so after Unselect
                // ends the editing the test can check that renaming layer 0 did not reach it.
                int text = lm.nodeIndex;
                string name = lm.GetNode(text).Name;
                Assert.True(lm.SetLayerProperties(0, "Sky", 100, true));
                form.Command(EffectType.SelectionUnselect);
                Assert.Equal("Sky", lm.GetNode(0).Name);
                Assert.Equal(name, lm.GetNode(text).Name);
            }
        }
    }
}
