/*
 * Turns ints, bools, colors, points and rectangles into text fields joined by a separator, and
 * parses colors, points, point arrays and rectangles back. Larger Save variants call the next
 * smaller one and append SEPERATOR plus the next field, so fields appear in parameter order.
 * Colors, points and rectangles use commas inside one field, so text split on SEP can then be
 * split on commas. Point arrays are written as a count followed by that many points, the layout
 * StringToPointFArray reads. Parse errors in StringToPointFArray and StringToColor go to
 * MyMessageBox.ErrorBoxDev and are not thrown.
 */
using System;
using System.Drawing;
using System.Globalization;

namespace RenleZa
{
    public class FilterIO {
		public static char[] sep=new char[]{'|'};
		
		/// <summary>
		/// String form of the field separator used by every Save method. The char constructor
		/// rebuilds it from SEP, so Split reads back the same separator Save writes.
		/// </summary>
		public string SEPERATOR = "|";
		
		/// <summary>
		/// Must hold the same character as COLOR_SEP, because SaveColor1 writes with this string
		/// and StringToColor and IsColor split on the array. Both are static and not readonly, so a
		/// change affects every instance.
		/// </summary>
		public static string COLOR_SEPERATOR = ",";
		public static char[] COLOR_SEP = new char[]{','};
		
		/// <summary>
		/// Must match POINT_SEP, because SavePoint and SavePointF write with it and StringToPoint
		/// and StringToPointF split on the array. Both are shared by all instances.
		/// </summary>
		public static string POINT_SEPERATOR = ",";
		public static char[] POINT_SEP = new char[]{','};
		
		
		/// <summary>
		/// The initializer creates a new array for each instance, which is why the constructor can
		/// overwrite element 0 without touching other instances.
		/// </summary>
		public char[] SEP = new char[]{'|'};
		
		public FilterIO() {
		}
		
		/// <summary>
		/// Only this instance's SEP array is overwritten, because SEP is an instance field. The
		/// static sep is left as '|'.
		/// </summary>
		public FilterIO(char seperator) {
			// SEPERATOR is built from the same array, so both forms hold one identical character;
			// passing ';' gives SEPERATOR ";".
			SEP[0] = seperator;
			SEPERATOR = new String(SEP);
		}
		
		/// <summary>
		/// This splits on this instance's SEP array, which holds the separator passed to the
		/// constructor, or '|' if none was given.
		/// </summary>
		public String[] Split(String file) {
			// No split options are passed, so empty fields are kept; "3||" yields three elements,
			// the last two empty.
			return file.Split(SEP);
		}
		
		public String SaveInt1(int int1) {
			// Integers use current-culture formatting, the same as the string concatenations
			// below. SaveFloat1 uses invariant formatting instead.
			return int1.ToString();
		}
		public String SaveInt2(int int1, int int2) {
			// SaveInt2(3, 4) gives "3|4" with the default separator.
			return int1 + SEPERATOR + int2;
		}
		public String SaveInt3(int int1, int int2, int int3) {
			// Each SaveIntN reuses SaveInt(N-1): SaveInt3(1, 2, 3) is "1|2" + "|" + "3", giving
			// "1|2|3".
			return SaveInt2(int1, int2) + SEPERATOR + int3;
		}
		public String SaveInt4(int int1, int int2, int int3, int int4) {
			return SaveInt3(int1, int2, int3) + SEPERATOR + int4;
		}
		public String SaveInt5(int int1, int int2, int int3, int int4, int int5) {
			return SaveInt4(int1, int2, int3, int4) + SEPERATOR + int5;
		}
		public String SaveInt6(int int1, int int2, int int3, int int4, int int5, int int6) {
			return SaveInt5(int1, int2, int3, int4, int5) + SEPERATOR + int6;
		}
		public String SaveInt7(int int1, int int2, int int3, int int4, int int5, int int6, int int7) {
			return SaveInt6(int1, int2, int3, int4, int5, int6) + SEPERATOR + int7;
		}
		public String SaveInt8(int int1, int int2, int int3, int int4, int int5, int int6, int int7, int int8) {
			return SaveInt7(int1, int2, int3, int4, int5, int6, int7) + SEPERATOR + int8;
		}
		
