/*
 * Adjusts an image's colors through per-channel curves, either on the red, green and blue bytes or
 * on hue, saturation and brightness. Control points come from SetControlPoints or are restored by
 * Open. Apply turns the set for the current mode into lookup tables with SplineInterpolator, then
 * maps each pixel through those tables for the channels whose mask flag is set. The mode decides
 * which mask, control-point set and curve flag the other members read, so changing
 * ColorTransferMode switches all of them at once. Save and Open share one token order, and Clone
 * relies on it to copy the settings.
 */
#region Using directives

using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections.Generic;
using ColorSpace;
using Velnefen;

#endregion

namespace RenleZa
{
	public class Curves : Filter
	{
		#region MEMBERS

		private ColorTransferMode colorTransferMode;
		
		/// <summary>
		/// Per-channel enable flags: index 0, 1 and 2 mean red, green and blue here, and hue,
		/// saturation and brightness in hsbmask.
		/// </summary>
		private bool[] rgbmask= new bool[3];
		private bool[] hsbmask = new bool[3];
		/// <summary>
		/// Apply rebuilds these lookup tables from the control points on every call and then reads
		/// them per pixel.
		/// </summary>
		private RGBCurve rgbCurve = new RGBCurve();
		private HSBCurve hsbCurve = new HSBCurve();
		/// <summary>
		/// One curve flag per mode, passed to SplineInterpolator and indexed by the mode's integer
		/// value.
		/// </summary>
		private bool[] curve = new bool[2];
		/// <summary>
		/// One sorted key-to-value list per channel. Apply reads the first three lists of the set
		/// for the current mode, and a null set makes Apply return an unchanged copy.
		/// </summary>
		public SortedList<int, int>[] controlPointsRgb;
		public SortedList<int, int>[] controlPointsHsb;
		#endregion
		
		#region CONSTRUCTORS
		
		public Curves()
		{
			Init();
		}
		
		#endregion

		#region ADJUSTMENT METHODS

		public override void Init()
		{
			effectType = EffectType.Curves;
			info.previewSingle = true;
			colorTransferMode = ColorTransferMode.RGB;
			rgbmask[0] = true;
			rgbmask[1] = true;
			rgbmask[2] = true;
			hsbmask[0] = true;
			hsbmask[1] = true;
			hsbmask[2] = true;
			curve[0] = true;
			curve[1] = true;
		}

		public void SetControlPoints(SortedList<int, int>[] controlPointsRgb, SortedList<int, int>[] controlPointsHsb)
		{
			this.controlPointsRgb = controlPointsRgb;
			this.controlPointsHsb = controlPointsHsb;
		}

		/// <summary>
		/// Selects the control-point set for the current mode; any other mode yields null.
		/// </summary>
		private SortedList<int, int>[] ControlPoints 
		{
			get{
				return ColorTransferMode ==  ColorTransferMode.RGB ? 
						controlPointsRgb : 
						ColorTransferMode == ColorTransferMode.HSB ? 
							controlPointsHsb : null;}
		}
		
		public ColorTransferMode ColorTransferMode
		{
			get { return colorTransferMode; }
			set { colorTransferMode = value; }
		}

		/// <summary>
		/// Only the current mode's mask is changed; an index of 3 or more is ignored.
		/// </summary>
		public void SetSelected(int channel, bool val)
		{
			if (colorTransferMode == ColorTransferMode.RGB)
			{
				if (channel < rgbmask.Length)
				{
					rgbmask[channel] = val;
				}
			}
			else if (colorTransferMode == ColorTransferMode.HSB)
			{
				if (channel < hsbmask.Length)
				{
					hsbmask[channel] = val;
				}
			}
		}

		/// <summary>
		/// Returns false for an index of 3 or more, or for a mode other than RGB or HSB.
		/// </summary>
		public bool GetSelected(int channel)
		{
			if (colorTransferMode == ColorTransferMode.RGB)
			{
				if (channel < rgbmask.Length)
				{
					return rgbmask[channel];
				}
			}
			else if (colorTransferMode == ColorTransferMode.HSB)
			{
				if (channel < hsbmask.Length)
				{
					return hsbmask[channel];
				}
			}
			return false;
		}
		
		public bool Curve
		{
			get
			{
				return curve[(int)colorTransferMode];
			}
			set
			{
				curve[(int)colorTransferMode] = value;
			}
		}

		/// <summary>
		/// Copies by round-tripping through Save and Open, so control points are copied only when
		/// Save writes them.
		/// </summary>
		public override IFilter Clone()
		{
			Curves newImageAdjusment = new Curves();
			string s = Save();
			newImageAdjusment.Open(s);
			return newImageAdjusment;
		}
		
