/*
 * Six styles, Dots to None, valued 0 to 5.
 */
using System.Windows.Forms;

namespace RenleZa
{
    public enum LichStyle
    {
        Dots,
        Solid,
        Stripes1,
        Stripes2,
        Vertical,
        None
    }
}
