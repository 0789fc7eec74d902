using System.Drawing;

namespace PopArtLibrary
{
	/// <summary>
	/// The curves of hue, saturation and brightness over Curves' HSB table (0..HSBCurve.entries - 1).
	/// </summary>
	public class CurveControlHsb : CurveControl
	{
		protected override int MaxValue { get { return Velnefen.HSBCurve.entries - 1; } }
		protected override Color[] ChannelColors { get { return new Color[] { Color.DarkOrange, Color.DarkMagenta, Color.DimGray }; } }
	}
}
