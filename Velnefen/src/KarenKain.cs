/*
 * Builds a fixed poster-like layout of flat and rotated colour blocks sized to the source image,
 * then lays a blurred, thresholded version of the source over it. Apply clones the source only to
 * get a same-sized canvas, clears it to purple and fills rectangles placed on a 320×400 design
 * grid. It then draws the threshold image through a colour key and passes the result, with the
 * source, to ApplyBrush. SetParam and GetParamName build a preset list by changing the threshold
 * stored in info.Int1.
 */
using System;
using System.Drawing;
using RenleZa;

namespace Velnefen
{
	/// <summary>Karen Kain effect.</summary>
	public class KarenKain: Filter
	{
		/// <summary>
		/// yellow uses the four-argument FromArgb, so 228 is its alpha and those two blocks let a
		/// little of the layer below show through.
		/// </summary>
		private Color	purple = Color.FromArgb(204, 72, 120),
						pink = Color.FromArgb(244, 146, 118),
						orange = Color.FromArgb(242, 118, 18),
						yellow = Color.FromArgb(228, 226, 164, 10),
						yellow2 = Color.FromArgb(240, 200, 45),
						green = Color.FromArgb(176, 182, 122),
						blue = Color.FromArgb(154, 180, 212);

		public KarenKain()
		{
			Init();
		}

		public override void Init()
		{
			effectType = EffectType.KarenKain;
			info = new FilterInfo(effectType, false, false, true, 
					new IntParameter(LanguageItem.Level1_100, LanguageItem.Threshold), new BoolParameter(LanguageItem.ApplyGaussian, false, LanguageItem.ReduceNoise), null, null, null);
		}
		
		public override IFilter Clone()
		{
			return info.Clone(new KarenKain());
		}		

		public override int GetParamCount() { return 20; }

		/// <summary>
		/// Preset index 0..19 maps to threshold 50, 55, ... 145; index 7 gives 85.
		/// </summary>
		public override void SetParam(int index) { info.Int1 = 50 + 5 * index; }

		public override string GetParamName(int language, int index)
		{
			// The preset is written into info before its label is read, so asking for a name also
			// changes the filter's current threshold.
			SetParam(index);
			return info.Text(language, 1);
		}

		/// <summary>Process the filter on the image.</summary>
		public override Bitmap Apply(Bitmap srcImg)
		{
			int	w = srcImg.Width, h = srcImg.Height;
			Bitmap	dstImg = (Bitmap)srcImg.Clone();
			Graphics	dstGraphics = Graphics.FromImage(dstImg);
			// Clearing discards the cloned pixels; the clone only supplies size and pixel format.
			dstGraphics.Clear(purple);
			SolidBrush brush = new SolidBrush(orange);
			int	baseWidth = 320, baseHeight = 400;
			dstGraphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
			// Every size and offset is scaled from the 320×400 design with integer division; for a
			// 640×480 image this orange block is 360 wide and 192 high.
			dstGraphics.FillRectangle(brush, 0, 0, w * 180 / baseWidth, h * 160 / baseHeight);
			brush.Color = yellow2;
			// Taking the smaller of the two scales keeps this block square.
			int	tmpWidth = Math.Min(w * 120 / baseWidth, h * 120 / baseHeight);
			dstGraphics.FillRectangle(brush, w - tmpWidth, 0, tmpWidth, tmpWidth);
			dstGraphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			dstGraphics.TranslateTransform(w * 8 / baseWidth, h * 124 / baseHeight);
			// Each block is turned about its own top-left corner at the translated origin; GDI+
			// angles run clockwise in degrees, so 330 tilts it 30 degrees the other way.
			dstGraphics.RotateTransform(330);
			brush.Color = pink;
			dstGraphics.FillRectangle(brush, 0, 0, w * 146 / baseWidth, h * 240 / baseHeight);
			// Without the reset, the next translation would be applied inside the rotated frame.
			dstGraphics.ResetTransform();
			dstGraphics.TranslateTransform(w * 18 / baseWidth, h * 220 / baseHeight);
			dstGraphics.RotateTransform(344);
			brush.Color = blue;
			dstGraphics.FillRectangle(brush, 0, 0, w * 62 / baseWidth, h * 186 / baseHeight);
			dstGraphics.ResetTransform();
			dstGraphics.TranslateTransform(w * 178 / baseWidth, h * 40 / baseHeight);
			dstGraphics.RotateTransform(344);
			brush.Color = green;
			dstGraphics.FillRectangle(brush, 0, 0, w * 124 / baseWidth, h * 186 / baseHeight);
			dstGraphics.ResetTransform();
			dstGraphics.TranslateTransform(w * 52 / baseWidth, h * 290 / baseHeight);
			dstGraphics.RotateTransform(30);
			brush.Color = yellow;
			dstGraphics.FillRectangle(brush, 0, 0, w * 92 / baseWidth, h * 80 / baseHeight);
			dstGraphics.ResetTransform();
			dstGraphics.TranslateTransform(w * 270 / baseWidth, h * 8 / baseHeight);
			dstGraphics.RotateTransform(37);
			brush.Color = yellow;
			dstGraphics.FillRectangle(brush, 0, 0, w * 122 / baseWidth, h * 94 / baseHeight);
			dstGraphics.ResetTransform();
			brush.Dispose();
			
			Threshold	thres = new Threshold(info.Int1);
			Bitmap	bitmap = GetThresholdImg(srcImg, thres, info.Bool1);
			GaussianBlur	gaussian = new GaussianBlur(6);
			gaussian.Apply(ref bitmap);
            System.Drawing.Imaging.ImageAttributes imageAttr = MyGraphics.GetImageAttributes(70);
			// Pixels with every channel in 128..255 become transparent, so only darker parts of
			// the blurred threshold image are drawn.
			imageAttr.SetColorKey(Color.FromArgb(128, 128, 128), Color.White);
			dstGraphics.DrawImage(bitmap, new Rectangle(0, 0, dstImg.Width, dstImg.Height), 0, 0, bitmap.Width, bitmap.Height, GraphicsUnit.Pixel, imageAttr);
			Utility.DisposeImage(ref bitmap);
            imageAttr.Dispose();
            imageAttr = null;
			
			dstGraphics.Dispose();
			dstGraphics = null;
			return ApplyBrush(srcImg, dstImg);
		}
	}
}
