/*
 * Holds one collage slot: an integer index paired with the rectangle it occupies.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

using RenleZa;

namespace PopArtLibrary
{
	public class CollageItem
	{
		public Rectangle rect;
		public int index = -1;

		public CollageItem(int index, Rectangle rect)
		{
			this.index = index;
			this.rect = rect;
		}
	}
}
