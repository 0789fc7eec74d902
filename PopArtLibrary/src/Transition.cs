/*
 * Combines two images into one frame of a transition, chosen by the TransitionEffect value, at a
 * progress of par1 out of par2. If one image is missing, a copy of the other is returned, and if
 * both are missing the result is null. HStretch and VStretch draw the second image scaled into a
 * centered band over a copy of the first. Every other effect locks all three bitmaps as 32-bit
 * ARGB and picks or blends each output pixel from the two sources. That pixel path works on the
 * area both sources share, and the output has that size.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

using System.Xml.Serialization;

using RenleZa;

namespace PopArtLibrary
{   
	public class Transition : Filter
	{
        // PROPERTY
        TransitionEffect effect;
 
        /// <summary>
        /// Only the effect type is set here; no parameter info is initialized for this filter.
        /// </summary>
        public override void Init()
        {
            effectType = EffectType.Transition;
		}
		
		/// <summary>
		/// The copy is built from the current effect value only.
		/// </summary>
		public override IFilter Clone()
        {
            return new Transition(effect);
		}
			
		/// <summary>
		/// This constructor leaves the effect at its default enum value until TransitionEffect is
		/// assigned.
		/// </summary>
		protected Transition() 
		{
            Init();
        }

		public Transition(TransitionEffect transitionEffect) 
		{
			Init();
			this.TransitionEffect = transitionEffect;
		}

        public TransitionEffect TransitionEffect
        {
            get { return effect; }
            set { effect = value; }
        }

        /// <summary>
        /// The output is a copy of the first image at its full size, with the whole second image
        /// drawn scaled into a centered band. HStretch scales the band's height and VStretch its
        /// width, by par1/par2.
        /// </summary>
        private Bitmap Stretch(Bitmap srcImg1, Bitmap srcImg2, int par1, int par2)
        {
            Bitmap dstImg = MyImage.Clone(srcImg1);
            try
            {
                Graphics gr = Graphics.FromImage(dstImg);
                gr.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBilinear;
                gr.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.Half;
                gr.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                if (effect == TransitionEffect.HStretch)
                {
                    // Example: height 400 with par1 1 and par2 4 gives a 100 px band whose top is
                    // at (400-100)/2 = 150. When par1 equals par2 the band fills the whole height.
                    int newHeight = par1 * dstImg.Height / par2;
                    gr.DrawImage(srcImg2, new Rectangle(0, (dstImg.Height - newHeight) / 2, dstImg.Width, newHeight), new Rectangle(0, 0, srcImg2.Width, srcImg2.Height), GraphicsUnit.Pixel);
                }
                else if (effect == TransitionEffect.VStretch)
                {
                    int newWidth = par1 * dstImg.Width / par2;
                    gr.DrawImage(srcImg2, new Rectangle((dstImg.Width - newWidth) / 2, 0, newWidth, dstImg.Height), new Rectangle(0, 0, srcImg2.Width, srcImg2.Height), GraphicsUnit.Pixel);
                }
                gr.Dispose();
                gr = null;
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(ex);
            }
            return dstImg;
        }

        public override unsafe Bitmap Apply(System.Drawing.Bitmap srcImg1, System.Drawing.Bitmap srcImg2, int par1, int par2)
        {
            // The null checks come first, so later code can read both images' sizes.
            if ((srcImg1 == null) && (srcImg2 == null)) return null;
            else if (srcImg1 == null) return MyImage.Clone(srcImg2);
            else if (srcImg2 == null) return MyImage.Clone(srcImg1);
            else if (effect == TransitionEffect.HStretch||effect==TransitionEffect.VStretch)
            {
                return Stretch(srcImg1, srcImg2, par1, par2);
            }
            else
            {
                // Only the area both images share is processed, so neither source is read beyond
                // its bounds.
                int width = Math.Min(srcImg1.Width, srcImg2.Width);
                int height = Math.Min(srcImg1.Height, srcImg2.Height);
                // Progress in pixels along each axis. Example: width 200 with par1 3 and par2 4
                // gives hor = 150.
                int hor = par1 * width / par2;
                int ver = par1 * height / par2;
                // The diagonal reach used by DStripes is the sum of both progress distances.
                int so = hor + ver;
                Bitmap dstImg = MyImage.NewImage(srcImg1, width, height);

                // All three buffers are locked as 32-bit ARGB, so each pixel is 4 bytes in blue,
                // green, red, alpha order.
                BitmapData dstData = Utility.LockBits(dstImg, width, height, ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
                BitmapData srcData1 = Utility.LockBits(srcImg1, width, height, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                BitmapData srcData2 = Utility.LockBits(srcImg2, width, height, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

                // Only the destination walks row by row with padding. Each source pixel address is
                // rebuilt from that source's own stride on every step.
                int offset = dstData.Stride - width * 4;
                byte* ptr1 = (byte*)srcData1.Scan0.ToPointer();
                byte* ptr2 = (byte*)srcData2.Scan0.ToPointer();
                byte* dst_ptr = (byte*)dstData.Scan0.ToPointer();
                byte* ptr, ptr3, ptr4;
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++, dst_ptr += 4)
                    {
                        // These point to the same (x, y) pixel in the first and second image.
                        ptr = ptr1 + (srcData1.Stride * y) + (x * 4);
                        ptr3 = ptr2 + (srcData2.Stride * y) + (x * 4);

                        switch (effect)
                        {
                            // The second image fills columns 0 to hor, so it grows in from the
                            // left edge.
                            case TransitionEffect.LStripes:
                                if (x > hor)
                                {
                                    dst_ptr[3] = ptr[3];
                                    dst_ptr[2] = ptr[2];
                                    dst_ptr[1] = ptr[1];
                                    dst_ptr[0] = ptr[0];
                                }
                                else
                                {
                                    dst_ptr[3] = ptr3[3];
                                    dst_ptr[2] = ptr3[2];
                                    dst_ptr[1] = ptr3[1];
                                    dst_ptr[0] = ptr3[0];
                                }
                                break;
                            // The second image fills the last hor columns, so it grows in from the
                            // right edge.
                            case TransitionEffect.RStripes:
                                if (x < width - hor)
                                {
                                    dst_ptr[3] = ptr[3];
                                    dst_ptr[2] = ptr[2];
                                    dst_ptr[1] = ptr[1];
                                    dst_ptr[0] = ptr[0];
                                }
                                else
                                {
                                    dst_ptr[3] = ptr3[3];
                                    dst_ptr[2] = ptr3[2];
                                    dst_ptr[1] = ptr3[1];
                                    dst_ptr[0] = ptr3[0];
                                }
                                break;
                            // The second image fills rows 0 to ver, so it grows down from the top.
                            case TransitionEffect.TStripes:
                                if (y > ver)
                                {
                                    dst_ptr[3] = ptr[3];
                                    dst_ptr[2] = ptr[2];
                                    dst_ptr[1] = ptr[1];
                                    dst_ptr[0] = ptr[0];
                                }
                                else
                                {
                                    dst_ptr[3] = ptr3[3];
                                    dst_ptr[2] = ptr3[2];
                                    dst_ptr[1] = ptr3[1];
                                    dst_ptr[0] = ptr3[0];
                                }
                                break;
                            // The second image fills the last ver rows, so it grows up from the
                            // bottom.
                            case TransitionEffect.BStripes:
                                if (y < height - ver)
                                {
                                    dst_ptr[3] = ptr[3];
                                    dst_ptr[2] = ptr[2];
                                    dst_ptr[1] = ptr[1];
                                    dst_ptr[0] = ptr[0];
                                }
                                else
                                {
                                    dst_ptr[3] = ptr3[3];
                                    dst_ptr[2] = ptr3[2];
                                    dst_ptr[1] = ptr3[1];
                                    dst_ptr[0] = ptr3[0];
                                }
                                break;
                            // The second image is shown where x + y does not exceed so, so a
                            // diagonal edge moves away from the top-left corner. Example: 200x100
                            // at half progress gives so = 150; pixel (100, 40) has 40 <= 50, so it
                            // takes the second image.
                            case TransitionEffect.DStripes:
                                if (y > (so - x))
                                {
                                    dst_ptr[3] = ptr[3];
                                    dst_ptr[2] = ptr[2];
                                    dst_ptr[1] = ptr[1];
                                    dst_ptr[0] = ptr[0];
                                }
                                else
                                {
                                    dst_ptr[3] = ptr3[3];
                                    dst_ptr[2] = ptr3[2];
                                    dst_ptr[1] = ptr3[1];
                                    dst_ptr[0] = ptr3[0];
                                }
                                break;
                            // The second image fills a centered vertical band hor pixels wide.
                            // Doubling x avoids halving odd sizes. Example: width 200 with hor 50
                            // shows the second image in columns 75 to 125.
                            case TransitionEffect.VLine:
                                if ((2 * x < width - hor) || (2 * x > (width + hor)))
                                {
                                    dst_ptr[3] = ptr[3];
                                    dst_ptr[2] = ptr[2];
                                    dst_ptr[1] = ptr[1];
                                    dst_ptr[0] = ptr[0];
                                }
                                else
                                {
                                    dst_ptr[3] = ptr3[3];
                                    dst_ptr[2] = ptr3[2];
                                    dst_ptr[1] = ptr3[1];
                                    dst_ptr[0] = ptr3[0];
                                }
                                break;
                            // The same centered band as VLine, laid horizontally with ver rows.
                            case TransitionEffect.HLine:
                                if ((2 * y < height - ver) || (2 * y > (height + ver)))
                                {
                                    dst_ptr[3] = ptr[3];
                                    dst_ptr[2] = ptr[2];
                                    dst_ptr[1] = ptr[1];
                                    dst_ptr[0] = ptr[0];
                                }
                                else
                                {
                                    dst_ptr[3] = ptr3[3];
                                    dst_ptr[2] = ptr3[2];
                                    dst_ptr[1] = ptr3[1];
                                    dst_ptr[0] = ptr3[0];
                                }
                                break;
                            // The second image is shown only where x is inside the centered
                            // hor-wide band and 2y lies between height-ver and height+ver. That
                            // makes a centered rectangle hor by ver that grows from the middle.
                            case TransitionEffect.Box:
                                if (!(2 * x >= width - hor && 2 * x <= (width + hor) && 2 * y >= height - ver) || (2 * y > (height + ver)))
                                {
                                    dst_ptr[3] = ptr[3];
                                    dst_ptr[2] = ptr[2];
                                    dst_ptr[1] = ptr[1];
                                    dst_ptr[0] = ptr[0];
                                }
                                else
                                {
                                    dst_ptr[3] = ptr3[3];
                                    dst_ptr[2] = ptr3[2];
                                    dst_ptr[1] = ptr3[1];
                                    dst_ptr[0] = ptr3[0];
                                }
                                break;
                            // The first image remains only where a pixel is outside both centered
                            // bands. The second image therefore shows in their union, a cross that
                            // widens with progress.
                            case TransitionEffect.Cross:
                                if (((2 * x < width - hor) || (2 * x > (width + hor))) && ((2 * y < height - ver) || (2 * y > (height + ver))))
                                {
                                    dst_ptr[3] = ptr[3];
                                    dst_ptr[2] = ptr[2];
                                    dst_ptr[1] = ptr[1];
                                    dst_ptr[0] = ptr[0];
                                }
                                else
                                {
                                    dst_ptr[3] = ptr3[3];
                                    dst_ptr[2] = ptr3[2];
                                    dst_ptr[1] = ptr3[1];
                                    dst_ptr[0] = ptr3[0];
                                }
                                break;
                            // The first image remains only right of hor and below ver. The second
                            // image fills an L-shaped strip along the left and top edges.
                            case TransitionEffect.Corner:
                                if ((x > hor) && (y > ver))
                                {
                                    dst_ptr[3] = ptr[3];
                                    dst_ptr[2] = ptr[2];
                                    dst_ptr[1] = ptr[1];
                                    dst_ptr[0] = ptr[0];
                                }
                                else
                                {
                                    dst_ptr[3] = ptr3[3];
                                    dst_ptr[2] = ptr3[2];
                                    dst_ptr[1] = ptr3[1];
                                    dst_ptr[0] = ptr3[0];
                                }
                                break;
                            // The first image is read hor columns to the left of each output
                            // pixel, so its content moves right. The second image appears
                            // unshifted in the uncovered left columns. Example: hor 30 makes
                            // output column 50 show column 20 of the first image.
                            case TransitionEffect.SlideLeft:
                                if (x >= hor)
                                {
                                    ptr4 = ptr1 + (srcData1.Stride * y) + ((x - hor) * 4);
                                    dst_ptr[3] = ptr4[3];
                                    dst_ptr[2] = ptr4[2];
                                    dst_ptr[1] = ptr4[1];
                                    dst_ptr[0] = ptr4[0];
                                }
                                else
                                {
                                    dst_ptr[3] = ptr3[3];
                                    dst_ptr[2] = ptr3[2];
                                    dst_ptr[1] = ptr3[1];
                                    dst_ptr[0] = ptr3[0];
                                }
                                break;
                            // The mirror of the case above: the first image is read hor columns
                            // further right, so it moves left. The second image is uncovered at
                            // the right edge.
                            case TransitionEffect.SlideRight:
                                if (x < width - hor)
                                {
                                    ptr4 = ptr1 + (srcData1.Stride * y) + ((x + hor) * 4);
                                    dst_ptr[3] = ptr4[3];
                                    dst_ptr[2] = ptr4[2];
                                    dst_ptr[1] = ptr4[1];
                                    dst_ptr[0] = ptr4[0];
                                }
                                else
                                {
                                    dst_ptr[3] = ptr3[3];
                                    dst_ptr[2] = ptr3[2];
                                    dst_ptr[1] = ptr3[1];
                                    dst_ptr[0] = ptr3[0];
                                }
                                break;
                            // The first image moves down by ver rows, and the second image is
                            // uncovered unshifted at the top.
                            case TransitionEffect.SlideTop:
                                if (y >= ver)
                                {
                                    ptr4 = ptr1 + (srcData1.Stride * (y - ver)) + x * 4;
                                    dst_ptr[3] = ptr4[3];
                                    dst_ptr[2] = ptr4[2];
                                    dst_ptr[1] = ptr4[1];
                                    dst_ptr[0] = ptr4[0];
                                }
                                else
                                {
                                    dst_ptr[3] = ptr3[3];
                                    dst_ptr[2] = ptr3[2];
                                    dst_ptr[1] = ptr3[1];
                                    dst_ptr[0] = ptr3[0];
                                }
                                break;
                            // The first image moves up by ver rows, and the second image is
                            // uncovered unshifted at the bottom.
                            case TransitionEffect.SlideBottom:
                                if (y < height - ver)
                                {
                                    ptr4 = ptr1 + (srcData1.Stride * (y + ver)) + (x * 4);
                                    dst_ptr[3] = ptr4[3];
                                    dst_ptr[2] = ptr4[2];
                                    dst_ptr[1] = ptr4[1];
                                    dst_ptr[0] = ptr4[0];
                                }
                                else
                                {
                                    dst_ptr[3] = ptr3[3];
                                    dst_ptr[2] = ptr3[2];
                                    dst_ptr[1] = ptr3[1];
                                    dst_ptr[0] = ptr3[0];
                                }
                                break;
                            // Both images move right together. The left hor columns show the
                            // rightmost hor columns of the second image, and the first image is
                            // shifted right. Example: width 200 with hor 50 maps output columns
                            // 0-49 to second-image columns 150-199 and columns 50-199 to
                            // first-image columns 0-149.
                            case TransitionEffect.PushLeft:
                                if (x < hor)
                                {
                                    ptr4 = ptr2 + (srcData2.Stride * y) + ((width - (hor - x)) * 4);
                                    dst_ptr[3] = ptr4[3];
                                    dst_ptr[2] = ptr4[2];
                                    dst_ptr[1] = ptr4[1];
                                    dst_ptr[0] = ptr4[0];
                                }
                                else
                                {
                                    ptr4 = ptr1 + (srcData1.Stride * y) + ((x - hor) * 4);
                                    dst_ptr[3] = ptr4[3];
                                    dst_ptr[2] = ptr4[2];
                                    dst_ptr[1] = ptr4[1];
                                    dst_ptr[0] = ptr4[0];
                                }
                                break;
                            // Both move left: the first image is shifted left, and the second
                            // image's leftmost hor columns enter at the right edge.
                            case TransitionEffect.PushRight:
                                if (x < (width - hor))
                                {
                                    ptr4 = ptr1 + (srcData1.Stride * y) + ((x + hor) * 4);
                                    dst_ptr[3] = ptr4[3];
                                    dst_ptr[2] = ptr4[2];
                                    dst_ptr[1] = ptr4[1];
                                    dst_ptr[0] = ptr4[0];
                                }
                                else
                                {
                                    ptr4 = ptr2 + (srcData2.Stride * y) + ((x - (width - hor)) * 4);
                                    dst_ptr[3] = ptr4[3];
                                    dst_ptr[2] = ptr4[2];
                                    dst_ptr[1] = ptr4[1];
                                    dst_ptr[0] = ptr4[0];
                                }
                                break;
                            // Both move down: the top ver rows show the bottom ver rows of the
                            // second image, and the first image is shifted down.
                            case TransitionEffect.PushTop:
                                if (y < ver)
                                {
                                    ptr4 = ptr2 + (srcData2.Stride * (height - (ver - y))) + x * 4;
                                    dst_ptr[3] = ptr4[3];
                                    dst_ptr[2] = ptr4[2];
                                    dst_ptr[1] = ptr4[1];
                                    dst_ptr[0] = ptr4[0];
                                }
                                else
                                {
                                    ptr4 = ptr1 + (srcData1.Stride * (y - ver)) + x * 4;
                                    dst_ptr[3] = ptr4[3];
                                    dst_ptr[2] = ptr4[2];
                                    dst_ptr[1] = ptr4[1];
                                    dst_ptr[0] = ptr4[0];
                                }
                                break;
                            // Both move up: the first image is shifted up, and the second image's
                            // top ver rows enter at the bottom.
                            case TransitionEffect.PushBottom:
                                if (y < (height - ver))
                                {
                                    ptr4 = ptr1 + (srcData1.Stride * (y + ver)) + (x * 4);
                                    dst_ptr[3] = ptr4[3];
                                    dst_ptr[2] = ptr4[2];
                                    dst_ptr[1] = ptr4[1];
                                    dst_ptr[0] = ptr4[0];
                                }
                                else
                                {
                                    ptr4 = ptr2 + (srcData2.Stride * (y - (height - ver))) + (x * 4);
                                    dst_ptr[3] = ptr4[3];
                                    dst_ptr[2] = ptr4[2];
                                    dst_ptr[1] = ptr4[1];
                                    dst_ptr[0] = ptr4[0];
                                }
                                break;
                            // Every other effect is a linear cross-fade of all four channels,
                            // weighted par1 toward the second image, with integer division.
                            // Example: par1 1, par2 4, first 200, second 40 gives (40 + 3*200)/4 =
                            // 160. The result stays within a byte only while par1 is between 0 and
                            // par2.
                            default:
                                dst_ptr[3] = (byte)((par1 * ptr3[3] + (par2 - par1) * ptr[3]) / par2);
                                dst_ptr[2] = (byte)((par1 * ptr3[2] + (par2 - par1) * ptr[2]) / par2);
                                dst_ptr[1] = (byte)((par1 * ptr3[1] + (par2 - par1) * ptr[1]) / par2);
                                dst_ptr[0] = (byte)((par1 * ptr3[0] + (par2 - par1) * ptr[0]) / par2);
                                break;
                        }
                    }
                    // Skip the destination's row padding once per row.
                    dst_ptr += offset;
                }

                Utility.UnlockBits(dstImg, dstData);
                Utility.UnlockBits(srcImg1, srcData1);
                srcImg2.UnlockBits(srcData2);

                return dstImg;
            }
        }
    }
}
