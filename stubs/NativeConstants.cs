// Stand-in for the Windows constants of a Win32 system layer, the ones Fonts uses (GDI values).
namespace RenleZa
{
	public static class NativeConstants
	{
		public const uint SYMBOL_CHARSET = 2;
		public const uint NONANTIALIASED_QUALITY = 3;
		public const uint DT_LEFT = 0x0000;
		public const uint DT_SINGLELINE = 0x0020;
		public const uint DT_NOCLIP = 0x0100;
		public const uint DT_CALCRECT = 0x0400;
		public const uint DT_NOPREFIX = 0x0800;
	}
}
