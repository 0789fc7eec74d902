// Stand-in for an outside PSD library (namespace PhotoshopFile), written for this program's callers
// (MyPsdFile, MyImage): reads and writes a Photoshop PSD file (version 1) with its header, the
// resolution resource, the layers with their channels, and the merged image, raw or RLE.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace PhotoshopFile
{
	public class PsdFile
	{
		public enum ColorModes
		{
			Bitmap = 0,
			Grayscale = 1,
			Indexed = 2,
			RGB = 3,
			CMYK = 4,
			Multichannel = 7,
			Duotone = 8,
			Lab = 9
		}

		public int Rows;
		public int Columns;
		public int Channels;
		public int Depth = 8;
		public ColorModes ColorMode = ColorModes.RGB;
		public byte[] ColorModeData = new byte[0];
		public ResolutionInfo Resolution = new ResolutionInfo();
		public List<Layer> Layers = new List<Layer>();
		/// <summary>Merged image, one plane per channel, rows of (Columns * Depth + 7) / 8 bytes.</summary>
		public byte[][] ImageData;
		public ImageCompression ImageCompression = ImageCompression.Raw;

		/// <summary>
		/// True when the channel after the colour channels holds the transparency of the merged
		/// image (a negative layer count in the file).
		/// </summary>
		public bool AbsoluteAlpha;

		public PsdFile()
		{
		}

		/// <summary>Channels that carry colour: 4 for CMYK, 3 for RGB and Lab, else 1.</summary>
		internal int ColorChannels
		{
			get
			{
				if (ColorMode == ColorModes.CMYK)
					return 4;
				if (ColorMode == ColorModes.RGB || ColorMode == ColorModes.Lab)
					return 3;
				return 1;
			}
		}

		internal int BytesPerRow(int width)
		{
			return (width * Depth + 7) / 8;
		}

		public void Load(string fileName, Velnefen.Document doc)
		{
			using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
			{
				BinaryReverseReader reader = new BinaryReverseReader(stream);
				if (reader.ReadFourCC() != "8BPS" || reader.ReadInt16() != 1)
					throw new IOException("Not a Photoshop file: " + fileName);
				reader.ReadExactly(6);
				Channels = reader.ReadInt16();
				Rows = reader.ReadInt32();
				Columns = reader.ReadInt32();
				Depth = reader.ReadInt16();
				ColorMode = (ColorModes)reader.ReadInt16();
				ColorModeData = reader.ReadExactly(reader.ReadInt32());

				// Image resources: only the resolution is used.
				long end = reader.ReadInt32();
				end += stream.Position;
				while (stream.Position + 12 <= end)
				{
					reader.ReadFourCC();
					short id = reader.ReadInt16();
					reader.ReadPascalString(2);
					int size = reader.ReadInt32();
					long next = stream.Position + size + (size & 1);
					if (id == ResolutionInfo.ID && size >= 16)
						Resolution = new ResolutionInfo(reader);
					stream.Position = next;
				}
				stream.Position = end;

				// Layer and mask information
				end = reader.ReadInt32();
				end += stream.Position;
				Layers.Clear();
				if (end >= stream.Position + 4)
				{
					int layerInfoLength = reader.ReadInt32();
					if (layerInfoLength > 0)
					{
						short count = reader.ReadInt16();
						AbsoluteAlpha = count < 0;
						for (int i = Math.Abs((int)count); i > 0; i--)
							new Layer(this, reader);
						foreach (Layer layer in Layers)
							layer.LoadChannelData(reader);
					}
				}
				stream.Position = end;

				// Merged image
				ImageCompression = (ImageCompression)reader.ReadInt16();
				int rowBytes = BytesPerRow(Columns);
				ImageData = new byte[Channels][];
				for (int c = 0; c < Channels; c++)
					ImageData[c] = new byte[Rows * rowBytes];
				if (ImageCompression == ImageCompression.Raw)
				{
					for (int c = 0; c < Channels; c++)
						ImageData[c] = reader.ReadExactly(Rows * rowBytes);
				}
				else if (ImageCompression == ImageCompression.Rle)
				{
					int[] counts = new int[Channels * Rows];
					for (int i = 0; i < counts.Length; i++)
						counts[i] = reader.ReadUInt16();
					for (int i = 0; i < counts.Length; i++)
					{
						byte[] row = reader.ReadExactly(counts[i]);
						RleCodec.Decode(row, 0, row.Length, ImageData[i / Rows], (i % Rows) * rowBytes, rowBytes);
					}
				}
				else
					ImageData = null;
			}
		}

		public void Save(string fileName)
		{
			using (FileStream stream = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite))
			{
				BinaryReverseWriter writer = new BinaryReverseWriter(stream);
				writer.Write(Encoding.ASCII.GetBytes("8BPS"));
				writer.Write((short)1);
				writer.Write(new byte[6]);
				writer.Write((short)Channels);
				writer.Write(Rows);
				writer.Write(Columns);
				writer.Write((short)Depth);
				writer.Write((short)ColorMode);
				writer.Write(ColorModeData.Length);
				writer.Write(ColorModeData);

				using (new LengthWriter(writer))
				{
					// Only the resolution resource is written, where the library writes back every
					// image resource it loaded.
					if (Resolution != null)
						Resolution.Save(writer);
				}

				using (new LengthWriter(writer))
				{
					using (new LengthWriter(writer))
					{
						if (Layers.Count > 0)
						{
							long start = stream.Position;
							writer.Write((short)(Channels > ColorChannels ? -Layers.Count : Layers.Count));
							foreach (Layer layer in Layers)
								layer.SaveRecord(writer);
							foreach (Layer layer in Layers)
								layer.SaveChannelData(writer);
							if ((stream.Position - start) % 2 != 0)
								writer.Write((byte)0);
						}
					}
					// Global layer mask information: none.
					writer.Write(0);
				}

				if (ImageCompression != ImageCompression.Rle)
					ImageCompression = ImageCompression.Raw;
				writer.Write((short)ImageCompression);
				int rowBytes = BytesPerRow(Columns);
				byte[][] planes = new byte[Channels][];
				for (int c = 0; c < Channels; c++)
					planes[c] = ImageData != null && c < ImageData.Length && ImageData[c] != null ? ImageData[c] : new byte[Rows * rowBytes];
				if (ImageCompression == ImageCompression.Rle)
				{
					byte[][] rows = new byte[Channels * Rows][];
					for (int i = 0; i < rows.Length; i++)
						rows[i] = RleCodec.Encode(planes[i / Rows], (i % Rows) * rowBytes, rowBytes);
					foreach (byte[] row in rows)
						writer.Write((short)row.Length);
					foreach (byte[] row in rows)
						writer.Write(row);
				}
				else
				{
					foreach (byte[] plane in planes)
						writer.Write(plane, 0, Rows * rowBytes);
				}
				writer.Flush();
			}
		}
	}
}