		public String SaveFloat1(float float1, int decimals) {
			// Builds a fixed-point format string; decimals 2 gives "f2", so 1.5f is written as
			// "1.50".
			String decimalsString = "f"+decimals;
			// Invariant formatting always writes '.' as the decimal point, so the comma in
			// POINT_SEPERATOR cannot be confused with it, and StringToPointF parses the text the
			// same way.
			return float1.ToString(decimalsString, NumberFormatInfo.InvariantInfo);
		}
		public String SavePointF(PointF pointF, int decimals) {
			// Zero or negative decimals write integers instead; the casts truncate toward zero, so
			// (1.7, -2.7) becomes "1,-2".
			if (decimals > 0) {
				return SaveFloat1(pointF.X, decimals) + POINT_SEPERATOR + SaveFloat1(pointF.Y, decimals);
			} else {
				int x = (int)pointF.X;
				int y = (int)pointF.Y;
				return x + POINT_SEPERATOR + y;
			}
		}
		
		public String SavePointFArray(PointF[] points, int decimals) {
			// A null array is written like an empty one, as the single field "0".
			int length = points==null ? 0 : points.Length;
			String file = ""+length;
			for (int i=0;i<length;i++) {
				// Two points at decimals 1 give "2|1.0,2.0|3.5,4.0": the count first, then one
				// comma pair per field.
				file += SEPERATOR + SavePointF(points[i], decimals);
			}
			return file;
		}
		
		public String SavePoint(Point p) {
			int x = p.X;
			return x + POINT_SEPERATOR + p.Y;
		}
		public String SavePoint(int x, int y) {
			return x + POINT_SEPERATOR + y;
		}
		public String SavePointArray(Point[] points) {
			int length = points==null ? 0 : points.Length;
			String file = ""+length;
			for (int i=0;i<length;i++) {
				// Same count-then-items layout as SavePointFArray, but with integer coordinates.
				file += SEPERATOR + SavePoint(points[i]);
			}
			return file;
		}
		
		public Point StringToPoint(String point) {
			// A limit of 2 keeps any extra commas in the second part, which makes Int32.Parse
			// throw. A string with no comma makes points[1] throw. "1,2" gives Point(1, 2).
			String[] points = point.Split(POINT_SEP, 2);
			return new Point(
				Int32.Parse(points[0]),
				Int32.Parse(points[1]));
		}
		
		public PointF StringToPointF(String pointF) {
			// Invariant parsing matches the invariant output of SaveFloat1.
			String[] points = pointF.Split(POINT_SEP, 2);
			return new PointF(
				Single.Parse(points[0], NumberFormatInfo.InvariantInfo),
				Single.Parse(points[1], NumberFormatInfo.InvariantInfo));
		}
		
		public PointF[] StringToPointFArray(String file) {
			PointF[] points = null;
			// A null file throws inside the try and returns null. A failure after allocation
			// returns the partly filled array, with unread entries left as (0,0).
			try {
				String[] fileArray = Split(file);
				if (fileArray.Length==0) {
					return points;
				}
				int index = 0;
				
				//Get the length from the file
				int length = Int32.Parse(fileArray[index++]);
				
				// The array is sized from the stored count before the fields are read, so a count
				// larger than the fields present throws IndexOutOfRange partway through the loop.
				points = new PointF[length];
				//Add points
				for (int i=0;i<length;i++) {
					points[i] = StringToPointF(fileArray[index++]);
				}
			} catch (Exception e) {
				MyMessageBox.ErrorBoxDev(e);
			}
			return points;
		}
		
		public String SaveRectangleF(RectangleF rectangleF) {
			// Each component is truncated to int, so fractions are lost; integer text still parses
			// in StringToRectangleF because Single.Parse accepts it.
			return (int)rectangleF.X + POINT_SEPERATOR + (int)rectangleF.Y + POINT_SEPERATOR + (int)rectangleF.Width + POINT_SEPERATOR + (int)rectangleF.Height;
		}
		
