/*
 * Turns an image into a five-tone poster. The brightness value goes into a gamma pass, which can
 * be preceded by an edge-preserving blur. The corrected copy is then read pixel by pixel to choose
 * one of five palette colors, and each choice is written into a clone of the source. That clone is
 * redrawn onto a further clone, which is passed with the original to the inherited ApplyBrush.
 * Every temporary bitmap is disposed before returning.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using RenleZa;

namespace PopArtLibrary
{
	/// <summary>
	/// 用户定义的滤镜：Buddha1
	/// </summary>
	public class Buddha1 : Filter
	{
		#region 成员函数
		/// <summary>
		/// 设置默认参数值
		/// </summary>
		public override void Init()
		{
			effectType = EffectType.Buddha1;
			// Brightness starts at 80 and ranges from 10 to 500. The five colors run from darkest
			// to lightest, and Apply gives them to rising brightness bands in that order.
			info.Initialize(effectType, false, false, true,
				new IntParameter(LanguageItem.Brightness, 80, 10, 500, LanguageItem.Percent, ""),
				  null, null, null,
				new BoolParameter(LanguageItem.preprocessing, false, LanguageItem.no),
				  null, null, null,
				new ColorParameter(Color.FromArgb(98, 74, 30), LanguageItem.color1),
				new ColorParameter(Color.FromArgb(210, 178, 98), LanguageItem.color2),
				new ColorParameter(Color.FromArgb(238, 226, 116), LanguageItem.color3),
				new ColorParameter(Color.FromArgb(242, 234, 150), LanguageItem.color4),
				new ColorParameter(Color.FromArgb(255, 248, 224), LanguageItem.color5));
			// 可以修改为自己的参数
		}

		/// <summary>
		/// 克隆
		/// </summary>
		/// <returns>克隆结果</returns>
		public override IFilter Clone()
		{
			return Clone(new Buddha1()); // 可以修改为自己滤镜类的名称
		}
		#endregion

		#region 成员变量
		EdgePreservingBlur edgePreservingBlur = new EdgePreservingBlur();
		GammaCorrection gammaCorrection = new GammaCorrection();
		#endregion

		#region 构造函数
		/// <summary>
		/// 构造函数
		/// </summary>
		public Buddha1()
		{
			Init();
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
			// Preset indices 0 to 19 give brightness 50 to 240 in steps of 10. For example, index
			// 3 gives 80, which is the default.
			info.Int1 = 50 + 10 * index; // 可以修改为自己定义的参数值
		}

		/// <summary>
		/// 获取参数值
		/// </summary>
		/// <returns>参数值</returns>
		public override string GetParamName(int language, int index)
		{
			// Writing the preset into info is a side effect, so listing preset names also changes
			// the live brightness.
			SetParam(index);
			return info.TextInt1(language, 1);
		}

		/// <summary>
		/// 效果演示
		/// </summary>
		/// <param name="srcImg">原图</param>
		/// <returns>结果图像</returns>
		public override Bitmap Apply(Bitmap srcImg)
		{
			int width = srcImg.Width, height = srcImg.Height;
			// The gamma filter keeps its own settings, so the brightness must be copied into it
			// before every call.
			gammaCorrection.info.Int1 = info.Int1;
			Bitmap tempImg = null;
			if (info.Bool1)
			{
				// With preprocessing on, the blur returns a new bitmap and gamma corrects it in
				// place. Otherwise gamma returns the new bitmap itself.
				tempImg = edgePreservingBlur.Apply(srcImg);
				gammaCorrection.Apply(ref tempImg);
			}
			else
			{
				tempImg = gammaCorrection.Apply(srcImg);
			}
			Bitmap backup = (Bitmap)(srcImg.Clone());
			BitmapData backupData = Utility.LockBits(backup, width, height);
			// Each pixel is four bytes in B, G, R, A order, so pOut[2] is red, pOut[1] is green
			// and pOut[0] is blue.
			BitmapData tempData = Utility.LockBits(tempImg, width, height, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			// This is the padding at the end of each row. It is skipped after every row so that
			// both pointers start the next row correctly.
			int quardPixels = (tempData.Stride - width * 4);
			unsafe
			{
				byte* pOut = (byte*)(tempData.Scan0.ToPointer());
				byte* p = (byte*)(backupData.Scan0.ToPointer());
				for (int i = 0; i < height; i++)
				{
					for (int j = 0; j < width; j++, pOut += 4, p += 4)
					{
						// A pixel goes to the first band whose limit all three channels are under,
						// so its largest channel decides. For example, R=100, G=50, B=30 fails the
						// 64 test on red and gets Color2. Alpha is left as in the source.
						if (pOut[2] < 64 && pOut[1] < 64 && pOut[0] < 64)
						{
							p[2] = info.Color1.R;
							p[1] = info.Color1.G;
							p[0] = info.Color1.B;
						}
						else if (pOut[2] < 128 && pOut[1] < 128 && pOut[0] < 128)
						{
							p[2] = info.Color2.R;
							p[1] = info.Color2.G;
							p[0] = info.Color2.B;
						}
						else if (pOut[2] < 164 && pOut[1] < 164 && pOut[0] < 164)
						{
							p[2] = info.Color3.R;
							p[1] = info.Color3.G;
							p[0] = info.Color3.B;
						}
						else if (pOut[2] < 192 && pOut[1] < 192 && pOut[0] < 192)
						{
							p[2] = info.Color4.R;
							p[1] = info.Color4.G;
							p[0] = info.Color4.B;
						}
						else
						{
							p[2] = info.Color5.R;
							p[1] = info.Color5.G;
							p[0] = info.Color5.B;
						}
					}
					pOut += quardPixels;
					p += quardPixels;
				}
			}
			Utility.UnlockBits(backup, backupData);
			Utility.UnlockBits(tempImg, tempData);
			Utility.DisposeImage(ref tempImg);
			int maxValue = Math.Min(backup.Width, backup.Height);
			int offset = maxValue / 30;
			Bitmap dImage = (Bitmap)backup.Clone();
			Graphics gDraw = Graphics.FromImage(dImage);
			Rectangle dRect = new Rectangle(0, 0, backup.Width, backup.Height);
			gDraw.DrawImage(backup, dRect, 0, 0, backup.Width - 1, backup.Height, GraphicsUnit.Pixel);
			gDraw.Dispose();gDraw = null;
			Utility.DisposeImage(ref backup);
			return ApplyBrush(srcImg, dImage);
		}
		#endregion
	}
}
