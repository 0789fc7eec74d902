/*
 * Keeps one rendered state as a single entry: the bitmap, its IndexMap and the FractalSettings
 * that produced it.
 */
using System.Drawing;

namespace FractalLibrary
{
    public class History
    {
        public FractalSettings settings;
        public Bitmap bm;
        public IndexMap indexMap = null;

        public History()
        {
        }

        public History(Bitmap bm, IndexMap indexMap, FractalSettings settings)
        {
            this.bm = bm;
            this.indexMap = indexMap;
            this.settings = settings;
        }

        /// <summary>
        /// Disposes the bitmap and drops the settings reference while leaving indexMap as it is; a
        /// second call does nothing further.
        /// </summary>
        public void Dispose()
        {
            if (bm != null)
            {
                bm.Dispose();
                bm = null;
            }
            if(settings != null)
            {
                settings = null;
            }
        }
    }
}
