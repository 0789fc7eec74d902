/*
 * Pairs a FractalSettings object with a path string; both are stored exactly as given, with no
 * checks.
 */
namespace FractalLibrary
{
    public class Favorite
    {
        public FractalSettings settings = null;
        public string path = "";
        public Favorite(FractalSettings settings, string path)
        {
            this.settings = settings;
            this.path = path;
        }

    }
}
