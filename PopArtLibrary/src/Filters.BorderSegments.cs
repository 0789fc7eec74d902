/*
 * Holds one segment of points with its bounding box, a list of int connections, a removed flag, a
 * color value and optional shape data: a circle (center and radius), a polygon and a GraphicsPath,
 * each also kept in an s-prefixed form. The copy constructor gives the new segment its own lists,
 * arrays and cloned paths, so changing or disposing one does not touch the other.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using RenleZa;

namespace PopArtLibrary
{
    public class Segment
    {
        public Rectangle bounds;
        public List<Point> points = new List<Point>();
        public List<int> connections = new List<int>();
        public bool circle = false;
        public float radius = 0;
        public PointF center;
        public float sradius = 0;
        public PointF scenter;
        public PointF[] polygon;
        public PointF[] spolygon;
        public GraphicsPath graphicsPath;
        public GraphicsPath sgraphicsPath;
        public int color = 0;
        public bool removed = false;

        public Segment(List<Point> points, int color)
        {
            // Keeps the caller's list itself, not a copy.
            this.points = points;
            this.color = color;
        }

        public Segment(Segment org)
        {
            // A null list in the source leaves the empty list from the field initializer in place.
            if (org.points != null)
                points = new List<Point>(org.points);
            bounds = org.bounds;
            if (org.connections != null)
                connections = new List<int>(org.connections);
            circle = org.circle;
            radius = org.radius;
            center = org.center;
            sradius = org.sradius;
            scenter = org.scenter;

            if (org.polygon != null)
            {
                List<PointF> points = new List<PointF>(org.polygon);
                polygon = points.ToArray();
            }

            if (org.spolygon != null)
            {
                List<PointF> spoints = new List<PointF>(org.spolygon);
                spolygon = spoints.ToArray();
            }

            if (org.graphicsPath != null)
                graphicsPath = (GraphicsPath)org.graphicsPath.Clone();

            if (org.sgraphicsPath != null)
                sgraphicsPath = (GraphicsPath)org.sgraphicsPath.Clone();

            color = org.color;
            removed = org.removed;
        }
    }
}
