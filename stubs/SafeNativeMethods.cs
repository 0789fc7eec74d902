// Stand-in for the GDI calls of a Win32 system layer (CreateFontW, SelectObject, DrawTextW,
// DeleteObject), as Fonts calls them, done with System.Drawing so it runs under Mono: a font handle
// names a System.Drawing font, a device context is the one Graphics.GetHdc gave, and DrawTextW
// measures or draws one line of black text there.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;

namespace RenleZa
{
	public static class SafeNativeMethods
	{
		private class FontObject
		{
			public Font Font;
			public bool AntiAlias;
		}

		private static Dictionary<IntPtr, FontObject> fonts = new Dictionary<IntPtr, FontObject>();
		private static Dictionary<IntPtr, IntPtr> selected = new Dictionary<IntPtr, IntPtr>();
		private static int lastHandle;

		public static IntPtr CreateFontW(int nHeight, int nWidth, int nEscapement, int nOrientation, int fnWeight, uint fdwItalic, uint fdwUnderline,
			uint fdwStrikeOut, uint fdwCharSet, uint fdwOutputPrecision, uint fdwClipPrecision, uint fdwQuality, uint fdwPitchAndFamily, string lpszFace)
		{
			FontStyle style = FontStyle.Regular;
			if (fnWeight >= 600)
				style |= FontStyle.Bold;
			if (fdwItalic != 0)
				style |= FontStyle.Italic;
			if (fdwUnderline != 0)
				style |= FontStyle.Underline;
			if (fdwStrikeOut != 0)
				style |= FontStyle.Strikeout;
			FontObject font = new FontObject();
			// A negative height is the character height, a positive one the cell height.
			font.Font = new Font(lpszFace, Math.Max(1, nHeight < 0 ? -nHeight : nHeight * 0.8f), style, GraphicsUnit.Pixel);
			font.AntiAlias = fdwQuality != NativeConstants.NONANTIALIASED_QUALITY;
			lock (fonts)
			{
				IntPtr handle = new IntPtr(++lastHandle);
				fonts[handle] = font;
				return handle;
			}
		}

		/// <summary>Selects a font into the device context and gives the one selected before.</summary>
		public static IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj)
		{
			lock (fonts)
			{
				IntPtr old;
				if (!selected.TryGetValue(hdc, out old))
					old = IntPtr.Zero;
				selected[hdc] = hgdiobj;
				return old;
			}
		}

		public static bool DeleteObject(IntPtr hObject)
		{
			lock (fonts)
			{
				FontObject font;
				if (!fonts.TryGetValue(hObject, out font))
					return false;
				fonts.Remove(hObject);
				font.Font.Dispose();
				List<IntPtr> dcs = new List<IntPtr>();
				foreach (KeyValuePair<IntPtr, IntPtr> pair in selected)
					if (pair.Value == hObject)
						dcs.Add(pair.Key);
				foreach (IntPtr dc in dcs)
					selected.Remove(dc);
				return true;
			}
		}

		/// <summary>
		/// One line of text at the rectangle's top left: with DT_CALCRECT the rectangle is widened
		/// to fit it, else it is drawn in black. Gives the text height, 0 when no font is selected.
		/// </summary>
		public static int DrawTextW(IntPtr hdc, string lpString, int nCount, ref NativeStructs.RECT lpRect, uint uFormat)
		{
			FontObject font = null;
			lock (fonts)
			{
				IntPtr handle;
				if (selected.TryGetValue(hdc, out handle))
					fonts.TryGetValue(handle, out font);
			}
			if (font == null)
				return 0;
			string text = lpString.Substring(0, Math.Min(Math.Max(0, nCount), lpString.Length));
			using (Graphics g = Graphics.FromHdc(hdc))
			{
				g.TextRenderingHint = font.AntiAlias ? TextRenderingHint.AntiAliasGridFit : TextRenderingHint.SingleBitPerPixelGridFit;
				StringFormat sf = (StringFormat)StringFormat.GenericTypographic.Clone();
				sf.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoWrap;
				int height = font.Font.Height;
				if ((uFormat & NativeConstants.DT_CALCRECT) != 0)
				{
					SizeF size = g.MeasureString(text, font.Font, new PointF(0, 0), sf);
					lpRect.right = lpRect.left + (int)Math.Ceiling(size.Width);
					lpRect.bottom = lpRect.top + height;
				}
				else
					g.DrawString(text, font.Font, Brushes.Black, lpRect.left, lpRect.top, sf);
				sf.Dispose();
				return height;
			}
		}
	}
}
