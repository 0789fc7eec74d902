/*
 * Stamps shapes onto a bitmap, either built-in outline shapes or clip-art glyph paths. When
 * CircularShape is false, Apply lays shapes along a point list supplied through Points, or along a
 * generated wave when Preview is on, and a shape is drawn only once the stroke has moved far
 * enough from the last drawn one. When CircularShape is true, Apply instead places a ring of
 * shapes around the image centre through Draw. Every placement ends in the float overload of
 * DrawShape, which picks fill colour, border colours, angle and shape, optionally draws a shadow,
 * then fills and strokes the path. Opacity, ShadowOpacity and the colour setters share one alpha
 * rule, and settings come from '#'-separated preset strings or from XML.
 */
namespace PopArtLibrary
{
    using ColorSpace;
    using RenleZa;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Xml;

    public class ClipArtPen : Filter
    {
        /// <summary>
        /// When true, DrawShape takes paths from clipArtItems; when false, it uses the built-in
        /// shapeType.
        /// </summary>
        private bool clipart = true;
        /// <summary>
        /// Chosen clip-art item; DrawShape clamps it into the list's range before use, so an
        /// out-of-range value picks the first or last item.
        /// </summary>
        public int clipIndex = 0;
        /// <summary>
        /// Shared by reference with clones made through the copy constructor, so changing the list
        /// affects every copy.
        /// </summary>
        public List<ClipArtItem> clipArtItems;
        /// <summary>
        /// Pool of built-in shapes: Init and DrawShape pick a random entry from it, and Method
        /// reports the position of the current shapeType in it.
        /// </summary>
        public ShapeType[] SHAPE_TYPE = new ShapeType[] { 
            ShapeType.Square, ShapeType.Heart, ShapeType.Star1, ShapeType.Star2, ShapeType.Star3, ShapeType.Star4, ShapeType.Star5, ShapeType.Star6, ShapeType.Star7, ShapeType.Star8, ShapeType.Star9, ShapeType.Dart, ShapeType.Dart2, ShapeType.Dart3, ShapeType.Dart4, ShapeType.Dart5, ShapeType.Dart6, ShapeType.Dart7, 
            ShapeType.Dart8, ShapeType.Dart9, ShapeType.Dart10, ShapeType.Dart11, ShapeType.Dart12, ShapeType.Dart13, ShapeType.Spades, ShapeType.Club, ShapeType.SharpSpades, ShapeType.SharpHeart, ShapeType.SharpClub, ShapeType.SharpDiamond, ShapeType.Kite, ShapeType.Kite2, ShapeType.Kite3, ShapeType.Kite4, ShapeType.Kite5, 
            ShapeType.Kite6, ShapeType.Kite7, ShapeType.Kite8, ShapeType.Kite9, ShapeType.Kite10, ShapeType.Kite11, ShapeType.KiteNexus, ShapeType.Kite12, ShapeType.Kite13, ShapeType.Kite14, ShapeType.Kite15, ShapeType.Kite16, ShapeType.Kite17, ShapeType.Kite18, ShapeType.Kite19, ShapeType.Kite20, 
            ShapeType.Kite21, ShapeType.Kite22, ShapeType.Kite23, ShapeType.KiteNexus2, ShapeType.Kite24, ShapeType.Kite25, ShapeType.KiteNexus3, ShapeType.KiteNexus4, ShapeType.Kite26, ShapeType.Kite27, ShapeType.Kite28, ShapeType.Kite29, ShapeType.Kite30, 
            ShapeType.Kite31, ShapeType.Kite32, ShapeType.Kite33, ShapeType.Kite34, ShapeType.Kite35, ShapeType.Kite36, ShapeType.Branch, ShapeType.Cross, ShapeType.Cross2, ShapeType.Cross3, ShapeType.Cross4, ShapeType.Cross5, ShapeType.Cross6, ShapeType.Cross7, ShapeType.Cross8, ShapeType.Ring, ShapeType.Ring2
         };
        /// <summary>
        /// When true, every stamp gets a fresh random clip-art item or built-in shape, and
        /// clipIndex or shapeType is only a fallback.
        /// </summary>
        private bool randomShape = true;
        /// <summary>
        /// Stroke positions used by both Apply overloads; Apply replaces them with a generated wave
        /// when preview is on.
        /// </summary>
        private System.Drawing.Point[] p;
        /// <summary>
        /// Holds the border's width, colour and gap colour, so BorderWidth, BorderColor and
        /// GapColor are proxies onto it.
        /// </summary>
        public RenleZa.BrushPen brushPen = new RenleZa.BrushPen(System.Drawing.Color.Black, System.Drawing.Color.White, 0f, false);
        /// <summary>
        /// Rebuilt for every stamp in DrawShape as a clone of the border pen, in the shadow colour.
        /// </summary>
        private Pen shadowPen = new Pen(System.Drawing.Color.Gray, 1f);
        private ShapeType shapeType;
        private bool curve;
        private int width = 40;
        private int height = 40;
        private int spacing = 10;
        /// <summary>
        /// Built-in settings for OpenCSV(int): fields are separated by '#', while colour fields
        /// keep their commas and so stay one field each.
        /// </summary>
        private string[] preset = new string[] { "67#0#32#32#0#12#100#False#True#False#True#False#False#True#False#False#0,0,255#64,0,0#True#4#4#25#True#0,0,0", "43#315#34#34#2#12#100#True#True#False#True#False#False#False#False#False#225,231,69#46,8,3#True#6#6#25#True#0,0,0", "74#84#50#50#0#30#100#True#True#True#True#True#False#False#False#False#255,255,0#255,255,0#True#3#3#30#True#0,0,0" };
        private bool antialias;
        private int angle;
        private double radangle;
        private bool fill;
        private Color shadowColor;
        private bool preview;
        private bool randomSize;
        private bool randomColor;
        private bool randomBorderColor;
        private bool randomAngle;
        private bool randomSpacing;
        private bool shadow;
        private int shadowX;
        private int shadowY;
        private int shadowOpacity;
        /// <summary>
        /// Sizes saved by ScaleFilter and restored by ScaleBack.
        /// </summary>
        private int orgWidth;
        private int orgHeight;
        private float orgBorderWidth;

