/*
 * Declares a delegate type that takes a window handle and returns a Bitmap.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace BraraTix.Graphic
{
    public delegate System.Drawing.Bitmap CaptureHandleDelegateHandler( IntPtr handle );
}
