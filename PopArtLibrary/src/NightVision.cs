/*
 * Produces a green night-vision look. Apply runs a brightness/contrast pass with Int1, adds noise
 * with Int2, and recolors each pixel by its luminance times Color2. It then blurs the result. It
 * optionally blends the result over a Color1 background through an inverted brush, and can print
 * String1 in Color3 along the bottom. The three helper filters are held as fields and reused:
 * Apply overwrites their settings on every call.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using RenleZa;

namespace PopArtLibrary
{
	public class NightVision : Filter
	{
		public override void Init()
		{
			this.effectType = EffectType.filt_NightVision;
			base.info.Initialize(this.effectType, false, false, true, new IntParameter[]
			{
				new IntParameter(LanguageItem.x02d2, 30, 0, 100, LanguageItem.x00a6, ""),
				new IntParameter(LanguageItem.x02c4, 40, 0, 200, LanguageItem.x01ab, "")
			}, new BoolParameter[]
			{
				new BoolParameter(LanguageItem.x02d0, true, LanguageItem.x009f),
				null,
				new BoolParameter(LanguageItem.x052e, true, LanguageItem.x025b),
			}, new ColorParameter[]
			{
				new ColorParameter(LanguageItem.x051e, Color.FromArgb(4, 32, 4), LanguageItem.x009b),
				new ColorParameter(LanguageItem.x0524, Color.FromArgb(114, 230, 100), LanguageItem.x014c),
				new ColorParameter(LanguageItem.x0525, Color.FromArgb(224, 224, 96), LanguageItem.x02bd)
			}, null);
			base.info.InitializeString(new StringParameter(LanguageItem.x052f, ">>> 2010 WWW.PRIBERO.EXAMPLE NIGHT VISION", LanguageItem.x025b), "Tahoma", 10f, FontStyle.Bold);
		}
		public override void RandomValues()
		{
			base.info.Int1 = 25 + Utility.Rand(this.rand, 51);
			base.info.Int2 = Utility.Rand(this.rand, 20, 61);
			base.info.Color1 = Color.FromArgb(4, 32, 4);
			base.info.Color2 = Color.FromArgb(114, 230, 100);
			base.info.Color3 = Color.FromArgb(224, 224, 96);
		}
		public override IFilter Clone()
		{
			return base.Clone((IFilter)(new NightVision()));
		}
		private BrightnessContrast brightnessContrast = new BrightnessContrast();
		private AddNoise addNoise = new AddNoise();
		private GaussianBlur gaussianBlur = new GaussianBlur(7);
		public NightVision() : base()
		{
			this.Init();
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
			if (index < 10)
			{
				// Indexes 0–9 and 10–19 cover the same Int1 values, 25 to 70 in steps of 5, with
				// Bool1 on and off respectively; index 13 gives 40 with Bool1 off, and main index
				// 4 gives 45 with Bool1 on.
				base.info.Int1 = 25 + 5 * index;
				base.info.Bool1 = true;
			}
			else
			{
				base.info.Int1 = 25 + 5 * (index - 10);
				base.info.Bool1 = false;
			}
		}
		public override string GetParamName(int language, int index)
		{
			this.SetParam(index);
			return base.info.TextInt1Bool1(language, 1, 1);
		}
		public override Bitmap Apply(Bitmap srcImg)
		{
			int width = srcImg.Width;
			int height = srcImg.Height;
			this.brightnessContrast.info.Int1 = base.info.Int1;
			// The contrast passed to the helper is fixed at 110; only brightness follows the user
			// setting.
			this.brightnessContrast.info.Int2 = 110;
			Bitmap bitmap = this.brightnessContrast.Apply(srcImg);
			this.addNoise.info.Int1 = base.info.Int2;
			this.addNoise.Apply(ref bitmap);
			BitmapData data = Utility.LockBits(bitmap, width, height);
			// Bytes left over at the end of each row after 4 bytes per pixel, skipped at the end
			// of each row so that ptr starts at the next scan line.
			int offset = data.Stride - width * 4;
			unsafe
			{
				byte* ptr = (byte*)data.Scan0.ToPointer();
				for (int i = 0; i < height; i++)
				{
					for (int j = 0; j < width; j++, ptr += 4)
					{
						// Gray value from green-heavy luminance weights; GDI+ stores 32-bit pixels
						// as B, G, R, A, so ptr[2] is red and ptr[0] is blue, and alpha is left
						// untouched.
						byte b = (byte)(0.2125f * (float)ptr[2] + 0.7154f * (float)ptr[1] + 0.0721f * (float)ptr[0]);
						// Each channel of Color2 is scaled by the gray value: with Color2 = (114,
						// 230, 100) and gray 200, the pixel becomes (89, 180, 78).
						ptr[2] = (byte)(base.info.Color2.R * (int)b / 255);
						ptr[1] = (byte)(base.info.Color2.G * (int)b / 255);
						ptr[0] = (byte)(base.info.Color2.B * (int)b / 255);
					}
					ptr += offset;
				}
			}
			Utility.UnlockBits(bitmap, data);
			this.gaussianBlur.Apply(ref bitmap);
			#region Brush
			if (base.info.Bool1)
			{
				Bitmap src = MyImage.NewImage(srcImg, base.info.Color1);
				int num = this.brushIndex;
				bool flag = this.brushInvert;
				// Forces brush 1, inverted, for this blend and then restores the user's brush
				// fields, so the instance's own settings are unchanged after the call.
				this.brushIndex = 1;
				this.brushInvert = true;
				bitmap = base.ApplyBrush(src, bitmap);
				Utility.DisposeImage(ref src);
				this.brushIndex = num;
				this.brushInvert = flag;
			}
			#endregion
			#region Text
			if (base.info.Bool3 && base.info.String1.Length > 0)
			{
				try
				{
					// Target text height in pixels, at least 15; a 1000 px tall image gives 25.
					float num = Math.Max(15, bitmap.Height / 40);
					// An extra character on each side reserves margin when GetFont fits the text
					// to the image width.
					string text = "X" + base.info.String1 + "X";
					Font theFont = Fonts.GetFont(base.info.FamilyName, base.info.fontStyle, bitmap.Width, 0, num, text);
					if (theFont != null)
					{
						SizeF sizeF = Fonts.MeasureString(theFont, text);
						float y = sizeF.Height * 20f / 19f;
						// If the fitted font's measured height is at most half the target, a
						// smaller pixel-sized font of a third of the target is used instead;
						// otherwise the target takes the measured height.
						if (y <= num / 2f)
						{
							theFont = Fonts.GetFont(base.info.FamilyName, num / 3f, base.info.fontStyle, GraphicsUnit.Pixel, null);
						}
						else
						{
							num = y;
						}
					}
					if (theFont != null)
					{
						Graphics graphics = Graphics.FromImage(bitmap);
						// One text line high, inset by a quarter of that height from the left and
						// bottom edges, with widths and positions kept at least 1.
						RectangleF layoutRectangle = new RectangleF(num / 4f, Math.Max(1f, bitmap.Height - num - num / 4f), Math.Max(1f, bitmap.Width - num / 4f), num);
						SolidBrush solidBrush = new SolidBrush(base.info.Color3);
						graphics.TextRenderingHint = TextRenderingHint.AntiAlias;
						StringFormat stringFormat = Fonts.GetStringFormat(StringAlignment.Near, StringAlignment.Center);
						graphics.DrawString(base.info.String1, theFont, solidBrush, layoutRectangle, stringFormat);
						solidBrush.Dispose();
						solidBrush = null;
						theFont.Dispose();
						theFont = null;
						graphics.Dispose();
						graphics = null;
					}
				}
				catch (Exception ex)
				{
					// Any failure while drawing text is reported, and the image is still returned
					// without the caption.
					MyMsgBox.ErrorBoxDev(ex);
				}
			}
			#endregion
			// With Bool1 the brush blend has already been applied above, so the second brush step
			// is skipped.
			if (base.info.Bool1)
			{
				return bitmap;
			}
			return base.ApplyBrush(srcImg, bitmap);
		}
	}
}
