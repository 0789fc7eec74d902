/*
 * Builds a portrait effect: a vertical sky gradient from Color1 to Color2 is painted into a new
 * image, and the source is thresholded into a mask, inverted unless Bool1 is set, and blurred. A
 * cloud layer is rendered from the source with this filter's size, strength and colours, both
 * layers go through MakeTransparent, and the mask is drawn over the gradient before ApplyBrush
 * finishes. The Threshold, Invert, GaussianBlur and Clouds helpers are fields reused on every
 * call, so Apply sets their settings again each time.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using RenleZa;

namespace PopArtLibrary
{
	//Effects: Clouds Portrait

	public class CloudsPortrait : Filter
	{
		public override void Init()
		{
			effectType = EffectType.CloudsPortrait;

			info.Initialize(effectType,
				false, false, true,
				new IntParameter(LanguageItem.size, 250, 2, 2000, LanguageItem.clouds, "px"),
				new IntParameter(LanguageItem.strength, 50, 0, 100, LanguageItem.cloudy, ""),

				null, null,

				new BoolParameter(LanguageItem.darken, false, LanguageItem.clouds_DarkenImage),

				null, null, null,

				new ColorParameter(LanguageItem.backgroundStart, Color.FromArgb(57, 93, 158), LanguageItem.color1_Sky_Top),
				new ColorParameter(LanguageItem.backgroundEnd, Color.FromArgb(103, 173, 240), LanguageItem.color2_Sky_Bottom),
				new ColorParameter(LanguageItem.cloud, Color.FromArgb(235, 245, 250), LanguageItem.color3_Clouds),

				null, null
			);
		}

		public override IFilter Clone() => Clone(new CloudsPortrait());

		// #########################################################################

		Clouds clouds = new Clouds(EffectType.Clouds);
		GaussianBlur gaussianBlur = new GaussianBlur(60);
		Threshold threshold = new Threshold();
		Invert invert = new Invert();

		public CloudsPortrait() => Init();

		public override int GetParamCount() => 24;
		public override int GetParamMainIndex() => 0;

		/// <summary>
		/// Presets 0 to 11 raise size and strength with Bool1 off. Presets 12 to 23 use the
		/// negative offset 12 - index with Bool1 on; for example, index 15 gives Int1 = 150 and
		/// Int2 = 34.
		/// </summary>
		public override void SetParam(int index)
		{
			if (index < 12)
			{
				info.Int1 = 180 + 10 * index;
				info.Int2 = 40 + 2 * index;
				info.Bool1 = false;
			}
			else
			{
				info.Int1 = 180 + 10 * (12 - index);
				info.Int2 = 40 + 2 * (12 - index);
				info.Bool1 = true;
			}
		}

		/// <summary>
		/// SetParam writes into info, so asking for a preset's name also leaves that preset loaded.
		/// </summary>
		public override string GetParamName(int language, int index)
		{
			SetParam(index);
			return info.TextInt2Bool1(language, 1, 2, 1);
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
			Bitmap res = MyImage.NewImage(srcImg, info.Color1);

			int width = res.Width;
			int height = res.Height;

			unsafe
			{
				System.Drawing.Imaging.BitmapData imageData = Utility.LockBits(res, width, height);

				// Padding bytes after the width * 4 pixel bytes of each row; adding them once per
				// row moves ptr to the start of the next row.
				int offset = imageData.Stride - (width << 2);
				byte* ptr = (byte*)imageData.Scan0.ToPointer();

				for (int y = 0; y < height; y++)
				{
					// Pixels are laid out B, G, R, A, and only the three colour bytes are written.
					// pY runs from 0 on the top row to (height - 1) / height on the bottom row, so
					// the gradient starts exactly at Color1 and approaches Color2.
					for (int x = 0; x < width; x++, ptr += 4)
					{
						// percentages
						double pY = (double)y / height;

						// interpolate
						ptr[2] = Utility.ClampToByte(Lerp(info.Color1.R, info.Color2.R, pY));
						ptr[1] = Utility.ClampToByte(Lerp(info.Color1.G, info.Color2.G, pY));
						ptr[0] = Utility.ClampToByte(Lerp(info.Color1.B, info.Color2.B, pY));
					}
					ptr += offset;
				}

				Utility.UnlockBits(res, imageData);
			}



			Bitmap img = threshold.Apply(srcImg);

            if (info.Bool1)
			{ 
			}
			else
			{
				invert.Apply(ref img);
			}

			// The blur radius is set here on every call, replacing the 60 given at construction.
			gaussianBlur.info.Int1 = 50;
			gaussianBlur.Apply(ref img);



			clouds.info.Int1 = info.Int1;
			clouds.info.Int2 = info.Int2;
			clouds.info.Color1 = info.Color1;
			clouds.info.Color2 = info.Color2;
			clouds.info.Color3 = info.Color3;
			Bitmap img2 = clouds.Apply(srcImg);



			// MakeTransparent receives the cloud image and the mask, and then the mask bitmap img
			// is drawn over the gradient. Both temporary bitmaps are disposed afterwards.
			MyImage.MakeTransparent(img2, img);

			Graphics g = Graphics.FromImage(res);
			g.DrawImage(img, 0, 0);
			g.Dispose();
			g = null;



			Utility.DisposeImage(ref img);
			Utility.DisposeImage(ref img2);

			return ApplyBrush(srcImg, res);
		}

		private double Lerp(double from, double to, double frac) => from + frac * (to - from);
	}
}
