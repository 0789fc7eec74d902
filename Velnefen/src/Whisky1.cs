/*
 * Builds a framed poster from the image. The backdrop is a striped gradient canvas one and a half
 * times the source size. A two-color threshold version of the source sits in the middle inside a
 * white-green-white mat, with a thin matching line border and a white outer frame. The gradient
 * canvas is drawn, copied and flipped, then composited onto its flipped copy, which carries every
 * later step. SetParam and GetParamName step through threshold presets for the single integer
 * parameter.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using RenleZa;

namespace Velnefen
{
    public class Whisky1 : Filter
    {
        public override void Init()
        {
            effectType = EffectType.Whisky1;
            info = new FilterInfo(effectType,false, false,true, new IntParameter(LanguageItem.threshold, LanguageItem.separation),
                null,null,
                new ColorParameter(LanguageItem.body_ground, Color.FromArgb(32, 26, 98), LanguageItem.ocean),
                new ColorParameter(LanguageItem.inside_phantom, Color.FromArgb(255, 204, 36), LanguageItem.ocean2));
        }

        public override IFilter Clone()
        {
            IFilter iFilter = new Whisky1();
            return info.Clone(iFilter);
        }

        public override int GetParamCount()
        {
            return 20;
        }
        
        /// <summary>
        /// Preset n sets the threshold to 50+5n, so the 20 presets span 50..145.
        /// </summary>
        public override void SetParam(int index)
        {
            info.Int1 = 50 + 5*index;
        }
        
        public override string GetParamName(int language, int index)
        {
            SetParam(index);
            return info.Text(language, 1);
        }
  
        public Whisky1()
        {
            Init();
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            // The canvas is 1.5 times the source, so a source-sized picture placed later leaves a
            // quarter-width margin on each side.
            Bitmap baseImg = MyImage.NewImage(srcImg, srcImg.Width*3/2, srcImg.Height*3/2);
            Graphics g = Graphics.FromImage(baseImg);
            g.Clear(Color.White);

            MCGradient f = new MCGradient();
            f.Open(0);
            f.Draw(g, new RectangleF(0,0, baseImg.Width ,baseImg.Height));
            Bitmap bmp4 =  (Bitmap)(baseImg.Clone());
            // Rotating 180 degrees and then flipping horizontally amounts to a vertical flip, so
            // this copy holds the gradient running the other way.
            bmp4.RotateFlip(RotateFlipType.Rotate180FlipX);
            
            // Splits the width into nine columns and blacks out columns 1, 3, 5 and 7.
            int width2 = bmp4.Width/9;
            for (int i = 0; i < 4; i++)
                g.FillRectangle(Brushes.Black, (2*i+1) * width2, 0, width2, bmp4.Height);
            g.Dispose();

            g = Graphics.FromImage(bmp4);
            ImageAttributes imageAttr = new ImageAttributes();
            // Black is made transparent. Drawing the striped canvas over the flipped copy
            // therefore lets the flipped gradient show through the stripes, while the other
            // columns keep the original gradient.
            imageAttr.SetColorKey(Color.Black, Color.Black);
            g.DrawImage(baseImg, new Rectangle(0, 0, bmp4.Width, bmp4.Height),
                 0,0, bmp4.Width, bmp4.Height, GraphicsUnit.Pixel, imageAttr);
            Utility.DisposeImage(ref baseImg);
            imageAttr.Dispose(); imageAttr = null;

            // The threshold level is Int1 cast to a byte, passed along with the two color
            // parameters.
            Threshold whisky = new Threshold((byte)info.Int1, 255, info.Color1, info.Color2);
            Bitmap thresholdImg = whisky.Apply(srcImg);
            whisky.Dispose(); whisky = null;

            // Band thickness is one pixel per 150 px of the shorter source side and never below 1,
            // so a 600x400 source gives 2.
            int width = Math.Max(1, Math.Min(srcImg.Width, srcImg.Height) / 150);
            // 3/18 of a canvas 1.5 times the source is a quarter of the source size, which centres
            // a source-sized threshold image. An 800 px wide source gives a 1200 px canvas and a
            // left offset of 200.
            int left = bmp4.Width * 3 / 18;
            int top = bmp4.Height * 3 / 18;
            int width3 = thresholdImg.Width;
            int height = thresholdImg.Height;
            SolidBrush solidBrush = new SolidBrush(Color.FromArgb(62, 160, 82));
            // Each fill is one band smaller than the one before, so the three calls leave white,
            // green and white rings, each width pixels thick, around the picture area.
            g.FillRectangle(Brushes.White, left - 3*width, top - 3*width, width3 + 6*width, height + 6*width);
            g.FillRectangle(solidBrush, left - 2*width, top - 2*width, width3 + 4*width, height + 4*width);
            g.FillRectangle(Brushes.White, left - 1*width, top - 1*width, width3 + 2*width, height + 2*width);
            solidBrush.Dispose();
            Rectangle r = new Rectangle(left, top, width3, height);
            MyImage.Clear(bmp4, r);
            g.DrawImage(thresholdImg, r, 0,0, width3-1, height,GraphicsUnit.Pixel );
            
            // This is a thin white-green-white line frame inset by 1/36 of the canvas width. The
            // top inset also uses that width-based value, not a fraction of the height.
            left = bmp4.Width/36;
            top = left;
            width3 = bmp4.Width - 2*left;
            height = bmp4.Height - 2*top;
            Pen pen = new Pen(Color.White, width);
            Pen pen2 = new Pen(Color.FromArgb(62, 160, 82), width);
            g.DrawRectangle(pen, left, top, width3, height);
            g.DrawRectangle(pen2, left+width, top+width, width3 -2*width, height-2*width);
            g.DrawRectangle(pen, left+2*width, top+2*width, width3-4*width, height-4*width);
            pen.Dispose();
            pen2.Dispose();
            g.Dispose();
            g = null;
            Utility.DisposeImage(ref thresholdImg);
            
            // The final white frame is one twentieth of the shorter source side. Its result
            // replaces bmp4 after the old canvas is disposed.
            width = Math.Min(srcImg.Width, srcImg.Height) / 20;
            OutsideFrame outside = new OutsideFrame(width, width, Color.White);
            thresholdImg = outside.Apply(bmp4);
            outside.Dispose(); outside = null;
            Utility.DisposeImage(ref bmp4);
            bmp4 = thresholdImg;
            return base.ApplyBrush(srcImg, bmp4);
        }
    }
}
