// Stand-in for the Win32 error helper of a Win32 system layer, as Fonts calls it.
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace RenleZa
{
	public static class NativeMethods
	{
		/// <summary>Throws the last Win32 error, with the message, when there is one.</summary>
		public static void ThrowOnWin32Error(string message)
		{
			int error = Marshal.GetLastWin32Error();
			if (error != 0)
				throw new Win32Exception(error, message);
		}
	}
}
