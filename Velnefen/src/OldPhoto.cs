/*
 * Gives a picture an aged-photo look. It adds noise of strength Int1 to the source, converts it to
 * grayscale and tints it with Int2 to Int4 through RedGreenBlue. If Bool1 is set, it scatters
 * small translucent specks whose colours come from the image itself, then blurs the image and
 * hands the source and the result to ApplyBrush. SetParam and GetParamName turn a preset index
 * into an amount, changing info as they do so.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using RenleZa;
using System.Security.Cryptography;

namespace Velnefen
{
	public class OldPhoto : Filter
	{
		public override void Init()
		{
			//info
			effectType = EffectType.OldPhoto;
			info = new FilterInfo(effectType, false, false, true,
				new IntParameter(LanguageItem.Amount, 50, 0, 400, LanguageItem.BlackNoise, "%"),
				new IntParameter(LanguageItem.Red, +15, -100, 100, LanguageItem.LightRed, "%"),
				new IntParameter(LanguageItem.Red, -10, -100, 100, LanguageItem.DarkRed, "%"),
				new IntParameter(LanguageItem.Red, -50, -100, 100, LanguageItem.Yellow, "%"),
				new BoolParameter(LanguageItem.Lines, true, LanguageItem.RandomLines), null, null, null, null, null, null, null);
		}

		public override void RandomValues()
		{
			// Next(n + 1) returns 0..n, so Int1 falls in 20..80, Int2 in 5..20, Int3 in -15..-5
			// and Int4 in -60..-40; Bool1 keeps its current value.
			info.Int1 = 20 + rand.Next(60 + 1); // Amount
			info.Int2 = 5 + rand.Next(15 + 1); // Red
			info.Int3 = -15 + rand.Next(10 + 1); // Dark red
			info.Int4 = -60 + rand.Next(20 + 1); // Yellow
		}

		public override IFilter Clone()
		{
			return info.Clone(new OldPhoto());
		}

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
			// Amount rises in steps of 5 from 30. Index 4, the value GetParamMainIndex returns,
			// gives 50, the Init default.
			info.Int1 = 30 + 5 * index; // Amount
		}

		public override string GetParamName(int language, int index)
		{
			// Int1 is changed as a side effect so that Text can format the amount for this index.
			SetParam(index);
			return info.Text(language, 1);
		}

		public OldPhoto()
		{
			Init();
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
			Bitmap img = new AddNoise(info.Int1,false).Apply(srcImg);
			new Grayscale().Apply(ref img);
			new RedGreenBlue(info.Int2, info.Int3, info.Int4).Apply(ref img);
			if (info.Bool1)
			{
				int W = srcImg.Width;
				int H = srcImg.Height;
				Graphics g = Graphics.FromImage(img);
				g.SmoothingMode = SmoothingMode.AntiAlias;
				// This makes one speck cluster per 5000 pixels, with at least one. For example,
				// 800x600 gives 2*480000/10000 = 96 clusters.
				int num = System.Math.Max(1, 2 * W * H / 100 / 100);
				// When W+H is below 4000 the bound is 1, so part is 0 and speck sizes stay 1..3
				// px. At W+H = 6000, part is 0..2.
				int part = rand.Next(System.Math.Max(1, (W + H) / 2000));
				SolidBrush br = new SolidBrush(Color.White);
				for (int i = 0; i < num; i++)
				{
					// The speck colour is sampled from the noisy, tinted image, and its alpha is
					// 128..255, so specks blend in rather than stand out.
					Color px = img.GetPixel(rand.Next(W), rand.Next(H));
					br.Color = Color.FromArgb(128 + rand.Next(128), px.R, px.G, px.B);
					int x = rand.Next(W), y = rand.Next(H);
					int points = 1 + rand.Next(6);
					for (int j = 0; j < points; j++)
					{
						// Each cluster holds 1..6 ellipses, each offset by -3..+3 px from the
						// cluster point.
						g.FillEllipse(br, x - 3 + rand.Next(7), y - 3 + rand.Next(7), 1 + rand.Next(3 + part), 1 + rand.Next(3 + part));
					}
				}
				br.Dispose();
				br = null;
				g.Dispose();
				g = null;
			}
			// The blur runs after the specks, so they are softened along with the photo.
			new GaussianBlur(10).Apply(ref img);
			return ApplyBrush(srcImg, img);
		}
	}
}
