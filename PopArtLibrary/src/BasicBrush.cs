namespace PopArtLibrary
{
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Imaging;
    using RenleZa;

    /// <summary>
    /// Base for brushes.
    /// </summary>
    public abstract class BasicBrush : Filter
    {
        /// <summary>
        /// Padding or image extension.
        /// </summary>
        protected Rectangle size;

        /// <summary>
        /// Type of brush.
        /// </summary>
        protected BrushTipType brushTip = BrushTipType.Round;

        /// <summary>
        /// Brush hardness.
        /// </summary>
        protected int hardness = 100;

        /// <summary>
        /// Tolerance.
        /// </summary>
        protected int tolerance = 10;
        
        /// <summary>
        /// Start with selected color.
        /// </summary>
        protected bool start = false;

        /// <summary>
        /// Start color.
        /// </summary>
        protected Color color = Color.White;

        /// <summary>
        /// Count of "brush" steps on other image stage.
        /// </summary>
        protected int count = 0;

        /// <summary>
        /// Fill color.
        /// </summary>
        public Color foreColor = Color.Black;

        /// <summary>
        /// Color 2.
        /// </summary>
        public Color backColor = Color.White;

        /// <summary>
        /// Solid fill or hatch fill.
        /// </summary>
        public bool solid = true;

        /// <summary>
        /// Used to cache brush and brush color combinations.
        /// </summary>
        protected Brush brush = new SolidBrush(Color.Black);

        /// <summary>
        /// Random brush color.
        /// </summary>
        protected bool randomColors = false;

        /// <summary>
        /// Cached previous x position.
        /// </summary>
        protected int prevX = -1;

        /// <summary>
        /// Cached previous y position.
        /// </summary>
        protected int prevY = -1;

        /// <summary>
        /// Stencil effect map of colors.
        /// </summary>
        protected double[,,] defmap = null;

        /// <summary>
        /// Cached brush factors.
        /// </summary>
        protected double[,] factors = null;

        /// <summary>
        /// Hatch brush style.
        /// </summary>
        public HatchStyle hatchStyle;

        /// <summary>
        /// Custom brush factors.
        /// </summary>
        protected int[,] brushFactors = null;

        /// <summary>
        /// One time only creation of filters.
        /// </summary>
        public override void Init()
        {
        }   // Init

        /// <summary>
        /// Create filter.
        /// </summary>
        /// <param name="b">Brush type</param>
        /// <param name="h">Hardness</param>
        /// <param name="t">Tolerance.</param>
        /// <param name="c">Start color.</param>
        /// <param name="bf">Custom brush factors.</param>
        public BasicBrush(BrushTipType b, int h, int t, Color c, int[,] bf)
        {
            // Init is virtual, so the derived override runs here before the derived constructor
            // body.
            Init();
            // The BrushTip setter always clears the weight cache, so a new brush starts with no
            // cached weights.
            BrushTip = b;
            Hardness = h;
            Tolerance = t;
            StartColor = c;

            // Clone

            if (bf == null)
            {
                brushFactors = null;
            }
            else
            {
                // The caller's array is copied element by element, so later edits to it, or to a
                // clone's copy, never reach this brush.
                int iWidth = bf.GetLength(0);
                int iHeight = bf.GetLength(1);

                brushFactors = new int[iWidth, iHeight];

                for (int x = 0; x < iWidth; x++)
                {
                    for (int y = 0; y < iHeight; y++)
                    {
                        brushFactors[x, y] = bf[x, y];
                    }
                }
            }
        }	// Filter

        /// <summary>
        /// Start or quit.
        /// </summary>
        public bool Start
        {
            get
            {
                return start;
            }
            set
            {
                // Setting Start either way resets the step count and forgets the previous
                // position, where -1 means none.
                start = value;
                count = 0;
                prevX = -1;
                prevY = -1;
            }
        }

        /// <summary>
        /// Brush hardness.
        /// </summary>
        public int Hardness
        {
            get
            {
                return hardness;
            }
            set
            {
                // If changed then clear factors cache.
                if (hardness != value) factors = null;

                // Airbrush paints at full weight at hardness 100 and above, and softens the tip
                // below 100.
                hardness = value;
            }
        }

        /// <summary>
        /// Brush size.
        /// </summary>
        public Rectangle FillSize
        {
            get
            {
                return size;
            }
            set
            {
                // If changed then clear factors cache.
                if (value.Width != size.Width || value.Height != size.Height) factors = null;
                // A change of X or Y alone keeps the cache, because the cached weights are
                // relative to the tip's corner.
                size = value;
            }
        }

        /// <summary>
        /// Type of brush.
        /// </summary>
        public BrushTipType BrushTip
        {
            get
            {
                return brushTip;
            }
            set
            {
                // The cache is cleared even when the tip type does not change.
                factors = null;
                brushTip = value;
            }
        }

        /// <summary>
        /// Magic wand tolerance.
        /// </summary>
        public int Tolerance
        {
            get
            {
                return tolerance;
            }
            set
            {
                tolerance = value;
            }
        }

        /// <summary>
        /// Start color for brush.
        /// </summary>
        public Color StartColor
        {
            get
            {
                return color;
            }
            set
            {
                color = value;
            }
        }

        /// <summary>
        /// When drawing, colors are randomized.
        /// </summary>
        public bool Random_Colors
        {
            get
            {
                return randomColors;
            }
            set
            {
                randomColors = value;
            }
        }

        /// <summary>
        /// Set brush drawing color mode.
        /// </summary>
        /// <param name="foreColor">Color 1.</param>
        /// <param name="backColor">Color 2.</param>
        /// <param name="solid">Solid fill otherwise hatchpattern.</param>
        /// <param name="hatchStyle">Hatch style if required.</param>
        public void SetColors(Color foreColor, Color backColor, bool solid, HatchStyle hatchStyle)
        {
            // Assigning foreColor directly, as Airbrush.BrushColor does, leaves the cached brush
            // in its old colour. Only SetColors rebuilds it.
            this.foreColor = foreColor;
            this.backColor = backColor;
            this.solid = solid;
            this.hatchStyle = hatchStyle;

            // The old GDI+ brush is disposed before it is replaced, so its native handle is
            // released.
            if (brush != null)
            {
                brush.Dispose();
                brush = null;
            }

            if (solid)
            {
                brush = new SolidBrush(foreColor);
            }
            else
            {
                // The hatch pattern is drawn in foreColor over backColor.
                brush = new HatchBrush(hatchStyle, foreColor, backColor);
            }
        }   // SetColors
    }   // class BasicBrush
} // namespace
