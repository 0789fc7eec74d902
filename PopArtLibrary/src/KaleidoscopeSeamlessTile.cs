/*
 * Makes a seamless tile by running a kaleidoscope filter's tiling pass, then rebuilding the image
 * from shifted copies to hide the seam. The Radial flag (Bool2) selects KaleidoscopeDouble,
 * otherwise Kaleidoscope60. Repeat depth and Diagonal are copied into whichever inner filter is
 * used.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using RenleZa;

namespace PopArtLibrary
{
	/// 
	/// Class Name:	KaleidoscopeSeamlessTile
	/// Function:	Seamless Tile
	/// 
	public class KaleidoscopeSeamlessTile : Filter
	{
		// Khởi tạo
		public override void Init()
		{
			effectType = EffectType.Seamless;

			info.Initialize(effectType, false, false, true,
				new IntParameter(LanguageItem.RepeatDepth, 50, 0, 100, LanguageItem.Percent, "%"),
				null, null, null,
				new BoolParameter(LanguageItem.Diagonal, false, LanguageItem.Symmetry),
				new BoolParameter(LanguageItem.Radial, false, LanguageItem.DiagonalRadial),
				null, null, null, null, null, null, null);
		}

		// Tạo đối tượng
		public override IFilter Clone()
		{
			return base.Clone(new KaleidoscopeSeamlessTile());
		}

		// Số lượng tham số
		public override int GetParamCount()
		{
			return 5 * 8;
		}

		// Gán các tham số
		public override void SetParam(int index)
		{
			// Forty presets: indices 0 to 19 give depths 0 to 95 in steps of 5 without Diagonal.
			// Indices 20 to 39 repeat the depths with Diagonal. Example: index 27 gives 35 with
			// Diagonal on.
			if (index < 20)
			{
				info.Int1 = 5 * (index);
				info.Bool1 = false;
			}
			else
			{
				info.Int1 = 5 * (index - 20);
				info.Bool1 = true;
			}
		}

		public override string GetParamName(int language, int index)
		{
			SetParam(index);
			return info.TextInt1Bool1(language, 1, 1);// "50%, Radial";
		}

		private Kaleidoscope60 kaleidoscope60 = new Kaleidoscope60();
		private KaleidoscopeDouble kaleidoscopeDouble = new KaleidoscopeDouble();

		// Khởi tạo
		public KaleidoscopeSeamlessTile()
		{
			Init();
		}

		// Filter
		public override Bitmap Apply(Bitmap srcImg)
		{
			Bitmap tmp;
			if (info.Bool2)
			{
				// The double kaleidoscope takes the single depth setting for both of its values.
				kaleidoscopeDouble.info.Int1 = info.Int1;
				kaleidoscopeDouble.info.Int2 = info.Int1;
				kaleidoscopeDouble.info.Bool1 = info.Bool1;
				kaleidoscopeDouble.info.Bool2 = false;
				kaleidoscopeDouble.info.Bool3 = true;

				tmp = kaleidoscopeDouble.ApplySeamlessTile(srcImg);
			}
			else
			{
				kaleidoscope60.info.Int1 = info.Int1;
				kaleidoscope60.info.Bool1 = info.Bool1;
				kaleidoscope60.info.Bool2 = false;
				kaleidoscope60.info.Bool3 = true;

				tmp = kaleidoscope60.ApplySeamlessTile(srcImg);
			}

			// Khắc phục điểm nối.

			int w = Math.Max(1, tmp.Width - 2);
			int h = Math.Max(1, tmp.Height - 2);
			// Two pixels are trimmed from the tile, the canvas is 1.5 tiles wide, and it is filled
			// with a pixel sampled at a quarter of the tile.
			Bitmap newImage = MyImage.NewImage(srcImg, w + (w / 2), h, tmp.GetPixel(w / 4, h / 4));
			Graphics g = Graphics.FromImage(newImage);
			g.SmoothingMode = SmoothingMode.None;
			// Four copies offset by half a tile fill the corners, then one copy at w/4 is drawn on
			// top. Example: a 202x102 tile gives w 200 and h 100, a 300x100 canvas, corner copies
			// at x -100 and 200 and y -50 and 50, and the top copy at x 50.
			g.DrawImage(tmp, -w / 2, -h / 2);
			g.DrawImage(tmp, w, -h / 2);
			g.DrawImage(tmp, -w / 2, h / 2);
			g.DrawImage(tmp, w, h / 2);
			g.DrawImage(tmp, w / 4, 0);
			g.Dispose();
			g = null;
			Utility.DisposeImage(ref tmp);

			return ApplyBrush(srcImg, newImage);
		}

	}
}
