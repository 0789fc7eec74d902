/*
 * Checks that the resources the Velnefen assembly needs at run time exist. These are the embedded
 * pictures it loads by manifest name, objects in the .resources of several forms, and data files
 * in the output folder. PictureNames builds the full list of manifest names from fixed names and
 * numbered series, and the first test opens and decodes each one as a Bitmap. The other tests read
 * form resources through ResourceManager by base name and look for files and folders next to the
 * loaded assembly.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using System.Xml;
using Xunit;

namespace Velnefen.Tests
{
    /// <summary>
    /// The resources the code loads: pictures by manifest name, the .resources of each form that
    /// reads them in InitializeComponent, and the data files copied beside the program.
    /// </summary>
    public class ResourcesTests
    {
        /// <summary>
        /// The assembly is loaded by name once and shared by all three tests.
        /// </summary>
        private static readonly Assembly Program = Assembly.Load("Velnefen");

        private static IEnumerable<string> PictureNames()
        {
            foreach (string n in "lstripes rstripes tstripes bstripes dstripes vline hline box cross corner left right top bottom".Split(' '))
                yield return "Velnefen.Animation.Transitions." + n + ".bmp";
            yield return "Velnefen.Animation.Resources.arrowdown.png";
            yield return "Velnefen.Resources.Slider.arrow.png";
            yield return "Velnefen.Properties.lock_24.png";
            // The mask series runs from Image0.jpg to Image36.jpg.
            for (int i = 0; i < 37; i++)
                yield return "Velnefen.Resources.Masks.Image" + i + ".jpg";
            for (int i = 1; i <= 10; i++)
                yield return "Velnefen.Resources.VelnefenWarhol.car" + i + ".png";
            foreach (string n in "che.bmp marilyn.bmp sl-coupe.png velnefen.bmp coca.bmp velnefen2.bmp mao.bmp dollarsign.bmp".Split(' '))
                yield return "PopArtLibrary.Resources.VelnefenWarhol." + n;
            foreach (string n in "Ace John Jap".Split(' '))
                yield return "PopArtLibrary.Resources.Images." + n + ".bmp";
            // 33 frame sets of 8 pictures give 264 names, for example WRM5.pic3.gif; sets 12 and
            // 32 are JPEGs.
            for (int i = 0; i < 33; i++)
                for (int j = 1; j <= 8; j++)
                    yield return "PopArtLibrary.Resources.Frames.WRM" + i + ".pic" + j + (i == 12 || i == 32 ? ".jpg" : ".gif");
            foreach (string n in ("Canvas01 Canvas02 Canvas03 Canvas04 Color01 Color02 Color03 craquele Fabric01 Fabric02 Fabric03 lepard " +
                "Marble01 Marble02 Marble03 Marble04 Metal01 Metal02 Metal03 Metal04 Nature01 Nature02 Nature03 Nature04 Paper01 Paper02 " +
                "Paper03 Paper04 Sandstone01 Sandstone02 Sandstone03 tiger Wall01 Wall02 Wall03 Wall04 Wood01 Wood02 Wood03 Wood04 zebra").Split(' '))
                yield return "PopArtLibrary.Resources.Textures." + n + ".jpg";
            yield return "PopArtLibrary.Resources.Textures.ic.gif";
            // Pattern numbers below 10 get a leading zero, so i = 5 gives "Graphic 05.gif".
            for (int i = 0; i < 50; i++)
                yield return "PopArtLibrary.Resources.Patterns.Graphic " + (i < 10 ? "0" : "") + i + ".gif";
            for (int i = 1; i <= 15; i++)
                yield return "PopArtLibrary.Resources.Walls.wall-" + i + ".png";
        }

        [Fact]
        public void EveryPictureTheCodeLoadsByNameIsEmbeddedAndDecodes()
        {
            List<string> missing = new List<string>();
            foreach (string name in PictureNames())
            {
                using (Stream s = Program.GetManifestResourceStream(name))
                {
                    // Absent names are collected instead of failing at the first, so one run
                    // reports all of them. A stream that does not decode makes the Bitmap
                    // constructor throw, which fails the test.
                    if (s == null) { missing.Add(name); continue; }
                    using (Bitmap bm = new Bitmap(s))
                        Assert.True(bm.Width > 0 && bm.Height > 0, name);
                }
            }
            Assert.Empty(missing);
        }

        [Fact]
        public void FormResourcesHoldWhatInitializeComponentCasts()
        {
            ResourceManager curves = new ResourceManager("Velnefen.CurvesForm", Program);
            SortedList<int, int> rgb = (SortedList<int, int>)curves.GetObject("curveControlRgb.ControlPoints2");
            SortedList<int, int> hsb = (SortedList<int, int>)curves.GetObject("curveControlHsb.ControlPoints");
            // The RGB curve's stored points have keys 0 and 255 with values equal to their keys,
            // and the HSB curve's keys are 0 and 999.
            Assert.Equal(new[] { 0, 255 }, rgb.Keys);
            Assert.Equal(rgb.Keys, rgb.Values);
            Assert.Equal(new[] { 0, 999 }, hsb.Keys);

            // SetKeyName(i) follows the stream in InitializeComponent, so each list needs that many images
            string[,] lists = { { "Velnefen.EffectBrowserForm", "imageList1.ImageStream", "3" },
                { "Velnefen.TweenForm", "imageListLayers.ImageStream", "4" }, { "Velnefen.WatermarkForm", "imageList1.ImageStream", "9" } };
            // Each row names a form's resources, the ImageStream value and the expected image
            // count. Assigning the stream to an ImageList loads the images so that Images.Count
            // can be checked.
            for (int i = 0; i < lists.GetLength(0); i++)
            {
                using (ImageList il = new ImageList())
                {
                    il.ImageStream = (ImageListStreamer)new ResourceManager(lists[i, 0], Program).GetObject(lists[i, 1]);
                    Assert.Equal(int.Parse(lists[i, 2]), il.Images.Count);
                }
            }

            // Each object must have the type the form casts it to: an Image for TextControl and
            // NewImageForm, and an Icon for the two icons.
            Assert.IsAssignableFrom<Image>(new ResourceManager("Velnefen.Controls.TextControl", Program).GetObject("menuTrapeziumRight.Image"));
            Assert.IsType<Icon>(new ResourceManager("FractalLibrary.FormMain", Program).GetObject("printPreviewDialog.Icon"));
            Assert.IsType<Icon>(new ResourceManager("PopArtLibrary.BasicEffectForm", Program).GetObject("$this.Icon"));
            Assert.IsAssignableFrom<Image>(new ResourceManager("RenleZa.NewImageForm", Program).GetObject("picPortrait.Image"));
        }

        [Fact]
        public void DataFilesAreCopiedBesideTheProgram()
        {
            // the build copies them beside every output that references the program, this one too
            string dir = Path.GetDirectoryName(Program.Location);
            // Clipart.xml must parse as XML and have Fonts as its root element.
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(dir, "Resources", "Clipart.xml"));
            Assert.Equal("Fonts", doc.DocumentElement.Name);
            // Each template category and the fractal favorites folder must exist as a directory,
            // and the listed pictures as files under Resources.
            foreach (string t in "Various Logo Button Animation Balloon".Split(' '))
                Assert.True(Directory.Exists(Path.Combine(dir, "Templates", t)), t);
            Assert.True(Directory.Exists(Path.Combine(dir, "Fractals", "Favorites")));
            foreach (string f in new[] { "Images/envelope.png", "Images/100-Dollar-Bill.jpg", "Images/100-Dollar-Bill-mask.png",
                "Images/clothes-peg.png", "Images/triangular-stamp.png", "Cracks/crack6.jpg", "Walls/wall-15.jpg" })
                Assert.True(File.Exists(Path.Combine(dir, "Resources", f)), f);
        }
    }
}
