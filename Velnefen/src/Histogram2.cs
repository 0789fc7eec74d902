/*
 * Holds a histogram's counts with statistics computed once in the constructor: the lowest and
 * highest non-zero bins, plus mean, standard deviation and median from Statistics.
 */
using System;

namespace Velnefen
{
	public class Histogram2
	{
		private int[] values;
		private double mean;
		private double stdDev;
		private int median;
		private int min;
		private int max;

		public int[] Values{get{return values;}}
		public double Mean{get{return mean;}}
		public double StdDev{get{return stdDev;}}
		public int Median{get{return median;}}
		public int Min{get{return min;}}
		public int Max{get{return max;}}

		public Histogram2(int[] values)
		{
			this.values = values;

			int i;
			int len=values.Length;

            max = 0;
			// min starts at the array length and max at 0, so an all-zero histogram leaves min
			// equal to Length and max at 0.
			min = len;

			for( i = 0; i < len; i++ )
			{
				if(values[i]!=0)
				{
					if(i>max)
						max = i;

					if(i<min)
						min=i;
				}
			}

			mean=Statistics.Mean(values);
			stdDev=Statistics.StdDev(values);
			
			median=Statistics.Median(values);
	
		}

		public Range GetRange(double percent)
		{
			return Statistics.GetRange(values, percent);
		}
	}
}
