// Stand-in for the C runtime's memcpy that the program reached through P/Invoke (Win32.memcpy),
// done as a managed copy so it runs under Mono.
using System;

namespace Velnefen
{
	public static class Win32
	{
		public unsafe static void memcpy(IntPtr dest, IntPtr src, int count)
		{
			Buffer.MemoryCopy(src.ToPointer(), dest.ToPointer(), count, count);
		}
	}
}
