/*
 * Groups a name with one, two or three colors. Each constructor stores the colors it takes and
 * sets Count to how many there are. The two- and three-color forms also record a horizontal or
 * vertical layout.
 */
using System.Drawing;

namespace PopArtLibrary
{
    public class Country
    {
        public string Name = "";
        /// <summary>
        /// Colors a constructor does not take keep the default Color value, so Count tells which
        /// ones are meaningful.
        /// </summary>
        public Color Color1, Color2, Color3, Color4;
        public int Count = 3;
        public bool Horizontal = true;

        public Country(string name, Color color1)
        {
            Name = name;
            Color1 = color1;
            // The one-color form leaves Horizontal at its default of true.
            Count = 1;
        }

        public Country(string name, Color color1, Color color2, bool horizontal)
        {
            Name = name;
            Color1 = color1;
            Color2 = color2;
            Horizontal = horizontal;
            Count = 2;
        }

        public Country(string name, Color color1, Color color2, Color color3, bool horizontal)
        {
            Name = name;
            Color1 = color1;
            Color2 = color2;
            Color3 = color3;
            Horizontal = horizontal;
            Count = 3;
        }
    }
}
