/*
 * Builds maze filters that all render through MazeBase.ApplyMaze, each passing its own cell sizes,
 * switches, colours, a style number and a final list value. MazeCell and CurrentMazeCell hold
 * per-cell state for square grids (four walls) or hexagonal grids (six walls), the latter giving a
 * random order in which to try neighbours. MazeFromClipArt first paints a chosen clip-art shape
 * black on white and builds the maze on that mask, while MazeFromShape uses the source image
 * directly. PacMan and TankBattalion fix most colours themselves. Presets come from SetParam,
 * which writes into the shared info object.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Drawing.Imaging;
using System.Drawing;
using RenleZa;
using ColorSpace;

namespace PopArtLibrary
{
    /// <summary>
    /// A cell inside the maze starts unvisited with every wall standing.
    /// </summary>
    public class MazeCell
    {
        public bool visited = false;
        public bool outside = false;
        public bool inside = true;
        public bool[] wall = null;

        /// <summary>
        /// Leaves the field initialisers in place, so wall stays null until something assigns it.
        /// </summary>
        protected MazeCell() { }

        public MazeCell(bool hexagon, bool outsideMaze)
        {
            if (outsideMaze)
                OutSideMaze(hexagon);
            else
            {
                visited = false;
                outside = false;
                inside = true;
                if (hexagon)
                    wall = new bool[] {true, true, true, true, true, true};
                else
                    wall = new bool[] { true, true, true, true };
            }
        }

        /// <summary>
        /// Marks a cell outside the maze as already visited so it is never entered. Its walls are
        /// all false, the default for a new bool array.
        /// </summary>
        public void OutSideMaze(bool hexagon)
        {
            visited = true;
            outside = true;
            inside = false;
            if (hexagon)
                wall = new bool[6];
            else
                wall = new bool[4];
        }
    }

    /// <summary>
    /// Holds a cell position plus a stack of direction indices (0..3 or 0..5) pushed in shuffled
    /// order, so popping yields each direction exactly once in random order.
    /// </summary>
    public class CurrentMazeCell
    {
        public int x = 0;
        public int y = 0;
        public Stack<int> neighbors = new Stack<int>();

        public CurrentMazeCell(int x, int y, bool hexagon, Random rand)
        {
            this.x = x;
            this.y = y;

            int neighborsCount = hexagon ? 6 : 4;
            int[] indexes = new int[neighborsCount];
            for (int i = 0; i < neighborsCount; i++) indexes[i] = i;
            MyMath.Shuffle(indexes, rand);
            for (int i = 0; i < neighborsCount; i++) neighbors.Push(indexes[i]);
        }
    }

    public class MazeFromClipArt : MazeBase
    {
        public override IFilter Clone() { return base.Clone(new MazeFromClipArt(clipArtItems)); }

        public override void RandomValues()
        {
            base.RandomValues();
            // Cell size falls in 6..40, and the second size is a third of it by integer division,
            // e.g. 20 gives 6.
            info.Int1 = 6 + rand.Next(35);
            info.Int2 = info.Int1 / 3;
            info.Bool1 = Utility.Rand(rand, 100) < 75;
            info.Bool2 = Utility.Rand(rand, 100) < 75;

            int rnd = Utility.Rand(rand, 100);
            // Above 80: Color2 and Color3 are light, Color4 and Color5 dark. Above 60: the
            // reverse. Above 40: a five-colour palette fills all slots. Otherwise Color4 and
            // Color5 become Color3 at half value, e.g. (200, 100, 50) becomes (100, 50, 25).
            if (rnd > 80)
            {
                info.Color2 = PMS.GetLightColor(rand);
                info.Color3 = PMS.GetLightColor(rand);
                info.Color4 = PMS.GetDarkColor(rand);
                info.Color5 = PMS.GetDarkColor(rand);
            }
            else if (rnd > 60)
            {
                info.Color2 = PMS.GetDarkColor(rand);
                info.Color3 = PMS.GetDarkColor(rand);
                info.Color4 = PMS.GetLightColor(rand);
                info.Color5 = PMS.GetLightColor(rand);
            }
            else if (rnd > 40)
            {
                Color[] colorList = ColorSpace.MyPaletteList.RandomPalette(rand, 5);
                for (int i = 0; i < 5; i++) info.colorPar[i].Value = colorList[i];
            }
            else
            {
                info.Color4 = Color.FromArgb(info.Color3.R / 2, info.Color3.G / 2, info.Color3.B / 2);
                info.Color5 = info.Color4;
            }

            // Afterwards this may copy Color1 into Color2, overriding the chosen scheme.
            if (Utility.Rand(rand, 100) < 33)
            {
                info.Color2 = info.Color1;    
            }
        }

        public override int GetParamCount() { return 40; }
        public override int GetParamMainIndex() { return 0; }
        public override void SetParam(int index) 
        {
            // Keeps the random colours but fixes the sizes and switches. The 40 presets therefore
            // cycle List1 through 0..3 (index % 4) and otherwise differ only in colour.
            RandomValues();

            info.Int1 = 9;
            info.Int2 = 3;
            info.Bool1 = true;
            info.Bool2 = true;
            info.List1 = index % 4;
        }
        public override string GetParamName(int language, int index) 
        {
            // Reads whatever List1 currently holds, since SetParam is not called here.
            return info.TextList1(language);
        }

        List<ClipArtItem> clipArtItems = null;

        public MazeFromClipArt() { Init(); }
        public MazeFromClipArt(List<ClipArtItem> clipArtItems) 
        { 
            Init(); 
            this.SetClipArtItems(clipArtItems, 0);
        }
        
        /// <summary>
        /// Limits the third int parameter, the clip-art index, to 0..Count-1. Reassigning Int3 to
        /// itself sends the current value through its setter again under the new range. An empty
        /// list gives a maximum of -1.
        /// </summary>
        public void ClampClipArtIndex()
        {
            if (this.clipArtItems != null)
            {
                info.intPar[2].Minimum = 0;
                info.intPar[2].Maximum = this.clipArtItems.Count - 1;
                info.Int3 = info.Int3;
            }
        }

        public override void SetClipArtItems(List<ClipArtItem> clipArtItems, int language)
        {
            this.clipArtItems = clipArtItems;
            this.ClampClipArtIndex();
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            return Apply(srcImg, LanguageType.English);
        }

        public override Bitmap Apply(Bitmap srcImg, LanguageType language)
        {
            Bitmap bmp1 = srcImg;
            if (clipArtItems != null)
            {
                // Re-clamped on every Apply because the list is held by reference and may have
                // changed size.
                ClampClipArtIndex();

                bmp1 = MyImage.NewImage(srcImg, Color.White);
                Graphics g = Graphics.FromImage(bmp1);
                // The shape fills the middle nine-tenths of the image with a one-twentieth margin.
                // The integer divisions run before the float casts, e.g. a 410 px width gives
                // margin 20 and width 369.
                System.Drawing.Drawing2D.GraphicsPath gp = ShapeProvider.GetGraphicsPath(clipArtItems[info.Int3].gp, (float)(bmp1.Width / 20), (float)(bmp1.Height / 20), (float)(bmp1.Width * 9 / 10), (float)(bmp1.Height * 9 / 10), 0);
                g.FillPath(Brushes.Black, gp);
                gp.Dispose(); gp = null;
                g.Dispose(); g = null;
            }

            // Int1 serves as both cell sizes, and List1 is shifted by one, so values 0..3 become
            // styles 1..4.
            Bitmap bmp2 = ApplyMaze(bmp1, language, info.Int1, info.Int1, info.Int2, info.Bool1, info.Bool2, info.Bool3, info.Color1, info.Color2, info.Color3, info.Color4, info.Color5, info.List1 + 1, 0);
            // Only the mask built above is disposed. Without a clip-art list, bmp1 is the caller's
            // own source image.
            if (clipArtItems != null)
                Utility.DisposeImage(ref bmp1);
            return bmp2;
        }
    }

    public class MazeFromShape : MazeBase
    {
        public override IFilter Clone() { return base.Clone(new MazeFromShape()); }

        public override void RandomValues()
        {
            base.RandomValues();
            // Uses the same random scheme as MazeFromClipArt.RandomValues.
            info.Int1 = 6 + rand.Next(35);
            info.Int2 = info.Int1 / 3;
            info.Bool1 = Utility.Rand(rand, 100) < 75;
            info.Bool2 = Utility.Rand(rand, 100) < 75;

            int rnd = Utility.Rand(rand, 100);
            if (rnd > 80)
            {
                info.Color2 = PMS.GetLightColor(rand);
                info.Color3 = PMS.GetLightColor(rand);
                info.Color4 = PMS.GetDarkColor(rand);
                info.Color5 = PMS.GetDarkColor(rand);
            }
            else if (rnd > 60)
            {
                info.Color2 = PMS.GetDarkColor(rand);
                info.Color3 = PMS.GetDarkColor(rand);
                info.Color4 = PMS.GetLightColor(rand);
                info.Color5 = PMS.GetLightColor(rand);
            }
            else if (rnd > 40)
            {
                Color[] colorList = ColorSpace.MyPaletteList.RandomPalette(rand, 5);
                for (int i = 0; i < 5; i++) info.colorPar[i].Value = colorList[i];
            }
            else
            {
                info.Color4 = Color.FromArgb(info.Color3.R / 2, info.Color3.G / 2, info.Color3.B / 2);
                info.Color5 = info.Color4;
            }

            if (Utility.Rand(rand, 100) < 33)
            {
                info.Color2 = info.Color1;
            }
        }

        public override int GetParamCount() { return 4; }
        public override int GetParamMainIndex() { return 0; }
        public override void SetParam(int index)
        {
            RandomValues();

            info.Int1 = 9;
            info.Int2 = 3;
            info.Bool1 = true;
            info.Bool2 = true;
            // Unlike the clip-art variant, each of the four presets maps its index straight to
            // List1.
            info.List1 = index;
        }
        public override string GetParamName(int language, int index)
        {
            return info.TextList1(language);
        }
        public MazeFromShape() { Init(); }

        public override Bitmap Apply(Bitmap srcImg)
        {
            return Apply(srcImg, LanguageType.English);
        }

        public override Bitmap Apply(Bitmap srcImg, LanguageType language)
        {
            return ApplyMaze(srcImg, language, info.Int1, info.Int1, info.Int2, info.Bool1, info.Bool2, info.Bool3, info.Color1, info.Color2, info.Color3, info.Color4, info.Color5, info.List1 + 1, 0);
        }
    }

    public class PacMan : MazeBase
    {
        public override void Init()
        {
            effectType = EffectType.PacMan;
            // Size defaults to 12 px within 5..200. Wall and path colours default to (33, 33, 222)
            // and white, and the second switch slot is null.
            info.Initialize(effectType, false, true, true, new IntParameter(LanguageItem.MazeSize, 12, 5, 200, LanguageItem.MazeSizeInPixels, "px"),
                new BoolParameter(LanguageItem.RandomizedSize, true, LanguageItem.Detail), (BoolParameter)null, new ColorParameter(LanguageItem.WallColor, Color.FromArgb(33, 33, 222), LanguageItem.Wall), new ColorParameter(LanguageItem.PathColor, Color.FromArgb(255, 255, 255), LanguageItem.Path));
            info.Maximized = true;
            info.ExportAsLayers = true;
        }

        public override IFilter Clone() { return base.Clone(new PacMan()); }

        private MazeGenerator mazeGenerator = new MazeGenerator();

        public PacMan() { Init(); }

        public override void RandomValues() 
        {
            base.RandomValues();
            info.Int1 = 6 + rand.Next(35);
            info.Bool1 = Utility.Rand(rand, 100) < 75;
        }

        public override int GetParamCount() { return 20; }
        public override int GetParamMainIndex() { return 1; }
        public override void SetParam(int index)
        {
            // The 20 presets are maze sizes 5..24 px.
            info.Int1 = 5 + index;
            info.Bool1 = true;
        }
        public override string GetParamName(int language, int index)
        {
            // Applies the preset first, so naming preset i also sets the current size.
            SetParam(index);
            return info.TextInt1(language, 1);
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            return Apply(srcImg, LanguageType.English);
        }

        public override Bitmap Apply(Bitmap srcImg, LanguageType language)
        {
            // The third argument is a fifth of the whole-cell count along the axis with fewer
            // cells, e.g. 600x400 at size 12 gives min(50, 33) / 5 = 6. The first three colours
            // are fixed to black, only the wall and path colours come from the user, and the style
            // is 3.
            return ApplyMaze(srcImg, language, info.Int1, info.Int1, Math.Min(srcImg.Width / info.Int1, srcImg.Height / info.Int1) / 5, info.Bool1, true, false, Color.Black, Color.Black, Color.Black, info.Color1, info.Color2, 3, 0);
        }
    }

    public class TankBattalion : MazeBase
    {
        public override IFilter Clone() { return base.Clone(new TankBattalion()); }

        public override void RandomValues()
        {
            base.RandomValues();
            info.Int1 = 5 + rand.Next(26);
            // Cells are usually square. Otherwise the second size is drawn independently, also in
            // 5..30.
            if (Utility.Rand(rand, 100) < 75)
            {
                info.Int2 = info.Int1;
            }
            else
            {
                info.Int2 = 5 + rand.Next(26);
            }
            info.Bool1 = Utility.Rand(rand, 100) < 75;
        }

        private MazeGenerator mazeGenerator = new MazeGenerator();

        public TankBattalion() { Init(); }

        public override int GetParamCount() { return 22; }
        public override int GetParamMainIndex() { return 0; }
        public override void SetParam(int index)
        {
            // Presets come in pairs: even indexes use size 5 and odd ones size 9, while index / 2
            // gives List1 values 0..10 across the 22 presets.
            int divMore = 2;
            info.Int1 = (index % divMore) == 0 ? 5 : 9;
            info.Int2 = info.Int1;
            info.Bool1 = true;
            info.List1 = index / divMore;
        }
        public override string GetParamName(int language, int index)
        {
            return info.TextList1(language);
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            return Apply(srcImg, LanguageType.English);
        }

        public override Bitmap Apply(Bitmap srcImg, LanguageType language)
        {
            // Int1 and Int2 go in as separate cell sizes, so cells can be non-square. The colours
            // are fixed, the style is 4, and List1 is passed as the last argument rather than as
            // the style.
            return ApplyMaze(srcImg, language, info.Int1, info.Int2, 1, info.Bool1, true ,false, Color.Black, Color.Black, Color.FromArgb(208, 0, 0), Color.Black, Color.FromArgb(255, 255, 0), 4, info.List1);
        }
    }

}
