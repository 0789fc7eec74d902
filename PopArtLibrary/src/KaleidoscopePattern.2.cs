/*
 * Builds a tiled pattern of kaleidoscope images and blends it with the source. Apply shrinks the
 * source by the number of kaleidoscopes per side (Int2), then runs either the single or the double
 * kaleidoscope filter on the small copy. It then stamps that copy in staggered columns across a
 * canvas about the size of the source and hands the canvas to ApplyBrush.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using RenleZa;

namespace PopArtLibrary
{
	public class KaleidoscopePattern : Filter {
		/// <summary>
		/// Both helper filters live as long as this one; Apply rewrites their info fields before
		/// each run, and info.Bool2 picks which one is used.
		/// </summary>
		Kaleidoscope60 kaleidoscope=new Kaleidoscope60();
		KaleidoscopeDouble kaleidoscopeDouble=new KaleidoscopeDouble();
		
		public override void Init()
		{
			effectType=EffectType.KaleidoscopePattern;
			info.Initialize(effectType, false, false, true,
			                new IntParameter[]{
			                	new IntParameter(LanguageItem.SegmentLength, 50, 0, 100, LanguageItem.PC, "%"),
			                	new IntParameter(LanguageItem.NumberOfKaleidoscopes, 2, 1, 50,LanguageItem.TextNumberColumns)},
			                new BoolParameter[]{
			                	new BoolParameter(LanguageItem.InvertKaleidoscopes, false, LanguageItem.TextStartWithTheOppositeKaleidoscope),
			                	new BoolParameter(LanguageItem.DoubleKaleidoscopes, false, LanguageItem.DoubleBorderText)});
		}
		
		public override void RandomValues()
		{
			info.RandomValues(rand);
			info.Int2=Utility.Rand(rand, 1, 10);
		}
		
		public override IFilter Clone()
		{
			return base.Clone(new KaleidoscopePattern());
		}

		public override int GetParamCount()
		{
			return 40;
		}

		/// <summary>
		/// The 40 presets are two runs of 20: index 0–19 gives segment length 5*index without
		/// inversion, and 20–39 gives the same lengths inverted. Example: index 27 gives Int1=35
		/// and Bool1=true; every preset uses three kaleidoscopes per side.
		/// </summary>
		public override void SetParam(int index)
		{
			if(index<20){
				info.Int1=5*index;
				info.Bool1=false;
			}else{
				info.Int1=5*(index-20);
				info.Bool1=true;
			}
			info.Int2=3;
		}

		public override string GetParamName(int language, int index)
		{
			SetParam(index);
			return info.TextInt1Bool1(language, 1, 1);
		}
		
		public KaleidoscopePattern()
		{
			Init();
		}
		
		public override Bitmap Apply(Bitmap srcImg)
		{
			if(info.Bool2){
				kaleidoscopeDouble.info.Int1=info.Int1;
				kaleidoscopeDouble.info.Int2=info.Int1;
				kaleidoscopeDouble.info.Bool1=info.Bool1;
				kaleidoscopeDouble.info.Bool2=false;
				kaleidoscopeDouble.info.Bool3=true;
			}else{
				kaleidoscope.info.Int1=info.Int1;
				kaleidoscope.info.Bool1=info.Bool1;
				kaleidoscope.info.Bool2=false;
				kaleidoscope.info.Bool3=true;
			}
			
			// Each kaleidoscope cell is the source divided by Int2 in both directions, so Int2=3
			// on a 900x600 image gives 300x200 cells.
			int kalhoriz=info.Int2;
			int w=srcImg.Width/kalhoriz;
			int h=srcImg.Height/kalhoriz;
			Resize resize=new Resize(w, h, InterpolationMode.Bicubic);
			Bitmap small=resize.Apply(srcImg);
			
			if(info.Bool2){
				kaleidoscopeDouble.Apply(ref small);
			}else{
				kaleidoscope.Apply(ref small);
			}
			// Tiles are placed on a grid two pixels smaller than the kaleidoscope image, so
			// neighbours overlap by two pixels. The floor of 1 keeps w and h positive for very
			// small images.
			w=Math.Max(1, small.Width-2);
			h=Math.Max(1, small.Height-2);
			
			// Pixels the tiles leave uncovered take the colour found a quarter of the way into the
			// kaleidoscope image.
			Bitmap kalPattern=MyImage.NewImage(srcImg, w*kalhoriz, h*kalhoriz, small.GetPixel(w/4, h/4));
			Graphics g = Graphics.FromImage(kalPattern);
			g.SmoothingMode =	SmoothingMode.None;
			
			int dW, dH, offsetW, offsetH, wMitad;
			dW=w/4;
			dH=h/2;
			offsetW=-w/2;
			offsetH=0;
			wMitad=w/2;
			
			// The loops run to kalhoriz inclusive so that the extra shifted column and row still
			// reach the right and bottom edges. Columns step 1.5*w apart; the second tile in each
			// step sits w/2 to the right of it and half a tile higher. With w=100 and h=80, the
			// first tiles land at x=-25, 125, 275 and y=0, 80; the second at x=50, 200 and y=-40,
			// 40.
			for(int i=0;i<kalhoriz+1;i++){
				for(int j=0;j<kalhoriz+1;j++){
					g.DrawImage(small, i*(w+wMitad)-dW, j*h-offsetH);
					g.DrawImage(small, i*(w+wMitad)-offsetW, j*h-dH);
				}
			}
			
			g.Dispose();
			g=null;
			Utility.DisposeImage(ref small);
			
			return ApplyBrush(srcImg, kalPattern);
		}
	}
}
