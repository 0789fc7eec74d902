using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using PopArtLibrary;
using RenleZa;
using RenleZa.Controls;
using Xunit;

namespace Velnefen.Tests
{
    /// <summary>
    /// The effect dialogs of PreviewHandler driven as it drives them: Init, Filter, Image,
    /// ShowDialog; while the dialog is up a parameter control is used and OK closes it. The result
    /// (the filter on the source, or the dialog's own result bitmap) must show the change.
    /// </summary>
    public class EffectDialogTests
    {
        private static Bitmap Halves(int width, int height)
        {
            return Split(width, height, width / 2);
        }

        /// <summary>
        /// Black on the left blackWidth columns, white on the rest.
        /// </summary>
        private static Bitmap Split(int width, int height, int blackWidth)
        {
            Bitmap bm = new Bitmap(width, height);
            // Mono gives a new bitmap 0 dpi, which MyImage.NewImage cannot copy to its results.
            bm.SetResolution(96, 96);
            using (Graphics g = Graphics.FromImage(bm))
            {
                g.Clear(Color.Black);
                g.FillRectangle(Brushes.White, blackWidth, 0, width - blackWidth, height);
            }
            return bm;
        }

        internal static T Find<T>(Control root, System.Predicate<T> match) where T : Control
        {
            foreach (Control c in root.Controls)
            {
                T t = c as T;
                if (t != null && match(t)) return t;
                t = Find<T>(c, match);
                if (t != null) return t;
            }
            return null;
        }

        private static void Press(MyTrackbar track, Keys key)
        {
            KeyEventArgs e = new KeyEventArgs(key);
            typeof(MyTrackbar).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(track, new object[] { e });
            typeof(MyTrackbar).GetMethod("OnKeyUp", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(track, new object[] { e });
        }

        /// <summary>
        /// Shows the dialog, does the change once it is up and presses OK.
        /// </summary>
        private static DialogResult ShowAndOK(Form form, MethodInvoker change)
        {
            form.Shown += delegate
            {
                change();
                Find<Button>(form, b => b.DialogResult == DialogResult.OK).PerformClick();
            };
            return form.ShowDialog();
        }

        [Fact]
        public void FilterInfoDialogTurnsFlagStripesUpright()
        {
            Flags filter = new Flags(EffectType.CustomFlag);
            Bitmap bm = Halves(60, 60);
            FlagsForm form = new FlagsForm();
            form.Init();
            form.Filter = filter;
            form.Image = bm;

            DialogResult dr = ShowAndOK(form, delegate
            {
                Find<CheckBox>(form, c => c.Visible && c.Text == LP.Text(0, LanguageItem.Vertical)).Checked = true;
            });

            Bitmap result = filter.Apply(bm);
            Assert.Equal(DialogResult.OK, dr);
            // Upright stripes: the top row runs through the three colours from left to right.
            Assert.Equal(filter.info.Color1.ToArgb(), result.GetPixel(5, 5).ToArgb());
            Assert.Equal(filter.info.Color3.ToArgb(), result.GetPixel(55, 5).ToArgb());
        }

        [Fact]
        public void ResultDialogGivesWiderPopArtForMoreTiles()
        {
            Vectorize filter = new Vectorize(EffectType.Vectorize_popArt);
            VectorizeForm form = new VectorizeForm();
            form.Init(ToolTipForm.staticVariables, string.Empty);
            form.Filter = filter;
            form.Image = Halves(40, 30);
            int width = form.Image.Width;

            DialogResult dr = ShowAndOK(form, delegate
            {
                Press(Find<MyTrackbar>(form, t => t.Tag is int && (int)t.Tag == 5), Keys.Right);
            });

            Assert.Equal(DialogResult.OK, dr);
            Assert.Equal(4, filter.MultiplyWidth);
            Assert.True(form.Image.Width > width);
        }

        [Fact]
        public void GalleryWrapStretchScalesTheWholePicture()
        {
            GalleryWrap filter = new GalleryWrap();
            filter.HorizontalPixels = filter.VerticalPixels = 10;
            Bitmap bm = Split(40, 30, 10);
            // The mirrored border keeps the picture at its size: x 17 is x 7 of the source.
            Assert.Equal(Color.Black.ToArgb(), filter.Apply(bm).GetPixel(17, 20).ToArgb());
            GalleryWrapForm form = new GalleryWrapForm(ToolTipForm.staticVariables);
            form.Init();
            form.Filter = filter;
            form.Image = bm;

            DialogResult dr = ShowAndOK(form, delegate
            {
                Find<ComboBox>(form, c => true).SelectedIndex = 2;
            });

            Bitmap result = filter.Apply(bm);
            Assert.Equal(DialogResult.OK, dr);
            Assert.Equal(GalleryWrapType.Stretch, filter.GalleryWrapType);
            Assert.Equal(new Size(60, 50), result.Size);
            // Stretched by 60/40, the black quarter ends at x 15.
            Assert.Equal(Color.White.ToArgb(), result.GetPixel(17, 20).ToArgb());
        }

        [Fact]
        public void MCShapeWithoutBackgroundLeavesGapsClear()
        {
            MCShape filter = new MCShape();
            Bitmap bm = Halves(180, 180);
            Assert.NotEqual(0, filter.Apply(bm).GetPixel(0, 0).A);
            MCShapeForm form = new MCShapeForm();
            form.Init();
            form.Filter = filter;
            form.Image = bm;

            DialogResult dr = ShowAndOK(form, delegate
            {
                Find<CheckBox>(form, c => c.Text == LP.Text(0, LanguageItem.Background)).Checked = false;
            });

            Assert.Equal(DialogResult.OK, dr);
            Assert.False(filter.Background);
            // The corner of a cell lies outside its round shape.
            Assert.Equal(0, filter.Apply(bm).GetPixel(0, 0).A);
        }

        [Fact]
        public void PolaroidResultLiesOnTheChosenBackgroundColour()
        {
            Polaroid filter = new Polaroid(EffectType.Polaroid);
            PolaroidForm form = new PolaroidForm(null);
            form.Init();
            form.Filter = filter;
            form.Image = Halves(80, 60);

            DialogResult dr = ShowAndOK(form, delegate
            {
                Find<ComboBox>(form, c => c.Items.Count == 5).SelectedIndex = 0;
                Find<ButtonColor>(form, b => b.Visible && b.Tag is int && (int)b.Tag == 2).BackColor = Color.Lime;
            });

            Bitmap result = form.GetResult(Halves(80, 60));
            Assert.Equal(DialogResult.OK, dr);
            Assert.Equal(Color.Lime.ToArgb(), result.GetPixel(0, 0).ToArgb());
        }
    }
}
