/*
 * Builds a framed poster from an already thresholded image on a canvas 1.2 times the source size.
 * The layers are the centred threshold image, a keyed shape frame and an outline. In preview, or
 * when layers are not exported, everything is drawn onto the returned canvas. Otherwise each
 * element is added to layerInfo and bgImg gets the empty canvas. InitParams sets the palette both
 * at construction and whenever Init resets defaults.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using RenleZa;

namespace PopArtLibrary
{
	/// <summary>
	/// 用户定义的滤镜：CocaCola
	/// </summary>
	public class CocaCola2 : VectorThreshold
	{
		#region 成员函数
		/// <summary>
		/// 克隆
		/// </summary>
		/// <returns>克隆结果</returns>
		public override IFilter Clone()
		{
			return Clone(new CocaCola2()); // 可以修改为自己滤镜类的名称
		}
		#endregion

		#region 滤镜函数
		/// <summary>
		/// 获取参数个数
		/// </summary>
		/// <returns>参数个数</returns>
		public override int GetParamCount()
		{
			return 20; // 可以修改为自己定义的参数个数
		}

		/// <summary>
		/// 设置参数值
		/// </summary>
		/// <param name="index">参数下标</param>
		public override void SetParam(int index)
		{
			// Indices 0 to 19 give Int1 values 50 to 145 in steps of 5.
			info.Int1 = 50 + 5 * index; // 可以修改为自己定义的参数值
		}

		/// <summary>
		/// 获取参数值
		/// </summary>
		/// <returns>参数值</returns>
		public override string GetParamName(int language, int index)
		{
			SetParam(index);
			return info.TextInt1(language, 1);
		}
		#endregion

		#region 构造函数
		/// <summary>
		/// 构造函数
		/// </summary>
		public CocaCola2() : base(EffectType.CocaCola2)
		{
			effectType = EffectType.CocaCola2;
			hasColorPalette = true;
			InitParams();
		}
		#endregion

		#region 滤镜函数
		/// <summary>
		/// 设置默认参数值
		/// </summary>
		public override void Init()
		{
			base.Init();
			// This reapplies the palette after the base defaults, so a reset keeps these colors
			// rather than the base ones.
			InitParams();
		}

		private void InitParams()
		{
			// Only the value of the first color is replaced, so its existing label is kept. The
			// other four slots get new parameters with their own labels.
			info.colorPar[0].Value = Color.Red;
			info.colorPar[1] = new ColorParameter(Color.White, LanguageItem.color2);
			info.colorPar[2] = new ColorParameter(Color.FromArgb(14, 54, 20), LanguageItem.color3);
			info.colorPar[3] = new ColorParameter(Color.FromArgb(90, 132, 90), LanguageItem.color4);
			info.colorPar[4] = new ColorParameter(Color.FromArgb(255,180, 116), LanguageItem.color5);
		}

		/// <summary>
		/// Threshold特效
		/// </summary>
		/// <param name="srcImg">原图</param>
		/// <param name="thresholdImg">阈值图像</param>
		/// <returns>结果图像</returns>
		public override Bitmap ApplyEffect(Bitmap srcImg, Bitmap thresholdImg, int language)
		{
			// Clearing first keeps layers from an earlier call from piling up.
			layerInfo.Clear();
			// The canvas is filled with Color2. For example, a 1000x800 source gives a 1200x960
			// canvas.
			Bitmap backimg = MyImage.NewImage(srcImg, (int)(srcImg.Width * 1.2), (int)(srcImg.Height * 1.2), info.Color2);
			if (exportLayers && !isPreview)
			{
				bgImg = (Bitmap)backimg.Clone();
			}
			using (Graphics g = Graphics.FromImage(backimg))
			{
				if (exportLayers && !isPreview)
				{
					// An offset of one tenth of the source size centres the image, because the
					// canvas adds one tenth on each side. For 1000x800 the offset is (100, 80).
					layerInfo.Add(new LayerInfo((Bitmap)thresholdImg.Clone(), LP.Text(language, LanguageItem.topicImage), srcImg.Width / 10, srcImg.Height / 10, 0, 100));
				}
				else
				{
					g.DrawImage(thresholdImg, new Rectangle(srcImg.Width / 10, srcImg.Height / 10, srcImg.Width, srcImg.Height), 0, 0, srcImg.Width, srcImg.Height, GraphicsUnit.Pixel);
				}

				// The border is 2% of the larger canvas side. For a 1200x960 canvas it is 24,
				// leaving an inner image of 1152x912.
				int border = (int)Math.Max(0.02 * backimg.Width, 0.02 * backimg.Height);
				Bitmap img = MyImage.NewImage(backimg, backimg.Width - 2 * border, backimg.Height - 2 * border);
				Shape local2 = new Shape();
				local2.OpenCSV(40);
				local2.Color1 = info.Color3;
				local2.Color2 = info.Color4;
				local2.Color3 = info.Color4;
				local2.Apply(ref img);

				Color colorKey = info.Color2;
				local2.OpenCSV(41);
				local2.Border = false;
				local2.Color1 = colorKey;
				// The second shape is filled with Color2, which is used as the color key below.
				// The key turns those areas transparent when the frame is composited, and so does
				// anything else in Color2.
				local2.Apply(ref img);
				using (ImageAttributes imageAtt = new ImageAttributes())
				{
					imageAtt.SetColorKey(colorKey, colorKey);
					if (exportLayers && !isPreview)
					{
						Bitmap layerImg = MyImage.NewImage(backimg);
						using (Graphics gShape = Graphics.FromImage(layerImg))
						{
							gShape.DrawImage(img, new Rectangle(border, border, img.Width, img.Height), 0, 0, img.Width, img.Height, GraphicsUnit.Pixel, imageAtt);
						}
						layerInfo.Add(new LayerInfo((Bitmap)layerImg.Clone(), LP.Text(language, LanguageItem.frame) + "2", 100));
					}
					else
					{
						g.DrawImage(img, new Rectangle(border, border, img.Width, img.Height), 0, 0, img.Width, img.Height, GraphicsUnit.Pixel, imageAtt);
					}
				}

				local2.BorderColor = info.Color5;
				local2.Border = true;
				local2.Fill = false;
				// A border of 24 gives an outline width of 13.
				local2.BorderWidth = 1 + border / 2;
				// The multiplication happens before the division, so the shape size is scaled by
				// the inner-to-canvas ratio without losing precision first. The +1 keeps the
				// result from truncating short.
				local2.Width = local2.Width * img.Width / backimg.Width + 1;
				local2.Height = local2.Height * img.Height / backimg.Height + 1;
				Utility.DisposeImage(ref img);
				if (exportLayers && !isPreview)
				{
					Bitmap layerImg = MyImage.NewImage(backimg);
					local2.Apply(ref layerImg);
					layerInfo.Add(new LayerInfo(layerImg, LP.Text(language, LanguageItem.frame) + "3", 100));
				}
				else
				{
					local2.Apply(ref backimg);
				}
			}
			return backimg;
		}
		#endregion
	}
}
