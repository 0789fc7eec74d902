/*
 * Renders a dollar-bill background effect by handing the work to DollarBill.ApplyDollar, together
 * with this filter, its random source and a DollarBill instance that the filter keeps. Init
 * registers the parameters: opacity, amount, an export toggle and a colour. It also turns on layer
 * export. SetParam and GetParamName turn a preset index into parameter values and a label.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using ColorSpace;
using RenleZa;

namespace PopArtLibrary
{
    public class BackgroundOfDollarBills : RenleZa.Filter
    {
        #region Instance Fields

        /// <summary>
        /// One DollarBill is kept for the life of the filter, and its online flag and server path
        /// are refreshed before each Apply call.
        /// </summary>
        DollarBill dollarBill = new DollarBill();

        #endregion

        #region Constructors

        public BackgroundOfDollarBills(EffectType effectType)
        {
            // Init runs after this assignment and sets effectType to BackgroundOfDollarBills, so
            // the value passed in does not outlast construction.
            this.effectType = effectType;
            Init();
        }

        public BackgroundOfDollarBills()
        {
            Init();
        }

        #endregion

        #region Methods

        public override void Init()
        {
            this.effectType = EffectType.BackgroundOfDollarBills;
            info.Initialize(this.effectType, false, true, false, new RenleZa.IntParameter(LanguageItem.opacity, 40, 0, 100, LanguageItem.percent, ""), new RenleZa.IntParameter(LanguageItem.amount_of_money, 25, 1, 200, LanguageItem.NULL, ""),
                null, null, new BoolParameter(LanguageItem.export_whole_picture, false, LanguageItem.only_export_banknote), null, null, null, new ColorParameter(LanguageItem.color, Color.FromArgb(32, 90, 32), LanguageItem.color1), null, null, null,
                null);
            info.ExportAsLayers = true;
        }

        public override RenleZa.IFilter Clone()
        {
            return Clone(new BackgroundOfDollarBills());
        }

        public override int GetParamCount()
        {
            return 20;
        }

        public override void SetParam(int index)
        {
            info.Int1 = 40;
            // The preset index steps the amount in fives, so index 0 gives 5 and index 19, the
            // last of the 20 presets, gives 100. Opacity stays at 40 and the export flag stays
            // off.
            info.Int2 = 5 + 5 * index;
            info.Bool1 = false;
        }

        public override string GetParamName(int language, int index)
        {
            // The label is built by loading the preset into info first, so asking for a name also
            // changes the filter's current parameters.
            SetParam(index);
            return info.TextInt1(language, 2);
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            return Apply(srcImg, LanguageType.Chinese);
        }

        public override Bitmap Apply(Bitmap srcImg, LanguageType language)
        {
            // These are copied on every call, so any change to isOnline or serverPath on the
            // filter reaches the kept DollarBill before it renders.
            dollarBill.isOnline = isOnline;
            dollarBill.serverPath = serverPath;
            return DollarBill.ApplyDollar(srcImg, this.effectType, this, rand, dollarBill, language);
        }

        #endregion
    }
}
