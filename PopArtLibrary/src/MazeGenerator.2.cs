/*
 * Sets up and drives a random maze effect. Init declares the parameters: maze width and height in
 * cells, path width in pixels, three switches, five colours and two choice lists. RandomValues
 * fills these with random values. SetParam fixes the sizes and picks one of 55 preset
 * combinations. Apply passes the parameters on to ApplyMaze from MazeBase, which draws the image.
 */
using System.Drawing;
using RenleZa;
using System.Drawing.Drawing2D;
using ColorSpace;

namespace PopArtLibrary
{
    public class MazeGenerator : MazeBase
    {
        /// <summary>
        /// 初始化
        /// </summary>
        public override void Init()
        {
            effectType = EffectType.迷宮_隨機迷宮;
            // List1 offers five fill modes and List2 offers eleven line-end patterns; these are
            // the 5 and 11 multiplied in GetParamCount.
            info.Initialize(effectType, false, true, true,
                new IntParameter(LanguageItem.迷宮_寬度, 20, 5, 200, LanguageItem.迷宮_寬度說明, ""),
                new IntParameter(LanguageItem.迷宮_高度, 20, 5, 200, LanguageItem.迷宮_高度說明, ""),
                new IntParameter(LanguageItem.迷宮_路徑寬度, 10, 1, 100, LanguageItem._px, "px"),
                null,
                null,
                null,
                new BoolParameter(LanguageItem.迷宮_隨機相同寬高, true, LanguageItem.迷宮_寬高同長度和同顏色),
                new BoolParameter(LanguageItem.迷宮_最外圍邊界, true, LanguageItem.無方向),
                new BoolParameter(LanguageItem.PopArt_背景透明, false, LanguageItem.PopArt_背景透明說明),
                null,
                null,
                null,
                new ColorParameter(LanguageItem.背景顏色, Color.White, LanguageItem.背景透明_白色),
                new ColorParameter(LanguageItem.迷宮_牆壁顏色, Color.FromArgb(144, 53, 114), LanguageItem.牆壁的顏色拐角處的檢查機制會影響到填滿結果的顏色),
                new ColorParameter(LanguageItem.迷宮_路徑顏色, Color.FromArgb(207, 106, 136), LanguageItem.路徑顏色不一樣可產生離牆壁近的路徑),
                new ColorParameter(LanguageItem.迷宮_起點顏色, Color.Black, LanguageItem.起點顏色),
                new ColorParameter(LanguageItem.迷宮_終點顏色, Color.FromArgb(208, 208, 208), LanguageItem.終點顏色),
                null,
                new ListParameter(LanguageItem.迷宮_填滿動畫, 1, LanguageItem.迷宮_路徑顏色填滿方式, "", false, LanguageItem.填滿開始結束, LanguageItem.填滿圖層, LanguageItem.填滿_逆時針, LanguageItem.填滿_順時針, LanguageItem.填滿_從中心開始),
                new ListParameter(LanguageItem.迷宮_線條末端花樣, 0, LanguageItem.迷宮_線條末端花樣類型, "", false, LanguageItem.迷宮_末端花樣_方塊, LanguageItem.迷宮_末端花樣_三角形, LanguageItem.迷宮_末端花樣_六角形, LanguageItem.迷宮_末端花樣_菱形, LanguageItem.迷宮_末端花樣_八字形, LanguageItem.迷宮_末端花樣_堆疊方塊, LanguageItem.迷宮_末端花樣_堆疊三角形, LanguageItem.迷宮_末端花樣_堆疊六角形, LanguageItem.迷宮_末端花樣_堆疊菱形, LanguageItem.迷宮_末端花樣_堆疊八字形, LanguageItem.迷宮_末端花樣_圓圈),
                null
                );
            //  必定要設為true
            info.Maximized = true;
            info.ExportAsLayers = true;
        }

        public override IFilter Clone()
        {
            return base.Clone(new MazeGenerator());
        }

