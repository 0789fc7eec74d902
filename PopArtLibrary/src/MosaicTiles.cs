/*
 * Rebuilds the image as a grid of bevelled square tiles. Apply samples the source at each tile's
 * top-left corner, jitters that colour using Int2 and fills the tile inset by Int3. It then draws
 * three darker outlines and three lighter strokes along the left and bottom edges for a raised
 * look. Color1 starts the fill brush and, when Int3 is non-zero, fills the grout behind the tiles.
 * The presets vary only the tile size.
 */
using System.Drawing;

using RenleZa;

namespace PopArtLibrary
{
    public class MosaicTiles : Filter
    {

        #region Init
        public override void Init()
        {
	    base.effectType = EffectType.ePopArt_MosaicTiles;
            info.Initialize(base.effectType, false, false, true,

                new IntParameter(LanguageItem.lTileSize, 20, 5, 100, LanguageItem.lPixels, "px"),
                new IntParameter(LanguageItem.lRandomize, 0, 0, 100, LanguageItem.lPercent, "%"),
                new IntParameter(LanguageItem.lShift, 0, 0, 200, LanguageItem.lSize, "px"),
                null, null, null, null, null,
                new ColorParameter(LanguageItem.lBackground, Color.LightGray, LanguageItem.lGroutColor),
                null, null, null, null
                );
        }
        #endregion

        #region RandomValues
        public override void RandomValues()
        {
            info.Int1 = Utility.Rand(rand, 5, 96);
            // Half the draws turn colour jitter off; the rest pick a jitter bounded by 256.
            info.Int2 = Utility.Rand(rand, 2) == 0 ? 0 : Utility.Rand(rand, 256);
            // A non-zero inset is chosen only for a draw under 25 of 100.
            info.Int3 = Utility.Rand(rand, 100) < 25 ? Utility.Rand(rand, 5) : 0;

            info.Color1 = ColorSpace.PMS.RandomColor(rand, false);
        }
        #endregion

        #region Clone
        public override IFilter Clone()
        {
            return Clone(new MosaicTiles());
        }
        #endregion

        #region GetParamCount
        public override int GetParamCount()
        {
            return 20;
        }
        #endregion

        #region SetParam
        public override void SetParam(int index)
        {
		    // Presets give tile sizes 5 to 24 with jitter 20 and no inset.
		    info.Int1 = 5 + index; 
		    info.Int2 = 20;
		    info.Int3 = 0; 
        }
        #endregion

        #region GetParamName
        public override string GetParamName(int language, int index)
        {
		    SetParam(index);
		    return info.TextInt12(language);
        }
        #endregion

        public MosaicTiles()
        {
            Init();
        }

