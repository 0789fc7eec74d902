// Stand-in for an outside PSD library (namespace PhotoshopFile), written for this program's callers:
// the resolution resource (0x03ED) of a PSD file. HRes and VRes are in the unit that HResUnit and
// VResUnit name; the file itself stores pixels per inch.
using System;
using System.Text;

namespace PhotoshopFile
{
	public class ResolutionInfo
	{
		public enum ResUnit
		{
			PxPerInch = 1,
			PxPerCent = 2
		}

		public enum Unit
		{
			In = 1,
			Cm = 2,
			Pt = 3,
			Picas = 4,
			Columns = 5
		}

		internal const short ID = 0x03ED;

		public short HRes = 72;
		public ResUnit HResUnit = ResUnit.PxPerInch;
		public Unit WidthUnit = Unit.In;
		public short VRes = 72;
		public ResUnit VResUnit = ResUnit.PxPerInch;
		public Unit HeightUnit = Unit.In;

		public ResolutionInfo()
		{
		}

		internal ResolutionInfo(BinaryReverseReader reader)
		{
			double h = reader.ReadInt32() / 65536.0;
			HResUnit = (ResUnit)reader.ReadInt16();
			WidthUnit = (Unit)reader.ReadInt16();
			double v = reader.ReadInt32() / 65536.0;
			VResUnit = (ResUnit)reader.ReadInt16();
			HeightUnit = (Unit)reader.ReadInt16();
			HRes = (short)Math.Round(HResUnit == ResUnit.PxPerCent ? h / 2.54 : h);
			VRes = (short)Math.Round(VResUnit == ResUnit.PxPerCent ? v / 2.54 : v);
		}

		internal void Save(BinaryReverseWriter writer)
		{
			writer.Write(Encoding.ASCII.GetBytes("8BIM"));
			writer.Write(ID);
			writer.WritePascalString("");
			writer.Write(16);
			writer.Write((int)Math.Round((HResUnit == ResUnit.PxPerCent ? HRes * 2.54 : HRes) * 65536));
			writer.Write((short)HResUnit);
			writer.Write((short)WidthUnit);
			writer.Write((int)Math.Round((VResUnit == ResUnit.PxPerCent ? VRes * 2.54 : VRes) * 65536));
			writer.Write((short)VResUnit);
			writer.Write((short)HeightUnit);
		}
	}
}
