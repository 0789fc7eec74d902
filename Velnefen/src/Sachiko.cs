/*
 * Paints a stylized picture over the source image, with two layouts chosen by the effect type.
 * Apply first fills four flat color polygons on a canvas two pixels larger than the source and
 * draws that canvas over a copy of the source. It then thresholds the source, optionally inverted
 * by Bool1, blurs it, and lays it on top with a color key. Init picks the defaults from
 * effectType. SetParam and GetParamName step Int1 through the preset values.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using RenleZa;
using FractalLibrary;

namespace Velnefen
{
	#region Sachiko

	/// <summary>
	/// Sachiko filter.
	/// </summary>
	public class Sachiko : Filter
	{
		/// <summary>
		/// Contruction function.
		/// </summary>
		public Sachiko(EffectType effectType)
		{
		   	// effectType must be set before Init runs, because Init branches on it; for an effect
		   	// type other than the two Sachiko values, Init leaves info unassigned.
		   	this.effectType = effectType;
		   	Init();
		}

        /// <summary>
        /// Initialize filter.
        /// </summary>
        public override void Init()
        {
            if (effectType == EffectType.Sachiko1)
            {
                // Int1 is the threshold level, Bool1 inverts the thresholded image, and Color1 to
                // Color4 fill the face, collar, hair and background regions drawn in Apply.
                info = new FilterInfo(effectType, false, false, true,
                            new IntParameter(LanguageItem.Bright, LanguageItem.Threshold_Intro),
                            null, null, null,
                            new BoolParameter(LanguageItem.Invert, false, LanguageItem.Use_Invert_Image),
                            null, null,
                            new ColorParameter(System.Drawing.Color.FromArgb(255, 128, 176), LanguageItem.Color1),
                            new ColorParameter(System.Drawing.Color.FromArgb(255, 160, 144), LanguageItem.Color2),
                            new ColorParameter(System.Drawing.Color.FromArgb(255, 128, 0), LanguageItem.Color3),
                            new ColorParameter(System.Drawing.Color.FromArgb(10, 140, 160), LanguageItem.Color4),
                            null
                            );
            }
            else if (effectType == EffectType.Sachiko2)
            {
                info = new FilterInfo(effectType, false, false, true,
                            new IntParameter(LanguageItem.Bright, LanguageItem.Threshold_Intro),
                            null, null, null,
                            new BoolParameter(LanguageItem.Invert, false, LanguageItem.Use_Invert_Image),
                            null, null,
                            new ColorParameter(System.Drawing.Color.FromArgb(150, 128, 192), LanguageItem.Color1),
                            new ColorParameter(System.Drawing.Color.FromArgb(255, 0, 96), LanguageItem.Color2),
                            new ColorParameter(System.Drawing.Color.FromArgb(255, 228, 64), LanguageItem.Color3),
                            new ColorParameter(System.Drawing.Color.FromArgb(192, 64, 64), LanguageItem.Color4),
                            null
                            );
            }
        }
        
        /// <summary>
        /// To creat a new filter.
        /// </summary>
        /// <returns></returns>
        public override IFilter Clone()
        {
            // A fresh filter of the same variant is created, so Init runs with the right
            // effectType before info.Clone fills it with this filter's values.
            return info.Clone(new Sachiko(effectType));
        }
		
		/// <summary>
		/// Get parameter count.
		/// </summary>
		/// <returns></returns>
		public override int GetParamCount()
		{
            // Preset indices run from 0 to 19, so SetParam gives Int1 values from 50 to 145.
            return 20;
		}
		
		/// <summary>
		/// Set parameter with the index.
		/// </summary>
		/// <param name="index"></param>
		public override void SetParam(int index)
		{
            // Each index adds 5 to the threshold; index 3 gives 50 + 15 = 65.
            info.Int1 = 50 + 5 * index;
		}
		
		/// <summary>
		/// Get parameter name.
		/// </summary>
		/// <param name="language"></param>
		/// <param name="index"></param>
		/// <returns></returns>
		public override string GetParamName(int language, int index)
		{
			// The preset's value is written into Int1 before its text is read, so the current Int1
			// is overwritten as a side effect.
			this.SetParam(index);
            return info.Text(language, 1);
		}
		
		/// <summary>
		/// Apply color.
		/// </summary>
		/// <param name="srcImg"></param>
		/// <returns></returns>
	
		public override Bitmap Apply(Bitmap srcImg)
		{
            // All polygon corners are scaled from this enlarged size; a 680-pixel-wide source
            // gives width 682.
            int width = srcImg.Width + 2, height = srcImg.Height + 2;
            Bitmap tmpImg = MyImage.NewImage(srcImg, width, height);

            //前景
            Graphics g = Graphics.FromImage(tmpImg);
            // Color4 shows wherever none of the polygons below reach.
            g.Clear(info.Color4);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            SolidBrush sb = new SolidBrush(info.Color3);
            // Each corner is scaled as width * n / w, multiplied before dividing so integer math
            // keeps precision; with width 682, 358 / 680 gives 244156 / 680 = 359.
            if (effectType == EffectType.Sachiko1)
            {
                //绘头发
                int w = 680, h = 906;
                Point[] p = new Point[4];
                p[0] = new Point(0, 0);
                p[1] = new Point(width * 358 / w, 0);
                p[2] = new Point(width * 406 / w, height);
                p[3] = new Point(0, height);
                sb.Color = info.Color3;
                // Polygons are filled in order, so each later one covers the earlier ones where
                // they overlap.
                g.FillPolygon(sb, p);

                //绘脸
                p[0] = new Point(0, 0);
                p[1] = new Point(width * 408 / w, 0);
                p[2] = new Point(width * 446 / w, height * 494 / h);
                p[3] = new Point(0, height * 526 / h);
                sb.Color = info.Color1;
                g.FillPolygon(sb, p);

                //绘制领子
                p[0] = new Point(width * 406 / w, 0);
                p[1] = new Point(width, 0);
                p[2] = new Point(width, height * 456 / h);
                p[3] = new Point(width * 392 / w, height * 444 / h);
                sb.Color = info.Color2;
                g.FillPolygon(sb, p);
            }
            else
            {
                //绘制头
                int w = 692, h = 922;
                Point[] p = new Point[4];
                p[0] = new Point(0, 0);
                p[1] = new Point(width * 242 / w, 0);
                p[2] = new Point(width * 336 / w, height);
                p[3] = new Point(0, height);
                sb.Color = info.Color3;
                g.FillPolygon(sb, p);

                //绘制领子
                p[0] = new Point(width * 321 / w, 0);
                p[1] = new Point(width, 0);
                p[2] = new Point(width, height * 565 / h);
                p[3] = new Point(width * 321 / w, height * 535 / h);
                sb.Color = info.Color2;
                g.FillPolygon(sb, p);

                //绘制脸
                p[0] = new Point(0, 0);
                p[1] = new Point(width * 322 / w, 0);
                p[2] = new Point(width * 322 / w, height * 560 / h);
                p[3] = new Point(0, height * 560 / h);
                sb.Color = info.Color1;
                g.FillPolygon(sb, p);
            }
            sb.Dispose(); g.Dispose();

            width = srcImg.Width; height = srcImg.Height;
            Bitmap resImg = (Bitmap)srcImg.Clone();
            g = Graphics.FromImage(resImg);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            // Only the top-left (width - 1) by height part of the larger canvas is copied,
            // stretched to fill the whole result, so the extra pixels beyond that part are
            // dropped.
            g.DrawImage(tmpImg, new Rectangle(0, 0, width, height), 0, 0, width - 1, height, GraphicsUnit.Pixel);
            Utility.DisposeImage(ref tmpImg);

            //背景
            Threshold threshold = new Threshold(info.Int1);
            // Reuses the same Graphics on resImg, so this overlay lands on top of the drawn
            // polygons.
            Bitmap sb2 = GetThresholdImg(srcImg, threshold, info.Bool1);
            GaussianBlur gaussianBlur = new GaussianBlur(6);
            // The blur is applied in place through the ref argument, replacing sb2.
            gaussianBlur.Apply(ref sb2);
            ImageAttributes attr = MyGraphics.GetImageAttributes(80);
            // The color key makes every pixel whose channels all lie between 128 and 255
            // transparent, so only the darker parts of the blurred threshold image show on the
            // result.
            attr.SetColorKey(Color.FromArgb(128, 128, 128), Color.White);
            g.DrawImage(sb2, new Rectangle(0, 0, resImg.Width, resImg.Height), 0, 0, sb2.Width, sb2.Height, GraphicsUnit.Pixel, attr);
            Utility.DisposeImage(ref sb2);
            attr.Dispose(); attr = null; g.Dispose(); g = null;
			
			return ApplyBrush(srcImg, resImg);
		}
	}
	#endregion
}
