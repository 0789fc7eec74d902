using System.Drawing;
using System.Windows.Forms;

namespace RenleZa
{
	/// <summary>
	/// Tool strip look without gradients and borders: a plain background, and a flat highlight
	/// for the item under the mouse or pressed.
	/// </summary>
	public class FlatToolStripRenderer : ToolStripProfessionalRenderer
	{
		protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
		{
			using (SolidBrush b = new SolidBrush(e.BackColor))
				e.Graphics.FillRectangle(b, e.AffectedBounds);
		}

		protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
		{
		}

		protected override void OnRenderButtonBackground(ToolStripItemRenderEventArgs e)
		{
			ToolStripButton button = e.Item as ToolStripButton;
			bool on = e.Item.Selected || e.Item.Pressed || (button != null && button.Checked);
			if (!on) return;
			Rectangle r = new Rectangle(0, 0, e.Item.Width - 1, e.Item.Height - 1);
			e.Graphics.FillRectangle(e.Item.Pressed ? SystemBrushes.ControlDark : SystemBrushes.ControlLight, r);
			e.Graphics.DrawRectangle(SystemPens.Highlight, r);
		}
	}
}
