/*
 * Opens a yellow 120 by 90 image and puts one ellipse into the main window's clip art list. It
 * runs the clip art command with a timer that sets OK on the visible ClipArtForm, then counts pure
 * black pixels to check that the art was drawn.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using RenleZa;
using Xunit;

namespace Velnefen.Tests
{
    /// <summary>
    /// Clip art dialogs opened by the main window's dispatcher and closed with OK by a timer.
    /// </summary>
    public class ClipArtJobsTests
    {
        [Fact]
        public void ClipArtCommandDrawsTheClipArtIntoTheImage()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
            using (Bitmap bm = new Bitmap(120, 90, PixelFormat.Format32bppArgb))
            {
                using (Graphics g = Graphics.FromImage(bm))
                    g.Clear(Color.Yellow);
                bm.Save(file, ImageFormat.Png);
            }
            using (FormMain form = new FormMain(new string[0]))
            {
                form.OpenFile(file);
                // The runner's folder holds no clip art library, so the list gets one picture.
                GraphicsPath gp = new GraphicsPath();
                gp.AddEllipse(0, 0, 10, 10);
                // Clearing first makes the black ellipse the only item in the list.
                form.clipArtItems.Clear();
                form.clipArtItems.Add(new ClipArtItem(gp, "", "", Color.Black));
                bool shown = false;
                // A WinForms timer ticks inside the modal dialog's message loop, so it can end the
                // dialog that Command waits on. shown records that the dialog appeared.
                Timer timer = new Timer();
                timer.Interval = 300;
                timer.Tick += delegate
                {
                    foreach (Form f in Application.OpenForms)
                        if (f is ClipArtForm && f.Visible)
                        {
                            shown = true;
                            // Setting DialogResult on a modal form closes it.
                            f.DialogResult = DialogResult.OK;
                            return;
                        }
                };
                timer.Start();
                form.Command(EffectType.ClipArt);
                timer.Dispose();
                Bitmap image = form.doc.lm.RasterImage;
                // The yellow image has no black, so more than 100 black pixels can only come from
                // the art.
                int art = 0;
                for (int y = 0; y < image.Height; y++)
                    for (int x = 0; x < image.Width; x++)
                        art += image.GetPixel(x, y).ToArgb() == Color.Black.ToArgb() ? 1 : 0;
                Assert.True(shown, "dialog");
                Assert.True(art > 100, "art " + art);
            }
        }
    }
}
