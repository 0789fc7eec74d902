/*
 * Turns the source into a banknote picture with DollarBill, then scatters copies of that picture
 * over a sky with PhotosInTheSky and returns that result. Int1 feeds the bill distortion, Int2 the
 * number of copies and Bool1 the transparent background; when layers are exported, they come from
 * the inner filter.
 */
using System.Drawing;

namespace PopArtLibrary {
    using RenleZa;
	public class MoneySky : Filter {
        public override void Init() {
            effectType = EffectType.MoneySky;
            info.Initialize(effectType, false, true,  false,
                new IntParameter[] {
                    new IntParameter(LanguageItem.distortion, 40, 0, 100, LanguageItem.levelOfDistortion_comment),
                    new IntParameter(LanguageItem.bill_count, 20, 1, 100, LanguageItem.countPixels_comment) },
                new BoolParameter[] {
                    new BoolParameter(LanguageItem.BackgroundBecomesTransparent, false, LanguageItem.TransparentBackground) });
            info.ExportAsLayers = true;
        }

        public override IFilter Clone() {
            return base.Clone(new MoneySky());
        }

        public override int GetParamCount() {
            return 24;
        }
        public override int GetParamMainIndex() {
            return 10;
        }

        /// <summary>
        /// Presets keep distortion 40 and an opaque background and vary only the copy count Int2,
        /// so the 24 indices give 10 to 33 copies.
        /// </summary>
        public override void SetParam(int index) {
            info.Int1 = 40; // distortion
            info.Int2 = 10 + index; // layer distance
            info.Bool1 = false; // transparent background
        }

        public override string GetParamName(int language, int index) {
            SetParam(index);
            return info.TextInt1(language, 2); // layer distance
        }

        /// <summary>
        /// Both inner filters are kept as fields and reconfigured on every Apply call before use.
        /// </summary>
        DollarBill dollarBill = new DollarBill();
        PhotosInTheSky photosInTheSky = new PhotosInTheSky();

        public MoneySky(EffectType effectType) {
            this.effectType = effectType;
            Init();
        }

        public MoneySky() {
            Init();
        }

        public override Bitmap Apply(Bitmap srcImg) {
            return Apply(srcImg, LanguageType.GB);
        }
        public override Bitmap Apply(Bitmap srcImg, LanguageType language) {
            dollarBill.isOnline = isOnline;
            dollarBill.serverPath = serverPath;
            dollarBill.info.Int1 = info.Int1;
            Bitmap b = dollarBill.Apply(srcImg);

            photosInTheSky.info.Int1 = info.Int2;
            photosInTheSky.info.Bool1 = info.Bool1;
            // Bool2 and Bool3 are forced off, so the inner filter draws its clouds background
            // (unless Bool1 asks for transparency) and adds no frame.
            photosInTheSky.info.Bool2 = false;
            photosInTheSky.info.Bool3 = false;
            photosInTheSky.ExportLayers(exportLayers);
            Bitmap dst = photosInTheSky.Apply(b, language);

            if (info.ExportAsLayers && exportLayers && !isPreview) {
                layerInfo = photosInTheSky.GetLayerInfo((int)language);
            }

            // The intermediate bill image is released once the final image has been composed from
            // it.
            Utility.DisposeImage(ref b);

            return dst;
        }
	}
}
