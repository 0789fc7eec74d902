/*
 * Renders the source as a backdrop filled with many square tiles, each passed through a cube or
 * surrealism MapImage effect. Settings live in the shared info object: Background, DaliStyle,
 * Cubes and the gradient are views over info fields, so RandomValues, SetParam and OpenCSV all set
 * the same state that Apply reads. Apply first builds the background, then draws rows of tiles in
 * twelve passes from smallest to largest. When layer export is on, it collects tiles in layerInfo
 * instead of drawing them, and keeps the background in bgImg.
 */
using System;
using System.Drawing;
using RenleZa;

namespace PopArtLibrary
{
	/// 
	/// Class Name:	Galatea
	/// Function:		Tương tự LuckyBlock
	/// 
	public class Galatea : Filter
	{
		#region Virtual functions

		public override IFilter Clone()
		{
			return Clone(new Galatea());
		}
		// Nạp từ tệp
		public override void OpenCSV(string file)
		{
			try
			{
				// An invalid input string returns at once and leaves every setting unchanged.
				if (!Utility.ValidString(file)) return;
				string[] tmp = filterIO.Split(file);
				int k = 0;
				// Tokens are read in a fixed order: background type as an int, DaliStyle, Cubes,
				// Color1, Color2, then the gradient's own CSV text.
				Background = (BackgroundType)int.Parse(tmp[k++]);
				DaliStyle = bool.Parse(tmp[k++]);
				Cubes = bool.Parse(tmp[k++]);
				Color1 = FilterIO.StringToColor(tmp[k++]);
				Color2 = FilterIO.StringToColor(tmp[k++]);

				info.filter1.OpenCSV(tmp[k++]);
			}
			catch (Exception ex)
			{
				// Any parse or index failure stops loading part way, so settings read before the
				// failure keep their new values.
				MyMsgBox.ErrorBoxDev(ex);
			}
		}

		// Lay mau nen
		public override void RandomColors()
		{
			Color1 = ColorSpace.PMS.RandomColor(rand, false);
			// Color2 is white when the roll is above 75, about a quarter of the time; otherwise it
			// is a light PMS color.
			Color2 = (Utility.Rand(rand, 100) > 75) ? Color.White : ColorSpace.PMS.GetLightColor(rand);
			info.filter1.RandomColors();
		}

		// Thiết lập giá trị ngẫu nhiên
		public override void RandomValues()
		{
			base.RandomValues();

			// Bool1 and Bool2 are the same storage as DaliStyle and Cubes.
			info.Bool1 = (Utility.Rand(rand, 100) > 50);
			info.Bool2 = (Utility.Rand(rand, 100) > 66);

			int tmp = Utility.Rand(rand, 100);
			// A roll of 20 or less keeps the Background chosen by base.RandomValues.
			if (tmp > 80) Background = BackgroundType.VectorMain;
			else if (tmp > 60) Background = BackgroundType.VectorMain2;
			else if (tmp > 40) Background = BackgroundType.VectorMixed;
			else if (tmp > 20) Background = BackgroundType.Sunlight;

			RandomColors();
		}

		// Số lượng tham số
		public override int GetParamCount()
		{
			// Sixteen presets, from two styles times two shapes times four backgrounds.
			return 8 * 2;
		}

		// Gán các tham số
		public override void SetParam(int index)
		{
			Color1 = ColorSpace.PMS.RandomColor(rand, false);
			Color2 = ColorSpace.PMS.RandomColor(rand, false);
			// Example: index 11 is odd, so Cubes is true; it is not below 8, so DaliStyle is
			// false; it becomes 3, so Background is VectorMain.
			Cubes = (index % 2 == 1);
			if (index < 8)
			{
				DaliStyle = true;
			}
			else
			{
				DaliStyle = false;
			}
			if (!(index < 8)) index -= 8;
			if (index < 2)
			{
				Background = BackgroundType.Sunlight;
			}
			else if (index < 4)
			{
				Background = BackgroundType.VectorMain;
			}
			else if (index < 6)
			{
				Background = BackgroundType.VectorMain2;
			}
			else
			{
				Background = BackgroundType.VectorMixed;
			}
		}

