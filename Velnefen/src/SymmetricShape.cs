/*
 * Builds regular and editable radial outlines (polygon, star, cross and three free-handle kinds)
 * around a centre and radius, and keeps them as a point array. Each outline is one pattern of
 * handles repeated Count times, each copy turned by 360/Count degrees. Every change to count,
 * rotation, position or size rebuilds the cached points through GetPoints. SetPoint changes only
 * the radius factors and angles of the handles, and SymmetricShapeIO saves or loads every one of
 * these values to XML.
 */
using System;
using System.Drawing;
using System.Xml;
using RenleZa;

namespace Velnefen
{
	public class SymmetricShape
	{
		/// <summary>
		/// Selects which branch of GetPoints runs and how many points each repetition produces.
		/// </summary>
		public ShapeType					shapeType;

		/// <summary>
		/// Number of repetitions; the constructor divides by it with integer division, so it must
		/// not be zero there.
		/// </summary>
		private int							count;
		/// <summary>
		/// When set, the radius is stored at 80% of the half-size of the rectangle and Bounds
		/// enlarges it back.
		/// </summary>
		private bool						curve;
		public PointF						pcenter;
		/// <summary>
		/// Outer radius in pixels; the f factors below scale it for each handle.
		/// </summary>
		private float						r;
		/// <summary>
		/// Base offset in radians (270 degrees), added to every angle so that angle 0 starts
		/// straight above the centre on a y-down surface.
		/// </summary>
		private double						angle0 = 270.0 * Math.PI / 180.0;
		/// <summary>
		/// User rotation in degrees; angle2 to angle10 are also in degrees and already include it.
		/// </summary>
		private double						angle1;
		/// <summary>
		/// Cached result of GetPoints for pcenter and r, used by IsPoint for hit tests.
		/// </summary>
		public PointF[]						points;

		/// <summary>
		/// Inner radius of the star as a fraction of r.
		/// </summary>
		private double						fs;

		/// <summary>
		/// Inner radius of the cross as a fraction of r.
		/// </summary>
		private double						fc;

		/// <summary>
		/// Radius fractions and angles of the two handles of NSidedShape1; the next groups do the
		/// same for the three handles of NSidedShape2 and the four of NSidedShape3.
		/// </summary>
		private double						f11;
		private double						f12;
		private double						angle2;
		private double						angle3;

		private double						f21;
		private double						f22;
		private double						f23;
		private double						angle4;
		private double						angle5;
		private double						angle6;

		private double						f31;
		private double						f32;
		private double						f33;
		private double						f34;
		private double						angle7;
		private double						angle8;
		private double						angle9;
		private double						angle10;

		#region Initializing

		public int Count
		{
			get { return count; }
			// Rebuilds points at once, so a new count changes the array length (for example 2 *
			// count for a star).
			set 
			{ 
				count = value;
				points = GetPoints(pcenter, r);
			}
		}

		public double Angle
		{
			get { return angle1; }
			// Moves every handle angle by the same difference so the whole shape turns rigidly.
			// Example: going from 0 to 30 adds 30 to angle2..angle10.
			set 
			{
				double d = value - angle1;
				angle2 += d;
				angle3 += d;
				angle4 += d;
				angle5 += d;
				angle6 += d;
				angle7 += d;
				angle8 += d;
				angle9 += d;
				angle10 += d;
				angle1 = value;
				points = GetPoints(pcenter, r);
			}
		}

		public bool Curve
		{
			get { return curve; }
			// Stores only the flag; r and points stay as they are until MoveResize or ScalePoints
			// works out the radius again.
			set { curve = value; }
		}

		public SymmetricShape Clone()
		{
			return new SymmetricShape(this);
		}

