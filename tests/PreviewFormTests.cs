/*
 * Drives the numbered preview forms through a real modal ShowDialog. The test sets Filter and
 * Image, and a Shown handler uses the controls and then closes the form with a button or Close, so
 * all interaction happens inside the dialog's message loop. The helpers search a form's control
 * tree depth first, by trackbar Tag index, by type, or by button DialogResult. Keys are pressed by
 * calling the trackbar's non-public key handlers. The assertions read the filter and bitmap after
 * ShowDialog returns.
 */
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using RenleZa;
using Xunit;

namespace Velnefen.Tests
{
    /// <summary>
    /// A numbered preview form driven the way PreviewHandler drives it: Filter, Image, ShowDialog,
    /// while the dialog is up a parameter control is used and a button closes it.
    /// </summary>
    public class PreviewFormTests
    {
        private static Bitmap Gray()
        {
            // A 40x30 bitmap of a single mid gray (100, 100, 100), so a brightness change shows at
            // any pixel.
            Bitmap bm = new Bitmap(40, 30);
            using (Graphics g = Graphics.FromImage(bm))
                g.Clear(Color.FromArgb(255, 100, 100, 100));
            return bm;
        }

        private static MyTrackbar Track(Control root, int index)
        {
            foreach (Control c in root.Controls)
            {
                MyTrackbar t = c as MyTrackbar;
                // Trackbars are told apart by an int Tag holding the parameter index. Children are
                // searched before the next sibling, so the first match in that order wins.
                if (t != null && t.Tag is int && (int)t.Tag == index) return t;
                t = Track(c, index);
                if (t != null) return t;
            }
            return null;
        }

        private static T Find<T>(Control root) where T : Control
        {
            foreach (Control c in root.Controls)
            {
                if (c is T) return (T)c;
                T t = Find<T>(c);
                if (t != null) return t;
            }
            return null;
        }

        /// <summary>
        /// The user moves the slider with the keyboard: key down changes the value, key up lets go.
        /// </summary>
        private static void Press(MyTrackbar track, Keys key)
        {
            KeyEventArgs e = new KeyEventArgs(key);
            // OnKeyDown and OnKeyUp are non-public, so reflection invokes them one after the other
            // with the same event arguments, as a real key press would.
            typeof(MyTrackbar).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(track, new object[] { e });
            typeof(MyTrackbar).GetMethod("OnKeyUp", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(track, new object[] { e });
        }

        private static Button FindButton(Control root, DialogResult result)
        {
            foreach (Control c in root.Controls)
            {
                Button b = c as Button;
                if (b != null && b.DialogResult == result) return b;
                b = FindButton(c, result);
                if (b != null) return b;
            }
            return null;
        }

        [Fact]
        public void SliderChangesFilterParameterAndOkReturnsIt()
        {
            BrightnessContrast filter = new BrightnessContrast();
            Bitmap bm = Gray();
            Color before = filter.Apply((Bitmap)bm.Clone()).GetPixel(5, 5);
            PreviewForm1 form = new PreviewForm1(ToolTipForm.staticVariables, null, null);
            form.Filter = filter;
            form.Image = bm;
            // Shown fires once the modal dialog is up, so the press and the click run inside
            // ShowDialog. Clicking the button whose DialogResult is OK closes the form and makes
            // ShowDialog return OK.
            form.Shown += delegate
            {
                Press(Track(form, 1), Keys.PageUp);
                FindButton(form, DialogResult.OK).PerformClick();
            };

            DialogResult dr = form.ShowDialog();

            Assert.Equal(DialogResult.OK, dr);
            // PageUp on the first trackbar is expected to set Int1 to 40, and applying the filter
            // afterwards must then change the sampled pixel.
            Assert.Equal(40, filter.info.Int1);
            Assert.NotEqual(before, filter.Apply((Bitmap)bm.Clone()).GetPixel(5, 5));
        }

        [Fact]
        public void CancelLeavesTheSourceImageAsItWas()
        {
            BrightnessContrast filter = new BrightnessContrast();
            Bitmap bm = Gray();
            PreviewForm2 form = new PreviewForm2(ToolTipForm.staticVariables, null, null);
            form.Filter = filter;
            form.Image = bm;
            form.Shown += delegate
            {
                Press(Track(form, 2), Keys.PageUp);
                FindButton(form, DialogResult.Cancel).PerformClick();
            };

            DialogResult dr = form.ShowDialog();

            Assert.Equal(DialogResult.Cancel, dr);
            // Cancel must leave the source bitmap's gray untouched even though the slider moved.
            Assert.Equal(Color.FromArgb(255, 100, 100, 100), bm.GetPixel(5, 5));
        }

        [Fact]
        public void DefaultButtonResetsFilterAndControlsFollow()
        {
            BrightnessContrast filter = new BrightnessContrast();
            filter.info.Int1 = 120;
            PreviewForm1 form = new PreviewForm1(ToolTipForm.staticVariables, null, null);
            form.Filter = filter;
            form.Image = Gray();
            MyTrackbar track = Track(form, 1);
            // The trackbar already shows 120 before the dialog opens, so setting Filter fills the
            // controls from its values.
            int shown = track.Value;
            form.Shown += delegate
            {
                // Tool bar of the preview: random, default, ...
                Find<ToolStrip>(Find<Preview>(form)).Items[1].PerformClick();
                form.Close();
            };

            form.ShowDialog();

            Assert.Equal(120, shown);
            Assert.Equal(0, filter.info.Int1);
            Assert.Equal(0, track.Value);
        }
    }
}