        /// <summary>
        /// 隨機參數產生
        /// </summary>
        public override void RandomValues()
        {
            // The base randomisation runs first, so the assignments below override whatever it
            // chose for these fields.
            base.RandomValues();

            // Width is 6 plus rand.Next(35), which gives 6 to 40 cells. When the draw is under 75
            // of 100, the height copies the width and the maze is square.
            info.Int1 = 6 + rand.Next(35);
            if (Utility.Rand(rand, 100) < 75)
            {
                info.Int2 = info.Int1;
            }
            else
            {
                info.Int2 = 6 + rand.Next(35);
            }
            // Path width comes out between 2 and 20 px.
            info.Int3 = 2 + rand.Next(19);
            info.Bool1 = (Utility.Rand(rand, 100) < 75);
            info.Bool2 = (Utility.Rand(rand, 100) < 75);

            // One draw picks the colour scheme. Above 80 gives light walls and paths with dark
            // start and end. 61 to 80 gives the reverse. 41 to 60 uses a five-colour palette.
            // Anything lower changes only start and end.
            int t = Utility.Rand(rand, 100);
            if (t > 80)
            {
                info.Color2 = PMS.GetLightColor(rand);
                info.Color3 = PMS.GetLightColor(rand);
                info.Color4 = PMS.GetDarkColor(rand);
                info.Color5 = PMS.GetDarkColor(rand);
            }
            else if (t > 60)
            {
                info.Color2 = PMS.GetDarkColor(rand);
                info.Color3 = PMS.GetDarkColor(rand);
                info.Color4 = PMS.GetLightColor(rand);
                info.Color5 = PMS.GetLightColor(rand);
            }
            else if (t > 40)
            {
                // The palette overwrites the first five colour parameters in order, including
                // background, start and end.
                Color[] cc = MyPaletteList.RandomPalette(rand, 5);
                for (int i = 0; i < 5; i++)
                {
                    info.colorPar[i].Value = cc[i];
                }
            }
            else
            {
                // Start becomes the path colour at half strength, and end matches it. The default
                // path (207, 106, 136) gives (103, 53, 68) for both.
                info.Color4 = Color.FromArgb(info.Color3.R / 2, info.Color3.G / 2, info.Color3.B / 2);
                info.Color5 = info.Color4;
            }

            // On a draw under 33 of 100, the walls take the background colour and blend into it.
            if (Utility.Rand(rand, 100) < 33)
            {
                info.Color2 = info.Color1;
            }
        }

        public override int GetParamCount()
        {
            // Five fill modes times eleven end patterns gives 55 presets; SetParam decodes an
            // index back into that pair.
            return 1 * 5 * 11;
        }

        public override int GetParamMainIndex()
        {
            return 0;
        }

        public override void SetParam(int index)
        {
            // RandomValues gives each preset fresh random colours, and the fixed sizes and
            // switches below then replace its random ones. The index splits into List1 = index % 5
            // and List2 = index / 5, so index 23 gives fill mode 3 with end pattern 4.
            RandomValues();
            info.Int1 = 15;
            info.Int2 = 15;
            info.Int3 = 5;
            info.Bool1 = true;
            info.Bool2 = true;
            int levelColor = 5;
            info.List1 = index % levelColor;
            info.List2 = index / levelColor;
        }

        public override string GetParamName(int language, int index)
        {
            return info.TextList12(language);
        }

        public MazeGenerator()
        {
            Init();
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            return Apply(srcImg, LanguageType.NULL);
        }

        /// <summary>
        /// Passes each stored parameter into ApplyMaze's argument list, along with the language
        /// value.
        /// </summary>
        public override Bitmap Apply(Bitmap srcImg, LanguageType language)
        {
            return ApplyMaze(srcImg, language,
                info.Int1, info.Int2, info.Int3,
                info.Bool1, info.Bool2, info.Bool3,
                info.Color1, info.Color2, info.Color3, info.Color4, info.Color5,
                info.List1, info.List2);
        }
    }

 
}