		/// <summary>
		/// Copies every value and then rebuilds points, so the copy does not share its array with
		/// the source.
		/// </summary>
		public SymmetricShape(SymmetricShape symmetricShape)
		{
			shapeType = symmetricShape.shapeType;
			count = symmetricShape.Count;
			curve = symmetricShape.Curve;
			pcenter = symmetricShape.pcenter;
			r = symmetricShape.r;
			angle0 = symmetricShape.angle0;
			angle1 = symmetricShape.angle1;

			fs = symmetricShape.fs;

			fc = symmetricShape.fc;

			f11 = symmetricShape.f11;
			f12 = symmetricShape.f12;
			angle2 = symmetricShape.angle2;
			angle3 = symmetricShape.angle3;

			f21 = symmetricShape.f21;
			f22 = symmetricShape.f22;
			f23 = symmetricShape.f23;
			angle4 = symmetricShape.angle4;
			angle5 = symmetricShape.angle5;
			angle6 = symmetricShape.angle6;

			f31 = symmetricShape.f31;
			f32 = symmetricShape.f32;
			f33 = symmetricShape.f33;
			f34 = symmetricShape.f34;
			angle7 = symmetricShape.angle7;
			angle8 = symmetricShape.angle8;
			angle9 = symmetricShape.angle9;
			angle10 = symmetricShape.angle10;

			points = GetPoints(pcenter, r);
		}

		private static bool PointsEqual(PointF[] p1, PointF[] p2)
		{
			// Also true when both arrays are null.
			if (p1 == p2) return true;
			if (p1 == null || p2 == null || p1.Length != p2.Length) return false;
			for (int i = 0; i < p1.Length; i++)
			{
				if (!p1[i].Equals(p2[i])) return false;
			}
			return true;
		}

		/// <summary>
		/// Compares every field with exact floating-point equality, so shapes reached by different
		/// edit paths can differ by rounding.
		/// </summary>
		public bool Equals(SymmetricShape aSymmetricShape)
		{
			try
			{
				if (aSymmetricShape == null) return false;
				if (shapeType != aSymmetricShape.shapeType) return false;

				if (count != aSymmetricShape.count) return false;
				if (curve != aSymmetricShape.curve) return false;
				if (!pcenter.Equals(aSymmetricShape.pcenter)) return false;
				if (r != aSymmetricShape.r) return false;
				if (angle0 != aSymmetricShape.angle0) return false;
				if (angle1 != aSymmetricShape.angle1) return false;
				if (!PointsEqual(points, aSymmetricShape.points)) return false;

				if (fs != aSymmetricShape.fs) return false;

				if (fc != aSymmetricShape.fc) return false;

				if (f11 != aSymmetricShape.f11) return false;
				if (f12 != aSymmetricShape.f12) return false;
				if (angle2 != aSymmetricShape.angle2) return false;
				if (angle3 != aSymmetricShape.angle3) return false;

				if (f21 != aSymmetricShape.f21) return false;
				if (f22 != aSymmetricShape.f22) return false;
				if (f23 != aSymmetricShape.f23) return false;
				if (angle4 != aSymmetricShape.angle4) return false;
				if (angle5 != aSymmetricShape.angle5) return false;
				if (angle6 != aSymmetricShape.angle6) return false;

				if (f31 != aSymmetricShape.f31) return false;
				if (f32 != aSymmetricShape.f32) return false;
				if (f33 != aSymmetricShape.f33) return false;
				if (f34 != aSymmetricShape.f34) return false;
				if (angle7 != aSymmetricShape.angle7) return false;
				if (angle8 != aSymmetricShape.angle8) return false;
				if (angle9 != aSymmetricShape.angle9) return false;
				if (angle10 != aSymmetricShape.angle10) return false;

				return true;
			}
#pragma warning disable 0168
			catch (Exception e)
#pragma warning restore 0168
			{
				MyMessageBox.ErrorBoxDev(e);
			}
			return false;
		}

