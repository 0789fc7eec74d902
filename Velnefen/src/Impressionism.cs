/*
 * Chains three effects into a painterly look: a psychedelic pass yields a new bitmap, which oil
 * painting and then a hue shift modify in place before ApplyBrush combines it with the source.
 */
using System.Drawing;
using System.Drawing.Imaging;
using RenleZa;
using GraphingLibrary;

namespace Velnefen {
public class Impressionism : Filter {
    public override void Init() {
        effectType = EffectType.MappingEffecterImpressionism;
        info = new FilterInfo(effectType, false, false, true,
            new IntParameter(LanguageItem.hueAngle, 30, -180, 180, LanguageItem.hueAngle_, "")
        );
    }

    public override IFilter Clone() {
        return info.Clone(new Impressionism());
    }

    public override int GetParamCount() {
        return 24;
    }

    /// <summary>
    /// Presets run from -180 to 165 degrees in steps of 15 across the 24 indices.
    /// </summary>
    public override void SetParam(int index) {
        info.Int1 = -180 + 15*index;
    }

    public override string GetParamName(int language, int index) {
        SetParam(index);
        return info.Text(language, 1);
    }

    HSLCorrection hslCorrection = new HSLCorrection();
    #region constructor
    public Impressionism() {
        this.Init();
    }
    #endregion constructor

    #region Apply method
    public override Bitmap Apply(Bitmap srcImg) {
        // The HSL stage is a field, so the current hue angle is copied into it on every call
        // rather than once at construction.
        hslCorrection.info.Int1 = info.Int1;
        Psychedelic ps = new Psychedelic(50, 24);
        Bitmap dstImg = ps.Apply(srcImg);
        OilPainting op = new OilPainting(2, 50);
        op.Apply(ref dstImg);
        
        hslCorrection.Apply(ref dstImg);
        return this.ApplyBrush(srcImg, dstImg);
    }
    #endregion Apply method
}
}
