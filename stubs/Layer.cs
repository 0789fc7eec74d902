// Stand-in for an outside PSD library (namespace PhotoshopFile), written for this program's callers
// (MyPsdFile): one layer of a PSD file with its record (bounds, blend mode, opacity, clipping,
// visibility, mask, blending ranges, name) and its channels (-1 alpha, 0.. colour, -2 mask).
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;

namespace PhotoshopFile
{
	public class Layer
	{
		public class Channel
		{
			public short ID;
			public Layer Layer;
			public ImageCompression ImageCompression = ImageCompression.Raw;
			/// <summary>Uncompressed plane, rows of the layer's (or mask's) width.</summary>
			public byte[] ImageData;
			internal int Length;
			internal byte[] Encoded;

			public Channel(short id, Layer layer)
			{
				ID = id;
				Layer = layer;
				layer.Channels.Add(this);
				layer.SortedChannels[id] = this;
			}
		}

		public class Mask
		{
			public Layer Layer;
			public Rectangle Rect;
			public byte DefaultColor;
			public byte Flags;

			public Mask(Layer layer)
			{
				Layer = layer;
			}
		}

		public class BlendingRanges
		{
			public Layer Layer;
			public byte[] Data = new byte[0];

			public BlendingRanges(Layer layer)
			{
				Layer = layer;
			}
		}

		public PsdFile PsdFile;
		public Rectangle Rect;
		public List<Channel> Channels = new List<Channel>();
		public SortedList<short, Channel> SortedChannels = new SortedList<short, Channel>();
		public string BlendModeKey = "norm";
		public byte Opacity = 255;
		public bool Clipping;
		public bool Visible = true;
		public string Name = "";
		public Mask MaskData;
		public BlendingRanges BlendingRangesData;

		public Layer(PsdFile psdFile)
		{
			PsdFile = psdFile;
			psdFile.Layers.Add(this);
		}

		internal Layer(PsdFile psdFile, BinaryReverseReader reader) : this(psdFile)
		{
			int top = reader.ReadInt32();
			int left = reader.ReadInt32();
			int bottom = reader.ReadInt32();
			int right = reader.ReadInt32();
			Rect = new Rectangle(left, top, right - left, bottom - top);
			for (int i = reader.ReadUInt16(); i > 0; i--)
			{
				Channel channel = new Channel(reader.ReadInt16(), this);
				channel.Length = reader.ReadInt32();
			}
			if (reader.ReadFourCC() != "8BIM")
				throw new IOException("Bad layer record");
			BlendModeKey = reader.ReadFourCC();
			Opacity = reader.ReadByte();
			Clipping = reader.ReadByte() != 0;
			Visible = (reader.ReadByte() & 2) == 0;
			reader.ReadByte();

			Stream stream = reader.BaseStream;
			long end = reader.ReadInt32();
			end += stream.Position;

			MaskData = new Mask(this);
			long next = reader.ReadInt32();
			next += stream.Position;
			if (next - stream.Position >= 18)
			{
				top = reader.ReadInt32();
				left = reader.ReadInt32();
				bottom = reader.ReadInt32();
				right = reader.ReadInt32();
				MaskData.Rect = new Rectangle(left, top, right - left, bottom - top);
				MaskData.DefaultColor = reader.ReadByte();
				MaskData.Flags = reader.ReadByte();
			}
			stream.Position = next;

			BlendingRangesData = new BlendingRanges(this);
			BlendingRangesData.Data = reader.ReadExactly(reader.ReadInt32());
			Name = reader.ReadPascalString(4);

			// Additional layer information: the Unicode name, when there is one, replaces the
			// Pascal one.
			while (stream.Position + 12 <= end)
			{
				reader.ReadFourCC();
				string key = reader.ReadFourCC();
				next = reader.ReadInt32();
				next += stream.Position;
				// Only the Unicode name is taken from the additional layer information; every
				// other block is skipped and not kept, where the library keeps these blocks and
				// writes them back on save.
				if (key == "luni")
					Name = Encoding.BigEndianUnicode.GetString(reader.ReadExactly(reader.ReadInt32() * 2)).TrimEnd('\0');
				stream.Position = next;
			}
			stream.Position = end;
		}

