/*
 * Edge fill modes numbered 0 to 3; Reflection and Continuation are aliases of MirrorDuplicate and
 * Duplicate.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using AdobeColorPicker;
using Microsoft.Win32;

namespace RenleZa
{
    public enum GalleryWrapType { Duplicate, MirrorDuplicate, Stretch, Color, Reflection = MirrorDuplicate, Continuation = Duplicate }
}