		/// <summary>
		/// Reads or writes through one code path: each XML helper gets the field by ref and either
		/// stores it or replaces it with the saved value, or with the given default if the value is
		/// missing. On save a new element named name is created; on load xmlNode itself is read.
		/// </summary>
		public XmlElement SymmetricShapeIO(bool save, XmlDocument xmlDoc, XmlNode xmlNode, string name)
		{
			XmlElement xmlElement = null;
			try
			{
				if (save)
				{
					xmlElement = (XmlElement) xmlDoc.CreateElement(string.Empty, name, string.Empty);
				}
				else
				{
					xmlElement = (XmlElement) xmlNode;
				}

				{
					string dummy = Enum.GetName(typeof(ShapeType), shapeType);
					XML.SetString(save, xmlDoc, xmlElement, "ShapeType", ref dummy, "NSidedPolygon");
					if (!save)
					{
						// Case-insensitive parse; a name that is not in ShapeType throws and lands
						// in the catch below.
						shapeType = (ShapeType) Enum.Parse(typeof(ShapeType), dummy, true);
					}
				}
				XML.SetInt(save, xmlDoc, xmlElement, "Count", ref count, 5);
				XML.SetBool(save, xmlDoc, xmlElement, "Curve", ref curve, false);
				XML.SetPointF(save, xmlDoc, xmlElement, "Center", ref pcenter, new PointF(100, 100));
				XML.SetFloat(save, xmlDoc, xmlElement, "R", ref r, 20);
				XML.SetDouble(save, xmlDoc, xmlElement, "Angle0", ref angle0, 0);
				XML.SetDouble(save, xmlDoc, xmlElement, "Angle1", ref angle1, 0);

				XML.SetDouble(save, xmlDoc, xmlElement, "Fs", ref fs, 0);

				XML.SetDouble(save, xmlDoc, xmlElement, "Fc", ref fc, 0);

				XML.SetDouble(save, xmlDoc, xmlElement, "F11", ref f11, 0);
				XML.SetDouble(save, xmlDoc, xmlElement, "F12", ref f12, 0);
				XML.SetDouble(save, xmlDoc, xmlElement, "Angle2", ref angle2, 0);
				XML.SetDouble(save, xmlDoc, xmlElement, "Angle3", ref angle3, 0);

				XML.SetDouble(save, xmlDoc, xmlElement, "F21", ref f21, 0);
				XML.SetDouble(save, xmlDoc, xmlElement, "F22", ref f22, 0);
				XML.SetDouble(save, xmlDoc, xmlElement, "F23", ref f23, 0);
				XML.SetDouble(save, xmlDoc, xmlElement, "Angle4", ref angle4, 0);
				XML.SetDouble(save, xmlDoc, xmlElement, "Angle5", ref angle5, 0);
				XML.SetDouble(save, xmlDoc, xmlElement, "Angle6", ref angle6, 0);

				XML.SetDouble(save, xmlDoc, xmlElement, "F31", ref f31, 0);
				XML.SetDouble(save, xmlDoc, xmlElement, "F32", ref f32, 0);
				XML.SetDouble(save, xmlDoc, xmlElement, "F33", ref f33, 0);
				XML.SetDouble(save, xmlDoc, xmlElement, "F34", ref f34, 0);
				XML.SetDouble(save, xmlDoc, xmlElement, "Angle7", ref angle7, 0);
				XML.SetDouble(save, xmlDoc, xmlElement, "Angle8", ref angle8, 0);
				XML.SetDouble(save, xmlDoc, xmlElement, "Angle9", ref angle9, 0);
				XML.SetDouble(save, xmlDoc, xmlElement, "Angle10", ref angle10, 0);
			
				if (!save)
				{
					// The cached points are not stored in the XML, so they are rebuilt from the
					// loaded values.
					points = GetPoints(pcenter, r);
			
				}
			}
#pragma warning disable 0168
			catch (Exception e)
#pragma warning restore 0168
			{
				MyMessageBox.ErrorBoxDev(e);
			}
			return xmlElement;
		}

