// Stand-in for an outside animated GIF writer (namespace Gif.Components), written for this
// program's caller (Document.AnimationExportToGif): writes a GIF89a file, one full frame per
// AddFrame with its own palette (made by the OctreeQuantizer stand-in), its delay, a transparent
// colour, and the NETSCAPE2.0 loop count.
using System;
using System.Drawing;
using System.IO;
using System.Text;

namespace Gif.Components
{
	public class AnimatedGifEncoder
	{
		private Stream stream;
		private int repeat = -1;
		private int delay;
		private int quality = 10;
		private bool firstFrame = true;

		/// <summary>Starts the file; frames follow with AddFrame, Finish ends it.</summary>
		public void Start(string file)
		{
			stream = new FileStream(file, FileMode.Create, FileAccess.Write);
			WriteString("GIF89a");
			firstFrame = true;
		}

		/// <summary>Times the animation plays: 0 for ever, -1 once without a loop block.</summary>
		public void SetRepeat(int iter)
		{
			if (iter >= 0)
				repeat = iter;
		}

		/// <summary>Delay of the next frames in milliseconds (stored in hundredths).</summary>
		public void SetDelay(int ms)
		{
			delay = (int)Math.Round(ms / 10.0);
		}

		/// <summary>1 (best) and up: every quality-th pixel builds the palette.</summary>
		public void SetQuality(int quality)
		{
			this.quality = Math.Max(1, quality);
		}

		/// <summary>
		/// Adds a frame: alpha below threshold becomes transparent; dither is the error diffusion
		/// level, 0 to 8.
		/// </summary>
		public void AddFrame(Bitmap image, int threshold, int dither)
		{
			Quantize.OctreeQuantizer quantizer = new Quantize.OctreeQuantizer(255, 8);
			quantizer.DitherLevel = dither;
			quantizer.AlphaThreshold = threshold;
			quantizer.Step = quality;
			byte[] indices;
			Color[] palette;
			int transparent;
			quantizer.Quantize(image, out indices, out palette, out transparent);

			int width = image.Width;
			int height = image.Height;
			if (firstFrame)
			{
				// Logical screen: the first frame's size, no global colour table.
				WriteShort(width);
				WriteShort(height);
				stream.WriteByte(0x70);
				stream.WriteByte(0);
				stream.WriteByte(0);
				if (repeat >= 0)
				{
					stream.WriteByte(0x21);
					stream.WriteByte(0xFF);
					stream.WriteByte(11);
					WriteString("NETSCAPE2.0");
					stream.WriteByte(3);
					stream.WriteByte(1);
					WriteShort(repeat);
					stream.WriteByte(0);
				}
				firstFrame = false;
			}

			// Graphic control: a frame with transparency clears its area before the next one.
			stream.WriteByte(0x21);
			stream.WriteByte(0xF9);
			stream.WriteByte(4);
			stream.WriteByte((byte)(transparent >= 0 ? (2 << 2) | 1 : 1 << 2));
			WriteShort(delay);
			stream.WriteByte((byte)Math.Max(0, transparent));
			stream.WriteByte(0);

			// Image descriptor with a 256-entry local colour table.
			stream.WriteByte(0x2C);
			WriteShort(0);
			WriteShort(0);
			WriteShort(width);
			WriteShort(height);
			stream.WriteByte(0x87);
			for (int i = 0; i < 256; i++)
			{
				Color c = i < palette.Length ? palette[i] : Color.Black;
				stream.WriteByte(c.R);
				stream.WriteByte(c.G);
				stream.WriteByte(c.B);
			}
			WriteLzw(indices);
		}

		/// <summary>Writes the trailer and closes the file.</summary>
		public void Finish()
		{
			if (stream == null)
				return;
			stream.WriteByte(0x3B);
			stream.Close();
			stream = null;
		}

		private void WriteString(string s)
		{
			byte[] b = Encoding.ASCII.GetBytes(s);
			stream.Write(b, 0, b.Length);
		}

		private void WriteShort(int v)
		{
			stream.WriteByte((byte)(v & 255));
			stream.WriteByte((byte)((v >> 8) & 255));
		}

		// LZW with 8-bit symbols and 9- to 12-bit codes, packed low bit first into sub-blocks of
		// at most 255 bytes.
		private byte[] block = new byte[256];
		private int blockLength, bits, bitCount;

		private void WriteLzw(byte[] pixels)
		{
			const int clear = 256, endOfData = 257;
			stream.WriteByte(8);
			blockLength = bits = bitCount = 0;
			System.Collections.Generic.Dictionary<int, int> table = new System.Collections.Generic.Dictionary<int, int>();
			int next = 258, codeSize = 9;
			WriteCode(clear, codeSize);
			int prefix = pixels[0];
			for (int i = 1; i < pixels.Length; i++)
			{
				int key = (prefix << 8) | pixels[i];
				int code;
				if (table.TryGetValue(key, out code))
				{
					prefix = code;
					continue;
				}
				WriteCode(prefix, codeSize);
				if (next < 4096)
				{
					table[key] = next++;
					if (next > (1 << codeSize) && codeSize < 12)
						codeSize++;
				}
				else
				{
					WriteCode(clear, codeSize);
					table.Clear();
					next = 258;
					codeSize = 9;
				}
				prefix = pixels[i];
			}
			WriteCode(prefix, codeSize);
			WriteCode(endOfData, codeSize);
			if (bitCount > 0)
				AddByte(bits & 255);
			FlushBlock();
			stream.WriteByte(0);
		}

		private void WriteCode(int code, int size)
		{
			bits |= code << bitCount;
			bitCount += size;
			while (bitCount >= 8)
			{
				AddByte(bits & 255);
				bits >>= 8;
				bitCount -= 8;
			}
		}

		private void AddByte(int b)
		{
			block[blockLength++] = (byte)b;
			if (blockLength == 255)
				FlushBlock();
		}

		private void FlushBlock()
		{
			if (blockLength == 0)
				return;
			stream.WriteByte((byte)blockLength);
			stream.Write(block, 0, blockLength);
			blockLength = 0;
		}
	}
}
