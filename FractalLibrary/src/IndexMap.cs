/*
 * Holds two parallel width-by-height grids of doubles, indexMap and sizeMap, both indexed [x, y].
 * Clone copies them cell by cell into a new map, and Dispose drops both arrays while width and
 * height stay set.
 */
using RenleZa;


namespace FractalLibrary
{
    public class IndexMap
    {
        public double[,] indexMap;
        public double[,] sizeMap;
        public int width = 0;
        public int height = 0;

        /// <summary>
        /// Leaves both arrays null and the size at 0 by 0.
        /// </summary>
        protected IndexMap()
        {
        }

        public IndexMap(int width, int height)
        {
            this.width = width;
            this.height = height;
            indexMap = new double[width, height];
            sizeMap = new double[width, height];
        }
        public int Width { get { return width; } }
        public int Height { get{return height; } }

        /// <summary>
        /// Any exception during allocation or copying is swallowed and null is returned, so callers
        /// must check the result. This includes the null arrays left after Dispose when width and
        /// height are above zero.
        /// </summary>
        public IndexMap Clone()
        {
            IndexMap map;
            try
            {
                map = new IndexMap(width, height);
                for (int x = 0; x < width; x++)
                    for (int y = 0; y < height; y++)
                    {
                        map.indexMap[x, y] = indexMap[x, y];
                        map.sizeMap[x, y] = sizeMap[x, y];
                    }
                return map;
            }
            catch
            {
            }
            return null;
        }
        public void Dispose()
        {
            if (indexMap != null)
            {
                indexMap = null;
            }
            if (sizeMap != null)
            {
                sizeMap = null;
            }
        }
    }
}
