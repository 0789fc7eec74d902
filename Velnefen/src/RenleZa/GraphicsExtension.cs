using System.Drawing;

namespace RenleZa
{
	public static class GraphicsExtension
	{
		/// <summary>
		/// A small square handle centred on (x,y).
		/// </summary>
		public static void DrawSquare(this Graphics g, float x, float y, Brush brush)
		{
			MyGraphics.DrawSquare(g, x, y, brush);
		}
	}
}
