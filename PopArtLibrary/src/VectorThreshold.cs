using System.Drawing;
using RenleZa;
using System.Windows.Forms;
using System.Xml;

namespace PopArtLibrary
{
    /// <summary>
    /// Base for filters that draw a pure two-colour threshold image, or a vectorized version of it,
    /// over the photo. The vectorizer is configured from the parameters in info.
    /// </summary>
    public abstract class VectorThreshold : Filter
    {
        public Vectorize vectorize = null;
        public bool hasColorPalette = false;
        public Bitmap bgImg = null;

        public VectorThreshold(EffectType effectType)
        {
            this.effectType = effectType;
            // The vectorizer must exist before Init runs, because Init initializes it and copies
            // the parameters into it.
            vectorize = new Vectorize(effectType);
            Init();
        }

        public override void Init()
        {
            info.Initialize(effectType, false, false, false,
                new IntParameter[] {
                new IntParameter(LP.IDM_THRESHOLD, LP.IDM_PALETTE, false),
                new IntParameter(LP.IDM_CURVE_S, isOnline ? 7 : 5, 1, 50, LP.IDM_CURVE_FINENESS, "px"),},
                new BoolParameter[] {
                new BoolParameter(LP.IDM_CURVE, isOnline, LP.IDM_CREATE_VECTORIZED_IMAGE),
                new BoolParameter(LP.IDM_INVERTED, true, LP.IDM_INVERTED_COLORS),},
                new ColorParameter[] {
                new ColorParameter(LP.IDM_THRESHOLD_COLOR, Color.Black, LP.IDM_THRESHOLD_ON_COLORIMAGE),
                new ColorParameter(LP.IDM_BACKGROUND, Color.White, LP.IDM_BACKGROUND_ON_BLACKWHITE), });

            // The order matters: the vectorizer is initialized first, then given the online flag,
            // and only then receives the filter parameters through VectorSettings, so those
            // parameters are what it holds at the end.
            vectorize.Init();
            vectorize.isOnline = isOnline;
            VectorSettings(true);
            info.ExportAsLayers = true;
            info.ExportAsSVG = false;
        }

        // What happens when the user pushes the random colors/values button?
        public override void RandomValues()
        {
            // The threshold, the curve fineness and the vectorize switch are saved before
            // randomizing and restored after it, so only the other parameters get random values.
            int xInt1 = info.Int1;
            int xInt2 = info.Int2;
            bool xbool1 = info.Bool1;

            base.RandomValues ();

            info.Int1 = xInt1;
            info.Int2 = xInt2;
            info.Bool1 = xbool1;
        }

        // Retrieves or mainpulates Xml data that is sabed with the Fotoview-PhotoFrame dimlm files.
        public override void SetXML(bool save, XmlDocument xmlDoc, XmlElement xmlCustomData)
        {
            // Only the vectorizer's data is written to or read from the custom XML.
            if (vectorize != null)
                vectorize.SetXML(save, xmlDoc, xmlCustomData);
        }

        /// <summary>
        /// This filter is used for escher squares, vector-threshold and pop-art-background filters.
        /// </summary>
        private bool IsPopArtBackground
        {
            get 
            { 
                return effectType == EffectType.PopArtBackgrounds || effectType == EffectType.PopArtBackgrounds2 
                    || effectType == EffectType.PopArtBackgrounds3 || effectType == EffectType.PopArtBackgrounds4; 
            }
        }

        #region Threshold

        // Draw the photo with a threshold (full black or white colors) vectorized image of the same photo over it.
        public override Bitmap Apply(Bitmap srcImg)
        {
            // Offline, doThreshold is true, so Bool1 is ignored and a plain threshold image is
            // always used. The threshold image is disposed once ApplyEffect returns, so
            // ApplyEffect must not keep a reference to it.
            using (Bitmap thresholdImg = ApplyThreshold(srcImg, !isOnline))
            {
                return ApplyEffect(srcImg, thresholdImg, 0);
            }
        }

        // Draw the photo with a threshold (full black or white colors) vectorized image of the same photo over it.
        public abstract Bitmap ApplyEffect(Bitmap srcImg, Bitmap thresholdImg, int language);

        #endregion