		internal void LoadChannelData(BinaryReverseReader reader)
		{
			foreach (Channel channel in Channels)
			{
				long end = reader.BaseStream.Position + channel.Length;
				if (channel.Length >= 2)
				{
					channel.ImageCompression = (ImageCompression)reader.ReadInt16();
					Rectangle rect = channel.ID < -1 ? MaskData.Rect : Rect;
					int rowBytes = PsdFile.BytesPerRow(rect.Width);
					byte[] data = reader.ReadExactly(channel.Length - 2);
					if (channel.ImageCompression == ImageCompression.Raw)
						channel.ImageData = data;
					else if (channel.ImageCompression == ImageCompression.Rle)
					{
						channel.ImageData = new byte[rect.Height * rowBytes];
						int pos = 2 * rect.Height;
						for (int y = 0; y < rect.Height && 2 * y + 1 < data.Length && pos <= data.Length; y++)
						{
							int count = (data[2 * y] << 8) | data[2 * y + 1];
							RleCodec.Decode(data, pos, System.Math.Min(count, data.Length - pos), channel.ImageData, y * rowBytes, rowBytes);
							pos += count;
						}
					}
				}
				reader.BaseStream.Position = end;
			}
		}

		internal void SaveRecord(BinaryReverseWriter writer)
		{
			writer.Write(Rect.Top);
			writer.Write(Rect.Left);
			writer.Write(Rect.Bottom);
			writer.Write(Rect.Right);
			writer.Write((short)Channels.Count);
			foreach (Channel channel in Channels)
			{
				channel.Encoded = Encode(channel);
				writer.Write(channel.ID);
				writer.Write(2 + channel.Encoded.Length);
			}
			writer.Write(Encoding.ASCII.GetBytes("8BIM"));
			writer.Write(Encoding.ASCII.GetBytes((BlendModeKey + "    ").Substring(0, 4)));
			writer.Write(Opacity);
			writer.Write((byte)(Clipping ? 1 : 0));
			writer.Write((byte)(Visible ? 0 : 2));
			writer.Write((byte)0);

			using (new LengthWriter(writer))
			{
				if (MaskData == null || MaskData.Rect.IsEmpty)
					writer.Write(0);
				else
				{
					writer.Write(20);
					writer.Write(MaskData.Rect.Top);
					writer.Write(MaskData.Rect.Left);
					writer.Write(MaskData.Rect.Bottom);
					writer.Write(MaskData.Rect.Right);
					writer.Write(MaskData.DefaultColor);
					writer.Write(MaskData.Flags);
					writer.Write((short)0);
				}
				// Without data of their own, the ranges pass everything: composite gray, then each
				// channel, source and destination 0..255.
				byte[] ranges = BlendingRangesData == null ? new byte[0] : BlendingRangesData.Data;
				if (ranges.Length == 0)
				{
					ranges = new byte[8 * (1 + Channels.Count)];
					for (int i = 2; i < ranges.Length; i += 4)
						ranges[i] = ranges[i + 1] = 255;
				}
				writer.Write(ranges.Length);
				writer.Write(ranges);

				// Pascal name (Latin-1, padded to 4 bytes), then the full name as Unicode.
				string name = Name ?? "";
				int length = System.Math.Min(name.Length, 255);
				writer.Write((byte)length);
				for (int i = 0; i < length; i++)
					writer.Write((byte)(name[i] < 256 ? name[i] : '?'));
				for (int i = length + 1; i % 4 != 0; i++)
					writer.Write((byte)0);
				writer.Write(Encoding.ASCII.GetBytes("8BIMluni"));
				using (new LengthWriter(writer))
				{
					writer.Write(name.Length);
					writer.Write(Encoding.BigEndianUnicode.GetBytes(name));
					if (name.Length % 2 != 0)
						writer.Write((short)0);
				}
			}
		}

		internal void SaveChannelData(BinaryReverseWriter writer)
		{
			foreach (Channel channel in Channels)
			{
				writer.Write((short)channel.ImageCompression);
				writer.Write(channel.Encoded);
			}
		}

		private byte[] Encode(Channel channel)
		{
			Rectangle rect = channel.ID < -1 && MaskData != null ? MaskData.Rect : Rect;
			int rowBytes = PsdFile.BytesPerRow(rect.Width);
			byte[] data = channel.ImageData ?? new byte[rect.Height * rowBytes];
			if (channel.ImageCompression != ImageCompression.Rle)
			{
				channel.ImageCompression = ImageCompression.Raw;
				return data;
			}
			MemoryStream ms = new MemoryStream();
			BinaryReverseWriter w = new BinaryReverseWriter(ms);
			byte[][] rows = new byte[rect.Height][];
			for (int y = 0; y < rect.Height; y++)
			{
				rows[y] = RleCodec.Encode(data, y * rowBytes, rowBytes);
				w.Write((short)rows[y].Length);
			}
			foreach (byte[] row in rows)
				w.Write(row);
			w.Flush();
			return ms.ToArray();
		}
	}
}
