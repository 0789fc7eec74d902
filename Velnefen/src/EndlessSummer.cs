/*
 * Composes a sunset scene: a canvas taller than the source gets a background fill, a sun disc and
 * a lower band, then a threshold of the source is drawn on top with one of its two colors keyed
 * out as transparent. The threshold level is info.Int1, and the finished canvas goes with the
 * source to ApplyBrush.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using RenleZa;

namespace Velnefen {
public class EndlessSummer : Filter {
    public override void Init() {
        effectType = EffectType.EdgeDetectorEndlessSummer;
        info = new FilterInfo(effectType, false, false, true,
            new IntParameter(LanguageItem.Threshold, LanguageItem.thresholdValue),
            null,
            new BoolParameter(LanguageItem.invert, false, LanguageItem.invert_),
            null,
            new ColorParameter(Color.Black, LanguageItem.drawings),
            null);
    }

    public override IFilter Clone() {
        return info.Clone(new EndlessSummer());
    }

    public override int GetParamCount() {
        return 20;
    }

    /// <summary>
    /// Preset indices 0 to 19 map to threshold levels 50, 55, up to 145.
    /// </summary>
    public override void SetParam(int index) {
        info.Int1 = 50 + 5*index;
    }

    public override string GetParamName(int language, int index) {
        SetParam(index);
        return info.Text(language, 1);
    }
    #region constructor
    public EndlessSummer() {
        this.Init();
    }
    #endregion constructor

    #region Apply method
    public override Bitmap Apply(Bitmap srcImg) {
        int width = srcImg.Width;
        int height = srcImg.Height;
        base.CheckColor(1);
        // Adds half the source height for landscape sources and a quarter for portrait ones, so a
        // 600x400 source gets a 600x600 canvas.
        Bitmap newImg = MyImage.NewImage(srcImg, width, width >= height ? height*3/2 : height*5/4);
        height = newImg.Height;

        Graphics graph = Graphics.FromImage(newImg);
        graph.Clear(Color.FromArgb(255, 43, 94));
        int y1 = 186 * height / 425;
        SolidBrush shBrsh = new SolidBrush (Color.FromArgb(255, 234, 46));
        // On a 600x600 canvas y1 is 262 and side is 104, so the disc spans y 124 to 332 and the
        // band drawn next hides its lower part.
        int side = Math.Min(4*y1/5, width*115/280) / 2;
        graph.SmoothingMode = SmoothingMode.AntiAlias;
        graph.FillEllipse(shBrsh, width/2-side, y1-4*side/3, 2*side, 2*side);

        shBrsh.Color = Color.FromArgb(255, 92, 12);
        graph.SmoothingMode = SmoothingMode.None;
        graph.FillRectangle(shBrsh, 0, y1, width, height-y1);

        // With invert set, the drawn color and the keyed-out color swap sides of the threshold;
        // the byte cast wraps levels outside 0 to 255.
        Threshold th = new Threshold((int)(byte)info.Int1, 255, info.Bool1 ? tpcColor : info.Color1, info.Bool1 ? info.Color1 : tpcColor);
        Bitmap dstImg = th.Apply(srcImg);
        th.Dispose();
        th = null;

        height = srcImg.Height;
        ImageAttributes ia = new ImageAttributes();
        ia.SetColorKey(tpcColor, tpcColor);
        graph.SmoothingMode = SmoothingMode.AntiAlias;
        // The vertical offset equals the extra canvas height, so the source's bottom edge lands on
        // the canvas bottom.
        graph.DrawImage(dstImg, new Rectangle(0, width >= height ? height/2 : height/4, width, height),
            0, 0, width-1, height-1, GraphicsUnit.Pixel, ia);
        ia.Dispose();
        ia = null;

        Utility.DisposeImage(ref dstImg);
        shBrsh.Dispose();
        graph.Dispose();
        graph = null;
        return this.ApplyBrush(srcImg, newImg);
    }
    #endregion Apply method
}
}
