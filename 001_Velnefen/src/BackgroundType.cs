using System.Drawing.Drawing2D;
using System.Drawing;
using System.Windows.Forms;

using AdobeColorPicker;

namespace RenleZa
{
    /// <summary>
    /// DaliStyle sits with the ordinary background sources.
    /// </summary>
    public enum BackgroundType
    {
        CurrentImage,
        Color,
        Transparent,
        Gradient,
        Image,
        DaliStyle
    }
}
