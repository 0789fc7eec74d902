/*
 * Overlays an embedded artwork bitmap on a grayscale version of the photo. The constructor taking
 * only an effect type picks one of three resources by that type, and the other constructor takes a
 * bitmap directly. Apply clears a copy of the source to white and resizes the artwork to the
 * photo's size. It then mixes per channel, so white artwork areas stay white and dark areas reveal
 * the grayscale photo. The result goes through ApplyBrush.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Reflection;
using RenleZa;

namespace Velnefen
{
	// ******************************************************************
	public class Ruminations: Filter
	{
		private Bitmap	bm;

		public override void Init()
		{
		}

		// ------------------------------------------------------------------
		public override IFilter Clone()
		{
			// The artwork bitmap is cloned so that each filter instance owns its own copy.
			return new Ruminations(effectType, (bm != null) ? (Bitmap)bm.Clone() : null);
		}
		public override void Open(string file)
		{
		}
		public override string Save()
		{
			return "";
		}

		// ------------------------------------------------------------------
		public Ruminations(EffectType effectType, Bitmap img)
		{
			// effectType is set before Init is called. Init is empty here, and effectType is not
			// set anywhere else.
			this.effectType	= effectType;
			Init();
			bm				= img;
		}
		public Ruminations(EffectType effectType)
		{
			this.effectType = effectType;
			Init();

			Assembly asm = Assembly.GetExecutingAssembly();

			// Any other effect type leaves bm null, and Apply would then pass null to Resize.
			if (effectType == EffectType.Ruminations)
				bm = MyImage.FromResource(asm, "Velnefen.Resources.Ruminations.Ace.bmp");
			else if (effectType == EffectType.Ruminations_John)
				bm = MyImage.FromResource(asm, "Velnefen.Resources.Ruminations.John.bmp");
			else if (effectType == EffectType.Ruminations_Jap)
				bm = MyImage.FromResource(asm, "Velnefen.Resources.Ruminations.Jap.bmp");
		}

		// ************************************************************************
		public override Bitmap Apply(Bitmap srcImg)
		{
			int width, height;

			width	= srcImg.Width;
			height	= srcImg.Height;

			Bitmap dstImg = (Bitmap)srcImg.Clone();
			Graphics g = Graphics.FromImage(dstImg);
			// The white base is what shows wherever the artwork is white. It also sets the output
			// alpha to opaque, because the loop below writes only colour channels.
			g.Clear(Color.White);
			g.Dispose();
			g = null;

			// scale image to fit
			Resize resize	= new Resize(width, height, InterpolationMode.HighQualityBicubic);
			// The resize is done on each call. The resized copy is disposed after blending, and bm
			// itself is kept.
			Bitmap modifImg = resize.Apply(bm);
			resize.Dispose();

			Grayscale grayscale = new Grayscale(95);
			Bitmap grayImg = grayscale.Apply(srcImg);

			BitmapData dstData  = dstImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			BitmapData grayData = grayImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			BitmapData modData	= modifImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			// One padding value serves all three buffers, which share the size and the 32bpp ARGB
			// format.
			int offset			= grayData.Stride - width * 4;

			unsafe
			{
				byte * p_gray		= (byte *)grayData.Scan0.ToPointer();
				byte * p_dst		= (byte *)dstData.Scan0.ToPointer();
				byte * p_mod		= (byte *)modData.Scan0.ToPointer();

				for (int y = 0; y < height; y ++)
				{
					for (int x = 0; x < width; x ++)
					{
						// The art channel picks between the gray value and white. At 0 the gray
						// value is kept, at 255 white is kept, and at 100 over gray 180 white 255
						// the result is (155*180 + 100*255)/255 = 209.
						p_dst[2] = (byte)(((255 - p_mod[2]) * p_gray[2] + p_mod[2] * p_dst[2]) / 255);
						p_dst[1] = (byte)(((255 - p_mod[1]) * p_gray[1] + p_mod[1] * p_dst[1]) / 255);
						p_dst[0] = (byte)(((255 - p_mod[0]) * p_gray[0] + p_mod[0] * p_dst[0]) / 255);

						p_dst	+= 4;
						p_gray	+= 4;
						p_mod	+= 4;
					} // end for
					p_dst	+= offset;
					p_gray	+= offset;
					p_mod	+= offset;
				} // end for
			}

			dstImg.UnlockBits(dstData);
			grayImg.UnlockBits(grayData);
			modifImg.UnlockBits(modData);

			Utility.DisposeImage(ref grayImg);
			Utility.DisposeImage(ref modifImg);
			// *********************************************************
			return ApplyBrush(srcImg, dstImg);
		}
	}
}
