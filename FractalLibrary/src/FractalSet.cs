using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Xml.Serialization;
using RenleZa;

namespace FractalLibrary
{
    /// <summary>
    /// Base of the fractals. The view is a centre (RealCenter, ImgCenter) and a scale in complex
    /// units per pixel, the imaginary axis pointing up. Apply renders columns of an image: each
    /// pixel gets its escape value from the derived class's GetIndex and a colour from the
    /// gradient (or the hue H), shaded by the slope of the values in the 3D styles. The on-screen
    /// draw keeps the values in indexMap, so a colour change only recolours. Every finished image
    /// goes into a history of 100 steps with the settings that made it.
    /// </summary>
    public abstract class FractalSet : Filter
    {
        public const int HISTORY_SIZE = 100;
        private const int COLORMAP_SIZE = 1024;

        protected int maxIter = 512;
        protected double realC = 0.0;
        protected double imgC = 0.0;
        protected double realCenter = 0.0;
        protected double imgCenter = 0.0;
        protected double scale = 0.005;
        protected double h = 0.0;
        /// <summary>
        /// Damping of the Newton step, 0.5 to 1.
        /// </summary>
        protected double a = 1.0;
        protected FractalType fractalType = FractalType.None;

        public string filename = "";
        public FractalColorMode Style = FractalColorMode.Gradient;
        public MCGradient linearGradient = new MCGradient();
        private Color[] colorMap = null;

        private IndexMap map = null;
        /// <summary>
        /// True once the on-screen draw has stored the value of every pixel of indexMap.
        /// </summary>
        public bool mapComplete = false;
        /// <summary>
        /// Size of the on-screen view, from its last draw; zoom and select work in its pixels.
        /// </summary>
        private int viewWidth = 0;
        private int viewHeight = 0;

        public History[] history = new History[HISTORY_SIZE];
        public int hisIndex = -1;

        protected FractalSet()
        {
            // A smooth blue, white and orange gradient until one is read.
            Color[] colors = { Color.FromArgb(0, 7, 100), Color.FromArgb(32, 107, 203), Color.FromArgb(237, 255, 255), Color.FromArgb(255, 170, 0), Color.FromArgb(0, 2, 0) };
            linearGradient.Count = colors.Length;
            for (int i = 0; i < colors.Length; i++)
                linearGradient.SetColor(i, colors[i]);
            linearGradient.GradientType = GradientType.Continuous;
        }

        protected abstract double GetIndex(double x, double dx, double y, double dy, ref double size);

        #region Properties

        public int Iterations
        {
            get { return maxIter; }
            set { maxIter = value; }
        }

        public double RealC
        {
            get { return realC; }
            set { realC = value; }
        }

        public double ImgC
        {
            get { return imgC; }
            set { imgC = value; }
        }

        public double RealCenter
        {
            get { return realCenter; }
            set { realCenter = value; }
        }

        public double ImgCenter
        {
            get { return imgCenter; }
            set { imgCenter = value; }
        }

        public double Scale
        {
            get { return scale; }
            set { scale = value; }
        }

        /// <summary>
        /// Hue offset in degrees of the hue styles.
        /// </summary>
        public double H
        {
            get { return h; }
            set { h = value; }
        }

        public new double A
        {
            get { return a; }
            set { a = value; }
        }

        /// <summary>
        /// A new map is empty, so it is not complete until the draw has filled it.
        /// </summary>
        public IndexMap indexMap
        {
            get { return map; }
            set
            {
                map = value;
                mapComplete = false;
            }
        }

        public static string GetName(FractalType fractalType)
        {
            switch (fractalType)
            {
                case FractalType.Mandelbrot: return "Mandelbrot";
                case FractalType.CubicMandelbrot: return "Cubic Mandelbrot";
                case FractalType.QuarticMandelbrot: return "Quartic Mandelbrot";
                case FractalType.Julia: return "Julia";
                case FractalType.Newton: return "Newton";
            }
            return "";
        }

        #endregion

        #region View

        public void ZoomIn()
        {
            scale /= 2.0;
        }