		/// <summary>
		/// Places the shape in rect and spreads the handles of the free-handle kinds around angle
		/// a. Because 180 / count and 60 / count are integer divisions, count 5 gives angle5 = a +
		/// 21, angle6 = a + 51, angle7 = a - 17 and angle10 = a + 17, while count 7 uses 25 instead
		/// of 25.7.
		/// </summary>
		public SymmetricShape(ShapeType type, int sideCount, RectangleF rect, double a, bool c)
		{
			shapeType = type;
			count = sideCount;
			curve = c;
			angle1 = a;
			angle2 = angle1;
			angle3 = angle1;
			angle4 = angle1;
			angle5 = angle1 + 180 / count - 15;
			angle6 = angle1 + 180 / count + 15;
			angle7 = angle1 - 60 / count - 5;
			angle8 = angle1 - 60 / count;
			angle9 = angle1 + 60 / count;
			angle10 = angle1 + 60 / count + 5;
			pcenter = new PointF(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);
			// Uses half of the smaller side, never less than 2.
			r = Math.Max(2, Math.Min(rect.Width / 2, rect.Height / 2));

			if (curve)
			{
				// Example: a 100-wide rect gives r 50, curved r 40; Bounds then grows the 80-wide
				// box by 10/8 back to 100.
				r = r * 8 / 10;
			}
			fs = fc = 0.6;
			f11 = 1.0; f12 = 0.5;
			f21 = 1.0; f22 = f23 = 0.6;
			f32 = f33 = 1.0; f31 = f34 = 0.8;
			points = GetPoints(pcenter, r);
		}
#endregion
		#region Editing

		public void MoveResize(RectangleF rect)
		{
			pcenter = new PointF(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);
			// Same sizing as the constructor, but the smallest radius here is 1.
			r = Math.Max(1, Math.Min(rect.Width / 2, rect.Height / 2));
			if (curve)
			{
				r = r * 8 / 10;
			}

			points = GetPoints(pcenter, r);
		}

		/// <summary>
		/// Works out the outline for another rectangle without changing this shape; returns null
		/// when the rectangle has no width or height.
		/// </summary>
		public PointF[] ScalePoints(RectangleF rect)
		{
			if (rect.Width == 0 || rect.Height == 0)
			{
				return null;
			}

			PointF cc = new PointF(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);
			float rr = Math.Max(1, Math.Min(rect.Width / 2, rect.Height / 2));
			if (curve)
			{
				rr = rr * 8 / 10;
			}
			return GetPoints(cc, rr);
		}

		#endregion
		#region Drawing

