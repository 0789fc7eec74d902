using System.Drawing;
using System.Drawing.Drawing2D;

namespace RenleZa
{
	/// <summary>
	/// One clip-art picture: its outline, the font and character it was taken from and the
	/// colour it is shown in.
	/// </summary>
	public class ClipArtItem
	{
		public GraphicsPath gp;
		public string fontFamily;
		public string character;
		public Color color;

		public ClipArtItem(GraphicsPath gp, string fontFamily, string character, Color color)
		{
			this.gp = gp;
			this.fontFamily = fontFamily;
			this.character = character;
			this.color = color;
		}
	}
}