        public void ZoomOut()
        {
            scale *= 2.0;
        }

        /// <summary>
        /// Centres the view on a pixel of the view.
        /// </summary>
        public void Select(int x, int y)
        {
            if (viewWidth <= 0 || viewHeight <= 0)
                return;
            realCenter += (x - viewWidth / 2.0) * scale;
            imgCenter -= (y - viewHeight / 2.0) * scale;
        }

        /// <summary>
        /// Shows the rectangle of view pixels (x1, y1)-(x2, y2) whole in the view.
        /// </summary>
        public void Zoom(int x1, int y1, int x2, int y2)
        {
            if (viewWidth <= 0 || viewHeight <= 0)
                return;
            realCenter += ((x1 + x2) / 2.0 - viewWidth / 2.0) * scale;
            imgCenter -= ((y1 + y2) / 2.0 - viewHeight / 2.0) * scale;
            scale *= Math.Max((x2 - x1) / (double)viewWidth, (y2 - y1) / (double)viewHeight);
        }

        #endregion

        #region Colours

        /// <summary>
        /// Samples the gradient: a continuous gradient blends its stops, any other type gives
        /// each stop a band of its own.
        /// </summary>
        public void CreateColorMap()
        {
            Color[] cm = new Color[COLORMAP_SIZE];
            bool continuous = linearGradient.GradientType == GradientType.Continuous;
            int count = linearGradient.Count;
            for (int i = 0; i < COLORMAP_SIZE; i++)
            {
                float t = i / (float)(COLORMAP_SIZE - 1);
                cm[i] = continuous ? linearGradient.GetColorAt(t) : linearGradient.GetColor(Math.Min(count - 1, (int)(t * count)));
            }
            colorMap = cm;
        }

        /// <summary>
        /// Reads a gradient saved by MCGradient, or the older form "r,g,b|" for 20 stops, their
        /// 20 positions, the count and whether the gradient is continuous.
        /// </summary>
        public void ReadGradient(string data)
        {
            if (data.IndexOf('|') >= 0)
            {
                string[] s = data.Split('|');
                int n = MCGradient.MAX_COLORS;
                linearGradient.Count = int.Parse(s[2 * n]);
                for (int i = 0; i < n; i++)
                {
                    string[] rgb = s[i].Split(',');
                    linearGradient.SetColor(i, Color.FromArgb(int.Parse(rgb[0]), int.Parse(rgb[1]), int.Parse(rgb[2])));
                    linearGradient.SetPosition(i, float.Parse(s[n + i], CultureInfo.InvariantCulture));
                }
                linearGradient.GradientType = bool.Parse(s[2 * n + 1]) ? GradientType.Continuous : GradientType.Linear;
                linearGradient.Angle = 0;
            }
            else
            {
                linearGradient.Open(data);
            }
            CreateColorMap();
        }

        /// <summary>
        /// Escape values are spread logarithmically over the gradient or the hue circle; points
        /// that never escape are black. shade darkens or lightens the colour (3D styles).
        /// </summary>
        private Color GetColor(double index, double shade)
        {
            if (index >= maxIter)
                return Color.Black;
            double t = Math.Log(1.0 + Math.Max(0.0, index)) / Math.Log(1.0 + Math.Max(1, maxIter));
            Color c;
            if (Style == FractalColorMode.Hue || Style == FractalColorMode.Hue3D)
                c = HueColor(h + 360.0 * t);
            else
                c = colorMap[Math.Max(0, Math.Min(COLORMAP_SIZE - 1, (int)(t * (COLORMAP_SIZE - 1))))];
            if (shade == 1.0)
                return Color.FromArgb(255, c);
            return Color.FromArgb(255, Utility.ClampToByte(c.R * shade), Utility.ClampToByte(c.G * shade), Utility.ClampToByte(c.B * shade));
        }

