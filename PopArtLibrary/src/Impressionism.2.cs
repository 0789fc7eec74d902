/*
 * Chains three effects: a Psychedelic pass with fixed settings, then an in-place OilPainting pass
 * on its result, then the kept HSLCorrection with this filter's angle. The result is combined with
 * the source through ApplyBrush.
 */
using System.Drawing;
using RenleZa;

namespace PopArtLibrary
{
    public class Impressionism : RenleZa.Filter
    {
        HSLCorrection hslCorrection = new HSLCorrection();

        public Impressionism()
        {
            Init();
        }

        public override void Init()
        {
            this.effectType = EffectType.Impressionism;
            info.Initialize(this.effectType, false, false, true, new RenleZa.IntParameter(LanguageItem.Angle, 30, -180, 180, LanguageItem.color, ""));
        }

        public override RenleZa.IFilter Clone()
        {
            return Clone(new Impressionism());
        }

        public override int GetParamCount()
        {
            return 24;
        }

        public override void SetParam(int index)
        {
            // The 24 presets step the angle by 15 degrees, so index 0 gives -180 and index 23
            // gives 165. The value 180 is never a preset.
            info.Int1 = -180+15*index;
        }

        public override string GetParamName(int language, int index)
        {
            SetParam(index);
            return info.TextInt1(language, 1);
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            // The angle is copied on every call, so the kept HSLCorrection uses the current value.
            hslCorrection.info.Int1=this.info.Int1;
            Psychedelic psychedelic = new Psychedelic(50, 24);
            Bitmap bm = psychedelic.Apply(srcImg);
            OilPainting oilPainting = new OilPainting(2, 50);
            oilPainting.Apply(ref bm);
            hslCorrection.Apply(ref bm);
            return ApplyBrush(srcImg, bm);
        }
    }
}