		public static RectangleF StringToRectangleF(String rectangleF) {
			// Expects exactly the "x,y,w,h" layout written by SaveRectangleF; fewer than four
			// parts throws, and with a limit of 4 any extra commas stay in the last part.
			String[] points = rectangleF.Split(POINT_SEP, 4);
			return new RectangleF(
				Single.Parse(points[0], NumberFormatInfo.InvariantInfo),
				Single.Parse(points[1], NumberFormatInfo.InvariantInfo),
				Single.Parse(points[2], NumberFormatInfo.InvariantInfo),
				Single.Parse(points[3], NumberFormatInfo.InvariantInfo));
		}
		
		public String SaveBool1(bool bool1) {
			// bool.ToString gives "True" or "False".
			return bool1.ToString();
		}
		public String SaveBool2(bool bool1, bool bool2) {
			return bool1 + SEPERATOR + bool2;
		}
		public String SaveBool3(bool bool1, bool bool2, bool bool3) {
			return SaveBool2(bool1, bool2) + SEPERATOR + bool3;
		}
		public String SaveBool4(bool bool1, bool bool2, bool bool3, bool bool4) {
			return SaveBool3(bool1, bool2, bool3) + SEPERATOR + bool4;
		}
		public String SaveBool5(bool bool1, bool bool2, bool bool3, bool bool4, bool bool5) {
			return SaveBool4(bool1, bool2, bool3, bool4) + SEPERATOR + bool5;
		}
		
		public String SaveInt1Bool1(int int1, bool bool1) {
			return SaveInt1(int1) + SEPERATOR + SaveBool1(bool1);
		}
		public String SaveInt2Bool1(int int1, int int2, bool bool1) {
			return SaveInt2(int1, int2) + SEPERATOR + SaveBool1(bool1);
		}
		public String SaveInt3Bool1(int int1, int int2, int int3, bool bool1) {
			return SaveInt3(int1, int2, int3) + SEPERATOR + SaveBool1(bool1);
		}
		public String SaveInt4Bool1(int int1, int int2, int int3, int int4, bool bool1) {
			return SaveInt4(int1, int2, int3, int4) + SEPERATOR + SaveBool1(bool1);
		}
		
		public String SaveInt1Bool2(int int1, bool bool1, bool bool2) {
			return SaveInt1(int1) + SEPERATOR + SaveBool2(bool1, bool2);
		}
		public String SaveInt2Bool2(int int1, int int2, bool bool1, bool bool2) {
			return SaveInt2(int1, int2) + SEPERATOR + SaveBool2(bool1, bool2);
		}
		public String SaveInt3Bool2(int int1, int int2, int int3, bool bool1, bool bool2) {
			return SaveInt3(int1, int2, int3) + SEPERATOR + SaveBool2(bool1, bool2);
		}
		public String SaveInt4Bool2(int int1, int int2, int int3, int int4, bool bool1, bool bool2) {
			return SaveInt4(int1, int2, int3, int4) + SEPERATOR + SaveBool2(bool1, bool2);
		}
		
		public String SaveInt1Bool3(int int1, bool bool1, bool bool2, bool bool3) {
			// Written out in full rather than chained, but gives the same layout as the other
			// variants: the int, then three bools, all joined by SEPERATOR.
			return int1 + SEPERATOR + bool1 + SEPERATOR + bool2 + SEPERATOR + bool3;
		}
		
		public String SaveInt1Color1(int int1, Color color1) {
			// The color counts as one field even when it holds commas, because it is joined to
			// other fields with SEPERATOR, not with COLOR_SEPERATOR.
			return int1 + SEPERATOR + SaveColor1(color1);
		}
		public String SaveInt2Color1(int int1, int int2, Color color1) {
			return SaveInt2(int1, int2) + SEPERATOR + SaveColor1(color1);
		}
		public String SaveInt3Color1(int int1, int int2, int int3, Color color1) {
			return SaveInt3(int1, int2, int3) + SEPERATOR + SaveColor1(color1);
		}
		public String SaveInt4Color1(int int1, int int2, int int3, int int4, Color color1) {
			return SaveInt4(int1, int2, int3, int4) + SEPERATOR + SaveColor1(color1);
		}
		
