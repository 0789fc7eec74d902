/*
 * Frames a photo as an instant print. Optionally it first crops the photo to a centred square. It
 * then places the photo on a white card with equal borders on three sides and a deeper bottom
 * band. The bottom band is filled by a three-stop gradient (white, white, light grey) set up in
 * Init. Int1 sets how deep the bottom band is relative to the side border, and Bool1 turns the
 * square crop on or off.
 */
using RenleZa;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace PopArtLibrary
{
    public class PolaroidPhoto : Filter
    {
        public override void Init()
        {
            this.effectType = EffectType.PolaroidPhoto;
            this.info.Initialize(this.effectType, false, true, true, new IntParameter[] { new IntParameter(LanguageItem.EdgedPhotoK, 6, 1, 20, LanguageItem.LevelHint, "") }, new BoolParameter[] { new BoolParameter(LanguageItem.BlackWhite, true, LanguageItem.BlackWhiteHint) });
            this.mcGradient.Count = 3;
            this.mcGradient.SetColor(0, Color.White);
            this.mcGradient.SetColor(1, Color.White);
            this.mcGradient.SetColor(2, Color.FromArgb(232, 232, 232));
            this.mcGradient.Angle = 90;
        }

        public override IFilter Clone()
        {
            return base.Clone(new PolaroidPhoto());
        }

        public override int GetParamCount()
        {
            // There are 24 presets: 12 bottom depths, each with and without the square crop.
            return 2 * 3 * 4;
        }

        public override int GetParamMainIndex()
        {
            return 5;
        }

        public override void SetParam(int index)
        {
            // Presets 0 to 11 give Int1 values 1 to 12 with cropping. Presets 12 to 23 repeat the
            // same depths without cropping.
            if (index < 3 * 4)
            {
                this.info.Int1 = 1 + index;
                this.info.Bool1 = true;
                return;
            }
            this.info.Int1 = 1 + (index - 12);
            this.info.Bool1 = false;
        }

        public override string GetParamName(int language, int index)
        {
            // Reading a preset name writes that preset into the filter's live settings.
            this.SetParam(index);
            return this.info.TextInt1Bool1(language, 1, 1);
        }

        private MCGradient mcGradient = new MCGradient();

        public PolaroidPhoto()
        {
            this.Init();
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            int num = srcImg.Width;
            int num2 = srcImg.Height;
            Bitmap bitmap = null;
            // Cropping is skipped for images that are already square, so no extra bitmap is
            // allocated. In that case bitmap stays null and the source is drawn directly.
            if (this.info.Bool1 && num != num2)
            {
                num = Math.Min(srcImg.Width, srcImg.Height);
                num2 = num;
                bitmap = MyImage.Clone(srcImg, new Rectangle((srcImg.Width - num) / 2, (srcImg.Height - num) / 2, num, num));
            }
            // The side border is a fortieth of width plus height, but at least 1 pixel.
            int num3 = Math.Max(1, (num + num2) / 40);
            // Traced for a 400 × 400 photo with Int1 = 6: the border is 20 and the bottom band is
            // 3.5 × 20 = 70. The card is then 440 × 490.
            float num4 = (float)(this.info.Int1 + 1) / 2f;
            Bitmap bitmap2 = MyImage.NewImage(srcImg, num + 2 * num3, (int)((float)num2 + (float)num3 + (float)num3 * num4), Color.White);
            Graphics graphics = Graphics.FromImage(bitmap2);
            graphics.SmoothingMode = SmoothingMode.None;
            this.mcGradient.Draw(graphics, new RectangleF(0f, (float)bitmap2.Height - (float)num3 * num4, (float)bitmap2.Width, (float)num3 * num4));
            // The white fill reaches one pixel into the gradient band so no seam is left between
            // them. Only the part of the gradient below that stays visible.
            graphics.FillRectangle(Brushes.White, 0f, 0f, (float)bitmap2.Width, (float)bitmap2.Height - (float)num3 * num4 + 1f);
            graphics.SmoothingMode = SmoothingMode.None;
            // The photo is drawn at its native pixel size, offset by the border, with no scaling.
            graphics.DrawImage((bitmap == null) ? srcImg : bitmap, new Rectangle(num3, num3, num, num2), 0, 0, num, num2, GraphicsUnit.Pixel);
            graphics.Dispose();
            graphics = null;
            // Only the temporary crop is disposed. The returned card belongs to the caller.
            Utility.DisposeImage(ref bitmap);
            return bitmap2;
        }
    }
}
