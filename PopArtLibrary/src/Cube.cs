/*
 * Turns a photo into a cube-shaped image: Apply cuts the centred square of the source, tiles it
 * twice across and twice down, and hands that tiled image to a MapImage filter of type
 * MapImage_Cube for the mapping. Unless Bool1 is set, the mapped result is then drawn over a new
 * image made with Color1, so that colour sits behind it. The intermediate crop and tiled images
 * are disposed once the mapping is done. The thumbnail methods vary only Bool1.
 */
namespace PopArtLibrary
{
	using RenleZa;
	using System;
	using System.Drawing;
	using System.Drawing.Imaging;
	
	
	public class Cube : Filter
	{
		
		public override void Init()
		{
			this.effectType = EffectType.PopArt_Cube;
			
			this.info.Initialize(this.effectType, false, false, false, new BoolParameter[] { new BoolParameter(LanguageItem.solid, false, LanguageItem.solid_) }, new ColorParameter[] { new ColorParameter(LanguageItem.color, Color.White, LanguageItem.color_) });
		}
		
		public override IFilter Clone()
		{
			return base.Clone(new Cube());
		}
		
		
		public override int GetParamCount()
		{
			return 2;
		}
		
		public override int GetParamMainIndex()
		{
			return 0;
		}
		
		public override void SetParam(int index)
		{
			// Even thumbnail indexes clear Bool1 and odd ones set it, so the two thumbnails show
			// both settings.
			this.info.Bool1 = (index % 2 == 1);
		}
		
		public override string GetParamName(int language, int index)
		{
			this.SetParam(index);
			return this.info.TextBool1(language, 1);
		}
		
		
		
		public Cube()
		{
			this.Init();
		}
		
		public override Bitmap Apply(Bitmap srcImg)
		{
			int width = srcImg.Width;
			int height = srcImg.Height;
			
			// For a 300x200 source, length is 200 and deltaX is (300 - 200) / 2 = 50, so the crop
			// is the 200x200 square at (50,0) and the tiled image is 400x400.
			int length = Math.Min(width, height);
			
			int deltaX = 0;
			int deltaY = 0;
			if (width > height)
				deltaX = (width - length) / 2;
			else if (height > width)
				deltaY = (height - length) / 2;
			
			Bitmap imgCrop = MyImage.Clone(srcImg, new Rectangle(deltaX, deltaY, length, length));
			Bitmap imgTemp = MyImage.NewImage(srcImg, 2 * length, 2 * length);
			
			Graphics g = Graphics.FromImage(imgTemp);
			g.DrawImage(imgCrop, 0, 0, length, length);
			g.DrawImage(imgCrop, length, 0, length, length);
			g.DrawImage(imgCrop, 0, length, length, length);
			g.DrawImage(imgCrop, length, length, length, length);
			g.Dispose();
			g = null;
			
			MapImage filter = new MapImage(EffectType.MapImage_Cube);
			Bitmap imgResult = filter.Apply(imgTemp);
			
			Utility.DisposeImage(ref imgCrop);
			Utility.DisposeImage(ref imgTemp);
			
			if (!this.info.Bool1)
			{
				imgCrop = MyImage.NewImage(imgResult, this.info.Color1);
				
				g = Graphics.FromImage(imgCrop);
				g.DrawImage(imgResult, 0, 0);
				g.Dispose();
				g = null;
				
				// The new image now owns the final picture, so the mapped one is released before
				// being replaced.
				Utility.DisposeImage(ref imgResult);
				
				imgResult = imgCrop;
			}
			
			return imgResult;
		}
	}
}
