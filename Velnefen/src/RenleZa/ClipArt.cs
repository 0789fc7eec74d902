using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;

namespace RenleZa
{
	/// <summary>
	/// One clip-art picture drawn large: clip-art item ClipArtIndex, Width and Height percent of
	/// the layer, in Color1 (or gradient 1, or the image Image1) over Color2 (or gradient 2) when
	/// Background is on, softened by Blur and with an optional drop shadow.
	/// </summary>
	public class ClipArt : Filter
	{
		public List<ClipArtItem> clipArtItems = new List<ClipArtItem>();
		public int ClipArtIndex;
		public int Width = 80;
		public int Height = 80;
		public int Blur;
		public bool FlipX;
		public bool FlipY;
		public bool Background;
		public bool UseGradient1;
		public bool UseGradient2;
		public bool UseImage1;
		public string Image1 = "";
		public bool Shadow;
		public int ShadowX = 5;
		public int ShadowY = 5;
		public int ShadowStrength = 50;
		public int ShadowBlur = 10;
		public MCGradient mcGradient1 = new MCGradient();
		public MCGradient mcGradient2 = new MCGradient();
		private float scale = 1;

		public override void Init()
		{
			info = new FilterInfo(effectType, false, false, new ColorParameter(Color.Black), new ColorParameter(Color.White), new ColorParameter(Color.Black), new ColorParameter(Color.Black), new ColorParameter(Color.Black));
		}

		public ClipArt(EffectType effectType)
		{
			this.effectType = effectType;
			Init();
		}

		public ClipArt(EffectType effectType, ClipArt clipArt) : this(effectType)
		{
			clipArtItems = clipArt.clipArtItems;
			ClipArtIndex = clipArt.ClipArtIndex;
			Width = clipArt.Width;
			Height = clipArt.Height;
			Blur = clipArt.Blur;
			FlipX = clipArt.FlipX;
			FlipY = clipArt.FlipY;
			Background = clipArt.Background;
			UseGradient1 = clipArt.UseGradient1;
			UseGradient2 = clipArt.UseGradient2;
			UseImage1 = clipArt.UseImage1;
			Image1 = clipArt.Image1;
			Shadow = clipArt.Shadow;
			ShadowX = clipArt.ShadowX;
			ShadowY = clipArt.ShadowY;
			ShadowStrength = clipArt.ShadowStrength;
			ShadowBlur = clipArt.ShadowBlur;
			Color1 = clipArt.Color1;
			Color2 = clipArt.Color2;
			opacity = clipArt.opacity;
			scale = clipArt.scale;
			mcGradient1 = new MCGradient(clipArt.mcGradient1);
			mcGradient2 = new MCGradient(clipArt.mcGradient2);
		}

		public override IFilter Clone()
		{
			return new ClipArt(effectType, this);
		}

		public MCGradient GradientColor1
		{
			get { return mcGradient1; }
			set { mcGradient1 = value; }
		}

		public MCGradient GradientColor2
		{
			get { return mcGradient2; }
			set { mcGradient2 = value; }
		}

		public int Opacity
		{
			get { return opacity; }
			set { opacity = value; }
		}

		public override void ScaleFilter(float aScale, int par1)
		{
			scale *= aScale / 100;
		}

		public override void ScaleBack()
		{
			scale = 1;
		}

		/// <summary>
		/// The outline of the picture in rect, or null when there is no clip art.
		/// </summary>
		public GraphicsPath GetGraphicsPath(RectangleF rect)
		{
			if (clipArtItems == null || clipArtItems.Count == 0) return null;
			float w = rect.Width * Width / 100f, h = rect.Height * Height / 100f;
			GraphicsPath gp = clipArtItems[Math.Max(0, Math.Min(clipArtItems.Count - 1, ClipArtIndex))].gp;
			return ShapeProvider.GetGraphicsPath(gp, rect.X + (rect.Width - w) / 2, rect.Y + (rect.Height - h) / 2, w, h, 0, FlipX, FlipY, true);
		}

