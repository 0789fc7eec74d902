/*
 * Holds a name, up to three colors and a horizontal flag; each constructor sets only the colors it
 * is given and records how many in Count, so any color it does not set keeps the default Color
 * value.
 */
using System.Drawing;

namespace PopArtLibrary {
    public class Country {

        public string Name = "";
        public Color Color1;
        public Color Color2;
        public Color Color3;
        public Color Color4;
        /// <summary>
        /// Defaults to 3, but every constructor overwrites it with the number of colors it
        /// received.
        /// </summary>
        public int Count = 3;
        public bool Horizontal = true;

        /// <summary>
        /// Leaves Horizontal at its default of true, since a single color has no direction.
        /// </summary>
        public Country(string name, Color color1) {
            Name = name;
            Color1 = color1;
            Count = 1;
        }

        public Country(string name, Color color1, Color color2, bool horizontal) {
            Name = name;
            Color1 = color1;
            Color2 = color2;
            Horizontal = horizontal;
            Count = 2;
        }

        public Country(string name, Color color1, Color color2, Color color3, bool horizontal) {
            Name = name;
            Color1 = color1;
            Color2 = color2;
            Color3 = color3;
            Horizontal = horizontal;
            Count = 3;
        }
    }
}
