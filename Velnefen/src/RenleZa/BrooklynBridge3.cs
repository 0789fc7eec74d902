using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace RenleZa
{
	/// <summary>
	/// Brooklyn Bridge poster, third kind: a backdrop cut diagonally into Color2 and Color3 with a
	/// Color4 band along the cut, and the image's threshold silhouette (level Int1) on top in
	/// Color1. With Bool1 the image is first smoothed with the edge preserving blur, which gives
	/// cleaner shapes.
	/// </summary>
	public class BrooklynBridge3 : Filter
	{
		private EdgePreservingBlur edgePreservingBlur = new EdgePreservingBlur();

		public override void Init()
		{
			effectType = EffectType.BrooklynBridge3;
			info.Initialize(effectType, false, false, true,
				new IntParameter[] { new IntParameter(LanguageItem.Threshold, 110, 0, 255, LanguageItem.Threshold, "") },
				new BoolParameter[] { new BoolParameter(LanguageItem.Blur, false, LanguageItem.Blur) },
				new ColorParameter[] {
					new ColorParameter(LanguageItem.Color1, Color.FromArgb(16, 16, 48), LanguageItem.Color1),
					new ColorParameter(LanguageItem.Color2, Color.FromArgb(255, 96, 0), LanguageItem.Color2),
					new ColorParameter(LanguageItem.Color3, Color.FromArgb(255, 220, 64), LanguageItem.Color3),
					new ColorParameter(LanguageItem.Color4, Color.FromArgb(192, 0, 64), LanguageItem.Color4) },
				(ListParameter[])null);
		}

		public override IFilter Clone()
		{
			return info.Clone(new BrooklynBridge3());
		}

		public override int GetParamCount()
		{
			return 20;
		}

		public override void SetParam(int index)
		{
			info.Int1 = 50 + 5 * index;
		}

		public override string GetParamName(int language, int index)
		{
			SetParam(index);
			return info.Text(language, 1);
		}

		public BrooklynBridge3()
		{
			Init();
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
			int width = srcImg.Width, height = srcImg.Height;
			Bitmap dstImg = MyImage.NewImage(srcImg, info.Color2);
			Bitmap img = MyImage.Clone(srcImg);
			if (info.Bool1)
				edgePreservingBlur.Apply(ref img);
			Threshold threshold = new Threshold(info.Int1, 255, info.Color1, Color.White);
			Bitmap silhouette = threshold.Apply(img);
			Util.DisposeImage(ref img);
			using (Graphics g = Graphics.FromImage(dstImg))
			using (SolidBrush brush = new SolidBrush(info.Color3))
			using (Pen band = new Pen(info.Color4, System.Math.Max(2, (width + height) / 40)))
			using (ImageAttributes attributes = new ImageAttributes())
			{
				g.SmoothingMode = SmoothingMode.AntiAlias;
				PointF[] lower = { new PointF(0, height), new PointF(width, height * 0.35f), new PointF(width, height) };
				g.FillPolygon(brush, lower);
				g.DrawLine(band, 0, height, width, height * 0.35f);
				// White parts of the threshold image let the backdrop through.
				attributes.SetColorKey(Color.White, Color.White);
				g.DrawImage(silhouette, new Rectangle(0, 0, width, height), 0, 0, width, height, GraphicsUnit.Pixel, attributes);
			}
			Util.DisposeImage(ref silhouette);
			return ApplyBrush(srcImg, dstImg);
		}
	}
}
