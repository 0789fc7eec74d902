/*
 * Surrounds the picture with a striped margin of Width (Int1) px on the left and right and Height
 * (Int2) px on the top and bottom. An enlarged blank canvas is passed through Shape, which draws
 * Count (Int3) stripes in Color1 and Color2. The centre is then cleared and the picture drawn
 * there unscaled. Bool1 selects parallel stripes; when it is false, the padding shape type and the
 * Angle (Int4) are used. The result is returned directly, not through ApplyBrush.
 */
using System;
using System.Drawing;

namespace PopArtLibrary
{
    public class Stripes : Filter
    {
        #region New
        public override void Init()
        {
            info.Initialize(effectType, true,true,true,
                new IntParameter(LanguageItem.Width, 50, 0, 1000, LanguageItem.Px, "px"),
                new IntParameter(LanguageItem.Height, 50, 0, 1000, LanguageItem.Pixels, "px"),
                new IntParameter(LanguageItem.Count, 20, 1, 200, LanguageItem.Times, ""),
                new IntParameter(LanguageItem.Angle, 45, 0, 360, LanguageItem.Degree, ""),
                new BoolParameter(LanguageItem.Type, false, LanguageItem.Parallel),
                null, null, null,
                new ColorParameter(Color.Black, LanguageItem.LineColor),
                new ColorParameter(Color.White, LanguageItem.LineColor2),
                null, null, null);
        }
        public override void RandomValues()
        {
            // Both margins get the same random size.
            info.Int1 = info.Int2 = Utility.Rand(rand, 5, 95);
            info.Int3 = Utility.Rand(rand, 1, 20);
            info.Int4 = Utility.Rand(rand, 360);
            info.Color1 = ColorSpace.PMS.RandomColor(rand, false);
            info.Color2 = ColorSpace.PMS.GetLightColor(rand);
        }
        public override IFilter Clone()
        {
            return base.Clone(new Stripes(effectType));
        }
        #endregion

        #region GetParam
        public override int GetParamCount()
        {
            return 20;
        }
        public override void SetParam(int index)
        {
            // Preset index to stripe count, in steps of 5: index 0 gives 5 and index 19 gives 100.
            // The margins and angle are left as they were.
            info.Int3 = 5 + 5*index;
            info.Color1 = ColorSpace.PMS.RandomColor(rand, false);
            info.Color2 = ColorSpace.PMS.GetLightColor(rand);
        }
        public override string GetParamName(int language, int index)
        {
            return info.TextInt1(language, 3);
        }
        #endregion

        #region Construction
        public Stripes(EffectType effectType)
        {
            this.effectType = effectType;
            Init();
            // This replaces the Bool1 default from Init: it is true only for ParallelStripes.
            if (effectType == EffectType.ParallelStripes) info.Bool1 = true; else info.Bool1 = false;
        }
        #endregion

        #region Apply
        public override Bitmap Apply(Bitmap srcImg)
        {
            if (info.Int1 == 0 && info.Int2 == 0) return (Bitmap)srcImg.Clone();

            Bitmap desImg = MyImage.NewImage(srcImg, srcImg.Width + 2 * info.Int1, srcImg.Height + 2 * info.Int2);
            Shape shape = new Shape();

            shape.OpenCSV(40);
            shape.Count = info.Int3;
            shape.Color1 = info.Color1;
            shape.Color2 = shape.Color3 = info.Color2;
            // In parallel mode, Shape's type and angle are not set here.
            if (!info.Bool1)
            {
                shape.shapeType = ShapeType.TypePadding;
                shape.Angle = info.Int4;
            }

            Bitmap desImg2 = (Bitmap)shape.Apply(desImg);
            shape.Dispose();

            // The stripes are cleared from the centre before the picture is drawn there.
            MyImage.Clear(desImg2, new Rectangle(info.Int1, info.Int2, srcImg.Width, srcImg.Height));
            Graphics g = Graphics.FromImage(desImg2);
            g.DrawImage(srcImg, info.Int1, info.Int2, srcImg.Width, srcImg.Height);
            g.Dispose();
            g = null;

            Utility.DisposeImage(ref desImg);
            return desImg2;
        }
        #endregion
    }
}
