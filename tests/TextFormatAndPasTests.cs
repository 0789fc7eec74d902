/*
 * Drives the main window to check text typed with the text tool, colours set on the Format tab,
 * random font selection, and how text, pen and text-art settings are kept in .pas files. Each test
 * opens its own window through CanvasToolsTests.Open. TypeText creates and fills a text frame
 * through a drag and key-press events, and Format reaches the Format tab's control by its
 * position.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using PopArtLibrary;
using RenleZa;
using Velnefen.Controls;
using Xunit;

namespace Velnefen.Tests
{
    /// <summary>
    /// The text tool and the Format tab driven through the main window, on a white 100x100 image
    /// at actual size, and text layers and pens kept in a .pas file.
    /// </summary>
    [Collection("FormMain")]
    public class TextFormatAndPasTests
    {
        /// <summary>
        /// A GUID in "N" format gives each test a file name of its own.
        /// </summary>
        static string TempFile(string extension)
        {
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + extension);
        }

        /// <summary>
        /// Draws a text frame over the top of the image and types text into it.
        /// </summary>
        static void TypeText(FormMain form, string text)
        {
            // The drag with the text selection tool opens the frame. Each character is then sent
            // through the workspace's OnKeyPress handler, so the text arrives as if typed.
            CanvasToolsTests.Drag(form, EffectType.SelectionText, 0, 0, 100, 50);
            foreach (char c in text)
                CanvasToolsTests.Raise(form.workspace, "OnKeyPress", new KeyPressEventArgs(c));
        }

        static FormatControl Format(FormMain form)
        {
            // Relies on the Format tab being the second page, with FormatControl as its first
            // control; reordering the tabs breaks this cast.
            return (FormatControl)form.tabControlSelection.TabPages[1].Controls[0];
        }

        [Fact]
        public void ARedTextTypedAndSavedAtOnceIsInThePicture()
        {
            using (FormMain form = CanvasToolsTests.Open())
            {
                TypeText(form, "WW");
                // The colour is changed while the text is still being edited, and the file is
                // saved without unselecting first.
                Format(form).colorText.Color = Color.Red;
                string png = TempFile(".png");
                Assert.True(form.Save(png));

                // With no layer node left, the text must have gone into the background image. The
                // test counts pixels with R > 200 and G < 60, which tolerates anti-aliased edges,
                // and needs more than 20 of them in the top half.
                Assert.Equal(0, form.doc.lm.nodeCount);
                int red = 0;
                using (Bitmap bm = new Bitmap(png))
                    for (int y = 0; y < 50; y++)
                        for (int x = 0; x < 100; x++)
                            if (bm.GetPixel(x, y).R > 200 && bm.GetPixel(x, y).G < 60)
                                red++;
                Assert.True(red > 20);
            }
        }

        [Fact]
        public void TheBrushColourOfTheFormatTabStaysThePaintToolsColourOnTheBackground()
        {
            using (FormMain form = CanvasToolsTests.Open())
            {
                TypeText(form, "A");
                Format(form).colorBrush.Color = Color.Blue;
                // Layer -1 is selected so that the brush drag below paints onto the background
                // raster at row 80, below the text frame.
                form.doc.LayerClick(-1);
                CanvasToolsTests.Drag(form, EffectType.ToolsBrush, 10, 80, 90, 80);
                Assert.Equal(Color.Blue.ToArgb(), form.doc.lm.RasterImage.GetPixel(50, 80).ToArgb());
            }
        }

        [Fact]
        public void RandomPicksAnotherFontForTheText()
        {
            using (FormMain form = CanvasToolsTests.Open())
            {
                TypeText(form, "A");
                string font = form.doc.lm.layer.textTool.FamilyName;
                // A random pick may return the current font again, so up to ten tries are made
                // before the assertion.
                for (int i = 0; i < 10 && form.doc.lm.layer.textTool.FamilyName == font; i++)
                    form.RandomText();
                Assert.NotEqual(font, form.doc.lm.layer.textTool.FamilyName);
            }
        }

        [Fact]
        public void APasFileKeepsTheTextAndThePenOfALayer()
        {
            using (FormMain form = CanvasToolsTests.Open())
            {
                TypeText(form, "Hi");
                // Unselecting ends editing, after which the text is reached as layer 0.
                form.Command(EffectType.SelectionUnselect);
                Layer layer = form.doc.lm.GetLayer(0);
                layer.textTool.FamilyName = "DejaVu Serif";
                layer.textTool.TextSize = 30;
                layer.textTool.ForeColor = Color.Red;
                layer.textTool.BackColor = Color.Yellow;
                layer.brushPen.Color = Color.Blue;
                layer.brushPen.Width = 7;
                string pas = TempFile(".pas");
                Assert.True(form.Save(pas));

                // Opening the file rebuilds the layers, so layer 0 is fetched again before each
                // setting is checked.
                form.OpenFile(pas);
                layer = form.doc.lm.GetLayer(0);
                Assert.Equal("Hi", layer.textTool.Text);
                Assert.Equal("DejaVu Serif", layer.textTool.FamilyName);
                Assert.Equal(30, layer.textTool.TextSize);
                Assert.Equal(Color.Red.ToArgb(), layer.textTool.ForeColor.ToArgb());
                Assert.Equal(Color.Yellow.ToArgb(), layer.textTool.BackColor.ToArgb());
                Assert.Equal(Color.Blue.ToArgb(), layer.brushPen.Color.ToArgb());
                Assert.Equal(7, layer.brushPen.Width);
            }
        }

        [Fact]
        public void APasFileKeepsTheTextArtOfALayer()
        {
            using (FormMain form = CanvasToolsTests.Open())
            {
                TypeText(form, "Hi");
                form.Command(EffectType.SelectionUnselect);
                // With text art shown on node 0, the style, first colour and text of the layer's
                // WordArtFilter are set, and after reopening they must come back unchanged from
                // the .pas file.
                form.doc.lm.GetNode(0).showTextArt = true;
                WordArtFilter art = (WordArtFilter)form.doc.lm.GetLayer(0).perCharFilter;
                art.style = "Neon";
                art.info.Color1 = Color.Green;
                art.textTool.Text = "Art";
                string pas = TempFile(".pas");
                Assert.True(form.Save(pas));

                form.OpenFile(pas);
                art = (WordArtFilter)form.doc.lm.GetLayer(0).perCharFilter;
                Assert.Equal("Neon", art.style);
                Assert.Equal(Color.Green.ToArgb(), art.info.Color1.ToArgb());
                Assert.Equal("Art", art.textTool.Text);
            }
        }
    }
}
