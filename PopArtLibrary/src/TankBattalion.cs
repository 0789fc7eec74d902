/*
 * Configures a maze effect and hands drawing to the inherited ApplyMaze, passing Int1, Int2, Bool1
 * and List1 together with fixed colours and constants; results are flagged for export as layers.
 */
using System.Drawing;
using RenleZa;

namespace PopArtLibrary
{
    public class TankBattalion : MazeBase
    {
        public override void Init()
        {
            effectType = EffectType.ETANK_BATTALION;

            info.Initialize(effectType, false, true, true, new IntParameter(
                LP.MazeWidth, 20, 5, 200, LP.TilesToolTip), 
                new IntParameter(LP.MazeHeight, 20, 5, 200, LP.Width), 
                new BoolParameter(LP.ZigZag, true, LP.ZigZagPath), 
                null, null, null,
                new ListParameter(LP.MazeType, 7, LP.RandomType, "", false, 
                LP.RandomHV, LP.RandomBranch, LP.RandomRowColumn, LP.RandomFillUp, 
                LP.RandomFillDown, LP.HV, LP.RowColumn, LP.FillUp, LP.FillDown, LP.Branch, LP.Maze));

            //call maximize method => reset dialog position
            info.Maximized = true;

            //export results as layers
            info.ExportAsLayers = true;
        }       

        public override IFilter Clone()
        {
            return base.Clone(new TankBattalion());
        }

        public override void RandomValues()
        {
            base.RandomValues();
            // Sizes land in 5..30. In 75% of cases the maze is square; otherwise Int2 is drawn
            // independently. Bool1 is true 75% of the time.
            info.Int1 = 5 + rand.Next(26);

            if (Utility.Rand(rand, 100) < 75)
                info.Int2 = info.Int1;
            else
                info.Int2 = 5 + rand.Next(26);

            info.Bool1 = Utility.Rand(rand, 100) < 75;
        }

        MazeGenerator mazeGenerator = new MazeGenerator();

        public TankBattalion()
        {
            Init();
        }

        /// <summary>
        /// Returns number of params 
        /// </summary>
        public override int GetParamCount() { return 22; }

        /// <summary>
        /// Return index of main param index (param for recalculation)
        /// </summary>
        public override int GetParamMainIndex() { return 0; }


        /// <summary>
        /// Set param to info
        /// </summary>
        public override void SetParam(int index)
        {
            int siVars = 2;
            // Presets pair each list value with two sizes: even indexes get 5 and odd ones get 9,
            // and List1 = index / 2. So index 7 gives 9x9 with List1 3, and the 22 presets cover
            // all 11 list entries.
            info.Int1 = (index % 2 == 0) ? 5 : 9;
            info.Int2 = info.Int1;
            info.Bool1 = true;
            info.List1 = index / siVars;
        }

        /// <summary>
        /// Return param name
        /// </summary>
        public override string GetParamName(int language, int index)
        {
            // The label comes from the current List1, and index is not read here, so both size
            // variants of a list entry share one name.
            return info.TextList1(language);
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            // A literal 0 converts implicitly to LanguageType, so this call reaches the language
            // overload.
            return Apply(srcImg, 0);
        }

        public override Bitmap Apply(Bitmap srcImg, LanguageType language)
        {
            return ApplyMaze(srcImg, language, info.Int1, info.Int2, 1, info.Bool1, true, false,
                Color.Black, Color.Black, Color.FromArgb(208, 0, 0), Color.Black, Color.FromArgb(255, 255, 0),
                4, info.List1);
        }
    }
}
