/*
 * Generates a maze whose layout follows a clip-art shape. When a clip-art list is supplied, Apply
 * draws the selected shape in black on a white image, inset by a 5% margin, and passes that mask
 * instead of the source to ApplyMaze. Without a list, the source image itself feeds the maze. The
 * list arrives through the constructor or the ClipArtItems setter, and both re-clamp the clip-art
 * index parameter to the list's range.
 */
using System.Drawing;
using System.Collections.Generic;

using RenleZa;
using ColorSpace;

namespace PopArtLibrary
{
	public class MazeFromClipArt : MazeBase
	{	
	    /// <summary>
	    /// Null until a list is supplied, and every use checks for null first.
	    /// </summary>
	    List<ClipArtItem> clipArtItems;
		
		public override void Init()
		{
			effectType = EffectType.MazeFromClipArt;

			// Int1 is the maze cell size, Int2 the wall width and Int3 the clip-art index. Color1
			// to Color5 are background, food, path, maze background and Pac-Man background, and
			// List1 picks what is drawn.
			info.Initialize(effectType, 
			                false, 		/* hasOnlineExtraParameters 		*/
			                true, 		/* hasOnlineLongExtraParameters 	*/
			                true,		/* hasFit 							*/
			                new IntParameter(LanguageItem.MazesSize, 20, 5, 200, LanguageItem.Pixels, "px"),
			                new IntParameter(LanguageItem.WallWidth, 5, 1, 100, LanguageItem.WallWidth_Description, "px"),
			                new IntParameter(LanguageItem.ClipArt, 0, 0, int.MaxValue, LanguageItem.ClipArt_Description, ""),
			                null,
			                null,
		                    null,
			                new BoolParameter(LanguageItem.MazesPacManLenghGeenerous, true, LanguageItem.MazesPacManLenghGeenerous_Description),
			                new BoolParameter(LanguageItem.MazesShowPath, true, LanguageItem.MazesShowPath_Description),
			                new BoolParameter(LanguageItem.MazesInvertPath, false, LanguageItem.MazesInvertPath_Description),
			                null, 
			                null,
			                null,
			                new ColorParameter(LanguageItem.Background, Color.White, LanguageItem.EffectBackground), 
			                new ColorParameter(LanguageItem.MazesPacManFood, Color.FromArgb(144, 53, 114), LanguageItem.MazesPacManFood_Description), 
			                new ColorParameter(LanguageItem.MazesPath, Color.FromArgb(207, 106, 136), LanguageItem.MazesPath_Description), 
					        new ColorParameter(LanguageItem.MazesBackground, Color.Black, LanguageItem.MazesBackground_Description), 
			                new ColorParameter(LanguageItem.MazesPacManBackground, Color.FromArgb(208, 208, 208), LanguageItem.MazesPacManBackground_Description), 
			                null, 

                            new ListParameter(LanguageItem.MazesDraw, 0, LanguageItem.RandomPath,
                                    "",
                                    false, 
                                    new LanguageItem[] {
                                        LanguageItem.Nothing,
                                        LanguageItem.Shape,
                                        LanguageItem.Path,
                                        LanguageItem.PathAndShape
                                    }),

			                null,  
			                null
			               );
			
			info.Maximized = true;
			info.ExportAsLayers = true;
		}

		public override IFilter Clone()
		{
			// The clone gets the same list object rather than a copy, since List is a reference
			// type.
			return Clone(new MazeFromClipArt(clipArtItems));
		}
		
