/*
 * Holds a size-by-size grid of single digits, which stays all zero unless the string length is
 * exactly size squared.
 */
namespace PopArtLibrary
{
    public class SquareTile
    {
        public int[,] tiles;
        public int size = 4;

        public SquareTile(int size, string index)
        {
            this.size = size;
            tiles = new int[size, size];
            if (index.Length == size * size)
            {
                for (int i = 0; i < size; i++)
                    for (int j = 0; j < size; j++)
                        tiles[i, j] = int.Parse(index.Substring(i + j * size, 1));
            }
        }
    }
}
