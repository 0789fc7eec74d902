namespace ColorSpace
{
	/// <summary>
	/// The colours of the Ministeck mosaic pieces.
	/// </summary>
	public static class Ministeck
	{
		/// <summary>
		/// Each entry is a name followed by three components, all within 0 to 255 here. The static
		/// array is shared, so its order is the order every caller sees.
		/// </summary>
		public static MinisteckColor[] colors = new MinisteckColor[] {
			new MinisteckColor("White", 255, 255, 255), new MinisteckColor("Black", 0, 0, 0), new MinisteckColor("Red", 204, 0, 0),
			new MinisteckColor("Blue", 0, 51, 153), new MinisteckColor("Yellow", 255, 204, 0), new MinisteckColor("Green", 0, 128, 0),
			new MinisteckColor("Orange", 255, 102, 0), new MinisteckColor("Brown", 102, 51, 0), new MinisteckColor("Grey", 128, 128, 128),
			new MinisteckColor("Light blue", 102, 178, 255), new MinisteckColor("Pink", 255, 153, 204), new MinisteckColor("Beige", 230, 200, 160)
		};
	}
}
