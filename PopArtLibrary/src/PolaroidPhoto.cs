/*
 * Frames the image as an instant photo: an optional centred square crop, a white border whose
 * width scales with the image, and a deeper bottom strip shaded by a three-stop white to light
 * grey gradient set up in Init. Int1 sets the strip depth and Bool1 the square crop.
 */
namespace PopArtLibrary
{
	using RenleZa;
	using System;
	using System.Drawing;
	using System.Drawing.Imaging;
	
	
	public class PolaroidPhoto : Filter
	{
		
		public override void Init()
		{
			this.effectType = EffectType.PopArt_PolaroidPhoto;
			
			this.info.Initialize(this.effectType, false, true, true, new IntParameter[] { new IntParameter(LanguageItem.size, 6, 1, 20, LanguageItem.size_, "") }, new BoolParameter[] { new BoolParameter(LanguageItem.cut, true, LanguageItem.cut_) });
			
			mcGradient.Count = 3;
			mcGradient.SetColor(0, Color.White);
			mcGradient.SetColor(1, Color.White);
			mcGradient.SetColor(2, Color.FromArgb(224, 224, 224));
			
			mcGradient.Angle = 90;
		}
		
		public override IFilter Clone()
		{
			return base.Clone(new PolaroidPhoto());
		}
		
		#region THUMBNAILS
		
		
		public override int GetParamCount()
		{
			return 24;
		}
		
		public override int GetParamMainIndex()
		{
			return 5;
		}
		
		public override void SetParam(int index)
		{
			// Indexes 0 to 11 give sizes 1 to 12 with cropping and 12 to 23 the same sizes
			// without; the main index 5 is size 6 cropped, the default.
			if (index < 12)
			{
				this.info.Int1 = 1 + index;
				this.info.Bool1 = true;
			}
			else
			{
				this.info.Int1 = 1 + (index - 12);
				this.info.Bool1 = false;
			}
		}
		
		public override string GetParamName(int language, int index)
		{
			this.SetParam(index);
			return this.info.TextInt1Bool1(language, 1, 1);
		}
		
		
		#endregion
		
		private MCGradient mcGradient = new MCGradient();
		
		public PolaroidPhoto()
		{
			this.Init();
		}
		
		public override Bitmap Apply(Bitmap srcImg)
		{
			int width = srcImg.Width;
			int height = srcImg.Height;
			
			Bitmap imgTemp = null;
			
			if (this.info.Bool1 && width != height)
			{// { cortar cuadrado }
				height = width = Math.Min(width, height);
				
				imgTemp = MyImage.Clone(srcImg, new Rectangle((srcImg.Width - width) / 2, (srcImg.Height - width) / 2, width, width));
			}
			
			// The border is one fortieth of width plus height, at least 1; offsetY uses integer
			// division, so sizes 5 and 6 both make the bottom strip three borders deep. For a
			// 400x300 source cropped to 300x300 with size 6, the border is 15 and the result is
			// 330x360.
			int offset = Math.Max(1, (width + height) / 40);
			
			int offsetY = (this.info.Int1 + 1) / 2;
			
			Bitmap imgResult = MyImage.NewImage(srcImg, width + 2 * offset, height + offset + offset * offsetY, Color.White);
			
			Graphics g = Graphics.FromImage(imgResult);
			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
			
			// APPLY BACKGROUND
			{
				mcGradient.Draw(g, new RectangleF(0, imgResult.Height - (offset * offsetY), imgResult.Width, (offset * offsetY)));
				// The white fill reaches one row into the gradient strip, so the two areas meet
				// without a gap.
				g.FillRectangle(Brushes.White, 0, 0, imgResult.Width, imgResult.Height - offset * offsetY + 1);
			}
			
			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
			// Only the top-left width by height of the source is drawn; with no crop, width and
			// height are the full source size.
			g.DrawImage(imgTemp == null ? srcImg : imgTemp, new Rectangle(offset, offset, width, height), 0, 0, width, height, GraphicsUnit.Pixel);
			
			g.Dispose();
			g = null;
			
			
			Utility.DisposeImage(ref imgTemp);
			
			
			return imgResult;
		}
	}
}
