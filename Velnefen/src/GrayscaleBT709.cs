/*
 * Converts to grayscale by passing the BT.709 luma weights, which add up to 1, to the Grayscale
 * base class. The static helpers give the same weighted sum for single values.
 */
namespace RenleZa
{
	public class GrayscaleBT709 : Grayscale
	{
		#region IFilter 成员

		public override IFilter Clone()
		{
			return new GrayscaleBT709();
		}

		/// <summary>
		/// The filter has no settings to load or store.
		/// </summary>
		public override void Open(string file)
		{
		}

		public override string Save()
		{
			return "";
		}

		public GrayscaleBT709(): base(0.2125f, 0.7154f, 0.0721f)
		{
		}
		#endregion

		public static int GetGrayscaleBT709(byte R, byte G, byte B)
		{
			// The cast truncates the result. For example, R=100, G=0, B=0 gives 21.25, which
			// becomes 21.
			return (int)(0.2125f * R + 0.7154f * G + 0.0721f * B);
		}

		public static int GetGrayscaleBT709(int R, int G, int B)
		{
			return (int)(0.2125f * R + 0.7154f * G + 0.0721f * B);
		}

		public static float GetGrayscaleBT709(float R, float G, float B)
		{
			return 0.2125f * R + 0.7154f * G + 0.0721f * B;
		}
	}
}
