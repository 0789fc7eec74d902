/*
 * Median filter: each output pixel takes, per color channel, the median of the pixels in a square
 * window of radius Int1 clipped to the image. Window samples are kept sorted by insertion as they
 * are gathered, and an even count averages the two middle values. Alpha comes unchanged from a
 * clone of the source.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace RenleZa
{
	public class Median:Filter
	{
		public override void Init(){
			effectType = EffectType.Median;
			info = new FilterInfo(effectType, false, false,
			                      new IntParameter(LanguageItem.DESC_BlurRadius, 1, 1, 5, LanguageItem.Radius, "px"));
		}
		public override IFilter Clone(){
			return info.Clone(new Median());
		}
		public Median() {
			Init();
		}
		public override int GetParamCount() {
			return 5;
		}
		public override void SetParam(int index) {
			// Index 0 to 4 maps to radius 1 to 5.
			info.Int1 = 1+index;
		}
		public override string GetParamName(int language, int index) {
			// Leaves Int1 at the radius being named.
			SetParam(index);
			return info.Text(language, 1);
		}
		// メディアンソートの作業部
		void Sort(int[] row, int val, int count)
		{
			// 先頭
			if (count == 0)
			{
				row[0] = val;
				return ;
			}

			// 末尾
			if (count == 1)
			{
				// 2個目の要素（先頭データの後ろ）
				if (val < row[0])
				{
					row[1] = row[0];
					row[0] = val;
				}
				// 先頭より大きい
				else
				{
					row[1] = val;
				}
				return ;
			}

			// 中間
			for (int i = 0; i < count; i++)
			{
				// row[0..count-1] is ascending; val goes before the first larger element after the
				// tail shifts right, so [3,7] with 5 becomes [3,5,7], and equal values go after
				// existing ones. row needs room for count+1 entries.
				if (val < row[i])
				{
					for (int j = count; j > i; j--)
						row[j] = row[j - 1];

					row[i] = val;
					return ;
				}
			}

			// 最後まで大きい
			row[count] = val;
		}
		// 画像の書き込み
		public unsafe override Bitmap Apply(Bitmap srcImg)
		{
			int srcWidth = srcImg.Width;
			int srcHeight = srcImg.Height;

			// 画像のロック
			BitmapData srcData = srcImg.LockBits(new Rectangle(0, 0, srcWidth, srcHeight),
			                                     ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			Bitmap bmpBuffer = (Bitmap)srcImg.Clone();
			BitmapData dstData = bmpBuffer.LockBits(new Rectangle(0, 0, srcWidth, srcHeight),
			                                        ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			
			// フィルタサイズ
			int srcStride = srcData.Stride;
			int srcOffset = srcStride - srcWidth * 4;

			int r, g, b;
			int x, y;
			int dx, dy;
			int count;
			int mIndex;
			int r_val, g_val, b_val;

			int sizeRadius = info.Int1;
			// Radius 5 gives an 11 by 11 window, so each array holds up to 121 samples.
			int sizeTotal = (sizeRadius * 2) + 1;
			int[] r_data = new int[sizeTotal * sizeTotal];
			int[] g_data = new int[sizeTotal * sizeTotal];
			int[] b_data = new int[sizeTotal * sizeTotal];

			byte* src = (byte*)srcData.Scan0.ToPointer();
			byte* dst = (byte*)dstData.Scan0.ToPointer();
			for (y = 0; y < srcHeight; y++)
			{
				for (x = 0; x < srcWidth; x++)
				{
					count = 0;

					// メディアンにデータが無いので注意
					for (dy = 0; dy < sizeTotal; dy++)
					{
						// Ｙ軸境界処理
						mIndex = dy - sizeRadius;				// 相対
						r = y + mIndex;
						if (r >= 0)
						{
							// Later rows of the window lie even lower, so the rest of the window
							// is past the bottom edge too.
							if (r > srcHeight - 1)	
								break;								// 範囲外
							
							for (dx = 0; dx < sizeTotal; dx++)
							{
								// Ｘ軸境界処理
								mIndex = dx - sizeRadius;				// 相対
								g = x + mIndex;
								if (g >= 0)
								{
									if (g > srcWidth - 1)	
										break;							// 範囲外
									// 箇所取得
									mIndex = (r - y) * srcStride + (g - x) * 4;
									byte* mPos = &src[mIndex];							// バイトアドレス取得
									
									Sort(r_data, mPos[2], count);
									Sort(g_data, mPos[1], count);
									Sort(b_data, mPos[0], count);

									count++;
								}
							}
						}
					}

					// 中間値の取得
					mIndex = count / 2;
					// Example: a corner pixel at radius 1 sees 4 samples; sorted 10, 20, 30, 40
					// give (20 + 30) >> 1 = 25.
					if (count % 2 == 1)
					{
						// 奇数
						r_val = r_data[mIndex];
						g_val = g_data[mIndex];
						b_val = b_data[mIndex];
					}
					else
					{
						// 偶数丸め
						r_val = (r_data[mIndex - 1] + r_data[mIndex]) >> 1;
						g_val = (g_data[mIndex - 1] + g_data[mIndex]) >> 1;
						b_val = (b_data[mIndex - 1] + b_data[mIndex]) >> 1;
					}

					dst[2] = (byte)((r_val < 255) ? ((r_val < 0) ? 0 : r_val) : 255);
					dst[1] = (byte)((g_val < 255) ? ((g_val < 0) ? 0 : g_val) : 255);
					dst[0] = (byte)((b_val < 255) ? ((b_val < 0) ? 0 : b_val) : 255);

					dst += 4;
					src += 4;

					// 次へ
				}

				// Skips row padding; both bitmaps share size and format, so one offset fits both.
				src += srcOffset;
				dst += srcOffset;
			}

			
			// 画像のロック解除
			bmpBuffer.UnlockBits(dstData);
			srcImg.UnlockBits(srcData);


			return ApplyBrush(srcImg, bmpBuffer);
		}
	}
}