		/// <summary>
		/// Gives every point a polar position around pc, each row turned by d = 2π / count. The
		/// polygon has count points on the circle. The star has 2 * count points, with an inner
		/// point at fs * radius and an outer point half a step further.
		/// </summary>
		public PointF[] GetPoints(PointF pc, float radius)
		{			
			PointF[] pf;
			double a = angle1 * Math.PI / 180.0 + angle0;
			double d = (360 * Math.PI / 180.0) / count;
			
			if (shapeType == ShapeType.NSidedPolygon)
			{
				pf = new PointF[count];
				for (int i = 0; i < count; i++)
				{
					pf[i] = new PointF((float) (pc.X + radius * Math.Cos(a)), (float) (pc.Y + radius * Math.Sin(a)));
					a += d;
				}
			}
			else if (shapeType == ShapeType.NPointedStar) {
				pf = new PointF[2 * count];
				double r = fs * radius;
				double x = d / 2;
				for (int i = 0; i < count; i++)
				{
					pf[2 * i] = new PointF((float) (pc.X + r * Math.Cos(a)), (float) (pc.Y + r * Math.Sin(a)));
					pf[2 * i + 1] = new PointF((float) (pc.X + radius * Math.Cos(a + x)), (float) (pc.Y + radius * Math.Sin(a + x)));
					a += d;
				}
			}
			else if (shapeType == ShapeType.NPointedCross) {
				pf = new PointF[3 * count];
				double rs = fc * radius;
				// x puts the arm at the middle between two inner points. y makes the arm edges
				// parallel: the inner points lie rs * sin(π/count) from the arm axis, and an outer
				// point at angle ±y lies radius * sin(y) from it, so the two distances match.
				double x = d / 2, y = Math.Asin(rs / radius * Math.Sin(Math.PI / count));
				for (int i = 0; i < count; i++)
				{
					pf[3 * i] = new PointF((float) (pc.X + rs * Math.Cos(a)), (float) (pc.Y + rs * Math.Sin(a)));
					pf[3 * i + 1] = new PointF(pc.X + radius * (float) Math.Cos(a + x - y), pc.Y + radius * (float) Math.Sin(a + x - y));
					pf[3 * i + 2] = new PointF(pc.X + radius * (float) Math.Cos(a + x + y), pc.Y + radius * (float) Math.Sin(a + x + y));					
					a += d;
				}
			}
			else if (shapeType == ShapeType.NSidedShape1)
			{
				pf = new PointF[2 * count];
				double r1 = f11 * radius, r2 = f12 * radius;
				// Handle angles are stored in degrees and turned into radians here with the same
				// angle0 offset.
				double aa = angle2 * Math.PI / 180.0 + angle0;
				double bb = angle3 * Math.PI / 180.0 + angle0;
				for (int i = 0; i < count; i++)
				{
					pf[2 * i] = new PointF((float) (pc.X + r1 * Math.Cos(aa)), (float) (pc.Y + r1 * Math.Sin(aa)));
					pf[2 * i + 1] = new PointF((float) (pc.X + r2 * Math.Cos(bb)), (float) (pc.Y + r2 * Math.Sin(bb)));
					aa += d;
					bb += d;
				}
			}
			else if (shapeType == ShapeType.NSidedShape2)
			{
				pf = new PointF[3 * count];
				double r1 = f21 * radius, r2 = f22 * radius, r3 = f23 * radius;
				double aa = angle4 * Math.PI / 180.0 + angle0;
				double bb = angle5 * Math.PI / 180.0 + angle0;
				double cc = angle6 * Math.PI / 180.0 + angle0;
				for (int i = 0; i < count; i++)
				{
					pf[3 * i] = new PointF((float) (pc.X + r1 * Math.Cos(aa)), (float) (pc.Y + r1 * Math.Sin(aa)));
					pf[3 * i + 1] = new PointF((float) (pc.X + r2 * Math.Cos(bb)), (float) (pc.Y + r2 * Math.Sin(bb)));
					pf[3 * i + 2] = new PointF((float) (pc.X + r3 * Math.Cos(cc)), (float) (pc.Y + r3 * Math.Sin(cc)));
					aa += d;
					bb += d;
					cc += d;
				}
			}
			else
			{
				// Covers NSidedShape3 and any other ShapeType value, with four handles per
				// repetition.
				pf = new PointF[4 * count];
				double r1 = f31 * radius, r2 = f32 * radius, r3 = f33 * radius, r4 = f34 * radius;
				double aa = angle7 * Math.PI / 180.0 + angle0;
				double bb = angle8 * Math.PI / 180.0 + angle0;
				double cc = angle9 * Math.PI / 180.0 + angle0;
				double dd = angle10 * Math.PI / 180.0 + angle0;
				for (int i = 0; i < count; i++)
				{
					pf[4 * i] = new PointF((float) (pc.X + r1 * Math.Cos(aa)), (float) (pc.Y + r1 * Math.Sin(aa)));
					pf[4 * i + 1] = new PointF((float) (pc.X + r2 * Math.Cos(bb)), (float) (pc.Y + r2 * Math.Sin(bb)));
					pf[4 * i + 2] = new PointF((float) (pc.X + r3 * Math.Cos(cc)), (float) (pc.Y + r3 * Math.Sin(cc)));
					pf[4 * i + 3] = new PointF((float) (pc.X + r4 * Math.Cos(dd)), (float) (pc.Y + r4 * Math.Sin(dd)));
					aa += d;
					bb += d;
					cc += d;
					dd += d;
				}
			}

			return (pf);
		}

