using System.Drawing;
using System.Windows.Forms;

namespace RenleZa.Controls
{
	/// <summary>
	/// Flat tool strip look: plain background, no border, and a flat frame around the item under
	/// the mouse.
	/// </summary>
	public class FlatRenderer : ToolStripSystemRenderer
	{
		protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
		{
		}

		protected override void OnRenderButtonBackground(ToolStripItemRenderEventArgs e)
		{
			if (!e.Item.Selected && !e.Item.Pressed) return;
			Rectangle r = new Rectangle(0, 0, e.Item.Width - 1, e.Item.Height - 1);
			e.Graphics.FillRectangle(SystemBrushes.ControlLight, r);
			e.Graphics.DrawRectangle(SystemPens.ControlDark, r);
		}
	}
}
