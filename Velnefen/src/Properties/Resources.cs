using System.Drawing;
using System.IO;
using System.Reflection;

namespace Velnefen.Properties
{
    /// <summary>
    /// The program's own pictures. Each comes from the embedded resource of its name when the
    /// build holds one, otherwise it is a blank transparent bitmap of the expected size.
    /// </summary>
    internal class Resources
    {
        internal static Bitmap lock_24
        {
            get { return GetBitmap("lock_24", 24, 24); }
        }

        private static Bitmap GetBitmap(string name, int width, int height)
        {
            Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Velnefen.Properties." + name + ".png");
            if (stream != null)
            {
                using (stream)
                using (Bitmap bm = new Bitmap(stream))
                {
                    return new Bitmap(bm);
                }
            }
            return new Bitmap(width, height);
        }
    }
}