		public override string GetParamName(int language, int index)
		{
			// Building a name applies that preset, so calling this changes the filter's current
			// settings and colors.
			SetParam(index);
			return (DaliStyle ? LP.Text(language, LanguageItem.Dali) + ", " : "")
				+ (Cubes ? LP.Text(language, LanguageItem.CubesSurrealism)
				: LP.Text(language, LanguageItem.Surrealism));
		}
		#endregion

		TextureBrush textureBrush = null;
		public Bitmap bgImg = null;
		// Khởi tạo
		public Galatea()
		{
			Init();
		}
		#region Properties

		// Kiểu nền
		public BackgroundType Background
		{
			get
			{
				return (BackgroundType)info.List1;
			}
			set
			{
				info.List1 = (int)value;
			}
		}

		// Dải màu
		public MCGradient MCGradient
		{
			get
			{
				return (MCGradient)info.filter1;
			}
			set
			{
				info.filter1 = value;
			}
		}

		// Shader cho nền
		public TextureBrush TextureBrush
		{
			get
			{
				return textureBrush;
			}
			set
			{
				// Setting a new brush disposes the one held before.
				if (textureBrush != null)
				{
					textureBrush.Dispose();
					textureBrush = null;
				}
				textureBrush = value;
			}
		}

		// Thẩm mỹ
		public bool DaliStyle
		{
			get
			{
				return info.Bool1;
			}

			set
			{
				info.Bool1 = value;
			}
		}

		// Dạng khối hoặc mềm mại
		public bool Cubes
		{
			get
			{
				return info.Bool2;
			}

			set
			{
				info.Bool2 = value;
			}
		}			
		#endregion

		// Filter
		public override Bitmap Apply(Bitmap srcImg)
		{
			return Apply(srcImg, LanguageType.SimpleChinese);
		}

