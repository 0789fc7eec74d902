namespace ColorSpace
{
	/// <summary>
	/// The colours of the common Lego bricks.
	/// </summary>
	public static class Lego
	{
		/// <summary>
		/// Entries are read in this order. The array is a static field that is not readonly, so an
		/// element replaced anywhere is seen by every user of the class.
		/// </summary>
		public static LegoColor[] colors = new LegoColor[] {
			new LegoColor("White", 242, 243, 242), new LegoColor("Black", 27, 42, 52), new LegoColor("Bright red", 196, 40, 27),
			new LegoColor("Bright blue", 13, 105, 171), new LegoColor("Bright yellow", 245, 205, 47), new LegoColor("Dark green", 40, 127, 70),
			new LegoColor("Bright orange", 218, 133, 64), new LegoColor("Reddish brown", 105, 64, 39), new LegoColor("Medium stone grey", 163, 162, 164),
			new LegoColor("Dark stone grey", 99, 95, 97), new LegoColor("Brick yellow", 215, 197, 153), new LegoColor("Bright green", 75, 151, 74),
			new LegoColor("Medium blue", 110, 153, 201), new LegoColor("Bright reddish violet", 146, 57, 120), new LegoColor("Light purple", 228, 173, 200),
			new LegoColor("Earth blue", 32, 58, 86), new LegoColor("Dark red", 123, 46, 47), new LegoColor("Sand green", 120, 144, 129)
		};
	}
}