        private static Color HueColor(double hue)
        {
            hue = ((hue % 360.0) + 360.0) % 360.0 / 60.0;
            int sector = (int)hue % 6;
            int up = (int)(255 * (hue - Math.Floor(hue)));
            int down = 255 - up;
            switch (sector)
            {
                case 0: return Color.FromArgb(255, up, 0);
                case 1: return Color.FromArgb(down, 255, 0);
                case 2: return Color.FromArgb(0, 255, up);
                case 3: return Color.FromArgb(0, down, 255);
                case 4: return Color.FromArgb(up, 0, 255);
            }
            return Color.FromArgb(255, 0, down);
        }

        #endregion

        #region Render

        /// <summary>
        /// Renders the columns left to left + width - 1 of image. useIndexMap takes the values from
        /// indexMap (a recolour); saveIndexMap stores the computed values in indexMap and makes
        /// image the view. Any other image shows the view at its own size: the scale changes so
        /// the whole view fits.
        /// </summary>
        public unsafe void Apply(Bitmap image, int left, int width, bool useIndexMap, bool saveIndexMap)
        {
            int w = image.Width;
            int ht = image.Height;
            width = Math.Min(width, w - left);
            if (width <= 0 || left < 0)
                return;
            if (colorMap == null)
                CreateColorMap();
            bool fitsMap = map != null && map.indexMap != null && map.Width == w && map.Height == ht;
            bool fromMap = useIndexMap && fitsMap;
            bool toMap = saveIndexMap && fitsMap && !fromMap;
            if (saveIndexMap)
            {
                viewWidth = w;
                viewHeight = ht;
                if (left == 0 && toMap)
                    mapComplete = false;
            }
            double s = scale;
            if (!useIndexMap && !saveIndexMap && viewWidth > 0 && (w != viewWidth || ht != viewHeight))
                s *= Math.Max(viewWidth / (double)w, viewHeight / (double)ht);
            double x0 = realCenter - w / 2.0 * s;
            double y0 = imgCenter + ht / 2.0 * s;
            bool is3D = Style == FractalColorMode.Gradient3D || Style == FractalColorMode.Hue3D;

            double[] prev = null;
            double[] cur = new double[ht];
            if (is3D && left > 0)
            {
                prev = new double[ht];
                GetColumn(left - 1, prev, fromMap || toMap, false, x0, y0, s);
            }

            BitmapData data = image.LockBits(new Rectangle(left, 0, width, ht), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            try
            {
                for (int i = 0; i < width; i++)
                {
                    GetColumn(left + i, cur, fromMap, toMap, x0, y0, s);
                    if (prev == null)
                        prev = (double[])cur.Clone();
                    for (int y = 0; y < ht; y++)
                    {
                        double shade = 1.0;
                        if (is3D)
                        {
                            // Lit from the top left: the slope to the upper left neighbour.
                            double slope = Math.Log(1.0 + Math.Max(0.0, cur[y])) - Math.Log(1.0 + Math.Max(0.0, prev[Math.Max(0, y - 1)]));
                            shade = 1.0 + Math.Max(-0.7, Math.Min(0.7, slope * 4.0));
                        }
                        Color c = GetColor(cur[y], shade);
                        byte* p = (byte*)data.Scan0.ToPointer() + y * data.Stride + i * 4;
                        p[R] = c.R;
                        p[G] = c.G;
                        p[B] = c.B;
                        p[Filter.A] = c.A;
                    }
                    double[] temp = prev;
                    prev = cur;
                    cur = temp;
                }
            }
            finally
            {
                image.UnlockBits(data);
            }
            if (toMap && left + width >= w)
                mapComplete = true;
        }

        /// <summary>
        /// The values of one column: read from the map, or computed (and stored when store is
        /// set).
        /// </summary>
        private void GetColumn(int x, double[] col, bool fromMap, bool store, double x0, double y0, double s)
        {
            double size = 0.0;
            for (int y = 0; y < col.Length; y++)
            {
                if (fromMap)
                {
                    col[y] = map.indexMap[x, y];
                    continue;
                }
                col[y] = GetIndex(x0, x * s, y0, -y * s, ref size);
                if (store)
                {
                    map.indexMap[x, y] = col[y];
                    map.sizeMap[x, y] = size;
                }
            }
        }

        /// <summary>
        /// The fractal over the whole image, as an effect of the image editor.
        /// </summary>
        public override Bitmap Apply(Bitmap srcImg)
        {
            Bitmap dstImg = MyImage.NewImage(srcImg);
            Apply(dstImg, 0, dstImg.Width, false, false);
            return dstImg;
        }

        #endregion

        #region Settings

        public FractalSettings CreateSettings(string name)
        {
            FractalSettings fs = new FractalSettings(name, realC, imgC, realCenter, imgCenter, scale);
            fs.Type = (int)fractalType;
            fs.Iterations = maxIter;
            fs.H = h;
            fs.A = a;
            fs.Style = Style;
            fs.Gradient = linearGradient.Save();
            return fs;
        }

        /// <summary>
        /// mode 0 reads everything, 1 (a favourite) the same but the set no longer shows a file,
        /// 2 only the gradient.
        /// </summary>
        public void ReadSettings(FractalSettings fs, int mode)
        {
            if (fs == null)
                return;
            if (mode != 2)
            {
                realC = fs.RealC;
                imgC = fs.ImgC;
                realCenter = fs.RealCenter;
                imgCenter = fs.ImgCenter;
                scale = fs.Scale;
                maxIter = fs.Iterations;
                h = fs.H;
                a = fs.A;
                Style = fs.Style;
                if (mode == 1)
                    filename = "";
            }
            if (fs.Gradient != null && fs.Gradient != "")
                ReadGradient(fs.Gradient);
        }

        public void SaveSettings(string path)
        {
            SaveSettings(path, GetName(fractalType));
        }

        public void SaveSettings(string path, string name)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(FractalSettings));
            using (StreamWriter sw = new StreamWriter(path))
            {
                serializer.Serialize(sw, CreateSettings(name));
            }
        }

