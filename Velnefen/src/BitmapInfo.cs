/*
 * Plain data holders. PosInfo pairs an integer position with an angle, and StdDev ties an (i, j)
 * pair to a standard deviation. BitmapInfo gathers a bitmap and its source: a string, a
 * GraphicsPath or a FileInfo, one per constructor. It also holds a stddev grid, four mean colours
 * and a list of StdDev entries.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using RenleZa;

namespace RenleZa
{
	// bitmaps
	public class PosInfo
	{
		public int X;
		public int Y;
		public float angle;
		
		public PosInfo(int X, int Y, float angle)
		{
			this.X = X;
			this.Y = Y;
			this.angle = angle;
		}
	}

	public class StdDev
	{
		public int i;
		public int j;
		public double stddev;

		public StdDev(int i, int j, double stddev)
		{
			this.i = i;
			this.j = j;
			this.stddev = stddev;
		}
	}


	public class BitmapInfo
	{
		public string s;
		public Bitmap bm;
		public FileInfo fileInfo;
		public GraphicsPath gp;
		public double[,]stddev;
		public int refCount;
		public bool isbigPainting;
		public Color[] mean = new Color[4];
		public List<StdDev> sortedStddev = new List<StdDev>();
		public BitmapInfo(string s)
		{
			this.s = s;
		}
		public BitmapInfo(GraphicsPath gp)
		{
			this.gp = gp;
		}
		public BitmapInfo(FileInfo fileInfo)
		{
			this.fileInfo = fileInfo;
		}
		/// <summary>
		/// Frees the bitmap through Utility.DisposeImage and clears the list. mean and sortedStddev
		/// are left null, so the object cannot be used again.
		/// </summary>
		public void Dispose()
		{
			Utility.DisposeImage(ref bm);
			mean = null;
			sortedStddev.Clear();
			sortedStddev = null;
		}
	}
}
