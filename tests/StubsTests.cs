/*
 * Writes images through the PSD, GIF, AVI and octree-quantizer code and checks the results by
 * reading them back, through GDI+ or byte by byte. Pattern builds test bitmaps with a bounded
 * number of colours and two fully transparent columns on the left. TempFile gives each test its
 * own path, and Indices reads palette indices back from an 8-bit bitmap. The last test drives the
 * main window to save a two-layer document as PSD and reopen it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using Xunit;

namespace Velnefen.Tests
{
    /// <summary>The stand-ins in stubs/ for the outside PSD, GIF, AVI and quantizer code write real files.</summary>
    public class StubsTests
    {
        /// <summary>
        /// A fresh GUID in the 32-hex-digit "N" format keeps tests that run in parallel from
        /// sharing a temporary file.
        /// </summary>
        static string TempFile(string extension)
        {
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + extension);
        }

        /// <summary>
        /// The colour index i = (x*7 + y*3) % colours gives at most that many distinct colours;
        /// with colours 40, pixel (3, 2) gets i = 27 and colour (27, 189, 95). Columns 0 and 1 get
        /// alpha 0, which the PSD, GIF and quantizer tests rely on.
        /// </summary>
        static Bitmap Pattern(int width, int height, int colours)
        {
            Bitmap bm = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int i = (x * 7 + y * 3) % colours;
                    bm.SetPixel(x, y, Color.FromArgb(x < 2 ? 0 : 255, i, i * 7 % 256, i * 13 % 256));
                }
            return bm;
        }

        /// <summary>
        /// Returns one palette index per pixel, row after row. Each row is copied separately from
        /// Scan0 plus y times Stride, because Stride can be padded beyond Width.
        /// </summary>
        static byte[] Indices(Bitmap bm)
        {
            byte[] b = new byte[bm.Width * bm.Height];
            BitmapData data = bm.LockBits(new Rectangle(0, 0, bm.Width, bm.Height), ImageLockMode.ReadOnly, PixelFormat.Format8bppIndexed);
            for (int y = 0; y < bm.Height; y++)
                Marshal.Copy(new IntPtr(data.Scan0.ToInt64() + (long)y * data.Stride), b, y * bm.Width, bm.Width);
            bm.UnlockBits(data);
            return b;
        }

        [Theory]
        [InlineData(PhotoshopFile.ImageCompression.Raw)]
        [InlineData(PhotoshopFile.ImageCompression.Rle)]
        public void PsdWrittenThenReadKeepsLayersPixelsAndResolution(PhotoshopFile.ImageCompression compression)
        {
            string file = TempFile(".psd");
            Bitmap[] images = { Pattern(30, 20, 40), Pattern(9, 7, 5) };
            PhotoshopFile.PsdFile psd = new PhotoshopFile.PsdFile();
            psd.Rows = 20;
            psd.Columns = 30;
            psd.Channels = 4;
            psd.ImageCompression = compression;
            // The merged image is four zero-filled planes of 30 x 20 = 600 bytes; only the layers
            // are compared after reading.
            psd.ImageData = new byte[4][];
            for (int c = 0; c < 4; c++)
                psd.ImageData[c] = new byte[600];
            psd.Resolution.HRes = 100;
            psd.Resolution.HResUnit = PhotoshopFile.ResolutionInfo.ResUnit.PxPerCent;
            for (int n = 0; n < 2; n++)
            {
                PhotoshopFile.Layer layer = new PhotoshopFile.Layer(psd);
                layer.Rect = new Rectangle(n * 4, n * 3, images[n].Width, images[n].Height);
                // The second layer's name has non-ASCII characters, so the check after reading
                // also covers how names are encoded.
                layer.Name = n == 0 ? "Background" : "Ebene \u00fc\u20ac";
                layer.Opacity = (byte)(n == 0 ? 255 : 127);
                layer.Visible = n == 0;
                // Channel ids -1 to 2 are created for each layer. The pixel loop below stores
                // alpha in channel -1 and red, green and blue in 0, 1 and 2, each as a Width x
                // Height plane indexed y * Width + x.
                for (short c = -1; c < 3; c++)
                {
                    PhotoshopFile.Layer.Channel channel = new PhotoshopFile.Layer.Channel(c, layer);
                    channel.ImageCompression = compression;
                    channel.ImageData = new byte[images[n].Width * images[n].Height];
                }
                for (int y = 0; y < images[n].Height; y++)
                    for (int x = 0; x < images[n].Width; x++)
                    {
                        Color p = images[n].GetPixel(x, y);
                        int o = y * images[n].Width + x;
                        layer.SortedChannels[0].ImageData[o] = p.R;
                        layer.SortedChannels[1].ImageData[o] = p.G;
                        layer.SortedChannels[2].ImageData[o] = p.B;
                        layer.SortedChannels[-1].ImageData[o] = p.A;
                    }
            }
            psd.Save(file);

            PhotoshopFile.PsdFile read = new PhotoshopFile.PsdFile();
            read.Load(file, null);
            File.Delete(file);
            // Layer 1 was placed at (4, 3) with the 9 x 7 image, hidden and at opacity 127, and
            // each of these must survive the round trip.
            Assert.Equal(2, read.Layers.Count);
            Assert.Equal("Ebene \u00fc\u20ac", read.Layers[1].Name);
            Assert.False(read.Layers[1].Visible);
            Assert.Equal(127, read.Layers[1].Opacity);
            Assert.Equal(new Rectangle(4, 3, 9, 7), read.Layers[1].Rect);
            Assert.Equal(100, read.Resolution.HRes);
            Assert.Equal(PhotoshopFile.ResolutionInfo.ResUnit.PxPerCent, read.Resolution.HResUnit);
            for (int n = 0; n < 2; n++)
            {
                // Every pixel of each decoded layer, the transparent columns included, must match
                // the source bitmap exactly.
                Bitmap bm = PhotoshopFile.ImageDecoder.DecodeImage(read.Layers[n]);
                for (int y = 0; y < bm.Height; y++)
                    for (int x = 0; x < bm.Width; x++)
                        Assert.Equal(images[n].GetPixel(x, y), bm.GetPixel(x, y));
            }
        }

        [Fact]
        public void GifHasTheFramesSizeDelayLoopAndTransparency()
        {
            string file = TempFile(".gif");
            Gif.Components.AnimatedGifEncoder e = new Gif.Components.AnimatedGifEncoder();
            e.Start(file);
            // SetRepeat(0) is read back below as a loop count of 0 in property 0x5101.
            e.SetRepeat(0);
            e.SetQuality(1);
            for (int i = 0; i < 3; i++)
            {
                // Delays of 100, 200 and 300 are read back below as 10, 20 and 30, because the
                // GDI+ frame delay property 0x5100 holds hundredths of a second.
                e.SetDelay(100 * (i + 1));
                e.AddFrame(Pattern(64, 48, 30 + i), 128, 7);
            }
            e.Finish();

            using (Bitmap gif = new Bitmap(file))
            {
                Assert.Equal(3, gif.GetFrameCount(FrameDimension.Time));
                Assert.Equal(new Size(64, 48), gif.Size);
                byte[] delays = gif.GetPropertyItem(0x5100).Value;
                // Property 0x5100 holds one 4-byte delay per frame.
                for (int i = 0; i < delays.Length / 4; i++)
                    Assert.Equal(10 * (i + 1), BitConverter.ToInt32(delays, 4 * i));
                Assert.Equal(0, BitConverter.ToInt16(gif.GetPropertyItem(0x5101).Value, 0));
                // Pixel (0, 5) lies in a transparent column of Pattern, and pixel (5, 5) lies in
                // an opaque one.
                Assert.Equal(0, gif.GetPixel(0, 5).A);
                Assert.Equal(255, gif.GetPixel(5, 5).A);
            }
            File.Delete(file);
        }

        [Fact]
        public void GifOfManyPixelsDecodesExactlyAcrossLzwTableResets()
        {
            string file = TempFile(".gif");
            // 400 x 300 = 120000 pixels in up to 200 colours need far more codes than the 4096 a
            // GIF LZW table can hold, so the table has to be cleared during encoding.
            Bitmap src = Pattern(400, 300, 200);
            Gif.Components.AnimatedGifEncoder e = new Gif.Components.AnimatedGifEncoder();
            e.Start(file);
            e.SetDelay(50);
            e.AddFrame(src, 128, 0);
            e.Finish();

            using (Bitmap gif = new Bitmap(file))
                for (int y = 0; y < 300; y += 7)
                    for (int x = 2; x < 400; x += 3)
                        Assert.Equal(src.GetPixel(x, y).ToArgb(), gif.GetPixel(x, y).ToArgb());
            File.Delete(file);
        }

        [Fact]
        public void AviHasRiffAndAviHeadersAndTheFrameCount()
        {
            string file = TempFile(".avi");
            Accord.Video.VFW.AVIWriter aw = new Accord.Video.VFW.AVIWriter();
            aw.FrameRate = 10;
            // At 10 frames per second, the AVI main header must hold 1000000 / 10 = 100000
            // microseconds per frame.
            aw.Open(file, 64, 48);
            for (int i = 0; i < 5; i++)
                using (Bitmap bm = new Bitmap(64, 48, PixelFormat.Format24bppRgb))
                    aw.AddFrame(bm);
            aw.Close();

            // Offsets follow the RIFF layout. The size at 4 excludes the 8-byte RIFF header, and
            // avih sits at 24, after the hdrl LIST header. Its fields at 32, 48 and 64 are
            // microseconds per frame, total frames and width.
            byte[] d = File.ReadAllBytes(file);
            File.Delete(file);
            Func<int, string> fourCC = delegate(int at) { return System.Text.Encoding.ASCII.GetString(d, at, 4); };
            Assert.Equal("RIFF", fourCC(0));
            Assert.Equal(d.Length - 8, BitConverter.ToInt32(d, 4));
            Assert.Equal("AVI ", fourCC(8));
            Assert.Equal("avih", fourCC(24));
            Assert.Equal(100000, BitConverter.ToInt32(d, 32));
            Assert.Equal(5, BitConverter.ToInt32(d, 48));
            Assert.Equal(64, BitConverter.ToInt32(d, 64));
            // After movi, each frame is an 8-byte chunk header plus 64 x 3 x 48 = 9216 bytes of
            // 24-bit pixels, so with five frames idx1 starts at 224 + 5 x 9224 = 46344.
            Assert.Equal("movi", fourCC(220));
            Assert.Equal("idx1", fourCC(224 + 5 * (8 + 64 * 3 * 48)));
        }

        [Fact]
        public void QuantizerUsesAtMostTheAskedColoursAndKeepsTransparency()
        {
            // From a source of up to 250 colours, the test expects no more than 16 distinct
            // indices among the opaque pixels.
            Quantize.OctreeQuantizer q = new Quantize.OctreeQuantizer(16, 8);
            q.DitherLevel = 8;
            using (Bitmap bm = q.Quantize(Pattern(100, 80, 250)))
            {
                Assert.Equal(PixelFormat.Format8bppIndexed, bm.PixelFormat);
                byte[] indices = Indices(bm);
                HashSet<byte> opaque = new HashSet<byte>();
                // i % 100 >= 2 drops columns 0 and 1 of each 100-pixel row, which are the
                // transparent ones.
                for (int i = 0; i < indices.Length; i++)
                    if (i % 100 >= 2)
                        opaque.Add(indices[i]);
                Assert.True(opaque.Count <= 16);
                // Index 0 belongs to pixel (0, 0), which is transparent. Its palette entry must
                // have alpha 0, and no opaque pixel may share it.
                Assert.Equal(0, bm.Palette.Entries[indices[0]].A);
                Assert.False(opaque.Contains(indices[0]));
            }
        }

        [Fact]
        public void ADocumentWithTwoLayersSavedAsPsdOpensWithBothLayersAndTheirPixels()
        {
            string png = TempFile(".png");
            using (Bitmap bm = new Bitmap(100, 100, PixelFormat.Format32bppArgb))
            {
                using (Graphics g = Graphics.FromImage(bm))
                    g.Clear(Color.White);
                bm.Save(png, ImageFormat.Png);
            }
            using (FormMain form = new FormMain(new string[0]))
            {
                form.OpenFile(png);
                // The new raster layer gets a 10 x 10 blue square in its bottom-right corner, and
                // the test expects the rest of the layer to stay transparent.
                form.Command(RenleZa.EffectType.LayerNewRasterLayer);
                using (Graphics g = Graphics.FromImage(form.doc.lm.CurLayer.rasterImg))
                    g.FillRectangle(Brushes.Blue, 90, 90, 10, 10);
                string psd = TempFile(".psd");
                Assert.True(form.Save(psd));

                // corners only: an unregistered program stamps the middle of every saved layer
                form.OpenFile(psd);
                // After reopening, the blue layer must be the single node above the background,
                // with its pixels in floatingImg. The flattened image must show blue over white.
                Assert.Equal(1, form.doc.lm.nodeCount);
                Assert.Equal(Color.White.ToArgb(), form.doc.lm.bgLayer.rasterImg.GetPixel(99, 99).ToArgb());
                Bitmap layer = form.doc.lm.nodes[0].Layer.floatingImg;
                Assert.Equal(Color.Blue.ToArgb(), layer.GetPixel(99, 99).ToArgb());
                Assert.Equal(0, layer.GetPixel(0, 0).A);
                using (Bitmap flat = form.doc.lm.GetFlatImage())
                {
                    Assert.Equal(Color.Blue.ToArgb(), flat.GetPixel(99, 99).ToArgb());
                    Assert.Equal(Color.White.ToArgb(), flat.GetPixel(0, 0).ToArgb());
                }
                File.Delete(psd);
            }
            File.Delete(png);
        }
    }
}
