/*
 * Four colouring modes: Gradient and Hue, each with a 3D variant.
 */
namespace FractalLibrary
{
    public enum FractalColorMode { Gradient, Gradient3D, Hue, Hue3D }
}
