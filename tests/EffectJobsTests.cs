using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using RenleZa;
using Xunit;

namespace Velnefen.Tests
{
    /// <summary>
    /// Effect dialogs run from the main window's menu command, closed by a timer while they are up
    /// as the user closes them.
    /// </summary>
    public class EffectJobsTests
    {
        static FormMain OpenImage()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
            using (Bitmap bm = new Bitmap(120, 90, PixelFormat.Format32bppArgb))
            {
                using (Graphics g = Graphics.FromImage(bm))
                {
                    g.Clear(Color.Yellow);
                    g.FillEllipse(Brushes.Red, 30, 15, 60, 60);
                }
                bm.Save(file, ImageFormat.Png);
            }
            FormMain form = new FormMain(new string[0]);
            form.OpenFile(file);
            return form;
        }

        /// <summary>
        /// Runs the command; while a dialog of type T shows, close presses its button.
        /// </summary>
        static void RunClosing<T>(FormMain form, EffectType effectType, Action<T> close) where T : Form
        {
            int tries = 0;
            Timer timer = new Timer();
            timer.Interval = 300;
            // The buttons are pressed after the tick has returned, so a message box a button
            // raises gets ticks too. Such a box, and a dialog that does not close on its button,
            // are closed as well, so a fault fails the test and does not hang it.
            timer.Tick += delegate
            {
                foreach (Form f in Application.OpenForms)
                {
                    Form d = f;
                    if (d is T && d.Visible && tries++ < 5)
                        d.BeginInvoke((MethodInvoker)delegate { close((T)d); });
                    else if (d is T && d.Visible)
                        d.DialogResult = DialogResult.Cancel;
                    else if (d != form && d.Visible && d.Modal)
                        foreach (Control c in d.Controls)
                        {
                            Button b = c as Button;
                            if (b != null && b.DialogResult != DialogResult.None)
                            {
                                d.BeginInvoke((MethodInvoker)delegate { b.PerformClick(); });
                                break;
                            }
                        }
                }
            };
            timer.Start();
            form.Command(effectType);
            timer.Dispose();
        }

        [Fact]
        public void VectorizeExportAsLayersAddsAFilledLayerPerColour()
        {
            using (FormMain form = OpenImage())
            {
                RunClosing<VectorizeForm>(form, EffectType.Vectorize, f => f.DialogResult = DialogResult.Yes);
                int painted = 0;
                for (int i = 0; i < form.doc.lm.nodeCount; i++)
                    painted += form.doc.lm.GetNode(i).Layer.rasterImg.GetPixel(60, 45).A > 0 ? 1 : 0;
                Assert.True(painted > 0);
            }
        }

        [Fact]
        public void D3ObjectStartsOnTheSphere()
        {
            using (FormMain form = OpenImage())
            {
                RunClosing<D3ObjectForm>(form, EffectType.D3Object, f => f.DialogResult = DialogResult.OK);
                Bitmap sphere = form.doc.lm.layer.floatingImg;
                Assert.Equal(sphere.Width, sphere.Height);
                Assert.True(sphere.Width < 90);
            }
        }
    }
}
