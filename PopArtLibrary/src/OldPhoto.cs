/*
 * Ages a photo in stages: grain noise, grayscale, then a colour shift from Int2 to Int4, each
 * written into the same dstImg in that order. Optional random soft spots follow, and a Gaussian
 * blur comes before the brush blend.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;
using RenleZa;

namespace PopArtLibrary
{
	public class OldPhoto : Filter
	{
		public OldPhoto()
		{
			Init();
		}

		public override void Init()
		{
			effectType = EffectType.OldPhotoEffect;


			info.Initialize(effectType,
							false, false, true,

							new IntParameter(LP.GrainText, 50, 0, 400, LP.percent),
							new IntParameter(LP.ContentText, 15, -100, 100, LP.percent),
							new IntParameter(LP.ContentText, -10, -100, 100, LP.percent),
							new IntParameter(LP.ContentText, -50, -100, 100, LP.percent),
							new BoolParameter(LP.IsScratchesText, true),
							null, null, null, null, null, null, null, null
						   );
		}

		public override void RandomValues()
		{
			info.Int1 = Utility.Rand(rand, 20, 61);
			info.Int2 = Utility.Rand(rand, 5, 16);
			info.Int3 = -15 + Utility.Rand(rand, 11);
			info.Int4 = -60 + Utility.Rand(rand, 21);
		}

		public override IFilter Clone()
		{
			return Clone(new OldPhoto());
		}
		//---------------------------------------------------------------

		public override int GetParamCount()
		{
			return 12;
		}

		public override int GetParamMainIndex()
		{
			return 4;
		}

		public override void SetParam(int index)
		{
			// Twelve presets for grain, from 30 to 85 percent in steps of 5.
			info.Int1 = 30 + 5 * index;
		}

		public override string GetParamName(int language, int index)
		{
			SetParam(index);
			return info.TextInt1(language, 1);
		}
		//---------------------------------------------------------------

		public override Bitmap Apply(Bitmap srcImg)
		{
			Bitmap dstImg = new AddNoise(info.Int1, false).Apply(srcImg);
			new Grayscale().Apply(ref dstImg);
			new RedGreenBlue(info.Int2, info.Int3, info.Int4).Apply(ref dstImg);

			//----------------------------------------------------

			if (info.Bool1)
			{
				int width = srcImg.Width;
				int height = srcImg.Height;
				Graphics gDst = Graphics.FromImage(dstImg);
				gDst.SmoothingMode = SmoothingMode.AntiAlias;


				// There are two spots per 100 × 100 pixels, with at least one, so an 800 × 600
				// image gets 96. The spread radius is drawn once per call, not once per spot.
				int total = Math.Max(1, 2 * width * height / 100 / 100);
				int radius = Utility.Rand(rand, Math.Max(1, (width + height) / 2000));

				SolidBrush solidBrush = new SolidBrush(Color.White);
				for (int i = 0; i < total; i++)
				{
					// Each spot takes the colour of a random pixel of the image being painted, at
					// a partial alpha, so it blends into the toned image.
					Color c = dstImg.GetPixel(Utility.Rand(rand, width), Utility.Rand(rand, height));
					solidBrush.Color = Color.FromArgb(128 + Utility.Rand(rand, 128), c.R, c.G, c.B);

					int x = Utility.Rand(rand, width);
					int y = Utility.Rand(rand, height);
					// One spot is a small cluster of ellipses scattered within 3 pixels of (x, y).
					for (int j = Utility.Rand(rand, 1, 6), ii = 0; ii < j; ii++)
					{
						gDst.FillEllipse(solidBrush,
								x - 3 + Utility.Rand(rand, 7), y - 3 + Utility.Rand(rand, 7),
								1 + Utility.Rand(rand, 3 + radius), 1 + Utility.Rand(rand, 3 + radius));
					}
				}
				solidBrush.Dispose(); solidBrush = null;

				gDst.Dispose(); gDst = null;
			}

			//----------------------------------------------------

			new GaussianBlur(10).Apply(ref dstImg);


			return ApplyBrush(srcImg, dstImg);
		}
	}
}