		/// <summary>
		/// Reads tokens in the order Save writes them: the mode, the RGB mask flags, the HSB mask
		/// flags, the curve flags, then optional control points. A parse error in the header fields
		/// propagates, while one in the control-point part is caught and leaves both sets null.
		/// </summary>
		public override void Open(string file)
		{
			string[] strs = filterIO.Split(file);
			int i = 0;
			ColorTransferMode = (ColorTransferMode)int.Parse(strs[i++]);
			rgbmask[0] = bool.Parse(strs[i++]);
			rgbmask[1] = bool.Parse(strs[i++]);
			rgbmask[2] = bool.Parse(strs[i++]);
			hsbmask[0] = bool.Parse(strs[i++]);
			hsbmask[1] = bool.Parse(strs[i++]);
			hsbmask[2] = bool.Parse(strs[i++]);
			curve[0] = bool.Parse(strs[i++]);
			curve[1] = bool.Parse(strs[i++]);
			// Cleared first, so a string without control points keeps none from earlier state.
			controlPointsRgb = null;
			controlPointsHsb = null;
			if (i < strs.Length)
			{
				try
				{
					int rgbLen = int.Parse(strs[i++]);
					controlPointsRgb = new SortedList<int, int>[rgbLen];
					for (int n = 0; n < rgbLen; ++n)
					{
						controlPointsRgb[n] = new SortedList<int, int>();
						OpenSortedList(strs, ref i, controlPointsRgb[n]);
					}
					
					int hsbLen = int.Parse(strs[i++]);
					controlPointsHsb = new SortedList<int, int>[hsbLen];
					for (int n = 0; n < hsbLen; ++n)
					{
						controlPointsHsb[n] = new SortedList<int, int>();
						OpenSortedList(strs, ref i, controlPointsHsb[n]);
					}
				}
				catch
				{
					controlPointsRgb = null;
					controlPointsHsb = null;
				}
			}
		}
		
		/// <summary>
		/// Reads a count, then that many key/value tokens split on POINT_SEP, moving i past them. A
		/// duplicate key makes SortedList.Add throw, and Open turns that into null sets.
		/// </summary>
		public void OpenSortedList(string[] s, ref int i, SortedList<int, int> list)
		{
			int sz = int.Parse(s[i++]);
			for (int n = 0; n < sz; ++n)
			{
				string[] t = s[i++].Split(FilterIO.POINT_SEP, 2);
				list.Add(int.Parse(t[0]), int.Parse(t[1]));
			}
		}

		public override string Save()
		{
			string s = "";
			s += ((int)ColorTransferMode) + filterIO.SEPERATOR;
			s += filterIO.SaveBool3(rgbmask[0], rgbmask[1], rgbmask[2]) + filterIO.SEPERATOR;
			s += filterIO.SaveBool3(hsbmask[0], hsbmask[1], hsbmask[2]) + filterIO.SEPERATOR;
			s += filterIO.SaveBool2(curve[0], curve[1]);
			// Control points are written only when both sets exist, so a filter with just one set
			// saves none.
			if (controlPointsRgb != null && controlPointsHsb != null)
			{
				s += filterIO.SEPERATOR;
				s += filterIO.SaveInt1(controlPointsRgb.Length) + filterIO.SEPERATOR;
				for (int i = 0; i < controlPointsRgb.Length; ++i)
				{
					s += SaveSortedList(filterIO, controlPointsRgb[i]);
				}
				s += filterIO.SaveInt1(controlPointsHsb.Length) + filterIO.SEPERATOR;
				for (int i = 0; i < controlPointsHsb.Length; ++i)
				{
					s += SaveSortedList(filterIO, controlPointsHsb[i]);
				}
			}

			return s;
		}
		
		/// <summary>
		/// Writes the count, then each pair in ascending key order with a separator after each,
		/// which is the layout OpenSortedList reads.
		/// </summary>
		public string SaveSortedList(FilterIO filterIO, SortedList<int, int> list)
		{
			string str = "";
			str += filterIO.SaveInt1(list.Keys.Count) + filterIO.SEPERATOR;
			for (int i = 0; i < list.Keys.Count; ++i)
			{
				str += filterIO.SavePoint(list.Keys[i], list.Values[i]) + filterIO.SEPERATOR;
			}
			return str;
		}
		
