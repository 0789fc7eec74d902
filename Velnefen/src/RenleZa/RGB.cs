namespace RenleZa
{
	/// <summary>
	/// A colour as separate red, green, blue and alpha bytes.
	/// </summary>
	public class RGB
	{
		public byte Alpha = 255;
		public byte Red;
		public byte Green;
		public byte Blue;

		public RGB()
		{
		}

		public RGB(byte red, byte green, byte blue)
		{
			Red = red;
			Green = green;
			Blue = blue;
		}

		public RGB(byte alpha, byte red, byte green, byte blue) : this(red, green, blue)
		{
			Alpha = alpha;
		}
	}
}
