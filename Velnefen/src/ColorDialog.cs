/*
 * Two enums: the RGB or HSB colour transfer mode, whose lower-case aliases are equal to them, and
 * the flood-fill modes, where NoAntiAliasing shares localColor's value 2.
 */
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Resources;

using IO=System.IO;

using AdobeColorPicker;

namespace RenleZa
{
    public enum ColorTransferMode { RGB, HSB, rgb = RGB, hsb = HSB };
    public enum FloodModeType { Contiguous, Global, localColor, AnyColor, COLOR, PixelColor, FourDirections, NoAntiAliasing = localColor };

}
