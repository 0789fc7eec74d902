/*
 * Names the background kinds, numbered from 0 in order. The upper-case names at the end are
 * aliases that share the values of CurrentImage, Color, Transparent, Gradient and Texture, so
 * either spelling compares equal.
 */
using System.Drawing.Drawing2D;
using System.Drawing;
using System.Windows.Forms;

using AdobeColorPicker;

namespace RenleZa
{
    public enum BackgroundType
    {
        CurrentImage,
        Color,
        Transparent,
        Gradient,
        Image,
        DaliStyle,
        Shape,
        MCGradient,
        MCShape,
        MultiShape,
        Solid,
        MultiColor,
        SingleColor,
        Sunlight,
        Profile,
        Texture,
        TextureBrush,
        Monochrome,
        VectorMain,
        VectorMain2,
        VectorMixed,
        CURRENT_IMAGE = CurrentImage,
        COLOR = Color,
        TRANSPARENT = Transparent,
        GRADIENT = Gradient,
        TEXTURE = Texture
    }
}