		private Brush GetBrush(bool first, RectangleF rect)
		{
			if (first && UseImage1 && System.IO.File.Exists(Image1))
			{
				using (Bitmap texture = MyImage.FromFile(Image1))
				{
					TextureBrush tb = new TextureBrush(texture);
					tb.ScaleTransform(rect.Width / texture.Width, rect.Height / texture.Height);
					tb.TranslateTransform(rect.X, rect.Y, MatrixOrder.Append);
					return tb;
				}
			}
			if (first ? UseGradient1 : UseGradient2)
			{
				MCGradient g = first ? mcGradient1 : mcGradient2;
				g.Opacity = opacity;
				return g.GetGradientBrush(rect);
			}
			Color c = first ? Color1 : Color2;
			return new SolidBrush(Color.FromArgb(c.A * opacity / 100, c));
		}

		public override unsafe Bitmap Apply(Bitmap srcImg)
		{
			RectangleF rect = new RectangleF(0, 0, srcImg.Width, srcImg.Height);
			Bitmap picture = MyImage.NewImage(srcImg);
			using (GraphicsPath gp = GetGraphicsPath(rect))
			{
				if (gp != null)
				{
					using (Graphics g = Graphics.FromImage(picture))
					using (Brush brush = GetBrush(true, rect))
					{
						g.SmoothingMode = SmoothingMode.AntiAlias;
						g.FillPath(brush, gp);
					}
				}
			}
			if (Blur >= 5)
				(new GaussianBlur((int)(Blur * scale))).Apply(ref picture);
			Bitmap dstImg = MyImage.NewImage(srcImg);
			using (Graphics g = Graphics.FromImage(dstImg))
			{
				if (Background)
				{
					using (Brush brush = GetBrush(false, rect))
						g.FillRectangle(brush, rect);
				}
				if (Shadow)
				{
					Bitmap shadow = MyImage.NewImage(picture, Color.Black);
					MyImage.CopyAlpha(picture, shadow);
					using (System.Drawing.Imaging.ImageAttributes ia = MyGraphics.GetImageAttributes(ShadowStrength))
					{
						if (ShadowBlur >= 5)
							(new GaussianBlur((int)(ShadowBlur * scale))).Apply(ref shadow);
						g.DrawImage(shadow, new Rectangle((int)(ShadowX * scale), (int)(ShadowY * scale), shadow.Width, shadow.Height), 0, 0, shadow.Width, shadow.Height, GraphicsUnit.Pixel, ia);
					}
					shadow.Dispose();
				}
				g.DrawImage(picture, 0, 0, picture.Width, picture.Height);
			}
			picture.Dispose();
			return dstImg;
		}

		public override void Draw(Graphics g, RectangleF layoutRectangle, GraphicsPath layoutGraphicsPath, float rotationAngle)
		{
			Rectangle r = Rectangle.Round(layoutRectangle);
			using (Bitmap bm = MyImage.NewImage(g, Math.Max(1, r.Width), Math.Max(1, r.Height)))
			using (Bitmap img = Apply(bm))
				g.DrawImage(img, r.X, r.Y, img.Width, img.Height);
		}

		/// <summary>
		/// Random picture size, colours, gradients and shadow (offset by a fiftieth of maxSize, the
		/// smaller image side); with all also a random picture.
		/// </summary>
		public void RandomValues(bool all, int maxSize)
		{
			if (all && clipArtItems != null && clipArtItems.Count > 0)
				ClipArtIndex = rand.Next(clipArtItems.Count);
			Width = Height = 50 + rand.Next(51);
			Color1 = ColorSpace.PMS.RandomColor(rand, true);
			Color2 = ColorSpace.PMS.GetLightColor(rand);
			UseGradient1 = rand.Next(3) == 0;
			UseGradient2 = rand.Next(3) == 0;
			if (UseGradient1) { UseImage1 = false; mcGradient1.RandomValues(); }
			if (UseGradient2) mcGradient2.RandomValues();
			Blur = 0;
			Shadow = rand.Next(2) == 0;
			ShadowX = ShadowY = Math.Max(1, maxSize / 50);
		}

		public override void Dispose()
		{
			mcGradient1.Dispose();
			mcGradient2.Dispose();
		}
	}
}
