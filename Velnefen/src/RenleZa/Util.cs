using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace RenleZa
{
    /// <summary>
    /// Small helpers of the program's forms and filters: images, colours, list boxes, text.
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// The durations in milliseconds offered for animation frames.
        /// </summary>
        private static readonly int[] durations = new int[] { 10, 20, 30, 40, 50, 60, 70, 80, 90, 100, 150, 200, 250, 300, 400, 500, 600, 700, 800, 900, 1000, 1500, 2000, 3000, 4000, 5000 };

        /// <summary>
        /// The 3D objects of the 3D object dialog, in the order of its list: the kinds MapImage draws.
        /// </summary>
        private static readonly EffectType[] effects3D = new EffectType[] {
            EffectType.PopArt_Sphere, EffectType.PopArt_Cylinder, EffectType.PopArt_CylinderRotate, EffectType.PopArt_Cone, EffectType.PopArt_ConeFlipped,
            EffectType.PopArt_Cube1, EffectType.PopArt_Cube2, EffectType.PopArt_Cube3, EffectType.PopArt_Cube4,
            EffectType.PopArt_FlatSphere1, EffectType.PopArt_FlatSphere2, EffectType.PopArt_FlatSphere3, EffectType.PopArt_FlatSphere4,
            EffectType.PopArt_Prism1, EffectType.PopArt_Prism2, EffectType.PopArt_Prism3, EffectType.PopArt_Prism4, EffectType.PopArt_Pyramid };

        public static void DisposeImage(ref Bitmap bm)
        {
            if (bm != null)
            {
                bm.Dispose();
                bm = null;
            }
        }

        public static void DisposeImage(ref Image img)
        {
            if (img != null)
            {
                img.Dispose();
                img = null;
            }
        }

        /// <summary>
        /// Lets the user pick the colour of a colour button. Nothing happens while the form is
        /// loading its values (updating).
        /// </summary>
        public static void SetColor(bool updating, AdobeColorPicker.ColorPickerForm colorPickerForm, Control button)
        {
            if (updating)
            {
                return;
            }
            colorPickerForm.Init(Velnefen.ToolTipForm.staticVariables, button.BackColor);
            if (colorPickerForm.ShowDialog() == DialogResult.OK)
            {
                button.BackColor = colorPickerForm.PrimaryColor;
            }
        }

        public static void RaiseEvent(object sender, EventHandler eventHandler)
        {
            if (eventHandler != null)
            {
                eventHandler(sender, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Opacity 0-100 as alpha 0-255.
        /// </summary>
        public static int GetAlpha(int opacity)
        {
            return Math.Max(0, Math.Min(255, opacity * 255 / 100));
        }

        public static int[] InitDuration(ComboBox comboBox, int duration, int maxSeconds)
        {
            int[] values = GetDurations(duration, maxSeconds);
            comboBox.Items.Clear();
            for (int i = 0; i < values.Length; i++)
            {
                comboBox.Items.Add((values[i] / 1000.0).ToString("0.##"));
            }
            comboBox.SelectedIndex = Array.IndexOf(values, duration);
            return values;
        }

        public static int[] InitDuration(ListBox listBox, int duration, int maxSeconds)
        {
            int[] values = GetDurations(duration, maxSeconds);
            listBox.Items.Clear();
            for (int i = 0; i < values.Length; i++)
            {
                listBox.Items.Add((values[i] / 1000.0).ToString("0.##"));
            }
            listBox.SelectedIndex = Array.IndexOf(values, duration);
            return values;
        }

        /// <summary>
        /// The standard durations in milliseconds up to maxSeconds, shown in seconds as the dialogs'
        /// labels say, with duration itself added in order when it is not one of them, so it can
        /// always be selected.
        /// </summary>
        private static int[] GetDurations(int duration, int maxSeconds)
        {
            List<int> list = new List<int>();
            for (int i = 0; i < durations.Length && durations[i] <= maxSeconds * 1000; i++)
            {
                list.Add(durations[i]);
            }
            if (!list.Contains(duration))
            {
                list.Add(duration);
                list.Sort();
            }
            return list.ToArray();
        }

        /// <summary>
        /// Draws the thumbnail of layer nodeIndex (-1 = background) over the checker background:
        /// a raster layer's picture, a vector layer's content or a group's children fitted to rc.
        /// </summary>
        public static void DrawThumbnail(Graphics g, Velnefen.LayerManager lm, LayerBackGround layerBackGround, int nodeIndex, Rectangle rc, bool tween)
        {
            try
            {
                layerBackGround.Draw(g, rc, null, 0);
                Velnefen.LayerNode node = lm.GetNode(nodeIndex);
                if (node == null || node.Layer == null)
                {
                    return;
                }
                if (node.IsRaster)
                {
                    node.Layer.DrawLayerPicture(g, rc, tween);
                    return;
                }
                RectangleF bounds = node.IsGroup ? lm.GroupGetBounds(nodeIndex, -1, false) : node.selection0;
                if (bounds.Width <= 0 || bounds.Height <= 0)
                {
                    return;
                }
                Size size = MyImage.CreateThumbnail((int)Math.Ceiling(bounds.Width), (int)Math.Ceiling(bounds.Height), rc.Width, rc.Height);
                RectangleF rect = new RectangleF(rc.X + (rc.Width - size.Width) / 2, rc.Y + (rc.Height - size.Height) / 2, size.Width, size.Height);
                if (node.IsGroup)
                {
                    lm.GroupDraw(nodeIndex, g, bounds, rc, rect, tween);
                }
                else
                {
                    node.DrawSelection(g, rc, bounds, rect, false, new PointF(0, 0), 100f * rect.Width / bounds.Width, false, false, false, true, false, true);
                }
            }
            catch (Exception e)
            {
                MyMessageBox.ErrorBoxDev(e);
            }
        }

        /// <summary>
        /// Loads a picture file (a .pas document through the main window).
        /// </summary>
        public static Bitmap FromFile(Velnefen.FormMain formMain, string file)
        {
            return MyImage.FromFile(formMain, file);
        }

        public static void Init3DComboBox(ComboBox comboBox, int language, int index)
        {
            comboBox.Items.Clear();
            for (int i = 0; i < effects3D.Length; i++)
            {
                comboBox.Items.Add(LP.Name(language, effects3D[i]));
            }
            comboBox.SelectedIndex = Math.Max(0, Math.Min(index, effects3D.Length - 1));
        }

        public static PopArtLibrary.MapImage Get3DEffect(ComboBox comboBox)
        {
            return new PopArtLibrary.MapImage(effects3D[Math.Max(0, comboBox.SelectedIndex)]);
        }

        /// <summary>
        /// The characters A-Z, a-z, 0-9 and the printable symbols, each group when asked for, in
        /// that order.
        /// </summary>
        public static string GetABC(bool upper, bool lower, bool digits, bool symbols)
        {
            string s = "";
            if (upper)
            {
                s += "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            }
            if (lower)
            {
                s += "abcdefghijklmnopqrstuvwxyz";
            }
            if (digits)
            {
                s += "1234567890";
            }
            if (symbols)
            {
                s += "!\"#$%&'()*+,-./:;<=>?@[\\]^_`{|}~";
            }
            return s;
        }

        /// <summary>
        /// The outline of text in font, laid out in rect.
        /// </summary>
        public static GraphicsPath GetGraphicsPath(string text, Font font, RectangleF rect, StringFormat format)
        {
            GraphicsPath gp = new GraphicsPath();
            gp.AddString(text, font.FontFamily, (int)font.Style, font.Size, rect, format);
            return gp;
        }

        public static HatchStyle GetHatchStyle(string name)
        {
            return (HatchStyle)Enum.Parse(typeof(HatchStyle), name, true);
        }

        /// <summary>
        /// Attributes that draw an image at opacity percent.
        /// </summary>
        public static ImageAttributes GetImageAttributes(int opacity)
        {
            ColorMatrix cm = new ColorMatrix();
            cm.Matrix33 = opacity / 100f;
            ImageAttributes ia = new ImageAttributes();
            ia.SetColorMatrix(cm, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
            return ia;
        }

        public static Color GetPixel(Bitmap bm, int x, int y)
        {
            return bm.GetPixel(x, y);
        }

        public static void SetPixel(Bitmap bm, int x, int y, Color color)
        {
            bm.SetPixel(x, y, color);
        }
    }
}
