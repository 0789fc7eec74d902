/*
 * Warps an image by blending each pixel's offset from the centre between its own position and its
 * inversion in the circle inscribed in the image, weighted by Amount/100. Apply samples every
 * output pixel at ten sub-pixel offsets, warps each sample, wraps it into the image, reads it
 * bilinearly and averages the ten colours. Amount is the only state; Save, Open and Clone carry it
 * as one integer.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace RenleZa
{
	public sealed class Kaleidoscope : Filter 
	{
		private int amount;
		
		public override void Init()
		{
			effectType = EffectType.Kaleidoscope;
			Amount = 100;
		}

		public override IFilter Clone()
		{
			// The copy gets its state by a round trip through Save and Open.
			Kaleidoscope filter = new Kaleidoscope();
			string s = Save();
			filter.Open(s);
			return filter;

		}

		public override void Open(string file)
		{
			// The setter drops values outside -200..200, leaving the previous Amount in place.
			Amount = int.Parse(file);
		}

		public override string Save()
		{
			FilterIO filterIO = new FilterIO();
			
			return filterIO.SaveInt1(Amount);
		}

		public override int GetParamCount()
		{
			return 20;
		}

		public override void SetParam(int index)
		{
			// Index 0..19 gives -150, -135, ..., 135; index 10 gives 0, which leaves the image
			// unwarped because a is then 1.
			Amount = -150 + 15 * index;
		}

		public override string GetParamName(int language, int index)
		{
			// Naming a preset also sets Amount to it, since SetParam runs first.
			SetParam(index);
			return LP.Text(language, LanguageItem.Amount) + " = " + Amount.ToString();
		}

		public Kaleidoscope()
		{
			Init();
		}

		public Kaleidoscope(int amount)
		{
			Init();
			this.Amount = amount;
		}

		public int Amount
		{

			get
			{
				return amount;
			}

			set 
			{
				if (value >= -200 && value <= 200)
				{
					amount = value;
				}
			}

		}

		public unsafe override Bitmap Apply(Bitmap srcImg)
		{
			int w = srcImg.Width;
			int h = srcImg.Height;
			float cx = w / 2.0f;
			float cy = h / 2.0f;
			// Half the shorter side, so r2 is the squared radius of the inscribed circle.
			float radius = (float)Math.Min(cx, cy);
			float r2 = radius * radius;
			float am = (float)this.Amount / 100.0f;

			//SuperSampling
			int ss = 3;
			int SS = ss * ss + 1;
			PointF[] points = new PointF[SS];
			PointF p = new PointF(0, 0);
			int index = 0;
			for (index = 0; index < SS; index++)
			{
				// sx is the fractional part of index*3/10 and sy is index/10, spreading ten
				// samples over the pixel; index 4 gives (0.2, 0.4).
				double sx = (double)(index * ss) / (double)SS;
				double sy = (double)(index) / (double)SS;
				sx = sx - (int)sx;
				points[index] = new PointF((float)sx, (float)sy);
			}

			Bitmap dstImg = (Bitmap)srcImg.Clone();

			BitmapData dstData = dstImg.LockBits(new Rectangle(0, 0, w, h), System.Drawing.Imaging.ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			BitmapData srcData = srcImg.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

			int dstOffset = dstData.Stride - w * 4;
			byte* src = (byte*)(srcData.Scan0.ToPointer());
			byte* src0 = src;
			byte* dst = (byte*)(dstData.Scan0.ToPointer());

			int x; int y;
			float vx; float vy;
			float cr; float cg; float cb;
			float dx; float dy;
			float a; float u; float v;
			float w1; float w2;
			int xx; int yy;
			float p1; float p2; float p3; float p4;

			float tr; float tg; float tb; float tp;

			byte* pix;

			for (y = 0; y < h; y++)
			{
				vy = (float)(y - cy);

				for (x = 0; x < w; x++)
				{
					cr = 0.0f; cg = 0.0f; cb = 0.0f;
					vx = (float)x - cx;					
					foreach (PointF sampling in points)
					{
						//do transform
						dx = vx + sampling.X;
						dy = vy - sampling.Y;
						// With am = 0 this is 1, the identity; with am = 1 a point at distance d
						// moves to distance r2/d. When both sides are even, the centre pixel's
						// first sample has d = 0, which is why that pixel is overwritten after the
						// loop.
						a = 1.0f * (1.0f - am) + 1.0f * r2 / (dx * dx + dy * dy) * am;
						u = dx * a; v = dy * a;
						// The cast truncates toward zero and % keeps the sign, so negatives are
						// wrapped by adding the size: with w = 100, -3.4 becomes -3 and then 97.
						xx = (int)(u + cx) % w;
						yy = (int)(v + cy) % h;
						if (xx < 0) xx = w + xx;
						if (yy < 0) yy = h + yy;
						//get
						tr = 0; tg = 0; tb = 0; tp = 0;
						// The fractional parts are the bilinear weights; they lie in [0,1), so w1
						// and w2 stay above zero and tp is never zero.
						u = u - (float)Math.Floor(u); v = v - (float)Math.Floor(v);
						w1 = 1.0f - u; w2 = 1.0f - v;

						//get original colors
						p1 = 0; p2 = 0; p3 = 0; p4 = 0;
						pix = (byte*)((long)src0 + (long)srcData.Stride * (long)(yy) + (long)4 * (long)(xx));
						// In Format32bppArgb memory the bytes run blue, green, red, alpha; alpha
						// is never written and keeps the cloned value.
						p1 = *(pix + 2); p2 = *(pix + 1); p3 = *pix; p4 = 1;
						tr += w1 * w2 * p1;
						tg += w1 * w2 * p2;
						tb += w1 * w2 * p3;
						tp += w1 * w2 * p4;
						//right
						if (xx < w - 1)
						{
							pix = (byte*)((long)src0 + (long)srcData.Stride * (long)(yy) + (long)4 * (long)(xx + 1));
							p1 = *(pix + 2); p2 = *(pix + 1); p3 = *pix; p4 = 1;
							tr += u * w2 * p1;
							tg += u * w2 * p2;
							tb += u * w2 * p3;
							tp += u * w2 * p4;
						}
						//down
						if (yy < h - 1)
						{
							pix = (byte*)((long)src0 + (long)srcData.Stride * (long)(yy + 1) + (long)4 * (long)(xx));
							p1 = *(pix + 2); p2 = *(pix + 1); p3 = *pix; p4 = 1;
							tr += w1 * v * p1;
							tg += w1 * v * p2;
							tb += w1 * v * p3;
							tp += w1 * v * p4;
						}
						//right-down
						if (xx < w - 1 && yy < h - 1)
						{
							pix = (byte*)((long)src0 + (long)srcData.Stride * (long)(yy + 1) + (long)4 * (long)(xx + 1));
							p1 = *(pix + 2); p2 = *(pix + 1); p3 = *pix; p4 = 1;
							tr += u * v * p1;
							tg += u * v * p2;
							tb += u * v * p3;
							tp += u * v * p4;
						}

						// Dividing by tp, the sum of the weights actually used, renormalises
						// samples whose right or bottom neighbours fell off the edge.
						cr += tr / tp;
						cg += tg / tp;
						cb += tb / tp;
					}

					*(dst + 2) = (byte)(cr / SS);//r
					*(dst + 1) = (byte)(cg / SS);//g
					*(dst) = (byte)(cb / SS);//b

					src = src + 4;
					dst = dst + 4;
				}

				src = src + dstOffset;
				dst = dst + dstOffset;

			}

			dstImg.UnlockBits(dstData);
			srcImg.UnlockBits(srcData);

			//center interpolation
			Util.SetPixel(dstImg, (int)(dstImg.Width / 2), (int)(dstImg.Height / 2), Util.GetPixel(dstImg, (int)(dstImg.Width / 2) - 1, (int)(dstImg.Height / 2)));

			// The result goes through ApplyBrush together with the unwarped source.
			return ApplyBrush(srcImg, dstImg);

		}

	}
}
