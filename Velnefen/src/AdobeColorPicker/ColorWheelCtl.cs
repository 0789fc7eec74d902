using System;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Design;
using System.Windows.Forms;

namespace AdobeColorPicker
{
    /// <summary>
    /// This declares its own EventHandler in this namespace, so inside it the name no longer refers
    /// to System.EventHandler.
    /// </summary>
    public delegate void EventHandler( object sender, EventArgs e );

	/// <summary>
	/// Different color wedges that are available
	/// </summary>
	public enum eDrawStyle {Hue, Saturation, Brightness, Red, Green, Blue};
}
