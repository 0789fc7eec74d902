/*
 * Holds a list of points with bounds, a color value, integer connections and a removed flag, plus
 * optional circle data and polygon and GraphicsPath geometry in plain and s-prefixed pairs. The
 * copy constructor builds an independent copy so one instance can change without affecting the
 * other.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace PopArtLibrary
{
    public class Segment
    {
        /// <summary>
        /// The first constructor replaces this list with the caller's, so this empty default only
        /// survives through the copy constructor.
        /// </summary>
        public List<Point> points = new List<Point>();
        public Rectangle bounds;
        public List<int> connections = new List<int>();
        public bool circle;
        public float radius;
        public PointF center;
        public float sradius;
        public PointF scenter;
        public PointF[] polygon;
        public PointF[] spolygon;
        public GraphicsPath graphicsPath;
        public GraphicsPath sgraphicsPath;
        public int color;
        public bool removed;

        public Segment(List<Point> points, int color)
        {
            // Keeps the caller's list by reference, so later changes to it show up here.
            this.points = points;
            this.color = color;
        }

        public Segment(Segment org)
        {
            // Null lists on org leave this instance's empty defaults, while null arrays and paths
            // stay null.
            if (org.points != null)
                this.points = new List<Point>(org.points);
            this.bounds = org.bounds;
            if (org.connections != null)
                this.connections = new List<int>(org.connections);
            this.circle = org.circle;
            this.radius = org.radius;
            this.center = org.center;
            this.sradius = org.sradius;
            this.scenter = org.scenter;
            if (org.polygon != null)
            {
                List<PointF> points = new List<PointF>(org.polygon);
                this.polygon = points.ToArray();
            }
            if (org.spolygon != null)
            {
                List<PointF> points = new List<PointF>(org.spolygon);
                this.spolygon = points.ToArray();
            }
            if (org.graphicsPath != null)
                this.graphicsPath = (GraphicsPath)org.graphicsPath.Clone();
            if (org.sgraphicsPath != null)
                this.sgraphicsPath = (GraphicsPath)org.sgraphicsPath.Clone();
            this.color = org.color;
            this.removed = org.removed;
        }
    }
}