		public String SaveInt1Color2(int int1, Color color1, Color color2) {
			return SaveInt1Color1(int1, color1) + SEPERATOR + SaveColor1(color2);
		}
		public String SaveInt1Color3(int int1, Color color1, Color color2, Color color3) {
			return SaveInt1Color2(int1, color1, color2) + SEPERATOR + SaveColor1(color3);
		}
		public String SaveInt1Color4(int int1, Color color1, Color color2, Color color3, Color color4) {
			return SaveInt1Color3(int1, color1, color2, color3) + SEPERATOR + SaveColor1(color4);
		}
		
		public String SaveInt2Color2(int int1, int int2, Color color1, Color color2) {
			return SaveInt2Color1(int1, int2, color1) + SEPERATOR + SaveColor1(color2);
		}
		public String SaveInt3Color2(int int1, int int2, int int3, Color color1, Color color2) {
			return SaveInt3Color1(int1, int2, int3, color1) + SEPERATOR + SaveColor1(color2);
		}
		public String SaveInt4Color2(int int1, int int2, int int3, int int4, Color color1, Color color2) {
			return SaveInt4Color1(int1, int2, int3, int4, color1) + SEPERATOR + SaveColor1(color2);
		}
		
		public String SaveInt1Bool1Color1(int int1, bool bool1, Color color1) {
			return SaveInt1Bool1(int1, bool1) + SEPERATOR + SaveColor1(color1);
		}
		public String SaveInt2Bool1Color1(int int1, int int2, bool bool1, Color color1) {
			return SaveInt2Bool1(int1, int2, bool1) + SEPERATOR + SaveColor1(color1);
		}
		public String SaveInt3Bool1Color1(int int1, int int2, int int3, bool bool1, Color color1) {
			return SaveInt3Bool1(int1, int2, int3, bool1) + SEPERATOR + SaveColor1(color1);
		}
		public String SaveInt4Bool1Color1(int int1, int int2, int int3, int int4, bool bool1, Color color1) {
			return SaveInt4Bool1(int1, int2, int3, int4, bool1) + SEPERATOR + SaveColor1(color1);
		}
		
		public String SaveInt1Bool1Color2(int int1, bool bool1, Color color1, Color color2) {
			return SaveInt1Bool1Color1(int1, bool1, color1) + SEPERATOR + SaveColor1(color2);
		}
		public String SaveInt2Bool1Color2(int int1, int int2, bool bool1, Color color1, Color color2) {
			return SaveInt2Bool1Color1(int1, int2, bool1, color1) + SEPERATOR + SaveColor1(color2);
		}
		public String SaveInt3Bool1Color2(int int1, int int2, int int3, bool bool1, Color color1, Color color2) {
			return SaveInt3Bool1Color1(int1, int2, int3, bool1, color1) + SEPERATOR + SaveColor1(color2);
		}
		public String SaveInt4Bool1Color2(int int1, int int2, int int3, int int4, bool bool1, Color color1, Color color2) {
			return SaveInt4Bool1Color1(int1, int2, int3, int4, bool1, color1) + SEPERATOR + SaveColor1(color2);
		}
		
		public String SaveInt1Bool2Color1(int int1, bool bool1, bool bool2, Color color1) {
			return SaveInt1Bool2(int1, bool1, bool2) + SEPERATOR + SaveColor1(color1);
		}
		public String SaveInt1Bool2Color2(int int1, bool bool1, bool bool2, Color color1, Color color2) {
			return SaveInt1Bool2(int1, bool1, bool2) + SEPERATOR + SaveColor2(color1, color2);
		}
		public String SaveInt2Bool2Color2(int int1, int int2, bool bool1, bool bool2, Color color1, Color color2) {
			return SaveInt2Bool2(int1, int2, bool1, bool2) + SEPERATOR + SaveColor2(color1, color2);
		}
		public String SaveInt3Bool2Color2(int int1, int int2, int int3, bool bool1, bool bool2, Color color1, Color color2) {
			return SaveInt3Bool2(int1, int2, int3, bool1, bool2) + SEPERATOR + SaveColor2(color1, color2);
		}
		public String SaveInt4Bool2Color2(int int1, int int2, int int3, int int4, bool bool1, bool bool2, Color color1, Color color2) {
			return SaveInt4Bool2(int1, int2, int3, int4, bool1, bool2) + SEPERATOR + SaveColor2(color1, color2);
		}
		
