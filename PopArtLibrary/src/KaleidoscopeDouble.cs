/*
 * Runs two Kaleidoscope60 passes, one after the other, on a half-size copy of the image and passes
 * the result to ApplyBrush. The first pass turns on Kaleidoscope60's seamless flag with Int1 as
 * its offset, so Kaleidoscope60 hands that pass to KaleidoscopeSeamlessTile. The second pass takes
 * Int2 as its offset and this filter's own flags and colour. One Kaleidoscope60 instance is
 * reused, and its settings are rewritten before each pass.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using RenleZa;

namespace PopArtLibrary
{
    public class KaleidoscopeDouble : RenleZa.Filter
    {
        public override void Init()
        {
            effectType = EffectType.PopArtKaleidoscopeDouble;
            info.Initialize(effectType, false, false, true,
                new RenleZa.IntParameter(LanguageItem.RadiusOfInfluence, 50, 0, 100, LanguageItem.POPlus2, "%"),
                new RenleZa.IntParameter(LanguageItem.RadiusOfInfluence, 50, 0, 100, LanguageItem.POPlus3, "%"),
                null, null,
                new RenleZa.BoolParameter(LanguageItem.UseBackgroundColor, false, LanguageItem.GetBGColor),
                new RenleZa.BoolParameter(LanguageItem.SeamlessTile, false, LanguageItem.TileImageSeamlessly),
                new RenleZa.BoolParameter(LanguageItem.ConvexMode, false, LanguageItem.CustomConvexOption),
                null,
                new RenleZa.ColorParameter(LanguageItem.Color, Color.White, LanguageItem.MaterialColorDescription),
                null, null, null, null);
        }

        public override RenleZa.IFilter Clone()
        {
            return Clone(new KaleidoscopeDouble());
        }

        public override int GetParamCount()
        {
            return 40;
        }

        /// <summary>
        /// The presets change only Int1 (0 to 95 in steps of 5) and Bool1 (set for index 20–39);
        /// Int2 keeps whatever it held.
        /// </summary>
        public override void SetParam(int index)
        {
            if (index < 20)
            {
                info.Int1 = 5 * index;
                info.Bool1 = false;
            }
            else
            {
                info.Int1 = 5 * (index - 20);
                info.Bool1 = true;
            }
            info.Int2 = info.Int2;
            info.Bool2 = false;
            info.Bool3 = true;
            info.Color1 = Color.White;
        }

        public override string GetParamName(int language, int index)
        {
            SetParam(index);
            return info.TextInt1Bool1(language, 1, 1);
        }

        Kaleidoscope60 kaleidoscope60 = new Kaleidoscope60();

        public KaleidoscopeDouble()
            : base()
        {
            Init();
        }

        /// <summary>
        /// Clears Bool2 on this instance, where it stays cleared. Apply passes that flag to the
        /// second pass, so that pass does not delegate.
        /// </summary>
        public Bitmap ApplySeamlessTile(Bitmap srcImg)
        {
            info.Bool2 = false;
            return Apply(srcImg);
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            // Width and height are halved with integer division, so an odd 801-pixel side becomes
            // 400.
            Bitmap tile = new RenleZa.Resize(srcImg.Width / 2, srcImg.Height / 2, InterpolationMode.Bicubic).Apply(srcImg);
            kaleidoscope60.info.Int1 = info.Int1;
            kaleidoscope60.info.Bool1 = info.Bool1;
            kaleidoscope60.info.Bool2 = true;
            kaleidoscope60.info.Bool3 = true;
            kaleidoscope60.Apply(ref tile);
            // The second pass starts from the first pass's output, through the ref overload, with
            // its offset taken from Int2.
            kaleidoscope60.info.Int1= info.Int2;
            kaleidoscope60.info.Bool1 = info.Bool1;
            kaleidoscope60.info.Bool2 = info.Bool2;
            kaleidoscope60.info.Bool3 = info.Bool3;
            kaleidoscope60.info.Color1 = info.Color1;
            kaleidoscope60.Apply(ref tile);
            return ApplyBrush(srcImg, tile);
        }
    }
}
