/*
 * Paints a text string onto a copy of the image as a soft, cloud-textured shape. The text is drawn
 * black on a white canvas that covers the area from the chosen offset to the bottom-right corner.
 * That canvas is blurred in proportion to the font size, passed through Clouds with this filter's
 * brush, feather and tint settings, and drawn back onto the copy at the offset. An exception
 * during that work is reported, and the plain copy goes on to ApplyBrush instead.
 */
using System;
using System.Drawing; // Color, Rectangle, Graphics, ...
using RenleZa; //MyImage, MyMsgBox, Fonts, Utility

namespace PopArtLibrary
{
	public class SkyWriting : Filter
	{
		public override void Init()
		{
			effectType = EffectType.SkyWriting;

			const int brushSize = 100;
			const int blurStrength = 80;

			info.Initialize(effectType, false, true, true,
			                new IntParameter[]
			                {
			                	new IntParameter(LanguageItem.Top, 5, 0, 100, LanguageItem.FromTop, "%"),
			                	new IntParameter(LanguageItem.Left, 2, 0, 100, LanguageItem.FromLeft, "%"),
			                	new IntParameter(LanguageItem.BrushSize, brushSize, 2, 2000, LanguageItem.Pixels, "px"),
			                	new IntParameter(LanguageItem.Feather, blurStrength, 0, 100, LanguageItem.Percent, "")
			                },
			                null,
			                new ColorParameter[]
			                {
			                	new ColorParameter(Color.FromArgb(208, 224, 255), LanguageItem.Tint1),
			                	new ColorParameter(Color.FromArgb(246, 252, 255), LanguageItem.Tint2)
			                },
			                new ListParameter[]
			                {
			                	new ListParameter(LanguageItem.Sparsity, 120, 1, 1000, LanguageItem.FontSize, "px")
			                });

			info.InitializeString(new StringParameter(LanguageItem.Text, "Thank You", LanguageItem.SampleText), "Tahoma", 10, FontStyle.Bold);
		}

		/// <summary>
		/// Only the brush size and feather values are randomized; position, tints, font size and
		/// text keep their current values.
		/// </summary>
		public override void RandomValues()
		{
			info.RandomInt(info.intPar[2], rand);
			info.RandomInt(info.intPar[3], rand);
		}

		public override IFilter Clone()
		{
			return Clone(new SkyWriting());
		}

		Clouds clouds = new Clouds(EffectType.Clouds);
		GaussianBlur gaussianBlur = new GaussianBlur(60);

		#region IPopArtEffect Members

		public SkyWriting()
		{
			Init();
		}

		public override int GetParamCount()
		{
			return 20;
		}

		public override int GetParamMainIndex()
		{
			return 3;
		}

		public override void SetParam(int index)
		{
			// Presets set the font size to 5 + 5 * index pixels, so the 20 presets cover 5 to 100
			// px.
			info.List1 = 5 + 5 * index;
		}

		public override string GetParamName(int language, int index)
		{
			SetParam(index);
			return info.listPar[0].GetName(language) + " = " + info.List1 + " " + info.listPar[0].Unit;
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
			int width = srcImg.Width;
			int height = srcImg.Height;
			Bitmap dstImg = (Bitmap)srcImg.Clone();

			if (info.String1.Length > 0)
			{
				try
				{
					Font font = Fonts.GetFont(info.FamilyName, info.List1, info.fontStyle, GraphicsUnit.Pixel);
					if (font != null)
					{
						// Offsets are percentages of the image size. For example, Int1 = 5 on an
						// 800 px wide image gives x = 40, and the canvas then spans the remaining
						// 760 px; Math.Max keeps each side at least 1 px.
						int x = info.Int1 * width / 100;
						int y = info.Int2 * height / 100;
						Rectangle rect = new Rectangle(x, y, Math.Max(1, width - x), Math.Max(1, height - y));

						Bitmap srcImg2 = MyImage.NewImage(srcImg, rect.Width, rect.Height, Color.White);
						Graphics g2 = Graphics.FromImage(srcImg2);
						g2.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
						StringFormat format = Fonts.GetStringFormat(StringAlignment.Center, StringAlignment.Near);
						g2.DrawString(info.String1, font, Brushes.Black, new Rectangle(0, 0, rect.Width, rect.Height), format);
						g2.Dispose();
						g2 = null;

						// Blur grows with font size and is clamped to 10..100: a 120 px font gives
						// 10 + 90 * 120 / 200 = 64.
						gaussianBlur.info.Int1 = Utility.Clamp((int)(10 + 90 * font.Size / 200), 10, 100);
						gaussianBlur.Apply(ref srcImg2);

						clouds.info.Int1 = info.Int3;
						clouds.info.Int2 = info.Int4;
						clouds.info.Color1 = info.Color1;
						clouds.info.Color2 = info.Color2;
						Bitmap cloudsBmp = clouds.Apply(srcImg2);
						// Only srcImg2 is drawn onto the copy below; cloudsBmp serves only as an
						// argument here and is disposed at the end.
						MyImage.MakeTransparent(cloudsBmp, srcImg2);

						g2 = Graphics.FromImage(dstImg);
						g2.DrawImage(srcImg2, x, y);
						g2.Dispose();
						g2 = null;

						font.Dispose();
						font = null;

						Utility.DisposeImage(ref srcImg2);
						Utility.DisposeImage(ref cloudsBmp);
					}
				}
				catch (Exception ex)
				{
					MyMsgBox.ErrorBoxDev(ex);
				}
			}

			return ApplyBrush(srcImg, dstImg);
		}

		#endregion
	}
}
