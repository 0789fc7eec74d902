/*
 * Builds every kind a dialog opens and every browser entry through one FilterCollection and checks
 * that each filter's Apply returns an image. It then checks that kinds sharing a class get
 * separate instances that report their own kind. Failures are gathered into a list, so one run
 * names every broken effect instead of stopping at the first.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using RenleZa;
using Xunit;

namespace Velnefen.Tests
{
    /// <summary>
    /// The effects PreviewHandler opens a dialog for and the effect browser's
    /// entries that a class implements are built by PopArtLibrary.FilterCollection. Pow, Tada,
    /// Confetti, CustomFilter, LinearGradient, ClipArtMosaic and Expression have no class.
    /// </summary>
    public class FilterCollectionTests
    {
        /// <summary>
        /// Flags is in both this list and browserEffects, so it is built and applied twice.
        /// </summary>
        private static readonly EffectType[] dialogEffects = {
            EffectType.AsciiArt, EffectType.BasicEffect, EffectType.NeonGlow2, EffectType.Curves, EffectType.Levels, EffectType.Flags,
            EffectType.PictureFrame, EffectType.GalleryWrap, EffectType.GridLines, EffectType.TomSlaughtersLetterArt, EffectType.JazzLandscape,
            EffectType.ManhattanMuralArt, EffectType.TestPatternArt, EffectType.TimelessArt, EffectType.Relief3, EffectType.Relief,
            EffectType.Lichtenstein, EffectType.MazeFromClipArt, EffectType.MCEscher, EffectType.MCGradient, EffectType.MCShape, EffectType.Shape,
            EffectType.ShapeSquares, EffectType.Triangles, EffectType.Tiles3, EffectType.Layers, EffectType.Texture,
            EffectType.Watermark, EffectType.OilPainting, EffectType.PopArtGalatea, EffectType.GrammyArt, EffectType.GrammyArtSuperRemix,
            EffectType.GrammyArtFilter, EffectType.GrammyArtRemix, EffectType.TypographyMosaic, EffectType.Puzzle, EffectType.PolaroidMirror90,
            EffectType.Polaroid90Rotated, EffectType.PolaroidMirror180, EffectType.Polaroid, EffectType.PolaroidRotated, EffectType.PolaroidMirror270,
            EffectType.Polaroid90, EffectType.Vectorize, EffectType.VectorPopArt };

        /// <summary>
        /// Browser entries that a class implements, applied with their default options.
        /// </summary>
        private static readonly EffectType[] browserEffects = {
            EffectType.GaussianBlur, EffectType.MotionBlur, EffectType.BrightnessContrast, EffectType.Flags, EffectType.Maze, EffectType.StainedGlass,
            EffectType.Polaroid1, EffectType.Polaroid2, EffectType.Polaroid3, EffectType.Mirror, EffectType.Despeckle, EffectType.Sharpen,
            EffectType.UnsharpMask, EffectType.Grayscale, EffectType.Median, EffectType.WhiskyBrandt, EffectType.WhisBlkWlkYngOld,
            EffectType.WhisBlkWalkerDark, EffectType.WhisBlkWalkDayNght, EffectType.WhisBlkWalkerOld, EffectType.WhisBlkWalkersDay };

        [Fact]
        public void EveryDialogAndBrowserEffectGivesAFilterWhoseApplyReturnsAnImage()
        {
            PopArtLibrary.FilterCollection filterCollection = new PopArtLibrary.FilterCollection();
            List<string> failed = new List<string>();
            List<EffectType> effects = new List<EffectType>(dialogEffects);
            effects.AddRange(browserEffects);
            foreach (EffectType effectType in effects)
            {
                // Any exception is caught and recorded with its type and message, so one faulty
                // kind does not stop the rest from being checked.
                try
                {
                    IFilter filter = filterCollection.GetFilter(effectType);
                    if (filter == null)
                    {
                        failed.Add(effectType + ": no filter");
                        continue;
                    }
                    // Steel blue with an orange ellipse gives each filter two colours and an edge
                    // to work on.
                    using (Bitmap src = new Bitmap(64, 48))
                    {
                        using (Graphics g = Graphics.FromImage(src))
                        {
                            g.Clear(Color.SteelBlue);
                            g.FillEllipse(Brushes.Orange, 10, 5, 40, 30);
                        }
                        // the program's images come through MyImage.FromFile or NewImage, which give them a resolution
                        src.SetResolution(96, 96);
                        if (filter.Apply(src) == null)
                            failed.Add(effectType + ": no image");
                    }
                }
                catch (Exception ex)
                {
                    failed.Add(effectType + ": " + ex.GetType().Name + " " + ex.Message);
                }
            }
            // On failure the assertion shows the whole list, one entry per failing kind.
            Assert.Empty(failed);
        }

        [Theory]
        [InlineData(EffectType.Vectorize, EffectType.VectorPopArt, EffectType.Vectorize_popArt)]
        [InlineData(EffectType.VectorPopArt, EffectType.Vectorize, EffectType.Vectorize)]
        [InlineData(EffectType.Polaroid, EffectType.PolaroidMirror90, EffectType.PolaroidMirror90)]
        [InlineData(EffectType.Triangles, EffectType.Layers, EffectType.Layers)]
        public void AKindOfASharedClassGetsAnInstanceBuiltWithItsOwnKind(EffectType first, EffectType asked, EffectType built)
        {
            PopArtLibrary.FilterCollection filterCollection = new PopArtLibrary.FilterCollection();
            // The first kind is built first on the same collection, so NotSame rules out an
            // instance handed back for both; the first row shows that the reported kind can differ
            // from the one asked, since VectorPopArt after Vectorize reports Vectorize_popArt.
            IFilter other = filterCollection.GetFilter(first);
            IFilter filter = filterCollection.GetFilter(asked);
            Assert.NotSame(other, filter);
            Assert.Equal(built, filter.GetEffectType());
        }
    }
}