        /// <summary>
        /// The settings of a .fractal file, or null when it cannot be read.
        /// </summary>
        public static FractalSettings GetSettings(string path)
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(FractalSettings));
                using (StreamReader sr = new StreamReader(path))
                {
                    return (FractalSettings)serializer.Deserialize(sr);
                }
            }
            catch
            {
            }
            return null;
        }

        #endregion

        #region History

        /// <summary>
        /// Adds a copy of the finished image after the current step; the steps after it (redo)
        /// are dropped. When all steps are used the oldest goes.
        /// </summary>
        public void UpdateHistory(Bitmap bm)
        {
            if (bm == null)
                return;
            if (hisIndex == HISTORY_SIZE - 1)
            {
                history[0].Dispose();
                Array.Copy(history, 1, history, 0, HISTORY_SIZE - 1);
                history[HISTORY_SIZE - 1] = null;
                hisIndex--;
            }
            hisIndex++;
            for (int i = hisIndex; i < HISTORY_SIZE && history[i] != null; i++)
            {
                history[i].Dispose();
                history[i] = null;
            }
            history[hisIndex] = new History((Bitmap)bm.Clone(), null, CreateSettings(GetName(fractalType)));
        }

        /// <summary>
        /// Steps count places back (negative) or forward; null when there is no such step.
        /// </summary>
        public Bitmap Back(int count)
        {
            return GetHistory(hisIndex + count);
        }

        /// <summary>
        /// Makes a step current: its settings are read back and its image returned. The index
        /// map no longer fits the view, so the next colour change draws anew.
        /// </summary>
        public Bitmap GetHistory(int index)
        {
            if (index < 0 || index >= HISTORY_SIZE || history[index] == null)
                return null;
            hisIndex = index;
            string file = filename;
            ReadSettings(history[index].settings, 0);
            filename = file;
            mapComplete = false;
            return history[index].bm;
        }

        #endregion

        public override void Dispose()
        {
            for (int i = 0; i < HISTORY_SIZE; i++)
            {
                if (history[i] != null)
                {
                    history[i].Dispose();
                    history[i] = null;
                }
            }
            hisIndex = -1;
            if (map != null)
            {
                map.Dispose();
                map = null;
            }
        }
    }
}