		public override void RandomValues()
		{
			base.RandomValues();
			// rand.Next(35) yields 0..34, so the cell size is 6..40 and the wall a third of it;
			// for example, 21 gives 7.
			info.Int1 = 6 + rand.Next(35);
			info.Int2 = info.Int1/3;
			info.Bool1 = Utility.Rand(rand, 100) < 75;
			info.Bool2 = Utility.Rand(rand, 100) < 75;

			// Picks one of four color schemes: light food and path on dark backgrounds, the
			// reverse, a random five-color palette, or backgrounds derived from the path color.
			int x = Utility.Rand(rand, 100);
			if (x > 80)
			{
				info.Color2 = PMS.GetLightColor(rand);
				info.Color3 = PMS.GetLightColor(rand);
				info.Color4 = PMS.GetDarkColor(rand);
				info.Color5 = PMS.GetDarkColor(rand);
			}
			else if (x > 60)
			{
				info.Color2 = PMS.GetDarkColor(rand);
				info.Color3 = PMS.GetDarkColor(rand);
				info.Color4 = PMS.GetLightColor(rand);
				info.Color5 = PMS.GetLightColor(rand);
			}
			else if (x > 40)
			{
				Color[] colors = ColorSpace.MyPaletteList.RandomPalette(rand, 5);
				for (int i = 0; i < 5; i++)
				{
					// The five colorPar entries line up with Color1 to Color5, so the palette
					// replaces every color at once.
					info.colorPar[i].Value = colors[i];
				}
			}
			else
			{
				// Halving each channel gives a darker shade of the path color, so (207, 106, 136)
				// becomes (103, 53, 68).
				info.Color4 = Color.FromArgb(info.Color3.R/2, info.Color3.G/2, info.Color3.B/2);		
				info.Color5 = info.Color4;
			}
			if (Utility.Rand(rand, 100) < 33)
			{
				// Food then matches the background color.
				info.Color2 = info.Color1;
			}
        }

        public MazeFromClipArt(){ Init();}
	    
	    public MazeFromClipArt(List<ClipArtItem> clipArtItems)
	    {
	        Init();
	        ClipArtItems = clipArtItems;
	    }
	    
	    public List<ClipArtItem> ClipArtItems {set
	            {
	                clipArtItems = value;
	                ClampClipArtIndex();
	            }}

		public override int GetParamCount()			{ return 40;}
		public override int GetParamMainIndex()		{ return 0;}

		public override void SetParam(int index) 	
		{
			// Starts from random colors, then pins size, wall and both flags, so presets differ
			// only in List1. List1 cycles through Nothing, Shape, Path and PathAndShape.
			RandomValues();
			info.Int1 = 9;
			info.Int2 = 3;
			info.Bool1 = true;
			info.Bool2 = true;
			info.List1 = index%4;
		}

		public override string GetParamName(int language, int index) 
		{
	        // Names the current List1 value without applying the preset for index first.
	        return info.TextList1(language);
		}


		public void ClampClipArtIndex()
		{
		    if (clipArtItems != null)
		    {
	            info.intPar[2].Minimum = 0;
		        // With Maximum set to Count - 1, the self-assignment below stores Int3 again under
		        // the new bounds.
		        info.intPar[2].Maximum = clipArtItems.Count - 1;
                info.Int3 = info.Int3;
		    }
		}

        public override Bitmap Apply(Bitmap srcImg)
		{
            return Apply(srcImg, LanguageType.English);
        }

        public override Bitmap Apply(Bitmap srcImg, LanguageType language)
		{
            Bitmap tmpImg = srcImg;
            if (clipArtItems != null)
            {
                // Re-clamps before indexing, because the list object may have changed length since
                // it was assigned.
                ClampClipArtIndex();
                tmpImg = MyImage.NewImage(srcImg, Color.White);
                Graphics g = Graphics.FromImage(tmpImg);
                // The shape rectangle starts at 1/20 of each side and spans 9/10 of it: an 800x600
                // image places it at (40, 30) with size 720x540.
                using (System.Drawing.Drawing2D.GraphicsPath gp =
                      ShapeProvider.GetGraphicsPath(clipArtItems[info.Int3].gp,                                         
                                          (tmpImg.Width/20),  
                                          (tmpImg.Height/20), 
                                          (tmpImg.Width * 9/ 10),               
                                          (tmpImg.Height * 9/ 10),
                                          0)
                      )
                {
                    g.FillPath(Brushes.Black, gp);
                }
                g.Dispose();
                g = null;
            }

			Bitmap outImg = ApplyMaze(tmpImg,
			                 language,
			                 info.Int1, info.Int1, 
			                 info.Int2, 
			                 info.Bool1, 
			                 info.Bool2,
			                 info.Bool3,
			                 info.Color1, info.Color2, info.Color3, info.Color4, info.Color5,
			                 info.List1 + 1, 
			                 0);                 

		    if (clipArtItems != null)
		    {
                // Only the mask built above is disposed; when no list is set, tmpImg is the
                // caller's srcImg.
                Utility.DisposeImage(ref tmpImg);
		    }
		    
		    return outImg;
		}
	}
}
