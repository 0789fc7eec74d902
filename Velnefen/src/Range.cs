namespace Velnefen
{
	/// <summary>
	/// A range of whole numbers from Min to Max, both included.
	/// </summary>
	public struct Range
	{
		public int Min;
		public int Max;

		public Range(int min, int max)
		{
			Min = min;
			Max = max;
		}

		public int Length { get { return Max - Min; } }
	}
}