        public ClipArtPen() : this(EffectType.ClipArtPen, null)
        {
        }

        /// <summary>
        /// Init runs after effectType is set, because Init reads CircularShape, which comes from
        /// effectType, to choose ring or stroke sizes.
        /// </summary>
        public ClipArtPen(EffectType effectType, List<ClipArtItem> items)
        {
            base.effectType = effectType;
            this.clipArtItems = items;
            this.Init();
        }

        /// <summary>
        /// Field initialisers have already built a default brushPen, so it is disposed before the
        /// clone replaces it. Opacity is set after Color1, which reapplies the copied opacity's
        /// alpha to Color1, the border, gap and shadow colours. ShadowOpacity is set after
        /// ShadowColor for the same reason. ClipArt is copied before ClipArtIndex. The point list
        /// and the preview flag are not copied, so a clone has no points until Points is set.
        /// </summary>
        public ClipArtPen(ClipArtPen magicPen)
        {
            this.Type = magicPen.Type;
            this.Curve = magicPen.Curve;
            this.Width = magicPen.Width;
            this.Height = magicPen.Height;
            this.Spacing = magicPen.Spacing;
            this.Angle = magicPen.Angle;
            this.Antialias = magicPen.Antialias;
            this.brushPen.Dispose();
            this.brushPen = magicPen.brushPen.Clone();
            this.Fill = magicPen.Fill;
            this.Color1 = magicPen.Color1;
            this.Opacity = magicPen.Opacity;
            this.RandomSize = magicPen.RandomSize;
            this.RandomColor = magicPen.RandomColor;
            this.RandomBorderColor = magicPen.RandomBorderColor;
            this.RandomAngle = magicPen.RandomAngle;
            this.RandomSpacing = magicPen.RandomSpacing;
            this.CircularShape = magicPen.CircularShape;
            this.Shadow = magicPen.Shadow;
            this.ShadowX = magicPen.ShadowX;
            this.ShadowY = magicPen.ShadowY;
            this.ShadowColor = magicPen.ShadowColor;
            this.ShadowOpacity = magicPen.ShadowOpacity;
            this.ClipArt = magicPen.ClipArt;
            this.clipArtItems = magicPen.clipArtItems;
            this.ClipArtIndex = magicPen.ClipArtIndex;
            this.RandomShape = magicPen.RandomShape;
        }

        public override void Dispose()
        {
            // Nulling the field makes a second Dispose call skip the release.
            if (this.brushPen != null)
            {
                this.brushPen.Dispose();
                this.brushPen = null;
            }
        }

        /// <summary>
        /// Returns a new bitmap and leaves srcImg untouched; the Graphics is released before
        /// returning.
        /// </summary>
        public override Bitmap Apply(Bitmap srcImg)
        {
            Bitmap bitmap = (Bitmap) srcImg.Clone();
            Graphics graphics = Graphics.FromImage(bitmap);
            if (this.CircularShape)
            {
                this.Draw(graphics, new RectangleF(0f, 0f, (float) srcImg.Width, (float) srcImg.Height));
            }
            else
            {
                // Locals start from the configured size, angle and spacing; random size and
                // spacing replace them per stamp without changing the fields.
                int num = this.width;
                int num2 = this.height;
                int angle = this.angle;
                int spacing = this.spacing;
                // Index of the last point that received a shape; distances are measured from it.
                int num5 = 0;
                if (this.preview)
                {
                    // Preview swaps in a 200-point wave each call. At j = 0 the cosine is 1, so
                    // with height 200 the first point sits at y = 100 - 50 = 50.
                    this.p = new System.Drawing.Point[200];
                    // The 200 points are spread evenly over the width: a 350-wide image steps
                    // 1.75 per point, so they reach x = 348.
                    double num6 = srcImg.Width / (double)this.p.Length;
                    double num7 = 0.020943951023931952;
                    for (int j = 0; j < 200; j++)
                    {
                        this.p[j] = new System.Drawing.Point((int) (j * num6), (int) ((srcImg.Height / 2) - ((srcImg.Height / 4) * Math.Cos(num7 * j))));
                    }
                }
                // With no points set, nothing is drawn and the plain copy is returned.
                if ((this.p != null) && (this.p.Length != 0))
                {
                    graphics.SmoothingMode = this.antialias ? SmoothingMode.AntiAlias : SmoothingMode.None;
                    if (this.randomSize)
                    {
                        // A random size is square, drawn from 1 up to the larger of width and
                        // height.
                        num = num2 = Utility.Rand(this.rand, 1, Math.Max(this.width, this.height));
                    }
                    for (int k = 0; k < this.p.Length; k++)
                    {
                        if (this.randomSpacing)
                        {
                            spacing = Utility.Rand(this.rand, 0x65);
                        }
                        // A point gets a shape when it is the first one, or when its straight-line
                        // distance to the last stamped point reaches the larger configured side
                        // plus spacing. With 40 by 40 and spacing 10, that is 50 pixels. The
                        // threshold uses the configured size, not the random size of the current
                        // stamp.
                        if ((k == 0) || (MyMath.Pythagoras((int) (this.p[k].X - this.p[num5].X), (int) (this.p[k].Y - this.p[num5].Y)) >= (Math.Max(this.width, this.height) + spacing)))
                        {
                            this.DrawShape(graphics, k, num, num2, angle);
                            if (this.randomSize)
                            {
                                // The next stamp gets its own random size, chosen after this one
                                // is drawn.
                                num = num2 = Utility.Rand(this.rand, 1, Math.Max(this.width, this.height));
                            }
                            num5 = k;
                        }
                    }
                }
            }
            graphics.Dispose();
            graphics = null;
            return bitmap;
        }

