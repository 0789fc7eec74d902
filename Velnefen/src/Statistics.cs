using System;

namespace Velnefen
{
	/// <summary>
	/// Figures of a histogram: values[i] is the number of samples with value i.
	/// </summary>
	public static class Statistics
	{
		public static double Mean(int[] values)
		{
			long total = 0, sum = 0;
			for (int i = 0; i < values.Length; i++)
			{
				total += values[i];
				sum += (long)i * values[i];
			}
			return total == 0 ? 0 : (double)sum / total;
		}

		public static double StdDev(int[] values)
		{
			double mean = Mean(values), sum = 0;
			long total = 0;
			for (int i = 0; i < values.Length; i++)
			{
				total += values[i];
				sum += (i - mean) * (i - mean) * values[i];
			}
			return total == 0 ? 0 : Math.Sqrt(sum / total);
		}

		/// <summary>
		/// The first value at which half of the samples are counted.
		/// </summary>
		public static int Median(int[] values)
		{
			long total = 0;
			foreach (int v in values) total += v;
			long half = total / 2, count = 0;
			for (int i = 0; i < values.Length; i++)
			{
				count += values[i];
				if (count >= half && count > 0) return i;
			}
			return 0;
		}

		/// <summary>
		/// The range that keeps the given fraction (0..1) of the samples, leaving out an equal
		/// share at the low and at the high end.
		/// </summary>
		public static Range GetRange(int[] values, double percent)
		{
			long total = 0;
			foreach (int v in values) total += v;
			long cut = (long)(total * (1 - percent) / 2);
			int min = 0, max = values.Length - 1;
			for (long count = 0; min < max && count + values[min] <= cut; min++) count += values[min];
			for (long count = 0; max > min && count + values[max] <= cut; max--) count += values[max];
			return new Range(min, max);
		}
	}
}
