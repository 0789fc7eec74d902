namespace RenleZa
{
	/// <summary>
	/// A range of doubles from Min to Max.
	/// </summary>
	public struct RangeD
	{
		public double Min;
		public double Max;

		public RangeD(double min, double max)
		{
			Min = min;
			Max = max;
		}

		public double Length { get { return Max - Min; } }
	}
}
