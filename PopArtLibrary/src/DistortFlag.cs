/*
 * Bends the image like a waving flag with a MeshWarp whose columns are shifted up and down in
 * turn, then optionally shades alternating stripes and fills the background. Int1 sets the stripe
 * count and Int2 the shift as a percentage of height. Bool3 turns the image a quarter turn before
 * warping and back afterwards, so the wave runs the other way. Bool2 both enables the shading pass
 * and, with Bool1 clear, the Color1 background.
 */
namespace PopArtLibrary
{
	using RenleZa;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.Windows.Forms;
    
    public class DistortFlag : Filter
    {
        
        public override void Init()
        {
            this.effectType = EffectType.PopArt_DistortFlag;
            
            this.info.Initialize(this.effectType, false, false, true, new IntParameter(LanguageItem.stripes, 2, 1, 20, LanguageItem.stripes_, ""), new IntParameter(LanguageItem.swirl, 8, 0, 50, LanguageItem.swirl_, "%"), null, null, new BoolParameter(LanguageItem.solid, false, LanguageItem.solid_), new BoolParameter(LanguageItem.seamless, true, LanguageItem.seamless_), new BoolParameter(LanguageItem.vertical, false, LanguageItem.vertical_), null, new ColorParameter(LanguageItem.color, Color.White, LanguageItem.color_), null, null, null, null);
        }
        
        public override IFilter Clone()
        {
            return base.Clone(new DistortFlag());
        }
        
        #region THUMBNAILS
        
        
        public override int GetParamCount()
        {
            return 12;
        }
        
        public override int GetParamMainIndex()
        {
            return 1;
        }
        
        public override void SetParam(int index)
        {
            // Each thumbnail raises stripes and shift together, from 1 stripe at 4% for index 0 to
            // 12 stripes at 15% for index 11, with shading on.
            this.info.Bool1 = false;
            this.info.Bool2 = true;
            this.info.Int1 = 1 + index;
            this.info.Int2 = 4 + index;
        }
        
        public override string GetParamName(int language, int index)
        {
            this.SetParam(index);
            return this.info.TextInt12(language);
        }
		#endregion
		
		private MeshWarp meshWarp = new MeshWarp();
		
		public DistortFlag()
		{
			this.Init();
		}
		
		public override Bitmap Apply(Bitmap srcImg)
		{
			// A zero shift would warp nothing, so a copy of the source is returned as is.
			if (this.info.Int2 == 0) { return (Bitmap) srcImg.Clone(); }
			
			int Count = this.info.Int1 + 2;
			
			this.meshWarp.info.Int1 = Count; // divisions by horizontal
			this.meshWarp.info.Int2 = 2; // divisions by vertical
			this.meshWarp.info.Bool1 = (this.info.Bool1 || this.info.Bool2);
			this.meshWarp.info.Bool2 = false;
			this.meshWarp.info.Bool3 = false;
			this.meshWarp.info.Bool4 = false;
			this.meshWarp.info.Bool5 = true;
			this.meshWarp.info.Bool6 = false;
			
			this.meshWarp.info.Color1 = this.info.Color1;
			
			this.meshWarp.InitPoints();
			
			float delta = (this.info.Int2) / 100f;
			// Columns are spread evenly from 0 to 1; even columns run from the top to 1 - delta
			// and odd ones from delta to the bottom. With Int1 = 2 and Int2 = 8, Count is 4, x is
			// 0, 1/3, 2/3 and 1, and delta is 0.08.
			for (int i = 0; i < Count; i++)
			{
				float x = ((float) i) / (Count - 1);
				
				this.meshWarp.SetPointF(i, 0, x, ((i % 2 == 0) ? 0 : delta));
				
				this.meshWarp.SetPointF(i, 1, x, ((i % 2 == 0) ? 1 - delta : 1));
			}
			
			Bitmap imgResult = null;
			if (this.info.Bool3)
			{
				imgResult = (Bitmap) srcImg.Clone();
				imgResult.RotateFlip(RotateFlipType.Rotate90FlipNone);
				this.meshWarp.Apply(ref imgResult);
			}
			else
			{
				imgResult = this.meshWarp.Apply(srcImg);
			}
			
			if (this.info.Bool2)
			{
				int width = imgResult.Width;
				int height = imgResult.Height;
				
				BitmapData srcData = Utility.LockBits(imgResult, width, height);
				// The loop reads 4 bytes per pixel as blue, green, red and alpha, and offset is
				// the row padding skipped at the end of each row.
				int offset = srcData.Stride - width * 4;
				
				// Shading bands are width / (Int1 + 1) pixels wide: for 300 pixels and 2 stripes,
				// 100 each.
				delta = ((float) width) / (this.info.Int1 + 1);
				
				unsafe
				{
					byte * ptr = (byte*) srcData.Scan0;
					
					for (int y = 0; y < height; y++)
					{
						for (int x = 0; x < width; x++, ptr += 4)
						{
							// Pixels with alpha under 32 are made fully transparent and are not
							// shaded.
							if (ptr[3 ] < 32)
							{
								ptr[3 ] = 0;
							}
							else
							{
								int modulus = (int) (x / delta);
								
								double d = (x - modulus * delta);
								
								// lig falls from 1 to 0 across even bands and rises across odd
								// ones, and brightness is scaled by (3 + lig) / 4, between 75% and
								// 100%; at x = 50 in a 100-pixel band, lig is 0.5 and brightness
								// becomes 87.5%.
								double lig = ((modulus % 2 == 0) ? 1 - d / delta : d / delta);
								
								ColorSpace.HSB hsb = ColorSpace.ColorSpaceConverter.RGB2HSB(ptr[2], ptr[1], ptr[0]);
								hsb.B = (3 * hsb.B + hsb.B * lig) / 4;
								
								Color clr = ColorSpace.ColorSpaceConverter.HSB2RGB(hsb);
								
								ptr[2 ] = clr.R;
								ptr[1 ] = clr.G;
								ptr[0 ] = clr.B;
							}
						}
						
						ptr += offset;
					}
				}
				
				Utility.UnlockBits(imgResult, srcData);
			}
			
			// meshWarp.info.Bool1 was set from Bool1 or Bool2, so this runs when Bool2 is set and
			// Bool1 is not; the warped image is redrawn over a Color1 fill.
			if (!this.info.Bool1 && this.meshWarp.info.Bool1) // !solid && BackGround
			{
				Bitmap imgClone = (Bitmap) imgResult.Clone();
				Graphics g = Graphics.FromImage(imgResult);
				g.Clear(info.Color1);
				g.DrawImage(imgClone, new Rectangle(0, 0, imgClone.Width, imgClone.Height), 0, 0, imgClone.Width, imgClone.Height, GraphicsUnit.Pixel);
				g.Dispose();
				g = null;
				
				Utility.DisposeImage(ref imgClone);
			}
			
			if (this.info.Bool3)
			{
				// Turns the result back to the source orientation after the rotated warp.
				imgResult.RotateFlip(RotateFlipType.Rotate270FlipNone);
			}
			
			return ApplyBrush(srcImg, imgResult);
		}
	}
}
