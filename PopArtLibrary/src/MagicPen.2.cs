/*
 * Stamps shapes along a curve of points, builds a neon look from a thresholded image, and turns
 * images into two-colour threshold or vectorized results for further effects. MagicPen walks its
 * points and places a shape whenever the distance from the last placed point reaches the size plus
 * the spacing; RetroPen draws each of those shapes with one of three helper pattern filters.
 * NeonArt chains threshold, invert, unsharp mask, invert and blur before ApplyBrush.
 * VectorThreshold makes the two-colour image with either Vectorize or Threshold and passes it to a
 * subclass's ApplyEffect. Martini centres that image on a square canvas with circles and a frame,
 * or hands back layers instead.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml;
using RenleZa;

 namespace PopArtLibrary
{
	/// <summary>
	/// Effects, magic pen tools which use Points as input
	/// </summary>
	public abstract class MagicPen: Filter
	{
		/// <summary>
		/// The points of curve
		/// </summary>
		private Point[] p;

		/// <summary>
		/// When true, Apply(Bitmap) overwrites the points with a generated cosine curve, so any
		/// points set before are lost.
		/// </summary>
		private bool preview = false;

		/// <summary>
		/// Extra gap in pixels added to info.Int1 when choosing the next stamp: with Int1 100 and
		/// spacing 10, stamps are at least 110 px from the previous stamp.
		/// </summary>
		private int spacing = 10;

		#region "public functions"

		/// <summary>
		/// Called once for each chosen point, with the point's coordinates and a size from GetSize.
		/// </summary>
		public abstract void DrawShape(Graphics g, float x, float y, int w);

		/// <summary>
		/// Points of the curve
		/// </summary>
		public Point[] Points
		{
			// Only the array reference is stored; both Apply methods read it later, so changes to
			// the caller's array show up there.
			set
			{
				p = value;
			}
		}

		public bool Preview
		{
			get
			{
				return preview;
			}
			set
			{
				preview = value;
			}
		}

		public int Spacing
		{
			get
			{
				return spacing;
			}
			set
			{
				spacing = value;
			}
		}

		/// <summary>
		/// Var size, random size, but at least 10
		/// </summary>
		/// <returns></returns>
		private int GetSize()
		{
			// Bool2 selects random sizes: with Int1 100 the size is 25 plus Utility.Rand(rand,
			// 75); with Int1 20 it is 5 plus Utility.Rand(rand, 15), and Math.Max then lifts any
			// result below 10 up to 10.
			if (info.Bool2)
			{
				return Math.Max(10, info.Int1 / 4 + Utility.Rand(rand, info.Int1 * 3 / 4));
			}
			else
			{
				return info.Int1;
			}
		}

		/// <summary>
		/// Create whole image from pen
		/// </summary>
		public override Bitmap Apply(Bitmap srcImg)
		{
			// Drawing goes onto a clone, so srcImg itself is never changed by this overload.
			Bitmap ResImg = (Bitmap) srcImg.Clone();
			Graphics g = Graphics.FromImage(ResImg);
			if (preview)
			{
				p = new Point[200];
				// The 200 points are spread evenly over the width: a width of 250 gives dx = 1.25.
				double dx = srcImg.Width / (double)p.Length;
				// f gives a period of 300 steps, so the 200 points cover two thirds of one cosine
				// wave. With a height of 400, i = 0 gives y = 200 - 100 = 100 and i = 150 gives y
				// = 300; Height / 4 is integer division.
				double f = 2 * Math.PI / 300;
				for (int i = 0; i < 200; i++)
				{
					p[i] = new Point((int) (i * dx), (int) (srcImg.Height / 2 - srcImg.Height / 4 * Math.Cos((double) f * i)));
				}
			}
			// A null or empty point list returns the unchanged clone.
			if (p != null && p.Length > 0)
			{
				int startIndex = 0;
				for (int i = 0; i < p.Length; i++)
				{
					// Distance is measured from the last stamped point, not from the previous
					// point, and the first point is always stamped. On a flat line of points one
					// pixel apart, with Int1 100 and spacing 10, stamps fall at x = 0 and x = 110.
					if (i == 0 || MyMath.Pythagoras(p[i].X - p[startIndex].X, p[i].Y - p[startIndex].Y) >= info.Int1 + spacing)
					{
						// GetSize is called again for each stamp, so with random sizes every stamp
						// gets its own size.
						DrawShape(g, (float) p[i].X, (float) p[i].Y, GetSize());
						startIndex = i;
					}
				}
			}
			g.Dispose();
			g = null;
			return ResImg;
		}

		/// <summary>
		/// Draw specific shape to image - no need to call Init before
		/// </summary>
		public override void Apply(Bitmap srcImg, Bitmap orgImg)
		{
            // Incremental variant that draws onto srcImg in place and no more than one shape per
            // call. It replays the whole point list to find the last stamp position and draws only
            // when the newest point itself starts a new stamp.
            if (p != null && p.Length > 0)
            {
                int startIndex = 0;
                bool drawNew = true;
                // Unlike Apply(Bitmap), the size is picked once, before the scan.
                int size = GetSize();
                int sp = spacing;
                for (int i = 0; i < p.Length; i++)
                {
                    // Same rule as the other overload, so both place stamps at the same points.
                    if (i == 0 || MyMath.Pythagoras(p[i].X - p[startIndex].X, p[i].Y - p[startIndex].Y) >= info.Int1 + sp)
                    {
                        startIndex = i;
                        drawNew = true;
                    }
                    else
                    {
                        drawNew = false;
                    }
                }
                // drawNew reflects only the final point. A list of a single point always draws,
                // because i == 0 always qualifies.
                if (drawNew)
                {
                    Graphics g = Graphics.FromImage(srcImg);
                    // When drawNew is true, startIndex equals p.Length - 1 here, so the shape goes
                    // at the newest point.
                    DrawShape(g, startIndex, size);
                    g.Dispose();
                    g = null;
                }
            }
		}

		#endregion

		/// <summary>
		/// Index-based helper that forwards that point's coordinates to the abstract DrawShape.
		/// </summary>
		private void DrawShape(Graphics g, int i, int w)
		{
			DrawShape(g, p[i].X, p[i].Y, w);
		}
	}

	/// <summary>
	/// Pen that places retro pattern tiles (coloured circles, pop circles or pop squares) at the
	/// points chosen by MagicPen.
	/// </summary>
	public class RetroPen: MagicPen
	{
		/// <summary>
		/// The three helper filters are created once and reused for every stamp; their info values
		/// are overwritten before each draw.
		/// </summary>
		private ColoredCircles coloredCircles = new ColoredCircles();

		private RetroPopCircles retroPopCircles = new RetroPopCircles(EffectType.RetroPopCircles);

		private RetroPopSquares retroPopSquares = new RetroPopSquares();

		public RetroPen()
		{
			Init();
		}

		public override void Init()
		{
			effectType = EffectType.RetroPen;
			Spacing = 10;
            // The list entries are in the same order DrawShape tests List1 against: 0 circle, 1
            // retro pop circle, 2 pop square, 3 random, 4 random all.
            info.Initialize(effectType, true, true, true,
                new IntParameter(LanguageItem._size, 100, 10, 1000, LanguageItem.pixel, "px"),
                new IntParameter(LanguageItem.value, 4, 1, 20, LanguageItem.nothing, ""),
                new IntParameter(LanguageItem.angle, 45, 0, 360, LanguageItem.degrees, ""),
                null, null, null,
                new BoolParameter(LanguageItem.strokeVarSize, false, LanguageItem.varSizeHelp),
                new BoolParameter(LanguageItem.scalePattern, false, LanguageItem.scalePatternHelp2),
                null, null, null, null,
                new ColorParameter(Color.White, LanguageItem.background),
                new ColorParameter(Color.FromArgb(0, 114, 153), LanguageItem.color1),
                new ColorParameter(Color.FromArgb(186, 216, 10), LanguageItem.color2),
                new ColorParameter(Color.FromArgb(255, 128, 0), LanguageItem.color3),
                new ColorParameter(Color.FromArgb(153, 0, 0), LanguageItem.color4),
                new ColorParameter(Color.FromArgb(255, 255, 128), LanguageItem.color5),
                new ListParameter(LanguageItem.styleCircleDot, 0, LanguageItem.dotType, "", false, new LanguageItem[] { LanguageItem.circle, LanguageItem.retroPopCircle, LanguageItem.popSquare, LanguageItem.random, LanguageItem.randomAll }),
                null, null);
			// Preview off, so Apply uses the points supplied through Points.
			Preview = false;
		}

        public override IFilter Clone()
        {
            return base.Clone(new RetroPen());
        }

		public override void DrawShape(Graphics g, float x, float y, int w)
		{
			try
			{
				// i chooses the pattern only when List1 is 3 or 4; any value other than 0 or 1
				// falls through to squares.
				int i = Utility.Rand(rand, 3);
                // With List1 4 the scale flag is also randomised for each stamp, as a roughly even
                // coin from Rand(rand, 100) > 50; otherwise it comes from Bool1.
                bool verticalScale = info.List1 == 4 ? Utility.Rand(rand, 100) > 50 : info.Bool1;
				if (info.List1 == 0 || ((info.List1 == 3 || info.List1 == 4) && i == 0))
				{
                    coloredCircles.info.Int1 = info.Int1;
                    coloredCircles.info.Int2 = info.Int2;
                    coloredCircles.info.Int3 = info.Int3;
                    coloredCircles.info.Bool1 = false;
                    coloredCircles.info.Bool2 = verticalScale;
                    coloredCircles.info.Color1 = info.Color1;
                    coloredCircles.info.Color2 = info.Color2;
                    coloredCircles.info.Color3 = info.Color3;
                    coloredCircles.info.Color4 = info.Color4;
                    coloredCircles.info.Color5 = info.Color5;
                    coloredCircles.info.Color6 = info.Color6;
                    // Subtracting w / 2 turns the pen point into the tile's top-left corner, so
                    // the tile is centred on it: with w = 101 the offset is 50, because of integer
                    // division.
                    coloredCircles.DrawShape(g, null, x - w / 2, y - w / 2, w);
				}
				else if (info.List1 == 1 || ((info.List1 == 3 || info.List1 == 4) && i == 1))
				{
                    retroPopCircles.info.Int1 = info.Int1;
                    retroPopCircles.info.Int2 = info.Int2;
                    retroPopCircles.info.Int3 = info.Int3;
                    retroPopCircles.info.Bool1 = false;
                    retroPopCircles.info.Bool2 = verticalScale;
                    retroPopCircles.info.Color1 = info.Color1;
                    retroPopCircles.info.Color2 = info.Color2;
                    retroPopCircles.info.Color3 = info.Color3;
                    retroPopCircles.info.Color4 = info.Color4;
                    retroPopCircles.info.Color5 = info.Color5;
                    retroPopCircles.info.Color6 = info.Color6;
                    retroPopCircles.DrawShape(g, null, x - w / 2, y - w / 2, w);
				}
				else
				{
                    retroPopSquares.info.Int1 = info.Int1;
                    retroPopSquares.info.Bool1 = false;
                    retroPopSquares.info.Bool2 = true;
                    // Squares get Bool2 fixed to true and the scale flag inverted in Bool3, unlike
                    // the two circle helpers, which take it in Bool2.
                    retroPopSquares.info.Bool3 = !verticalScale;
                    retroPopSquares.info.Color1 = info.Color1;
                    retroPopSquares.info.Color2 = info.Color2;
                    retroPopSquares.info.Color3 = info.Color3;
                    retroPopSquares.info.Color4 = info.Color4;
                    retroPopSquares.info.Color5 = info.Color5;
                    retroPopSquares.info.Color6 = info.Color6;
                    retroPopSquares.DrawShape(g, null, x - w / 2, y - w / 2, w);
				}
			}
			catch
			{
			}
		}
    }


	/// <summary>
	/// Effect
	/// </summary>
    public class NeonArt : Filter
    {
        public override void Init()
        {
            effectType = EffectType.NeonArt;
            info.Initialize(effectType, false, false, true,
                new IntParameter(LanguageItem.threshold, LanguageItem.small, false),
                (BoolParameter)null, (BoolParameter)null,
                new ColorParameter(LanguageItem._backgroundColor, Color.FromArgb(192, 32, 132), LanguageItem.blackWhiteHelp),
                new ColorParameter(LanguageItem._color1, Color.FromArgb(255, 128, 192), LanguageItem.blackWhiteHelp2));
        }

        public override IFilter Clone()
        {
            return Clone(new NeonArt());
        }

        /// <summary>
        /// Get number of effect variants
        /// </summary>
        /// <returns></returns>
        public override int GetParamCount()
        {
            // Twenty variants, mapped to thresholds by SetParam.
            return 20;
        }

        /// <summary>
        /// Set internal variables - index must between 0..GetParamCount - 1
        /// </summary>
        public override void SetParam(int index)
        {
            // index 0 gives a threshold of 50 and index 19 gives 145, in steps of 5.
            info.Int1 = 50 + index * 5;
        }

        /// <summary>
        /// Get name of effect parameter
        /// </summary>
        public override string GetParamName(int language, int index)
        {
            // Calling this changes info.Int1 as a side effect, so the current threshold is
            // replaced by the variant asked for.
            SetParam(index);
            return info.TextInt1(language, 1);
        }

        public NeonArt()
        {
            Init();
        }

        /// <summary>
        /// Apply - create filtered image
        /// </summary>
        public override Bitmap Apply(Bitmap srcImg)
        {
            // b is a new bitmap that this method owns; the steps after it all modify b in place.
            Threshold t = new Threshold(info.Int1, info.Color1, info.Color2, false, true);
            Bitmap b = t.Apply(srcImg);
            t.Dispose();

            // Sharpening runs on the inverted image and the second Invert restores the original
            // polarity, so the two Invert calls must stay around the unsharp mask.
            Invert i = new Invert();
            i.Apply(ref b);
            UnsharpMask unsharp = new UnsharpMask(EffectType.UnsharpMask);
            unsharp.info.Int1 = 60;
            unsharp.info.Int2 = 25;
            unsharp.Apply(ref b);
            unsharp.Dispose();
            i.Apply(ref b);
            i.Dispose();
            EdgePreservingBlur blur = new EdgePreservingBlur(40, 20);
            blur.Apply(ref b);
            blur.Dispose();

            // The source and the processed two-colour image are both handed to ApplyBrush, and its
            // result is returned.
            return ApplyBrush(srcImg, b);
        }
    }

    /// <summary>
    /// Base for effects that first reduce the image to two colours and then build their look from
    /// it in ApplyEffect.
    /// </summary>
    public abstract class VectorThreshold: Filter
    {
        /// <summary>
        /// Shared Vectorize instance whose settings VectorSettings and ApplyThreshold keep
        /// changing; the step methods below use it too.
        /// </summary>
        public Vectorize vectorize;

        /// <summary>
        /// Flag for check if layer support color palette
        /// </summary>
        public bool hasColorPalette;

        /// <summary>
        /// Background image to plot results (for merge option)
        /// </summary>
        public Bitmap bgImg = null;

        /// <summary>
        /// Receives the source and the two-colour image; the caller disposes thresholdImg right
        /// after this returns.
        /// </summary>
        public abstract Bitmap ApplyEffect(Bitmap srcImg, Bitmap thresholdImg, int language);

        public VectorThreshold(EffectType effectType)
        {
            // effectType must be set before Vectorize is built and Init runs, because Init and
            // VectorSettings read it.
            this.effectType = effectType;
            vectorize = new Vectorize(effectType);
            Init();
        }

        public override void Init()
        {
            info.Initialize(effectType, false, false, false,
                new IntParameter[] { new IntParameter(LanguageItem.threshold, LanguageItem.small, false),
                    new IntParameter(LanguageItem.polygonSize, 5, 1, 50, LanguageItem.polygonSizeHelp, "px", isOnline) },
                new BoolParameter[] { new BoolParameter(LanguageItem.useCurve, false, LanguageItem.useCurveHelp),
                    new BoolParameter(LanguageItem.invert2, true, LanguageItem.invertHelp3, isOnline) },
                new ColorParameter[] { new ColorParameter(LanguageItem._backgroundColor, Color.Black, LanguageItem.blackWhiteHelp), new ColorParameter(LanguageItem._color1, Color.White, LanguageItem.blackWhiteHelp2) },
                (ListParameter[])null);
            // Vectorize is initialised before VectorSettings(true), so the settings from info
            // override its defaults.
            vectorize.Init();
            vectorize.isOnline = isOnline;
            VectorSettings(true);
            info.ExportAsLayers = true;
            info.ExportAsSVG = false;
        }

        /// <summary>
        /// Randomises the remaining parameters but restores info.Int1, info.Int2 and info.Bool1
        /// afterwards, so those three stay as they were.
        /// </summary>
        public override void RandomValues()
        {
            int polSize = info.Int1;
            int th = info.Int2;
            bool inv = info.Bool1;
            base.RandomValues();
            info.Int1 = polSize;
            info.Int2 = th;
            info.Bool1 = inv;
        }

        public override void SetXML(bool save, XmlDocument xmlDoc, XmlElement xmlCustomData)
        {
            // Only the vectorize settings are saved or loaded here.
            if (vectorize != null)
            {
                vectorize.SetXML(save, xmlDoc, xmlCustomData);
            }
        }

        /// <summary>
        /// Specific images which have black background and does not have object areas
        /// </summary>
        bool IsPopArtBackground
        {
            get
            {
                return effectType == EffectType.MonaOverlay || effectType == EffectType.DiamondMonaOverlay || effectType == EffectType.RuutuMadonna || effectType == EffectType.CrossReversed;
            }
        }

        #region "custom vectorize settings"

        /// <summary>
        /// With initial true, TransparentBackground is reset to true and Invert to false; later
        /// calls keep those values, except that pop-art backgrounds always take Invert from Bool3.
        /// </summary>
        public void VectorSettings(bool initial)
        {
            // Always two colours, with circle, rectangle and palette detection switched off.
            vectorize.ColorCount = 2;
            vectorize.PolygonSize = info.Int2;
            vectorize.Threshold = info.Int1;
            vectorize.Curve = info.Bool2;
            vectorize.FindCircles = false;
            vectorize.FindRectangles = false;
            vectorize.PopArtColors = false;
            vectorize.Grayscale = false;
            if (initial)
            {
                vectorize.TransparentBackground = true;
            }
            if (initial)
            {
                vectorize.Invert = false;
            }
            if (IsPopArtBackground)
            {
                vectorize.Invert = info.Bool3;
            }
            vectorize.Color1 = info.Color1;
            vectorize.Color2 = info.Color2;
            // Flag set for the pop-art background types and for the LilyDots and SprayPopArt
            // variants.
            vectorize.isVectorThresholdBackground = (IsPopArtBackground || effectType == EffectType.LilyDots || effectType == EffectType.SprayPopArt || effectType == EffectType.SprayPopArt2 || effectType == EffectType.SprayPopArt3);
        }

        #endregion

        #region "Step-By-Step Vectorize Plot"

        /// <summary>
        /// These step members forward to the shared vectorize instance, so they work with whatever
        /// settings were applied to it last.
        /// </summary>
        public int StepCount
        {
            get
            {
                return vectorize.StepCount;
            }
        }

        public Bitmap Step1_ColorImage(Bitmap srcImg)
        {
            return vectorize.Step1_ColorImage(srcImg);
        }

        public Bitmap Step2_ColorSegments(Bitmap srcImg, int count, out bool finished)
        {
            return vectorize.Step2_ColorSegments(srcImg, count, out finished);
        }

        public void Step3_Polygons(Bitmap srcImg)
        {
            vectorize.Step3_Polygons(srcImg);
        }

        public Bitmap Step4_DrawPolygons(Bitmap srcImg)
        {
            return vectorize.Step4_DrawPolygons(srcImg);
        }
        #endregion

        public override Bitmap Apply(Bitmap srcImg)
        {
            // doThreshold is true when not online, so offline Apply always takes the plain
            // Threshold path. The using block disposes the threshold image after ApplyEffect, so
            // an effect that keeps it must copy it, as Martini does with Clone.
            using (Bitmap thresholdImg = ApplyThreshold(srcImg, !isOnline))
            {
                return ApplyEffect(srcImg, thresholdImg, 0);
            }
        }

        public Bitmap ApplyThreshold(Bitmap srcImg, bool doThreshold = false)
        {
            // Passes the current vectorize colour, transparency and invert settings as the
            // defaults.
            return ApplyThreshold(srcImg, info.Color1, vectorize.TransparentBackground, vectorize.Invert, false, doThreshold);
        }

        public Bitmap ApplyThreshold(Bitmap srcImg, Color color, bool transparent, bool invert, bool paletteChanged, bool doThreshold = false)
        {
            // The vectorize path is used only when Bool1 is set and doThreshold is false.
            if (info.Bool1 && !doThreshold)
            {
                VectorSettings(false);
                // Color1, TransparentBackground and Invert are overridden only for this call and
                // restored afterwards; Color2 stays set to White.
                Color tempColor = vectorize.Color1;
                bool tempTransparent = vectorize.TransparentBackground;
                bool tempInvert = vectorize.Invert;
                vectorize.Color2 = Color.White;
                if (IsPopArtBackground)
                {
                    vectorize.Invert = info.Bool3;
                    vectorize.Color1 = Color.Black;
                    vectorize.TransparentBackground = false;
                }
                else
                {
                    vectorize.Invert = invert;
                    vectorize.Color1 = color;
                    vectorize.TransparentBackground = transparent;
                }
                Bitmap result = vectorize.Apply(srcImg);
                vectorize.Color1 = tempColor;
                vectorize.TransparentBackground = tempTransparent;
                vectorize.Invert = tempInvert;
                return result;
            }
            else
            {
                Threshold t;
                // Pop-art backgrounds ignore the colour, transparency and invert arguments and use
                // black on white, with inversion from Bool3.
                if (IsPopArtBackground)
                {
                    t = new Threshold(info.Int1, Color.Black, Color.White, false, true, true, info.Bool3);
                }
                else
                {
                    t = new Threshold(info.Int1, color, Color.White, transparent, true, true, invert);
                }
                return t.Apply(srcImg);
            }
        }

        /// <summary>
        /// Add layers to layer list or graphic object - support for layers
        /// </summary>
        /// <param name="g">Graphics object to draw</param>
        /// <param name="brush">Brush with color for example</param>
        /// <param name="points">Points of layer</param>
        /// <param name="language">Index of language</param>
        /// <param name="i">Index of layer for name</param>
        protected void AddPolygon(Graphics g, SolidBrush brush, PointF[] points, int language, int i)
        {
            // When exporting layers outside preview, the polygon is recorded as a named layer,
            // such as the localized layer text followed by 3 for i = 3, instead of being drawn.
            if (exportLayers && !isPreview)
            {
                layerInfo.Add(new LayerInfo(points, brush.Color, false, LP.Text(language, LanguageItem.layer) + i.ToString()));
            }
            else
            {
                g.FillPolygon(brush, points);
            }
        }
    }

    public class Martini : VectorThreshold
    {
        public override IFilter Clone()
        {
            return Clone(new Martini());
        }

        /// <summary>
        /// Get number of effect variants
        /// </summary>
        /// <returns></returns>
        public override int GetParamCount()
        {
            return 20;
        }

        /// <summary>
        /// Set internal variables - index must between 0..GetParamCount - 1
        /// </summary>
        public override void SetParam(int index)
        {
            info.Int1 = 50 + index * 5;
        }

        /// <summary>
        /// Get name of effect parameter
        /// </summary>
        public override string GetParamName(int language, int index)
        {
            SetParam(index);
            return info.TextInt1(language, 1);
        }

        public Martini()
            : base(EffectType.Martini)
        {
            // The base constructor has already called the overridden Init, which runs InitParams;
            // it runs again here, so the colours end up black and white either way.
            effectType = EffectType.Martini;
            InitParams();
        }

        public override void Init()
        {
            base.Init();
            InitParams();
        }

        private void InitParams()
        {
            info.colorPar[0] = new ColorParameter(LanguageItem._backgroundColor, Color.Black, LanguageItem.blackWhiteHelp);
            info.colorPar[1] = new ColorParameter(LanguageItem._color1, Color.White, LanguageItem.blackWhiteHelp2);
        }

        public override Bitmap ApplyEffect(Bitmap srcImg, Bitmap thresholdImg, int language)
        {
            // Layers from any earlier run are cleared so that each call starts fresh.
            layerInfo.Clear();
            int w = thresholdImg.Width;
            int h = thresholdImg.Height;
            // Worked example for 400 x 300: maxInt = 300 * 6 / 4 = 450 and frameSize = 300; sqrt(2
            // * 450 * 450) is about 636.4, and (636.4 - 300) / 32 = 10.5, floored to 10 plus 1,
            // gives a margin of 11.
            int maxInt = Math.Min(w, h) * 6 / 4;
            int frameSize = maxInt * 2 / 3;
            int margin = (int)Math.Floor((Math.Sqrt(2 * maxInt * maxInt) - frameSize) / 32) + 1;

            // 32 / 2 passes 16 to InsideCircles, matching the 32 used as the divisor in the
            // margin.
            InsideCircles c = new InsideCircles(EffectType.InsideCircles, 32 / 2, margin, info.Color1, info.Color2);
            if (exportLayers && !isPreview)
            {
                // Export path: bgImg is a white square of maxInt plus twice the margin. The
                // threshold layer is centred at margin + (maxInt - w) / 2: for 400 x 300 with
                // margin 11 that is x 36 and y 86. Null is returned, because the result lives in
                // layerInfo.
                bgImg = MyImage.NewImage(srcImg, 2 * margin + maxInt, 2 * margin + maxInt, Color.White);
                layerInfo.Add(new LayerInfo((Bitmap)thresholdImg.Clone(), LP.Text(language, LanguageItem.original), margin + (maxInt - w) / 2, margin + (maxInt - h) / 2, 0, 100));
                Bitmap bm = MyImage.NewImage(srcImg, maxInt, maxInt);
                c.Apply(ref bm);
                layerInfo.Add(new LayerInfo(bm, LP.Text(language, LanguageItem.lines), margin, margin, 0, 100));

                return null;
            }
            else
            {
                // The threshold image is centred on a white maxInt square; the circles are drawn
                // over it and then the outside frame is applied.
                Bitmap bm = MyImage.NewImage(srcImg, maxInt, maxInt, Color.White);
                using (Graphics g = Graphics.FromImage(bm))
                {
                    g.DrawImage(thresholdImg, new Rectangle((maxInt - w) / 2, (maxInt - h) / 2, w, h), 0, 0, w, h, GraphicsUnit.Pixel);
                }
                c.Apply(ref bm);
                OutsideFrame o = new OutsideFrame(margin, margin, info.Color1);
                o.Apply(ref bm);

                return bm;
            }
        }
    }
}
