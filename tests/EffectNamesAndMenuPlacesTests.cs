/*
 * Drives effect dialogs and filters through the main window, the filter collection and the LP
 * lookups. It checks which kind a tessellation dialog shows, which kinds the Effects menu lists,
 * and how filter options reach results. It also checks how Puzzle exports its pieces as layers and
 * in what order the main window hands open pictures to the Warhol dialog. Dialog tests call Run,
 * which starts a timer before FormMain.Command so that the modal dialog the command opens can be
 * reached from within its own message loop.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using PopArtLibrary;
using RenleZa;
using Xunit;

namespace Velnefen.Tests
{
    /// <summary>
    /// Effects whose dialog switches on the kind the filter reports, effect results that follow
    /// their options, effects and commands in the Effects menu, and the open pictures as the
    /// Warhol dialog reads them.
    /// </summary>
    public class EffectNamesAndMenuPlacesTests
    {
        /// <summary>
        /// Writes a PNG of the colour with a navy ellipse over the middle half to a uniquely named
        /// temp file and returns its path for FormMain.OpenFile.
        /// </summary>
        static string Png(Color color, int width, int height)
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
            using (Bitmap bm = new Bitmap(width, height, PixelFormat.Format32bppArgb))
            {
                using (Graphics g = Graphics.FromImage(bm))
                {
                    g.Clear(color);
                    g.FillEllipse(Brushes.Navy, width / 4, height / 4, width / 2, height / 2);
                }
                bm.Save(file, ImageFormat.Png);
            }
            return file;
        }

        /// <summary>
        /// Same pattern as Png but kept in memory at 96 dpi, for filters applied without the main
        /// window.
        /// </summary>
        static Bitmap Picture(int width, int height)
        {
            Bitmap bm = new Bitmap(width, height);
            bm.SetResolution(96, 96);
            using (Graphics g = Graphics.FromImage(bm))
            {
                g.Clear(Color.Orange);
                g.FillEllipse(Brushes.Navy, width / 4, height / 4, width / 2, height / 2);
            }
            return bm;
        }

        /// <summary>
        /// Runs the command; once a dialog of type T is up, act is run on it (once).
        /// </summary>
        static void Run<T>(FormMain form, EffectType effectType, Action<T> act) where T : Form
        {
            // done is set in the tick before act runs, so a later tick cancels any further visible
            // T instead of acting again; if no T ever shows, done stays false and the final
            // assertion names the dialog.
            bool done = false;
            Timer timer = new Timer();
            timer.Interval = 300;
            timer.Tick += delegate
            {
                foreach (Form f in Application.OpenForms)
                {
                    T d = f as T;
                    if (d != null && d.Visible && !done)
                    {
                        done = true;
                        // BeginInvoke runs act after the tick handler has returned, on the
                        // dialog's own message loop, so act may close the dialog or press buttons
                        // that open further windows.
                        d.BeginInvoke((MethodInvoker)delegate { act(d); });
                    }
                    else if (d != null && d.Visible)
                        d.DialogResult = DialogResult.Cancel;
                }
            };
            timer.Start();
            form.Command(effectType);
            // Ticks arrive only while Command runs a message loop, such as a modal dialog's, so
            // the timer is disposed once Command has returned.
            timer.Dispose();
            Assert.True(done, typeof(T).Name + " did not open");
        }

        [Fact]
        public void TrianglesOpensTheTessellationDialogOnItsTriangleGrid()
        {
            using (FormMain form = new FormMain(new string[0]))
            {
                form.OpenFile(Png(Color.Orange, 120, 90));
                EffectType shown = EffectType.Null;
                Run<TessellationForm>(form, EffectType.Triangles, delegate(TessellationForm d)
                {
                    // The control is a private field, so reflection reads tessellationControl1 and
                    // then the kind it was set up with.
                    object control = typeof(TessellationForm).GetField("tessellationControl1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(d);
                    shown = ((TessellationControl)control).effectType;
                    d.DialogResult = DialogResult.Cancel;
                });
                Assert.Equal(EffectType.Triangles, shown);
            }
        }

        [Fact]
        public void TheMenuOffersEachKindOfTheTessellationClassOnce()
        {
            FilterCollection filterCollection = new FilterCollection();
            List<EffectType> kinds = new List<EffectType>();
            // LP.Parent applied twice must reach the Effects group; Enum.GetValues lists each
            // name, so names sharing a numeric value repeat an EffectType, which the Contains
            // check drops, and Sort orders the kinds by numeric value.
            foreach (EffectType effectType in Enum.GetValues(typeof(EffectType)))
                if (LP.Parent(LP.Parent(effectType)) == EffectType.Effects && filterCollection.GetFilter(effectType) is Tessellation && !kinds.Contains(effectType))
                    kinds.Add(effectType);
            kinds.Sort();
            Assert.Equal(new EffectType[] { EffectType.Layers, EffectType.Tiles3, EffectType.Triangles }, kinds.ToArray());
            foreach (EffectType effectType in kinds)
                Assert.Equal(-1, LP.GetPreviewIndex(effectType));
        }

        [Theory]
        [InlineData(EffectType.BasicEffect)]
        [InlineData(EffectType.NeonGlow2)]
        public void TheBasicEffectDialogTakesTheFilterOfItsEffect(EffectType effectType)
        {
            IFilter filter = new FilterCollection().GetFilter(effectType);
            using (BasicEffectForm form = new BasicEffectForm())
            {
                // Init takes the shared staticVariables and two nulls; the setter must keep the
                // very instance given, for the plain kind and for NeonGlow2.
                form.Init(ToolTipForm.staticVariables, null, null);
                form.Filter = filter;
                Assert.Same(filter, form.Filter);
            }
        }

        [Fact]
        public void NeonGlow2GlowsEachTileInItsOwnColour()
        {
            PopArtLibrary.NeonGlow2 filter = new PopArtLibrary.NeonGlow2();
            // The two SetColor1 calls differ only in their last two arguments; the asserts read
            // (20,15), the middle of the 40 by 30 source, and (60,15), 40 pixels further right,
            // where red and then green must lead.
            filter.info.SetColor1(Color.Red, 0, 0);
            filter.info.SetColor1(Color.Lime, 1, 0);
            using (Bitmap src = Picture(40, 30))
            using (Bitmap dst = filter.Apply(src))
            {
                Color left = dst.GetPixel(20, 15), right = dst.GetPixel(60, 15);
                Assert.True(left.R > left.G && right.G > right.R, left + " " + right);
            }
        }

        [Fact]
        public void ATypedTextReachesTheTypoEffectResult()
        {
            TypoEffect filter = new TypoEffect();
            TypoEffect fresh = new TypoEffect();
            fresh.info.String1 = "Pizza";
            using (Bitmap src = Picture(120, 90))
            using (Bitmap before = filter.Apply(src))
            {
                // The text changes only after filter has already rendered once, so matching fresh,
                // which had the text before its first Apply, shows that nothing from the earlier
                // result is reused.
                filter.info.String1 = "Pizza";
                using (Bitmap after = filter.Apply(src))
                using (Bitmap expected = fresh.Apply(src))
                {
                    Assert.Equal(Pixels(expected), Pixels(after));
                    Assert.NotEqual(Pixels(before), Pixels(after));
                }
            }
        }

        /// <summary>
        /// Samples every third pixel in each direction into one comma-separated string, so two
        /// images compare with a single Assert.Equal.
        /// </summary>
        static string Pixels(Bitmap bm)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for (int y = 0; y < bm.Height; y += 3)
                for (int x = 0; x < bm.Width; x += 3)
                    sb.Append(bm.GetPixel(x, y).ToArgb()).Append(',');
            return sb.ToString();
        }

        [Fact]
        public void PuzzleExportAddsALayerPerLoosePiece()
        {
            using (FormMain form = new FormMain(new string[0]))
            {
                form.OpenFile(Png(Color.Orange, 200, 150));
                // pieces starts at -1, so if act never runs the greater-than-zero check fails.
                int layers = form.doc.lm.nodeCount, pieces = -1;
                Run<PuzzleForm>(form, EffectType.Puzzle, delegate(PuzzleForm d)
                {
                    // The count is read from layer info 0 before Yes is pressed; afterwards each
                    // piece must have added exactly one layer.
                    pieces = d.Filter.GetLayerInfo(0).Count;
                    EffectDialogTests.Find<Button>(d, b => b.DialogResult == DialogResult.Yes).PerformClick();
                });
                Assert.True(pieces > 0);
                Assert.Equal(layers + pieces, form.doc.lm.nodeCount);
            }
        }

        [Fact]
        public void PuzzleOffersNoLayerExportWhenNoPieceIsScattered()
        {
            using (PuzzleForm form = new PuzzleForm())
            {
                Puzzle filter = new Puzzle();
                filter.info.Bool3 = false;
                form.Init();
                form.Filter = filter;
                form.Image = Picture(200, 150);
                // RefreshFilter is private; the overload taking one bool is picked and called with
                // false, which must settle the Yes button's state without the dialog being shown.
                typeof(PuzzleForm).GetMethod("RefreshFilter", BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] { typeof(bool) }, null).Invoke(form, new object[] { false });
                Assert.False(EffectDialogTests.Find<Button>(form, b => b.DialogResult == DialogResult.Yes).Enabled);
            }
        }

        [Fact]
        public void PuzzleScattersItsPiecesAlsoWithoutShadows()
        {
            Puzzle filter = new Puzzle();
            // With Bool1 cleared, Apply must still fill layer info 0 and set bgImg.
            filter.info.Bool1 = false;
            using (Bitmap src = Picture(200, 150))
                filter.Apply(src);
            Assert.NotEmpty(filter.GetLayerInfo(0));
            Assert.NotNull(filter.bgImg);
        }

        [Fact]
        public void TypographicPortraitPhotoCollageAndThePlanetsSitInEffectsGroups()
        {
            Assert.IsType<TypographicPortrait>(new FilterCollection().GetFilter(EffectType.TypographicPortrait));
            Assert.Equal(EffectType.EffectsTypographic, LP.Parent(EffectType.TypographicPortrait));
            Assert.Equal(EffectType.EffectsCollage, LP.Parent(EffectType.PhotoCollage));
            foreach (EffectType planet in new EffectType[] { EffectType._PLANET, EffectType._PLANET_NO_RING, EffectType._PLANET_RING })
                Assert.Equal(EffectType.EffectsRender, LP.Parent(planet));
        }

        [Fact]
        public void TheWarholDialogGetsTheCurrentPictureFirstThenTheLastOpened()
        {
            using (FormMain form = new FormMain(new string[0]))
            {
                form.OpenFile(Png(Color.Red, 40, 30));
                Document red = form.doc;
                form.OpenFile(Png(Color.Lime, 40, 30));
                Document lime = form.doc;
                form.OpenFile(Png(Color.Blue, 40, 30));
                // Switching back to the first document makes red the current picture; after it the
                // list runs from the last opened, blue, back to lime, and the name at index 2 is
                // lime's file name.
                form.SetDoc(red);
                Bitmap[] images = form.images;
                Assert.Equal(Color.Red.ToArgb(), images[0].GetPixel(0, 0).ToArgb());
                Assert.Equal(Color.Blue.ToArgb(), images[1].GetPixel(0, 0).ToArgb());
                Assert.Equal(Color.Lime.ToArgb(), images[2].GetPixel(0, 0).ToArgb());
                Assert.Equal(Path.GetFileName(lime.Path), form.imageNames[2]);
                // With three pictures open, GetBasicWarhol(0) must return three entries.
                Assert.Equal(3, form.GetBasicWarhol(0).Length);
            }
        }
    }
}
