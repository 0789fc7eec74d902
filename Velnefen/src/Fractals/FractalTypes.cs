/*
 * Fractal colour modes and drawing modes, each numbered from 0.
 */
namespace FractalLibrary
{
    public enum FractalColorMode
    {
        Gradient,
        Gradient3D,
        Hue,
        Hue3D
    }

    public enum FractalDrawMode
    {
        Mandelbrot,
        Julia,
        None
    }
}
