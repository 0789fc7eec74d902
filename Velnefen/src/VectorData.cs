/*
 * Holds a vector layer's per-frame geometry and provides copy, compare, rotate, XML and release
 * operations on it. Clone copies the rectangle and angle and clones both outline objects, so edits
 * to the copy stay off the original. Equals compares the same fields and treats two missing
 * outlines as equal. VectorDataIO serves both directions: it passes the fields by ref to the XML
 * helpers, then either appends the outline elements or rebuilds the outlines from child elements.
 */
using System;
using System.Drawing;
using System.Xml;
using RenleZa;

namespace Velnefen
{
    /// <summary>
    /// The geometry of a vector layer in one frame: its selection rectangle in document pixels,
    /// its rotation angle in degrees, and the polygon or symmetric shape that outlines it.
    /// </summary>
    public class VectorData
    {
        public Document doc;
        public RectangleF selection0;
        public float angle;
        public Polygon polygon;
        public SymmetricShape symmetricShape;

        public VectorData(Document doc)
        {
            this.doc = doc;
        }

        /// <summary>
        /// The copy owns its own polygon and symmetric shape.
        /// </summary>
        public VectorData Clone()
        {
            // The document reference is shared with the copy; only the outlines get new objects.
            VectorData vectorData = new VectorData(doc);
            vectorData.selection0 = selection0;
            vectorData.angle = angle;
            vectorData.polygon = (polygon == null) ? null : polygon.Clone();
            vectorData.symmetricShape = (symmetricShape == null) ? null : symmetricShape.Clone();
            return vectorData;
        }

        public bool Equals(VectorData aVectorData)
        {
            // The rectangle and angle are compared exactly, so values that differ only by float
            // rounding count as different.
            if (aVectorData == null || selection0 != aVectorData.selection0 || angle != aVectorData.angle)
            {
                return false;
            }
            // The result is unequal when only one side has a polygon; polygon.Equals runs only
            // when both sides are non-null.
            if ((polygon == null) != (aVectorData.polygon == null) || (polygon != null && !polygon.Equals(aVectorData.polygon)))
            {
                return false;
            }
            if ((symmetricShape == null) != (aVectorData.symmetricShape == null) || (symmetricShape != null && !symmetricShape.Equals(aVectorData.symmetricShape)))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Turns the outline points to angle. Shapes without points (shapeType None, rectangles
        /// drawn through the transform) are left alone.
        /// </summary>
        public void Rotate0(ShapeType shapeType)
        {
            // ShapeType None returns before either outline is touched.
            if (shapeType == ShapeType.None)
            {
                return;
            }
            if (polygon != null)
            {
                polygon.Rotate(angle);
            }
            if (symmetricShape != null)
            {
                symmetricShape.Angle = angle;
            }
        }

        /// <summary>
        /// Reads or writes the selection, the angle and the outline under element.
        /// </summary>
        public void VectorDataIO(bool save, XmlDocument xmlDoc, XmlElement element)
        {
            try
            {
                // The rectangle's parts are properties, which can't be passed by ref. They go
                // through locals, and the rectangle is rebuilt from them after the calls.
                float x = selection0.X, y = selection0.Y, width = selection0.Width, height = selection0.Height;
                XML.SetFloat(save, xmlDoc, element, "X", ref x, 0);
                XML.SetFloat(save, xmlDoc, element, "Y", ref y, 0);
                XML.SetFloat(save, xmlDoc, element, "Width", ref width, 0);
                XML.SetFloat(save, xmlDoc, element, "Height", ref height, 0);
                XML.SetFloat(save, xmlDoc, element, "Angle", ref angle, 0);
                selection0 = new RectangleF(x, y, width, height);
                // On load, an outline is replaced only when its element is present. A missing
                // element leaves the current polygon or shape as it was.
                if (save)
                {
                    if (polygon != null)
                    {
                        element.AppendChild(polygon.PolygonIO(true, xmlDoc, null, "Polygon"));
                    }
                    if (symmetricShape != null)
                    {
                        element.AppendChild(symmetricShape.SymmetricShapeIO(true, xmlDoc, null, "SymmetricShape"));
                    }
                }
                else
                {
                    XmlNode xn = element.SelectSingleNode("Polygon");
                    if (xn != null)
                    {
                        // The polygon is first built from the loaded rectangle's two corners and
                        // angle. PolygonIO then reads the saved element into it, and UpdateBounds
                        // is called afterwards.
                        polygon = new Polygon(new PointF[] { new PointF(x, y), new PointF(x + width, y + height) }, selection0, angle, false, false, false);
                        polygon.PolygonIO(false, xmlDoc, xn, "Polygon");
                        polygon.UpdateBounds();
                    }
                    xn = element.SelectSingleNode("SymmetricShape");
                    if (xn != null)
                    {
                        // The shape is constructed as a five-sided NSidedPolygon on the loaded
                        // rectangle with angle 0, before SymmetricShapeIO reads the saved element
                        // into it.
                        symmetricShape = new SymmetricShape(ShapeType.NSidedPolygon, 5, selection0, 0, false);
                        symmetricShape.SymmetricShapeIO(false, xmlDoc, xn, "SymmetricShape");
                    }
                }
            }
            catch (Exception e)
            {
                // The exception is reported and not rethrown, so fields already read before the
                // failure keep their new values.
                MyMessageBox.ErrorBoxDev(e);
            }
        }

        public void Dispose()
        {
            // This only drops the two references; neither outline is disposed here.
            polygon = null;
            symmetricShape = null;
        }
    }
}
