/*
 * Drives the main window's animation commands from start to finish. The first test stacks lime and
 * blue raster layers on a red image, turns the layers into frames, duplicates one frame, reverses
 * the order, then saves the result as a GIF and reads it back. The second test fills in the
 * animation wizard and checks how the colour fades across the frames. Modal dialogs are closed by
 * RunClosing, which starts a WinForms timer before the command runs. Pixels are read at (2, 2),
 * near the corner.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using RenleZa;
using Xunit;

namespace Velnefen.Tests
{
    /// <summary>
    /// Animation commands of the main window, their dialogs closed by a timer as the user closes them.
    /// Corners are checked, since an unregistered program stamps the middle of an exported frame.
    /// </summary>
    public class AnimationJobsTests
    {
        /// <summary>
        /// form.Command does not return while its modal dialog is up. The timer is started
        /// beforehand so that it ticks every 300 ms inside that dialog's message loop. On a tick it
        /// hands the first visible open form of type T to close, which must end the dialog so that
        /// Command can return.
        /// </summary>
        static void RunClosing<T>(FormMain form, EffectType effectType, Action<T> close) where T : Form
        {
            Timer timer = new Timer();
            timer.Interval = 300;
            timer.Tick += delegate
            {
                foreach (Form f in Application.OpenForms)
                {
                    T t = f as T;
                    // Visible is checked so that a T that has been created but not yet shown is
                    // skipped until a later tick.
                    if (t != null && t.Visible)
                    {
                        // Stopping the timer before close runs keeps a later tick from calling
                        // close a second time.
                        timer.Stop();
                        close(t);
                        return;
                    }
                }
            };
            timer.Start();
            form.Command(effectType);
            timer.Dispose();
        }

        /// <summary>
        /// Reads an instance field by name, public or not, to reach a dialog's controls. GetField
        /// gives null for an unknown name, so GetValue then throws.
        /// </summary>
        static object Field(object o, string name)
        {
            return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(o);
        }

        static Bitmap Solid(Color color)
        {
            Bitmap bm = new Bitmap(120, 80, PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(bm))
                g.Clear(color);
            return bm;
        }

        [Fact]
        public void LayersBecomeFramesThatAreSavedAsAnAnimatedGif()
        {
            // The red starting image goes to a temp PNG so that it opens the way a file would.
            string png = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
            using (Bitmap bm = Solid(Color.Red))
                bm.Save(png, ImageFormat.Png);
            using (FormMain form = new FormMain(new string[0]))
            {
                form.OpenFile(png);
                foreach (Color color in new Color[] { Color.Lime, Color.Blue })
                {
                    // CurLayer is taken as the layer just added, so the two layers are lime and
                    // then blue, above the red background.
                    form.Command(EffectType.LayerNewRasterLayer);
                    using (Graphics g = Graphics.FromImage(form.doc.lm.CurLayer.rasterImg))
                        g.Clear(color);
                }
                // The dialog is closed with its New Frame button. Two layers over the background
                // must give two frames.
                RunClosing<ConvertToAnimationForm>(form, EffectType.AnimationConvertImageToAnimation, f => ((Button)Field(f, "btnNewFrame")).PerformClick());
                Assert.Equal(2, form.doc.fm.FrameCount);
                // The frames are lime and blue. After duplicating frame 0 and reversing, the
                // expected blue channels 255, 0, 0 mean the first saved frame is blue and the
                // other two are not.
                form.doc.fm.AnimationIndex = 0;
                form.Command(EffectType.AnimationDuplicateFrame);
                form.Command(EffectType.AnimationReverseFrames);

                string gif = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".gif");
                Assert.True(form.Save(gif));
                using (Bitmap read = new Bitmap(gif))
                {
                    FrameDimension time = new FrameDimension(read.FrameDimensionsList[0]);
                    // The GIF's first frame dimension is used to count and select its frames.
                    Assert.Equal(3, read.GetFrameCount(time));
                    int[] blue = { 255, 0, 0 };
                    for (int i = 0; i < 3; i++)
                    {
                        read.SelectActiveFrame(time, i);
                        // The margin of 20 allows for colour shifts from the GIF palette.
                        Assert.InRange((int)read.GetPixel(2, 2).B, blue[i] - 20, blue[i] + 20);
                    }
                }
            }
        }

        [Fact]
        public void WizardFadesTheFirstImageIntoTheSolidColour()
        {
            using (FormMain form = new FormMain(new string[0]))
            {
                // Inside the dialog, the private fields that Browse would fill are set to red
                // images. The test picks combo entry 2, chooses a blue solid colour and sets
                // DialogResult to OK, which closes the modal dialog.
                RunClosing<AnimationWizardForm>(form, EffectType.AnimationWizard, f =>
                {
                    // What Browse... leaves behind for the first image.
                    f.GetType().GetField("srcImg", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(f, Solid(Color.Red));
                    f.GetType().GetField("srcImg_s", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(f, Solid(Color.Red));
                    ((ComboBox)Field(f, "cmbFrameCount")).SelectedIndex = 2;
                    ((RadioButton)Field(f, "radioColor")).Checked = true;
                    ((Button)Field(f, "btnColor")).BackColor = Color.Blue;
                    f.DialogResult = DialogResult.OK;
                });
                Document doc = form.doc;
                Assert.True(doc.IsAnimation);
                // Combo index 2 is expected to give four frames.
                Assert.Equal(4, doc.fm.FrameCount);
                // Red goes from 255 to 0 in steps of 85 across four frames: 255, 170, 85, 0. Each
                // frame's flattened image must fall within 2 of its value.
                int[] red = { 255, 170, 85, 0 };
                for (int i = 0; i < 4; i++)
                {
                    doc.fm.AnimationIndex = i;
                    using (Bitmap frame = doc.lm.GetFlatImage())
                        Assert.InRange((int)frame.GetPixel(2, 2).R, red[i] - 2, red[i] + 2);
                }
            }
        }
    }
}