        /// <summary>
        /// Incremental variant for a stroke that is still being drawn. It replays the spacing test
        /// over every point but draws at most one shape, on srcImg, and only when the newest point
        /// passes the test. Spacing and random size are drawn once per call, before the loop. It
        /// reads p.Length directly, so Points must have been set first.
        /// </summary>
        public override void Apply(Bitmap srcImg, Bitmap orgImg)
        {
            if (!this.CircularShape && (this.p.Length != 0))
            {
                int num = 0;
                bool flag = true;
                int width = this.width;
                int height = this.height;
                int spacing = this.spacing;
                if (this.randomSpacing)
                {
                    spacing = Utility.Rand(this.rand, 0x65);
                }
                if (this.randomSize)
                {
                    width = height = Utility.Rand(this.rand, 1, Math.Max(this.width, this.height));
                }
                // After the loop, flag reflects only the final point: true means the last point
                // was far enough from the previous accepted point, and num then holds that last
                // index.
                for (int i = 0; i < this.p.Length; i++)
                {
                    if ((i == 0) || (MyMath.Pythagoras((int) (this.p[i].X - this.p[num].X), (int) (this.p[i].Y - this.p[num].Y)) >= (Math.Max(this.width, this.height) + spacing)))
                    {
                        num = i;
                        flag = true;
                    }
                    else
                    {
                        flag = false;
                    }
                }
                if (flag)
                {
                    Graphics g = Graphics.FromImage(srcImg);
                    g.SmoothingMode = this.antialias ? SmoothingMode.AntiAlias : SmoothingMode.None;
                    int angle = this.angle;
                    this.DrawShape(g, num, width, height, angle);
                    g.Dispose();
                    g = null;
                }
            }
        }

        public override IFilter Clone()
        {
            return new ClipArtPen(this);
        }

        /// <summary>
        /// Draws a ring with no layout path and no rotation.
        /// </summary>
        public void Draw(Graphics g, RectangleF layoutRectangle)
        {
            this.Draw(g, layoutRectangle, null, 0f);
        }

        /// <summary>
        /// Places Spacing shapes evenly on an ellipse centred in layoutRectangle; here Spacing
        /// counts shapes rather than setting distance. The arguments layoutGraphicsPath and
        /// rotationAngle are not read.
        /// </summary>
        public override void Draw(Graphics g, RectangleF layoutRectangle, GraphicsPath layoutGraphicsPath, float rotationAngle)
        {
            g.SmoothingMode = this.antialias ? SmoothingMode.AntiAlias : SmoothingMode.None;
            int width = this.width;
            int height = this.height;
            if (this.randomSize)
            {
                width = height = Utility.Rand(this.rand, 1, Math.Max(this.width, this.height));
            }
            int angle = this.angle;
            // Each radius is half of what remains after one and a half shape sizes and the border
            // width are taken off. For a 200-wide rectangle, size 20 and border 1, that is (200 -
            // 30 - 1) / 2 = 84.5.
            double num3 = ((layoutRectangle.Width - (1.5 * Math.Max(this.width, this.height))) - this.BorderWidth) / 2.0;
            double num4 = ((layoutRectangle.Height - (1.5 * Math.Max(this.width, this.height))) - this.BorderWidth) / 2.0;
            System.Drawing.PointF tf = new System.Drawing.PointF(layoutRectangle.X + (layoutRectangle.Width / 2f), layoutRectangle.Y + (layoutRectangle.Height / 2f));
            double d = 0.0;
            double num6 = 6.2831853071795862;
            // The angle step is negative, so shapes go round the centre the opposite way from
            // increasing angle. With Spacing 24 each step is -2π/24, or 15 degrees. With Spacing 0
            // the loop does not run.
            double num7 = (d - num6) / ((double) this.spacing);
            // Saved so that random border colours picked per stamp can be put back after the ring.
            Color borderColor = this.BorderColor;
            Color gapColor = this.GapColor;
            // Any exception ends the ring silently; shapes already drawn stay on the image.
            try
            {
                for (int j = 0; j < this.spacing; j++)
                {
                    this.DrawShape(g, (float) (tf.X + (num3 * Math.Cos(d + (j * num7)))), (float) (tf.Y + (num4 * Math.Sin(d + (j * num7)))), width, height, angle);
                    if (this.randomSize)
                    {
                        width = height = Utility.Rand(this.rand, 1, Math.Max(this.width, this.height));
                    }
                }
            }
            catch
            {
            }
            if (this.randomBorderColor)
            {
                this.BorderColor = borderColor;
                this.GapColor = gapColor;
            }
        }

