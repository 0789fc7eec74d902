/*
 * Two image filters built on the shared Filter base: one cuts the picture into a grid of strips
 * and redraws them so they look woven, and the other reflects part of the picture across a cut
 * line. Each class declares its parameters in Init, which its constructor calls. Each offers
 * numbered presets through SetParam, which overwrite the shared info values. Each renders on a
 * clone of the input and passes both images to ApplyBrush. The weave filter builds three blurred
 * shadow bitmaps per call with one reused blur instance and disposes them afterwards, while the
 * mirror filter edits the locked pixel buffer in place and may crop the result.
 */
using System;
using System.Drawing;
using RenleZa;

namespace PopArtLibrary
{	
	public class WovenPhoto : Filter, IFilter
	{		
		public override void Init()
		{
			effectType = EffectType.WovenPhotoFilter;
			// Int1 and Int2 are the column and row counts (2–100), and Int3 is the percent of each
			// grid step kept as picture. Bool1 makes the holes transparent instead of filling them
			// with Color1.
			info.Initialize(effectType, false, false, true,
				new IntParameter(LanguageItem.FilterWovenPhotoGridW, 5, 2, 100, LanguageItem.ValueWidth, ""),
				new IntParameter(LanguageItem.FilterWovenPhotoGridH, 5, 2, 100, LanguageItem.ValueVertical, ""),
				new IntParameter(LanguageItem.FilterWovenPhotoPercent, 66, 5, 100, LanguageItem.ValuePercent, "%"),
				null,
				new BoolParameter(LanguageItem.LabelShadow, false, LanguageItem.EffectShadow),
				null,
				null,
				null,
				new ColorParameter(LanguageItem.LabelColor, Color.Black, LanguageItem.ParamBackgroundColor),
				null,
				null,
				null,
				null
			);
		}
		
		public override void RandomValues()
		{
			base.RandomValues();
			// Sets a square grid whose coverage falls as the grid gets finer: Int1 = 10 gives a
			// 10×10 grid at 68%.
			info.Int1 = Utility.Rand(rand, 5, 21);
			info.Int2 = info.Int1;			
			info.Int3 = 78-info.Int1;
		}
		
		public override IFilter Clone()
		{			
			return base.Clone(new WovenPhoto());
		}
		
		public override int GetParamCount()
		{
			return 20;
		}
		
		public override int GetParamMainIndex()
		{
			return 4;
		}
		
		public override void SetParam(int index)
		{
			// Preset n gives an (n+2)×(n+2) grid at 80% with black holes, so the 20 presets span 2
			// to 21 and main preset 4 is 6×6.
			info.Int1 = 2 + index;
			info.Int2 = 2 + index;			
			info.Int3 = 80;
			info.Bool1 = false;
			info.Color1 = Color.Black;			
		}
		
		public override string GetParamName(int language, int index)
		{
			// Because SetParam runs first, building a preset label also leaves that preset's
			// values in info.
			SetParam(index);			
			return info.TextInt2(language, 1,2);
		}
		
		/// <summary>
		/// One instance serves every GetShadowBitmap call, and its Int1 is overwritten before each
		/// blur.
		/// </summary>
		GaussianBlur gaussianBlur = new GaussianBlur(40);
		
		public WovenPhoto():base()
		{
			Init();
		}
		
		public override Bitmap Apply(Bitmap srcImg)
		{			
			return Apply(srcImg, LanguageType.Default);
		}

		
		Bitmap GetShadowBitmap(Bitmap srcImg, int w, int h, int d, bool vertical)
		{
			// A d-pixel margin on every side gives the blur room to spread, and the black block is
			// 3 pixels larger than w×h all round. The radius grows with size, e.g. 66×66 gives
			// 20+22=42, capped at 200.
			Bitmap dstImg = MyImage.NewImage(srcImg, w + (2 * d), h + (2 * d));			
			using (Graphics g = Graphics.FromImage(dstImg))
			{
				g.FillRectangle(Brushes.Black, d-3, d-3, w+6, h+6);
			}
			gaussianBlur.info.Int1 = Math.Min(200, 20 + (w+h)/6);
			gaussianBlur.Apply(ref dstImg);
			
			// When vertical is set, the top and bottom margins are cleared so shadow remains only
			// left and right; otherwise the left and right margins are cleared.
			if (vertical)
			{
				MyImage.MakeTransparent(dstImg, new Rectangle(0, 0, dstImg.Width, d));
				MyImage.MakeTransparent(dstImg, new Rectangle(0, dstImg.Height-d, dstImg.Width, d));
			}
			else
			{
				MyImage.MakeTransparent(dstImg, new Rectangle(0, 0, d, dstImg.Height));
				MyImage.MakeTransparent(dstImg, new Rectangle(dstImg.Width-d, 0, d, dstImg.Height));
			}
			return dstImg;
		}
		
