/*
 * Arranges engraved dollar-bill copies in a fan around the canvas centre, spread over a chosen
 * angle, or records them as separate layers when layer export applies. Apply passes the filter,
 * its random source and a cached DollarBill to DollarBill.ApplyDollar. That method's circle branch
 * is selected by this filter's effect type.
 */
namespace PopArtLibrary
{
    using RenleZa;
    using System.Drawing;

    public class DollarBillsInACircle : Filter
    {
        private DollarBill dollarBill = new DollarBill();

        public override void Init()
        {
            base.effectType = EffectType.DollarBillsInACircle;
            // The second and third integer parameters default to 20 bills over 315 degrees, and
            // the second flag, which adds jitter, defaults to on.
            info.Initialize(base.effectType, false, true, false, new IntParameter((LanguageItem)0x4cf, 40, 0, 100, (LanguageItem)0x274, ""), new IntParameter((LanguageItem)0x5f7, 20, 1, 100, (LanguageItem)0xe4, ""), new IntParameter((LanguageItem)0x5f8, 0x13b, 0, 360, (LanguageItem)0x87, ""), null, new BoolParameter((LanguageItem)0x3ef, false, (LanguageItem)0x286), new BoolParameter((LanguageItem)0x5fa, true, (LanguageItem)0x5f9), null, null, new ColorParameter((LanguageItem)0x2ca, Color.FromArgb(0x20, 0x5a, 0x20), (LanguageItem)150), null, null, null, null);
            info.ExportAsLayers = true;
        }

        public override IFilter Clone()
        {
            return base.Clone(new DollarBillsInACircle());
        }

        public override int GetParamCount()
        {
            return 20;
        }

        public override void SetParam(int index)
        {
            info.Int1 = 40;
            // Twenty presets: the bill count runs 5..24 and the spread 45..330 degrees, both
            // rising with the index. Index 3 gives 8 bills over 90 degrees.
            info.Int2 = 5 + index;
            info.Int3 = 0x2d + (15 * index);
            info.Bool1 = false;
            info.Bool2 = true;
        }

        public override string GetParamName(int language, int index)
        {
            SetParam(index);
            return info.TextInt2(language, 2, 3);
        }

        public DollarBillsInACircle(EffectType effectType)
        {
            base.effectType = effectType;
            Init();
        }

        public DollarBillsInACircle()
        {
            Init();
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            return this.Apply(srcImg, LanguageType.EN);
        }

        public override Bitmap Apply(Bitmap srcImg, LanguageType language)
        {
            // The helper is given this filter's online flag and server path before each call,
            // since it is a separate instance.
            this.dollarBill.isOnline = this.isOnline;
            this.dollarBill.serverPath = base.serverPath;
            return DollarBill.ApplyDollar(srcImg, base.effectType, this, rand, this.dollarBill, language);
        }
    }
}
