/*
 * Tests PopArtLibrary and CollageMaker classes on small bitmaps made by Solid and New. Output
 * pixels are read with GetPixel and compared with Same. Where possible, expected positions come
 * from the same API the code under test uses, such as template rectangles and scheme colours. The
 * maze test checks connectivity with a union-find over the cells, and the Escher test chains the
 * read index from one record to the next.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using CollageMaker;
using PopArtLibrary;
using RenleZa;
using Xunit;

namespace Velnefen.Tests
{
    /// <summary>The pop-art library's own classes: mazes, transitions, Warhol panels, collages, Escher data, content-aware fill.</summary>
    public class PopArtTests
    {
        /// <summary>
        /// Fills a 96 dpi bitmap from New with one colour; the Graphics object is disposed before
        /// the bitmap is returned.
        /// </summary>
        static Bitmap Solid(Color color, int w, int h)
        {
            Bitmap bm = New(w, h);
            using (Graphics g = Graphics.FromImage(bm)) g.Clear(color);
            return bm;
        }

        /// <summary>With a resolution, as images read from files have (Mono leaves a new bitmap's at 0).</summary>
        static Bitmap New(int w, int h)
        {
            Bitmap bm = new Bitmap(w, h, PixelFormat.Format32bppArgb);
            bm.SetResolution(96, 96);
            return bm;
        }

        static bool Same(Color a, Color b)
        {
            // Compares packed ARGB values only, so Color.Red and FromArgb(255, 255, 0, 0) count as
            // the same colour.
            return a.ToArgb() == b.ToArgb();
        }

        [Fact]
        public void MazeGeneratorMazeIsPerfect()
        {
            // 200 x 200 at 20 px cells gives 10 x 10 cells; a perfect maze opens exactly 99 inner walls
            // and every cell is reachable through them.
            MazeGenerator maze = new MazeGenerator();
            maze.info.Int1 = 20; maze.info.Int2 = 20; maze.info.Int3 = 2;
            maze.info.Bool2 = true; maze.info.Bool3 = false; maze.info.List1 = 1;
            // Color4 is black, and black is the colour the wall probe below looks for.
            maze.info.Color4 = Color.Black; maze.info.Color5 = Color.White;
            using (Bitmap src = Solid(Color.Gray, 200, 200))
            using (Bitmap bm = maze.Apply(src))
            {
                // A boundary counts as closed if the probe pixel, its left neighbour or its upper
                // neighbour is black. This way a wall line a pixel off still counts as a wall.
                Func<int, int, bool> wall = (x, y) => Same(bm.GetPixel(x, y), Color.Black) || Same(bm.GetPixel(x - 1, y), Color.Black) || Same(bm.GetPixel(x, y - 1), Color.Black);
                int n = 10, openings = 0;
                // This is a union-find over cell indices cy * n + cx, where each cell starts as
                // its own root.
                int[] parent = new int[n * n];
                for (int i = 0; i < parent.Length; i++) parent[i] = i;
                Func<int, int> find = null;
                // The lambda is declared as null first so it can call itself; each lookup
                // re-points visited entries at the root.
                find = i => parent[i] == i ? i : (parent[i] = find(parent[i]));
                for (int cy = 0; cy < n; cy++)
                    for (int cx = 0; cx < n; cx++)
                    {
                        // The probe sits in the middle of the boundary between cell (cx, cy) and
                        // cell (cx + 1, cy); for cx = 0 and cy = 0 that is (20, 10).
                        if (cx + 1 < n && !wall((cx + 1) * 20, cy * 20 + 10)) { openings++; parent[find(cy * n + cx)] = find(cy * n + cx + 1); }
                        // The probe sits on the boundary between cell (cx, cy) and cell (cx, cy +
                        // 1); for cx = 0 and cy = 0 that is (10, 20).
                        if (cy + 1 < n && !wall(cx * 20 + 10, (cy + 1) * 20)) { openings++; parent[find(cy * n + cx)] = find((cy + 1) * n + cx); }
                    }
                // 100 cells joined by exactly 99 openings, and all in one set (checked next), form
                // a tree: no loops and no closed-off cells.
                Assert.Equal(n * n - 1, openings);
                for (int i = 0; i < n * n; i++) Assert.Equal(find(0), find(i));
            }
        }

        [Theory]
        [InlineData(TransitionEffect.FADE)]
        [InlineData(TransitionEffect.SLIDE_LEFT)]
        [InlineData(TransitionEffect.PUSH_RIGHT)]
        [InlineData(TransitionEffect.STRETCH_H)]
        public void TransitionRunsFromFirstToSecondImage(TransitionEffect effect)
        {
            using (Bitmap a = Solid(Color.Red, 40, 30))
            using (Bitmap b = Solid(Color.Blue, 40, 30))
            {
                Transition t = new Transition(effect);
                // Frame 0 of 10 must show only the first image and frame 10 only the second; every
                // third pixel in each direction is sampled.
                using (Bitmap start = t.Apply(a, b, 0, 10))
                using (Bitmap end = t.Apply(a, b, 10, 10))
                    for (int y = 0; y < 30; y += 3)
                        for (int x = 0; x < 40; x += 3)
                        {
                            Assert.True(Same(Color.Red, start.GetPixel(x, y)));
                            Assert.True(Same(Color.Blue, end.GetPixel(x, y)));
                        }
            }
        }

        [Fact]
        public void WizardTransitionNamesAreTheDrawnTransitions()
        {
            // Each pair of enum names must have the same value.
            Assert.Equal(TransitionEffect.LStripes, TransitionEffect.EDGE_RSTRIPE);
            Assert.Equal(TransitionEffect.VLine, TransitionEffect.EDGE_BLINDS);
            Assert.Equal(TransitionEffect.PushBottom, TransitionEffect.PUSH_BOTTOM);
            Assert.Equal(TransitionEffect.VStretch, TransitionEffect.STRETCH_V);
        }

        [Fact]
        public void WarholPanelRecoloursIntoSchemeColours()
        {
            BasicWarhol bw = new BasicWarhol(null, BasicWarhol.FILTER_MARILYN);
            bw.InitCheckboxes(false, true);
            bw.SetParams(1, 1, 0, Color.White, Color.Black, true, false, false, 8, 0, 0, 0, 128, 0, false);
            // These are the colours of scheme 0 for the Marilyn filter, and they are what the
            // panel may contain.
            Color[] scheme = bw.wc[BasicWarhol.FILTER_MARILYN, 0].ToArray();
            using (Bitmap src = New(64, 8))
            {
                // The source is a horizontal ramp from 0 to 252 in steps of 4, the same in every
                // row.
                for (int x = 0; x < 64; x++) for (int y = 0; y < 8; y++) src.SetPixel(x, y, Color.FromArgb(x * 4, x * 4, x * 4));
                using (Bitmap bm = bw.Apply(src))
                {
                    // Every pixel of the middle row must be one of the scheme's colours.
                    for (int x = 0; x < bm.Width; x++)
                        Assert.Contains(bm.GetPixel(x, bm.Height / 2).ToArgb(), Array.ConvertAll(scheme, c => c.ToArgb()));
                    // One pixel in from each edge, the dark end must get the first scheme colour
                    // and the bright end the last.
                    Assert.True(Same(scheme[0], bm.GetPixel(1, bm.Height / 2)));
                    Assert.True(Same(scheme[scheme.Length - 1], bm.GetPixel(bm.Width - 2, bm.Height / 2)));
                }
            }
        }

        [Fact]
        public void WarholGridUsesCheckedSchemesInTurn()
        {
            BasicWarhol bw = new BasicWarhol(null, BasicWarhol.FILTER_CHE);
            bw.InitCheckboxes(false, false);
            // After InitCheckboxes(false, false), only schemes 2 and 5 are checked.
            bw.Checked(2, true);
            bw.Checked(5, true);
            bw.SetParams(2, 1, 0, Color.White, Color.Black, true, false, false, 8, 0, 0, 0, 128, 0, false);
            using (Bitmap src = Solid(Color.Black, 10, 10))
            using (Bitmap bm = bw.Apply(src))
            {
                // The source is all black, so each of the two 10 px panels must take Colors[0] of
                // its scheme, in the order the schemes are checked.
                Assert.True(Same(bw.wc[BasicWarhol.FILTER_CHE, 2].Colors[0], bm.GetPixel(5, 5)));
                Assert.True(Same(bw.wc[BasicWarhol.FILTER_CHE, 5].Colors[0], bm.GetPixel(15, 5)));
            }
        }

        [Fact]
        public void CollageTemplatesGivePhotoCountRectanglesInsideTheCanvas()
        {
            Collage collage = new Collage();
            // This runs over every photo count from MIN_PHOTOS to MAX_PHOTOS.
            for (int n = Collage.MIN_PHOTOS; n <= Collage.MAX_PHOTOS; n++)
            {
                collage.PhotoCount = n;
                Assert.True(collage.TemplateCount > 1);
                for (int t = 0; t < collage.TemplateCount; t++)
                {
                    CollageMaker.CollageTemplate template = collage.GetTemplate(t);
                    Assert.Equal(n, template.count);
                    RectangleF canvas = new RectangleF(0, 0, 400, 300);
                    for (int i = 0; i < n; i++)
                    {
                        RectangleF r = template.getRectangle(i, 400, 300, 8);
                        Assert.True(canvas.Contains(r));
                        // Each rectangle is compared with all the earlier ones, so no two of them
                        // overlap.
                        for (int j = 0; j < i; j++) Assert.False(r.IntersectsWith(template.getRectangle(j, 400, 300, 8)));
                    }
                }
            }
        }

        [Fact]
        public void CollagePlacesEachPhotoInItsRectangle()
        {
            CollageControl cc = new CollageControl();
            cc.PhotoCount = 3;
            cc.TemplateIndex = 0;
            cc.Border = 10;
            Color[] colors = { Color.Red, Color.Lime, Color.Blue };
            for (int i = 0; i < 3; i++) cc.AddEffectBitmap(Solid(colors[i], 50, 50), i, true);
            using (Bitmap bm = New(300, 200))
            {
                cc.DrawBitmap(bm);
                CollageMaker.CollageTemplate t = cc.collage.GetTemplate(0);
                for (int i = 0; i < 3; i++)
                {
                    // The expected border is 10 * 300 / 1000, which is 3 in integer arithmetic:
                    // the Border value scaled by the canvas width over 1000.
                    RectangleF r = t.getRectangle(i, 300, 200, 10 * 300 / 1000);
                    Assert.True(Same(colors[i], bm.GetPixel((int)(r.X + r.Width / 2), (int)(r.Y + r.Height / 2))));
                }
                // The corner (0, 0) lies in the border and must stay white.
                Assert.True(Same(Color.White, bm.GetPixel(0, 0)));
            }
        }

        [Fact]
        public void EscherDataOfAllTypesReadsBackInOrder()
        {
            FilterIO io = new FilterIO();
            MCEscherData[] data = new MCEscherData[7];
            string s = "";
            for (int i = 0; i < 7; i++)
            {
                // There is one record for each EscherType from 0 to 6, each with its own eye size
                // and second point.
                data[i] = new MCEscherData((EscherType)i);
                data[i].eyeSize = i + 1.5f;
                data[i].p1[1] = new PointF(i, 2 * i);
                s += data[i].Save(io);
            }
            // The first character is dropped before reading, and Open starts at index 0 of what is
            // left.
            s = s.Substring(1);
            int j = 0;
            for (int i = 0; i < 7; i++)
            {
                MCEscherData d = new MCEscherData((EscherType)i);
                // ClearPoints runs first, so the point arrays must come from the text and end up
                // the same length as the saved ones.
                d.ClearPoints();
                // Open returns the index where the next record starts, and that index is passed to
                // the next call.
                j = d.Open(io, s, j);
                Assert.Equal(i + 1.5f, d.eyeSize);
                Assert.Equal(data[i].p1.Length, d.p1.Length);
                Assert.Equal(new PointF(i, 2 * i), d.p1[1]);
            }
        }

        [Fact]
        public void ContentAwareFillFillsTheHoleFromTheImage()
        {
            using (Bitmap src = Solid(Color.SeaGreen, 40, 40))
            {
                // This cuts a 10 x 10 transparent hole covering x and y from 15 to 24.
                for (int x = 15; x < 25; x++) for (int y = 15; y < 25; y++) src.SetPixel(x, y, Color.Transparent);
                ContentAwareFill fill = new ContentAwareFill();
                fill.Fast = true;
                using (Bitmap bm = fill.Apply(src))
                using (Bitmap shown = Solid(Color.White, 40, 40))
                {
                    // Drawn as a layer is drawn, so the filled pixels must reach the drawing too.
                    using (Graphics g = Graphics.FromImage(shown)) g.DrawImage(bm, 0, 0, 40, 40);
                    for (int x = 15; x < 25; x++) for (int y = 15; y < 25; y++) Assert.True(Same(Color.SeaGreen, shown.GetPixel(x, y)));
                }
            }
        }

        [Fact]
        public void VectorPopArtSettingsKeepTheTilePalettesOfColumn1Row12AndColumn11Row2Apart()
        {
            Vectorize saved = new Vectorize(EffectType.Vectorize_popArt);
            // The two tiles read as the same digits when column and row are written side by side
            // (1, 12 and 11, 2); each must still load back its own colour.
            saved.SetPopArtPalette(1, 12, new Color[] { Color.Red, Color.Red, Color.Red });
            saved.SetPopArtPalette(11, 2, new Color[] { Color.Blue, Color.Blue, Color.Blue });
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            System.Xml.XmlElement data = doc.CreateElement("CustomData");
            doc.AppendChild(data);
            // SetXML with true writes into the element, and the second Vectorize reads the same
            // element back with false.
            saved.SetXML(true, doc, data);
            Vectorize loaded = new Vectorize(EffectType.Vectorize_popArt);
            loaded.SetXML(false, doc, data);
            Assert.Equal(Color.Red.ToArgb(), loaded.GetPopArtPalette(1, 12)[0].ToArgb());
            Assert.Equal(Color.Blue.ToArgb(), loaded.GetPopArtPalette(11, 2)[0].ToArgb());
        }
    }
}
