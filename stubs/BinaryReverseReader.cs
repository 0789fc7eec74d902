// Stand-in for an outside PSD library (namespace PhotoshopFile), written for this program's callers:
// reads the big-endian numbers and Pascal strings of a PSD file; the reading side of the in-tree
// BinaryReverseWriter.
using System.IO;
using System.Text;

namespace PhotoshopFile
{
	internal class BinaryReverseReader : BinaryReader
	{
		public BinaryReverseReader(Stream stream) : base(stream) { }

		public byte[] ReadExactly(int count)
		{
			byte[] b = ReadBytes(count);
			if (b.Length < count)
				throw new EndOfStreamException();
			return b;
		}

		public override short ReadInt16()
		{
			byte[] b = ReadExactly(2);
			return (short)((b[0] << 8) | b[1]);
		}

		public override ushort ReadUInt16()
		{
			return (ushort)ReadInt16();
		}

		public override int ReadInt32()
		{
			byte[] b = ReadExactly(4);
			return (b[0] << 24) | (b[1] << 16) | (b[2] << 8) | b[3];
		}

		public string ReadFourCC()
		{
			return Encoding.ASCII.GetString(ReadExactly(4));
		}

		/// <summary>
		/// Length byte and characters, the whole padded to a multiple of padding bytes. Bytes are
		/// taken as Latin-1 characters.
		/// </summary>
		public string ReadPascalString(int padding)
		{
			int length = ReadByte();
			byte[] b = ReadExactly(length);
			int total = length + 1;
			if (total % padding != 0)
				ReadExactly(padding - total % padding);
			char[] c = new char[length];
			for (int i = 0; i < length; i++)
				c[i] = (char)b[i];
			return new string(c);
		}
	}
}
