using System.Drawing;
using System.Drawing.Drawing2D;

using RenleZa;

namespace Velnefen
{
	public class PhotoMosaicSimple : Filter
	{
		public override void Init()
		{
			effectType = EffectType.PhotoMosaicSimple;
            info = new FilterInfo(effectType, false, false, true,
                new IntParameter(LanguageItem.DIMENSIONE, 20, 2, 100, LanguageItem.DIVISIONE, ""),
                new IntParameter(LanguageItem.OPACITA, 50, 0, 100, LanguageItem.PERCENTUALE, "")
                );
		}

		public override IFilter Clone()
		{
			return info.Clone( new PhotoMosaicSimple() );
		}
		
		public override int GetParamCount()
		{
			return 20;
		}
		public override void SetParam(int index)
		{
			info.Int1 = 2 + index;
			info.Int2 = 50;
		}
		public override string GetParamName(int language, int index)
		{
			SetParam(index);
			return info.Text(language, 1);
		}

		public PhotoMosaicSimple()
		{
			Init();
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
			int numBlocks = System.Math.Min(info.Int1, System.Math.Min(srcImg.Width, srcImg.Height));
			// Int2 is the opacity percentage (0..100) used when the mosaic is blended over the
			// original.
			info.Opacity = info.Int2;

			// create the image that will be the mosaic
			int w = srcImg.Width / numBlocks;
			// Integer division drops any remainder. For example, width 1003 with 20 blocks gives
			// tiles 50 px wide, covering 1000 px.
			int h = srcImg.Height / numBlocks;

			// Each tile is the whole picture shrunk to one block.
			Bitmap resized = new Resize(w,h).Apply(srcImg);

			// create the mosaic image.
			// make sure it's the same size as the original image
			Bitmap newimg;
			// A plain copy is enough only when the tiles cover the image exactly. Otherwise the
			// base is rescaled to the covered size, such as 1000 px in the example above.
			if ((numBlocks * w) == srcImg.Width && (numBlocks * h) == srcImg.Height)
			{
				newimg = (Bitmap) srcImg.Clone();
			}
			else
			{
				newimg = new Resize(numBlocks * w, numBlocks * h).Apply(srcImg);
			}
			Graphics g = Graphics.FromImage(newimg);
			// Antialiasing is turned off so tile edges stay sharp and neighbouring tiles do not
			// blend at the seams.
			g.SmoothingMode = SmoothingMode.None;

			// go through all the blocks, drawing the rectangle on to the mosaic image for each one
			for (int y = 0; y < numBlocks; ++y)
			{
				for (int x = 0; x < numBlocks; ++x)
				{
					// numBlocks by numBlocks copies fill the base edge to edge, and the source
					// rectangle is the whole shrunk tile.
					g.DrawImage(resized, new Rectangle(x * w, y * h, w, h),
						0, 0, w, h, GraphicsUnit.Pixel);
				}
			}
			g.Dispose();
			g = null;
			return ApplyBrush(srcImg, newimg);
		}
	}
}
