/*
 * Lists fractal kinds numbered from zero, with None held apart at -1.
 */
namespace FractalLibrary
{
  public enum FractalType
  {
    Mandelbrot = 0,
    CubicMandelbrot = 1,
    QuarticMandelbrot = 2,
    Julia = 3,
    Newton = 4,
    None = -1
  };
}
