/*
 * Paints a soft band from a stored gradient over an image. The gradient is drawn into a square
 * that the integer parameters size and place. Every row below a horizontal cut line is made
 * transparent, and the layer is blurred. The result is then blended over a copy of the source at a
 * chosen opacity, and ApplyBrush combines it with the original. Init must run first, because it
 * loads the gradient definition that Apply draws.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using RenleZa;

namespace Velnefen
{
	/// <summary>
	/// Rainbow: Effect 706
	/// </summary>
	public class Rainbow : Filter
	{
		private MCGradient mcGradient = new MCGradient();

		public Rainbow()
		{
			Init();
		}

		public override void Init()
		{
			this.effectType = EffectType._706;
			this.info = new FilterInfo(effectType,
				false, true, true,
				new IntParameter(LanguageItem.IDS_302, 25, -100, 100, LanguageItem.IDS_290, "%"), // elevation
				new IntParameter(LanguageItem.IDS_303, 60, 0, 100, LanguageItem.IDS_291, "%"), // vertex 
				new IntParameter(LanguageItem.IDS_304, 200, 1, 1000, LanguageItem.IDS_29, "%"), // scale 
				new IntParameter(LanguageItem.IDS_305, 50, 0, 100, LanguageItem.IDS_27), // opacity
				new BoolParameter(LanguageItem.IDS_324, false, LanguageItem.IDS_InpaintInfo)); // inpaint 

			string s;
			// Serialized gradient data parsed by MCGradient.Open; its layout is defined by that
			// class, not here.
			s = "255,0,0$255,0,0$255,0,0$255,255,0$0,255,255$0,128,255$128,64,255$128,64,255$128,64,255$0,255,0$255,128,0$255,255,0$255,255,0$128,255,0$0,255,128$0,255,255$0,255,128$0,128,255$255,255,0$255,128,0$2$9$0$100$67$0$0.0000$0.2326$0.2463$0.2686$0.2919$0.3012$0.3140$0.3421$0.6842$0.7636$0.7895$0.7927$0.8421$0.8947$0.9474$1.0000$1.0000$1.0000$1.0000$1.0000$False$50$50$0$0$100$100$100$50$25$0$0$100$100$100$100$100$100$100$100$100$100$100$"; 
			mcGradient.Open(s);
		}

		public override void RandomValues()
		{
			// Int3 lands in 100..300 and Int4 in 40..60; the other values are left as they were.
			info.Int3 = 100 + rand.Next(201);
			info.Int4 = 40 + rand.Next(21);
		}
		
		public override IFilter Clone()
		{
			return info.Clone(new Rainbow());
		}

		public override int GetParamCount()
		{
			return 12;
		}

		public override int GetParamMainIndex()
		{
			return 6;
		}
		
		public override void SetParam(int index)
		{
			// With 12 preview indices this covers Int3 from 200 to 310 in steps of 10; the main
			// index 6 gives 260.
			info.Int3 = 200 + index * 10;
		}
		
		public override string GetParamName(int language, int index)
		{
			// Sets Int3 on the shared info before reading its label, so naming a preview also
			// changes the filter's current setting.
			SetParam(index);
			return info.Text(language, 3);
		}

		public unsafe override Bitmap Apply(Bitmap srcImg)
		{
			int w = srcImg.Width;
			int h = srcImg.Height;

			float midY = h * info.Int2 / 100f; // vertex position
			float n = info.Int3 / 100f;
			// Side of the square the gradient fills: for w 1000, h 800 and Int3 200, n is 2 and
			// max is 2000, and with Int2 60 the square's top sits at 480 - 800 = -320.
			float max = Math.Max(n * w, n * h);
			
			Bitmap dstImg = RenleZa.MyImage.NewImage(srcImg);
			Graphics g = Graphics.FromImage(dstImg);
			// With Bool1 set, the square's right edge rather than its left lands at
			// w*(100-Int1)/100, which mirrors the horizontal placement.
			if (info.Bool1)
			{
				mcGradient.Draw(g, new RectangleF(w * (100 - info.Int1) / 100f - max, midY - 0.4f * max, max, max));				
			}
			else
			{
				mcGradient.Draw(g, new RectangleF(w * info.Int1 / 100f, midY - 0.4f * max, max, max));
			}
			g.Dispose();
			g = null;


			#region Setting Transparency
			BitmapData dstData = dstImg.LockBits(new Rectangle(0, 0, w, h),
				ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

			// Bytes to skip at each row end, since Stride can exceed 4 bytes per pixel times w.
			int paddingDst = dstData.Stride - (w << 2);
			byte* dstPixel = (byte*)(void*)dstData.Scan0;

			int x, y;
			for (y = 0; y < h; y++)
			{
				x = 0;
				while (x < w)
				{
					// Only the alpha byte is cleared, in every row below midY, so the gradient
					// survives only above the cut line.
					if (y > midY)
					{
						*(dstPixel+3) = 0;	// Alpha

					}
					
					x++;
					dstPixel += 4;
				}
				dstPixel += paddingDst;
			}
			dstImg.UnlockBits(dstData);
			#endregion

			GaussianBlur gaussianBlur = new GaussianBlur(75);
			gaussianBlur.Apply(ref dstImg);

			Bitmap dstImg2 = (Bitmap)srcImg.Clone();
			g = Graphics.FromImage(dstImg2);

			// At full opacity the layer is drawn directly; otherwise it goes through
			// ImageAttributes built from Int4.
			if (info.Int4 == 100)
			{
				g.DrawImage(dstImg, 0, 0);
			}
			else
			{
				ImageAttributes imgAttr =
					RenleZa.MyGraphics.GetImageAttributes(info.Int4);
				g.DrawImage(dstImg, new Rectangle(0, 0, w, h),
					0, 0, w, h, GraphicsUnit.Pixel, imgAttr);
				imgAttr.Dispose();
				imgAttr = null;
			}
			
			g.Dispose();
			g = null;

			// The blurred layer is no longer needed once it has been composited onto dstImg2.
			Utility.DisposeImage(ref dstImg);

			return ApplyBrush(srcImg, dstImg2);
		}
	}
}
