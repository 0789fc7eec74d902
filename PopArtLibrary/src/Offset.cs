/*
 * Shifts an image horizontally and vertically by percentages of its size, wrapping pixels around
 * the edges. Apply builds a table with one shift per pixel and passes it to Deform.OffsetFilter.
 * The result goes through the inherited ApplyBrush. SetParam provides eighteen presets that pair
 * the two percentages.
 */
using System.Drawing;
using RenleZa;
using PopArtLibrary;

namespace PopArtLibrary
{
	/// <summary>
	/// 用户定义的滤镜：Offset
	/// </summary>
	public class Offset : Filter
	{
		#region 成员函数
		/// <summary>
		/// 设置默认参数值
		/// </summary>
		public override void Init()
		{
			effectType = EffectType.Offset;
			info.Initialize(effectType, false, false, true,
				new IntParameter(LanguageItem.hOffset, 0, 0, 100, LanguageItem.hOffset, "%"),
				new IntParameter(LanguageItem.vOffset, 0, 0, 100, LanguageItem.vOffset, "%")); // 可以修改为自己的参数
		}

		/// <summary>
		/// 克隆
		/// </summary>
		/// <returns>克隆结果</returns>
		public override IFilter Clone()
		{
			return Clone(new Offset()); // 可以修改为自己滤镜类的名称
		}

		/// <summary>
		/// 获取参数个数
		/// </summary>
		/// <returns>参数个数</returns>
		public override int GetParamCount()
		{
			return 18; // 可以修改为自己定义的参数个数
		}

		/// <summary>
		/// 设置参数值
		/// </summary>
		/// <param name="index">参数下标</param>
		public override void SetParam(int index)
		{
			// Indices 0 to 8 set both offsets equally, from 10 to 90. Indices 9 to 17 move them in
			// opposite directions. For example, index 12 gives horizontal 40 and vertical 60.
			if (index < 9)
				info.Int1 = info.Int2 = 10 + 10 * index; // 可以修改为自己定义的参数值
			else
			{
				info.Int1 = 10 + 10 * (index - 9);
				info.Int2 = 90 - 10 * (index - 9);
			}
		}

		/// <summary>
		/// 获取参数值
		/// </summary>
		/// <returns>参数值</returns>
		public override string GetParamName(int language, int index)
		{
			SetParam(index);
			return info.TextInt12(language);
		}
		#endregion

		#region 构造函数
		/// <summary>
		/// 构造函数
		/// </summary>
		public Offset()
		{
			Init();
		}
		#endregion

		#region 滤镜函数
		/// <summary>
		/// 效果演示
		/// </summary>
		/// <param name="srcImg">原图</param>
		/// <returns>结果图像</returns>
		public override Bitmap Apply(Bitmap srcImg)
		{
			int h = info.Int1, v = info.Int2;
			// A shift of 0% or 100% on both axes leaves the image unchanged, so a clone is
			// returned.
			if ((h == 0 || h == 100) && (v == 0 || v == 100))
				return (Bitmap)(srcImg.Clone());
			int w = srcImg.Width, H = srcImg.Height;
			Point[,] old = new Point[w, H];
			int x, y;
			// For example, a width of 200 at 30% gives HH=60.
			int HH = h * w / 100;
			int VV = v * H / 100;
			for (int i = 0; i < w; i++)
				for (int j = 0; j < H; j++)
				{
					if (h == 0 || h == 100)
						x = 0;
					else
					x = -HH;
					// Adding w wraps a negative shift back into range. With w=200 and HH=60,
					// column 10 gets 140, so 10+140 is 150. Column 100 keeps -60, so 100-60 is 40.
					// Either way i+x stays within 0 to w-1.
					if (i + x < 0)
						x = w + x;
					if (v == 0 || v == 100)
						y = 0;
					else
						y = -VV;
					if (j + y < 0)
						y = H + y;
					old[i, j].X = x;
					old[i, j].Y = y;
				}
			return ApplyBrush(srcImg,Deform.OffsetFilter(srcImg,old));
		}
		#endregion
	}
}
