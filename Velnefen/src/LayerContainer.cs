using System;
using System.Drawing;
using System.Windows.Forms;
using RenleZa;

namespace Velnefen
{
    /// <summary>
    /// The layer panel: one LayerControl row per shown layer (top layer first) and the
    /// background row at the bottom. Row index -1 is the background; other rows map to layers
    /// through lm.expandedIndices.
    /// </summary>
    public class LayerContainer : UserControl
    {
        private Document document;
        private LayerControl bgControl;
        private LayerControl[] controls = new LayerControl[0];
        public int rowHeight = 72;

        public LayerContainer()
        {
            AutoScroll = true;
        }

        public Document Document
        {
            get { return document; }
            set
            {
                document = value;
                UpdateLayerControls();
            }
        }

        /// <summary>
        /// Rebuilds the rows from the document's layers.
        /// </summary>
        public void UpdateLayerControls()
        {
            SuspendLayout();
            try
            {
                Controls.Clear();
                for (int i = 0; i < controls.Length; i++)
                {
                    controls[i].Dispose();
                }
                if (bgControl != null)
                {
                    bgControl.Dispose();
                    bgControl = null;
                }
                controls = new LayerControl[0];
                if (document != null && document.lm != null)
                {
                    LayerManager lm = document.lm;
                    lm.UpdateExpandedLayers();
                    controls = new LayerControl[lm.expandedNodeCount];
                    int y = 0;
                    for (int i = lm.expandedNodeCount - 1; i >= 0; i--)
                    {
                        controls[i] = AddRow(i, y);
                        y += rowHeight;
                    }
                    bgControl = AddRow(-1, y);
                    UpdateSelectedIndex();
                }
            }
            catch (Exception e)
            {
                MyMessageBox.ErrorBoxDev(e);
            }
            ResumeLayout();
        }

        private LayerControl AddRow(int index, int y)
        {
            LayerControl control = new LayerControl();
            control.Location = new Point(0, y);
            control.Size = new Size(ClientSize.Width, rowHeight);
            control.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            Controls.Add(control);
            control.Init(this, index);
            return control;
        }

        private LayerControl GetControl(int nodeIndex)
        {
            if (nodeIndex == -1)
            {
                return bgControl;
            }
            for (int i = 0; i < controls.Length; i++)
            {
                if (document.lm.expandedIndices[i] == nodeIndex)
                {
                    return controls[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Refreshes the row of the current layer after its picture, name, visibility or opacity
        /// changed.
        /// </summary>
        public void UpdateCurrenLayerControl()
        {
            if (document == null)
            {
                return;
            }
            LayerControl control = GetControl(document.lm.nodeIndex);
            if (control != null)
            {
                control.UpdateControl(true, true);
            }
        }

        /// <summary>
        /// Highlights the row of the current layer.
        /// </summary>
        public void UpdateSelectedIndex()
        {
            if (document == null)
            {
                return;
            }
            LayerControl selected = GetControl(document.lm.nodeIndex);
            if (bgControl != null)
            {
                bgControl.Selected = object.ReferenceEquals(bgControl, selected);
            }
            for (int i = 0; i < controls.Length; i++)
            {
                controls[i].Selected = object.ReferenceEquals(controls[i], selected);
            }
            if (selected != null)
            {
                ScrollControlIntoView(selected);
            }
        }

        /// <summary>
        /// Makes the layer of row index the current layer.
        /// </summary>
        public void LayerClick(int index)
        {
            if (document == null)
            {
                return;
            }
            document.LayerClick(index == -1 ? -1 : document.lm.expandedIndices[index]);
        }

        /// <summary>
        /// Deletes the layer of row index (with its children for a group) as one undo step.
        /// </summary>
        public void LayerDelete(int index)
        {
            if (document == null || index == -1)
            {
                return;
            }
            LayerClick(index);
            document.lm.Delete(false, false);
            document.lm.UnSelectFloatingLayer();
            document.history.AddLayers(EffectType.LayerDelete);
            document.form.UpdateLayerContainer(true);
            document.form.workspace.RePaint();
        }
    }
}
