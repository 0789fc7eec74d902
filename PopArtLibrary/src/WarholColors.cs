/*
 * Holds a palette of one to four colors. Colors always has four slots; unused slots are set to
 * white, and Count records how many are real. ToArray returns just the real ones.
 */
using System.Drawing;

namespace PopArtLibrary
{
    public class WarholColors
    {
        public int Count { set; get; }
        /// <summary>
        /// The array is created with each instance, so a palette never shares its slots with
        /// another one.
        /// </summary>
        public Color[] Colors = new Color[4];

        public WarholColors(byte R1, byte G1, byte B1)
        {
            Colors[0] = Color.FromArgb(R1, G1, B1);
            Colors[1] = Color.White;
            Colors[2] = Color.White;
            Colors[3] = Color.White;
            Count = 1;
        }

        public WarholColors(byte R1, byte G1, byte B1, byte R2, byte G2, byte B2)
        {
            Colors[0] = Color.FromArgb(R1, G1, B1);
            Colors[1] = Color.FromArgb(R2, G2, B2);
            Colors[2] = Color.White;
            Colors[3] = Color.White;
            Count = 2;
        }

        public WarholColors(byte R1, byte G1, byte B1, byte R2, byte G2, byte B2, byte R3, byte G3, byte B3)
        {
            Colors[0] = Color.FromArgb(R1, G1, B1);
            Colors[1] = Color.FromArgb(R2, G2, B2);
            Colors[2] = Color.FromArgb(R3, G3, B3);
            Colors[3] = Color.White;
            Count = 3;
        }

        public WarholColors(byte R1, byte G1, byte B1, byte R2, byte G2, byte B2, byte R3, byte G3, byte B3, byte R4, byte G4, byte B4)
        {
            Colors[0] = Color.FromArgb(R1, G1, B1);
            Colors[1] = Color.FromArgb(R2, G2, B2);
            Colors[2] = Color.FromArgb(R3, G3, B3);
            Colors[3] = Color.FromArgb(R4, G4, B4);
            Count = 4;
        }

        /// <summary>
        /// All four slots and the count are copied into this instance's own array, so later changes
        /// to either palette do not affect the other.
        /// </summary>
        public WarholColors(WarholColors myColors)
        {
            Colors[0] = myColors.Colors[0];
            Colors[1] = myColors.Colors[1];
            Colors[2] = myColors.Colors[2];
            Colors[3] = myColors.Colors[3];
            Count = myColors.Count;
        }

        /// <summary>
        /// Returns a new array holding the first Count colors. Example: a two-color palette yields
        /// [Colors[0], Colors[1]], and the white padding is left out.
        /// </summary>
        public Color[] ToArray()
        {
            Color[] myColors = new Color[Count];
            for (int i = 0; i < Count; i++) myColors[i] = Colors[i];
            return myColors;
        }
    }
}
