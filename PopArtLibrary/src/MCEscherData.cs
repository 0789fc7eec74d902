using System;
using System.Drawing;
using RenleZa;

namespace PopArtLibrary
{
	/// <summary>
	/// The editable outline of one MCEscher motif in its 100-unit design square: p1 and p2 are the
	/// two free edges (MCEscher builds the other edges from them), eye1/eye2/eyeSize the eyes.
	/// </summary>
	public class MCEscherData
	{
		public EscherType type;
		public PointF[] p1;
		public PointF[] p2;
		public PointF eye1;
		public PointF eye2;
		public float eyeSize;

		public MCEscherData(EscherType type)
		{
			this.type = type;
			ResetPoints();
		}

		/// <summary>
		/// Straight edges: with them the motif is the plain tile (square, rhombus, diamond or
		/// triangle) that MCEscher's symmetry turns the edges into.
		/// </summary>
		public void ClearPoints()
		{
			switch (type)
			{
				case EscherType.Horsemen:
				case EscherType.Swans:
					p1 = new PointF[] { new PointF(0, 50), new PointF(50, 0) };
					p2 = new PointF[] { new PointF(50, 0), new PointF(100, 50) };
					break;
				case EscherType.StrongMen:
					p1 = new PointF[] { new PointF(0, 100), new PointF(100, 0) };
					p2 = new PointF[] { new PointF(100, 0), new PointF(200, 100) };
					break;
				case EscherType.FlyingFish:
				case EscherType.Birds:
					p1 = new PointF[] { new PointF(0, 0), new PointF(100, 0) };
					p2 = new PointF[] { new PointF(100, 0), MyMath.Rotate(Math.PI / 3, new PointF(100, 0)) };
					break;
				default:
					p1 = new PointF[] { new PointF(0, 100), new PointF(0, 0) };
					p2 = new PointF[] { new PointF(0, 0), new PointF(100, 0) };
					break;
			}
		}

		/// <summary>
		/// Straight edges split into four parts each, so there are points to drag, and the eyes in
		/// the upper part of the tile.
		/// </summary>
		public void ResetPoints()
		{
			ClearPoints();
			p1 = Split(p1[0], p1[1], 4);
			p2 = Split(p2[0], p2[1], 4);
			bool triangle = type == EscherType.FlyingFish || type == EscherType.Birds;
			eye1 = triangle ? new PointF(40, 20) : new PointF(35, 30);
			eye2 = triangle ? new PointF(60, 20) : new PointF(65, 30);
			eyeSize = 8;
		}

		private static PointF[] Split(PointF a, PointF b, int parts)
		{
			PointF[] p = new PointF[parts + 1];
			for (int i = 0; i <= parts; i++)
				p[i] = new PointF(a.X + (b.X - a.X) * i / parts, a.Y + (b.Y - a.Y) * i / parts);
			return p;
		}

		/// <summary>
		/// Fields p1, p2, eye1, eye2, eyeSize, each led by the separator, so the saved types of
		/// MCEscher can be joined and the first separator dropped.
		/// </summary>
		public string Save(FilterIO filterIO)
		{
			string sep = filterIO.SEPERATOR;
			return sep + filterIO.SavePointFArray(p1, 2) + sep + filterIO.SavePointFArray(p2, 2) + sep +
				filterIO.SavePointF(eye1, 2) + sep + filterIO.SavePointF(eye2, 2) + sep + filterIO.SaveFloat1(eyeSize, 2);
		}

		/// <summary>
		/// Reads the fields Save wrote from field index of s and returns the index after them.
		/// </summary>
		public int Open(FilterIO filterIO, string s, int index)
		{
			string[] a = filterIO.Split(s);
			p1 = ReadPoints(filterIO, a, ref index);
			p2 = ReadPoints(filterIO, a, ref index);
			eye1 = filterIO.StringToPointF(a[index++]);
			eye2 = filterIO.StringToPointF(a[index++]);
			eyeSize = Single.Parse(a[index++], System.Globalization.NumberFormatInfo.InvariantInfo);
			return index;
		}

		private static PointF[] ReadPoints(FilterIO filterIO, string[] a, ref int index)
		{
			PointF[] p = new PointF[Int32.Parse(a[index++])];
			for (int i = 0; i < p.Length; i++)
				p[i] = filterIO.StringToPointF(a[index++]);
			return p;
		}
	}
}
