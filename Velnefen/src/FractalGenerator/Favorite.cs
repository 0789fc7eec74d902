/*
 * Pairs a set of fractal settings with a path string, both given to the constructor and kept as
 * public fields.
 */
namespace FractalGenerator
{
    public class Favorite
    {
        public Fractals.FractalSettings settings;
        public string path = "";
        public Favorite(Fractals.FractalSettings settings, string path)
        {
            this.settings = settings;
            this.path = path;
        }
    }

}
