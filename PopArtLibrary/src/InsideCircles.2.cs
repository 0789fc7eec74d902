/*
 * Draws alternating Color1/Color2 bands around an image. In ring mode (Bool1) it strokes Int1
 * concentric ellipses of width Int2 onto a copy of the source. Otherwise it grows the canvas by
 * Int1 * Int2 on each side, fills nested rectangles as a striped border and puts the source back
 * in the centre. Both modes return an unchanged copy when count or width is zero or their product
 * exceeds 2000.
 */
using RenleZa;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace PopArtLibrary
{
	public class InsideCircles : Filter
	{
		public override void Init()
		{
			// Ring mode is the default only for the InsideCircles effect type; other types start
			// in border mode.
			base.info.Initialize(this.effectType, true, true, true, new IntParameter(LanguageItem.count, 8, 1, 100, LanguageItem.quantity, ""), new IntParameter(LanguageItem.width, 10, 1, 200, LanguageItem.RING_WIDTH, "px"), new BoolParameter(LanguageItem.effect, this.effectType == EffectType.InsideCircles, LanguageItem.SIMPLE), null, new ColorParameter(System.Drawing.Color.Black, LanguageItem.color1), new ColorParameter(System.Drawing.Color.White, LanguageItem.color2));
		}

		public override void RandomValues()
		{
			base.info.Int1 = Utility.Rand(this.rand, 4, 7);
			base.info.Int2 = Utility.Rand(this.rand, 2, 39);
			base.info.Color1 = ColorSpace.PMS.RandomColor(this.rand, false);
			base.info.Color2 = ColorSpace.PMS.GetLightColor(this.rand);
		}

		public override IFilter Clone()
		{
			return base.Clone(new InsideCircles(this.effectType));
		}

		public override int GetParamCount()
		{
			return 15;
		}

		public override void SetParam(int index)
		{
			// There are 15 presets: counts 4..18, with width 5 for indices 0-4, 4 for 5-9 and 3
			// for 10-14. The colours are re-randomised on every call.
			base.info.Int1 = 4 + index;
			if (index < 5)
			{
				base.info.Int2 = 5;
			}
			else if (index < 10)
			{
				base.info.Int2 = 4;
			}
			else
			{
				base.info.Int2 = 3;
			}
			base.info.Color1 = ColorSpace.PMS.RandomColor(this.rand, false);
			base.info.Color2 = ColorSpace.PMS.GetLightColor(this.rand);
		}

		public override string GetParamName(int language, int index)
		{
			this.SetParam(index);
			return base.info.TextInt12(language);
		}

		public InsideCircles(EffectType effectType)
		{
			base.effectType = effectType;
			this.Init();
		}

		public InsideCircles(EffectType effectType, int count, int width, System.Drawing.Color color1, System.Drawing.Color color2)
		{
			base.effectType = effectType;
			this.Init();
			base.info.Int1 = count;
			base.info.Int2 = width;
			base.info.Color1 = color1;
			base.info.Color2 = color2;
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
			int @int = base.info.Int1;
			int int2 = base.info.Int2;
			// This caps the total band thickness; for example, 100 rings of 21 px (2100) return a
			// plain copy.
			if (@int * int2 > 2000)
			{
				return (Bitmap)srcImg.Clone();
			}
			Bitmap bitmap = null;
			if (int2 == 0 || @int == 0)
			{
				return (Bitmap)srcImg.Clone();
			}
			if (base.info.Bool1)
			{
				bitmap = (Bitmap)srcImg.Clone();
			}
			else
			{
				bitmap = MyImage.NewImage(srcImg, srcImg.Width + 2 * @int * int2, srcImg.Height + 2 * @int * int2);
			}
			Graphics graphics = Graphics.FromImage(bitmap);
			if (base.info.Bool1)
			{
				Pen pen = new Pen(base.info.Color1, (float)int2);
				// num comes from MyMath.Pythagoras on the two sides. Because num2 and num3 are
				// (side - num) / 2, each ellipse is num - 2 * inset across in both directions and
				// centred on the bitmap. Where num exceeds a side, the offset is negative and the
				// outer rings run past that edge.
				double num = MyMath.Pythagoras(bitmap.Width, bitmap.Height);
				int num2 = (int)((double)bitmap.Width - num) / 2;
				int num3 = (int)((double)bitmap.Height - num) / 2;
				graphics.SmoothingMode = SmoothingMode.None;
				for (int i = 0; i < @int; i++)
				{
					// A pen is centred on its path, so an inset of i * Int2 + Int2 / 2 makes ring
					// i cover the band from i * Int2 to (i + 1) * Int2. With width 10, ring 0 sits
					// on the path at 5 and covers 0..10.
					int num4 = i * int2 + int2 / 2;
					pen.Color = ((i % 2 == 0) ? base.info.Color1 : base.info.Color2);
					graphics.DrawEllipse(pen, num4 + num2, num4 + num3, bitmap.Width - 2 * (num4 + num2), bitmap.Height - 2 * (num4 + num3));
				}
				// The same rings are drawn again with antialiasing over the aliased pass, which
				// already covers each band fully, so only the band edges change.
				graphics.SmoothingMode = SmoothingMode.AntiAlias;
				for (int j = 0; j < @int; j++)
				{
					int num5 = j * int2 + int2 / 2;
					pen.Color = ((j % 2 == 0) ? base.info.Color1 : base.info.Color2);
					graphics.DrawEllipse(pen, num5 + num2, num5 + num3, bitmap.Width - 2 * (num5 + num2), bitmap.Height - 2 * (num5 + num3));
				}
				pen.Dispose();
				pen = null;
			}
			else
			{
				SolidBrush solidBrush = new SolidBrush(base.info.Color1);
				graphics.SmoothingMode = SmoothingMode.None;
				for (int k = 0; k < @int; k++)
				{
					// Each rectangle is inset one band width further, so each smaller fill leaves
					// a stripe of the previous colour. For example, count 8 and width 10 on
					// 400x300 give a 560x460 canvas with an 80 px border.
					int num6 = k * int2;
					solidBrush.Color = ((k % 2 == 0) ? base.info.Color1 : base.info.Color2);
					graphics.FillRectangle(solidBrush, num6, num6, bitmap.Width - 2 * num6, bitmap.Height - 2 * num6);
				}
				// The innermost fill is cleared and the source is drawn there at its original
				// size.
				Rectangle rect = new Rectangle(@int * int2, @int * int2, srcImg.Width, srcImg.Height);
				MyImage.Clear(bitmap, rect);
				graphics.DrawImage(srcImg, rect);
				solidBrush.Dispose();
				solidBrush = null;
			}
			graphics.Dispose();
			graphics = null;
			return base.ApplyBrush(srcImg, bitmap);
		}
	}
}