        /// <summary>
        /// Stamps at stored point i, then restores border and gap colours if DrawShape randomised
        /// them, so the configured colours persist between strokes.
        /// </summary>
        private void DrawShape(Graphics g, int i, int w, int h, int a)
        {
            Color borderColor = this.BorderColor;
            Color gapColor = this.GapColor;
            this.DrawShape(g, (float) this.p[i].X, (float) this.p[i].Y, w, h, a);
            if (this.randomBorderColor)
            {
                this.BorderColor = borderColor;
                this.GapColor = gapColor;
            }
        }

        /// <summary>
        /// Centres a w by h shape on (x, y); w/2 and h/2 use integer division, so odd sizes shift
        /// the shape half a pixel left and up. Randomised border and gap colours are written into
        /// the properties, and the callers restore them. Any exception is swallowed and the stamp
        /// is skipped.
        /// </summary>
        private void DrawShape(Graphics g, float x, float y, int w, int h, int a)
        {
            try
            {
                using (SolidBrush brush = new SolidBrush(this.randomColor ? PMS.RandomColor(this.rand, false) : this.Color1))
                {
                    if (this.randomBorderColor)
                    {
                        this.BorderColor = PMS.RandomColor(this.rand, false);
                        this.GapColor = PMS.RandomColor(this.rand, false);
                    }
                    if (this.randomAngle)
                    {
                        // A random angle replaces the passed angle for this stamp only.
                        a = Utility.Rand(this.rand, 360);
                    }
                    float num = 0f;
                    float num2 = 0f;
                    float num3 = 0f;
                    float num4 = 0f;
                    // The previous shadow pen is released before any new one is made, so at most
                    // one exists at a time.
                    if (this.shadowPen != null)
                    {
                        this.shadowPen.Dispose();
                        this.shadowPen = null;
                    }
                    // The offset and shrink apply only when there is a border. With shadowX 8 and
                    // border 2, the shadow path starts 7 pixels right and is 2 pixels smaller on
                    // each side. With no border the offsets stay 0, and the shadow is filled
                    // directly under the shape.
                    if (this.shadow && (this.BorderWidth != 0f))
                    {
                        this.shadowPen = (Pen) this.brushPen.pen.Clone();
                        this.shadowPen.Color = this.shadowColor;
                        if (this.brushPen.UseGapColor)
                        {
                            // With a gap colour in use, the shadow outline is drawn solid rather
                            // than dashed.
                            this.shadowPen.DashStyle = DashStyle.Solid;
                        }
                        num = this.shadowX - (this.BorderWidth / 2f);
                        num2 = this.shadowY - (this.BorderWidth / 2f);
                        num3 = -this.BorderWidth;
                        num4 = -this.BorderWidth;
                    }
                    if (this.clipart)
                    {
                        // Clamping keeps a stale index inside the list; random shape then
                        // overrides it.
                        int index = Utility.Clamp(this.clipIndex, 0, this.clipArtItems.Count - 1);
                        if (this.randomShape)
                        {
                            index = Utility.Rand(this.rand, this.clipArtItems.Count);
                        }
                        if (this.shadow)
                        {
                            using (GraphicsPath path = ShapeProvider.GetGraphicsPath(this.clipArtItems[index].gp, ((x - (w / 2)) + num), ((y - (h / 2)) + num2), w + num3, h + num4, (double) a))
                            {
                                // A filled shape, or one with no border, casts a filled shadow;
                                // otherwise only the outline is shadowed. That branch requires a
                                // non-zero border and shadow on, which is exactly when shadowPen
                                // was rebuilt above.
                                if (this.fill || (this.BorderWidth == 0f))
                                {
                                    g.FillPath(this.shadowBrush, path);
                                }
                                else if (this.shadowPen != null)
                                {
                                    g.DrawPath(this.shadowPen, path);
                                }
                            }
                        }
                        // The shadow is drawn first so the shape covers it. The fill goes before
                        // the border so the border stays on top.
                        using (GraphicsPath path2 = ShapeProvider.GetGraphicsPath(this.clipArtItems[index].gp, (x - (w / 2)), (y - (h / 2)), (float) w, (float) h, (double) a))
                        {
                            // A zero border forces a fill even when Fill is off, so a shape never
                            // draws as nothing.
                            if (this.fill || (this.BorderWidth == 0f))
                            {
                                g.FillPath(brush, path2);
                            }
                            if (this.BorderWidth != 0f)
                            {
                                this.brushPen.DrawPath(g, path2);
                            }
                        }
                    }
                    else
                    {
                        if (this.randomShape)
                        {
                            // The random built-in shape is stored in shapeType, so it stays
                            // current until the next stamp.
                            this.shapeType = this.SHAPE_TYPE[Utility.Rand(this.rand, this.SHAPE_TYPE.Length)];
                        }
                        if (this.shadow)
                        {
                            using (GraphicsPath path3 = ShapeProvider.GetGraphicsPath(this.shapeType, ((x - (w / 2)) + num), ((y - (h / 2)) + num2), w + num3, h + num4, (double) a, this.curve))
                            {
                                if (this.fill || (this.BorderWidth == 0f))
                                {
                                    g.FillPath(this.shadowBrush, path3);
                                }
                                else if (this.shadowPen != null)
                                {
                                    g.DrawPath(this.shadowPen, path3);
                                }
                            }
                        }
                        using (GraphicsPath path4 = ShapeProvider.GetGraphicsPath(this.shapeType, (x - (w / 2)), (y - (h / 2)), (float) w, (float) h, (double) a, this.curve))
                        {
                            if (this.fill || (this.BorderWidth == 0f))
                            {
                                g.FillPath(brush, path4);
                            }
                            if (this.BorderWidth != 0f)
                            {
                                this.brushPen.DrawPath(g, path4);
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Maps opacity 0 to 100 onto alpha 0 to 255 with integer division; 50 gives 12750 / 100 =
        /// 127.
        /// </summary>
        private int GetAlpha()
        {
            return ((this.opacity * 0xff) / 100);
        }

        public override void Init()
        {
            // A fresh filter starts with a random built-in shape from SHAPE_TYPE.
            this.Type = this.SHAPE_TYPE[Utility.Rand(this.rand, this.SHAPE_TYPE.Length)];
            this.Angle = 0;
            // Ring mode uses smaller shapes. Its Spacing of 24 means 24 shapes around the ring,
            // whereas stroke mode uses 10 as a pixel gap.
            if (this.CircularShape)
            {
                this.Width = 20;
                this.Height = 20;
                this.BorderWidth = 1f;
                this.Spacing = 0x18;
            }
            else
            {
                this.Width = 40;
                this.Height = 40;
                this.BorderWidth = 2f;
                this.Spacing = 10;
            }
            // Opacity is set before Color1, so Color1 gets full alpha.
            this.Opacity = 100;
            this.Curve = false;
            this.Antialias = true;
            this.RandomSize = false;
            this.RandomColor = true;
            this.RandomBorderColor = true;
            this.RandomAngle = true;
            this.RandomSpacing = false;
            this.Color1 = Color.FromArgb(0, 0x80, 0xff);
            // BorderWidth is written onto the old pen and read back before that pen is disposed.
            // The new pen is then built with that width, so the width set above survives the swap.
            float borderWidth = this.BorderWidth;
            this.brushPen.Dispose();
            this.brushPen = new RenleZa.BrushPen(System.Drawing.Color.Black, System.Drawing.Color.White, borderWidth, false);
            this.Fill = true;
            this.preview = false;
            this.shadow = false;
            this.shadowX = 8;
            this.shadowY = 8;
            this.shadowColor = Color.Black;
            // The setter recomputes shadowColor and creates the shadow brush. With opacity 100 and
            // 25 percent, the alpha is 25 * 100 * 255 / 10000 = 63.
            this.ShadowOpacity = 0x19;
        }

        /// <summary>
        /// Throws IndexOutOfRangeException for an index outside the preset array.
        /// </summary>
        public override void OpenCSV(int index)
        {
            this.OpenCSV(this.preset[index]);
        }

        /// <summary>
        /// Reads a '#'-separated record in a fixed order. It holds 18 required fields, then an
        /// optional group of ring flag, shadow offsets, shadow opacity, shadow flag, shadow colour
        /// and dash style. After that come optional clip-art flag, random-shape flag and clip-art
        /// name, then optional pen data. Each later group has its own try block, so a failure keeps
        /// every value set before it and reports the error through ErrorBoxDev.
        /// </summary>
        public override void OpenCSV(string file)
        {
            try
            {
                if (Utility.ValidString(file))
                {
                    string[] strArray = file.Split(new char[] { '#' });
                    int index = 0;
                    this.Type = ShapeProvider.IntToShapeType(int.Parse(strArray[index++]));
                    this.Angle = int.Parse(strArray[index++]);
                    this.Width = int.Parse(strArray[index++]);
                    this.Height = int.Parse(strArray[index++]);
                    // The border width is read as an integer.
                    this.BorderWidth = int.Parse(strArray[index++]);
                    this.Spacing = int.Parse(strArray[index++]);
                    // Opacity is parsed before the colours, so Color1 and BorderColor take its
                    // alpha.
                    this.Opacity = int.Parse(strArray[index++]);
                    this.Curve = bool.Parse(strArray[index++]);
                    this.Antialias = bool.Parse(strArray[index++]);
                    // A true value gives the border pen round joins; false gives miter joins.
                    this.brushPen.pen.LineJoin = bool.Parse(strArray[index++]) ? LineJoin.Round : LineJoin.Miter;
                    this.Fill = bool.Parse(strArray[index++]);
                    this.RandomSize = bool.Parse(strArray[index++]);
                    this.RandomColor = bool.Parse(strArray[index++]);
                    this.RandomBorderColor = bool.Parse(strArray[index++]);
                    this.RandomAngle = bool.Parse(strArray[index++]);
                    this.RandomSpacing = bool.Parse(strArray[index++]);
                    this.Color1 = FilterIO.StringToColor(strArray[index++]);
                    this.BorderColor = FilterIO.StringToColor(strArray[index++]);
                    try
                    {
                        // These defaults apply when the record ends before the optional group, so
                        // a short record does not keep ring, shadow or dash settings from earlier.
                        this.CircularShape = false;
                        this.Shadow = false;
                        this.brushPen.pen.DashStyle = DashStyle.Solid;
                        if (index < strArray.Length)
                        {
                            this.CircularShape = bool.Parse(strArray[index++]);
                            this.ShadowX = int.Parse(strArray[index++]);
                            this.ShadowY = int.Parse(strArray[index++]);
                            this.ShadowOpacity = int.Parse(strArray[index++]);
                            this.Shadow = bool.Parse(strArray[index++]);
                            this.ShadowColor = FilterIO.StringToColor(strArray[index++]);
                            this.brushPen.pen.DashStyle = (DashStyle) int.Parse(strArray[index++]);
                        }
                    }
                    catch (Exception exception)
                    {
                        MyMsgBox.ErrorBoxDev(exception);
                    }
                    try
                    {
                        if (index < strArray.Length)
                        {
                            // ClipArt must be set before the name, because the ClipArtName setter
                            // searches the list only while clip art is on.
                            this.ClipArt = bool.Parse(strArray[index++]);
                        }
                        if (index < strArray.Length)
                        {
                            this.RandomShape = bool.Parse(strArray[index++]);
                        }
                        if (index < strArray.Length)
                        {
                            this.ClipArtName = strArray[index++];
                        }
                    }
                    catch (Exception exception2)
                    {
                        MyMsgBox.ErrorBoxDev(exception2);
                    }
                    try
                    {
                        if (index < strArray.Length)
                        {
                            this.brushPen.BrushPenIO(false, strArray[index++]);
                        }
                    }
                    catch (Exception exception3)
                    {
                        MyMsgBox.ErrorBoxDev(exception3);
                    }
                }
            }
            catch (Exception exception4)
            {
                MyMsgBox.ErrorBoxDev(exception4);
            }
            // Runs even after a failed parse, so loading settings always leaves preview off.
            this.preview = false;
        }

        /// <summary>
        /// Presets are offered only in ring mode; other effect types report 0.
        /// </summary>
        public override int PresetCount()
        {
            if (base.effectType == EffectType.CLIPART_PEN)
            {
                return this.preset.Length;
            }
            return 0;
        }

        /// <summary>
        /// Restores the sizes saved by the last ScaleFilter call. Calling it without a prior
        /// ScaleFilter writes the zero defaults.
        /// </summary>
        public override void ScaleBack()
        {
            this.Width = this.orgWidth;
            this.Height = this.orgHeight;
            this.BorderWidth = this.orgBorderWidth;
        }

        /// <summary>
        /// aScale is a percentage and every result is at least 1. At 25, width 40 becomes 10 and
        /// border 2 becomes max(1, 0.5) = 1, stored as a whole number. Calling it twice before
        /// ScaleBack overwrites the saved originals with scaled values.
        /// </summary>
        public override void ScaleFilter(float aScale, int par1)
        {
            this.orgWidth = this.Width;
            this.orgHeight = this.Height;
            this.orgBorderWidth = this.BorderWidth;
            this.Width = (int) Math.Max(1f, ((this.Width * aScale) / 100f));
            this.Height = (int) Math.Max(1f, ((this.Height * aScale) / 100f));
            this.BorderWidth = (int) Math.Max(1f, ((this.BorderWidth * aScale) / 100f));
        }

        /// <summary>
        /// One routine both writes and reads, depending on save, with values grouped under Style,
        /// Border, Shadow and ClipArt elements. Values whose setters have side effects are read
        /// into fields or locals, then pushed back through their setters once loading ends.
        /// </summary>
        public override void SetXML(bool save, XmlDocument xmlDoc, XmlElement xmlCustomData)
        {
            XmlElement parent = null;
            parent = RenleZa.XML.GetElement(save, xmlDoc, xmlCustomData, "Style");
            RenleZa.XML.SetInt(save, xmlDoc, parent, "Angle", ref this.angle);
            RenleZa.XML.SetBool(save, xmlDoc, parent, "Antialias", ref this.antialias);
            // CircularShape has no backing field, so it goes through a local and is applied after
            // loading.
            bool circularShape = this.CircularShape;
            RenleZa.XML.SetBool(save, xmlDoc, parent, "CircularShape", ref circularShape);
            RenleZa.XML.SetBool(save, xmlDoc, parent, "Curve", ref this.curve);
            RenleZa.XML.SetInt(save, xmlDoc, parent, "Height", ref this.height);
            RenleZa.XML.SetInt(save, xmlDoc, parent, "Opacity", ref this.opacity);
            RenleZa.XML.SetBool(save, xmlDoc, parent, "RandomAngle", ref this.randomAngle);
            RenleZa.XML.SetBool(save, xmlDoc, parent, "RandomColor", ref this.randomColor);
            RenleZa.XML.SetBool(save, xmlDoc, parent, "RandomShape", ref this.randomShape);
            RenleZa.XML.SetBool(save, xmlDoc, parent, "RandomSize", ref this.randomSize);
            RenleZa.XML.SetBool(save, xmlDoc, parent, "RandomSpacing", ref this.randomSpacing);
            RenleZa.XML.SetEnum(save, xmlDoc, parent, "ShapeType", ref this.shapeType);
            RenleZa.XML.SetInt(save, xmlDoc, parent, "Spacing", ref this.spacing);
            RenleZa.XML.SetInt(save, xmlDoc, parent, "Width", ref this.width);
            parent = RenleZa.XML.GetElement(save, xmlDoc, xmlCustomData, "Border");
            RenleZa.XML.SetBool(save, xmlDoc, parent, "Fill", ref this.fill);
            RenleZa.XML.SetBool(save, xmlDoc, parent, "RandomBorderColor", ref this.randomBorderColor);
            this.brushPen.SetXML(save, xmlDoc, parent, "Pen");
            parent = RenleZa.XML.GetElement(save, xmlDoc, xmlCustomData, "Shadow");
            RenleZa.XML.SetBool(save, xmlDoc, parent, "Shadow", ref this.shadow);
            RenleZa.XML.SetInt(save, xmlDoc, parent, "ShadowX", ref this.shadowX);
            RenleZa.XML.SetInt(save, xmlDoc, parent, "ShadowY", ref this.shadowY);
            RenleZa.XML.SetColor(save, xmlDoc, parent, "ShadowColor", ref this.shadowColor);
            RenleZa.XML.SetInt(save, xmlDoc, parent, "ShadowOpacity", ref this.shadowOpacity);
            parent = RenleZa.XML.GetElement(save, xmlDoc, xmlCustomData, "ClipArt");
            RenleZa.XML.SetBool(save, xmlDoc, parent, "ClipArt", ref this.clipart);
            // On save, the name is computed from the current index; on load, the name read back is
            // matched against the list.
            string clipArtName = this.ClipArtName;
            RenleZa.XML.SetString(save, xmlDoc, parent, "ClipArtName", ref clipArtName, clipArtName, null, null);
            RenleZa.XML.SetInt(save, xmlDoc, parent, "ClipArtIndex", ref this.clipIndex);
            // Re-applying through the setters recomputes radangle, switches effectType, refreshes
            // the alpha of every colour, and moves clipIndex to the item matching the loaded name.
            // If the name has no match, the loaded index stays.
            if (!save)
            {
                this.Angle = angle;
                this.CircularShape = circularShape;
                this.Opacity = opacity;
                this.ClipArtName = clipArtName;
            }
        }

        public bool ClipArt
        {
            get
            {
                return this.clipart;
            }
            set
            {
                this.clipart = value;
            }
        }

        public bool RandomShape
        {
            get
            {
                return this.randomShape;
            }
            set
            {
                this.randomShape = value;
            }
        }

        public int ClipArtIndex
        {
            get
            {
                return this.clipIndex;
            }
            set
            {
                this.clipIndex = value;
            }
        }

        /// <summary>
        /// Names an item by font family and character joined with one space. It is empty when clip
        /// art is off, the list is absent or the index is past the end.
        /// </summary>
        public string ClipArtName
        {
            get
            {
                if ((this.clipart && (this.clipArtItems != null)) && (this.ClipArtIndex < this.clipArtItems.Count))
                {
                    return (this.clipArtItems[this.ClipArtIndex].fontFamily + " " + this.clipArtItems[this.ClipArtIndex].character);
                }
                return "";
            }
            // Picks the first item whose name matches; no match, clip art off or no list leaves
            // ClipArtIndex unchanged.
            set
            {
                if (this.clipart && (this.clipArtItems != null))
                {
                    for (int i = 0; i < this.clipArtItems.Count; i++)
                    {
                        if ((this.clipArtItems[i].fontFamily + " " + this.clipArtItems[i].character) == value)
                        {
                            this.ClipArtIndex = i;
                            return;
                        }
                    }
                }
            }
        }

        public bool Preview
        {
            get
            {
                return this.preview;
            }
            set
            {
                this.preview = value;
            }
        }

        /// <summary>
        /// Write-only entry point for the stroke points read by both Apply overloads.
        /// </summary>
        public System.Drawing.Point[] Points
        {
            set
            {
                this.p = value;
            }
        }

        /// <summary>
        /// Position of the current shape in SHAPE_TYPE, or 0 when it is not in the array.
        /// </summary>
        public int Method
        {
            get
            {
                for (int i = 0; i < this.SHAPE_TYPE.Length; i++)
                {
                    if (this.shapeType == this.SHAPE_TYPE[i])
                    {
                        return i;
                    }
                }
                return 0;
            }
        }

        public ShapeType Type
        {
            get
            {
                return this.shapeType;
            }
            set
            {
                this.shapeType = value;
            }
        }

        public bool Curve
        {
            get
            {
                return this.curve;
            }
            set
            {
                this.curve = value;
            }
        }

        public int Width
        {
            get
            {
                return this.width;
            }
            set
            {
                this.width = value;
            }
        }

        public int Height
        {
            get
            {
                return this.height;
            }
            set
            {
                this.height = value;
            }
        }

        public int Spacing
        {
            get
            {
                return this.spacing;
            }
            set
            {
                this.spacing = value;
            }
        }

        public int Angle
        {
            get
            {
                return this.angle;
            }
            set
            {
                this.angle = value;
                // Stores the negated angle in radians: 90 gives -π/2.
                this.radangle = ((-2 * this.angle) * 3.1415926535897931) / 360.0;
            }
        }

        public bool Antialias
        {
            get
            {
                return this.antialias;
            }
            set
            {
                this.antialias = value;
            }
        }

        /// <summary>
        /// Stored on brushPen rather than in this class.
        /// </summary>
        public float BorderWidth
        {
            get
            {
                return this.brushPen.Width;
            }
            set
            {
                this.brushPen.Width = value;
            }
        }

        public bool Fill
        {
            get
            {
                return this.fill;
            }
            set
            {
                this.fill = value;
            }
        }

        /// <summary>
        /// Every colour written here is given the alpha from GetAlpha, so the stored border always
        /// follows the current opacity.
        /// </summary>
        public Color BorderColor
        {
            get
            {
                return this.brushPen.Color;
            }
            set
            {
                this.brushPen.Color = Color.FromArgb(this.GetAlpha(), value);
            }
        }

        public Color GapColor
        {
            get
            {
                return this.brushPen.GapColor;
            }
            set
            {
                this.brushPen.GapColor = Color.FromArgb(this.GetAlpha(), value);
            }
        }

        /// <summary>
        /// Stored in the shared info object with its alpha replaced by the opacity alpha.
        /// </summary>
        public override Color Color1
        {
            get
            {
                return base.info.Color1;
            }
            set
            {
                base.info.Color1 = Color.FromArgb(this.GetAlpha(), value.R, value.G, value.B);
            }
        }

        /// <summary>
        /// Values outside 0 to 100 are ignored. Each colour is written back through its own setter
        /// so its alpha follows the new opacity; the shadow also depends on ShadowOpacity.
        /// </summary>
        public int Opacity
        {
            get
            {
                return this.opacity;
            }
            set
            {
                if ((value >= 0) && (value <= 100))
                {
                    this.opacity = value;
                    base.info.Color1 = Color.FromArgb(this.GetAlpha(), base.info.Color1.R, base.info.Color1.G, base.info.Color1.B);
                    this.BorderColor = this.BorderColor;
                    this.GapColor = this.GapColor;
                    this.ShadowColor = this.shadowColor;
                }
            }
        }

        public bool RandomSize
        {
            get
            {
                return this.randomSize;
            }
            set
            {
                this.randomSize = value;
            }
        }

        public bool RandomColor
        {
            get
            {
                return this.randomColor;
            }
            set
            {
                this.randomColor = value;
            }
        }

        public bool RandomBorderColor
        {
            get
            {
                return this.randomBorderColor;
            }
            set
            {
                this.randomBorderColor = value;
            }
        }

        public bool RandomAngle
        {
            get
            {
                return this.randomAngle;
            }
            set
            {
                this.randomAngle = value;
            }
        }

        public bool RandomSpacing
        {
            get
            {
                return this.randomSpacing;
            }
            set
            {
                this.randomSpacing = value;
            }
        }

        /// <summary>
        /// Has no field of its own: true means effectType is CLIPART_PEN, and false sets MAGIC_PEN.
        /// Changing it changes both the drawing mode in Apply and PresetCount.
        /// </summary>
        public bool CircularShape
        {
            get
            {
                return (base.effectType == EffectType.CLIPART_PEN);
            }
            set
            {
                if (value == true)
                {
                    base.effectType = EffectType.CLIPART_PEN;
                }
                else
                {
                    base.effectType = EffectType.MAGIC_PEN;
                }
            }
        }

        public bool Shadow
        {
            get
            {
                return this.shadow;
            }
            set
            {
                this.shadow = value;
            }
        }

        public int ShadowX
        {
            get
            {
                return this.shadowX;
            }
            set
            {
                this.shadowX = value;
            }
        }

        public int ShadowY
        {
            get
            {
                return this.shadowY;
            }
            set
            {
                this.shadowY = value;
            }
        }

        /// <summary>
        /// Alpha combines both opacities out of 10000: 25 percent shadow at 100 percent opacity
        /// gives 637500 / 10000 = 63. The brush is created on first use and recoloured afterwards.
        /// </summary>
        public Color ShadowColor
        {
            get
            {
                return this.shadowColor;
            }
            set
            {
                this.shadowColor = Color.FromArgb((int) (((double) (((this.shadowOpacity * this.opacity) * 0xff) / 0x2710))), value.R, value.G, value.B);
                if (this.shadowBrush == null)
                {
                    this.shadowBrush = new SolidBrush(this.shadowColor);
                }
                else
                {
                    this.shadowBrush.Color = this.shadowColor;
                }
            }
        }

        /// <summary>
        /// Values outside 0 to 100 are ignored. Re-assigning the colour recomputes its alpha and
        /// updates the shadow brush.
        /// </summary>
        public int ShadowOpacity
        {
            get
            {
                return this.shadowOpacity;
            }
            set
            {
                if ((value >= 0) && (value <= 100))
                {
                    this.shadowOpacity = value;
                    this.ShadowColor = this.shadowColor;
                }
            }
        }
    }
}
