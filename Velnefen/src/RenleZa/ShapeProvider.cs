/*
 * Turns a ShapeType into point lists and GraphicsPaths. GetUnitShape parses the enum name into a
 * family, a number and a variant, and builds the corners in the -1..1 box from a few generators
 * such as Poly, Star, Cross and Heart. GetShape maps those corners onto a rectangle, turns them
 * and can smooth them into a curve. GetGraphicsPath joins them as a polygon or as beziers, or
 * falls back to an ellipse or a rectangle for shapes without corners. A separate overload fits any
 * existing path, such as a clip-art item, into a rectangle, and every call builds new arrays and
 * paths.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text.RegularExpressions;

namespace RenleZa
{
	/// <summary>
	/// Outlines of the preset shapes. A shape is drawn in a box from -1 to 1 in both directions,
	/// then stretched onto the layout rectangle and turned about its centre. The family of a shape
	/// is read from its name: the number in a name such as Star7_2 or Kite12 picks the variant.
	/// </summary>
	public static class ShapeProvider
	{
		public static ShapeType IntToShapeType(int index)
		{
			// Clamps into 0 to the number of names minus 1: -3 gives the first shape, and a
			// too-large index gives the last.
			int max = Enum.GetNames(typeof(ShapeType)).Length - 1;
			return (ShapeType)Math.Max(0, Math.Min(max, index));
		}

		public static PointF[] GetShape(ShapeType shapeType, float x, float y, float width, float height, float angle, bool curve)
		{
			return GetShape(shapeType, new RectangleF(x, y, width, height), angle, curve);
		}

		/// <summary>
		/// The corner points of the shape in rect, turned by angle degrees; with curve a smooth
		/// closed curve through them. Null for ellipses and the drawing tools, which have no
		/// corners.
		/// </summary>
		public static PointF[] GetShape(ShapeType shapeType, RectangleF rect, float angle, bool curve)
		{
			PointF[] unit = GetUnitShape(shapeType);
			if (unit == null) return null;
			PointF[] points = new PointF[unit.Length];
			for (int i = 0; i < unit.Length; i++)
				points[i] = new PointF(rect.X + (unit[i].X + 1) * rect.Width / 2, rect.Y + (unit[i].Y + 1) * rect.Height / 2);
			if (angle != 0)
				MyMath.RotatePoints(rect, ref points, angle);
			if (curve && points.Length > 2)
			{
				using (GraphicsPath gp = new GraphicsPath())
				{
					// AddClosedCurve lays a smooth spline through the corners and Flatten turns it
					// into short lines, so the result has many more points than corners.
					gp.AddClosedCurve(points);
					gp.Flatten();
					points = gp.PathPoints;
				}
			}
			return points;
		}

		/// <summary>
		/// Point types of GetShape: 1 for a corner, 0 for a bezier control point.
		/// </summary>
		public static int[] GetTypes(ShapeType shapeType)
		{
			PointF[] unit = GetUnitShape(shapeType);
			// Shapes without corners give an empty array.
			int[] types = new int[unit == null ? 0 : unit.Length];
			bool bezier = shapeType.ToString().StartsWith("Bezier");
			for (int i = 0; i < types.Length; i++)
				types[i] = (!bezier || i % 3 == 0) ? 1 : 0;
			return types;
		}

		public static GraphicsPath GetGraphicsPath(ShapeType shapeType, RectangleF rect, float angle, bool curve)
		{
			PointF[] points = GetShape(shapeType, rect, angle, curve);
			// The Ring's inner circle runs the opposite way to the outer one, so under Winding the
			// hole keeps a winding number of 0 and stays unfilled.
			GraphicsPath gp = new GraphicsPath(FillMode.Winding);
			if (points != null)
			{
				if (shapeType.ToString().StartsWith("Bezier"))
				{
					List<PointF> list = new List<PointF>(points);
					// AddBeziers needs 3n + 1 points; repeating the first point turns the 12
					// BezierBlob points into 13, which makes four closed segments.
					list.Add(points[0]);
					gp.AddBeziers(list.ToArray());
				}
				else
					gp.AddPolygon(points);
			}
			else
			{
				// Ellipse-like names match by their prefix; every other shape without corners
				// becomes the rectangle itself.
				if (Regex.IsMatch(shapeType.ToString(), "^(Ellipse|ELLIPSE|Sphere|Circles|InsideCircles|AcentricCircles|JamesBond)")) gp.AddEllipse(rect);
				else gp.AddRectangle(rect);
				// These paths had no points to turn in GetShape, so they are rotated here about
				// the rectangle's centre.
				if (angle != 0)
				{
					using (Matrix m = new Matrix())
					{
						m.RotateAt(angle, MyMath.Center(rect));
						gp.Transform(m);
					}
				}
			}
			return gp;
		}

		public static GraphicsPath GetGraphicsPath(ShapeType shapeType, float x, float y, float width, float height, double angle, bool curve)
		{
			return GetGraphicsPath(shapeType, new RectangleF(x, y, width, height), (float)angle, curve);
		}

		/// <summary>
		/// A copy of gp fitted into the rectangle: centred and keeping its proportions, or filling
		/// the rectangle with stretch, mirrored by flipX / flipY and turned by angle degrees about
		/// the centre. Null for an empty path.
		/// </summary>
		public static GraphicsPath GetGraphicsPath(GraphicsPath gp, float x, float y, float width, float height, double angle = 0, bool flipX = false, bool flipY = false, bool stretch = false)
		{
			if (gp == null || gp.PointCount == 0) return null;
			// The input is cloned, so the clip art's own path stays as it is; the caller owns the
			// result.
			GraphicsPath path = (GraphicsPath)gp.Clone();
			RectangleF b = path.GetBounds();
			// A zero width or height keeps factor 1 on that axis. Example: bounds of 50 x 100 into
			// 200 x 200 give 4 and 2; without stretch both become 2, which gives a 100 x 200
			// shape.
			float sx = b.Width > 0 ? width / b.Width : 1, sy = b.Height > 0 ? height / b.Height : 1;
			if (!stretch)
				sx = sy = Math.Min(sx, sy);
			using (Matrix m = new Matrix())
			{
				// Matrix calls prepend, so points go through them last to first: the bounds'
				// centre moves to the origin, then the path is scaled and mirrored, then rotated,
				// then moved to the target's centre.
				m.Translate(x + width / 2, y + height / 2);
				m.Rotate((float)angle);
				m.Scale(flipX ? -sx : sx, flipY ? -sy : sy);
				m.Translate(-(b.X + b.Width / 2), -(b.Y + b.Height / 2));
				path.Transform(m);
			}
			return path;
		}

		/* ------------------------------------------------------------------ */

		private static PointF[] GetUnitShape(ShapeType shapeType)
		{
			string name = shapeType.ToString();
			// Lazy letters, then digits, then an optional _number, _Alternating or V<digits>H.
			// Star5_1 gives Star, 5 and variant 1, Kite12 gives Kite, 12 and the default variant
			// 1, and a name ending in _Alternating gives variant 3. A name that does not match
			// leaves the family empty, which falls to the default case.
			Match match = Regex.Match(name, @"^([A-Za-z]+?)(\d*)(?:_(\d+|Alternating)|V\d+H)?$");
			string family = match.Groups[1].Value;
			// Without digits n is 0, so a plain name such as Pentagon takes the base case of its
			// family.
			int n = match.Groups[2].Value.Length > 0 ? int.Parse(match.Groups[2].Value) : 0;
			string v = match.Groups[3].Value;
			int variant = v == "Alternating" ? 3 : (v.Length > 0 ? int.Parse(v) : 1);
			switch (family)
			{
				case "Rectangle": case "Square": case "Block": case "RECTANGLE": case "Random": case "Squares": case "InsideSquares": case "Banner":
					return family == "Banner" ? Poly(-1, -1, 1, -1, 0.7f, 0, 1, 1, -1, 1, -0.7f, 0) : Poly(-1, -1, 1, -1, 1, 1, -1, 1);
				case "RoundedRectangle":
					// The radius is 0.15 per unit of n; with no number it is 0, and all 28 points
					// sit on the corners, giving a plain rectangle.
					return RoundedRectangle(0.15f * n);
				case "Rhombus": case "Diamond": case "SharpDiamond":
					return Star(2, 1, family == "SharpDiamond" ? 0.3f : 0.7071f, 45);
				case "Parallelogram":
					return Poly(-0.5f, -1, 1, -1, 0.5f, 1, -1, 1);
				case "Triangle": case "TriangleTop":
					return Regular(3, 0);
				case "TriangleBottom": return Regular(3, 180);
				case "TriangleLeft": return Regular(3, 270);
				case "TriangleRight": return Regular(3, 90);
				case "RightTriangleBottom": return Poly(-1, -1, 1, 1, -1, 1);
				case "RightTriangleLeft": return Poly(-1, -1, 1, -1, -1, 1);
				case "RightTriangleRight": return Poly(1, -1, 1, 1, -1, 1);
				case "RightTriangleTop": return Poly(-1, -1, 1, -1, 1, 1);
				// Five sides plus n, so Pentagon gives 5.
				case "Pentagon": case "NSidedPolygon": case "NSidedShape": return Regular(5 + n, 0);
				case "Hexagon": return Regular(6, 0);
				// 22.5 degrees puts a flat side at the top instead of a corner.
				case "Octagon": return Regular(8, 22.5f);
				case "Star": case "NPointedStar":
					// Star5_1 has a variant and goes to the second call: 5 tips with notch radius
					// 0.5, while _2 gives 0.3 and _Alternating also shortens every second tip.
					// Without a variant, a name with no number is the five-pointed star with
					// notches at 0.38.
					if (v.Length == 0) return n == 0 ? Star(5, 1, 0.38f, 0) : Star(n + 3, 1, 0.5f, 0);
					return Star(n, 1, variant == 1 ? 0.5f : 0.3f, 0, variant == 3);
				case "Kite":
					// Kite12 gives 4 + 12 % 5 = 6 tips and a notch of 0.15 + 0.1 * (12 / 5 % 6) =
					// 0.35; Kite and Kite1 are the plain four-corner kite.
					return n <= 1 ? Poly(0, -1, 0.7f, -0.3f, 0, 1, -0.7f, -0.3f) : Star(4 + n % 5, 1, 0.15f + 0.1f * (n / 5 % 6), 0);
				case "KiteNexus":
					return Star(4 * Math.Max(1, n), 1, 0.2f, 45);
				case "Dart":
					return n <= 1 ? Poly(0, -1, 1, 1, 0, 0.3f, -1, 1) : Star(3 + n % 4, 1, 0.2f + 0.1f * (n / 4), 0);
				case "Cross": case "NPointedCross":
					// Cross1 gives arm 0.33 turned 45 degrees, an X, while Cross with no number
					// stays upright; from 2 up the arm is 0.1 + 0.06 n, and odd n are turned 45
					// degrees.
					return Cross(n <= 1 ? 0.33f : 0.1f + 0.06f * n, 45 * (n % 2));
				case "BlockCross":
					// BlockCross8 gives an arm of 1 / (8 / 4 + 2) = 0.25.
					return Cross(1f / (n > 0 ? n / 4 + 2 : 3), variant == 2 ? 45 : 0);
				case "XFactor": return Cross(0.33f, 45);
				case "Heart": case "SharpHeart": return Heart(family == "SharpHeart");
				// A spade is a heart mirrored top to bottom.
				case "Spades": case "SharpSpades": return Flip(Heart(family == "SharpSpades"));
				case "Club": case "SharpClub": return Club(family == "SharpClub" ? 8 : 24);
				// Opening in degrees: Pacman 40, n 2 gives 90, and all others 60.
				case "Pie": case "Pacman": return Pie(family == "Pacman" ? 40 : (n == 2 ? 90 : 60));
				case "SquarePie": return Poly(-1, -1, 1, -1, 1, 0, 0, 0, 0, 1, -1, 1);
				case "Ring": return Ring(n == 2 ? 0.75f : 0.5f);
				case "Spiral": case "Curl": return Spiral(2 + (n % 4), 0.12f + 0.02f * (n % 3));
				case "Crown": return Poly(-1, 1, -1, -0.6f, -0.5f, 0, 0, -1, 0.5f, 0, 1, -0.6f, 1, 1);
				case "Lightning": return Poly(-0.2f, -1, 0.6f, -1, 0.1f, -0.2f, 0.6f, -0.2f, -0.4f, 1, -0.1f, 0.1f, -0.6f, 0.1f);
				case "SandGlass": return Poly(-1, -1, 1, -1, 0.1f, 0, 1, 1, -1, 1, -0.1f, 0);
				case "Branch": return Poly(-0.1f, 1, -0.1f, -0.2f, -0.8f, -0.9f, -0.65f, -1, 0, -0.4f, 0.65f, -1, 0.8f, -0.9f, 0.1f, -0.2f, 0.1f, 1);
				case "Stripes": return Poly(-1, -1, -0.6f, -1, -0.6f, 1, -0.2f, 1, -0.2f, -1, 0.2f, -1, 0.2f, 1, 0.6f, 1, 0.6f, -1, 1, -1, 1, 1, -1, 1);
				case "ArrowRight": return Arrow(0);
				case "ArrowDown": return Arrow(90);
				case "ArrowLeft": return Arrow(180);
				case "ArrowUp": return Arrow(270);
				case "ArrowRightLeft": return Poly(-1, 0, -0.5f, -1, -0.5f, -0.4f, 0.5f, -0.4f, 0.5f, -1, 1, 0, 0.5f, 1, 0.5f, 0.4f, -0.5f, 0.4f, -0.5f, 1);
				case "ArrowUpDown": return Rotate(Poly(-1, 0, -0.5f, -1, -0.5f, -0.4f, 0.5f, -0.4f, 0.5f, -1, 1, 0, 0.5f, 1, 0.5f, 0.4f, -0.5f, 0.4f, -0.5f, 1), 90);
				case "ArrowQuad": return Star(4, 1, 0.3f, 0);
				case "ArrowNotched": return Poly(-1, -0.4f, 0.3f, -0.4f, 0.3f, -1, 1, 0, 0.3f, 1, 0.3f, 0.4f, -1, 0.4f, -0.7f, 0);
				case "ArrowPentagon": return Poly(-1, -1, 0.4f, -1, 1, 0, 0.4f, 1, -1, 1);
				case "ArrowChevron": return Poly(-1, -1, 0.4f, -1, 1, 0, 0.4f, 1, -1, 1, -0.4f, 0);
				case "Bezier": case "BezierA": case "BezierB":
					return BezierBlob(0.5523f + 0.1f * (n % 4) + (family == "BezierA" ? -0.2f : family == "BezierB" ? 0.2f : 0));
				// Shapes with no corner list return null; GetGraphicsPath then uses an ellipse or
				// the rectangle.
				case "Ellipse": case "ELLIPSE": case "Sphere": case "Circles": case "InsideCircles": case "AcentricCircles": case "JamesBond":
				default:
					return null;
			}
		}

		private static PointF[] Poly(params float[] xy)
		{
			// xy holds x, y pairs; the integer division drops an odd trailing value.
			PointF[] p = new PointF[xy.Length / 2];
			for (int i = 0; i < p.Length; i++)
				p[i] = new PointF(xy[2 * i], xy[2 * i + 1]);
			return p;
		}

		private static PointF[] Rotate(PointF[] points, float angle)
		{
			// PointF.Empty is the origin, the centre of the unit box, so the shape turns in place;
			// the array is changed through ref.
			MyMath.RotatePoints(PointF.Empty, ref points, angle);
			return points;
		}

		private static PointF[] Flip(PointF[] points)
		{
			// Changes the array in place; the callers shown pass freshly built arrays.
			for (int i = 0; i < points.Length; i++)
				points[i].Y = -points[i].Y;
			return points;
		}

		/// <summary>
		/// A regular polygon with a corner at the top, turned by angle degrees.
		/// </summary>
		private static PointF[] Regular(int sides, float angle)
		{
			// inner equal to outer means no notches, so the result has sides corners on the unit
			// circle.
			return Star(sides, 1, 1, angle);
		}

		/// <summary>
		/// A star of points tips; inner is the radius of the notches against the tips. With
		/// alternating every second tip is shorter.
		/// </summary>
		private static PointF[] Star(int points, float outer, float inner, float angle, bool alternating = false)
		{
			// Fewer than 2 tips is raised to 2.
			points = Math.Max(2, points);
			bool notches = inner != outer;
			PointF[] p = new PointF[notches ? 2 * points : points];
			for (int i = 0; i < p.Length; i++)
			{
				// The -90 degree start puts the first tip at the top, since y grows downward; with
				// notches there are 2 * points vertices, and the odd ones are the notches.
				double a = (angle - 90) * Math.PI / 180 + i * 2 * Math.PI / p.Length;
				// alternating shortens every second tip (i % 4 == 2) to the mean of outer and
				// inner.
				float r = (notches && i % 2 == 1) ? inner : (alternating && i % 4 == 2 ? (outer + inner) / 2 : outer);
				p[i] = new PointF((float)(r * Math.Cos(a)), (float)(r * Math.Sin(a)));
			}
			return p;
		}

		private static PointF[] Cross(float arm, float angle)
		{
			// Turned, the arm ends reach sqrt(1 + arm * arm); the cross is shrunk to stay in the box.
			float k = angle == 0 ? 1 : 1 / (float)Math.Sqrt(1 + arm * arm);
			// Twelve corners of a plus whose arms are 2 * arm wide, turned about the origin.
			return Rotate(Poly(-arm * k, -k, arm * k, -k, arm * k, -arm * k, k, -arm * k, k, arm * k, arm * k, arm * k, arm * k, k, -arm * k, k, -arm * k, arm * k, -k, arm * k, -k, -arm * k, -arm * k, -arm * k), angle);
		}

		private static PointF[] RoundedRectangle(float radius)
		{
			List<PointF> p = new List<PointF>();
			// The corner centres sit radius inside each corner, top-right first; each corner adds
			// 7 points over 90 degrees in 15-degree steps, 28 in all.
			float[] cx = { 1 - radius, 1 - radius, -1 + radius, -1 + radius }, cy = { -1 + radius, 1 - radius, 1 - radius, -1 + radius };
			for (int c = 0; c < 4; c++)
				for (int i = 0; i <= 6; i++)
				{
					double a = (c * 90 - 90 + i * 15) * Math.PI / 180;
					p.Add(new PointF(cx[c] + radius * (float)Math.Cos(a), cy[c] + radius * (float)Math.Sin(a)));
				}
			return p.ToArray();
		}

		private static PointF[] Heart(bool sharp)
		{
			PointF[] p = new PointF[sharp ? 24 : 60];
			for (int i = 0; i < p.Length; i++)
			{
				double t = i * 2 * Math.PI / p.Length;
				// A parametric heart: x runs from -16 to 16 and y from about -17 to 12. Dividing
				// by 16 and taking (y + 2.5) / 14.5 fits both into -1..1, and the minus puts the
				// lobes on top, since y grows downward.
				double x = 16 * Math.Pow(Math.Sin(t), 3);
				double y = 13 * Math.Cos(t) - 5 * Math.Cos(2 * t) - 2 * Math.Cos(3 * t) - Math.Cos(4 * t);
				p[i] = new PointF((float)(x / 16), (float)(-(y + 2.5) / 14.5));
			}
			return p;
		}

		/// <summary>
		/// Three lobes (top, lower left, lower right) on a short stem.
		/// </summary>
		private static PointF[] Club(int steps)
		{
			List<PointF> p = new List<PointF>();
			for (int i = 0; i < 3 * steps; i++)
			{
				double a = Math.PI / 2 + i * 2 * Math.PI / (3 * steps);
				// A three-lobed rose: the radius is 1 where 3(a + π/2) is a multiple of 2π (top,
				// lower right, lower left) and 0.1 between the lobes. The start angle π/2 is the
				// bottom notch.
				double r = 0.55 + 0.45 * Math.Cos(3 * (a + Math.PI / 2));
				p.Add(new PointF((float)(0.95 * r * Math.Cos(a)), (float)(0.95 * r * Math.Sin(a) - 0.05)));
				if (i == 0)
				{
					// The two stem corners come right after the first, bottom point, so the
					// outline dips down to the stem and back.
					p.Add(new PointF(0.3f, 1));
					p.Add(new PointF(-0.3f, 1));
				}
			}
			return p.ToArray();
		}

		private static PointF[] Pie(float openDegrees)
		{
			List<PointF> p = new List<PointF>();
			p.Add(PointF.Empty);
			// The arc runs from half the opening to 360 minus half, every 10 degrees, leaving a
			// mouth centred on the right; the 0.01 lets the last angle in despite float sums.
			// Pacman runs from 20 to 340.
			for (float a = openDegrees / 2; a <= 360 - openDegrees / 2 + 0.01f; a += 10)
				p.Add(new PointF((float)Math.Cos(a * Math.PI / 180), (float)Math.Sin(a * Math.PI / 180)));
			return p.ToArray();
		}

		private static PointF[] Ring(float inner)
		{
			PointF[] outer = Star(48, 1, 1, 0);
			// The outer circle with its first point repeated, then the inner circle in reverse, as
			// one polygon: 49 + 49 = 98 points.
			PointF[] p = new PointF[2 * outer.Length + 2];
			for (int i = 0; i <= outer.Length; i++)
			{
				PointF o = outer[i % outer.Length];
				p[i] = o;
				p[p.Length - 1 - i] = new PointF(o.X * inner, o.Y * inner);
			}
			return p;
		}

		/// <summary>
		/// A band that winds turns times outward from the centre.
		/// </summary>
		private static PointF[] Spiral(int turns, float band)
		{
			// 36 points per turn, one every 10 degrees. The outer edge grows from 0 to just under
			// 1, and the inner edge lies band lower, never below 0, traced back in reverse to
			// close the band.
			int steps = turns * 36;
			PointF[] p = new PointF[2 * steps];
			for (int i = 0; i < steps; i++)
			{
				double a = i * 2 * Math.PI / 36;
				float r = (float)i / steps;
				float r2 = Math.Max(0, r - band);
				p[i] = new PointF(r * (float)Math.Cos(a), r * (float)Math.Sin(a));
				p[2 * steps - 1 - i] = new PointF(r2 * (float)Math.Cos(a), r2 * (float)Math.Sin(a));
			}
			return p;
		}

		private static PointF[] Arrow(float angle)
		{
			// A right-pointing arrow turned about the centre: 90 points it down, 270 up.
			return Rotate(Poly(-1, -0.4f, 0.2f, -0.4f, 0.2f, -1, 1, 0, 0.2f, 1, 0.2f, 0.4f, -1, 0.4f), angle);
		}

		/// <summary>
		/// Four cubic beziers through the middles of the sides: corner, control, control, ...
		/// k = 0.5523 gives a circle.
		/// </summary>
		private static PointF[] BezierBlob(float k)
		{
			// Starts at the top middle and runs clockwise on screen through the right, bottom and
			// left middles.
			return Poly(0, -1, k, -1, 1, -k, 1, 0, 1, k, k, 1, 0, 1, -k, 1, -1, k, -1, 0, -1, -k, -k, -1);
		}
	}
}
