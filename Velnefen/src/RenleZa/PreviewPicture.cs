using System.Drawing;
using System.Windows.Forms;

namespace RenleZa
{
	/// <summary>
	/// Picture box that can paint the transparency chequerboard behind its image.
	/// </summary>
	public class PreviewPicture : PictureBox
	{
		private LayerBackGround layerBackGround;
		private bool drawLayerBackground;

		public bool DrawLayerBackground
		{
			get { return drawLayerBackground; }
			set { drawLayerBackground = value; Invalidate(); }
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			base.OnPaintBackground(e);
			if (!drawLayerBackground) return;
			if (layerBackGround == null) layerBackGround = new LayerBackGround();
			layerBackGround.Draw(e.Graphics, ClientRectangle, null, 0);
		}
	}
}
