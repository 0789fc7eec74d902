/*
 * Encodes a 24-bit copy of the image as JPEG into memory at quality Int1, then decodes it and
 * converts it to 32-bit. The source alpha is copied back before the brush is applied.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace RenleZa
{
	/// <summary>
	/// Shows what JPEG compression at quality Int1 (1..100) does to the image: the image is
	/// encoded and decoded again; its alpha is kept.
	/// </summary>
	public class JPGQuality : Filter
	{
		public override void Init()
		{
			effectType = EffectType.JPGQuality;
			info.Initialize(effectType, false, false, true,
				new IntParameter[] { new IntParameter(LanguageItem.Quality, 20, 1, 100, LanguageItem.Quality, "%") },
				(BoolParameter[])null, (ColorParameter[])null, (ListParameter[])null);
		}

		public override IFilter Clone()
		{
			return info.Clone(new JPGQuality());
		}

		public override int GetParamCount()
		{
			return 20;
		}

		public override void SetParam(int index)
		{
			// Index 0 to 19 gives qualities 5 to 100 in steps of 5.
			info.Int1 = 5 + 5 * index;
		}

		public override string GetParamName(int language, int index)
		{
			SetParam(index);
			return info.Text(language, 1);
		}

		public JPGQuality()
		{
			Init();
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
			EncoderParameters parameters = new EncoderParameters(1);
			parameters.Param[0] = new EncoderParameter(Encoder.Quality, (long)info.Int1);
			Bitmap dstImg;
			using (MemoryStream stream = new MemoryStream())
			{
				// JPEG holds no alpha channel, so the image is encoded from a 24-bit copy.
				using (Bitmap rgb = MyImage.Clone(srcImg, PixelFormat.Format24bppRgb))
					rgb.Save(stream, MyImage.GetImageCodecInfo(ImageFormat.Jpeg), parameters);
				// Rewinds the stream so that decoding starts at the first byte written.
				stream.Position = 0;
				// A Bitmap loaded from a stream needs that stream for its whole life, so it is
				// cloned before the stream is disposed.
				using (Bitmap jpg = new Bitmap(stream))
					dstImg = MyImage.Clone(jpg, PixelFormat.Format32bppArgb);
			}
			parameters.Dispose();
			MyImage.CopyAlpha(srcImg, dstImg);
			return ApplyBrush(srcImg, dstImg);
		}
	}
}
