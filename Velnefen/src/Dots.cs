/*
 * Builds a two-tone version of the image over a shape pattern. The source goes through a Threshold
 * filter built from the Int1 parameter and two colours, and one of those colours is tpcColor. The
 * canvas is cleared to white and the shape held in mcShape is drawn into a centred rectangle. The
 * thresholded image is then drawn on top with tpcColor keyed out, so the pattern shows through
 * those areas. The shape is opened once in Init and reused by every Apply call. The result passes
 * through CopyAlpha and ApplyBrush.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using RenleZa;

namespace Velnefen
{
	// ******************************************************************
	public class Dots: Filter
	{
		const int	_ZOOM	= 18;

		private MCShape	mcShape = new MCShape();

		public override void Init()
		{
			effectType	= EffectType.Dots;
			info		= new FilterInfo(effectType, false, false, true,
				new IntParameter(LanguageItem.Size, LanguageItem.Threshold),
				new BoolParameter(LanguageItem.SelectColor, false, LanguageItem.SelectColor2),
				new BoolParameter(LanguageItem.Borders, false, LanguageItem.BottomHist),
				new ColorParameter(Color.Black, LanguageItem.ColorX),
				null);

			// The shape is opened here once, so every Apply call draws the same pattern without
			// reloading it.
			mcShape.Open(0);
		}

		// ------------------------------------------------------------------
		public override IFilter Clone()
		{
			return info.Clone(new Dots());
		}

		// ---------------------------------------------------------
		public override int GetParamCount()
		{
			// There are twenty presets, and SetParam maps preset index 0..19 to Int1 values
			// 50..145.
			return 20;
		}
		public override void SetParam(int index)
		{
			info.Int1 = 50 + 5 * index;
		}
		public override string GetParamName(int language, int index)
		{
			// The name is read after the preset is applied, so calling this method also leaves
			// Int1 changed.
			SetParam(index);
			return info.Text(language, 1);
		}

		// ---------------------------------------------------------
		public Dots()
		{
			Init();
		}

		// ************************************************************************
		public override Bitmap Apply(Bitmap srcImg)
		{
			int width	= srcImg.Width;
			int height	= srcImg.Height;

			CheckColor(1);

			// transform to binary
			Threshold threshold = new Threshold(
				(int)info.Int1,
				255,
				(info.Bool1) ? tpcColor : info.Color1,
				(info.Bool1) ? info.Color1 : tpcColor);
			// Bool1 swaps which side of the threshold gets tpcColor and which gets Color1, which
			// decides whether the pattern shows through the light areas or the dark ones.
			Bitmap thresholdImg = GetThresholdImg(srcImg, threshold, info.Bool2);

			// Cloning gives the output the source's size and format, and its content is wiped by
			// the Clear call below.
			Bitmap dstImg = (Bitmap)srcImg.Clone();
			Graphics g = Graphics.FromImage(dstImg);
			RectangleF rect = new RectangleF(0, 0, width, height);

			g.Clear(Color.White);

			// Integer division trims the longer side. With width 100 and height 255: 255*18/100 =
			// 45, then 45*100/18 = 250, so the rectangle is 250 high and Y = 2.5 centres it.
			if (width < height)
			{
				rect.Height = (int)((height * _ZOOM / width) * width / _ZOOM);
				rect.Y		= (height - rect.Height) / 2f;
			}
			else if (height < width)
			{
				rect.Width	= (int)((width * _ZOOM / height) * height / _ZOOM);
				rect.X		= (width - rect.Width) / 2f;
			}

			// If mcShape is null it is recreated and reopened with the same argument as Init, so
			// the draw call below has a shape to use.
			if (mcShape == null)
			{
				mcShape = new MCShape();
				mcShape.Open(0);
			}
			mcShape.Draw(g, rect);

			ImageAttributes ia1 = new ImageAttributes();
			// Pixels that exactly match tpcColor become transparent when drawn, leaving the shape
			// pattern visible beneath them.
			ia1.SetColorKey(tpcColor, tpcColor);

			g = Graphics.FromImage(dstImg);
			g.SmoothingMode = SmoothingMode.AntiAlias;
			g.DrawImage(thresholdImg,
				new Rectangle(0, 0, width, height),
				0, 0, width - 1, height - 1,
				GraphicsUnit.Pixel,
				ia1);
			ia1.Dispose();
			ia1 = null;

			Utility.DisposeImage(ref thresholdImg);
			g.Dispose();
			g = null;

			// Both images are passed to CopyAlpha before ApplyBrush produces the returned bitmap.
			CopyAlpha(srcImg, dstImg);
			// *********************************************************
			return ApplyBrush(srcImg, dstImg);
		}
	}
}
