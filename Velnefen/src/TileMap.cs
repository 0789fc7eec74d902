using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using RenleZa;

namespace Velnefen
{
    /// <summary>
    /// Cuts a large image into square tiles so that a zoomed-in view draws only the tiles that
    /// meet the clip. TileMap2 does the same for zoomed-out views with resized tiles.
    /// </summary>
    public class TileMap
    {
        public static int TILE_SIZE = 256;
        public static int TILE_SIZE_SQUARE = TILE_SIZE * TILE_SIZE;

        private Bitmap[,] tiles;

        /// <summary>
        /// The last column and row hold what is left of the image, so they can be smaller.
        /// </summary>
        public void CreateTiles(Bitmap image)
        {
            Dispose();
            int x = (image.Width + TILE_SIZE - 1) / TILE_SIZE;
            int y = (image.Height + TILE_SIZE - 1) / TILE_SIZE;
            tiles = new Bitmap[x, y];
            for (int i = 0; i < x; i++)
            {
                for (int j = 0; j < y; j++)
                {
                    Rectangle rect = new Rectangle(i * TILE_SIZE, j * TILE_SIZE, Math.Min(TILE_SIZE, image.Width - i * TILE_SIZE), Math.Min(TILE_SIZE, image.Height - j * TILE_SIZE));
                    tiles[i, j] = image.Clone(rect, image.PixelFormat);
                }
            }
        }

        public bool Draw(bool isFloating, Graphics g, Bitmap image, Rectangle virtualRect, float aScale, ImageAttributes imageAttrs, MethodInvoker outOfMemory, bool zoomNormal)
        {
            return Draw(isFloating, g, image, Rectangle.Round(g.ClipBounds), virtualRect, aScale, imageAttrs, outOfMemory, zoomNormal);
        }

        /// <summary>
        /// Draws the tiles of image that meet clientRect and the clip, scaled so the whole image
        /// fills virtualRect. Returns false, so the caller draws the image some other way, when
        /// there are no tiles, the view is zoomed to fit, or memory ran out (outOfMemory is then
        /// called to free some).
        /// </summary>
        public bool Draw(bool isFloating, Graphics g, Bitmap image, Rectangle clientRect, Rectangle virtualRect, float aScale, ImageAttributes imageAttrs, MethodInvoker outOfMemory, bool zoomNormal)
        {
            if (tiles == null || !zoomNormal || image == null || image.Width == 0 || image.Height == 0)
            {
                return false;
            }
            try
            {
                float fx = (float)virtualRect.Width / image.Width;
                float fy = (float)virtualRect.Height / image.Height;
                RectangleF clip = g.ClipBounds;
                clip.Intersect(clientRect);
                for (int i = 0; i < tiles.GetLength(0); i++)
                {
                    for (int j = 0; j < tiles.GetLength(1); j++)
                    {
                        Bitmap tile = tiles[i, j];
                        RectangleF dst = new RectangleF(virtualRect.X + i * TILE_SIZE * fx, virtualRect.Y + j * TILE_SIZE * fy, tile.Width * fx, tile.Height * fy);
                        if (!dst.IntersectsWith(clip))
                        {
                            continue;
                        }
                        Rectangle dstRect = new Rectangle((int)dst.X, (int)dst.Y, (int)Math.Ceiling(dst.Width), (int)Math.Ceiling(dst.Height));
                        if (imageAttrs != null)
                        {
                            g.DrawImage(tile, dstRect, 0, 0, tile.Width, tile.Height, GraphicsUnit.Pixel, imageAttrs);
                        }
                        else
                        {
                            g.DrawImage(tile, dstRect, new Rectangle(0, 0, tile.Width, tile.Height), GraphicsUnit.Pixel);
                        }
                    }
                }
                return true;
            }
            catch (OutOfMemoryException)
            {
                Dispose();
                if (outOfMemory != null)
                {
                    outOfMemory();
                }
            }
            catch (Exception e)
            {
                MyMessageBox.ErrorBoxDev(e);
            }
            return false;
        }

        public void Dispose()
        {
            if (tiles != null)
            {
                foreach (Bitmap tile in tiles)
                {
                    if (tile != null)
                    {
                        tile.Dispose();
                    }
                }
                tiles = null;
            }
        }
    }
}