        #region Apply
        public override System.Drawing.Bitmap Apply(System.Drawing.Bitmap srcImg)
        {
            int width = srcImg.Width;
            int height = srcImg.Height;

            Bitmap dstImg = MyImage.NewImage(srcImg);
            
            int s = info.Int1;
            int w = s;
            int h = w;

            // Whole tiles per axis. The loops below run to k and l inclusive, so a partly covered
            // last column and row still get a tile; for example, width 105 with s 20 gives k 5 and
            // six columns.
            int k = width / w;
            int l = height / h;
            
            Graphics gr = Graphics.FromImage(dstImg);
            gr.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
            
            // The background is painted only when tiles are inset.
            if(info.Int3 != 0)
                gr.Clear(info.Color1);

            SolidBrush brush = new SolidBrush(info.Color1);
            Pen pen = new Pen(Color.Black, 1);
            int width2, height2;

            int d = 10;
            int t = info.Int3;
            // This local shadows the random generator field, so the draws below use this.rand
            // explicitly.
            int rand = info.Int2;

			for (int i = 0; i < k + 1; i++) 
				for (int j = 0; j < l + 1; j++) 
				{
					Color color = Utility.GetPixel(srcImg, i * w, j * h);

					// Nearly transparent sample points leave their tile empty.
					if (color.A < 16) continue;
					
					// Each channel drops by Int2 and then gains a fresh draw bounded by 2*Int2+1,
					// so the three channels are jittered independently.
					brush.Color = Color.FromArgb(Utility.ClampToByte(color.R - rand + Utility.Rand(this.rand, 2 * rand + 1)), 
						Utility.ClampToByte(color.G - rand + Utility.Rand(this.rand, 2 * rand + 1)), 
						Utility.ClampToByte(color.B - rand + Utility.Rand(this.rand, 2 * rand + 1)));
					
					// Besides the inset, the tile is one pixel short of the cell; s 20 and t 0
					// give 19, leaving a one-pixel gap to the next tile.
					width2 = s - t - 1;
					height2 = s - t - 1;

					gr.FillRectangle (brush, i * w + t, j * h + t, width2, height2);
					
					// Three nested outlines, each one pixel further in, darken the fill colour by
					// 30, 20 and 10.
					pen.Color = Color.FromArgb(Utility.ClampToByte(brush.Color.R - 3 * d), Utility.ClampToByte(brush.Color.G - 3 * d), Utility.ClampToByte(brush.Color.B - 3 * d));
					gr.DrawRectangle (pen, i * w + t, j * h + t, width2, height2);
					
					pen.Color = Color.FromArgb(Utility.ClampToByte(brush.Color.R - 2 * d), Utility.ClampToByte(brush.Color.G - 2 * d), Utility.ClampToByte(brush.Color.B - 2 * d));
					gr.DrawRectangle (pen, i * w + t + 1, j * h + t + 1, width2 - 2, height2 - 2);
					
					pen.Color = Color.FromArgb(Utility.ClampToByte(brush.Color.R - 1 * d), Utility.ClampToByte(brush.Color.G - 1 * d), Utility.ClampToByte(brush.Color.B - 1 * d));
					gr.DrawRectangle (pen, i * w + t + 2, j * h + t + 2, width2 - 4, height2 - 4);
						
					// The left and bottom edges are then redrawn lighter by 30, 20 and 10, again
					// one pixel further in each time.
					pen.Color = Color.FromArgb(Utility.ClampToByte(brush.Color.R + 3 * d), Utility.ClampToByte(brush.Color.G + 3 * d), Utility.ClampToByte(brush.Color.B + 3 * d));
					gr.DrawLine (pen, i * w + t, j * h + t, i * w + t, j * h + t + height2);
					gr.DrawLine (pen, i * w + t, j * h + t + height2, i * w + t + width2, j * h + t + height2);

					pen.Color = Color.FromArgb(Utility.ClampToByte(brush.Color.R + 2 * d), Utility.ClampToByte(brush.Color.G + 2 * d), Utility.ClampToByte(brush.Color.B + 2 * d));
					gr.DrawLine (pen, i * w + t + 1, j * h + t + 1, i * w + t + 1, j * h + t + height2 - 1);
					gr.DrawLine (pen, i * w + t + 1, j * h + t + height2 - 1, i * w + t + width2 - 1, j * h + t + height2 - 1);

                    pen.Color = Color.FromArgb(Utility.ClampToByte(brush.Color.R + 1 * d), Utility.ClampToByte(brush.Color.G + 1 * d), Utility.ClampToByte(brush.Color.B + 1 * d));
					gr.DrawLine (pen, i * w + t + 2, j * h + t + 2, i * w + t + 2, j * h + t + height2 - 2);
					gr.DrawLine (pen, i * w + t + 2, j * h + t + height2 - 2, i * w + t + width2 - 2, j * h + t + height2 - 2);
                }
			
			gr.Dispose();
            gr = null;
			brush.Dispose();
            brush = null;
			pen.Dispose();
            pen = null;

            return ApplyBrush(srcImg, dstImg);
        }
        #endregion
    }
}