		#endregion

		#region Point

		public RectangleF Bounds
		{
			get
			{
				// The square around the circle of radius r, grown by 1/8 on each side for curved
				// shapes to undo the 80% radius.
				RectangleF rect = new RectangleF(pcenter.X - r, pcenter.Y - r, 2 * r, 2 * r);
				if (curve)
				{
					rect.X = rect.X - rect.Width / 8;
					rect.Y = rect.Y - rect.Height / 8;
					rect.Width = rect.Width * 10 / 8;
					rect.Height = rect.Height * 10 / 8;
				}
				return rect;
			}
		}

		public bool IsPoint(PointF point, int index, int d)
		{
			return (IsPoint(point.X, point.Y, index, d));
		}
		
		/// <summary>
		/// Tests a square of half-width d around the point, with the edges excluded; index must lie
		/// within points.
		/// </summary>
		public bool IsPoint(float px, float py, int index, int d)
		{
			if (points == null || points.Length == 0)
			{
				return false;
			}
			PointF p = points[index];
			return (px > p.X - d && px < p.X + d && py > p.Y - d && py < p.Y + d);
		}

		public void SetPoint(PointF p, int index)
		{
			SetPoint(p.X, p.Y, index);
		}

		/// <summary>
		/// Turns a dragged position into the radius fraction and the angle of one handle. Polygons
		/// ignore it. Points is not rebuilt here; it changes on the next Count, Angle or MoveResize
		/// call.
		/// </summary>
		public void SetPoint(float x, float y, int index)
		{
			if (shapeType == ShapeType.NSidedPolygon) return;

			// The distance is clamped to between 1 and r, so rr stays in (0, 1].
			double r = Math.Max(1, Math.Min(this.r, (float) Math.Sqrt((x - pcenter.X) * (x - pcenter.X) + (y - pcenter.Y) * (y - pcenter.Y) )));
			double rr = r / this.r;
			// Measured from angle0 and given in degrees. Example: a point straight above the
			// centre gives atan2 = -90°, and minus 270° gives -360°, which matches angle 0.
			double a = (Math.Atan2(y - pcenter.Y, x - pcenter.X) - angle0) * 180.0 / Math.PI;

			if (shapeType == ShapeType.NPointedStar && index == 1)
			{
				// Only the radius is used for the star and the cross; the dragged angle is
				// ignored.
				fs = rr;
			}
			else if (shapeType == ShapeType.NPointedCross && index == 1)
			{
				fc = rr;
			}
			else if (shapeType == ShapeType.NSidedShape1)
			{
				// Handle indices start at 1; index 0 or a larger index changes nothing.
				if (index == 1)
				{
					f11 = rr;
					angle2 = a;
				}
				if (index == 2)
				{
					f12 = rr;
					angle3 = a;
				}
			}
			else if (shapeType == ShapeType.NSidedShape2)
			{
				if (index == 1)
				{
					f21 = rr;
					angle4 = a;
				}
				if (index == 2)
				{
					f22 = rr;
					angle5 = a;
				}
				if (index == 3)
				{
					f23 = rr;
					angle6 = a;
				}
			}
			else if (shapeType == ShapeType.NSidedShape3)
			{
				if (index == 1)
				{
					f31 = rr;
					angle7 = a;
				}
				if (index == 2)
				{
					f32 = rr;
					angle8 = a;
				}
				if (index == 3)
				{
					f33 = rr;
					angle9 = a;
				}
				if (index == 4)
				{
					f34 = rr;
					angle10 = a;
				}
			}
		}
		#endregion
	}
}
