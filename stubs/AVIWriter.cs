// Stand-in for an outside video writer (namespace Accord.Video.VFW, which needs Video for Windows),
// written for this program's caller (Document.AnimationExportToAvi): writes a RIFF AVI file with
// one video stream of uncompressed 24-bit DIB frames and an idx1 index, in plain managed code.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Accord.Video.VFW
{
	public class AVIWriter
	{
		private BinaryWriter writer;
		private int width, height, stride;
		private List<int> offsets = new List<int>();
		private const int MoviPosition = 220;

		/// <summary>Frames per second, set before Open.</summary>
		public int FrameRate = 25;

		public void Open(string fileName, int width, int height)
		{
			this.width = width;
			this.height = height;
			stride = (width * 3 + 3) & ~3;
			int frameSize = stride * height;
			offsets.Clear();
			writer = new BinaryWriter(new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite));

			FourCC("RIFF"); writer.Write(0); FourCC("AVI ");
			FourCC("LIST"); writer.Write(192); FourCC("hdrl");
			FourCC("avih"); writer.Write(56);
			writer.Write(1000000 / Math.Max(1, FrameRate));
			writer.Write(frameSize * FrameRate);
			writer.Write(0);
			writer.Write(0x10);				// AVIF_HASINDEX
			writer.Write(0);				// total frames, set on Close
			writer.Write(0);
			writer.Write(1);
			writer.Write(frameSize);
			writer.Write(width);
			writer.Write(height);
			writer.Write(new byte[16]);
			FourCC("LIST"); writer.Write(116); FourCC("strl");
			FourCC("strh"); writer.Write(56);
			FourCC("vids"); FourCC("DIB ");
			writer.Write(0);
			writer.Write(0);
			writer.Write(0);
			writer.Write(1);				// scale
			writer.Write(FrameRate);		// rate
			writer.Write(0);
			writer.Write(0);				// length, set on Close
			writer.Write(frameSize);
			writer.Write(-1);
			writer.Write(0);
			writer.Write((short)0); writer.Write((short)0); writer.Write((short)width); writer.Write((short)height);
			FourCC("strf"); writer.Write(40);
			writer.Write(40);
			writer.Write(width);
			writer.Write(height);
			writer.Write((short)1);
			writer.Write((short)24);
			writer.Write(0);
			writer.Write(frameSize);
			writer.Write(new byte[16]);
			FourCC("LIST"); writer.Write(0); FourCC("movi");
		}

		/// <summary>Adds a frame of the size given to Open, stored bottom-up as the DIB wants.</summary>
		public void AddFrame(Bitmap frameImage)
		{
			if (frameImage.Width != width || frameImage.Height != height)
				throw new ArgumentException("The frame has another size than the video.");
			offsets.Add((int)writer.BaseStream.Position - MoviPosition);
			FourCC("00db");
			writer.Write(stride * height);
			BitmapData data = frameImage.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
			byte[] row = new byte[stride];
			for (int y = height - 1; y >= 0; y--)
			{
				Marshal.Copy(new IntPtr(data.Scan0.ToInt64() + (long)y * data.Stride), row, 0, width * 3);
				writer.Write(row);
			}
			frameImage.UnlockBits(data);
		}

		/// <summary>Writes the index, fills in the lengths and closes the file.</summary>
		public void Close()
		{
			if (writer == null)
				return;
			long indexPosition = writer.BaseStream.Position;
			FourCC("idx1");
			writer.Write(offsets.Count * 16);
			foreach (int offset in offsets)
			{
				FourCC("00db");
				writer.Write(0x10);			// AVIIF_KEYFRAME
				writer.Write(offset);
				writer.Write(stride * height);
			}
			long end = writer.BaseStream.Position;
			Patch(4, (int)(end - 8));
			Patch(48, offsets.Count);
			Patch(140, offsets.Count);
			Patch(MoviPosition - 4, (int)(indexPosition - MoviPosition));
			writer.Close();
			writer = null;
		}

		private void FourCC(string s)
		{
			writer.Write(Encoding.ASCII.GetBytes(s));
		}

		private void Patch(long position, int value)
		{
			writer.BaseStream.Position = position;
			writer.Write(value);
		}
	}
}
