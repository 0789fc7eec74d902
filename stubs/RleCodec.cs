// Stand-in for an outside PSD library (namespace PhotoshopFile), written for this program's callers:
// PackBits run-length coding of one row of a PSD image plane.
using System.IO;

namespace PhotoshopFile
{
	internal static class RleCodec
	{
		/// <summary>
		/// Unpacks src[start..start+length) into dst from offset; stops when the row is full.
		/// </summary>
		public static void Decode(byte[] src, int start, int length, byte[] dst, int offset, int count)
		{
			int end = start + length;
			int stop = offset + count;
			while (start < end && offset < stop)
			{
				int n = (sbyte)src[start++];
				if (n >= 0)
				{
					for (int i = 0; i <= n && start < end && offset < stop; i++)
						dst[offset++] = src[start++];
				}
				else if (n != -128)
				{
					if (start >= end)
						break;
					byte b = src[start++];
					for (int i = 0; i < 1 - n && offset < stop; i++)
						dst[offset++] = b;
				}
			}
		}

		public static byte[] Encode(byte[] src, int offset, int count)
		{
			MemoryStream ms = new MemoryStream();
			int end = offset + count;
			while (offset < end)
			{
				int run = 1;
				while (offset + run < end && run < 128 && src[offset + run] == src[offset])
					run++;
				if (run > 1)
				{
					ms.WriteByte((byte)(1 - run));
					ms.WriteByte(src[offset]);
					offset += run;
					continue;
				}
				// Literal bytes up to the next run of three or more.
				int lit = 1;
				while (offset + lit < end && lit < 128 && !(offset + lit + 2 < end && src[offset + lit] == src[offset + lit + 1] && src[offset + lit] == src[offset + lit + 2]))
					lit++;
				ms.WriteByte((byte)(lit - 1));
				ms.Write(src, offset, lit);
				offset += lit;
			}
			return ms.ToArray();
		}
	}
}
