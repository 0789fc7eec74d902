/*
 * A maze filter that keeps its settings in info and passes them all to ApplyMaze. RandomValues
 * draws cell sizes, a third size, two flags and one of four colour schemes. SetParam first
 * randomizes, then fixes the sizes and flags, and splits the preset index into a maze type and an
 * artwork.
 */
using RenleZa;
using System.Drawing;

namespace PopArtLibrary
{
    public class MazeGenerator : MazeBase
    {
        public override IFilter Clone()
        {
            return base.Clone(new MazeGenerator());
        }
        public override void RandomValues()
        {
            base.RandomValues();
            // If Next(35) yields 0..34, Int1 falls in 6..40.
            info.Int1 = 6 + rand.Next(35);
            // Values below 75 copy Int1 into Int2, which gives equal sizes. Otherwise Int2 is
            // drawn on its own.
            if (Utility.Rand(rand, 100) < 75)
            {
                info.Int2 = info.Int1;
            }
            else {  
                info.Int2 = 6 + rand.Next(35);
            }
            info.Int3 = 2 + rand.Next(19);

            info.Bool1 = Utility.Rand(rand, 100) < 75;
            info.Bool2 = Utility.Rand(rand, 100) < 75;

            // Above 80 gives light Color2/3 with dark Color4/5, above 60 the reverse, and above 40
            // a five-colour palette. Anything lower leaves the colours from base.RandomValues and
            // sets Color4 and Color5 to half of Color3.
            int szsoort = Utility.Rand(rand, 100);
            if (szsoort > 80)
            {
                info.Color2 = ColorSpace.PMS.GetLightColor(rand);
                info.Color3 = ColorSpace.PMS.GetLightColor(rand);
                info.Color4 = ColorSpace.PMS.GetDarkColor(rand);
                info.Color5 = ColorSpace.PMS.GetDarkColor(rand);
            }
            else if (szsoort > 60)
            {
                info.Color2 = ColorSpace.PMS.GetDarkColor(rand);
                info.Color3 = ColorSpace.PMS.GetDarkColor(rand);
                info.Color4 = ColorSpace.PMS.GetLightColor(rand);
                info.Color5 = ColorSpace.PMS.GetLightColor(rand);
            }
            else if (szsoort > 40)
            {
                Color[] col = ColorSpace.MyPaletteList.RandomPalette(rand, 5);
                // The five palette colours are written into colorPar slots 0 to 4.
                for (int i = 0; i < 5; i++)
                    info.colorPar[i].Value = col[i];
            }
            else
            {
                // For example, Color3 (200,100,50) gives Color4 and Color5 (100,50,25).
                info.Color4 = Color.FromArgb(info.Color3.R / 2, info.Color3.G / 2, info.Color3.B / 2);
                info.Color5 = info.Color4;
            }
            if (Utility.Rand(rand, 100) < 33)
            {
                info.Color2 = info.Color1;
            }
        }
        public override int GetParamCount()
        {
            // With 5 maze types per SetParam, 55 presets give List2 values 0 to 10.
            return 55;
        }
        public override int GetParamMainIndex()
        {
            return 0;
        }
        public override void SetParam(int index)
        {

            // Randomizing first varies the colours per preset, and the fixed sizes and flags below
            // then overwrite the random ones.
            RandomValues();

            info.Int1 = 15;
            info.Int2 = 15;
            info.Int3 = 5;
            info.Bool1 = true;
            info.Bool2 = true;



            int count = 5;

            // For example, index 17 gives maze type 2 and artwork 3.
            info.List1 = index % count; //Maze type
            info.List2 = index / count; //ArtWork
        }
        public override string GetParamName(int language, int index)
        {
            return info.TextList12(language);
        }
        public MazeGenerator()
        {
            this.Init();
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            // Without a language argument, English is used.
            return Apply(srcImg, LanguageType.LANGUAGE_EN);
        }
        public override Bitmap Apply(Bitmap srcImg, LanguageType language)
        {
            return ApplyMaze(srcImg, language, info.Int1, info.Int2, info.Int3, info.Bool1, info.Bool2, info.Bool3,
                info.Color1, info.Color2, info.Color3, info.Color4, info.Color5, info.List1, info.List2);
        }
    }
}
