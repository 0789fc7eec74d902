/*
 * Scatters randomly rotated copies of an engraved dollar-bill rendering of the image over a square
 * canvas, or records them as separate layers when layer export applies. The class holds only
 * parameters and presets. Apply hands itself, its random source and a private DollarBill instance
 * to DollarBill.ApplyDollar, which reads this filter's info and fills its layer list.
 */
namespace PopArtLibrary
{
    using RenleZa;
    using System.Drawing;

    public class BackgroundOfDollarBills : Filter
    {
        /// <summary>
        /// Kept for the filter's lifetime so the bill artwork that DollarBill loads and prepares on
        /// first use stays cached between calls.
        /// </summary>
        private DollarBill dollarBill = new DollarBill();

        public override void Init()
        {
            base.effectType = EffectType.BackgroundOfDollarBills;
            info.Initialize(base.effectType, false, true, false, new IntParameter((LanguageItem)0x4cf, 40, 0, 100, (LanguageItem)0x274, ""), new IntParameter((LanguageItem)0x5f7, 0x19, 1, 200, (LanguageItem)0xe4, ""), null, null, new BoolParameter((LanguageItem)0x3ef, false, (LanguageItem)0x286), null, null, null, new ColorParameter((LanguageItem)0x2ca, Color.FromArgb(0x20, 0x5a, 0x20), (LanguageItem)150), null, null, null, null);
            info.ExportAsLayers = true;
        }

        public override IFilter Clone()
        {
            return base.Clone(new BackgroundOfDollarBills());
        }

        public override int GetParamCount()
        {
            return 20;
        }

        public override void SetParam(int index)
        {
            info.Int1 = 40;
            // Twenty presets vary only the bill count: index 0 gives 5 bills and index 19 gives
            // 100.
            info.Int2 = 5 + (5 * index);
            info.Bool1 = false;
        }

        public override string GetParamName(int language, int index)
        {
            SetParam(index);
            return info.TextInt1(language, 2);
        }

        public BackgroundOfDollarBills(EffectType effectType)
        {
            base.effectType = effectType;
            Init();
        }

        public BackgroundOfDollarBills()
        {
            Init();
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            return this.Apply(srcImg, LanguageType.EN);
        }

        public override Bitmap Apply(Bitmap srcImg, LanguageType language)
        {
            // The helper is given this filter's online flag and server path before every call,
            // because it is a separate instance and does not otherwise see them.
            this.dollarBill.isOnline = this.isOnline;
            this.dollarBill.serverPath = base.serverPath;
            return DollarBill.ApplyDollar(srcImg, base.effectType, this, rand, this.dollarBill, language);
        }
    }
}
