/*
 * Holds an editable outline as two parallel arrays: points, and types, where a zero type marks a
 * Bezier control point and any other value marks a node. The outline can be built from a
 * ShapeProvider shape, from raw arrays, or from a separator-delimited string, and it can be
 * copied, compared, and saved to or loaded from XML. The editing methods rebuild both arrays
 * around the selected node and then call CheckNodeTypes and UpdateBounds. Selection is kept in
 * nodeIndex and bezierIndex, which the NodeIndex setter keeps in step. The bounds rectangle is
 * shared state: hit-testing, resizing, flipping and rotation all measure against it.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml;

namespace RenleZa
{
	// a series of lines and bezier curves in a closed polygon
	public class Polygon
	{
		/// <summary>
		/// The edit methods replace points and types together so that the two arrays stay parallel;
		/// a Bezier segment is a node followed by two zero-type control points and then the next
		/// node, which wraps to index 0 for the closing segment.
		/// </summary>
		public PointF[] points;	// points for the polygon
		/// <summary>
		/// In the code, IsPoint rejects type 0 and accepts any other value as a node; SetPoint
		/// treats 2 as mirrored control points and 3 as opposite directions with each arm keeping
		/// its own length.
		/// </summary>
		public int[] types;		// type of point in the polygon: 0 = bezier member, 1 = line member, 2 = bezier member with symmetrical control points, 3 = bezier member with non-symmetrical control points
		/// <summary>
		/// UpdateBounds grows this by an eighth on each side when curve is set; MoveResize,
		/// ScalePoints and the flips measure against it.
		/// </summary>
		public RectangleF bounds;	// bounding rectangle that the polygon is inscribed within
		public float angle;		// rotation angle of the polygon based on the bounding rectangle
		private bool curve;		// untransformed curve flag
		private bool closed;		// untransformed closed flag
		private bool bezier;		// true if all sides are bezier curves
		FilterIO filterIO = new FilterIO();
		/// <summary>
		/// -1 means nothing is selected; it is only changed through NodeIndex, except inside
		/// RemovePoint.
		/// </summary>
		private int nodeIndex = -1;	// selected point for editing
		/// <summary>
		/// When the selection is a control point, this holds the node that the control point
		/// belongs to, so the edit methods can act on that node.
		/// </summary>
		private int bezierIndex = -1;	// index of the bezier starting point to modify (nodeIndex may identify a control point)
		private int lineIndex = -1;	// index of the point that defines the line to smooth

		#region Constructors
		/// <summary>
		/// Bezier is set before the types are chosen; a non-Bezier shape gets type 1 everywhere, so
		/// every point is a line node. Bounds are copied from rect, not computed from the points.
		/// </summary>
		public Polygon(ShapeType shapeType, RectangleF rect, float angle, bool curve, bool closed, bool bezier)
		{
			points = ShapeProvider.GetShape(shapeType, rect, angle, curve);
			Bezier = bezier;
			if(bezier)
				types = ShapeProvider.GetTypes(shapeType);
			else
			{
				types = new int[points.Length];
				for(int i = 0; i < types.Length; i++)
					types[i] = 1;
			}
			bounds = new RectangleF(rect.X, rect.Y, rect.Width, rect.Height);
			Angle = angle;
			Curve = curve;
			Closed = closed;
			// This must come after types is filled, because the NodeIndex setter reads types.
			NodeIndex = 0;
		}

		/// <summary>
		/// Every point is given type 1, so the result is a plain straight-edged outline.
		/// </summary>
		public Polygon(PointF[] p, RectangleF rect, float a, bool c, bool cl, bool b)
		{
			int[] t = new int[p.Length];
			for(int i = 0; i < t.Length; i++)
				t[i] = 1;
			Init(p, t, rect, a, c, cl, b);
		}
		public Polygon(PointF[] p, int[] t, RectangleF rect, float a, bool c, bool cl, bool b)
		{
			Init(p, t, rect, a, c, cl, b);
		}
		#endregion
		public Polygon Clone()
		{
			return new Polygon(this);
		}
		/// <summary>
		/// Init copies the arrays element by element, so the copy shares no array with the source.
		/// </summary>
		public Polygon(Polygon polygon)
		{
			Init(polygon.points, polygon.types, polygon.bounds, polygon.angle, polygon.curve, polygon.closed, polygon.bezier);
		}
		/// <summary>
		/// The angle is reset to 0, and curve, closed and bezier stay at their false defaults.
		/// </summary>
		public Polygon(string file)
		{
			Open(file);
			angle = 0;
			NodeIndex = 0;
			UpdateBounds();
		}
		/// <summary>
		/// Expects a count first, then that many points, then that many integer types. For example,
		/// a count of 3 is followed by three point strings and three ints. Malformed or short input
		/// throws from int.Parse or the array index, and this method does not catch it.
		/// </summary>
		public void Open(string file)
		{
			string[] parts = filterIO.Split(file);
			int index = 0;
			int length1 = int.Parse(parts[index++]);
			points = new PointF[length1];
			for(int i = 0; i < length1; i++)
				points[i] = filterIO.StringToPointF(parts[index++]);
			types = new int[length1];
			for(int i = 0; i < length1; i++)
				types[i] = int.Parse(parts[index++]);
			UpdateBounds();
		}
		/// <summary>
		/// Writes the point array, a separator, and then the types joined by separators with none
		/// after the last one. On an exception the error box is shown and the partial string is
		/// returned.
		/// </summary>
		public string Save()
		{
			string s = "";
			try
			{
				s = filterIO.SavePointFArray(points, 4) + filterIO.SEPERATOR;
				for(int i = 0; i < points.Length; i++)
					s += filterIO.SaveInt1(types[i]) + (i == points.Length - 1 ? "" : filterIO.SEPERATOR);
			}
			catch(Exception ex)
			{
				MyMessageBox.ErrorBoxDev(ex);
			}
			return s;
		}
		/// <summary>
		/// One routine serves both directions: when saving, it creates a new element called name;
		/// when loading, it casts xmlNode. The three flag fields and the Points string go through
		/// XML.SetBool and XML.SetString together with the save flag.
		/// </summary>
		public XmlElement PolygonIO(bool save, XmlDocument xmlDoc, XmlNode xmlNode, string name)
		{
			XmlElement xmlElement = null;
			try
			{
				if(save)
					xmlElement = xmlDoc.CreateElement(string.Empty, name, string.Empty);
				else
					xmlElement = (XmlElement)xmlNode;
				XML.SetBool(save, xmlDoc, xmlElement, "Curve", ref curve, false);
				XML.SetBool(save, xmlDoc, xmlElement, "Closed", ref closed, false);
				XML.SetBool(save, xmlDoc, xmlElement, "Bezier", ref bezier, false);
				try
				{
					string s1 = "";
					if(save)
					{
						s1 = Save();
						XML.SetString(save, xmlDoc, xmlElement, "Points", ref s1, "");
					}
					else
					{
						XML.SetString(save, xmlDoc, xmlElement, "Points", ref s1, "");
						// An empty or absent Points value leaves the current points and types as
						// they are. Otherwise it is parsed in the same layout as Open.
						if(s1.Length != 0)
						{
							string[] parts = filterIO.Split(s1);
							int index = 0;
							int length1 = int.Parse(parts[index++]);
							points = new PointF[length1];
							for(int i = 0; i < length1; i++)
								points[i] = filterIO.StringToPointF(parts[index++]);
							types = new int[length1];
							for(int i = 0; i < length1; i++)
								types[i] = int.Parse(parts[index++]);
						}
					}
				}
				catch(Exception ex)
				{
					MyMessageBox.ErrorBoxDev(ex);
				}
			}
			catch(Exception ex)
			{
				MyMessageBox.ErrorBoxDev(ex);
			}
			return xmlElement;
		}
		/// <summary>
		/// The selection indexes are not part of equality; only the geometry, angle and the three
		/// flags are compared.
		/// </summary>
		public bool Equals(Polygon aPolygon)
		{
			try
			{
				if(aPolygon == null)
					return false;

				// The arrays are compared by content.
				if(!SameItems(points, aPolygon.points))
					return false;
				if(!SameItems(types, aPolygon.types))
					return false;
				if(!bounds.Equals(aPolygon.bounds))
					return false;
				if(angle != aPolygon.angle)
					return false;
				if(curve != aPolygon.curve)
					return false;
				if(closed != aPolygon.closed)
					return false;
				if(bezier != aPolygon.bezier)
					return false;
				return true;
			}
			catch(Exception ex)
			{
				MyMessageBox.ErrorBoxDev(ex);
			}
			return false;
		}
		/// <summary>
		/// Two null arrays are equal, and a single null is not. Otherwise the arrays must have the
		/// same length and pairwise Equals items.
		/// </summary>
		private static bool SameItems<T>(T[] a, T[] b)
		{
			if(a == null || b == null)
				return a == b;
			if(a.Length != b.Length)
				return false;
			for(int i = 0; i < a.Length; i++)
			{
				if(!a[i].Equals(b[i]))
					return false;
			}
			return true;
		}
		// initialize the polygon
		private void Init(PointF[] p, int[] t, RectangleF rect, float a, bool c, bool cl, bool b)
		{
			// t must be at least as long as p, or the copy throws. Fresh arrays are allocated so
			// that the caller's arrays are never aliased.
			points = new PointF[p.Length];
			types = new int[p.Length];
			for(int i = 0; i < points.Length; i++)
			{
				points[i] = new PointF(p[i].X, p[i].Y);
				types[i] = t[i];
			}
			bounds = new RectangleF(rect.X, rect.Y, rect.Width, rect.Height);
			angle = a;
			curve = c;
			closed = cl;
			bezier = b;
			NodeIndex = 0;
		}
		#region Properties
		public float Angle
		{
			// rotation angle
			get {return angle;}
			set {angle = value;}
		}
		public bool Bezier
		{
			// returns true if all sides are bezier curves
			get {return(bezier);}
			set {bezier = value;}
		}
		public bool Curve
		{
			// returns the previous curve setting without rotation
			get {return(curve);}
			set {curve = value;}
		}
		public bool Closed
		{
			// returns the previous closed setting without rotation
			get {return(closed);}
			set {closed = value;}
		}
		public int NodeIndex
		{
			// index of current selected point for deletion as a line point
			get{return(nodeIndex);}
			// Any value at or past the end clears the selection to -1. For a control point, the
			// owning node is found as follows. With types [1,0,0,1,0,0], selecting 1 gives node 0,
			// selecting 2 gives node 3, and selecting 5 (the last point) gives node 0, the end of
			// the closing curve. If no neighbour is a node, bezierIndex keeps its old value.
			set
			{
				if(points != null && value < points.Length)
				{
					nodeIndex = value;
					if(types[nodeIndex] == 0)
					{
						if(nodeIndex == points.Length - 1)
							bezierIndex = 0;
						else if(IsPoint(nodeIndex - 1))
							bezierIndex = nodeIndex - 1;
						else if(IsPoint(nodeIndex + 1))
							bezierIndex = nodeIndex + 1;
					}
					else
						bezierIndex = nodeIndex;
				}
				else
					nodeIndex = -1;
			}
		}
		public int BezierIndex
		{
			// index of the node point to select or move
			get {return(bezierIndex);}
		}
		public int LineIndex
		{
			// index of the node point to select or move
			get {return(lineIndex);}
			set {lineIndex = value;}
		}
		#endregion
		#region Edit functions
		/// <summary>
		/// Splits the edge that ends at the selected node by inserting a type-1 node at the
		/// midpoint between this node and the previous node, stepping back over up to two control
		/// points to find it. The new point takes the selected index, and the old node moves one
		/// place to the right. The piece from the new point to the selected node becomes straight.
		/// </summary>
		public void InsertPoint()
		{
			try
			{
				if(bezier)
					NodeIndex = bezierIndex;
				if(points != null && nodeIndex != -1 && nodeIndex < points.Length)
				{
					PointF[] p1 = new PointF[points.Length + 1];
					int[] t = new int[p1.Length];
					int i1 = 0;
					bool extra = false;
					float dx = 0, dy = 0;
					for(int i = 0; i < points.Length; i++)
					{
						if(i == nodeIndex)
						{
							// find a previous point to compute the middle
							int j = i - 1;
							if(i == 0)
								j = points.Length - 1;
							if(IsPoint(j))
								p1[i1] = new PointF((points[i].X + points[j].X) / 2, (points[i].Y + points[j].Y) / 2);
							else if(IsPoint(j - 1))
								p1[i1] = new PointF((points[i].X + points[j - 1].X) / 2, (points[i].Y + points[j - 1].Y) / 2);
							else if(j - 2 >= 0)
							{
								// The previous segment now ends at the midpoint instead of the old
								// node, so its last control point is shifted by the same
								// half-span. This keeps its offset from the new end point.
								p1[i1] = new PointF((points[i].X + points[j - 2].X) / 2, (points[i].Y + points[j - 2].Y) / 2);
								dx = (points[j - 2].X - points[i].X) / 2;
								dy = (points[j - 2].Y - points[i].Y) / 2;
								// For node 0, that control point is the last array element and has
								// not been copied yet, so the shift is applied after the loop.
								if(i1 == 0)
									extra = true;
								else
								{
									p1[i1 - 1].X += dx;
									p1[i1 - 1].Y += dy;
								}
							}
							t[i1] = 1;
							i1++;
						}
						p1[i1] = new PointF(points[i].X, points[i].Y);
						t[i1] = types[i];
						i1++;
					}
					if(extra)
					{
						p1[i1 - 1].X += dx;
						p1[i1 - 1].Y += dy;
					}
					points = p1;
					types = t;
					if(NodeIndex == points.Length)
						NodeIndex--;
					CheckNodeTypes();
					UpdateBounds();
				}
			}
			catch(Exception ex)
			{
				MyMessageBox.ErrorBoxDev(ex);
			}
		}
		/// <summary>
		/// In Bezier mode, deletes the selected node together with the control points on both sides
		/// of it, so its two neighbouring nodes are joined by a straight edge. In plain mode,
		/// deletes just the one point.
		/// </summary>
		public void RemovePoint()
		{
			if(points == null || nodeIndex == -1 || nodeIndex >= points.Length)
				return;

			try
			{
				if(bezier)
				{
					int n = 0;
					for(int i = 0; i < points.Length; i++)
					{
						if(IsPoint(i))
							n++;
					}
					// A node is removed only while at least three exist, so at least two remain.
					if(n < 3)
						return;
					NodeIndex = bezierIndex;
				}
				else
				{
					if(points.Length < 3)
						return;
				}

				// p1 is sized for dropping one point; Bezier mode can drop more, so only the first
				// i1 entries are kept below.
				int i1 = 0;
				int length1 = points.Length;
				PointF[] p1 = new PointF[length1 - 1];
				int[] t1 = new int[p1.Length];
				for(int i = 0; i < points.Length; i++)
				{
					if(bezier)
					{
						if(IsPoint(i))
						{
							if(i != nodeIndex)
							{
								p1[i1] = new PointF(points[i].X, points[i].Y);
								t1[i1] = types[i];
								i1++;
							}
						}
						else if(!(i == length1 - 1 && nodeIndex == 0) && 
							!(i == length1 - 2 && types[length1 - 1] == 0 && nodeIndex == 0) && 
							!(i + 2 < length1 && types[i + 1] == 0 && IsPoint(i + 2) && i + 2 == nodeIndex) &&
							!(i + 1 < length1 && IsPoint(i + 1) && i + 1 == nodeIndex) && 
							!(i - 1 >= 0 && IsPoint(i - 1) && i - 1 == nodeIndex) &&
							!(i - 2 >= 0 && types[i - 1] == 0 && IsPoint(i - 2) && i - 2 == nodeIndex))
						{
							p1[i1] = new PointF(points[i].X, points[i].Y);
							t1[i1] = types[i];
							i1++;
						}
					}
					else
					{
						if(i != nodeIndex)
						{
							p1[i1] = new PointF(points[i].X, points[i].Y);
							t1[i1] = types[i];
							i1++;
						}
					}
				}
				if(bezier)
				{
					points = new PointF[i1];
					types = new int[i1];
					for(int i = 0; i < points.Length; i++)
					{
						points[i] = new PointF(p1[i].X, p1[i].Y);
						types[i] = t1[i];
					}
					// The selection is moved back to the nearest node at or before it, clamped to
					// 0.
					if(nodeIndex == points.Length)
						nodeIndex--;
					while(types[nodeIndex] == 0 && nodeIndex > 0)
						nodeIndex--;
					NodeIndex = Math.Max(0, nodeIndex);
				}
				else
				{
					points = p1;
					types = t1;
					if(nodeIndex == points.Length)
						NodeIndex = nodeIndex - 1;
				}
				CheckNodeTypes();
				UpdateBounds();
			}
			catch(Exception ex)
			{
				MyMessageBox.ErrorBoxDev(ex);
			}
		}
		/// <summary>
		/// Turns the straight edge before or after the selected node into a Bezier segment by
		/// adding two control points at its thirds. For example, with nodes (0,0) and (30,0), the
		/// points are (10,0) and (20,0), so the curve starts out looking straight. If that side
		/// already has a control point, nothing happens.
		/// </summary>
		public void SetCurve(bool before)
		{
			if(!bezier)
				return;
			try
			{
				NodeIndex = bezierIndex;
				if(before)
				{
					if(nodeIndex == 0 && types[points.Length - 1] == 0)
						return;
					else if(nodeIndex > 0 && types[nodeIndex - 1] == 0)
						return;
				}
				else
				{
					if(nodeIndex == points.Length - 1 && types[nodeIndex] == 0)
						return;
					else if(nodeIndex < points.Length - 1 && types[nodeIndex + 1] == 0)
						return;
				}
				int i1 = 0;
				int length1 = points.Length;
				PointF[] p1 = new PointF[length1 + 2];
				int[] t = new int[p1.Length];
				for(int i = 0; i < length1; i++)
				{
					if(types[i] == 0)
					{
						p1[i1] = new PointF(points[i].X, points[i].Y);
						t[i1] = types[i];
						i1++;
					}
					else
					{
						if(i == nodeIndex)
						{
							if(before)
							{
								if(i == 0)
								{
									// The closing edge wraps around, so its control points are
									// placed in the two extra slots at the end of the array: the
									// one near the last node comes first, and the one near node 0
									// comes last.
									float dx = (points[length1 - 1].X - points[0].X) / 3;
									float dy = (points[length1 - 1].Y - points[0].Y) / 3;
									p1[p1.Length - 1] = new PointF(points[0].X + dx, points[0].Y + dy);
									t[p1.Length - 1] = 0;
									p1[p1.Length - 2] = new PointF(points[length1 - 1].X - dx, points[length1 - 1].Y - dy);
									t[p1.Length - 2] = 0;
								}
								else
								{
									float dx = (points[i].X - points[i - 1].X) / 3;
									float dy = (points[i].Y - points[i - 1].Y) / 3;
									p1[i1] = new PointF(points[i - 1].X + dx, points[i - 1].Y + dy);
									t[i1] = 0;
									i1++;
									p1[i1] = new PointF(points[i].X - dx, points[i].Y - dy);
									t[i1] = 0;
									i1++;
								}
							}
						}
						p1[i1] = new PointF(points[i].X, points[i].Y);
						t[i1] = types[i];
						i1++;
						if(i == nodeIndex && !before)
						{
							if(i == length1 - 1)
							{
								float dx = (points[length1 - 1].X - points[0].X) / 3;
								float dy = (points[length1 - 1].Y - points[0].Y) / 3;
								p1[p1.Length - 1] = new PointF(points[0].X + dx, points[0].Y + dy);
								t[p1.Length - 1] = 0;
								p1[p1.Length - 2] = new PointF(points[length1 - 1].X - dx, points[length1 - 1].Y - dy);
								t[p1.Length - 2] = 0;
							}
							else
							{
								float dx = (points[i + 1].X - points[i].X) / 3;
								float dy = (points[i + 1].Y - points[i].Y) / 3;
								p1[i1] = new PointF(points[i].X + dx, points[i].Y + dy);
								t[i1] = 0;
								i1++;
								p1[i1] = new PointF(points[i + 1].X - dx, points[i + 1].Y - dy);
								t[i1] = 0;
								i1++;
							}
						}
					}
				}
				points = new PointF[p1.Length];
				types = new int[p1.Length];
				for(int i = 0; i < p1.Length; i++)
				{
					points[i] = new PointF(p1[i].X, p1[i].Y);
					types[i] = t[i];
				}
				// Inserting before a node other than 0 shifts that node two places to the right.
				// For node 0, the points went to the end of the array, so the index stays the
				// same.
				if(before)
				{
					if(nodeIndex != 0)
						NodeIndex = nodeIndex + 2;
				}
				CheckNodeTypes();
				UpdateBounds();
			}
			catch(Exception ex)
			{
				MyMessageBox.ErrorBoxDev(ex);
			}
		}
		/// <summary>
		/// Removes the two control points on one side of the selected node, which makes that edge
		/// straight. The node is set to type 1 before the early returns, so it becomes a line node
		/// even when that side is already straight.
		/// </summary>
		public void SetLine(bool before)
		{
			if(!bezier)
				return;
			try
			{
				NodeIndex = bezierIndex;
				types[nodeIndex] = 1;
				if(before)
				{
					if(nodeIndex == 0 && IsPoint(points.Length - 1))
						return;
					else if(nodeIndex > 0 && IsPoint(nodeIndex - 1))
						return;
				}
				else
				{
					// When the last element is a node, the closing edge after it has no control
					// points and is already a line.
					if(nodeIndex == points.Length - 1 && IsPoint(nodeIndex))
						return;
					else if(nodeIndex + 1 < points.Length && IsPoint(nodeIndex + 1))
						return;
				}
				int i1 = 0;
				int length1 = points.Length;
				PointF[] p1 = new PointF[length1 - 2];
				int[] t = new int[p1.Length];
				for(int i = 0; i < points.Length; i++)
				{
					if(types[i] == 0)
					{
						if(before)
						{
							if(nodeIndex == 0 && i == length1 - 1 ||
								nodeIndex == 0 && i == length1 - 2 ||
								nodeIndex == i + 1 && i + 1 < length1 && IsPoint(i + 1) ||
								nodeIndex == i + 2 && i + 2 < length1 && types[i + 1] == 0 && IsPoint(i + 2))
								continue;
						}
						else if(nodeIndex == i - 1 && i - 1 >= 0 && IsPoint(i - 1) ||
							nodeIndex == i - 2 && i - 2 >= 0 && types[i - 1] == 0 && IsPoint(i - 2))
							continue;
					}
					p1[i1] = new PointF(points[i].X, points[i].Y);
					t[i1] = types[i];
					i1++;
				}
				points = new PointF[i1];
				types = new int[i1];
				for(int i = 0; i < p1.Length; i++)
				{
					points[i] = p1[i];
					types[i] = t[i];
				}
				// A type 2 or 3 node keeps its type only if both neighbours, with wrap-around, are
				// control points; otherwise it becomes 1.
				for(int i = 0; i < types.Length; i++)
				{
					if(types[i] == 2 || types[i] == 3)
					{
						if(i == 0 && types[types.Length - 1] != 0)
							types[i] = 1;
						else if(i == types.Length - 1 && types[0] != 0)
							types[i] = 1;
						else if(i > 0 && types[i - 1] != 0)
							types[i] = 1;
						else if(i < types.Length - 1 && types[i + 1] != 0)
							types[i] = 1;
					}
				}
				// Removing two points before a node other than 0 shifts it two places to the left.
				if(before && nodeIndex != 0)
					NodeIndex = nodeIndex - 2;
				CheckNodeTypes();
				UpdateBounds();
			}
			catch(Exception ex)
			{
				MyMessageBox.ErrorBoxDev(ex);
			}
		}
		/// <summary>
		/// Applies the same rule to the whole outline: symmetric or asymmetric node types need a
		/// control point on each side, or they are reduced to 1. Plain outlines are left alone.
		/// </summary>
		public void CheckNodeTypes()
		{
			if(!bezier)
				return;
			try
			{
				int len = types.Length;
				for(int i = 0; i < len; i++)
				{
					if(types[i] == 0 || types[i] == 1)
						continue;
					if(types[i] == 2 || types[i] == 3)
					{
						if(i == 0 && types[len - 1] != 0)
							types[i] = 1;
						else if(i > 0 && types[i - 1] != 0)
							types[i] = 1;
						if(i == len - 1 && types[0] != 0)
							types[i] = 1;
						else if(i < len - 1 && types[i + 1] != 0)
							types[i] = 1;
					}
				}
			}
			catch(Exception ex)
			{
				MyMessageBox.ErrorBoxDev(ex);
			}
		}
		public void NodeType(int nodeType)
		{
			if(!bezier)
				return;
			try
			{
				NodeIndex = bezierIndex;
				if(types[nodeIndex] == nodeType)
					return;
				// Both sides are made curves first, and each SetCurve call returns early if its
				// side already is. The type is set only afterwards, because the CheckNodeTypes run
				// inside SetCurve would reduce it while a side was still straight.
				if(nodeType == 2 || nodeType == 3)
				{
					SetCurve(true);
					SetCurve(false);
					types[nodeIndex] = nodeType;
					// Re-applies the control point before the node to its own position, so that
					// SetPoint moves the control point after the node to satisfy the new type.
					int i = (nodeIndex == 0 ? points.Length - 1 : nodeIndex - 1);
					SetPoint(i, points[i]);
				}
				else if(nodeType == 1)
					types[nodeIndex] = 1;
			}
			catch(Exception ex)
			{
				MyMessageBox.ErrorBoxDev(ex);
			}
		}
		/// <summary>
		/// Returns false for a null array or an index out of range, as well as for control points.
		/// </summary>
		public bool IsPoint(int i)
		{
			if(points != null && i >= 0 && i < points.Length && types[i] != 0)
				return true;
			return false;
		}
		/// <summary>
		/// Moves one point. When a Bezier node moves, its adjacent control points move by the same
		/// offset, so the curves keep their shape. When a control point moves next to a type 2 or 3
		/// node, the control point on the other side of that node is adjusted.
		/// </summary>
		public void SetPoint(int ix, PointF p)
		{
			try
			{
				if(points != null && ix < points.Length)
				{
					if(bezier && IsPoint(ix))
					{
						int len = points.Length;
						float ddx = p.X - points[ix].X;
						float ddy = p.Y - points[ix].Y;
						if(ix == 0 && types[len - 1] == 0)
						{
							points[len - 1].X += ddx;
							points[len - 1].Y += ddy;
						}
						if(ix > 0 && types[ix - 1] == 0)
						{
							points[ix - 1].X += ddx;
							points[ix - 1].Y += ddy;
						}
						if(ix + 1 < points.Length && types[ix + 1] == 0)
						{
							points[ix + 1].X += ddx;
							points[ix + 1].Y += ddy;
						}
					}
					else if(bezier && types[ix] == 0)
					{
						int ixi = -1, ixc = -1;
						if(ix == 0 && (types[points.Length - 1] == 2 || types[points.Length - 1] == 3))
						{
							ixi = points.Length - 2;
							ixc = points.Length - 1;
						}
						else if(ix == points.Length - 1 && (types[0] == 2 || types[0] == 3))
						{
							ixi = 1;
							ixc = 0;
						}
						else if(ix > 0 && (types[ix - 1] == 2 || types[ix - 1] == 3))
						{
							ixi = ix - 2 < 0 ? points.Length - 1 : ix - 2;
							ixc = ix - 1;
						}
						else if(ix < points.Length - 1 && (types[ix + 1] == 2 || types[ix + 1] == 3))
						{
							ixi = ix + 2 < points.Length ? ix + 2 : 0;
							ixc = ix + 1;
						}
						if(ixi >= 0 && ixi < points.Length && ixc >= 0 && ixc < points.Length)
						{
							if(types[ixc] == 2)
							{
								// This is a mirror through the node: with the node at (10,10) and
								// p at (14,10), the other point goes to (6,10).
								points[ixi].X = 2 * points[ixc].X - p.X;
								points[ixi].Y = 2 * points[ixc].Y - p.Y;
							}
							else
							{
								// dist and len are squared lengths, so sqrt(dist/len) rescales
								// (dx,dy) to the old arm length. With the node at (0,0), p at
								// (3,4), and the old arm at 10, the factor is 2 and the other
								// point goes to (-6,-8). The 0.01 floor prevents a division by
								// zero when p lands on the node.
								float dx = p.X - points[ixc].X;
								float dy = p.Y - points[ixc].Y;
								float len = Math.Max(0.01f, dx * dx + dy * dy);
								float dist = (points[ixi].X - points[ixc].X) * (points[ixi].X - points[ixc].X) + (points[ixi].Y - points[ixc].Y) * (points[ixi].Y - points[ixc].Y);
								points[ixi].X = points[ixc].X - (float)Math.Sqrt(dist / len) * dx;
								points[ixi].Y = points[ixc].Y - (float)Math.Sqrt(dist / len) * dy;
							}
						}
					}
					// Assigned last, because ddx and ddy above are measured from the old position.
					points[ix].X = p.X;
					points[ix].Y = p.Y;
					CheckNodeTypes();
					UpdateBounds();
				}
			}
			catch(Exception ex)
			{
				MyMessageBox.ErrorBoxDev(ex);
			}
		}
		public int GetNodeIndex(PointF point, int d)
		{
			return GetNodeIndex(point.X, point.Y, d);
		}
		/// <summary>
		/// Returns the first point, node or control point, that lies strictly inside a square of
		/// half-side d around (x,y), or -1 if there is none. For example, with d=4, a point at
		/// (10,10) matches x between 6 and 14. A click outside bounds grown by d is rejected first.
		/// </summary>
		public int GetNodeIndex(float x, float y, int d)
		{
			try
			{
				if(points == null || points.Length == 0)
					return -1;

				if(x < bounds.Left - d || x > bounds.Right + d || y < bounds.Top - d || y > bounds.Bottom + d)
					return -1;

				for(int i = 0; i < points.Length; i++)
				{
					if(x > points[i].X - d && x < points[i].X + d &&
						y > points[i].Y - d && y < points[i].Y + d)
						return i;
				}
			}
			catch(Exception ex)
			{
				MyMessageBox.ErrorBoxDev(ex);
			}
			return -1;
		}
		public PolygonLineSegment GetLineSegment(PointF point, int d)
		{
			return GetLineSegment(point.X, point.Y, d);	
		}
		/// <summary>
		/// Checks each pair of consecutive nodes, with the last node paired to the first. Adjacent
		/// indices are measured as a line, and indices three apart with two control points between
		/// them are measured as a Bezier. The square root is taken of each MyMath result. The
		/// nearest pair is kept, and null is returned if it is farther than 5, regardless of d.
		/// </summary>
		public PolygonLineSegment GetLineSegment(float x, float y, int d)
		{
			PolygonLineSegment pls = new PolygonLineSegment();
			try
			{
				if(x < bounds.Left - d || x > bounds.Right + d || y < bounds.Top - d || y > bounds.Bottom + d)
					return null;

				int[] p = GetLinePoints();
				if(p == null || p.Length < 2)
					return null;

				pls.radius = float.MaxValue;
				pls.p = new PointF(x, y);
				for(int i = 0; i < p.Length; i++)
				{
					int point1 = p[i];
					int point2 = (i == p.Length - 1 ? p[0] : p[i + 1]);
					PointF pf1 = points[point1];
					PointF pf2 = points[point2];
					float radius = float.MaxValue;
					if(point2 == point1 + 1 || (point2 == 0 && point1 == points.Length - 1))
						radius = (float)Math.Sqrt(MyMath.DistanceToLine(x, y, pf1, pf2, 
							new PointF((pf1.X + pf2.X) / 2, (pf1.Y + pf2.Y) / 2), 8, 1));
					else if(point2 == point1 + 3 || (point2 == 0 && point1 == points.Length - 3))
					{
						if(types[point1 + 1] == 0 && types[point1 + 2] == 0)
							radius = (float)Math.Sqrt(MyMath.DistanceToBezier(x, y, 
							   pf1, points[point1 + 1], points[point1 + 2], pf2));
					}
					if(radius < pls.radius)
					{
						pls.point1 = point1;
						pls.point2 = point2;
						pls.radius = radius;
					}
				}
				if(pls.radius > 5)
					pls = null;
			}
			catch(Exception ex)
			{
				MyMessageBox.ErrorBoxDev(ex);
			}
			return pls;
		}
		/// <summary>
		/// Returns the indices of every node in array order, or null when there are none.
		/// </summary>
		private int[] GetLinePoints()
		{
			int[] ix = null;
			try
			{
				if(points == null || types == null)
					return ix;

				int n = 0;
				for(int i = 0; i < types.Length; i++)
				{
					if(types[i] != 0)
						n++;
				}
				if(n > 0)
				{
					int j = 0;
					ix = new int[n];
					for(int i = 0; i < types.Length; i++)
					{
						if(types[i] != 0)
							ix[j++] = i;
					}
				}
			}
			catch(Exception ex)
			{
				MyMessageBox.ErrorBoxDev(ex);
			}
			return ix;
		}

		public void MoveResize(RectangleF rect)
		{
			MoveResize(rect, false);
		}
		/// <summary>
		/// Translates first, so that the points sit relative to rect.X and rect.Y, then scales
		/// about that corner. For example, bounds (0,0,10,10) and rect (5,0,20,10) map x=10 to 15
		/// and then to 5+10*20/10=25. Without force, bounds simply become rect; with force, every
		/// step runs and the bounds are recomputed from the points.
		/// </summary>
		public void MoveResize(RectangleF rect, bool force)
		{
			if(rect.Width == 0 || rect.Height == 0 || points == null || points.Length == 0)
				return;

			if(rect.X != bounds.X || force)
			{
				for(int i = 0; i < points.Length; i++)
					points[i].X = points[i].X + rect.X - bounds.X;
			}
			if(rect.Y != bounds.Y || force)
			{
				for(int i = 0; i < points.Length; i++)
					points[i].Y = points[i].Y + rect.Y - bounds.Y;
			}
			if(rect.Width != bounds.Width || force)
			{
				for(int i = 0; i < points.Length; i++)
					points[i].X = rect.X + (points[i].X - rect.X) * rect.Width / bounds.Width;
			}
			if(rect.Height != bounds.Height || force)
			{
				for(int i = 0; i < points.Length; i++)
					points[i].Y = rect.Y + (points[i].Y - rect.Y) * rect.Height / bounds.Height;
			}
			if(force)
				UpdateBounds();
			else
				bounds = rect;
		}
		/// <summary>
		/// Applies the same mapping as MoveResize to a copy, leaving points and bounds untouched.
		/// Returns null for an empty rect or no points.
		/// </summary>
		public PointF[] ScalePoints(RectangleF rect)
		{
			if(rect.Width == 0 || rect.Height == 0 || points == null || points.Length == 0)
				return null;

			PointF[] pointsScaled = new PointF[points.Length];
			for(int i = 0; i < points.Length; i++)
				pointsScaled[i] = new PointF(points[i].X, points[i].Y);
			if(rect.X != bounds.X)
			{
				for(int i = 0; i < pointsScaled.Length; i++)
					pointsScaled[i].X = pointsScaled[i].X + rect.X - bounds.X;
			}
			if(rect.Y != bounds.Y)
			{
				for(int i = 0; i < pointsScaled.Length; i++)
					pointsScaled[i].Y = pointsScaled[i].Y + rect.Y - bounds.Y;
			}
			if(rect.Width != bounds.Width)
			{
				for(int i = 0; i < pointsScaled.Length; i++)
					pointsScaled[i].X = rect.X + (pointsScaled[i].X - rect.X) * rect.Width / bounds.Width;
			}
			if(rect.Height != bounds.Height)
			{
				for(int i = 0; i < pointsScaled.Length; i++)
					pointsScaled[i].Y = rect.Y + (pointsScaled[i].Y - rect.Y) * rect.Height / bounds.Height;
			}
			return pointsScaled;
		}
		/// <summary>
		/// Mirrors inside the current bounds: with bounds from 0 to 10, x=2 becomes 8. The bounds
		/// are left as they are.
		/// </summary>
		public void FlipX()
		{
			if(points == null || points.Length == 0)
				return;
			for(int i = 0; i < points.Length; i++)
				points[i].X = bounds.Left + bounds.Right - points[i].X;
		}
		public void FlipY()
		{
			if(points == null || points.Length == 0)
				return;
			for(int i = 0; i < points.Length; i++)
				points[i].Y = bounds.Top + bounds.Bottom - points[i].Y;
		}
		/// <summary>
		/// Mirrors about x=0 and then shifts by dx; the bounds are not updated.
		/// </summary>
		public void FlipXTranslate(int dx)
		{
			if(points == null || points.Length == 0)
				return;
			for(int i = 0; i < points.Length; i++)
				points[i].X = -points[i].X + dx;
		}
		public void FlipYTranslate(int dy)
		{
			if(points == null || points.Length == 0)
				return;
			for(int i = 0; i < points.Length; i++)
				points[i].Y = -points[i].Y + dy;
		}
		/// <summary>
		/// angle holds an absolute value, so only the difference is applied, about bounds: rotating
		/// to 30 and then to 45 turns the points by 15 more. The bounds are not recomputed.
		/// </summary>
		public void Rotate(float a)
		{
			if(points == null || points.Length == 0 || angle == a)
				return;
			MyMath.RotatePoints(bounds, ref points, a - angle);
			angle = a;
		}
		// automatically called when some state changes
		public void UpdateBounds()
		{
			try
			{
				// With fewer than two points, the bounds stay as they are. With more than two, the
				// box covers every point, including control points.
				if(points != null && points.Length > 1)
				{
					if(points.Length == 2)
					{
						float x = Math.Min(points[0].X, points[1].X);
						float y = Math.Min(points[0].Y, points[1].Y);
						float w = Math.Max(points[0].X, points[1].X) - x;
						float h = Math.Max(points[0].Y, points[1].Y) - y;
						bounds = new RectangleF(x, y, w, h);
					}
					else
					{
						GraphicsPath gp = new GraphicsPath();
						gp.AddPolygon(points);
						bounds = gp.GetBounds();
						gp.Dispose();
						gp = null;
					}
					// The size is kept at least 1, so the later divisions by bounds.Width and
					// Height in MoveResize and ScalePoints see a positive divisor after this runs.
					bounds.Width = Math.Max(1, bounds.Width);
					bounds.Height = Math.Max(1, bounds.Height);
					// For curves, each side grows by an eighth: a width of 80 moves X back by 10
					// and becomes 100.
					if(curve)
					{
						bounds.X -= bounds.Width / 8;
						bounds.Y -= bounds.Height / 8;
						bounds.Width *= 10 / 8f;
						bounds.Height *= 10 / 8f;
					}
				}
			}
			catch(Exception ex)
			{
				MyMessageBox.ErrorBoxDev(ex);
			}
		}
		public RectangleF Bounds
		{
			get {return bounds;}
		}
		public GraphicsPath GetGraphicsPath()
		{
			return GetGraphicsPath(points);
		}
		/// <summary>
		/// Takes its coordinates from the argument but its types from the field, so the argument
		/// must be parallel to types, for example the result of ScalePoints. Two points give one
		/// line, and three give a polyline that ignores types.
		/// </summary>
		public GraphicsPath GetGraphicsPath(PointF[] points)
		{
			GraphicsPath gp = new GraphicsPath();
			int i = 0;
			if(points.Length == 2)
			{
				gp.AddLine(points[0], points[1]);
				return gp;
			}
			if(points.Length == 3)
			{
				gp.AddLines(points);
				if(Closed)
					gp.CloseFigure();
				return gp;
			}
			
			while(i < points.Length)
			{
				if(IsPoint(i))
				{
					// A node followed by two control points starts a Bezier to the next node, or
					// to point 0 for the closing segment of a closed outline. On an open outline,
					// those trailing control points are skipped.
					if(i + 2 < points.Length && types[i + 1] == 0 && types[i + 2] == 0)
					{
						if(Closed && i == points.Length - 3)
							gp.AddBezier(points[i], points[i + 1], points[i + 2], points[0]);
						else if(i + 3 < points.Length)
							gp.AddBezier(points[i], points[i + 1], points[i + 2], points[i + 3]);
						i += 3;
					}
					else if(i + 1 < points.Length)
					{
						gp.AddLine(points[i], points[i + 1]);
						i += 1;
					}
					else
						i++;
				}
				else
					i++;
			}
			if(Closed)
				gp.CloseFigure();
			return gp;
		}
		#endregion
	}
}
