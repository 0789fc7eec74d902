/*
 * Produces a grid of w by h tiles, each a copy of the source, optionally inverted and optionally
 * shrunk, run through one UnsharpMask with a different Color1 taken from a 20x20 color table. The
 * table is filled with random light colors on construction, and Save and Open write and read it,
 * followed by width, height, amount and invert, in one fixed order that Clone reuses to copy a
 * filter. MaxImageSize is not saved and resets to 0 on Open.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using RenleZa;
using GraphingLibrary;

namespace RenleZa {
public class NeonGlow2 : Filter {
    const int MAX_SIZE = 20;
    /// <summary>
    /// Only the top-left w by h corner is used, indexed as [column, row].
    /// </summary>
    public Color[,] colors = new Color[MAX_SIZE, MAX_SIZE];
    UnsharpMask neonglow = new UnsharpMask(EffectType.UnsharpMask);
    int maxImageSize = 0;
    int w, h;
    bool invert;

    public override void Init() {
        effectType = EffectType.UserDefine1;
        neonglow.Init();
        Width = 2;
        Height = 2;
        Invert = false;
        MaxImageSize = 0;
    }

    public override RenleZa.IFilter Clone() {
        NeonGlow2 f = new NeonGlow2();
        string text = Save();
        f.Open(text);
        return f;
    }

    public override void Open(string file) {
        string[] values = filterIO.Split(file);
        int index = 0;
        for (int i1=0; i1<MAX_SIZE; i1++)
        for (int i2=0; i2<MAX_SIZE; i2++) {
            // Reads 400 colors first, so the text must hold at least 404 values in Save's order.
            colors[i1,i2] = FilterIO.StringToColor(values[index++]);
        }
        Width = int.Parse(values[index++]);
        Height = int.Parse(values[index++]);
        Amount = int.Parse(values[index++]);
        Invert = bool.Parse(values[index++]);
        MaxImageSize = 0;
    }

    public override string Save() {
        string text = "";
        for (int i1=0; i1<MAX_SIZE; i1++)
        for (int i2=0; i2<MAX_SIZE; i2++) {
            text += filterIO.SaveColor1(colors[i1,i2]) + filterIO.SEPERATOR;
        }
        text += filterIO.SaveInt3Bool1(Width, Height, Amount, Invert);
        return text;
    }

    public NeonGlow2() {
        Init();
        RandomColors();
    }

    public int Width {
        get {
            return w;
        }
        set {
            // Out-of-range values are ignored and the previous size stays.
            if (value>=1 && value<=MAX_SIZE) {
                w = value;
            }
        }
    }

    public int Height {
        get {
            return h;
        }
        set {
            if (value>=1 && value<=MAX_SIZE) {
                h = value;
            }
        }
    }

    public void RandomColors() {
        for (int x=0; x<MAX_SIZE; x++)
        for (int y=0; y<MAX_SIZE; y++) {
            colors[x,y] = ColorSpace.PMS.GetLightColor(rand);
        }
    }
    
    /// <summary>
    /// Amount is stored in the wrapped mask's Int1 rather than in a field of its own, so it reaches
    /// every tile.
    /// </summary>
    public int Amount {
        get {
            return neonglow.info.Int1;
        }
        set {
            neonglow.info.Int1 = value;
        }
    }

    public int MaxImageSize {
        get {
            return maxImageSize;
        }
        set {
            maxImageSize = value;
        }
    }

    public bool Invert {
        get {
            return invert;
        }
        set {
            invert = value;
        }
    }

    public override Bitmap Apply(Bitmap srcImg) {
        Bitmap invertedImg, resultImg;
        bool bFree1 = false;
        bool bFree2 = false;

        if (invert) {
            Invert invertFilter = new Invert();
            invertedImg = invertFilter.Apply(srcImg);
            bFree1 = true;
        }
        else {
            invertedImg = srcImg;
        }

        // The long operand keeps the four-way product from overflowing int; for example, a 2x2
        // grid of a 1000x1000 image is 4,000,000 pixels.
        if (maxImageSize!=0 && (long)w*invertedImg.Width*h*invertedImg.Height>maxImageSize) {
            // With a 1,000,000 limit that gives rate 0.5, a 500x500 image and a 1000x1000 output,
            // so the output area lands near the limit.
            double rate = (float)Math.Sqrt((double)maxImageSize / ((double)w*invertedImg.Width*h*invertedImg.Height));
            Resize resizeFilter = new Resize((int)(rate*invertedImg.Width), (int)(rate*invertedImg.Height), InterpolationMode.Bilinear);
            resultImg = resizeFilter.Apply(invertedImg);
            bFree2 = true;
        }
        else {
            resultImg = invertedImg;
        }

        Bitmap newImg = MyImage.NewImage(resultImg, resultImg.Width*w, resultImg.Height*h);
        Graphics newGraphics = Graphics.FromImage(newImg);
        for (int i=0; i<w; i++)
        for (int j=0; j<h; j++) {
            neonglow.info.Color1 = colors[i,j];
            Bitmap tmpImage = neonglow.Apply(resultImg);
            // Each tile is placed by its own size, so column i starts at i tile widths.
            newGraphics.DrawImage(tmpImage, new Rectangle(i*tmpImage.Width, j*tmpImage.Height, tmpImage.Width, tmpImage.Height),
                0, 0, tmpImage.Width, tmpImage.Height, GraphicsUnit.Pixel);
            Utility.DisposeImage(ref tmpImage);
        }
        newGraphics.Dispose();
        newGraphics = null;

        // Only bitmaps created here are disposed; the caller's source is never freed.
        if (bFree1) {
            Utility.DisposeImage(ref invertedImg);
        }
        if (bFree2) {
            Utility.DisposeImage(ref resultImg);
        }
        return newImg;
    }
}
}
