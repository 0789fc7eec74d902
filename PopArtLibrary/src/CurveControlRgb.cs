using System.Drawing;

namespace PopArtLibrary
{
	/// <summary>
	/// The curves of red, green and blue, 0..255 (Curves' RGB mode).
	/// </summary>
	public class CurveControlRgb : CurveControl
	{
		protected override int MaxValue { get { return 255; } }
		protected override Color[] ChannelColors { get { return new Color[] { Color.Red, Color.Green, Color.Blue }; } }
	}
}
