using System;
using System.Windows.Forms;

namespace RenleZa
{
    /// <summary>
    /// Settings for all the items of a menu or tool strip at once.
    /// </summary>
    public static class LayoutHelper
    {
        /// <summary>
        /// Sets the image scaling of every item, and with subItems also of the items of their
        /// drop-downs.
        /// </summary>
        public static void SetImageScaling(ToolStrip toolStrip, ToolStripItemImageScaling imageScaling, bool subItems)
        {
            SetImageScaling(toolStrip.Items, imageScaling, subItems);
        }

        private static void SetImageScaling(ToolStripItemCollection items, ToolStripItemImageScaling imageScaling, bool subItems)
        {
            foreach (ToolStripItem item in items)
            {
                item.ImageScaling = imageScaling;
                ToolStripDropDownItem dropDownItem = item as ToolStripDropDownItem;
                if (subItems && dropDownItem != null && dropDownItem.HasDropDownItems)
                    SetImageScaling(dropDownItem.DropDownItems, imageScaling, true);
            }
        }

        /// <summary>
        /// Gives every item whose Tag is a LanguageItem the text of that item as tool tip.
        /// </summary>
        public static void SetLanguage(ToolStrip toolStrip, StaticVariables staticVariables)
        {
            foreach (ToolStripItem item in toolStrip.Items)
            {
                if (item.Tag is LanguageItem)
                    item.ToolTipText = LP.Text(staticVariables.language, (LanguageItem)item.Tag);
            }
        }

        /// <summary>
        /// Shows the tool tips of the items through the given handlers instead of the strip's own.
        /// </summary>
        public static void SetToolTip(ToolStrip toolStrip, EventHandler showToolTip, EventHandler hideToolTip)
        {
            toolStrip.ShowItemToolTips = false;
            foreach (ToolStripItem item in toolStrip.Items)
            {
                item.MouseEnter += showToolTip;
                item.MouseLeave += hideToolTip;
            }
        }
    }
}
