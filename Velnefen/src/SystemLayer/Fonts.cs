/*
 * Wraps font lookup, creation, measuring and drawing so that failures fall back instead of
 * throwing. A family that cannot be made becomes Arial, then the generic sans serif. A Font that
 * cannot be made retries in Regular style, then as Arial, then as the generic sans serif, and each
 * caught error goes to MyMessageBox.ErrorBoxDev. Families passed in as private ones are searched
 * by exact name before installed ones. Text is measured and drawn either through GDI+ or through a
 * native GDI font from CreateFontObject, chosen by antiAliasing and FontSmoothing. With width 0,
 * MeasureString and DrawText pick the same path for the same settings, so measured sizes match
 * drawn text.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Collections.Generic;

using Velnefen;

namespace RenleZa
{
	public class Fonts
	{
		public const string Arial = "Arial";

		/// <summary>
		/// Fonts the program adds for itself (files it ships), beside the installed ones.
		/// </summary>
		public static PrivateFontCollection privateFontCollection = new PrivateFontCollection();

		public static string ArialFontFamilyName
		{
			get
			{
				// Reports the name of whatever GetFontFamily(Arial) yields, which may be a
				// fallback family; the literal "Arial" comes back only when every fallback fails.
				FontFamily ff = ArialFontFamily;
				if (ff != null) return ff.Name;
				return Arial;
			}
		}

		public static FontFamily ArialFontFamily
		{
			get
			{
				FontFamily arial = GetFontFamily(Arial);
				return arial;
			}
		}

		public static FontFamily[] GetPrivateFontFamilies()
		{
			return privateFontCollection.Families;
		}

		/// <summary>
		/// The installed families and the private ones, sorted by name.
		/// </summary>
		public static FontFamily[] PopulateFonts(FontFamily[] privateFontFamilies)
		{
			List<FontFamily> families = new List<FontFamily>(FontFamily.Families);
			if (privateFontFamilies != null)
				families.AddRange(privateFontFamilies);
			// Sorted ordinally and case-insensitively by name; a private family sharing a name
			// with an installed one appears twice.
			families.Sort(delegate(FontFamily a, FontFamily b) { return string.Compare(a.Name, b.Name, StringComparison.OrdinalIgnoreCase); });
			return families.ToArray();
		}

		/// <summary>
		/// The styles among regular, bold, italic, underline and strikeout that the family has.
		/// </summary>
		public static List<FontStyle> AvailableStyles(string familyName, FontFamily[] privateFontFamilies)
		{
			List<FontStyle> styles = new List<FontStyle>();
			// A name that cannot be made into a family still yields styles, those of the fallback
			// family GetFontFamily substitutes; the list is empty only when no family at all could
			// be made.
			FontFamily ff = GetFontFamily(familyName, privateFontFamilies);
			if (ff == null) return styles;
			foreach (FontStyle style in new FontStyle[] { FontStyle.Regular, FontStyle.Bold, FontStyle.Italic, FontStyle.Underline, FontStyle.Strikeout })
			{
				if (ff.IsStyleAvailable(style)) styles.Add(style);
			}
			return styles;
		}

		/// <summary>
		/// A family of the list at random. Without allowSymbolFont it is drawn again, up to 10
		/// times, while it is a symbol font.
		/// </summary>
		public static FontFamily RandomFontFamily(FontFamily[] fontFamilies, Random rand)
		{
			return RandomFontFamily(fontFamilies, rand, true);
		}

		public static FontFamily RandomFontFamily(FontFamily[] fontFamilies, Random rand, bool allowSymbolFont)
		{
			// The array must not be empty, since indexing element 0 of an empty array throws.
			FontFamily ff = fontFamilies[rand.Next(fontFamilies.Length)];
			// Each check builds and disposes a 10 pt Regular font to read its charset; after ten
			// symbol draws the last draw is returned, even if it too is a symbol font.
			for (int i = 0; !allowSymbolFont && i < 10; i++)
			{
				bool symbol;
				using (Font font = GetFont(ff, 10, FontStyle.Regular, GraphicsUnit.Point))
					symbol = IsSymbolFont(font);
				if (!symbol) break;
				ff = fontFamilies[rand.Next(fontFamilies.Length)];
			}
			return ff;
		}

		/// <summary>
		/// A family of the private ones first, else as GetFontFamily(name).
		/// </summary>
		public static FontFamily GetFontFamily(string name, FontFamily[] privateFontFamilies)
		{
			// Matching here is exact and case-sensitive, unlike the sort in PopulateFonts.
			if (privateFontFamilies != null)
			{
				foreach (FontFamily ff in privateFontFamilies)
					if (ff.Name == name) return ff;
			}
			return GetFontFamily(name);
		}

		public static FontFamily GetFontFamily(string name)
		{
			FontFamily familyObj;
			// Tries the name, then Arial, then the generic sans serif, reporting each exception;
			// null is returned only if all three throw.
			try
			{
				familyObj = new FontFamily(name);
				if (familyObj != null)
					return familyObj;
			}
			catch (Exception err)
			{
				MyMessageBox.ErrorBoxDev(err);
			}

			try
			{
				familyObj = new FontFamily(Arial);
				if (familyObj != null)
					return familyObj;
			}
			catch (Exception err)
			{
				MyMessageBox.ErrorBoxDev(err);
			}

			try
			{
				familyObj = FontFamily.GenericSansSerif;
				if (familyObj != null)
					return familyObj;
			}
			catch (Exception err)
			{
				MyMessageBox.ErrorBoxDev(err);
			}

			return null;
		}

		public static Font GetMicrosoftSansSerifFont(float emSize)
		{
			return GetFont("Microsoft Sans Serif", emSize, FontStyle.Regular, GraphicsUnit.Point);
		}

		public static Font GetSegoeUI(float emSize)
		{
			return GetFont("Segoe UI", emSize, FontStyle.Regular, GraphicsUnit.Point);
		}

		public static Font GetArialFont(float emSize)
		{
			return GetArialFont(emSize, FontStyle.Regular, GraphicsUnit.Point);
		}

		public static Font GetArialFont(float emSize, FontStyle style, GraphicsUnit unit)
		{
			return GetFont(Arial, emSize, style, unit);
		}

		public static FontStyle GetFontStyle(bool bold, bool italic, bool underline, bool strikeout)
		{
			FontStyle fs = FontStyle.Regular;
			if (bold) fs |= FontStyle.Bold;
			if (italic) fs |= FontStyle.Italic;
			if (underline) fs |= FontStyle.Underline;
			if (strikeout) fs |= FontStyle.Strikeout;
			return fs;
		}

		public static StringFormat GetStringFormat(StringAlignment alignment, StringAlignment lineAlignment)
		{
			return GetStringFormat(alignment, lineAlignment, false);
		}

		public static StringFormat GetStringFormat(StringAlignment alignment, StringAlignment lineAlignment, bool vertical)
		{
			StringFormat format = new StringFormat();
			format.Alignment = alignment;
			format.LineAlignment = lineAlignment;
			if (vertical)
			{
				// Lines run top to bottom and successive lines are placed right to left; the
				// caller owns and must dispose the returned StringFormat.
				format.FormatFlags = StringFormatFlags.DirectionVertical;
				format.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
			}
			return format;
		}

		public static Font GetFont(string name, float emSize)
		{
			return GetFont(name, emSize, FontStyle.Regular, GraphicsUnit.Point);
		}

		public static Font GetFont(string name, float emSize, FontStyle style, GraphicsUnit unit, FontFamily[] privateFontFamilies)
		{
			FontFamily ff = GetFontFamily(name, privateFontFamilies);
			// A null family falls to the name-based overload, which then ends in the generic sans
			// serif.
			return ff == null ? GetFont(name, emSize, style, unit) : GetFont(ff, emSize, style, unit);
		}

		public static Font GetFont(FontFamily family, float emSize, FontStyle style, GraphicsUnit unit)
		{
			try
			{
				return new Font(family, emSize, style, unit);
			}
			catch (Exception err)
			{
				MyMessageBox.ErrorBoxDev(err);
			}
			// If the family object cannot make the font, this retries by the family's name so that
			// the name-based fallbacks apply.
			return GetFont(family.Name, emSize, style, unit);
		}

		public static Font GetFont(string name, float emSize, FontStyle style, GraphicsUnit unit)
		{
			FontFamily ff = GetFontFamily(name);
			if (ff == null)
				return new Font(FontFamily.GenericSansSerif, emSize);

			Font fontObj;
			try
			{
				fontObj = new Font(ff, emSize, style, unit);
				if (fontObj != null) return fontObj;
			}
			catch (Exception err)
			{
				MyMessageBox.ErrorBoxDev(err);
			}

			// This retries in Regular for families lacking the requested style, then by the Arial
			// name in the requested style.
			try
			{
				fontObj = new Font(ff, emSize, FontStyle.Regular, unit);
				if (fontObj != null) return fontObj;
			}
			catch (Exception err)
			{
				MyMessageBox.ErrorBoxDev(err);
			}

			try
			{
				fontObj = new Font(Arial, emSize, style, unit);
				if (fontObj != null) return fontObj;
			}
			catch (Exception err)
			{
				MyMessageBox.ErrorBoxDev(err);
			}

			return new Font(FontFamily.GenericSansSerif, emSize);
		}

		public static Font GetFont(string familyName, FontStyle fontStyle, int width, int height, float textSize, string text)
		{
			// Starts at 95% of textSize, in pixels, and shrinks by 5% per step, e.g. 40 → 38 →
			// 36.1 → 34.3. Shrinking stops once the text padded with two spaces each side is
			// narrower than width (height 0) or, wrapped to width, lower than height. Each
			// rejected font is disposed, and the caller owns the result.
			float tSz = textSize * 19f / 20f;
			Font fontObj = Fonts.GetFont(familyName, tSz, fontStyle, GraphicsUnit.Pixel);

			try
			{
				if (fontObj != null)
				{
					if (height == 0)
					{
						string str = "  " + text + "  ";
						Size size1 = MeasureString(fontObj, str);
						while (size1.Width >= width)
						{
							tSz = tSz * 19f / 20f;

							fontObj.Dispose();
							fontObj = Fonts.GetFont(familyName, tSz, fontStyle, GraphicsUnit.Pixel);
							size1 = MeasureString(fontObj, str);
						}
					}
					else
					{
						string str = "  " + text + "  ";
						Size size1 = MeasureString(fontObj, str, width);
						while (size1.Height >= height)
						{
							tSz = tSz * 19f / 20f;

							fontObj.Dispose();
							fontObj = Fonts.GetFont(familyName, tSz, fontStyle, GraphicsUnit.Pixel);
							size1 = MeasureString(fontObj, str, width);
						}
					}
				}
			}
			catch (Exception err)
			{
				MyMessageBox.ErrorBoxDev(err);
			}

			return fontObj;
		}

		public static Font CreateFont(string name, float size, FontStyle style)
		{
			try
			{
				// The name-based constructor skips private families and the Arial step; any
				// exception gives the generic sans serif at the given size in Regular style.
				return new Font(name, size, style);
			}
			catch
			{
				return new Font(FontFamily.GenericSansSerif, size);
			}
		}
		
		public static Font CreateFont(string name, float size, string backupName, float backupSize, FontStyle style)
		{
			try
			{
				return new Font(name, size, style);
			}
			catch
			{
				// The backup also goes through CreateFont, so a failing backup ends in the generic
				// sans serif too.
				return CreateFont(backupName, backupSize, style);
			}
		}

		public static bool IsSymbolFont(Font font)
		{
			NativeStructs.LOGFONT logFont = new NativeStructs.LOGFONT();
			font.ToLogFont(logFont);
			// A font counts as a symbol font when the charset in the LOGFONT that GDI+ fills for
			// it is SYMBOL_CHARSET.
			return logFont.lfCharSet == NativeConstants.SYMBOL_CHARSET;
		}

		public static Font RandomFont(List<Font> fonts, Random rand, bool allowSymbolFont)
		{
			try
			{
				Font font = fonts[rand.Next(fonts.Count)];
				// Up to ten redraws while the pick is a symbol font; the result is one of the
				// list's own Font instances, not a copy.
				if (!allowSymbolFont) for (int i = 0; IsSymbolFont(font) && i < 10; font = fonts[rand.Next(fonts.Count)], i++);
				return font;
			}
			catch (Exception err)
			{
				MyMessageBox.ErrorBoxDev(err);
			}
			// After a reported error, the first font of the list is returned.
			return fonts[0];
		}

		/// <summary>
		/// Copies every LOGFONT field into CreateFontW except quality, which becomes 4 with
		/// antiAliasing and NONANTIALIASED_QUALITY without. The caller must free the handle with
		/// DeleteObject, as MeasureString and DrawText do in their finally blocks.
		/// </summary>
		private static IntPtr CreateFontObject(Font font, bool antiAliasing)
		{
			NativeStructs.LOGFONT logFont = new NativeStructs.LOGFONT();
			font.ToLogFont(logFont);

			int nHeight = logFont.lfHeight;
			int nWidth = logFont.lfWidth;
			int nEscapement = logFont.lfEscapement;
			int nOrientation = logFont.lfOrientation;
			int nWeight = logFont.lfWeight;
			uint cItalic = logFont.lfItalic;
			uint cUnderline = logFont.lfUnderline;
			uint cStrikeOut = logFont.lfStrikeOut;
			uint cCharSet = logFont.lfCharSet;
			uint cOutPrecision = logFont.lfOutPrecision;
			uint cClipPrecision = logFont.lfClipPrecision;
			uint cQuality = antiAliasing ? 4u : NativeConstants.NONANTIALIASED_QUALITY;
			uint cPitchAndFamily = logFont.lfPitchAndFamily;
			string achFaceName = logFont.lfFaceName;

			IntPtr h = SafeNativeMethods.CreateFontW(nHeight, nWidth, nEscapement, nOrientation, nWeight, cItalic, cUnderline,
				cStrikeOut, cCharSet, cOutPrecision, cClipPrecision, cQuality, cPitchAndFamily, achFaceName);

			if (h == IntPtr.Zero)
				NativeMethods.ThrowOnWin32Error("CreateFontW returned NULL");

			return h;
		}

		public static Size MeasureString(Font font, string text)
		{
			return MeasureString(font, text, 0);
		}

		public static Size MeasureString(Font font, string text, int width)
		{
			// A 1×1 scratch bitmap supplies the Graphics; since antialiasing and Smooth are
			// passed, this always takes the GDI+ branch.
			Bitmap img = new Bitmap(1, 1, PixelFormat.Format32bppArgb);
			Graphics canvas = Graphics.FromImage(img);

			Size s = MeasureString(canvas, font, text, true, FontSmoothing.Smooth, width);
			canvas.Dispose();

			Util.DisposeImage(ref img);

			return s;
		}

		public static Size MeasureString(Graphics g, Font font, string text, bool antiAliasing, FontSmoothing fontSmoothing)
		{
			return MeasureString(g, font, text, antiAliasing, fontSmoothing, 0);
		}

		public static Size MeasureString(Graphics g, Font font, string text, bool antiAliasing, FontSmoothing fontSmoothing, int width)
		{
			// The GDI+ branch handles any wrap width, or Smooth with antialiasing. PixelOffsetMode
			// and TextRenderingHint are changed only for the measurement and restored afterwards.
			if (width != 0 || (fontSmoothing == FontSmoothing.Smooth && antiAliasing))
			{
				PixelOffsetMode OrgPixelOffsetMode = g.PixelOffsetMode;
				g.PixelOffsetMode = PixelOffsetMode.Half;
				TextRenderingHint OrgTextRenderingHint = g.TextRenderingHint;
				g.TextRenderingHint = TextRenderingHint.AntiAlias;
				StringFormat sf = (StringFormat)StringFormat.GenericTypographic.Clone();
				// Trailing spaces are measured, so padding spaces such as those GetFont adds count
				// toward the width.
				sf.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
				SizeF sz;
				if (width == 0)
				{
					sz = g.MeasureString(text, font, new PointF(0, 0), sf);
					// Unwrapped height is replaced by the font's line height, so every single line
					// of one font measures the same height.
					sz.Height = font.GetHeight();
				}
				else
					sz = g.MeasureString(text, font, width, sf);
				sf.Dispose();
				g.PixelOffsetMode = OrgPixelOffsetMode;
				g.TextRenderingHint = OrgTextRenderingHint;
				// Rounded up, so 10.2 × 14.6 becomes 11 × 15.
				return Size.Ceiling(sz);
			}
			else if (fontSmoothing == FontSmoothing.ClearType || !antiAliasing)
			{
				// Reached only with width 0, when fontSmoothing is ClearType or antiAliasing is
				// off.
				IntPtr hdc = IntPtr.Zero;
				IntPtr hfont = IntPtr.Zero;
				IntPtr oldFont = IntPtr.Zero;
				Size sz;

				try
				{
					hdc = g.GetHdc();
					hfont = CreateFontObject(font, antiAliasing);
					oldFont = SafeNativeMethods.SelectObject(hdc, hfont);
					NativeStructs.RECT rect = new NativeStructs.RECT();
					rect.left = 0;
					rect.top = 0;
					rect.right = rect.left;
					rect.bottom = rect.top;
					// DT_CALCRECT with a zero-size rect makes DrawTextW grow the rect to the
					// single-line extent without drawing; DT_NOPREFIX keeps '&' as a literal
					// character.
					int result = SafeNativeMethods.DrawTextW(hdc, text, text.Length, ref rect,
						NativeConstants.DT_LEFT | NativeConstants.DT_SINGLELINE | NativeConstants.DT_CALCRECT | NativeConstants.DT_NOCLIP | NativeConstants.DT_NOPREFIX
						);

					if (result == 0)
					{
						NativeMethods.ThrowOnWin32Error("DrawTextW returned 0");
					}

					sz = new Size(rect.right - rect.left, rect.bottom - rect.top);
				}

				finally
				{
					// Cleanup runs in reverse order: the old font is put back before the created
					// one is deleted, then the HDC is released, which GDI+ requires before the
					// Graphics can be used again.
					if (oldFont != IntPtr.Zero)
					{
						SafeNativeMethods.SelectObject(hdc, oldFont);
						oldFont = IntPtr.Zero;
					}

					if (hfont != IntPtr.Zero)
					{
						SafeNativeMethods.DeleteObject(hfont);
						hfont = IntPtr.Zero;
					}

					if (hdc != IntPtr.Zero)
					{
						g.ReleaseHdc(hdc);
						hdc = IntPtr.Zero;
					}
				}
				return sz;
			}
			else
				throw new InvalidEnumArgumentException("fontSmoothing = " + fontSmoothing);
		}

		public static void DrawText(Graphics g, Font font, string text, Point pt, bool antiAliasing, FontSmoothing fontSmoothing)
		{
			// Same branch choice as MeasureString with width 0; this branch draws in black with
			// the same typographic, trailing-space format used for measuring.
			if (fontSmoothing == FontSmoothing.Smooth && antiAliasing)
			{
				PixelOffsetMode OrgPixelOffsetMode = g.PixelOffsetMode;
				g.PixelOffsetMode = PixelOffsetMode.Half;
				TextRenderingHint OrgTextRenderingHint = g.TextRenderingHint;
				g.TextRenderingHint = TextRenderingHint.AntiAlias;
				StringFormat sf = (StringFormat)StringFormat.GenericTypographic.Clone();
				sf.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
				g.DrawString(text, font, Brushes.Black, pt, sf);
				g.PixelOffsetMode = OrgPixelOffsetMode;
				g.TextRenderingHint = OrgTextRenderingHint;
			}
			else if (fontSmoothing == FontSmoothing.ClearType || !antiAliasing)
			{
				IntPtr hdc = IntPtr.Zero;
				IntPtr hfont = IntPtr.Zero;
				IntPtr oldFont = IntPtr.Zero;

				try
				{
					hdc = g.GetHdc();
					hfont = CreateFontObject(font, antiAliasing);
					oldFont = SafeNativeMethods.SelectObject(hdc, hfont);
					NativeStructs.RECT rect = new NativeStructs.RECT();
					rect.left = pt.X;
					rect.top = pt.Y;
					rect.right = rect.left;
					rect.bottom = rect.top;
					// Without DT_CALCRECT the call draws, and DT_NOCLIP lets the text extend past
					// the empty rect anchored at pt.
					int result = SafeNativeMethods.DrawTextW(hdc, text, text.Length, ref rect,
						NativeConstants.DT_LEFT | NativeConstants.DT_SINGLELINE | NativeConstants.DT_NOCLIP | NativeConstants.DT_NOPREFIX
					);

					if (result == 0)
					{
						NativeMethods.ThrowOnWin32Error("DrawTextW returned 0");
					}
				}
				finally
				{
					if (oldFont != IntPtr.Zero)
					{
						SafeNativeMethods.SelectObject(hdc, oldFont);
						oldFont = IntPtr.Zero;
					}

					if (hfont != IntPtr.Zero)
					{
						SafeNativeMethods.DeleteObject(hfont);
						hfont = IntPtr.Zero;
					}

					if (hdc != IntPtr.Zero)
					{
						g.ReleaseHdc(hdc);
						hdc = IntPtr.Zero;
					}
				}
			}
			else
				throw new InvalidEnumArgumentException("fontSmoothing = " + fontSmoothing);
		}
	}
}