        /// <summary>
        /// Initialize vectorization parameters based on the parameters of the dimlm photoframe file.
        /// </summary>
        /// <param name="initial">
        /// If false then the original parameters are remembered and returned.
        /// Else transparent background may be used and the invert parameter is forced negative.
        /// </param>
        public void VectorSettings(bool initial)
        {
            // Two colours give a single split at the threshold value.
            vectorize.ColorCount = 2;                       // 1 bit.
            vectorize.PolygonSize = info.Int2;              // polygon curve fineness.
            vectorize.Threshold = info.Int1;                // threshold.
            vectorize.Curve = info.Bool2;                   // curved polygons.
            vectorize.FindCircles = false;                  // no circles
            vectorize.FindRectangles = false;               // no rectangles
            vectorize.PopArtColors = false;                 // no colors
            vectorize.Grayscale = false;                    // no grayscale

            // Force transparency initially.
            if (initial) vectorize.TransparentBackground = true;

            // Force invert initially false.
            if (initial) vectorize.Invert = false;
            // For pop-art backgrounds, Invert always follows Bool3, even on the initial call.
            if (IsPopArtBackground)
                vectorize.Invert = info.Bool3;

            vectorize.Color1 = info.Color1; // Color of polygons != threshold color
            vectorize.Color2 = info.Color2; // Color of background != base color (base color is transparent for PopArtBackgrounds)
            // This flag is set for the pop-art backgrounds, the vector threshold variants and
            // escher squares.
            vectorize.isVectorThresholdBackground = 
                IsPopArtBackground ||
                effectType == EffectType.VectorThreshold ||
                effectType == EffectType.VectorThresholdMono ||
                effectType == EffectType.VectorThresholdImage ||
                effectType == EffectType.EscherSquares;
        }

        /// <summary>
        /// The step members expose the vectorizer's stages one at a time. They are meant to be
        /// called in order 1 to 4, with Step2 repeated until finished is true.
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

        /// <summary>
        /// Apply a threshold (black and white pixels) version of the image. 
        /// The parameters Color1, Invert and Transparent are respected when the Bool1 is false (no vectorized image).
        /// Else a vectorized image with choosen threshold value is returned (but pale color is base).
        /// If doThreshold is true he method always returns a black and white threshold image.
        /// </summary>
        public Bitmap ApplyThreshold(Bitmap srcImg, bool doThreshold = false)
        {
            // Uses info.Color1 together with the vectorizer's current transparency and invert
            // settings.
            return ApplyThreshold(srcImg, info.Color1, 
                vectorize.TransparentBackground, vectorize.Invert, false, doThreshold);
        }

        /// <summary>
        /// Apply a threshold (black and white pixels) version of the image. 
        /// The parameters doVectorize, FindCircles, FindRectangles, Invert and Transparent are respected when the Bool1 is true,
        /// While Threshold, PolygonSize, Curve, doVectorize and useBase are taken from local variables.
        /// If false the returned image is converted to pure black and white (eventually transparent).
        /// </summary>
        public Bitmap ApplyThreshold(Bitmap srcImg, Color color, bool transparent, bool invert, bool paletteChanged, bool doThreshold = false)
        {
            // Vectorized threshold image in stead of 1-bit black and white image?
            if (info.Bool1 && !doThreshold)
            {
                // Passing false refreshes the parameters from info without forcing transparency or
                // clearing invert.
                VectorSettings(false);

                // Color1, transparency and invert are saved here and restored after Apply, so the
                // per-call overrides do not stick. Color2 is not restored; the next VectorSettings
                // call copies it back from info.Color2.
                Color c1 = vectorize.Color1;
                bool  b1 = vectorize.TransparentBackground;
                bool  b2 = vectorize.Invert;
                vectorize.Color2 = Color.White;
                // Pop-art backgrounds always use opaque black on white with invert taken from
                // Bool3. The color, transparent and invert arguments are ignored for them.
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
                // The caller owns the returned bitmap.
                Bitmap thresholdImg = vectorize.Apply(srcImg);
                vectorize.Color1 = c1;
                vectorize.TransparentBackground = b1;
                vectorize.Invert = b2;

                return thresholdImg;
            }

            Threshold threshold;
            // Pop-art backgrounds get the same fixed black, white and opaque settings in the plain
            // threshold path.
            if (IsPopArtBackground)
                threshold = new Threshold(
                    info.Int1, Color.Black, Color.White, false,
                    true, true, info.Bool3);
            else
                threshold = new Threshold(
                    info.Int1, color, Color.White, transparent,
                    true, true, invert);

            Bitmap resultImg = threshold.Apply(srcImg);

            return resultImg;
        }

        /// <summary>
        /// When layers are exported outside preview, the polygon is recorded as a layer and not
        /// drawn, so g is left untouched. For example, i = 3 gives the localized polygon text
        /// followed by "3".
        /// </summary>
        protected void AddPolygon(Graphics g, SolidBrush brush, PointF[] points, int language, int i)
        {
            if (exportLayers && !isPreview)
                layerInfo.Add(new LayerInfo(points, brush.Color, false, LP.Text(language, LP.IDM_POLYGON) + i.ToString()));
            else
                g.FillPolygon(brush, points);
        }
    }
}
