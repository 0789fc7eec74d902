using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using RenleZa;

namespace PopArtLibrary
{
	/// 
	/// Class Name:			OilPainting
	/// Function:			Bia sơn dầu, lấy màu trung bình của ô vuông.
	/// Lấy số lần xuất hiện nhiều nhất của mỗi cường độ màu được quét.
	/// 
	public class OilPainting : Filter
	{
		// Khởi tạo
		public override void Init()
		{
			effectType = EffectType.OilPainting;
			info.Initialize(effectType, false, false, true,
				new IntParameter(LanguageItem.BrushSize, 2, 1, 8, LanguageItem.Radius, ""),
				new IntParameter(LanguageItem.Coarseness, 50, 3, 255, LanguageItem.Levels, "")
				);
		}

		public override IFilter Clone()
		{
			return Clone(new OilPainting());
		}

		// Số lượng tham số
		public override int GetParamCount()
		{
			return 2 * 4;
		}

		// Gán các tham số
		public override void SetParam(int index)
		{
			// Presets set only the brush radius, 1 to 8. Coarseness keeps its current value.
			info.Int1 = 1 + index;
		}

		public override string GetParamName(int language, int index)
		{
			SetParam(index);
			return info.TextInt1(language, 1);
		}

		// Khởi tạo
		public OilPainting()
		{
			Init();
		}

		// Khởi tạo
		public OilPainting(int brushSize, int coarseness)
		{
			Init();
			info.Int1 = brushSize;
			info.Int2 = coarseness;
		}

		// Filter
		public unsafe override Bitmap Apply(Bitmap srcImg)
		{
			// Kích thước ảnh nguồn
			int iWidth = srcImg.Width;
			int iHeight = srcImg.Height;

			// Tạo ảnh mới
			Bitmap newImage = (Bitmap)srcImg.Clone();

			// Khóa bit dữ liệu
			BitmapData srcData = Utility.LockBits(srcImg, iWidth, iHeight, ImageLockMode.ReadOnly);
			BitmapData dstData = Utility.LockBits(newImage, iWidth, iHeight);
			int intensity = 1 + info.Int2;
			// Bins cover intensities 0 to Int2 inclusive.
			int[] pixels = new int[intensity];
			uint[] avgR = new uint[intensity];
			uint[] avgG = new uint[intensity];
			uint[] avgB = new uint[intensity];
			byte currentIntensity;
			int stride = srcData.Stride;
			// The loops step four bytes per pixel, so this skips the row padding. The destination
			// is a clone of the same size and reuses the source stride.
			int offset = stride - iWidth * 4;

			int i, j, k, x, l, m;

			int brushSize = info.Int1;
			int rangeSize = info.Int1 * 2 + 1;

			// Quét qua tất cả điểm trên ảnh
			byte* src = (byte*)srcData.Scan0.ToPointer();
			byte* dst = (byte*)dstData.Scan0.ToPointer();
			byte* p;
			for (int y = 0; y < iHeight; y++)
			{
				for (int x0 = 0; x0 < iWidth; x0++, src += 4, dst += 4)
				{
					// Khởi tạo
					for (i = 0; i < intensity; i++)
					{
						pixels[i] = 0;
						avgR[i] = avgG[i] = avgB[i] = 0;
					}

					// Quét qua vùng lân cận
					for (i = 0; i < rangeSize; i++)
					{
						k = i - brushSize;
						x = y + k;
						// Rows and columns outside the image are dropped, so edge pixels are
						// averaged over fewer samples.
						if (x < 0) continue;
						if (x > iHeight - 1) break;
						for (j = 0; j < rangeSize; j++)
						{
							l = j - brushSize;
							m = x0 + l;
							if (m < 0) continue;
							if (m > iWidth - 1) break;

							// Truy xuất điểm
							p = &src[k * stride + l * 4];

							// Lấy cường độ
							currentIntensity = (byte)((p[2] * 299 + p[1] * 587 + p[0] * 114) * info.Int2 / 255000);

							// Cập nhật pixel chứa cường độ.
							pixels[currentIntensity]++;

							// Tổng hợp giá trị màu trên cường độ tìm được.
							avgR[currentIntensity] += p[2];
							avgG[currentIntensity] += p[1];
							avgB[currentIntensity] += p[0];
						}
					}

					// Chuẩn hóa giá trị màu
					byte k0 = 0;
					int maxInstance = 0;
					// Strict comparison keeps the lowest bin on ties. The center pixel is always
					// counted, so maxInstance is at least 1.
					for (int i0 = 0; i0 <= info.Int2; i0++)
					{
						if (pixels[i0] > maxInstance)
						{
							k0 = (byte)i0;
							maxInstance = pixels[i0];
						}
					}
					// This writes the average color of the most common intensity. Alpha is left as
					// cloned.
					dst[2] = (byte)(avgR[k0] / maxInstance);
					dst[1] = (byte)(avgG[k0] / maxInstance);
					dst[0] = (byte)(avgB[k0] / maxInstance);
				}
				src += offset;
				dst += offset;
			}

			// Mở khóa bit
			Utility.UnlockBits(newImage, dstData);
			Utility.UnlockBits(srcImg, srcData);
			return ApplyBrush(srcImg, newImage);
		}
	}
}
