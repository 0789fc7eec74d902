/*
 * Draws a meander (Greek key) band from a small binary tile and blends the result with the source
 * image. Int2 picks one of six square tiles, Int1 sets how many tiles run across, and the flags
 * can stagger rows, add mirrored gaps or turn the band into a frame. For a frame, ApplyMeander
 * first renders one straight band as long as the longer side. It then rotates that band onto all
 * four edges and scales the source into the middle. DoubleBorder runs ApplyMeander twice, wrapping
 * the first frame in a second one that uses the other two colours.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using RenleZa;

namespace PopArtLibrary
{
	/// <summary>
	/// Holds a square grid of tile cells, indexed [column, row].
	/// </summary>
	public class SquareTile
	{
		public int[,] tiles;
		public int size=4;
		
		/// <summary>
		/// index must hold exactly size*size digits, read row by row: character i+j*size goes to
		/// column i, row j. Any other length leaves every cell 0, and a non-digit character makes
		/// int.Parse throw.
		/// </summary>
		public SquareTile(int size, string index)
		{
			this.size=size;
			tiles=new int[size, size];
			if(index.Length==size*size)
			{
				for(int j=0;j<size;j++)
				{
					for(int i=0;i<size;i++)
					{
						tiles[i, j]=int.Parse(index.Substring(i+j*size, 1));
					}
				}
			}
		}
	}
	
	public class Meander : Filter
	{
		private const int TURN_COUNT=6;
		/// <summary>
		/// The six tiles are filled by Init with sizes 4, 6, 8, 10, 12 and 14, and info.Int2
		/// indexes them directly.
		/// </summary>
		SquareTile[] square=new SquareTile[TURN_COUNT];
		
		public Meander(EffectType effectType)
		{
			this.effectType=effectType;
			Init();
		}
		
		/// <summary>
		/// True for every MeanderFrame, and for MeanderVariation only when the WithBorder flag
		/// (Bool4) is set.
		/// </summary>
		bool Border{
			get{
				if(effectType==EffectType.MeanderFrame){
					return true;
				}else if(effectType==EffectType.MeanderVariation && info.Bool4){
					return true;
				}
				return false;
			}
		}
		
		/// <summary>
		/// A second outer frame is drawn only where Border also holds; for the variation it needs
		/// both Bool4 and Bool5.
		/// </summary>
		bool DoubleBorder{
			get{
				if(effectType==EffectType.MeanderFrame && info.Bool2){
					return true;
				}else if(effectType==EffectType.MeanderVariation && info.Bool4 && info.Bool5){
					return true;
				}
				return false;
			}
		}
		
		public override void Init()
		{
			if(effectType==EffectType.MeanderFrame) {
				info.Initialize(effectType, false, true, true,
				                new IntParameter[]{
				                	new IntParameter(LanguageItem.NumberColumns, 8, 3, 100, LanguageItem.TextNumberColumns),
				                	new IntParameter(LanguageItem.MeanderForm, 4, 0,5, LanguageItem.TextMeanderForm)},
				                new BoolParameter[]{
				                	new BoolParameter(LanguageItem.InvertColors, false, LanguageItem.TextInvertColors),
				                	new BoolParameter(LanguageItem.DoubleBorder, false, LanguageItem.DoubleBorderText)},
				                new ColorParameter[]{
				                	new ColorParameter(Color.FromArgb(0, 32, 64), LanguageItem.NavyBlue),
				                	new ColorParameter(Color.FromArgb(220, 20, 60), LanguageItem.Crimson),
				                	new ColorParameter(Color.FromArgb(249, 224, 140), LanguageItem.GreyishYellow),
				                	new ColorParameter(Color.FromArgb(0, 32, 64), LanguageItem.NavyBlueOuter)},
				                null);
			}else{
				info.Initialize(effectType, false, true, true,
				                new IntParameter[]{
				                	new IntParameter(LanguageItem.NumberColumns, 8, 1, 100, LanguageItem.TextNumberColumns),
				                	new IntParameter(LanguageItem.MeanderForm, 4, 0,5, LanguageItem.TextMeanderForm)},
				                new BoolParameter[]{
				                	new BoolParameter(LanguageItem.Rectangle, true, LanguageItem.TextRectangle),
				                	new BoolParameter(LanguageItem.InvertColors, false, LanguageItem.TextInvertColors),
				                	new BoolParameter(LanguageItem.MirrorHorizontally, true, LanguageItem.TextMirrorHorizontally),
				                	new BoolParameter(LanguageItem.WithBorder, false, LanguageItem.WithBorderText),
				                	new BoolParameter(LanguageItem.DoubleBorder, false, LanguageItem.DoubleBorderText)},
				                new ColorParameter[]{
				                	new ColorParameter(Color.FromArgb(0, 32, 64), LanguageItem.NavyBlue),
				                	new ColorParameter(Color.FromArgb(220, 20, 60), LanguageItem.Crimson),
				                	new ColorParameter(Color.FromArgb(249, 224, 140), LanguageItem.GreyishYellow),
				                	new ColorParameter(Color.FromArgb(0, 32, 64), LanguageItem.NavyBlueOuter)},
				                null);
			}			
			// The tiles are rebuilt on every Init; each string must be exactly size*size digits,
			// or that tile comes out all zeros.
			int i=0;			
			square[i++]=new SquareTile(4,"0001010101001111");
			square[i++]=new SquareTile(6,"000001011101010001010111010000111111");
			square[i++]=new SquareTile(8,"0000000101111101010001010101010101010001010111110100000011111111");
			square[i++]=new SquareTile(10,"0000000001011111110101000001010101110101010100010101010111010101000001010111111101000000001111111111");
			square[i++]=new SquareTile(12,"000000000001011111111101010000000101010111110101010100010101010101010101010101000101010101111101010100000001010111111111010000000000111111111111");
			square[i++]=new SquareTile(14,"0000000000000101111111111101010000000001010101111111010101010000010101010101110101010101010001010101010101110101010101000001010101011111110101010000000001010111111111110100000000000011111111111111");
		}
		
		public override void RandomValues()
		{
			info.RandomValues(rand);
			info.Int1=Utility.Rand(rand, 4, 17);
			info.Int2=Utility.Rand(rand, TURN_COUNT);
			info.Color1=ColorSpace.PMS.GetDarkColor(rand);
		}
		
		public override IFilter Clone()
		{
			return base.Clone(new Meander(effectType));
		}
		
		public override int GetParamCount()
		{
			return 24;
		}
		
		/// <summary>
		/// The 24 presets fall into four groups of six, and index minus the group start picks the
		/// tile form. For MeanderVariation the groups are plain, mirrored (Bool3), bordered (Bool4)
		/// and double-bordered (Bool4 and Bool5). Example: index 14 selects tile 2 (8x8) with a
		/// border.
		/// </summary>
		public override void SetParam(int index)
		{
			if(effectType==EffectType.MeanderFrame){
				if(index<6){
					info.Int2=index;
					info.Bool1=false;//false
					info.Bool2=false;//false
				}else if(index<12){
					info.Int2=index-6;
					info.Bool1=false;//false
					info.Bool2=true;//true
				}else if(index<18){
					info.Int2=index-12;
					info.Bool1=true;//true
					info.Bool2=false;//false
				}else{
					info.Int2=index-18;
					info.Bool1=true;//true
					info.Bool2=true;//true
				}
				info.Bool1=false;
				info.Int1=6;
			}else{
				if(index<6){
					info.Int2=index;
					info.Bool3=false;//false
					info.Bool4=false;//false
					info.Bool5=false;//false
				}else if(index<12){
					info.Int2=index-6;
					info.Bool3=true;//true
					info.Bool4=false;//false
					info.Bool5=false;//false
				}else if(index<18){
					info.Int2=index-12;
					info.Bool3=false;//false
					info.Bool4=true;//true
					info.Bool5=false;//false
				}else{
					info.Int2=index-18;
					info.Bool3=false;//false
					info.Bool4=true;//true
					info.Bool5=true;//true
				}
				info.Int1=6;
				info.Bool1=false;
				info.Bool2=false;
			}
		}
		
		public override string GetParamName(int language, int index)
		{
			SetParam(index);
			if(effectType==EffectType.MeanderFrame){
				return info.TextInt1Bool2(language, 2, 1, 2);
			}else{
				return info.TextInt1Bool1(language, 2, 4);
			}
		}
		
		public override Bitmap Apply(Bitmap srcImg)
		{	
			// With a border, ApplyMeander subtracts 2 from the tile count, so raising it to at
			// least 3 keeps at least one tile along the band.
			int int1=Border? Math.Max(3, info.Int1):info.Int1;
			if(DoubleBorder){
				Bitmap tmp=ApplyMeander(srcImg, int1,info.Color1,info.Color2);
				Bitmap tmp2=ApplyMeander(tmp, int1+2, info.Color3, info.Color4);
				Utility.DisposeImage(ref tmp);
				return tmp2;
			}else{
				return ApplyMeander(srcImg, int1,info.Color1,info.Color2);
			}
		}
		
		private Bitmap ApplyMeander(Bitmap srcImg,int int1, Color c1, Color c2) 
		{			
			int width=srcImg.Width;
		 	int height=srcImg.Height;
		 	int aux;
			SquareTile tile = square[info.Int2];
			int size = tile.size;
			bool mirrorHorizontally=false, invertColors=false, external=false;
			if(effectType==EffectType.MeanderFrame){
				invertColors=info.Bool1;
			}else{
				external=info.Bool1;
			    invertColors=info.Bool2;
				mirrorHorizontally=info.Bool3;				
			}
			int pixelsMeander=int1;
			
			if(Border){
				mirrorHorizontally=false;
				external=false;
				pixelsMeander-=2;
			}
			// The band is cUT cells wide, with each tile size cells, and each cell PixelSize
			// pixels square. Example: width 800, 8 tiles of size 4 gives cUT=32 and PixelSize=25.
			// On a 600-high image, rUT=(32*600)/800=24, already a multiple of 4, so 6 tile rows
			// are drawn.
			int PixelSize=Math.Max(1, width/(pixelsMeander*size));
			int cUT=pixelsMeander*size;
			int rUT=(cUT*height)/width;
			
			rUT=rUT<size?size:rUT-rUT%size;
			
			int patterns=rUT/size;
			// Mirroring inserts two empty cell rows after each tile row, so the canvas grows by
			// 2*patterns rows.
			if(mirrorHorizontally){
				rUT+=patterns*2;
			}
			
			Bitmap dest;
			int auxC=cUT, auxR=rUT;
			
			// For a frame, the real frame size in cells, with a tile band on each side, is kept in
			// auxC/auxR. The canvas is then reduced to one band, size rows high and as long as the
			// longer frame side, so a single rotated strip can serve every edge.
			if(Border){
				cUT+=2*size;
				rUT+=2*size;
				auxC=cUT;
				auxR=rUT;
				cUT=Math.Max(cUT, rUT);
				rUT=size;
			}
			
			// The canvas starts in the background colour. Invert swaps which of c1 and c2 is
			// background and which is the drawn foreground.
			dest=MyImage.NewImage(srcImg, cUT*PixelSize, rUT*PixelSize, invertColors?c1:c2);
			Graphics gra=Graphics.FromImage(dest);
				gra.SmoothingMode =	SmoothingMode.None;
			SolidBrush br=new SolidBrush(info.Color3);
			br.Color=info.Color3;
			
			// Each gap starts at cell row (p+1)*(size+2)-2, and its first row gets a Color3 line.
			// With size 4, tiles fill rows 0–3, the line is row 4, row 5 stays background, and the
			// next tiles start at row 6.
			if(mirrorHorizontally)
			{
				for (int patern = 0; patern < patterns; patern++) 
				{
					int PosY=(((patern+1)*(size+2))-2)*PixelSize;
					gra.FillRectangle(br, 0, PosY, dest.Width, PixelSize);
				}
			}
			
			br.Color=invertColors?c2:c1;
			
			for (int auxC2 = 0; auxC2 < cUT; auxC2++) {
				for (int j = 0; j < rUT; j++) {
					int index=0;
					// On odd tile rows the tile is read half a tile further along, so alternate
					// rows are staggered. With size 4, column c reads tile column (c+2)%4.
					if(external && (((j/size)%2)==1))
					{
						index=tile.tiles[(auxC2+size/2)%size, j%size];						
					}
					else
					{
						index=tile.tiles[auxC2%size,j%size];						
					}
					// Cells whose tile digit is 0 are painted in the foreground colour; cells with
					// 1 keep the background. When mirrored, each row is pushed down by two cells
					// for every tile row above it.
					if(index==0){
						if(mirrorHorizontally){
							aux = j/size;
							gra.FillRectangle(br, auxC2*PixelSize, (j+aux*2)*PixelSize, PixelSize, PixelSize);
						}else{
							gra.FillRectangle(br, auxC2*PixelSize, j*PixelSize, PixelSize, PixelSize);
						}
					}
				}
			}
			gra.Dispose();
			gra=null;
				
			// Builds the frame: the band is copied, the canvas is recreated at the full frame size
			// plus one cell, and the band is laid along each edge in turn.
			if(Border){
				cUT=auxC;
				rUT=auxR;
				Bitmap tmp=(Bitmap)dest.Clone();
				Utility.DisposeImage(ref dest);
				dest=MyImage.NewImage(srcImg, (cUT+1)*PixelSize, (rUT+1)*PixelSize, invertColors?c1:c2);
				gra=Graphics.FromImage(dest);
				gra.SmoothingMode =	SmoothingMode.None;
				
				gra.DrawImage(tmp, 0, 0);
				// Each Rotate90FlipNone turns the band a quarter turn clockwise, placing it on the
				// right, bottom and left edges. After the fourth turn it is back in its first
				// orientation.
				tmp.RotateFlip(RotateFlipType.Rotate90FlipNone);
				gra.DrawImage(tmp, (cUT+1-size)*PixelSize, 0);
				tmp.RotateFlip(RotateFlipType.Rotate90FlipNone);
				gra.DrawImage(tmp, dest.Width-tmp.Width, (rUT+1-size)*PixelSize);
				tmp.RotateFlip(RotateFlipType.Rotate90FlipNone);
				gra.DrawImage(tmp, 0, dest.Height-tmp.Height);
				tmp.RotateFlip(RotateFlipType.Rotate90FlipNone);
				// Redraws the first two tiles of the top band so that they lie over the end of the
				// left band in the top-left corner.
				gra.DrawImage(tmp, new Rectangle(0, 0, 2*size*PixelSize, size*PixelSize), 0, 0, 2*size*PixelSize, size*PixelSize, GraphicsUnit.Pixel);
			
				// Fills one foreground cell at each of the four places where one band meets the
				// next.
				gra.FillRectangle(br, (cUT+1-size)*PixelSize, 0, PixelSize, PixelSize);
				gra.FillRectangle(br, dest.Width-PixelSize, (rUT+1-size)*PixelSize,PixelSize, PixelSize);
				gra.FillRectangle(br, (size-1)*PixelSize, dest.Height-PixelSize, PixelSize, PixelSize);
				gra.FillRectangle(br, 0, (size-1)*PixelSize, PixelSize, PixelSize);
			
			
			gra.InterpolationMode=InterpolationMode.Bicubic;
				// Scales the whole source, bicubic, into the area inside the bands, which starts
				// size cells from the top-left corner.
				gra.DrawImage(srcImg, new Rectangle(size*PixelSize, size*PixelSize, (cUT-2*size+1)*PixelSize, (rUT-2*size+1)*PixelSize), 0, 0, srcImg.Width, srcImg.Height, GraphicsUnit.Pixel);
				gra.Dispose();
				gra=null;
				Utility.DisposeImage(ref tmp);
			
				// Adds a one-cell margin of background around the finished frame, by drawing it
				// offset by PixelSize on a canvas two cells larger.
				tmp=MyImage.NewImage(srcImg, (cUT+3)*PixelSize, (rUT+3)*PixelSize, invertColors?c1:c2);
				gra=Graphics.FromImage(tmp);
				gra.SmoothingMode =	SmoothingMode.None;
				
				gra.DrawImage(dest, PixelSize, PixelSize);
				gra.Dispose();
				gra=null;
				Utility.DisposeImage(ref dest);
				dest=tmp;
			}
			br.Dispose();
			br=null;
			return ApplyBrush(srcImg, dest);
		}
	}
}