		public String SaveColor1(Color color1) {
			// Writes the shortest form: an opaque gray as one number, any other opaque color as
			// R,G,B, and anything translucent as A,R,G,B. For example, (A255,R128,G128,B128) gives
			// "128", (255,10,20,30) gives "10,20,30", and (128,10,20,30) gives "128,10,20,30".
			if (color1.A==255) {
				if (color1.R==color1.G && color1.R==color1.B) {
					return ""+color1.R;
				} else {
					return color1.R + COLOR_SEPERATOR + color1.G + COLOR_SEPERATOR + color1.B;
				}
			} else {
				return color1.A + COLOR_SEPERATOR + color1.R + COLOR_SEPERATOR + color1.G + COLOR_SEPERATOR + color1.B;
			}
		}
		public String SaveColor2(Color color1, Color color2) {
			// Each SaveColorN adds one more color field after SaveColor(N-1), so colors keep
			// parameter order.
			return SaveColor1(color1) + SEPERATOR + SaveColor1(color2);
		}
		public String SaveColor3(Color color1, Color color2, Color color3) {
			return SaveColor2(color1, color2) + SEPERATOR + SaveColor1(color3);
		}
		public String SaveColor4(Color color1, Color color2, Color color3, Color color4) {
			return SaveColor3(color1, color2, color3) + SEPERATOR + SaveColor1(color4);
		}
		public String SaveColor5(Color color1, Color color2, Color color3, Color color4, Color color5) {
			return SaveColor4(color1, color2, color3, color4) + SEPERATOR + SaveColor1(color5);
		}
		public String SaveColor6(Color color1, Color color2, Color color3, Color color4, Color color5, Color color6) {
			return SaveColor5(color1, color2, color3, color4, color5) + SEPERATOR + SaveColor1(color6);
		}
		public String SaveColor7(Color color1, Color color2, Color color3, Color color4, Color color5, Color color6, Color color7) {
			return SaveColor6(color1, color2, color3, color4, color5, color6) + SEPERATOR + SaveColor1(color7);
		}
		
		public static Color StringToColor(String color) {
			// Shortcut for the two gray strings that map to named colors, checked before any
			// parsing.
			if (color=="0") {
				return Color.Black;
			} else if (color=="255") {
				return Color.White;
			}
			try {
				String[] red_blue_green = color.Split(COLOR_SEP);
				// A single number rebuilds the opaque gray written by SaveColor1; FromArgb with
				// three arguments sets alpha to 255.
				if (red_blue_green.Length==1) {
					int r = Int32.Parse(red_blue_green[0]);
					return Color.FromArgb(r, r, r);
				} else if (red_blue_green.Length==3) {
					return Color.FromArgb(
						Int32.Parse(red_blue_green[0]),
						Int32.Parse(red_blue_green[1]),
						Int32.Parse(red_blue_green[2]));
				} else if (red_blue_green.Length==4) {
					// Four parts are read as A,R,G,B, the same order SaveColor1 writes them.
					return Color.FromArgb(
						Int32.Parse(red_blue_green[0]),
						Int32.Parse(red_blue_green[1]),
						Int32.Parse(red_blue_green[2]),
						Int32.Parse(red_blue_green[3]));
				}
			} catch (Exception e) {
				MyMessageBox.ErrorBoxDev(e);
			}
			// Reached for any other part count, such as 2, and after a caught error (a bad number,
			// a value outside 0–255 rejected by FromArgb, or a null string); every such case gives
			// white.
			return Color.White;
		}
		
		public static bool IsColor(String color) {
			String[] red_blue_green = color.Split(COLOR_SEP);
			// Counts only the comma parts and never parses them, so "128" returns false and
			// "a,b,c" returns true.
			if (red_blue_green.Length==3 || red_blue_green.Length==4) {
				return true;
			} else {
				return false;
			}
		}
	}
}
