using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace RenleZa
{
    /// <summary>
    /// Helpers shared by the effects and dialogs: random numbers, clamping, bitmap locking,
    /// picture fitting, window sizes and files.
    /// </summary>
    public static class Utility
    {
        /// <summary>
        /// Largest width or height of an image an effect builds out of tiles (MaxImageSize).
        /// </summary>
        public const int MAX_IMAGE_SIZE = 4000;
        /// <summary>
        /// Byte offsets of red, green, blue and alpha in a 32 bpp ARGB pixel.
        /// </summary>
        public const int ri = 2, gi = 1, bi = 0, ai = 3;

        #region Numbers

        /// <summary>
        /// A random number from 0 up to but not including max; 0 when max is 0 or less.
        /// </summary>
        public static int Rand(Random rand, int max)
        {
            return max <= 0 ? 0 : rand.Next(max);
        }

        /// <summary>
        /// A random number from min up to but not including max; min when max is not above it.
        /// </summary>
        public static int Rand(Random rand, int min, int max)
        {
            return max <= min ? min : rand.Next(min, max);
        }

        public static int Clamp(int value, int min, int max)
        {
            return value < min ? min : (value > max ? max : value);
        }

        public static float Clamp(float value, float min, float max)
        {
            return value < min ? min : (value > max ? max : value);
        }

        public static double Clamp(double value, double min, double max)
        {
            return value < min ? min : (value > max ? max : value);
        }

        public static byte ClampToByte(int value)
        {
            return (byte)(value < 0 ? 0 : (value > 255 ? 255 : value));
        }

        public static byte ClampToByte(double value)
        {
            return (byte)(value < 0 ? 0 : (value > 255 ? 255 : value));
        }

        /// <summary>
        /// The value as a colour channel: rounded and kept within 0 to 255.
        /// </summary>
        public static byte Byte(double value)
        {
            return ClampToByte(Math.Round(value));
        }

        public static byte Byte(int value)
        {
            return ClampToByte(value);
        }

        #endregion

        #region Bitmaps

        public static void DisposeImage(ref Bitmap bm)
        {
            if (bm != null)
            {
                bm.Dispose();
                bm = null;
            }
        }

        public static bool ValidBitmap(Bitmap bm)
        {
            try
            {
                return bm != null && bm.Width > 0 && bm.Height > 0;
            }
            catch
            {
                // A disposed bitmap throws on Width.
                return false;
            }
        }

        public static BitmapData LockBits(Bitmap bm, ImageLockMode mode, PixelFormat format)
        {
            return LockBits(bm, bm.Width, bm.Height, mode, format);
        }

        public static BitmapData LockBits(Bitmap bm, int width, int height)
        {
            return LockBits(bm, width, height, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
        }

        public static BitmapData LockBits(Bitmap bm, int width, int height, ImageLockMode mode)
        {
            return LockBits(bm, width, height, mode, PixelFormat.Format32bppArgb);
        }

        /// <summary>
        /// Locks the top left width x height of the bitmap.
        /// </summary>
        public static BitmapData LockBits(Bitmap bm, int width, int height, ImageLockMode mode, PixelFormat format)
        {
            return bm.LockBits(new Rectangle(0, 0, width, height), mode, format);
        }

        public static void UnlockBits(Bitmap bm, BitmapData data)
        {
            if (bm != null && data != null)
                bm.UnlockBits(data);
        }

        /// <summary>
        /// The colour at x, y; transparent outside the bitmap.
        /// </summary>
        public static Color GetPixel(Bitmap bm, int x, int y)
        {
            if (x < 0 || y < 0 || x >= bm.Width || y >= bm.Height)
                return Color.Transparent;
            return bm.GetPixel(x, y);
        }

        /// <summary>
        /// Sets the colour at x, y; a point outside the bitmap is left out.
        /// </summary>
        public static void SetPixel(Bitmap bm, int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < bm.Width && y < bm.Height)
                bm.SetPixel(x, y, color);
        }

        /// <summary>
        /// The size of one of cols x rows tiles of a width x height image, made smaller (keeping
        /// its shape) when the whole would pass MAX_IMAGE_SIZE.
        /// </summary>
        public static Size MaxImageSize(int width, int height, int cols, int rows)
        {
            bool changed;
            return MaxImageSize(width, height, cols, rows, out changed);
        }

        public static Size MaxImageSize(int width, int height, int cols, int rows, out bool changed)
        {
            double scale = Math.Min(1.0, Math.Min(MAX_IMAGE_SIZE / (double)Math.Max(1, width * cols), MAX_IMAGE_SIZE / (double)Math.Max(1, height * rows)));
            changed = scale < 1.0;
            return changed ? new Size(Math.Max(1, (int)(width * scale)), Math.Max(1, (int)(height * scale))) : new Size(width, height);
        }

        /// <summary>
        /// The background of a picture effect as a new width x height bitmap: the image itself
        /// (stretched), a colour, transparent, a gradient or a texture. Null for another type.
        /// </summary>
        public static Bitmap GetBackGroundImage(Bitmap srcImg, int width, int height, BackgroundType backgroundType, Color color, IFilter gradient, TextureBrush textureBrush)
        {
            Bitmap bm = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(bm))
            {
                switch (backgroundType)
                {
                    case BackgroundType.CurrentImage:
                        g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                        g.DrawImage(srcImg, new Rectangle(0, 0, width, height));
                        return bm;
                    case BackgroundType.Color:
                        g.Clear(color);
                        return bm;
                    case BackgroundType.Transparent:
                        g.Clear(Color.Transparent);
                        return bm;
                    case BackgroundType.Gradient:
                        g.Clear(color);
                        if (gradient != null)
                        {
                            Bitmap gradientImg = gradient.Apply(bm);
                            if (gradientImg != null && gradientImg != bm)
                            {
                                DisposeImage(ref bm);
                                return gradientImg;
                            }
                        }
                        return bm;
                    case BackgroundType.Image:
                        if (textureBrush != null)
                            g.FillRectangle(textureBrush, 0, 0, width, height);
                        return bm;
                }
            }
            DisposeImage(ref bm);
            return null;
        }

        #endregion

        #region Rectangles

        /// <summary>
        /// A square of side size around the centre.
        /// </summary>
        public static RectangleF RectangleFromCenter(float x, float y, float size)
        {
            return new RectangleF(x - size / 2, y - size / 2, size, size);
        }

        public static RectangleF RectangleFromCenter(PointF center, float size)
        {
            return RectangleFromCenter(center.X, center.Y, size);
        }

        public static Rectangle GetIntRectangle(RectangleF rect)
        {
            return Rectangle.Round(rect);
        }

        /// <summary>
        /// Fills the rectangle with the brush's colour, replacing what is under it, alpha too.
        /// </summary>
        public static void FillClearRectangle(Graphics g, SolidBrush brush, RectangleF rect)
        {
            CompositingMode mode = g.CompositingMode;
            g.CompositingMode = CompositingMode.SourceCopy;
            g.FillRectangle(brush, rect);
            g.CompositingMode = mode;
        }

        /// <summary>
        /// Where a width x height picture goes in bounds less inflate on every side: as large as
        /// fits with its shape kept, centred; not larger than it is unless enlarge.
        /// </summary>
        public static RectangleF FitPicture(Rectangle bounds, int width, int height, int inflate, bool enlarge)
        {
            RectangleF rect = bounds;
            rect.Inflate(-inflate, -inflate);
            if (width <= 0 || height <= 0 || rect.Width <= 0 || rect.Height <= 0)
                return new RectangleF(rect.X, rect.Y, 0, 0);
            float scale = Math.Min(rect.Width / width, rect.Height / height);
            if (!enlarge)
                scale = Math.Min(scale, 1f);
            float w = width * scale, h = height * scale;
            return new RectangleF(rect.X + (rect.Width - w) / 2, rect.Y + (rect.Height - h) / 2, w, h);
        }

        public static void FitPicture(Panel panel, PictureBox picture, Bitmap bm)
        {
            FitPicture(panel, picture, bm, 0);
        }

        /// <summary>
        /// Shows the bitmap in the picture box, sized and centred in the panel as FitPicture.
        /// </summary>
        public static void FitPicture(Panel panel, PictureBox picture, Bitmap bm, int inflate)
        {
            picture.Image = bm;
            if (bm == null)
                return;
            RectangleF rect = FitPicture(panel.ClientRectangle, bm.Width, bm.Height, inflate, false);
            picture.Bounds = Rectangle.Round(rect);
        }

        #endregion

        #region Forms

        /// <summary>
        /// The icon of an effect's dialog. There are no effect icons, so the form keeps its own.
        /// </summary>
        public static void GetIcon(StaticVariables staticVariables, Form form, EffectType effectType)
        {
        }

        public static void GetIcon(StaticVariables staticVariables, Form form, IFilter filter)
        {
            if (filter != null)
                GetIcon(staticVariables, form, filter.GetEffectType());
        }

        /// <summary>
        /// Fits the dialog on the screen. A large one takes most of the screen; another keeps its
        /// size unless that is larger than the screen.
        /// </summary>
        public static void SetWindowSize(Form form, bool large)
        {
            Rectangle area = Screen.FromControl(form).WorkingArea;
            if (large)
                SetWindowSize(form, area.Width * 9 / 10, area.Height * 9 / 10);
            else
                SetWindowSize(form, form.Width, form.Height);
        }

        public static void SetWindowSize(Form form, int width, int height)
        {
            Rectangle area = Screen.FromControl(form).WorkingArea;
            form.Size = new Size(Math.Min(width, area.Width), Math.Min(height, area.Height));
        }

        public static void InitTabControl(TabControl tabControl)
        {
            if (tabControl.TabCount > 0)
                tabControl.SelectedIndex = 0;
        }

        /// <summary>
        /// Picks a heavy font (Arial Black, else Impact) in a list of family names; Arial or the
        /// first when it has neither.
        /// </summary>
        public static void SetFatFont(ComboBox comboBox)
        {
            int index = comboBox.FindStringExact("Arial Black");
            if (index < 0)
                index = comboBox.FindStringExact("Impact");
            if (index < 0)
                SetDefaultFont(comboBox);
            else
                comboBox.SelectedIndex = index;
        }

        public static void SetDefaultFont(ComboBox comboBox)
        {
            int index = comboBox.FindStringExact(Fonts.ArialFontFamilyName);
            if (index >= 0 || comboBox.Items.Count > 0)
                comboBox.SelectedIndex = Math.Max(0, index);
        }

        /// <summary>
        /// Lets the user pick the colour of the button in the colour picker.
        /// </summary>
        public static void SetColor(bool updating, AdobeColorPicker.ColorPickerForm colorPickerForm, Control button, StaticVariables staticVariables)
        {
            if (updating)
                return;
            colorPickerForm.Init(staticVariables, button.BackColor);
            if (colorPickerForm.ShowDialog() == DialogResult.OK)
                button.BackColor = colorPickerForm.PrimaryColor;
        }

        public static void RaiseEvent(object sender, EventHandler eventHandler)
        {
            if (eventHandler != null)
                eventHandler(sender, EventArgs.Empty);
        }

        #endregion

        #region Texts and files

        public static bool ValidString(this string s)
        {
            return s != null && s.Trim().Length > 0;
        }

        /// <summary>
        /// The name of a DirectionType value, as a list of directions shows it.
        /// </summary>
        public static string GetDirection(int language, int direction)
        {
            return LP.SplitWords(((DirectionType)direction).ToString());
        }

        public static string GetABC(bool upper, bool lower, bool digits, bool symbols)
        {
            return (upper ? "ABCDEFGHIJKLMNOPQRSTUVWXYZ" : "") + (lower ? "abcdefghijklmnopqrstuvwxyz" : "") +
                (digits ? "0123456789" : "") + (symbols ? "!\"#$%&'()*+,-./:;<=>?@[\\]^_`{|}~" : "");
        }

        /// <summary>
        /// Asks for an image file, starting at fileName. Empty when the dialog is cancelled.
        /// </summary>
        public static string OpenFile(string fileName)
        {
            using (OpenFileDialog ofd = new OpenFileDialog())
            {
                ofd.Filter = "Images (*.jpg;*.jpeg;*.gif;*.png;*.bmp;*.tif;*.tiff)|*.jpg;*.jpeg;*.gif;*.png;*.bmp;*.tif;*.tiff|All Files (*.*)|*.*";
                if (ValidString(fileName))
                {
                    ofd.FileName = Path.GetFileName(fileName);
                    if (Directory.Exists(Path.GetDirectoryName(fileName)))
                        ofd.InitialDirectory = Path.GetDirectoryName(fileName);
                }
                return ofd.ShowDialog() == DialogResult.OK ? ofd.FileName : "";
            }
        }

        /// <summary>
        /// Opens the file (a help page) with its program when it exists; otherwise nothing.
        /// </summary>
        public static void StartProcess(string fileName)
        {
            try
            {
                if (File.Exists(fileName))
                    Process.Start(fileName);
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(ex);
            }
        }

        /// <summary>
        /// Ordering is done online, which this program does not reach: nothing opens.
        /// </summary>
        public static void Order(int language)
        {
        }

        #endregion
    }
}
