using System;
using System.Windows.Forms;

namespace RenleZa
{
	/// <summary>
	/// Base of the program's user controls: holds the program's StaticVariables and one shared
	/// tool tip that ShowToolTip and HideToolTip show and hide for tool strip items or controls.
	/// </summary>
	public class ToolTipControl : UserControl
	{
		public StaticVariables staticVariables;
		private ToolTip toolTip = new ToolTip();

		protected void ShowToolTip(object sender, EventArgs e)
		{
			ToolStripItem item = sender as ToolStripItem;
			if (item != null && item.Owner != null && !string.IsNullOrEmpty(item.ToolTipText))
			{
				toolTip.Show(item.ToolTipText, item.Owner, item.Bounds.Left, item.Bounds.Bottom + 2, 5000);
				return;
			}
			Control control = sender as Control;
			if (control != null && control.Tag is string)
				toolTip.Show((string)control.Tag, control, 0, control.Height + 2, 5000);
		}

		protected void HideToolTip(object sender, EventArgs e)
		{
			ToolStripItem item = sender as ToolStripItem;
			if (item != null && item.Owner != null) toolTip.Hide(item.Owner);
			else if (sender is Control) toolTip.Hide((Control)sender);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing) toolTip.Dispose();
			base.Dispose(disposing);
		}
	}
}
