using System.Collections.Generic;
using System.Drawing;

namespace CollageMaker
{
	/// <summary>
	/// The layouts for MIN_PHOTOS to MAX_PHOTOS photos, made from the photo count: one row, one
	/// column, two rows or two columns split at every place, and one large photo beside or above
	/// the others. PhotoCount chooses the layouts TemplateCount and GetTemplate give.
	/// </summary>
	public class Collage
	{
		public const int MIN_PHOTOS = 2;
		public const int MAX_PHOTOS = 6;

		private List<CollageTemplate>[] templates = new List<CollageTemplate>[MAX_PHOTOS + 1];
		private int photoCount = 4;

		public Collage()
		{
			for (int n = MIN_PHOTOS; n <= MAX_PHOTOS; n++)
			{
				List<CollageTemplate> list = new List<CollageTemplate>();
				Add(list, Rows(new int[] { n }));
				Add(list, Columns(new int[] { n }));
				for (int k = 1; k < n; k++)
				{
					Add(list, Rows(new int[] { k, n - k }));
					Add(list, Columns(new int[] { k, n - k }));
				}
				if (n > 2)
				{
					Add(list, Columns(new int[] { 1, n - 1 }, 2f / 3));
					Add(list, Rows(new int[] { 1, n - 1 }, 2f / 3));
				}
				templates[n] = list;
			}
		}

		public int PhotoCount
		{
			get { return photoCount; }
			set { photoCount = System.Math.Max(MIN_PHOTOS, System.Math.Min(MAX_PHOTOS, value)); }
		}

		public int TemplateCount
		{
			get { return GetTemplateCount(photoCount); }
		}

		public int GetTemplateCount(int photoCount)
		{
			return photoCount < MIN_PHOTOS || photoCount > MAX_PHOTOS ? 0 : templates[photoCount].Count;
		}

		/// <summary>
		/// Layout index for the current photo count, or null outside the list.
		/// </summary>
		public CollageTemplate GetTemplate(int index)
		{
			List<CollageTemplate> list = templates[photoCount];
			return index >= 0 && index < list.Count ? list[index] : null;
		}

		private static void Add(List<CollageTemplate> list, CollageTemplate t)
		{
			foreach (CollageTemplate u in list) if (u.SameAs(t)) return;
			list.Add(t);
		}

		/// <summary>
		/// Rows holding counts[r] photos each; the first row takes first of the height when it is
		/// given, the rows share it equally otherwise.
		/// </summary>
		private static CollageTemplate Rows(int[] counts, float first = 0)
		{
			CollageTemplate t = Columns(counts, first);
			for (int i = 0; i < t.count; i++) t.rects[i] = new RectangleF(t.rects[i].Y, t.rects[i].X, t.rects[i].Height, t.rects[i].Width);
			return t;
		}

		private static CollageTemplate Columns(int[] counts, float first = 0)
		{
			CollageTemplate t = new CollageTemplate();
			float x = 0;
			for (int c = 0; c < counts.Length; c++)
			{
				float w = first > 0 ? (c == 0 ? first : (1 - first) / (counts.Length - 1)) : 1f / counts.Length;
				for (int i = 0; i < counts[c]; i++) t.rects.Add(new RectangleF(x, (float)i / counts[c], w, 1f / counts[c]));
				x += w;
			}
			return t;
		}
	}
}