		public override unsafe Bitmap Apply(Bitmap srcImg)
		{
			double[][] curveArr = null;
			const int LUT_EXTENSION = 256;
			int color_max = LUT_EXTENSION;
			switch (colorTransferMode)
			{
				case ColorTransferMode.RGB:
					// These arrays are the curve objects' own tables, so filling curveArr below
					// fills the tables the pixel loops read.
					curveArr = new double[][] { rgbCurve.CurveR, rgbCurve.CurveG, rgbCurve.CurveB};
					color_max = RGBCurve.entries;
					break;
				case ColorTransferMode.HSB:
					curveArr = new double[][] { hsbCurve.CurveH, hsbCurve.CurveS, hsbCurve.CurveB};
					color_max = HSBCurve.entries;
					break;
			}
			// A mode other than RGB or HSB, or a missing control-point set, returns an unmodified
			// copy.
			if (curveArr == null || ControlPoints == null)
			{
				return (Bitmap)srcImg.Clone();
			}
			// This is the last valid index, 255 for RGB and 999 for HSB, and the loop below fills
			// every entry from 0 up to it.
			color_max -= 1;
			for (int lineNum = 0; lineNum < curveArr.Length; lineNum++)
			{
				// Each channel reads its own list, so the set needs at least three entries.
				SortedList<int, int> list = ControlPoints[lineNum];
				IList<int> keyList = list.Keys;
				IList<int> valueList = list.Values;
				SplineInterpolator c = new SplineInterpolator(Curve);
				for (int i = 0; i < list.Count; ++i)
				{
					c.Add(keyList[i], valueList[i]);
				}
				
				for (int i = 0; i <= color_max; i++)
				{
					curveArr[lineNum][i] = c.Interpolate(i);
				}
			}
			
			int width = srcImg.Width;
			int height = srcImg.Height;
			// The destination starts as a copy, so alpha, and in RGB mode any channel whose mask
			// is off, keep their source values.
			Bitmap dstImg = (Bitmap)srcImg.Clone();
			BitmapData dstData = dstImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			BitmapData srcData = srcImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			
			// These are the padding bytes at the end of each row, skipped after every row.
			int pixelBuffer = srcData.Stride - width * 4;
			
			// In 32bpp ARGB memory each pixel's bytes are blue, green, red and alpha at offsets 0
			// to 3.
			byte* src = (byte*)srcData.Scan0.ToPointer();
			byte* dst = (byte*)dstData.Scan0.ToPointer();

			if (colorTransferMode == ColorTransferMode.HSB)
			{
				for (int y = 0; y < height; ++y)
				{
					for (int x = 0; x < width; ++x)
					{
						HSB hsb = ColorSpaceConverter.RGB2HSB(*(src + 2), *(src + 1), *(src));
						// The index is the component times 999, truncated, so only components from
						// 0 to 1 stay in range, and dividing the table value by 999 maps it back.
						// For example, B = 0.5 gives index 499, and the identity table returns 499
						// / 999, about 0.4995.
						if (hsbmask[0]) hsb.H = hsbCurve.CurveH[(int)(hsb.H * color_max)] / color_max;
						if (hsbmask[1]) hsb.S = hsbCurve.CurveS[(int)(hsb.S * color_max)] / color_max;
						if (hsbmask[2]) hsb.B = hsbCurve.CurveB[(int)(hsb.B * color_max)] / color_max;
						// The pixel is converted back even when no mask is set, so all three color
						// bytes are rewritten.
						Color c = ColorSpaceConverter.HSB2RGB(hsb);
						*(dst + 2) = c.R;
						*(dst + 1) = c.G;
						*(dst + 0) = c.B;
						
						src += 4;
						dst += 4;
					}
					src += pixelBuffer;
					dst += pixelBuffer;
				}
			}
			else
			{
				for (int y = 0; y < height; ++y)
				{
					for (int x = 0; x < width; ++x)
					{
						// Each source byte from 0 to 255 indexes the 256-entry table directly.
						if (rgbmask[0]) *(dst + 2) = Utility.ClampToByte(rgbCurve.CurveR[*(src + 2)]);
						if (rgbmask[1]) *(dst + 1) = Utility.ClampToByte(rgbCurve.CurveG[*(src + 1)]);
						if (rgbmask[2]) *(dst + 0) = Utility.ClampToByte(rgbCurve.CurveB[*(src + 0)]);
						src += 4;
						dst += 4;
					}
					src += pixelBuffer;
					dst += pixelBuffer;
				}
			}

			dstImg.UnlockBits(dstData);
			srcImg.UnlockBits(srcData);
			curveArr = null;
			
			return dstImg;
		}

		#endregion
	}
}
