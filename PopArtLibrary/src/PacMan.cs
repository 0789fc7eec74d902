/*
 * Configures MazeBase for a Pac-Man look. Apply passes a square maze size and a wall width derived
 * from the image to ApplyMaze. It also passes black for three colors, the food and background
 * colors, and draw mode 3.
 */
using System;
using System.Drawing;

using RenleZa;

namespace PopArtLibrary
{
	public class PacMan : MazeBase
	{	
		public override void Init()
		{
			effectType = EffectType.PacMan;

			info.Initialize(effectType, 
			                false, 		/* hasOnlineExtraParameters 	*/
			                true, 	/* hasOnlineLongExtraParameters 	*/
			                true,		/* hasFit 						*/
			                new IntParameter(LanguageItem.MazesPacManSize, 12, 5, 200, LanguageItem.Unit_Squares, ""),
			                new BoolParameter(LanguageItem.MazesPacManLenghGeenerous, true, LanguageItem.MazesPacManLenghGeenerous_Description),
			                null, 
			                new ColorParameter(LanguageItem.MazesPacManFood, Color.FromArgb(33, 33, 222), LanguageItem.MazesPacManFood_Description), 
			                new ColorParameter(LanguageItem.MazesPacManBackground, Color.FromArgb(255, 255, 255), LanguageItem.MazesPacManBackground_Description)
			               );
			info.Maximized = true;
			info.ExportAsLayers = true;
		}

		public override IFilter Clone()
		{
			return Clone(new PacMan());
		}
		
		public override void RandomValues()
		{
			base.RandomValues();
			// Size is 6..40, since rand.Next(35) yields 0..34.
			info.Int1 = 6 + rand.Next(35);
			info.Bool1 = Utility.Rand(rand, 100) < 75;
		}

		MazeGenerator mazeGenerator = new MazeGenerator();
        
		public PacMan(){ Init(); }

		public override int GetParamCount()			{ return 20;}
		public override int GetParamMainIndex()		{ return 1;}
		public override void SetParam(int index) 	
		{
			// Presets 0..19 map to sizes 5..24.
			info.Int1 = 5 + index;
			info.Bool1 = true;
		}

		public override string GetParamName(int language, int index) 
		{
			SetParam(index);
			return info.TextInt1(language, 1);
		}
        
        public override Bitmap Apply(Bitmap srcImg)
		{
            return Apply(srcImg, LanguageType.English);
        }

        public override Bitmap Apply(Bitmap srcImg, LanguageType language)
		{
			return ApplyMaze(srcImg, language, 
			                 info.Int1, info.Int1,
			                 Math.Min(srcImg.Width/info.Int1, srcImg.Height/info.Int1)/5, 
			                 info.Bool1, 
			                 true, 
			                 false, 
			                 Color.Black, Color.Black, Color.Black, 
			                 info.Color1, info.Color2, 
			                 3, 
			                 0);                 
		}
	}
}