		public override Bitmap Apply(Bitmap srcImg, LanguageType language)
		{	
			Bitmap dstImg = (Bitmap)srcImg.Clone();
			
			SolidBrush bgColorBrush = new SolidBrush(info.Color1);			
			bool b1 = info.Bool1;
			int gridCountW = info.Int1 * 2;			
			int gridCountH = info.Int2 * 2;
			
			// The extra pixel in each step lets the cells reach the full width despite integer
			// division, e.g. width 500, Int1 5 and Int3 66 give gridW 101, inside 66 and gap 35.
			int gridW = srcImg.Width / info.Int1 + 1;
			int gridInsideW = Math.Max(1, gridW * info.Int3 / 100);
			int gridOutsideW = gridW - gridInsideW;
			
			int gridH = srcImg.Height / info.Int2 + 1;
			int gridInsideH = Math.Max(1, gridH * info.Int3 / 100);
			int gridOutsideH = gridH - gridInsideH;
			
			int shadowY = 50;
			// Callers draw these at (x-shadowY, y-shadowY) so the blurred block lines up with the
			// cell at (x, y).
			Bitmap gridShadowH = GetShadowBitmap(srcImg, gridInsideW, gridInsideH, shadowY, true);
			Bitmap gridShadowV = GetShadowBitmap(srcImg, gridInsideW, gridInsideH, shadowY, false);
			Bitmap gridShadowH2 = GetShadowBitmap(srcImg, gridInsideW, gridOutsideH, shadowY, true);
			
			
			using (Graphics g = Graphics.FromImage(dstImg))
			{
				// Indices count half-steps: even values start cells and odd values start gaps.
				// Odd-odd positions are holes where no strip passes, and the last hole in a row or
				// column stretches to the image edge.
				for (int i=0; i<gridCountW; i++)
				{
					for (int j=0; j<=gridCountH; j++)
					{
						if (i % 2 == 1 && j % 2 == 1)
						{							
							int x = (i-1) * gridW / 2 + gridInsideW;
							int y = (j-1) * gridH / 2 + gridInsideH;
							int w = (i == gridCountW-1 ? dstImg.Width - x : gridOutsideW);
							int h = (j == gridCountH-1 ? dstImg.Height - y : gridOutsideH);
							if (b1)
								MyImage.MakeTransparent(dstImg, new Rectangle(x, y, w, h));							
							else							
								g.FillRectangle(bgColorBrush, x, y, w, h);							
							
						}
					}
				}
				
				for (int i=0; i<=gridCountW; i++)
				{
					for (int j=0; j<=gridCountH; j++)
					{

						if (i % 2 == 0 && j % 2 == 0)
						{							
							// With k=i/2 and m=j/2, this picks crossings where k+m is odd. There
							// the column strip is drawn with side shadows, and the source is
							// recopied for the cell and the gap pieces above and below it.
							if ((i % 4 == 0 && j % 4 == 2) || (i % 4 == 2 && j % 4 == 0))
							{
								int x = i*gridW/2;							
								int y = j*gridH/2;
								if (j > 0)
									g.DrawImage(gridShadowH2, x-shadowY, y-gridOutsideH-shadowY);
								g.DrawImage(gridShadowH, x-shadowY, y-shadowY);
								g.DrawImage(gridShadowH2, x-shadowY, y+gridInsideH-shadowY);
								
								if (j > 0)
									g.DrawImage(srcImg, new Rectangle(x, y-gridOutsideH, gridInsideW, gridOutsideH),
										x, y-gridOutsideH,
										gridInsideW, gridOutsideH, GraphicsUnit.Pixel);
								g.DrawImage(srcImg, new Rectangle(x, y, gridInsideW, gridInsideH),
										x, y,
										gridInsideW, gridInsideH, GraphicsUnit.Pixel);
								
								// The piece below the crossing is clipped to the right and bottom
								// edges and skipped when the cell already reaches the bottom.
								int w = dstImg.Width - x;
								int h = dstImg.Height - y-gridInsideH;
								if (gridInsideW > 0 && h > 0)
								{
									w = Math.Min(w, gridInsideW);
									h = Math.Min(h, gridOutsideH);
									g.DrawImage(srcImg, new Rectangle(x, y+gridInsideH, w, h),
												x, y+gridInsideH,
												w, h,
												GraphicsUnit.Pixel);									
								}
							}
						}						
					}
				}				
				
				for (int i=0; i<=gridCountW; i++)
				{
					for (int j=0; j<=gridCountH; j++)
					{
						if (i % 2 == 0)
						{
							// The other crossings, where k+m is even, are handled after the
							// previous loop. Each cell is redrawn over any column shadow with a
							// top and bottom shadow, so there the row strip appears uppermost.
							if ((i % 4 == 0 && j % 4 == 0) || (i % 4 == 2 && j % 4 == 2))
							{
								int x = i * gridW/2;
								int y = j * gridH/2;
								
								g.DrawImage(gridShadowV, x-shadowY, y-shadowY);
								
								g.DrawImage(srcImg, new Rectangle(x, y, gridInsideW, gridInsideH),
										x, y,
										gridInsideW, gridInsideH, GraphicsUnit.Pixel);
							}
						}
					}
				}				
				
			}
			bgColorBrush.Dispose();
			bgColorBrush = null;
			
			RenleZa.Utility.DisposeImage(ref gridShadowH);
			RenleZa.Utility.DisposeImage(ref gridShadowH2);
			RenleZa.Utility.DisposeImage(ref gridShadowV);
						
			return ApplyBrush(srcImg, dstImg);
		}
	}
	
	
	
	
    /// <summary>
    /// Reflects the part of the image after a cut line from the part before it; Int1 sets the cut
    /// as a percent of the width, or of the height when Bool1 is set.
    /// </summary>
    public class Mirror : Filter, IFilter
    {
        public override void Init()
        {
            effectType = EffectType.MirrorFilter;
            info.Initialize(effectType, false, false, true,
                 new IntParameter[] { new IntParameter(LanguageItem.LabelOffset, 50, 0, 100, LanguageItem.ValueOffset, "%") }
                , new BoolParameter[] { new BoolParameter(LanguageItem.EffectHorizontal, false, LanguageItem.ValueVertical)
                , new BoolParameter(LanguageItem.LabelShape, true, LanguageItem.ValueReal) }
            );
        }

