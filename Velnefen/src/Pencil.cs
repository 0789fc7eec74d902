/*
 * Draws a freehand stroke, held as a point array, onto bitmaps, either as a normal BrushPen stroke
 * or as a translucent black selection stroke. Reset and the Points setter load the stroke. The
 * Apply overloads then draw it at 100 % scale through Draw, which sends a single point to
 * DrawPoint and longer strokes to line drawing. One Apply overload also whitens every pixel whose
 * brightness in a reference image differs too much from the brightness at a picked point.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using RenleZa;
using MyColor=RenleZa.MyColor;

namespace Velnefen {    
    public class Pencil : Filter {
        private Point[] points;
		public BrushPen brushPen= null;
        private bool antiAlias;
        private bool selection;
        private bool start;        
        
        public override void Init() {
        }

        public override IFilter Clone() {
            return new Pencil(effectType);                         
        }
        public override void Open(string file) { }        
        public override string Save() { return ""; }

        public Pencil(EffectType effectType) { this.effectType = effectType; }

        public void Reset(EffectType effectType, BrushPen brushPen, bool antiAlias, bool selection) {
            this.effectType = effectType;
            this.brushPen = brushPen;
            this.AntiAlias = antiAlias;
            this.Selection = selection;
            // Clearing points makes every Apply and Draw return without drawing until a new stroke
            // is set through Points.
            points = null;
        }    

        public bool Start {
            get { return start; }
            set { start = value; }
        }
      
        public Point[] Points { set { points = value; } }

        public bool AntiAlias {
            get { return antiAlias; }
            set { antiAlias = value; }
        }

        public bool Selection {
            get { return selection; }
            set { selection = value; }
        }

        public override Bitmap Apply(Bitmap srcImg) {
            // This overload works on a copy so srcImg is left unchanged; the overload below draws
            // straight into the bitmap it receives.
            Bitmap result = (Bitmap)srcImg.Clone();
            Apply(result, null);            
            return result;
        }   

        public override void Apply(Bitmap srcImg, Bitmap orgImg) {

            if (brushPen == null || points == null || points.Length == 0) return;
            
            try {
                Graphics g = Graphics.FromImage(srcImg); 
                Draw(g, 100);
                g.Dispose(); g = null;
            }catch (Exception error) {
                MyMsgBox.ErrorBoxDev(error);
            }            
        }

        public unsafe Bitmap Apply(Bitmap srcImg, Bitmap orgImg, Point p, int tolerance) {            
            Bitmap result = (Bitmap)srcImg.Clone();
            if (brushPen == null || points == null || points.Length == 0) return result;
            
            try {
                Graphics g = Graphics.FromImage(result);
                Draw(g, 100);
                g.Dispose(); g = null;

                Color color = Utility.GetPixel(orgImg, p.X, p.Y);
                // This is the brightness of the reference pixel as a weighted sum of red, green
                // and blue; the same weights are used per pixel below, so the two values compare
                // directly.
                float luminance= 0.2125f * color.R + 0.7154f * color.G + 0.0721f * color.B;                                                  
                
                int width = result.Width;
                int height = result.Height;

                // orgImg is locked with result's size, so it must be at least as large as srcImg.
                // Both are read as 32-bit ARGB, stored blue, green, red, alpha, which puts red at
                // offset 2.
                BitmapData resultData = result.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
                BitmapData srcData = orgImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                int offset = srcData.Stride - width * 4;
                byte* p2 = (byte*)srcData.Scan0.ToPointer();                          
                byte* p3 = (byte*)resultData.Scan0.ToPointer();                
                for (int y = 0; y < height; y++){
                    for (int x = 0; x < width; x++){                        
                        float luminance2 = 0.2125f * (*(p2 + 2)) + 0.7154f * (*(p2 + 1)) + 0.0721f * (*(p2));
                        // Pixels whose reference brightness is more than tolerance away from the
                        // picked one get white color channels while alpha stays; with tolerance 0
                        // only pixels of exactly equal brightness keep their drawn color.
                        if (Math.Abs(luminance - luminance2) > tolerance) {
                            *(p3 + 2) = *(p3 + 1) = *(p3 + 0) = 255;
                        }
                        p2 += 4; p3 += 4;
                    }
                    p2 += offset; p3 += offset;
                }
                result.UnlockBits(resultData);
				orgImg.UnlockBits(srcData);
            } catch (Exception error) {
                MyMsgBox.ErrorBoxDev(error);
            }
            return result;           
        }

        public void Draw(Graphics g, float scale) {
            // A selection stroke can be drawn without a brushPen, but an ordinary stroke needs
            // one.
            if ((brushPen == null && !selection) || points == null || points.Length==0) return;
 
            try {
                SmoothingMode a= g.SmoothingMode;
                // Selection strokes are always drawn without antialiasing; the previous mode is
                // restored at the end.
                g.SmoothingMode = antiAlias && !selection? SmoothingMode.AntiAlias : SmoothingMode.None;
                
                if (selection) {
					Color color = Color.FromArgb(128, 0, 0, 0);
					// scale is a percentage: with scale 50 and a brush width of 12 the selection
					// pen is 6 wide; with no brushPen the pen is 1 wide.
					Pen pen = brushPen != null ? new Pen(color, scale * brushPen.Width / 100) : new Pen(color);
                    pen.StartCap = pen.EndCap = LineCap.Round;
                    pen.LineJoin = LineJoin.Round;
                    pen.DashStyle = DashStyle.Solid;                    
                    if (points.Length == 1) {
                        DrawPoint(g, pen, color, points);
					} else { g.DrawLines(pen, points); } 
                    pen.Dispose(); pen = null;                                   
                }else { 
                    float penWidth = brushPen.Width;                     
                    if (scale != 100) {
                        // This temporarily scales the shared brushPen, never below 1 (scale 25 on
                        // width 2 gives 1 rather than 0.5); the original width is put back after
                        // drawing.
                        brushPen.Width = Math.Max(1, scale * brushPen.Width / 100);

                    }                    
                    if(points.Length == 1) {
                        DrawPoint(g, brushPen.pen, brushPen.Color, points);
                    }else brushPen.DrawLines(g, points);                                        
                    brushPen.Width = penWidth;
                }
                g.SmoothingMode = a; 
            } catch (Exception error) {
                MyMsgBox.ErrorBoxDev(error);
            }
        }

        public void DrawPoint(Graphics g, Pen pen, Color color, Point[] points) {
            try {
                SolidBrush brush = new SolidBrush(color);
                // Pens of width 1 or less mark a single pixel with smoothing off. Wider pens stamp
                // a circle for round caps or a square otherwise, sized from half the pen width
                // around the point.
                if (pen.Width <= 1){
                    g.SmoothingMode = SmoothingMode.None;
                    g.FillRectangle(brush, points[0].X, points[0].Y, 1, 1);
                } else if (pen.StartCap == LineCap.Round) {
                    g.FillEllipse(brush, Utility.RectangleFromCenter(points[0], pen.Width / 2));                                        
                } else {                    
                    g.FillRectangle(brush, Utility.RectangleFromCenter(points[0], pen.Width / 2));                   
                }                
                brush.Dispose(); brush = null;
            } catch (Exception error) {
                MyMsgBox.ErrorBoxDev(error);
            }            
        }        
    }
}
