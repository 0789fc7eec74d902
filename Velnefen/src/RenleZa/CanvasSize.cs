using System.Drawing;

namespace RenleZa
{
	/// <summary>
	/// Changes the canvas size without scaling the image. A caller can give the new canvas
	/// (NewSize), the part of the image to take (SrcRect) and where to put it (DstRect); the rest
	/// of the canvas takes FillColor. Without NewSize the canvas is Int1 percent of the width and
	/// Int2 percent of the height, with the whole image in its centre.
	/// </summary>
	public class CanvasSize : Filter
	{
		private Rectangle newSize = Rectangle.Empty;
		private Rectangle srcRect = Rectangle.Empty;
		private Rectangle dstRect = Rectangle.Empty;

		public override void Init()
		{
			effectType = EffectType.CanvasSize;
			info.Initialize(effectType, true, false, true,
				new IntParameter[] {
					new IntParameter(LanguageItem.Width, 120, 10, 400, LanguageItem.Width, "%"),
					new IntParameter(LanguageItem.Height, 120, 10, 400, LanguageItem.Height, "%") },
				(BoolParameter[])null,
				new ColorParameter[] { new ColorParameter(LanguageItem.FillColor, Color.White, LanguageItem.FillColor) },
				(ListParameter[])null);
		}

		public override IFilter Clone()
		{
			CanvasSize copy = (CanvasSize)info.Clone(new CanvasSize());
			copy.newSize = newSize;
			copy.srcRect = srcRect;
			copy.dstRect = dstRect;
			return copy;
		}

		public CanvasSize()
		{
			Init();
		}

		public Rectangle NewSize
		{
			set { newSize = value; }
		}

		public Rectangle SrcRect
		{
			get { return srcRect; }
			set { srcRect = value; }
		}

		public Rectangle DstRect
		{
			set { dstRect = value; }
		}

		public Color FillColor
		{
			set { info.Color1 = value; }
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
			int width = newSize.Width > 0 ? newSize.Width : srcImg.Width * info.Int1 / 100;
			int height = newSize.Height > 0 ? newSize.Height : srcImg.Height * info.Int2 / 100;
			Rectangle src = srcRect.IsEmpty ? new Rectangle(0, 0, srcImg.Width, srcImg.Height) : srcRect;
			Rectangle dst = dstRect.IsEmpty ? new Rectangle((width - src.Width) / 2, (height - src.Height) / 2, src.Width, src.Height) : dstRect;
			Bitmap dstImg = MyImage.NewImage(srcImg, System.Math.Max(1, width), System.Math.Max(1, height));
			using (Graphics g = Graphics.FromImage(dstImg))
			{
				g.Clear(info.Color1);
				g.DrawImage(srcImg, dst, src, GraphicsUnit.Pixel);
			}
			return dstImg;
		}
	}
}
