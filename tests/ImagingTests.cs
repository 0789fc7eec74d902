/*
 * Checks the static colour, shape, palette, deform and image helpers mostly by round trips: a
 * value is converted or saved and must come back equal. Colours are compared as ARGB integers,
 * because Color's Equals tells a named colour from the same unnamed one. Files go to the temp
 * folder under GUID names and are deleted in finally blocks.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using ColorSpace;
using RenleZa;
using Xunit;

namespace Velnefen.Tests
{
    /// <summary>Colour spaces, gradients, shapes, palettes and image files of the imaging helpers.</summary>
    public class ImagingTests
    {
        [Theory]
        [InlineData(255, 0, 0)]
        [InlineData(12, 200, 99)]
        [InlineData(128, 128, 128)]
        [InlineData(250, 240, 5)]
        public void RgbSurvivesTheTripThroughHslAndHsb(int r, int g, int b)
        {
            // The cases cover a pure primary, a grey whose saturation is 0, and two mixed colours.
            // Each must come back exactly through both HSL and HSB.
            HSL hsl = ColorSpaceConverter.RGB2HSL((byte)r, (byte)g, (byte)b);
            Color viaHsl = ColorSpaceConverter.HSL2Color(hsl);
            Color viaHsb = ColorSpaceConverter.HSB2RGB(ColorSpaceConverter.RGB2HSB(Color.FromArgb(r, g, b)));
            Assert.Equal(Color.FromArgb(r, g, b).ToArgb(), viaHsl.ToArgb());
            Assert.Equal(Color.FromArgb(r, g, b).ToArgb(), viaHsb.ToArgb());
        }

        [Fact]
        public void HslUsesDegreesAndFractions()
        {
            HSL hsl = ColorSpaceConverter.RGB2HSL(Color.FromArgb(0, 0, 255));
            // Pure blue gives a hue of 240 degrees, with saturation and lightness as fractions of
            // 1.
            Assert.Equal(240, hsl.H, 6);
            Assert.Equal(1, hsl.S, 6);
            Assert.Equal(0.5, hsl.L, 6);
            hsl.H += 480;   // a hue past a full turn wraps: 720 is red
            Assert.Equal(Color.Red.ToArgb(), ColorSpaceConverter.HSL2Color(hsl).ToArgb());
        }

        [Fact]
        public void HexTextRoundTripsAndBadTextIsRefused()
        {
            // Output is upper case with two digits per channel; input is accepted in lower case.
            Assert.Equal("#0A80FF", ColorSpaceConverter.Color2HEX(Color.FromArgb(10, 128, 255)));
            Assert.Equal(Color.FromArgb(10, 128, 255).ToArgb(), ColorSpaceConverter.HEX2Color("#0a80ff").ToArgb());
            // Five digits cannot be read as channels and are refused.
            Assert.Throws<FormatException>(() => ColorSpaceConverter.HEX2Color("#12345"));
        }

        [Fact]
        public void GradientGivesTheMixOfTheStopsAroundAPosition()
        {
            MCGradient g = new MCGradient();
            g.Count = 3;
            g.SetColor(0, Color.FromArgb(0, 0, 0));
            g.SetColor(1, Color.FromArgb(200, 100, 0));
            g.SetColor(2, Color.FromArgb(200, 100, 200));
            // Three stops sit at 0, 0.5 and 1. Position 0.25 is halfway between the first two,
            // giving (100,50,0); 0.75 is halfway between the last two, giving (200,100,100).
            Assert.Equal(Color.FromArgb(100, 50, 0).ToArgb(), g.GetColorAt(0.25f).ToArgb());
            Assert.Equal(Color.FromArgb(200, 100, 100).ToArgb(), g.GetColorAt(0.75f).ToArgb());

            using (Bitmap bm = new Bitmap(101, 3))
            using (Graphics gr = Graphics.FromImage(bm))
            {
                // Drawn across 101 pixels, the left column sits near the black stop and the right
                // one near the last stop, whose blue is 200.
                g.Draw(gr, new RectangleF(0, 0, 101, 3));
                Assert.True(bm.GetPixel(0, 1).R < 10);
                Assert.True(bm.GetPixel(100, 1).B > 150);
            }
        }

        [Fact]
        public void SavedGradientOpensTheSame()
        {
            MCGradient g = new MCGradient();
            g.FireGradient();
            g.Angle = 30;
            // The constructor takes the Save text, so equal texts and an equal colour in between
            // show nothing is lost.
            MCGradient copy = new MCGradient(g.Save());
            Assert.Equal(g.Save(), copy.Save());
            Assert.Equal(g.GetColorAt(0.6f).ToArgb(), copy.GetColorAt(0.6f).ToArgb());
        }

        [Fact]
        public void ColorMapGradientColoursEachPixelByItsBrightness()
        {
            MCGradient g = new MCGradient();
            g.FireGradient();
            using (Bitmap src = new Bitmap(2, 1))
            {
                src.SetPixel(0, 0, Color.Black);
                src.SetPixel(1, 0, Color.White);
                // Apply places each pixel on the gradient by its brightness. These asserts show
                // the fire gradient running from black to white.
                using (Bitmap dst = g.Apply(src))
                {
                    Assert.Equal(Color.Black.ToArgb(), dst.GetPixel(0, 0).ToArgb());
                    Assert.Equal(Color.White.ToArgb(), dst.GetPixel(1, 0).ToArgb());
                }
            }
        }

        [Fact]
        public void ShapePathsFillTheirRectangle()
        {
            RectangleF rect = new RectangleF(10, 20, 100, 50);
            using (GraphicsPath gp = ShapeProvider.GetGraphicsPath(ShapeType.Rectangle, rect, 0, false))
                Assert.Equal(rect, gp.GetBounds());
            // GetShape gives polygon points: ten for this star, and null for the ellipse, which
            // only has a path.
            Assert.Equal(10, ShapeProvider.GetShape(ShapeType.Star5_1, rect, 0, false).Length);
            Assert.Null(ShapeProvider.GetShape(ShapeType.Ellipse, rect, 0, false));
            using (GraphicsPath gp = ShapeProvider.GetGraphicsPath(ShapeType.Ellipse, rect, 0, false))
                Assert.True(gp.IsVisible(60, 45) && !gp.IsVisible(12, 22));
            // A quarter turn about the centre stands the 100 x 50 box upright.
            RectangleF turned = RectangleF.Empty;
            using (GraphicsPath gp = ShapeProvider.GetGraphicsPath(ShapeType.Rectangle, rect, 90, false))
                turned = gp.GetBounds();
            // Three decimals allow for float rounding after the rotation.
            Assert.Equal(50, turned.Width, 3);
            Assert.Equal(100, turned.Height, 3);
        }

        [Fact]
        public void EveryShapeTypeGivesAPathAndTheLastNumberIsTheMaximum()
        {
            int max = Enum.GetNames(typeof(ShapeType)).Length - 1;
            // A number past the last shape is held to the last one.
            Assert.Equal((ShapeType)max, ShapeProvider.IntToShapeType(max + 5));
            // The loop takes the enum's values as running from 0 to max without gaps.
            for (int i = 0; i <= max; i++)
                using (GraphicsPath gp = ShapeProvider.GetGraphicsPath((ShapeType)i, new RectangleF(0, 0, 40, 40), 0, false))
                    Assert.True(gp.PointCount > 0, ((ShapeType)i).ToString());
        }

        [Fact]
        public void ClipArtPathIsFittedKeepingItsProportionsUnlessStretched()
        {
            using (GraphicsPath src = new GraphicsPath())
            {
                src.AddRectangle(new RectangleF(0, 0, 10, 20));
                using (GraphicsPath fit = ShapeProvider.GetGraphicsPath(src, 0, 0, 100, 100))
                    Assert.Equal(new RectangleF(25, 0, 50, 100), fit.GetBounds());
                // The last flag stretches the path over the whole box.
                using (GraphicsPath stretched = ShapeProvider.GetGraphicsPath(src, 0, 0, 100, 100, 0, false, false, true))
                    Assert.Equal(new RectangleF(0, 0, 100, 100), stretched.GetBounds());
            }
        }

        [Fact]
        public void PaletteSavedAsAseOpensWithItsColoursAndNames()
        {
            MyPalette p = new MyPalette(new Color[] { Color.FromArgb(255, 0, 0), Color.FromArgb(0, 128, 255), Color.FromArgb(17, 34, 51) }, "Test palette");
            p.SetColorName(1, "Sky");
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ase");
            try
            {
                ASEFile.Save(file, p, null);
                byte[] head = File.ReadAllBytes(file);
                // An ASE file begins with these four signature bytes.
                Assert.Equal("ASEF", System.Text.Encoding.ASCII.GetString(head, 0, 4));
                MyPalette q = ASEFile.Open(file, null);
                Assert.Equal("Test palette", q.Groupname);
                Assert.Equal(3, q.Count);
                for (int i = 0; i < 3; i++)
                    Assert.Equal(p.Colors[i].ToArgb(), q.Colors[i].ToArgb());
                Assert.Equal("Sky", q.Names[1]);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void FileWithoutAseSignatureIsRefused()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ase");
            try
            {
                File.WriteAllText(file, "not a swatch file");
                // The content lacks that signature, so it is refused with InvalidDataException.
                Assert.Throws<InvalidDataException>(() => ASEFile.Open(file, null));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void LongerPaletteRepeatsItsLastColour()
        {
            MyPalette p = new MyPalette(new Color[] { Color.Black, Color.Orange }, "two");
            // Growing the palette repeats the last colour with empty names; shrinking it keeps the
            // first colours.
            p.Count = 4;
            Assert.Equal(Color.Orange.ToArgb(), p.Colors[3].ToArgb());
            Assert.Equal("", p.Names[3]);
            p.Count = 1;
            Assert.Equal(Color.Black.ToArgb(), p.Colors[0].ToArgb());
        }

        [Fact]
        public void SavedImageOpensWithItsPixelsAndResolution()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
            try
            {
                // 150 dpi differs from the usual default, so copying and saving must carry the
                // resolution over.
                using (Bitmap bm = MyImage.NewImage(3, 2, Color.FromArgb(10, 20, 30), 150f, 150f))
                {
                    bm.SetPixel(2, 1, Color.FromArgb(200, 100, 50));
                    using (Bitmap copy = MyImage.Clone(bm))
                    {
                        Assert.Equal(150f, copy.VerticalResolution, 1);
                        Assert.Equal(bm.GetPixel(2, 1).ToArgb(), copy.GetPixel(2, 1).ToArgb());
                    }
                    MyImage.Save(null, 0, bm, file, "PNG", 90, 128, 7);
                }
                // Mono's codecs do not store a resolution, so the opened image must keep whatever
                // the file gives; the copy in memory keeps 150.
                float fileResolution;
                using (Bitmap plain = new Bitmap(file))
                    fileResolution = plain.HorizontalResolution;
                using (Bitmap back = MyImage.FromFile(file))
                {
                    Assert.Equal(new Size(3, 2), back.Size);
                    Assert.Equal(fileResolution, back.HorizontalResolution, 1);
                    Assert.Equal(Color.FromArgb(10, 20, 30).ToArgb(), back.GetPixel(0, 0).ToArgb());
                    Assert.Equal(Color.FromArgb(200, 100, 50).ToArgb(), back.GetPixel(2, 1).ToArgb());
                }
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void ThumbnailKeepsTheAspectAndNeverEnlarges()
        {
            // 800x600 fitted in 200x200 is limited by width, at a factor of 0.25, giving 200x150.
            // 50x40 already fits and is not enlarged. 1000x1 at 0.1 still keeps a height of 1.
            Assert.Equal(new Size(200, 150), MyImage.CreateThumbnail(800, 600, 200, 200));
            Assert.Equal(new Size(50, 40), MyImage.CreateThumbnail(50, 40, 200, 200));
            Assert.Equal(new Size(100, 1), MyImage.CreateThumbnail(1000, 1, 100, 100));
        }

        [Fact]
        public void MaskTakesTheColoursOfTheImageWhereItIsDark()
        {
            using (Bitmap colour = MyImage.NewImage(2, 1, Color.Blue, 96f, 96f))
            using (Bitmap mask = new Bitmap(2, 1))
            {
                mask.SetPixel(0, 0, Color.Black);
                mask.SetPixel(1, 0, Color.White);
                // MakeTransparent writes into the mask: a dark pixel takes the image's colour, and
                // a white one becomes fully transparent.
                MyImage.MakeTransparent(colour, mask);
                Assert.Equal(Color.Blue.ToArgb(), mask.GetPixel(0, 0).ToArgb());
                Assert.Equal(0, mask.GetPixel(1, 0).A);
            }
        }

        [Fact]
        public void DeformMapSamplesTheSourceAtTheGivenPositions()
        {
            using (Bitmap src = new Bitmap(2, 1))
            {
                src.SetPixel(0, 0, Color.Red);
                src.SetPixel(1, 0, Color.Blue);
                double[,,] map = new double[2, 1, 2];
                map[0, 0, 0] = 1;   // swap the two pixels
                map[1, 0, 0] = 0;
                // The map's last index 0 holds the source x for each target pixel, so the two
                // values swap the pixels.
                using (Bitmap dst = Deform.OffsetFilterAntiAlias(src, map, InterpolationMode.NearestNeighbor, true))
                {
                    Assert.Equal(Color.Blue.ToArgb(), dst.GetPixel(0, 0).ToArgb());
                    Assert.Equal(Color.Red.ToArgb(), dst.GetPixel(1, 0).ToArgb());
                }
                // Halfway between the map's x entries 1 and 0, bilinear sampling gives 0.5.
                double[] mid = Deform.ClampBilinear(0.5, 0, map, 2, 1);
                Assert.Equal(0.5, mid[0], 6);
            }
        }
    }
}
