/*
 * Turns the source into a two-color neon drawing: a threshold maps pixels to the outline and fill
 * colors, an unsharp-mask pass runs on the inverted image and is inverted back, and an
 * edge-preserving blur softens the result before ApplyBrush.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using RenleZa;
using GraphingLibrary;

namespace Velnefen {
public class NeonArt : Filter {
    public override void Init() {
        effectType = EffectType.MappingEffecterNeonArt;
        info = new FilterInfo(effectType, false, false, true,
            new IntParameter(LanguageItem.Threshold, LanguageItem.thresholdValue),
            null,
            null,
            new ColorParameter(LanguageItem.giveMostNeon, Color.FromArgb(192,32,132), LanguageItem.outline),
            new ColorParameter(LanguageItem.NeonArt, Color.FromArgb(255,128,192), LanguageItem.plotMe)
        );
    }

    public override IFilter Clone() {
        return info.Clone(new NeonArt());
    }

    public override int GetParamCount() {
        return 20;
    }

    public override void SetParam(int index) {
        // Presets 0 to 19 give threshold levels 50 to 145.
        info.Int1 = 50 + 5*index;
    }

    public override string GetParamName(int language, int index) {
        SetParam(index);
        return info.Text(language, 1);
    }
    #region constructor
    public NeonArt() {
        this.Init();
    }
    #endregion constructor
    #region Apply method
    public override Bitmap Apply(Bitmap srcImg) {
        // Color1 and Color2 are the two output colors of the threshold; the byte cast keeps the
        // level within 0 to 255 by wrapping.
        Threshold th = new Threshold((int)(byte)info.Int1, 255, info.Color1, info.Color2);
        Bitmap dstImg = th.Apply(srcImg);
        th.Dispose();

        // The same Invert instance is applied twice around the mask step, so the image ends with
        // its original polarity while the mask works on the negative.
        Invert inv = new Invert();
        inv.Apply(ref dstImg);

        UnsharpMask us = new UnsharpMask(EffectType.Smoothing);
        us.info.Int1 = 100;
        us.info.Int2 = 40;
        us.Apply(ref dstImg);
        us.Dispose();

        inv.Apply(ref dstImg);
        inv.Dispose();

        EdgePreservingBlur ep = new EdgePreservingBlur(40, 20);
        ep.Apply(ref dstImg);
        ep.Dispose();

        return this.ApplyBrush(srcImg, dstImg);
    }
    #endregion Apply method
}
}
