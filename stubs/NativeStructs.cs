// Stand-in for the Windows structures of a Win32 system layer (LOGFONT, RECT), as Fonts calls them.
// LOGFONT is a class so Font.ToLogFont can fill it; CharSet.Auto matches what the framework (and
// Mono's System.Drawing) fills in.
using System.Runtime.InteropServices;

namespace RenleZa
{
	public static class NativeStructs
	{
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		public class LOGFONT
		{
			public int lfHeight;
			public int lfWidth;
			public int lfEscapement;
			public int lfOrientation;
			public int lfWeight;
			public byte lfItalic;
			public byte lfUnderline;
			public byte lfStrikeOut;
			public byte lfCharSet;
			public byte lfOutPrecision;
			public byte lfClipPrecision;
			public byte lfQuality;
			public byte lfPitchAndFamily;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
			public string lfFaceName;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct RECT
		{
			public int left;
			public int top;
			public int right;
			public int bottom;
		}
	}
}
