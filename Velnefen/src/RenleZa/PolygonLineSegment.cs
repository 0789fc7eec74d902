using System.Drawing;

namespace RenleZa
{
    /// <summary>
    /// The polygon segment nearest to a point: the indices of its two end points, the point
    /// tested and its distance to the segment.
    /// </summary>
    public class PolygonLineSegment
    {
        public int point1;
        public int point2;
        public PointF p;
        public float radius;
    }
}
