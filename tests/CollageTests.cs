/*
 * Opens a red image and a blue image, turns collage mode on, applies Invert, and turns collage
 * mode off. It then checks the size and colours of the document made from the collage.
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
    /// Collage mode of the main window: the open images in a template, effects on the photo last
    /// clicked, and the collage made a document.
    /// </summary>
    public class CollageTests
    {
        static string SolidPng(Color color)
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
            using (Bitmap bm = new Bitmap(100, 100, PixelFormat.Format32bppArgb))
            {
                using (Graphics g = Graphics.FromImage(bm))
                    g.Clear(color);
                bm.Save(file, ImageFormat.Png);
            }
            return file;
        }

        [Fact]
        public void AnEffectGoesToACollagePhotoAndTheCollageBecomesADocument()
        {
            using (FormMain form = new FormMain(new string[0]))
            {
                form.OpenFile(SolidPng(Color.Red));
                form.OpenFile(SolidPng(Color.Blue));
                form.Command(EffectType.PhotoCollage);
                Assert.True(form.IsCollage);

                form.Command(EffectType.Invert);
                // The document's own image still reads blue at 0,0 after Invert.
                Assert.Equal(Color.Blue.ToArgb(), form.doc.lm.RasterImage.GetPixel(0, 0).ToArgb());

                form.Command(EffectType.PhotoCollage);
                Assert.False(form.IsCollage);
                Bitmap bm = form.doc.lm.RasterImage;
                // The collage document is 200 by 200. At 10,10 it is yellow, which is blue
                // inverted, and at 190,190 it is the unchanged red.
                Assert.Equal(new Size(200, 200), bm.Size);
                Assert.Equal(Color.Yellow.ToArgb(), bm.GetPixel(10, 10).ToArgb());
                Assert.Equal(Color.Red.ToArgb(), bm.GetPixel(190, 190).ToArgb());
            }
        }
    }
}
