using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace RenleZa
{
	/// <summary>
	/// A small clip-art set made of the preset shapes, for effects that run without the clip-art
	/// file.
	/// </summary>
	public static class ClipArtLight
	{
		private static readonly ShapeType[] types = {
			ShapeType.Heart1, ShapeType.Star5_1, ShapeType.Star6, ShapeType.Star8, ShapeType.Club, ShapeType.Spades, ShapeType.SharpDiamond,
			ShapeType.Cross1, ShapeType.Hexagon, ShapeType.Octagon, ShapeType.Lightning, ShapeType.ArrowRight, ShapeType.Crown1, ShapeType.Ring };

		/// <summary>
		/// Fills an empty list with the outlines (in a 100 x 100 box); a filled list is kept.
		/// </summary>
		public static void InitClipArt(List<GraphicsPath> clipArt)
		{
			if (clipArt == null || clipArt.Count > 0) return;
			foreach (ShapeType type in types)
				clipArt.Add(ShapeProvider.GetGraphicsPath(type, new RectangleF(0, 0, 100, 100), 0, false));
		}
	}
}
