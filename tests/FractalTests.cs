/*
 * Exercises FractalLibrary's fractal sets through their own state. It checks escape values read
 * back from indexMap, the colours of whole renders, round trips through .fractal files and
 * FractalSettings, recolouring from a finished index map, and the undo history. Two private paths
 * of FractalLibrary.FormMain are reached by reflection. IndexAt is the shared helper: it relies on
 * Apply filling fractal.indexMap for the pixels it draws.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using FractalLibrary;
using RenleZa;
using Xunit;

namespace Velnefen.Tests
{
    /// <summary>
    /// The fractal sets of FractalLibrary: escape values, rendering, .fractal files, history.
    /// </summary>
    public class FractalTests
    {
        /// <summary>
        /// Escape value of the single pixel of a 1 by 1 view centred on (re, im).
        /// </summary>
        private static double IndexAt(FractalSet fractal, double re, double im)
        {
            fractal.RealCenter = re;
            fractal.ImgCenter = im;
            // At so small a scale the single pixel covers a tiny area, so its value is that of the
            // point itself.
            fractal.Scale = 1e-9;
            // A fresh 1 by 1 map on each call means the value read back belongs to this point, not
            // an earlier one.
            fractal.indexMap = new IndexMap(1, 1);
            using (Bitmap bm = new Bitmap(1, 1))
                fractal.Apply(bm, 0, 1, false, true);
            return fractal.indexMap.indexMap[0, 0];
        }

        [Fact]
        public void MandelbrotPointInsideReachesTheLimitAndOutsideEscapesEarly()
        {
            Mandelbrot mandelbrot = new Mandelbrot();
            // The point -0.1+0.1i lies inside the set, so iteration runs to the limit. For 1+1i,
            // under the usual z² + c from 0, z1 = 1+i and z2 = 1+3i, whose modulus of about 3.16
            // is already past 2.
            Assert.Equal(mandelbrot.Iterations, IndexAt(mandelbrot, -0.1, 0.1));
            Assert.True(IndexAt(mandelbrot, 1.0, 1.0) < 5);
            // After its only pixel has been drawn, the 1 by 1 map counts as complete.
            Assert.True(mandelbrot.mapComplete);
        }

        [Theory]
        [InlineData(FractalType.Julia)]
        [InlineData(FractalType.Newton)]
        public void RenderHasTheAskedSizeAndFollowsTheGradient(FractalType type)
        {
            FractalSet fractal = type == FractalType.Julia ? (FractalSet)new Julia() : new Newton();
            fractal.Scale = 0.03;
            // red to blue: every escaped pixel is a mix of the two, points inside are black
            fractal.linearGradient.Count = 2;
            fractal.linearGradient.SetColor(0, Color.Red);
            fractal.linearGradient.SetColor(1, Color.Blue);
            fractal.linearGradient.GradientType = GradientType.Continuous;
            // CreateColorMap builds the colours the render uses, so it must come after the
            // gradient is set.
            fractal.CreateColorMap();
            HashSet<int> colors = new HashSet<int>();
            using (Bitmap src = new Bitmap(120, 80))
            using (Bitmap bm = fractal.Apply(src))
            {
                Assert.Equal(new Size(120, 80), bm.Size);
                for (int x = 0; x < bm.Width; x++)
                    for (int y = 0; y < bm.Height; y++)
                    {
                        Color c = bm.GetPixel(x, y);
                        Assert.Equal(255, c.A);
                        Assert.Equal(0, c.G);
                        // A mix of red and blue has R + B near 255; for example a halfway pixel is
                        // about 128 + 127. The bound 253 leaves room for rounding.
                        Assert.True((c.R == 0 && c.B == 0) || c.R + c.B >= 253, c.ToString());
                        colors.Add(c.ToArgb());
                    }
            }
            // More than 10 distinct colours shows that the values spread across the gradient
            // rather than landing on its two ends.
            Assert.True(colors.Count > 10);
        }

        [Fact]
        public void FractalFileSavedAndOpenedGivesTheSameView()
        {
            Julia julia = new Julia();
            julia.RealCenter = 0.125;
            julia.ImgCenter = -0.25;
            julia.Scale = 0.001;
            julia.Iterations = 300;
            julia.Style = FractalColorMode.Hue3D;
            julia.H = 120;
            // A full gradient in its text form, so the file round trip carries a gradient that
            // differs from the default.
            julia.ReadGradient("0,0,160$255,255,255$0,0,160$255,255,255$0,0,160$255,255,255$0,0,160$255,255,255$0,0,160$255,255,255$0,0,160$255,255,255$0,0,160$255,255,255$0,0,160$255,255,255$0,0,160$255,255,255$0,0,160$255,255,255$0$5$0$100$67$0$0.0000$0.2500$0.5000$0.7500$1.0000$0.0000$0.0000$0.0000$0.0000$0.0000$0.0000$0.0000$0.0000$0.0000$0.0000$0.0000$0.0000$0.0000$0.0000$0.0000$False$50$50$100$100$100$100$100$100$100$100$100$100$100$100$100$100$100$100$100$100$100$100$");
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + ".fractal");
            try
            {
                julia.SaveSettings(path, "My place");
                FractalSettings fs = FractalSet.GetSettings(path);
                Assert.Equal("My place", fs.Name);
                Assert.Equal((int)FractalType.Julia, fs.Type);

                Julia opened = new Julia();
                // Mode 0 reads the whole settings; the gradient-only test below uses 2.
                opened.ReadSettings(fs, 0);
                // The gradients are compared through their settings text.
                Assert.Equal(julia.CreateSettings("x").Gradient, opened.CreateSettings("x").Gradient);
                // The two renders agree pixel by pixel only if the view, the iterations, the
                // style, H and the gradient all came through the file.
                using (Bitmap src = new Bitmap(40, 30))
                using (Bitmap a = julia.Apply(src))
                using (Bitmap b = opened.Apply(src))
                    for (int x = 0; x < 40; x++)
                        for (int y = 0; y < 30; y++)
                            Assert.Equal(a.GetPixel(x, y), b.GetPixel(x, y));
            }
            finally
            {
                File.Delete(path);
            }
            // Once the file is gone, GetSettings gives null rather than throwing.
            Assert.Null(FractalSet.GetSettings(path));
        }

        [Fact]
        public void GradientOnlyReadKeepsTheView()
        {
            Mandelbrot source = new Mandelbrot();
            source.RealCenter = 0.3;
            source.linearGradient.SetColor(0, Color.Lime);
            FractalSettings fs = source.CreateSettings("a");
            Mandelbrot target = new Mandelbrot();
            target.ReadSettings(fs, 2);
            // -0.6 is a new Mandelbrot's centre, as the history test also shows. Mode 2 took the
            // gradient and left the view, so the source's 0.3 was not applied.
            Assert.Equal(-0.6, target.RealCenter);
            Assert.Equal(fs.Gradient, target.CreateSettings("a").Gradient);
        }

        [Fact]
        public void RecolourFromTheIndexMapMatchesAFreshDraw()
        {
            Mandelbrot mandelbrot = new Mandelbrot();
            mandelbrot.Style = FractalColorMode.Gradient3D;
            mandelbrot.indexMap = new IndexMap(50, 40);
            using (Bitmap drawn = new Bitmap(50, 40))
            using (Bitmap recoloured = new Bitmap(50, 40))
            {
                // drawn in strips, as the form's timer does
                for (int left = 0; left < 50; left += 7)
                    mandelbrot.Apply(drawn, left, 7, false, true);
                Assert.True(mandelbrot.mapComplete);
                mandelbrot.RealCenter = 5;   // a recolour must not compute the view anew
                // True, false recolours the whole width from the stored map.
                mandelbrot.Apply(recoloured, 0, 50, true, false);
                for (int x = 0; x < 50; x++)
                    for (int y = 0; y < 40; y++)
                        Assert.Equal(drawn.GetPixel(x, y), recoloured.GetPixel(x, y));
            }
        }

        [Fact]
        public void UndoGoesBackAndANewStepDropsRedo()
        {
            Mandelbrot mandelbrot = new Mandelbrot();
            Bitmap first = new Bitmap(4, 4);
            mandelbrot.UpdateHistory(first);
            mandelbrot.Zoom(0, 0, 2, 2);
            Assert.Null(mandelbrot.Back(-1));   // no view drawn yet: zoom does nothing, nothing before step 0
            mandelbrot.indexMap = new IndexMap(100, 100);
            using (Bitmap view = new Bitmap(100, 100))
                mandelbrot.Apply(view, 0, 100, false, true);
            // The asserts fit corners (50,50) to (100,100). The box's centre, 75, lies 25 pixels
            // right of the view's centre, 50, so RealCenter moves by 25 × 0.005 to -0.475. A box
            // half the view's width halves the scale from 0.005 to 0.0025.
            mandelbrot.Zoom(50, 50, 100, 100);
            Assert.Equal(-0.6 + 25 * 0.005, mandelbrot.RealCenter, 9);
            Assert.Equal(0.0025, mandelbrot.Scale, 9);
            mandelbrot.UpdateHistory(new Bitmap(5, 5));

            // Back(-1) returns the previous step's bitmap, the 4x4 one, and restores that step's
            // view.
            Bitmap back = mandelbrot.Back(-1);
            Assert.Equal(new Size(4, 4), back.Size);
            Assert.Equal(-0.6, mandelbrot.RealCenter);
            Assert.Equal(0.005, mandelbrot.Scale);
            // Going back keeps the later step, so it can still be redone.
            Assert.NotNull(mandelbrot.history[1]);

            // A new step after an undo takes index 1, and nothing is left after it, so Back(1) has
            // nothing to redo.
            mandelbrot.UpdateHistory(new Bitmap(6, 6));
            Assert.Equal(1, mandelbrot.hisIndex);
            Assert.Null(mandelbrot.history[2]);
            Assert.Null(mandelbrot.Back(1));
        }

        [Fact]
        public void AFavouriteIsAddedAndFoundAgain()
        {
            string name = "Favourite " + Guid.NewGuid().ToString("N");
            double realCenter, scale;
            using (FractalLibrary.FormMain form = new FractalLibrary.FormMain(new string[0]))
            {
                // the name dialog answers OK with the new name, as the user does
                FractalNameForm nameForm = new FractalNameForm();
                // Setting DialogResult in Shown closes the dialog, which would otherwise wait for
                // the user.
                nameForm.Shown += delegate { nameForm.FractalName = name; nameForm.DialogResult = DialogResult.OK; };
                // The dialog is put into the form's private field, so AddToFavorites uses it.
                typeof(FractalLibrary.FormMain).GetField("fractalNameForm", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, nameForm);
                realCenter = form.Filter.RealCenter;
                scale = form.Filter.Scale;
                typeof(FractalLibrary.FormMain).GetMethod("AddToFavorites", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, null);
            }
            // A second form reads the favourites anew, so the match shows the favourite was stored
            // outside the first form.
            using (FractalLibrary.FormMain form = new FractalLibrary.FormMain(new string[0]))
            {
                Favorite favorite = form.favorites.Find(delegate(Favorite f) { return f.settings.Name == name; });
                Assert.NotNull(favorite);
                // The file is deleted before the value checks, so a failing comparison still
                // leaves no favourite behind.
                File.Delete(favorite.path);
                Assert.Equal(realCenter, favorite.settings.RealCenter);
                Assert.Equal(scale, favorite.settings.Scale);
            }
        }

        [Fact]
        public void TheNewtonAShownInItsListIsReadBackUnchanged()
        {
            using (FractalLibrary.FormMain form = new FractalLibrary.FormMain(new string[0]))
            {
                form.Filter.A = 0.95;
                // The two private methods move the parameters between the filter and the form's
                // list, in this order. A must come back as 0.95 to within 9 decimals.
                typeof(FractalLibrary.FormMain).GetMethod("GetFractalParams", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, null);
                typeof(FractalLibrary.FormMain).GetMethod("SetFractalParams", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, null);
                Assert.Equal(0.95, form.Filter.A, 9);
            }
        }
    }
}