		// Filter
		public override Bitmap Apply(Bitmap srcImg, LanguageType language)
		{
			layerInfo.Clear();

			int w = srcImg.Width;
			int h = srcImg.Height;
			Bitmap background = null;
			Graphics g = null;

			// Sunlight builds its own steel-blue to white vertical gradient and ignores the stored
			// gradient and texture brush.
			if (Background == BackgroundType.Sunlight)
			{
				MCGradient mcGradient = new MCGradient();
				mcGradient.Count = 3;
				mcGradient.Angle = 90;
				mcGradient.SetColor(0, Color.SteelBlue);
				mcGradient.SetColor(1, Color.FromArgb(99, 184, 255));
				mcGradient.SetColor(2, Color.White);
				background = mcGradient.Apply(srcImg);
				mcGradient.Dispose();
				mcGradient = null;

				// Vẽ sáng
				g = Graphics.FromImage(background);
				// A color-shifted copy of the source is laid over the gradient, using image
				// attributes built from the value 40.
				Bitmap sun = (new RedGreenBlue(-25, 0, 25, 0)).Apply(srcImg);
				System.Drawing.Imaging.ImageAttributes attrColor = MyGraphics.GetImageAttributes(40);
				g.DrawImage(sun,
					new Rectangle(0, 0, w, h), 0, 0, w, h, GraphicsUnit.Pixel, attrColor);
				Utility.DisposeImage(ref sun);
				attrColor.Dispose();
				attrColor = null;

				g.Dispose();
				g = null;
			}
			else
			{
				background = Utility.GetBackGroundImage(srcImg, srcImg.Width, srcImg.Height, Background, info.Color2, MCGradient, textureBrush);
			}
			// A white image of the source size is used when no background could be built.
			if (background == null)
			{
				background = MyImage.NewImage(srcImg, Color.White);
			}
			g = Graphics.FromImage(background);
			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBilinear;
			g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.Half;

			MapImage map = new MapImage(Cubes ? EffectType.Cube : EffectType.Surrealism);
			int count = 5;
			// Example: 600x400 gives 600 > 333, so count = min(8, 9) = 8 columns; 400x600 keeps 5.
			if (w > 5 * h / 6)
			{
				count = Math.Min(8, w * 6 / h);
			}
			// Example: for 600x400, sz is 80.
			int sz = Math.Min(w, h) / 5;

			Bitmap bitmap = null;
			if (!DaliStyle)
			{
				// Without Dali style, the centered square crop is mapped once, and that result is
				// scaled into every tile.
				int z = Math.Min(w, h);
				Bitmap tmpImg = MyImage.Clone(srcImg, new Rectangle((w - z) / 2, (h - z) / 2, z, z));
				bitmap = map.Apply(tmpImg);
				Utility.DisposeImage(ref tmpImg);
			}

			// Each j pass draws smaller tiles before larger ones: big = sz*2/(j+1), so with sz 80,
			// j = 12 gives 12 px and j = 1 gives 80 px. Later, larger tiles cover earlier ones.
			for (int j = 12; j >= 1; j--)
			{
				for (int i = 0; i < count; i++)
				{
					int k = 0;
					while (k < 100)
					{
						// For the four smallest sizes, j 9 to 12, the first three rows are
						// skipped, but k still advances.
						if (k < 3 && j > 8) { }
						else
						{
							// The row limit uses sz, not big, so every pass has the same number of
							// rows. Example: h 400 and sz 80 give rows 0 to 5.
							if (k * sz > h) break;
							int big = sz * 2 / (j + 1);
							int OX = Math.Max(0, (w - count * big) / 2);
							int x = OX + i * big;
							int y = OX + k * big;
							if (DaliStyle)
							{
								// Dali style maps a separate source patch for each tile. The patch
								// position is clamped inside the image, and the result is centered
								// in its cell because mapping may change its size.
								Bitmap bm = MyImage.Clone(srcImg, new Rectangle(Math.Min(w - big, x), Math.Min(h - big, y), big, big));
								map.Apply(ref bm);
								// Rows from the fourth on shift left by sz/3.
								int x0 = x - ((k >= 3) ? (sz / 3) : 0) + (big - bm.Width) / 2;
								int y0 = y + (big - bm.Height) / 2;
								// A bitmap added as a layer is not disposed here, since layerInfo
								// keeps it.
								if (info.ExportAsLayers && exportLayers && !isPreview)
								{
									// Create the layer
									layerInfo.Add(new LayerInfo(bm, LP.Text((int)language, Cubes ? LanguageItem.Cube : LanguageItem.Surreal) + (layerInfo.Count + 1).ToString(), x0, y0, 0f, 100));
								}
								else
								{
									g.DrawImage(bm, x0, y0);
									Utility.DisposeImage(ref bm);
								}
							}
							else
							{
								int big2 = big;
								// Tiles in this branch are shrunk to 637/1000 of the cell and
								// centered in it. Example: 80 becomes 50, offset by 15.
								big = big * 637 / 1000;
								int x0 = x - ((k >= 3) ? (sz / 3) : 0) + (big2 - big) / 2;
								int y0 = y + (big2 - big) / 2;
								if (info.ExportAsLayers && exportLayers && !isPreview)
								{
									Bitmap clone = (new Resize(big, big, System.Drawing.Drawing2D.InterpolationMode.Bicubic)).Apply(bitmap);
									layerInfo.Add(new LayerInfo(clone, LP.Text((int)language, Cubes ? LanguageItem.Cube : LanguageItem.Surreal) + (layerInfo.Count + 1).ToString(), x0, y0, 0f, 100));

								}
								else
								{
									g.DrawImage(bitmap, new Rectangle(x0, y0, big, big), 0, 0, bitmap.Width, bitmap.Height, GraphicsUnit.Pixel);
								}
							}
						}
						k++;
					}
				}
			}
			g.Dispose();
			g = null;
			if (bitmap != null) Utility.DisposeImage(ref bitmap);
			// In layer export the returned background is also kept in bgImg, after disposing the
			// previous one, so both refer to the same bitmap.
			if (info.ExportAsLayers && exportLayers && !isPreview)
			{
				Utility.DisposeImage(ref bgImg);
				bgImg = background;
			}
			return background;
		}

	}
}
