/*
 * Directions of unit conversion among pixels, inches and centimetres, valued 0 to 5, with each
 * pair's two directions next to each other, e.g. PixelToInch 0 and InchToPixel 1.
 */
using System.ComponentModel.Design;
using System.Drawing.Drawing2D;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Windows.Forms.Design.Behavior;

namespace Velnefen
{
    public enum SizeConversionType
    {
        PixelToInch = 0,
        InchToPixel = 1,
        PixelToCentimeter = 2,
        CentimeterToPixel = 3,
        InchToCentimeter = 4,
        CentimeterToInch = 5
    }
}