        public override IFilter Clone()
        {
            return base.Clone(new Mirror());
        }

        public override int GetParamCount()
        {
            return 18;
        }

        public override int GetParamMainIndex()
        {
            return 4;
        }


        public override void SetParam(int index)
        {
            // Presets 0–8 step the cut from 10% to 90% across columns, and presets 9–17 repeat
            // those steps across rows.
            if (index < 9)
            {
                info.Int1 = 10 + 10 * (index);
                info.Bool1 = false;
            }
            else
            {
                info.Int1 = 10 + 10 * (index - 9);
                info.Bool1 = true;
            }
        }


        public override string GetParamName(int language, int index)
        {
            SetParam(index);
            return info.TextInt1Bool1(language, 1, 1);
        }


        public Mirror()
        {
            this.Init();
        }


        public unsafe override Bitmap Apply(Bitmap srcImg)
        {
            Bitmap dstImg = (Bitmap)srcImg.Clone();
            int w = dstImg.Width;
            int h = dstImg.Height;

            // For example, a width of 200 at 30% puts the cut at column 60.
            int mirrorIndex = (info.Bool1 ? h : w) * info.Int1 / 100;

            System.Drawing.Imaging.BitmapData data = Utility.LockBits(dstImg, w, h);
            // Each pixel is treated as four bytes, and offset skips the padding at the end of each
            // row.
            int offset = data.Stride - w * 4;
            byte* scan0 = (byte*)data.Scan0.ToPointer();
            byte* data2 = scan0;
            int I, J;
            if (info.Bool1)
            {
                for (I = 0; I < h; I++)
                {
                    for (J = 0; J < w; J++, data2 += 4)
                    {
                        if (I > mirrorIndex)
                        {
                            int k = mirrorIndex - (I - mirrorIndex);
                            if (k < 0) k = h + k;
                            byte* data3 = scan0 + data.Stride * (k) + 4 * J;
                            data2[2] = data3[2];
                            data2[1] = data3[1];
                            data2[0] = data3[0];
                        }
                    }
                    data2 += offset;
                }
            }
            else
            {
                for (I = 0; I < h; I++)
                {
                    for (J = 0; J < w; J++, data2 += 4)
                    {
                        // Applies the same reflection across columns, wrapping by adding w.
                        if (J > mirrorIndex)
                        {
                            int k = mirrorIndex - (J - mirrorIndex);
                            if (k < 0) k = w + k;
                            byte* data3 = scan0 + data.Stride * (I) + 4 * k;
                            data2[2] = data3[2];
                            data2[1] = data3[1];
                            data2[0] = data3[0];
                        }
                    }
                    data2 += offset;
                }
            }
            Utility.UnlockBits(dstImg, data);

            // With Bool2 off and the cut below 50%, the image is cropped to twice the cut, keeping
            // the original part and its reflection without wrapped pixels, e.g. 200 wide at 30%
            // becomes 120 wide.
            if (!info.Bool2)
            {
                if (info.Int1 < 50)
                {
                    Bitmap dstImg2 = (info.Bool1 ? MyImage.Clone(dstImg, new Rectangle(0, 0, w, 2 * mirrorIndex))
                                : MyImage.Clone(dstImg, new Rectangle(0, 0, 2 * mirrorIndex, h)));
                    Utility.DisposeImage(ref dstImg);
                    dstImg = dstImg2;
                }
            }

            return ApplyBrush(srcImg, dstImg);
        }
    }
}
