/*
 * Grayscale filter that passes the weights 0.299, 0.587 and 0.114 to the base class. It has no
 * settings.
 */
namespace RenleZa
{
	public class GrayscaleY : Grayscale
	{
		public override IFilter Clone()
		{
			return new GrayscaleY();
		}

		public override void Open(string file)
		{
		}

		public override string Save()
		{
			return "";
		}

		public GrayscaleY() : base(0.299f, 0.587f, 0.114f)
		{
		}
	}
}
