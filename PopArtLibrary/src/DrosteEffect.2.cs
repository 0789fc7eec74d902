/*
 * Builds a recursive Droste picture: the source is shrunk again and again and each copy is stacked
 * onto a clone of itself. Each copy is shifted by a percentage of the previous copy's size and may
 * be turned by a growing angle. Int1 and Int2 set the shift, Int3 the scale, Int4 the angle step,
 * and Bool1 adds a Color1 frame around each copy. When layer export is on, the copies are
 * collected in layerInfo instead of being drawn. The composed image then goes through
 * base.ApplyBrush with the source.
 */
using RenleZa;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace PopArtLibrary
{
    public class DrosteEffect : Filter
    {
        public override void Init()
        {
            this.effectType = EffectType.DrosteEffect;
            // The size parameter is capped at 99, so every pass shrinks the copy and the loop in
            // Apply ends.
            this.info.Initialize(this.effectType, false, false, true, new IntParameter(LanguageItem.DrosteXShift, 18, 0, 100, LanguageItem.Percents, "%"), new IntParameter(LanguageItem.DrosteYShift, 18, 0, 100, LanguageItem.Percents, "%"), new IntParameter(LanguageItem.DrosteSizeShift, 60, 0, 99, LanguageItem.Percents, "%"), new IntParameter(LanguageItem.DrosteAngle, 12, 0, 180, LanguageItem.Degree, ""), new BoolParameter(LanguageItem.DrosteAntiAliasing, true, LanguageItem.ColorsAreIndependent), null, null, null, new ColorParameter(LanguageItem.Outside, Color.White, LanguageItem.ColorHint), null, null, null, null);
            this.info.ExportAsLayers = true;
        }

        public override void RandomValues()
        {
            base.RandomValues();
            this.info.Int1 = Utility.Rand(this.rand, 5, 21);
            this.info.Int2 = this.info.Int1;
            // A larger shift gives a smaller scale, which keeps the shifted copies inside the
            // frame. For example, Int1 = 20 gives Int3 = 58.
            this.info.Int3 = 78 - this.info.Int1;
            // Rotation stays off whenever the random draw is 33 or less; otherwise Int4 gets a
            // step starting at 5 degrees.
            this.info.Int4 = ((Utility.Rand(this.rand, 100) > 33) ? (5 + Utility.Rand(this.rand, 5 * 3 + 1)) : 0);
        }

        public override IFilter Clone()
        {
            return base.Clone(new DrosteEffect());
        }

        public override int GetParamCount()
        {
            return 3 * 4;
        }

        public override int GetParamMainIndex()
        {
            return 4;
        }

        /// <summary>
        /// Presets vary only the angle step (4 × index, so 0 to 44 degrees over the 12 presets) and
        /// fix the other values. This changes the live filter settings.
        /// </summary>
        public override void SetParam(int index)
        {
            this.info.Int1 = 18;
            this.info.Int2 = 18;
            this.info.Int3 = 60;
            this.info.Int4 = 4 * index;
            this.info.Bool1 = true;
        }

        public override string GetParamName(int language, int index)
        {
            // The preset is written into info before its label is read, so asking for a name also
            // changes the filter's current settings.
            this.SetParam(index);
            return this.info.TextInt1(language, 4);
        }

        private Resize resize = new Resize(1, 1, InterpolationMode.Bicubic);

        public DrosteEffect()
        {
            this.Init();
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            return this.Apply(srcImg, LanguageType.English);
        }

        public override Bitmap Apply(Bitmap srcImg, LanguageType language)
        {
            // Layers left over from an earlier call are dropped, so layer numbering starts again
            // at 1.
            this.layerInfo.Clear();
            Bitmap bitmap = (Bitmap)srcImg.Clone();
            float num = (float)bitmap.Width;
            float num2 = (float)bitmap.Height;
            Graphics graphics = Graphics.FromImage(bitmap);
            float num3 = (float)this.info.Int4;
            // Traced with width 1000, Int1 = 18 and Int3 = 60: x starts at 180 and the first copy
            // is 600 wide. The next copy is at x = 288 and 360 wide, then at 352.8 and 216 wide.
            // Copies keep coming until a side drops below 32.
            float num4 = (float)this.info.Int1 * num / 100f;
            float num5 = (float)this.info.Int2 * num2 / 100f;
            num = (float)this.info.Int3 * num / 100f;
            num2 = (float)this.info.Int3 * num2 / 100f;
            Bitmap bitmap2 = null;
            // If Int3 is 0, the first size is already 0, so no copy is made and the result is the
            // plain clone.
            while (num >= 32f && num2 >= 32f)
            {
                Bitmap bitmap3 = null;
                if (this.info.Bool1)
                {
                    // The frame thickness is a fiftieth of width plus height, but at least 2
                    // pixels. For 600 × 400 that is 20, so the source is resized to 580 × 380
                    // before OutsideFrame adds the Color1 border.
                    int num6 = (int)Math.Max(2f, (num + num2) / 50f);
                    this.resize.NewWidth = (int)num - num6;
                    this.resize.NewHeight = (int)num2 - num6;
                    // Each copy is resized from the untouched source, not from the previous copy,
                    // so quality does not drop with depth.
                    bitmap3 = this.resize.Apply(srcImg);
                    new OutsideFrame(num6, num6, this.info.Color1).Apply(ref bitmap3);
                }
                else
                {
                    this.resize.NewWidth = (int)num;
                    this.resize.NewHeight = (int)num2;
                    bitmap3 = this.resize.Apply(srcImg);
                }
                // Previews and runs without layer export draw onto the bitmap. Otherwise each copy
                // becomes a numbered layer that holds its position and angle, and nothing is drawn
                // for it here.
                if (this.info.ExportAsLayers && this.exportLayers && !this.isPreview)
                {
                    this.layerInfo.Add(new LayerInfo((Bitmap)bitmap3.Clone(), LP.Text((int)language, LanguageItem.Layer) + (this.layerInfo.Count + 1).ToString(), (int)num4, (int)num5, num3, 100));
                }
                else if (this.info.Int4 != 0)
                {
                    // The graphics transform is turned to the copy's rectangle, so drawing at 0,0
                    // places the copy at its offset and angle.
                    MyMath.RotateGraphics(graphics, new RectangleF(num4, num5, (float)bitmap3.Width, (float)bitmap3.Height), num3);
                    graphics.SmoothingMode = SmoothingMode.AntiAlias;
                    graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    MyImage.CloneWithEdge2(ref bitmap3);
                    graphics.DrawImage(bitmap3, 0, 0);
                    // The transform is reset here so the next copy's rotation starts fresh and
                    // does not add onto this one.
                    graphics.ResetTransform();
                }
                else
                {
                    graphics.SmoothingMode = SmoothingMode.None;
                    graphics.DrawImage(bitmap3, num4, num5);
                }
                num3 += this.info.Int4;
                // The offset grows by a share of the current, not yet shrunk, size. This must
                // happen before the size update below.
                num4 += (float)this.info.Int1 * num / 100f;
                num5 += (float)this.info.Int2 * num2 / 100f;
                num = (float)this.info.Int3 * num / 100f;
                num2 = (float)this.info.Int3 * num2 / 100f;
                Utility.DisposeImage(ref bitmap3);
                Utility.DisposeImage(ref bitmap2);
            }
            graphics.Dispose();
            graphics = null;
            return base.ApplyBrush(srcImg, bitmap);
        }
    }
}
