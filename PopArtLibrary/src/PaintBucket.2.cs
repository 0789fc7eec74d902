/*
 * Selects pixels whose colour matches the pixel at a start point within a tolerance. Depending on
 * effectType, it then fills them with a colour or brush, makes them transparent, or only records
 * them. Apply marks the selection in pixelsChecked (0 untested, 1 tested and rejected, 2
 * selected). In FourDirections mode LinearFloodFill4 grows a connected region from the start
 * point; otherwise every matching pixel in the image is marked. For PaintBucket and BitmapToVector
 * the marks, plus the pixelsX/pixelsY lists, are the result and Apply returns null; the tool mode
 * passes a clone to FillBitmap. The flood shares the locked buffer through scan0 and stride, and
 * it hands deep recursion to pointsRemaining.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing.Imaging;
using RenleZa;

namespace PopArtLibrary
{
    public class PaintBucket : Filter
    {
        Point startPoint;
        /// <summary>
        /// startColor is read from the image at startPoint on each Apply; color is the fill colour.
        /// </summary>
        Color startColor=Color.White,color=Color.White;
        /// <summary>
        /// When set, and makeTransparent is off, FillBitmap copies pixels from a brush-painted copy
        /// instead of a solid colour.
        /// </summary>
        Brush brush;
        FloodModeType floodMode;
        int tolerance;
        /// <summary>
        /// Per-channel windows R, G, B, A around startColor; they are not clamped, so they can go
        /// below 0 or above 255.
        /// </summary>
        int[] mincolor=new int[4], maxcolor=new int[4];
        Size bmpsize;
        bool makeTransparent;
        /// <summary>
        /// Makes CheckPixel accept any pixel with alpha below 255, and lets FillBitmap write the
        /// alpha channel.
        /// </summary>
        bool fillTransparent = true;
        /// <summary>
        /// Recursion depth at which LinearFloodFill4 queues a point instead of descending further.
        /// </summary>
        int maxDepth = 100;
        /// <summary>
        /// Set by Apply from the locked bitmap; only valid while that lock is held.
        /// </summary>
        unsafe byte* scan0; 
        int stride;
        Queue<Point> pointsRemaining = new Queue<Point>();
        /// <summary>
        /// Sized one larger than the image on each axis.
        /// </summary>
        public byte[,] pixelsChecked;  
        /// <summary>
        /// Parallel coordinate lists of selected pixels; they are null after the first constructor,
        /// so nothing is recorded then.
        /// </summary>
        public List<int> pixelsX, pixelsY;

        /// <summary>
        /// Tool-mode constructor; Opacity is used as a percentage in FillBitmap's blend.
        /// </summary>
        public PaintBucket(Point pt, Color color, FloodModeType floodMode, int tolerance, int opacity, bool makeAreaTransparent, bool fillTransparentPixels)
        {
            effectType = EffectType.PaintBucketTool;
            StartPoint=pt;
            PaintColor=color;
            this.floodMode=floodMode;
            this.tolerance=tolerance;
            this.makeTransparent= makeAreaTransparent;
            this.fillTransparent = fillTransparentPixels;
            this.Opacity = opacity;
            pixelsX = null;
            pixelsY = null;
        }

        /// <summary>
        /// Selection-only constructor: allocates the coordinate lists and leaves PaintColor at its
        /// white default.
        /// </summary>
        public PaintBucket(Point pt, FloodModeType floodMode, int tolerance, bool vectorize)
        {
            effectType = vectorize ? EffectType.BitmapToVector : EffectType.PaintBucket;
            StartPoint=pt;
            this.floodMode=floodMode;
            this.tolerance=tolerance;
            pixelsX = new List<int>();
            pixelsY = new List<int>();
        }

        public override void Init()
        {
        }

        public override IFilter Clone()
        {
            // Clones go through the tool-mode constructor, so a clone has effectType
            // PaintBucketTool and null coordinate lists, and the brush is not copied.
            return new PaintBucket(StartPoint,PaintColor,floodMode,tolerance,Opacity,makeTransparent,fillTransparent);
        }

        public Brush aBrush
        {
            set{brush=value;} 
            get{return brush;}               
        }      

        public Point StartPoint
        {
            set{ startPoint=value;}
            get{return startPoint;}
        }

        public Color PaintColor
        {
            set{ color=value;}
            get{return color;}
        }

        public int Opacity
        {
            set{ opacity=value;}
            get{return opacity;}
        }
            
        public unsafe override Bitmap Apply(Bitmap srcImg)
        {
            int wdt=srcImg.Width, hgt=srcImg.Height;  
            Bitmap dstImg=null;
            // Selection modes work on srcImg itself; the tool mode fills a copy.
            if (effectType == EffectType.PaintBucket || effectType == EffectType.BitmapToVector)
                dstImg = srcImg;    
            else
                dstImg=(Bitmap)srcImg.Clone();
            // A start point off the image returns dstImg unchanged, which for selection modes is
            // srcImg itself, not null.
            if (startPoint.X < 0 || startPoint.X >= wdt || startPoint.Y < 0 || startPoint.Y >= hgt)
                return dstImg;            
            startColor = dstImg.GetPixel(startPoint.X, startPoint.Y);

            // allocate bounds array

            pixelsChecked = new byte[wdt+1, hgt+1];
            int y, x;

	        // BitmapToVector skips the tolerance windows, since CheckPixel compares RGB exactly in
	        // that mode.
	        if (effectType != EffectType.BitmapToVector)
	        {	
		        // Example: start R 200 with tolerance 30 gives an R window of 170..230.
		        mincolor[0]=startColor.R-tolerance;
		        mincolor[1]=startColor.G-tolerance;
		        mincolor[2]=startColor.B-tolerance;
                mincolor[3]=startColor.A-tolerance;
		        maxcolor[0]=startColor.R+tolerance;
		        maxcolor[1]=startColor.G+tolerance;
		        maxcolor[2]=startColor.B+tolerance;
                maxcolor[3]=startColor.A+tolerance;
		        // Only RGB is tested here. When the window spans 0..255 on all three channels,
		        // every pixel is marked without flooding, and filled in fill mode.
		        if (mincolor[0]<=0 && mincolor[1]<=0 && mincolor[2]<=0 &&
			        maxcolor[0]>=255 && maxcolor[1]>=255 && maxcolor[2]>=255)
		        {
			        // tolerance covers every color: flood everything - trivial
			        for (y=0; y<hgt; y++)
				        for (x=0; x<wdt; x++)
				        {
					        pixelsChecked[x, y] = 2;
					        if (pixelsX != null) { pixelsX.Add(x); pixelsY.Add(y); }
				        }
			        // PaintBucket returns with every pixel marked, and its lists hold every
			        // coordinate; the tool mode fills the whole image.
			        if (effectType == EffectType.PaintBucket)
				        return null;
			        FillBitmap(srcImg, dstImg);
			        return dstImg;
		        }
	        }	
            
            // lock the bits and set the flooding pixel set

            BitmapData bmData = Utility.LockBits(dstImg, wdt, hgt, 
                ImageLockMode.ReadOnly, 
                PixelFormat.Format32bppArgb);	
	        // The flood reads pixels through these shared fields; its marks go only to
	        // pixelsChecked.
	        scan0 = (byte*)bmData.Scan0.ToPointer();
	        stride = bmData.Stride;
            if (floodMode == FloodModeType.FourDirections)
	        {
                bmpsize=new Size(wdt, hgt);
		        pointsRemaining.Clear();
                // The first call starts at depth 1. Calls reaching maxDepth queue their point, and
                // each queued point restarts at depth 1, so the stack stays about 100 frames deep.
                LinearFloodFill4(startPoint.X, startPoint.Y, 1);
                while (pointsRemaining.Count > 0)
                {
                    Point pt = (Point)pointsRemaining.Dequeue();
                    LinearFloodFill4(pt.X, pt.Y, 1);
                }
	        }
	        else
	        {
		        // regular flooding

                Utility.UnlockBits(dstImg, bmData);
                // Non-connected mode rescans the whole image, marking every matching pixel
                // wherever it lies.
                bmData = Utility.LockBits(dstImg, wdt, hgt, 
                    ImageLockMode.ReadOnly, 
                    PixelFormat.Format32bppArgb);
                    
                // Bytes of row padding beyond the pixels; added after each row so ptr lands on the
                // next row's first pixel.
                int offset = bmData.Stride - wdt*4;
                byte* ptr = (byte*)bmData.Scan0.ToPointer();
                if (pixelsX != null) // Vectorize
		        {
			        for (y=0; y<hgt; y++)
			        {	
				        for (x=0; x<wdt; x++, ptr+=4)
				        {
					        if (CheckPixel(ptr))
					        {
						        pixelsChecked[x, y] = 2;
						        pixelsX.Add(x);
						        pixelsY.Add(y);
					        }
				        }
				        ptr+=offset;
			        }
		        }
		        else
		        {
			        for (y=0; y<hgt; y++)
			        {	
				        for (x=0; x<wdt; x++, ptr+=4)
				        {
					        if (CheckPixel(ptr))
					        {
						        pixelsChecked[x, y] = 2;
					        }
				        }
				        ptr+=offset;
			        }
		        }
	        }
            // Unlock the bits.			
            Utility.UnlockBits(dstImg, bmData);
	        // Selection modes hand back null; callers read pixelsChecked and the lists.
	        if (effectType == EffectType.PaintBucket || effectType == EffectType.BitmapToVector)
                return null;
	        FillBitmap(srcImg, dstImg);
            return dstImg;
        }

        /// <summary>
        /// Writes into dstImg every pixel marked 2, leaving the rest untouched.
        /// </summary>
        private unsafe void FillBitmap(Bitmap srcImg, Bitmap dstImg)
        {
            int wdt=srcImg.Width, hgt=srcImg.Height;  
            int y, x;

	        // copy the flood area to the bitmap

	        if (brush == null || makeTransparent)
	        {
                BitmapData bmData = Utility.LockBits(dstImg, wdt, hgt, 
		            ImageLockMode.ReadWrite, 
		            PixelFormat.Format32bppArgb);

		        int offset=bmData.Stride-wdt*4;
		        byte *ptr = (byte *)((IntPtr)bmData.Scan0).ToPointer();
		        for (y=0; y<hgt; y++)
		        {
			        for (x=0; x<wdt; x++)
			        {
				        if (pixelsChecked[x, y]==2)
				        {
					        // makeTransparent only zeroes alpha and keeps RGB.
					        if (makeTransparent)
						        *(ptr+3)=0;
					        else if (opacity == 100)
					        {
						        *(ptr+2)=color.R;
						        *(ptr+1)=color.G;
						        *(ptr+0)=color.B;
						        // Full opacity copies the fill colour; alpha becomes opaque only
						        // when fillTransparent is on.
						        if (fillTransparent) *(ptr+3)=(byte)255;
					        }
					        else
					        {
						        *(ptr+2)=(byte)((opacity*color.R + (100-opacity)**(ptr+2))/100);
						        *(ptr+1)=(byte)((opacity*color.G + (100-opacity)**(ptr+1))/100);
						        *(ptr+0)=(byte)((opacity*color.B + (100-opacity)**(ptr+0))/100);
						        if (fillTransparent) *(ptr+3)=(byte)((opacity*255 + (100-opacity)**(ptr+3))/100);
					        }
				        }
				        ptr+=4;
			        }
			        ptr+=offset;
		        }		        
                Utility.UnlockBits(dstImg, bmData);
	        }
            else  // Fill with brush pattern
	        {
		        // Paints the brush across a copy of srcImg, then copies that copy's pixels at
		        // marked positions using the same blend rules as the solid fill.
		        Bitmap aBmp=(Bitmap)srcImg.Clone();
                Graphics gr = Graphics.FromImage(aBmp);
		        gr.FillRectangle(brush, 0, 0, wdt, hgt);
		        gr.Dispose();
                gr = null;
		        // copy the pixels
                BitmapData bmData2 = Utility.LockBits(dstImg, wdt, hgt,	ImageLockMode.ReadWrite, 
                    PixelFormat.Format32bppArgb);

                BitmapData bmData1 = Utility.LockBits(aBmp, wdt, hgt, ImageLockMode.ReadOnly, 
                    PixelFormat.Format32bppArgb);

                // Both bitmaps have the same size and format, and one padding offset, taken from
                // the brush copy, advances both pointers.
                int offset = bmData1.Stride - wdt * 4;
                IntPtr p = bmData1.Scan0;
                byte *ptr0 = (byte*)p.ToPointer();
                byte *ptr = (byte*)bmData2.Scan0.ToPointer();
		        for (y=0; y<hgt; y++)
		        {
			        for (x=0; x<wdt; x++)
			        {
				        if (pixelsChecked[x, y]==2)
				        {
					        if (makeTransparent)
						        *(ptr+3)=0;
					        else if (opacity == 100)
					        {
                                *(ptr + 2) = *(ptr0 + 2);
                                *(ptr + 1) = *(ptr0 + 1);
                                *(ptr + 0) = *(ptr0 + 0);
						        if (fillTransparent) *(ptr+3)=*(ptr0+3);
					        }
					        else
					        {
						        *(ptr+2)=(byte)((opacity**(ptr0+2) + (100-opacity)**(ptr+2))/100);
						        *(ptr+1)=(byte)((opacity**(ptr0+1) + (100-opacity)**(ptr+1))/100);
						        *(ptr+0)=(byte)((opacity**(ptr0+0) + (100-opacity)**(ptr+0))/100);
						        if (fillTransparent)
							        *(ptr+3)=(byte)((opacity**(ptr0+3) + (100-opacity)**(ptr+3))/100);
					        }
				        }
				        ptr+=4;
				        ptr0+=4;
			        }
			        ptr+=offset;
			        ptr0+=offset;
		        }
                Utility.UnlockBits(dstImg, bmData2);
                Utility.UnlockBits(aBmp, bmData1);
                // The temporary brush bitmap is released once its pixels are copied.
                Utility.DisposeImage(ref aBmp);
	        }
        }

        /// <summary>
        /// Marks (x, y), then scans left, right, up and down from it until a non-matching or
        /// already visited pixel, marking matches 2 and the stopping pixel 1. It then tests the
        /// rows above and below the horizontal span and the columns beside the vertical span,
        /// recursing into each untested match. The point itself is not tested here: callers pass
        /// only points that already passed CheckPixel, or the start point, whose colour defines the
        /// match.
        /// </summary>
        unsafe private void LinearFloodFill4(int x, int y, int depth)
        {
	        // Points queued twice, or reached by another path first, stop here.
	        if (pixelsChecked[x, y] == 2) return;

	        if (depth == maxDepth)
	        {
		        // The point is not marked yet, so the later dequeue still processes it.
		        pointsRemaining.Enqueue(new Point(x,y));
		        return;
	        }

	        byte *ptr = (byte*)scan0+stride*y+4*x;

	        // mark the current pixel
	        pixelsChecked[x, y] = 2;
	        if (pixelsX != null)
	        {
		        pixelsX.Add(x);
		        pixelsY.Add(y);
	        }

	        // evaluate line to left
	        var l = x; 
	        byte *left = ptr;
	        while (true)
	        {
		        l--;
		        left-=4;
		        // The bound is checked before CheckPixel, so the pointer one pixel past the row
		        // start is never read.
		        if (l<0 || pixelsChecked[l, y]>0) break;

		        if (!CheckPixel(left)) { pixelsChecked[l, y] = 1; break; }
		        pixelsChecked[l, y] = 2;				
		        if (pixelsX != null)
		        {
			        pixelsX.Add(l);
			        pixelsY.Add(y);
		        }
	        }
	        // l, r, u and d step back to the last selected pixel of each run.
	        l++;

	        // evaluate line to right 
	        var r = x; 
	        byte *right = ptr;
             while (true)
	        {
		        r++;
		        right+=4;
		        if (r>=bmpsize.Width || pixelsChecked[r, y]>0) break;

		        if (!CheckPixel(right)) { pixelsChecked[r, y] = 1; break; }
		        pixelsChecked[r, y] = 2;
		        if (pixelsX != null)
		        {
			        pixelsX.Add(r);
			        pixelsY.Add(y);
		        }
	        }
	        r--;

	        // evaluate line above
	        var u = y; 
	        byte *up = ptr;
             while (true)
	        {
		        u--;
		        // The pointer for row -1 is computed but only dereferenced after the u < 0 check.
		        up = (byte*)scan0+stride*u+4*x;
		        if (u<0 || pixelsChecked[x, u]>0) break;

		        if (!CheckPixel(up)) { pixelsChecked[x, u] = 1; break; }
		        pixelsChecked[x, u] = 2;
		        if (pixelsX != null)
		        {
			        pixelsX.Add(x);
			        pixelsY.Add(u);
		        }
	        }
	        u++;

	        // evaluate line below
	        var d = y; 
	        byte *down = ptr;
            while (true)
	        {
		        d++;
		        down = (byte*)scan0+stride*d+4*x;
		        if (d >= bmpsize.Height || pixelsChecked[x, d]>0) break;

		        if (!CheckPixel(down)) { pixelsChecked[x, d] = 1; break; }
		        pixelsChecked[x, d] = 2;
		        if (pixelsX != null)
		        {
			        pixelsX.Add(x);
			        pixelsY.Add(d);
		        }
	        }
	        d--;

	        // check above, below segments
	        for (var i=l; i<=r; i++)
	        {
		        // check above
		        if (y>0 && pixelsChecked[i, y-1]==0)
		        {
                    var ptr2 = (byte*)scan0 + stride * (y - 1) + 4 * i;
			        if (CheckPixel(ptr2)) LinearFloodFill4(i, y-1, depth+1);
			        else pixelsChecked[i, y-1]=1;
		        }

		        // check below
		        if (y<bmpsize.Height-1 && pixelsChecked[i, y+1]==0)
		        {
                    var ptr2 = (byte*)scan0 + stride * (y+1) + 4 * i;
			        if (CheckPixel(ptr2)) LinearFloodFill4(i, y+1, depth+1);
			        else pixelsChecked[i, y+1]=1;
		        }
	        }

	        for (var i=u; i<=d; i++)
	        {
		        // check left
		        if (x>0 && pixelsChecked[x-1, i]==0)
		        {
                    var ptr2 = (byte*)scan0 + stride * i + 4 * (x - 1);
			        if (CheckPixel(ptr2)) LinearFloodFill4(x-1, i, depth+1);
			        else pixelsChecked[x-1, i]=1;
		        }

		        // check right
		        if (x<bmpsize.Width-1 && pixelsChecked[x+1, i]==0)
		        {
                    var ptr2 = (byte*)scan0 + stride * i + 4 * (x + 1);
			        if (CheckPixel(ptr2)) LinearFloodFill4(x+1, i, depth+1);
			        else pixelsChecked[x+1, i]=1;
		        }
	        }
        }

        /// <summary>
        /// BitmapToVector accepts fully transparent pixels, or pixels whose RGB exactly equals
        /// startColor, ignoring alpha otherwise.
        /// </summary>
        unsafe private bool CheckPixel(byte *ptr)
        {    
            if (effectType == EffectType.BitmapToVector)
            {
                if (*(ptr+3)==0) return true;
                else if (*(ptr+2) != startColor.R || *(ptr+1) != startColor.G || *(ptr+0) != startColor.B)
                    return false;
            }
	        else
	        {
                // In other modes, a nearly transparent pixel (alpha 0 or 1) matches when the start
                // alpha minus tolerance is at most 1. Start alpha 0 with tolerance 0 accepts every
                // alpha 0 or 1 pixel whatever its RGB. The alpha upper bound is not checked.
                if (fillTransparent && *(ptr + 3) < 255)
                    return true;
                else if (*(ptr+3)<=1 && mincolor[3]<=1)
                    return true;
                else if (*(ptr+2)<mincolor[0] || *(ptr+2)>maxcolor[0])
                    return false;
                else if (*(ptr+1)<mincolor[1] || *(ptr+1)>maxcolor[1])
                    return false;
                else if (*(ptr+0)<mincolor[2] || *(ptr+0)>maxcolor[2])
                    return false;
            }
	        return true;
        }        
    }
}
