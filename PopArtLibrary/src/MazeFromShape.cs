/*
 * Sets up the shared maze generator as a shape-based maze filter. Init declares size, margin, the
 * fill, border and grid flags, five colors and a four-choice tile style. Apply forwards these
 * values to ApplyMaze, while RandomValues and SetParam choose values for random results and
 * presets.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using RenleZa;

namespace PopArtLibrary
{
	public class MazeFromShape : MazeBase
	{
		public override void Init()
		{
			effectType = EffectType.MazeFromShape;
			info.Initialize(effectType, false, true, true,
				new IntParameter(LanguageItem.Size, 20, 5, 200, LanguageItem.ValueIsDefinedAs, "px"),
				new IntParameter(LanguageItem.Margin, 5, 1, 100, LanguageItem.MarginColors, "px"),
				null, null, null, null,
				new BoolParameter(LanguageItem.Fill, true, LanguageItem.EachColorFillsArea),
				new BoolParameter(LanguageItem.Borders, true, LanguageItem.DrawBorders),
				new BoolParameter(LanguageItem.Grid, false, LanguageItem.DrawGrid),
				null, null, null,
				new ColorParameter(LanguageItem.Color5, Color.White, LanguageItem.BackgroundColor),
				new ColorParameter(LanguageItem.PathColor, Color.FromArgb(144, 53, 114), LanguageItem.BackgroundPathColor),
				new ColorParameter(LanguageItem.RidgeColor, Color.FromArgb(207, 106, 136), LanguageItem.BackgroundRidgeColor),
				new ColorParameter(LanguageItem.WallColor, Color.Black, LanguageItem.BorderColor),
				new ColorParameter(LanguageItem.GridColor, Color.FromArgb(208, 208, 208), LanguageItem.GridLineColor),
				null,
				new ListParameter(LanguageItem.Tile, 0, LanguageItem.StyleOptions, "", false,
					new LanguageItem[] { LanguageItem.AutomaticColors, LanguageItem.Squares, LanguageItem.Triangles, LanguageItem.Free }
				),
				null, null
			);
			info.Maximized = true;
			info.ExportAsLayers = true;
		}
		
		public override IFilter Clone()
		{
			return base.Clone(new MazeFromShape());
		}
		
		public override void RandomValues()
		{
			base.RandomValues();
			// rand.Next(35) gives 0..34, so the size falls in 6..40; the margin is a third of it,
			// for example 10 for 30.
			info.Int1 = 6 + rand.Next(35);
			info.Int2 = info.Int1 / 3;
			info.Bool1 = Utility.Rand(rand, 100) < 75;
			info.Bool2 = Utility.Rand(rand, 100) < 75;
			// One draw picks the color scheme: two light then two dark colors, the reverse, a
			// five-color palette written into all five color parameters, or Color4 and Color5 both
			// set to Color3 at half brightness, so (200, 100, 50) becomes (100, 50, 25).
			int op = Utility.Rand(rand, 100);
			if (op > 80)
			{
				info.Color2 = ColorSpace.PMS.GetLightColor(rand);
				info.Color3 = ColorSpace.PMS.GetLightColor(rand);
				info.Color4 = ColorSpace.PMS.GetDarkColor(rand);
				info.Color5 = ColorSpace.PMS.GetDarkColor(rand);
			}
			else if (op > 60)
			{
				info.Color2 = ColorSpace.PMS.GetDarkColor(rand);
				info.Color3 = ColorSpace.PMS.GetDarkColor(rand);
				info.Color4 = ColorSpace.PMS.GetLightColor(rand);
				info.Color5 = ColorSpace.PMS.GetLightColor(rand);
			}
			else if (op > 40)
			{
				Color[] colors = ColorSpace.MyPaletteList.RandomPalette(rand, 5);
				for (int i = 0; i < 5; i++) { info.colorPar[i].Value = colors[i]; }
			}
			else
			{
				info.Color4 = Color.FromArgb(info.Color3.R / 2, info.Color3.G / 2, info.Color3.B / 2);
				info.Color5 = info.Color4;
			}
			// Whatever scheme was picked, Color2 may also be made equal to Color1.
			if (Utility.Rand(rand, 100) < 33) { info.Color2 = info.Color1; }
		}
		
		public override int GetParamCount() { return 4; }
		
		public override int GetParamMainIndex() { return 0; }
		
		public override void SetParam(int index)
		{
			// Presets keep random colors but fix size 9, margin 3, fill and borders, and use the
			// index as the tile style; the 4 presets match the 4 list entries.
			RandomValues();
			info.Int1 = 9;
			info.Int2 = 3;
			info.Bool1 = true;
			info.Bool2 = true;
			info.List1 = index;
		}
		
		public override string GetParamName(int language, int index)
		{
			// The index is not used: the text comes from the current List1, so it names a preset
			// only right after SetParam(index).
			return info.TextList1(language);
		}
		
		public MazeFromShape() { Init(); }
		
		public override Bitmap Apply(Bitmap srcImg)
		{
			return Apply(srcImg, LanguageType.English);
		}
		
		public override Bitmap Apply(Bitmap srcImg, LanguageType language)
		{
			// Int1 is passed for both of the first two size arguments, and List1 is shifted up by
			// one before it reaches ApplyMaze.
			return ApplyMaze(srcImg, language, info.Int1, info.Int1, info.Int2, info.Bool1, info.Bool2, info.Bool3, 
				info.Color1, info.Color2, info.Color3, info.Color4, info.Color5, info.List1 + 1, 0);
		}
	}
}
