/*
 * Drives FormMain end to end on temp PNG and PAS files. An effect run as a command is saved and
 * then undone, and a drawn raster layer survives a PAS round trip but is flattened into the
 * picture when saved as PNG. Saved results are read back at the corner (99,99).
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using RenleZa;
using Xunit;

namespace Velnefen.Tests
{
    /// <summary>
    /// The main window driven as a user drives it: open a file, run commands, save, open again.
    /// The corners are checked, since an unregistered program stamps the middle of a saved image.
    /// </summary>
    public class FormMainTests
    {
        static string TempFile(string extension)
        {
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + extension);
        }

        static string SolidPng(Color color)
        {
            string file = TempFile(".png");
            using (Bitmap bm = new Bitmap(100, 100, PixelFormat.Format32bppArgb))
            {
                using (Graphics g = Graphics.FromImage(bm))
                    g.Clear(color);
                bm.Save(file, ImageFormat.Png);
            }
            return file;
        }

        static Color Corner(string file)
        {
            using (Bitmap bm = new Bitmap(file))
                return bm.GetPixel(99, 99);
        }

        [Fact]
        public void AnEffectFromTheMenuIsSavedAndUndone()
        {
            using (FormMain form = new FormMain(new string[0]))
            {
                form.OpenFile(SolidPng(Color.Red));
                // Invert turns red (255,0,0) into cyan (0,255,255); EditUndo must then bring red
                // back in the document's raster image.
                form.Command(EffectType.Invert);
                string saved = TempFile(".png");
                Assert.True(form.Save(saved));
                Assert.Equal(Color.Cyan.ToArgb(), Corner(saved).ToArgb());

                form.Command(EffectType.EditUndo);
                Assert.Equal(Color.Red.ToArgb(), form.doc.lm.RasterImage.GetPixel(0, 0).ToArgb());
            }
        }

        [Fact]
        public void ALayerIsKeptInAPasFileAndFlattenedIntoAPictureFile()
        {
            using (FormMain form = new FormMain(new string[0]))
            {
                form.OpenFile(SolidPng(Color.White));
                form.Command(EffectType.LayerNewRasterLayer);
                Assert.Equal(1, form.doc.lm.nodeCount);
                // The 10 by 10 blue square at (90,90) covers the corner (99,99) at which the
                // flattened PNG is read.
                using (Graphics g = Graphics.FromImage(form.doc.lm.CurLayer.rasterImg))
                    g.FillRectangle(Brushes.Blue, 90, 90, 10, 10);

                string pas = TempFile(".pas");
                Assert.True(form.Save(pas));
                // Reopening the saved PAS must bring back its one layer.
                form.OpenFile(pas);
                Assert.Equal(1, form.doc.lm.nodeCount);

                string png = TempFile(".png");
                Assert.True(form.Save(png));
                // Saving as PNG also flattens the open document: its layer count drops to 0, and
                // the blue square appears in the saved picture.
                Assert.Equal(0, form.doc.lm.nodeCount);
                Assert.Equal(Color.Blue.ToArgb(), Corner(png).ToArgb());
            }
        }
    }
}
