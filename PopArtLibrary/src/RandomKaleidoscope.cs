/*
 * Draws a random MCShape pattern on a white canvas, then runs KaleidoscopePattern over it using
 * the cell size and radial settings. Outside preview, when four times the pixel count is below
 * 100,000,000, it works at double size and scales back down with bicubic resampling.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using RenleZa;


namespace PopArtLibrary
{
	/// 
	/// Class Name:			RandomKaleidoscope (đa giác đều)
	/// Function:			Hiệu ứng hình nan hoa
	/// 
	public class RandomKaleidoscope : Filter
	{
		// Khởi tạo
		public override void Init()
		{
			effectType = EffectType.RandomKaleidoscope;

			info.Initialize(effectType, false, true, true,
				new IntParameter[]
				{ 
					new IntParameter(LanguageItem.Cell, 2, 1, 10, LanguageItem.CellSize, ""),
				},
				new BoolParameter[]
				{
					new BoolParameter(LanguageItem.Radial, true, LanguageItem.DiagonalRadial),
				},
				null,
				new ListParameter[]
				{
					null,
					new ListParameter(LanguageItem.Shape, 7, 0, 8, LanguageItem.ShapeType, ""),
				});
		}

		public override void RandomValues()
		{
			info.RandomValues(rand);
			info.Int1 = Utility.Rand(rand, 2, 2);// vẽ rõ biên các ô.
			mcShape.RandomValues(true);
			mcShape.Background = true;
			kaleidoscopePattern.RandomValues();
		}

		public override IFilter Clone()
		{
			return Clone(new RandomKaleidoscope());
		}

		public override int GetParamCount()
		{
			return 4 * 9;
		}

		public override void SetParam(int index)
		{
			// Each preset first re-randomizes the shape and pattern, so the same index gives a new
			// picture each time.
			RandomValues();
			// Indices below 18 use cell 2 with radial on; the rest use cell 3 with radial off.
			if (index < 18)
			{
				info.Int1 = 2;
				info.Bool1 = true;
				info.List1 = index % 9;
			}
			else
			{
				info.Int1 = 3;
				info.Bool1 = false;
				info.List1 = index % 9;
			}
		}

		public override string GetParamName(int language, int index)
		{
			// Formats the current cell size and radial values without applying the preset for the
			// index.
			return info.TextInt1Bool1(language, 1, 1);
		}

		private MCShape mcShape = new MCShape();
		private KaleidoscopePattern kaleidoscopePattern = new KaleidoscopePattern();

		// Khởi tạo
		public RandomKaleidoscope()
		{
			Init();
		}

		// Filter 
		public override Bitmap Apply(Bitmap srcImg)
		{
			Bitmap newImage;
			bool resized = false;
			// Example: 4000x3000 gives 48,000,000, so it works at 8000x6000; 6000x5000 gives
			// 120,000,000 and stays at its own size.
			if (!isPreview && 4 * srcImg.Width * srcImg.Height < 100000000)
			{
				newImage = MyImage.NewImage(srcImg, 2 * srcImg.Width, 2 * srcImg.Height, Color.White);
				resized = true;
			}
			else newImage = MyImage.NewImage(srcImg, Color.White);
			// List2, from 0 to 8, picks the shape from the SHAPE_TYPE table.
			mcShape.Type = mcShape.SHAPE_TYPE[info.List2];
			mcShape.Apply(ref newImage);

			kaleidoscopePattern.info.Int2 = info.Int1;
			kaleidoscopePattern.info.Bool2 = info.Bool1;
			kaleidoscopePattern.Apply(ref newImage);

			if (resized)
			{
				// The oversized canvas is disposed after the half-size copy replaces it.
				Bitmap tmp = (new Resize(newImage.Width / 2, newImage.Height / 2, InterpolationMode.Bicubic)).Apply(newImage);
				Utility.DisposeImage(ref newImage);
				newImage = tmp;
			}

			return ApplyBrush(srcImg, newImage);
		}
	}
}
