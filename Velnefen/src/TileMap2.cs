/*
 * Cuts a source bitmap into a grid of tiles that cover a destination rectangle, and scales each
 * tile by a percentage. A tile is built only when Draw first finds it inside the clip bounds, and
 * it stays cached until Dispose releases the whole grid. The constructor only sizes the grid.
 * CreateTile cuts and resizes one cell, and its last row and column are trimmed to the
 * destination's remainder. When memory runs out during Draw, it frees the sibling tile maps in the
 * shared array and retries.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using RenleZa;

namespace Velnefen {
    public class TileMap2 {
	
        public Bitmap[,] tiles;
        private Bitmap image;
        private Rectangle rect;
        public float scale;
	
        /// <summary>
        /// All grid arithmetic in this class uses this truncated integer tile size.
        /// </summary>
        private int tileSize = (int) TileMap.TILE_SIZE;
	
        //---------------------------------------------------------------------
        public TileMap2(Bitmap bm, Rectangle dstRect, float aScale) {			
            try {
                image = bm;
                rect = dstRect;
                scale = aScale;
			
                // Rounds up so a partial tile still gets a cell: a width of 300 with tileSize 128
                // gives 2 full columns plus a remainder of 44, so x is 3.
                int x = rect.Width / tileSize;
                if (rect.Width % tileSize > 0) x++;
				
                int y = rect.Height / tileSize;
                if (rect.Height % tileSize > 0) y++;
				
                tiles = new Bitmap[x, y];
				
            } catch (Exception e) {
                MyMessageBox.ErrorBoxDev(e);
            }
        } //TileMap2
	
        //---------------------------------------------------------------------
        public void CreateTile(int x, int y, int i, int j) {
            // Without an image no tile is made. Below, scale is a percentage, so one destination
            // tile covers tileSize*100/scale source pixels: tileSize 128 at scale 50 covers 256
            // source pixels.
            if (image == null) return;
		
            //tile source
            float srcSize = tileSize * 100.0f / scale;
            int dstWidth = tileSize; //tile width in destination
            int dstHeight = tileSize; //tile height in destination
            float srcWidth = srcSize; //tile width in source
            float srcHeight = srcSize; //tile height in source
		
            // The last column and row get only what remains. With a rect width of 300 and tileSize
            // 128, i=2 gives a dstWidth of 44, and the source width is whatever image width lies
            // past 2*srcSize.
            if (i == x - 1) {
                dstWidth = rect.Width - i * tileSize; //cut size
                srcWidth = image.Width - i * srcSize;
            }
            if (j == y - 1) {
                dstHeight = rect.Height - j * tileSize; //cut size
                srcHeight = image.Height - j * srcSize;
            }
		
            // Every tile is resampled to its destination size with nearest-neighbour
            // interpolation.
            Resize resize = new Resize(dstWidth, dstHeight, InterpolationMode.NearestNeighbor);
		
            //small trick so bitmap don't grow so big (if original bitmap has one dimension
            //  smaller than our tilesize, tile-size will be that dimension)
            if (i == 0 && j == 0 &&
                srcWidth == image.Width && srcHeight == image.Height) {
                // When the whole image fits in cell (0,0), the image is resized directly, with no
                // intermediate clone.
                tiles[i, j] = resize.Apply(image);
                return;
            }

            //make tile screen
            Bitmap bm = (Bitmap) image.Clone(new RectangleF(i * srcSize, j * srcSize, srcWidth, srcHeight), image.PixelFormat);
			
            tiles[i, j] = resize.Apply(bm);
			
            Util.DisposeImage(ref bm);
        } //CreateTile
	
        //---------------------------------------------------------------------
        public int GetLength(int index) {
            // With no grid, both dimensions report 0. Any index other than 0 returns the row
            // count.
            if (tiles == null) return 0;
            else {
                if (index == 0) return tiles.GetLength(0);
                else return tiles.GetLength(1);
            }
        } //GetLength
	
        //---------------------------------------------------------------------
        public void Dispose() { 
            // Each created tile is disposed and cleared, then the grid is dropped. After that,
            // Draw returns false and GetLength returns 0. Repeated calls do nothing more.
            try {
                if (tiles != null) {
                    for (int i = 0; i < tiles.GetLength(0); i++)
                        for (int j = 0; j < tiles.GetLength(1); j++)
                            if (tiles[i, j] != null) {
                                tiles[i, j].Dispose();
                                tiles[i, j] = null;
                            }
				
                    tiles = null;
                }
            } catch (Exception e) {
                MyMessageBox.ErrorBoxDev(e);
            }
        } //Dispose
	
        //---------------------------------------------------------------------
        public bool Draw(Graphics g, Bitmap image, Rectangle bmRect,
                         float aScale, bool useOpacity, int opacity,
                         ImageAttributes imageAttrs, TileMap2[] tileMap2, int tileMapIndex, Document doc) {
            // False means nothing was drawn: either the grid is gone or aScale is 100 or more.
            if (tiles == null || aScale >= 100.0f) return false;
		
            try {
		
                int x = GetLength(0);
                int y = GetLength(1);
		
                int w0 = bmRect.X; //start point x
                // Tiles advance by the full tile size, which matches the drawn size of every tile
                // except those in the trimmed last row and column.
                int xSide = TileMap.TILE_SIZE; //x side size of the tile
		
                for (int i = 0; i < x; i++) {
                    // The loop goes column by column, so the y position restarts at the top of
                    // each column.
                    int h0 = bmRect.Y; //start point y
                    int ySide = TileMap.TILE_SIZE; //y side size of the tile
				
                    for (int j = 0; j < y; j++) {
				
                        //look if the tile is visible
                        RectangleF r = g.ClipBounds;
                        // The tile's full square is tested against the clip bounds, and touching
                        // edges count as visible.
                        if (w0 + xSide >= r.X && h0 + ySide >= r.Y &&
                            w0 <= r.Right && h0 <= r.Bottom) {
					
                            //create tiles if they are not created yet
                            if (tiles[i, j] == null) {
                                try {
                                    CreateTile(x, y, i, j);
						
                                } catch (System.OutOfMemoryException) {
                                    //try recovering by disposing other tiles maps
                                    for (int k = 0; k < tileMap2.Length; k++)
                                        if (tileMap2[k] != null && k != tileMapIndex) {
                                            tileMap2[k].Dispose();
                                            tileMap2[k] = null;
                                        }
							
                                    //try again
                                    try { 
                                        CreateTile(x, y, i, j);
							
                                    } catch (System.OutOfMemoryException) {
                                        // If the second attempt fails and there is no document,
                                        // the method gives up. Otherwise doc.form.OutOfMemory() is
                                        // called before a final attempt, and any failure of that
                                        // attempt returns false.
                                        if (doc == null) return false;
                                        doc.form.OutOfMemory();
                                           
                                        //try again, one more time...
                                        try { 
                                            CreateTile(x, y, i, j);
                                        } catch {
                                            return false;
                                        }
                                    }
                                } catch (Exception ex) {
                                    MyMessageBox.ErrorBoxDev(ex);
                                    return false;
                                }
                            }
					
                            //get rectangle
                            Rectangle r1 = new Rectangle(0, 0, tiles[i, j].Width, tiles[i, j].Height);
                            // The destination uses the tile's own size, so trimmed edge tiles are
                            // drawn unstretched.
                            Rectangle dst = new Rectangle(w0, h0, r1.Width, r1.Height);
					
                            //draw image tile
                            if (useOpacity && opacity != 100)
                                g.DrawImage(tiles[i, j], dst, (int) 0, (int) 0, r1.Width, r1.Height, GraphicsUnit.Pixel, imageAttrs);
						
                            else
                                g.DrawImage(tiles[i, j], dst, r1, GraphicsUnit.Pixel);
                        }
				
                        h0 += ySide;
                    } //for j
				
                    w0 += xSide;
                } //for i
			
                // True is returned only when every column was walked. Unexpected exceptions are
                // shown through ErrorBoxDev and yield false.
                return true;
		
            } catch (Exception e) {
                MyMessageBox.ErrorBoxDev(e);
            }
		
            return false;
		
        } //Draw
    } //TileMap2
} //namespace
