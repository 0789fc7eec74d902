/*
 * Draws rays, or stars, over a copy of the source using the Shape held in the shape field, centred
 * at the horizontal and vertical percentages in Int1 and Int2. Init fixes the shape's gradient
 * setup once. Apply sets the background, gradient colours, shape type and count on the same Shape
 * on every call before drawing, then blends the result with ApplyBrush. SetParam builds presets
 * from random values plus fixed overrides.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using RenleZa;
using System.Security.Cryptography;

namespace Velnefen
{
	public class Rays : Filter
	{
		//A generic shape maker
		Shape shape = new Shape();

		/// <summary>
		/// Colour slots 4 and 5 (the ray colour and background) feed the gradient ends in Apply.
		/// </summary>
		public override void Init()
		{
			//info
			effectType = EffectType.Rays;
			info = new FilterInfo(effectType, true, true, true,
				new IntParameter(LanguageItem.Horizontal, 50, 0, 100, LanguageItem.Left, "%"),
				new IntParameter(LanguageItem.Vertical, 50, 0, 100, LanguageItem.Up, "%"),
				new IntParameter(LanguageItem.Rays, 15, 1, 100, LanguageItem.RayCount, ""),
				null,
				new BoolParameter(LanguageItem.UseGradient, true, LanguageItem.C9),
				new BoolParameter(LanguageItem.InvertGradient, false, LanguageItem.InvertGradient2),
				new BoolParameter(LanguageItem.UseBackground, false, LanguageItem.NewBackground),
				new BoolParameter(LanguageItem.UseBorder, false, LanguageItem.Border),
				null, null, null,
				new ColorParameter(LanguageItem.Color, Color.FromArgb(0, 64, 128), LanguageItem.Color1),
				new ColorParameter(LanguageItem.PictureBackground, Color.FromArgb(192, 224, 255), LanguageItem.ColorBackground), null);

			shape.Type = ShapeType.QuadGradient;
			shape.mcGradient3.GradientType = GradientType.Axial;
			shape.mcGradient3.Count = 2;
		}

		public override void RandomValues()
		{
			info.RandomValues(rand);
			// Next(100) > 75 holds for 76..99, about 24%. That share centres both axes; otherwise
			// each axis is centred on its own 24% chance.
			if (rand.Next(100) > 75)
			{
				info.Int1 = 50;
				info.Int2 = 50;
			}
			else
			{
				if (rand.Next(100) > 75) info.Int1 = 50;
				if (rand.Next(100) > 75) info.Int2 = 50;
			}
			info.Bool2 = rand.Next(100) > 75;
			// This overrides the ray count from info.RandomValues with 4..63.
			info.Int3 = 4 + rand.Next(60);
		}

		public override IFilter Clone()
		{
			return info.Clone(new Rays());
		}

		public override int GetParamCount()
		{
			return 38;
		}

		public override int GetParamMainIndex()
		{
			return 5;
		}

		public override void SetParam(int index)
		{
			RandomValues();
			info.Bool1 = true;
			info.Bool2 = false;
			info.Bool3 = false;
			info.Int3 = 15;
			// Indices 0..18 give quad rays and 19..37 give stars, matching the count of 38. In
			// both halves the centre moves along the diagonal from 5% to 95%; for example, index
			// 20 gives 10%.
			if (index < 19)
			{
				info.Bool4 = false;
				info.Int1 = info.Int2 = 5+5 * index;
			}
			else
			{
				info.Bool4 = true;
				info.Int1 = info.Int2 = 5 + 5 * (index - 19);
			}
		}

		public override string GetParamName(int language, int index)
		{
			return info.Text123(language);
		}

		public Rays()
		{
			Init();
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
			int W = srcImg.Width;
			int H = srcImg.Height;
			Bitmap res = (Bitmap)srcImg.Clone();
			Graphics g = Graphics.FromImage(res);
			// The drawing rect is enlarged so that its centre lands on the chosen point. With
			// W=1000 and Int1=20, X0 = -1000+400 = -600 and W2 = 1600, spanning -600..1000 with
			// centre 200. With Int1=80, X0 = 600, which is clamped to 0, giving 0..1600 with
			// centre 800.
			int X0 = -W + W * info.Int1 / 50;
			int Y0 = -H + H * info.Int2 / 50;
			if (X0 > 0) X0 = 0;
			if (Y0 > 0) Y0 = 0;
			int W2 = W + W * Math.Abs(info.Int1 - 50) / 50;
			int H2 = H + H * Math.Abs(info.Int2 - 50) / 50;

			// With Bool3 set the shape draws without its background. Otherwise the background is
			// either a Color4/Color5 gradient or no gradient.
			if (info.Bool3) shape.Background = false;
			else
			{
				shape.Background = true;
				if (info.Bool1)
				{
					shape.UseGradient3 = true;
					// Bool2 swaps the gradient ends.
					if (info.Bool2)
					{
						shape.mcGradient3.SetColor(0, info.Color5);
						shape.mcGradient3.SetColor(1, info.Color4);
					}
					else
					{
						shape.mcGradient3.SetColor(0, info.Color4);
						shape.mcGradient3.SetColor(1, info.Color5);
					}
				}
				else shape.UseGradient3 = false;
			}

			if (info.Bool4) shape.Type = ShapeType.Stars;
			else shape.Type = ShapeType.QuadGradient;

			((Filter)shape).Color1 = info.Color4;
			((Filter)shape).Color3 = info.Color5;
			// The rect is padded by 1 px on each side so the edges of the picture are covered.
			shape.Count = info.Int3;
			shape.Draw(g, new RectangleF(X0 - 1, Y0 - 1, W2 + 2, H2 + 2));

			g.Dispose();
			g = null;

			return ApplyBrush(srcImg, res);
		}
	}
}
