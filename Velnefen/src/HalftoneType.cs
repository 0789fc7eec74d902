/*
 * Halftone styles with explicit values 0 to 3.
 */
using System.Drawing;
using System.Windows.Forms;

using AdobeColorPicker;

namespace Velnefen
{
    public enum HalftoneType
    {
        Color = 0,
        Monochrome = 1,
        Overlay = 2,
        Pixelate = 3
    }
}
