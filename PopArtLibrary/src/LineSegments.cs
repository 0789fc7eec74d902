/*
 * Holds four independent on/off flags named after the sides top, right, bottom and left, which the
 * constructor sets together in that order.
 */
using RenleZa;

namespace PopArtLibrary
{
    public class LineSegments
    {
        public bool top = false;
        public bool right = false;
        public bool bottom = false;
        public bool left = false;

        public LineSegments(bool top, bool right, bool bottom, bool left)
        {
            this.top = top;
            this.right = right;
            this.bottom = bottom;
            this.left = left;
        }
    }
}
