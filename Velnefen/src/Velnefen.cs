/*
 * Defines layer, mosaic-tile and collage-template data holders, and five image filters derived
 * from Filter. Each filter builds its parameter set in Init, which its constructor calls. Most
 * filters also offer random settings and numbered presets through RandomValues, SetParam and
 * GetParamName. Apply builds a new bitmap from the source, often by chaining helper filters kept
 * in fields and re-configured through their info just before each use, so those helpers keep
 * settings between calls. Every Apply ends by passing the source and the result to ApplyBrush.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Collections.Generic;
using RenleZa;
using FractalLibrary;
using GraphingLibrary;
using PopArtLibrary;

namespace RenleZa {
/// <summary>
/// One layer: either a bitmap placed at x, y with an angle and opacity, or vector data (path,
/// points, rect, text or shape). Each constructor fills only the fields of its own kind, and every
/// other field keeps its default (null, zero or the enum's zero value).
/// </summary>
public class LayerInfo {
  public Bitmap bm;
  public string name;
  public int x;
  public int y;
  public int w;
  public int h;
  public float angle;
  /// <summary>
  /// Stays 100 for constructors that take no opacity argument.
  /// </summary>
  public int opacity = 100;
  // vector layers: a path, polygon or rectangle in a colour, or a text, shape or gradient in rect
  public GraphicsPath path;
  public PointF[] points;
  public RectangleF rect;
  public Color color;
  public bool curve;
  public TextTool textTool;
  public Shape shape;
  public MCShape mcShape;
  public MCGradient mcGradient;
  public BlendingMode blendingMode;

  public LayerInfo() {
  }

  public LayerInfo(Bitmap bm, string name, int opacity) {
    SetLayerInfo(bm, name, 0, 0, 0);
    this.opacity = opacity;
  }

  public LayerInfo(Bitmap bm, string name, int x, int y, float angle, int opacity) {
    SetLayerInfo(bm, name, x, y, angle);
    this.opacity = opacity;
  }

  /// <summary>
  /// This overload always sets y to 0. It is the only constructor that sets blendingMode.
  /// </summary>
  public LayerInfo(Bitmap bm, string name, BlendingMode blendingMode, int x, float angle, int opacity) {
    SetLayerInfo(bm, name, x, 0, angle);
    this.blendingMode = blendingMode;
    this.opacity = opacity;
  }

  /// <summary>
  /// Only this overload and the seven-argument one set w and h. The other bitmap constructors leave
  /// them 0, so Selection falls back to the bitmap size.
  /// </summary>
  public LayerInfo(Bitmap bm, string name, Rectangle rectangle, float angle) {
    SetLayerInfo(bm, name, rectangle.X, rectangle.Y, angle);
    this.w = rectangle.Width;
    this.h = rectangle.Height;
  }

  public LayerInfo(GraphicsPath path, Color color, bool curve, string name) {
    this.path = path;
    this.color = color;
    this.curve = curve;
    this.name = name;
  }

  public LayerInfo(PointF[] points, Color color, bool curve, string name) {
    this.points = points;
    this.color = color;
    this.curve = curve;
    this.name = name;
  }

  public LayerInfo(RectangleF rect, Color color, string name) {
    this.rect = rect;
    this.color = color;
    this.name = name;
  }

  public LayerInfo(TextTool textTool, Shape shape, MCShape mcShape, MCGradient mcGradient, RectangleF rect, string name) {
    this.textTool = textTool;
    this.shape = shape;
    this.mcShape = mcShape;
    this.mcGradient = mcGradient;
    this.rect = rect;
    this.name = name;
  }

  /// <summary>
  /// The part of the image the layer covers; without a size, the size of its bitmap.
  /// </summary>
  public Rectangle Selection {
    // A zero width or height is replaced by the bitmap's size. For example, with a 640x480 bitmap
    // and w = h = 0, the result is (x, y, 640, 480); with w = 200 it is (x, y, 200, 480). With no
    // bitmap, a zero size stays zero.
    get { return new Rectangle(x, y, (w == 0 && bm != null) ? bm.Width : w, (h == 0 && bm != null) ? bm.Height : h); }
  }

  public LayerInfo(Bitmap bm, string name, int x, int y, float angle) {
    SetLayerInfo(bm, name, x, y, angle);
  }

  public LayerInfo(Bitmap bm, string name, int x, int y, int w, int h, float angle) {
    SetLayerInfo(bm, name, x, y, angle);
    this.w = w;
    this.h = h;
  }

  /// <summary>
  /// Touches only the bitmap, name, position and angle. Size, opacity and vector fields keep
  /// whatever they held, so reusing a LayerInfo keeps its old w and h.
  /// </summary>
  public void SetLayerInfo(Bitmap bm, string name, int x, int y, float angle) {
    this.bm = bm;
    this.name = name;
    this.x = x;
    this.y = y;
    this.angle = angle;
  }
} // class LayerInfo

/// <summary>
/// Four mean colours plus bitmap, stddev and opacity values. These start at -1, 2000 and 50 and no
/// constructor changes them.
/// </summary>
public class MosaicTile {
  public Color[] mean;
  public int bitmap = -1;
  public double stddev = 2000;
  public double opacity = 50;
  
  public MosaicTile() {
    // The four colours start as default Color values until assigned.
    mean = new Color[4];
  }

  public MosaicTile(Color color0, Color color1, Color color2, Color color3) {
    mean = new Color[4];
    mean[0] = color0;
    mean[1] = color1;
    mean[2] = color2;
    mean[3] = color3;
  }
} // class MosaicTile

/// <summary>
/// One cell (i, j) of a collage grid and the shape drawn in it. The constructor always overwrites
/// the Star default.
/// </summary>
public class TemplateItem {
  public int i;
  public int j;
  public ShapeType shapeType = ShapeType.Star;

  public TemplateItem(int i, int j, ShapeType shapeType) {
    this.i = i;
    this.j = j;
    this.shapeType = shapeType;
  }
} // class TemplateItem

/// <summary>
/// A w by h grid of cells with an optional border and a list of occupied cells.
/// </summary>
public class CollageTemplate {
  public int w = 1;
  public int h = 1;
  public bool border = false;
  public List<TemplateItem> templateItems = new List<TemplateItem>();
  public Bitmap bm = null;

  public CollageTemplate(int w, int h, bool border) {
    this.w = w;
    this.h = h;
    this.border = border;
  }
  
  public void AddTemplateItem(int i, int j) {
    AddTemplateItem(i, j, ShapeType.Star);
  }

  public void AddTemplateItem(int i, int j, ShapeType shapeType) {
    // Items outside the grid, or added after the list already holds w*h entries, are dropped
    // silently. Negative indices and repeated cells are not rejected, and repeats count toward the
    // cap; a 2x2 template takes at most four items.
    if (i < w && j < h && templateItems.Count < w * h) {
      templateItems.Add(new TemplateItem(i, j, shapeType));
    }
  }

  public int Count {
    get {return templateItems.Count;}
  }
} // class CollageTemplate

/**
* テクノ風のモザイク＆ドット。行と列起動で色変えて全体雰囲気変える
*/
public class TechnoSquares : Filter {
  /// <summary>
  /// Used only by PE_TECHNO_SQRS1, to build a gray map that decides the size of each square.
  /// </summary>
  private Gradient gradient = new Gradient(EffectType.DR_NOISE);
  private Pixelate pixelate = new Pixelate();

  public TechnoSquares(EffectType effectType) {
    this.effectType = effectType;
    Init();
  }

  /// <summary>
  /// Two parameter layouts. SQRS1 uses Int1 to Int3, Bool1, Color1, Color2 and List1; the other
  /// layout uses Int1, Bool1, Color1 and Color2. The null arguments hold positions so each
  /// parameter lands in its slot.
  /// </summary>
  public override void Init() {
    if (effectType == EffectType.PE_TECHNO_SQRS1) {
      info = new FilterInfo(effectType, false, true, true,
        new IntParameter(LanguageItem.pixel_size, 10, 2, 100, LanguageItem.unit_pixel, "px"),
        new IntParameter(LanguageItem.threshold, 220, 0, 255, LanguageItem.none, ""),
        new IntParameter(LanguageItem.wave_angle, 45, 0, 360, LanguageItem.degrees, ""),
        null, null, null,
        new BoolParameter(LanguageItem.reverse, false, LanguageItem.blackReversalBlackDot),
        null, null, null, null,
        new ColorParameter(LanguageItem.color1, Color.FromArgb(204, 20, 81),
        LanguageItem.noise1Color),
        new ColorParameter(LanguageItem.color2, Color.FromArgb(247, 226, 20),
        LanguageItem.noise2Color), null, null, null, null,
        new ListParameter(LanguageItem.pattern, 0, LanguageItem.notch, "",
        LanguageItem.triangleWave, LanguageItem.sine, LanguageItem.arch,
        LanguageItem.sawTooth), null, null);
    } else {
      info = new FilterInfo(effectType, false, true, true,
        new IntParameter(LanguageItem.pixel_size, 5, 2, 100, LanguageItem.unit_pixel, "px"), // Int1
        new BoolParameter(LanguageItem.reverse, false, LanguageItem.blackSquareMustChange), // Bool1
        null,
        new ColorParameter(LanguageItem.color1, Color.Black, LanguageItem.noise1Color), // Color1
        new ColorParameter(LanguageItem.color2, Color.White, LanguageItem.noise2Color)); // Color2
    }
    // Pixelate's two flags are cleared on every Init, before it is first used in Apply.
    pixelate.info.Bool1 = false;
    pixelate.info.Bool2 = false;
  }

  /// <summary>
  /// After the generic randomisation, Int1 becomes 5 to 20 and Int2 100 to 199, and Int3 is zero
  /// half the time. Reverse is true for 33 of 100 draws. List1 becomes 0 one time in three,
  /// otherwise 2 half the time, otherwise it keeps its random value.
  /// </summary>
  public override void RandomValues() {
    info.RandomValues(rand);
    info.Int1 = 5 + rand.Next(16);
    info.Int2 = 100 + rand.Next(100);
    if (rand.Next(2) == 0) info.Int3 = 0;
    info.Bool1 = rand.Next(100) > 66; // Reverse
    if (rand.Next(3) == 0) info.List1 = 0;
    else if (rand.Next(2) == 0) info.List1 = 2;
    // 背景の色を暗い色に変更
    if (effectType == EffectType.PE_TECHNO_SQRS2) {
      info.Color1 = ColorSpace.PMS.GetDarkColor(rand);
    }
  }

  public override IFilter Clone() {return info.Clone(new TechnoSquares(effectType));}

  public override int GetParamCount() {
    // 60 is 15 pixel sizes times four patterns; 15 is the sizes alone.
    return (effectType == EffectType.PE_TECHNO_SQRS1) ? 60 : 15;
  }

  /// <summary>
  /// RandomValues runs first for colours, then the size and pattern are fixed from index. Index 37
  /// gives pixel size 4 + 37 % 15 = 11 and pattern 37 / 15 = 2. The sizes run from 4 to 18.
  /// </summary>
  public override void SetParam(int index) {
    RandomValues();
    info.Bool1 = false; // Reverse
    info.Int1 = 4 + index % 15;
    info.Int2 = 220;
    info.Int3 = 0;
    info.List1 = index / 15;
  }

  /// <summary>
  /// Rebuilds the SetParam formula without calling it, so info is left unchanged. The pattern name
  /// is appended only for SQRS1.
  /// </summary>
  public override string GetParamName(int language, int index) {
    return info.intPar[0].Name(language) + " = " + (4 + index % 15).ToString() + " " +
      info.intPar[0].Unit + ((effectType == EffectType.PE_TECHNO_SQRS1) ?
      (", " + info.listPar[0].Text(language, index / 15)) : "");
  }

  public override Bitmap Apply(Bitmap srcImg) {
    int width = srcImg.Width;
    int height = srcImg.Height;
    Bitmap gBitmap = null;
    int pixelSize = info.Int1;
    int grayValue;

    // With the default threshold 220, grayValue is 35, so the gradient runs from dark gray to
    // white, or the reverse with Reverse set. Pixelating it makes each cell's top-left sample
    // represent the whole cell.
    if (effectType == EffectType.PE_TECHNO_SQRS1) {
      grayValue = 255 - info.Int2;
      gradient.info.Int1 = info.Int3;
      gradient.info.List1 = info.List1;
      if (info.Bool1) {
        gradient.info.Color1 = Color.White;
        gradient.info.Color2 = Color.FromArgb(grayValue, grayValue, grayValue);
      } else {
        gradient.info.Color1 = Color.FromArgb(grayValue, grayValue, grayValue);
        gradient.info.Color2 = Color.White;
      }
      gBitmap = gradient.Apply(srcImg);
      pixelate.info.Int1 = pixelSize;
      pixelate.Apply(ref gBitmap);
    }

    // Cloning keeps the source's size and format. The contents are erased by the Clear below.
    Bitmap bitmap = (Bitmap)srcImg.Clone();
    Graphics g = Graphics.FromImage(bitmap);
    g.SmoothingMode = SmoothingMode.None;

    SolidBrush blackBrush = new SolidBrush(info.Color1);
    SolidBrush whiteBrush = new SolidBrush(info.Color2);

    // For SQRS2, Reverse swaps the two colours. For SQRS1 it swaps the gradient ends above
    // instead.
    if (effectType == EffectType.PE_TECHNO_SQRS2 && info.Bool1) {
      blackBrush.Color = info.Color2;
      whiteBrush.Color = info.Color1;
    }

    // Counts of whole cells. The loops run one past them so a partial last row or column is still
    // drawn; the position checks stop cells that start outside the image.
    int w = width / pixelSize;
    int h = height / pixelSize;
    float gray = 0;

    // Base checkerboard: second colour everywhere, first colour on cells where x + y is even.
    g.Clear(whiteBrush.Color);
    for (int x = 0; x < w + 1; x++) {
      for (int y = 0; y < h + 1; y++) {
        if ((x + y) % 2 == 0 && x * pixelSize < width && y * pixelSize < height) {
          g.FillRectangle(blackBrush, x * pixelSize, y * pixelSize, pixelSize, pixelSize);
        }
      }
    }
    // Each cell is sampled at its top-left pixel. SQRS1 reads the red channel of the gray map;
    // SQRS2 reads luminance with Rec. 709 weights. Dark samples on odd cells turn the cell to the
    // first colour with a centred square of the second colour. Bright samples on even cells do the
    // opposite. A value of exactly 128 leaves the checker unchanged.
    for (int xx = 0; xx < w + 1; xx++) {
      for (int yy = 0; yy < h + 1; yy++) {
        if (xx * pixelSize < width && yy * pixelSize < height) {
          if (effectType == EffectType.PE_TECHNO_SQRS1) {
            gray = gBitmap.GetPixel(xx * pixelSize, yy * pixelSize).R;
          } else {
            Color pixel = srcImg.GetPixel(xx * pixelSize, yy * pixelSize);
            gray = 0.2125f * pixel.R + 0.7154f * pixel.G + 0.0721f * pixel.B;
          }
          if (gray < 128 && (xx + yy) % 2 == 1) {
            // The square grows with brightness. With pixelSize 10 and gray 64, n = 5 and d = 2.5.
            float n = Math.Max(1, pixelSize * gray / 128f);
            // Above 10 px, near-full squares are skipped and the checker cell stays as is. With
            // pixelSize 20, gray 124 gives n = 19.4, which is not below 19, so the cell is left
            // alone.
            if (pixelSize <= 10 || n < pixelSize - 1) {
              float d = (pixelSize - n) / 2f;
              // The full cell is drawn without smoothing to keep grid edges hard. The inner square
              // sits at fractional offsets, so it is antialiased.
              g.SmoothingMode = SmoothingMode.None;
              g.FillRectangle(blackBrush, xx * pixelSize, yy * pixelSize, pixelSize, pixelSize);
              g.SmoothingMode = SmoothingMode.AntiAlias;
              g.FillRectangle(whiteBrush, xx * pixelSize + d, yy * pixelSize + d, n, n);
            }
          } else if (gray > 128 && (xx + yy) % 2 == 0) {
            float n = Math.Max(1, pixelSize * (255 - gray) / 128f);
            if (pixelSize <= 10 || n < pixelSize - 1) {
              float d = (pixelSize - n) / 2f;
              g.SmoothingMode = SmoothingMode.None;
              g.FillRectangle(whiteBrush, xx * pixelSize, yy * pixelSize, pixelSize, pixelSize);
              g.SmoothingMode = SmoothingMode.AntiAlias;
              g.FillRectangle(blackBrush, xx * pixelSize + d, yy * pixelSize + d, n, n);
            }
          }
        }
      }
    }

    blackBrush.Dispose(); blackBrush = null;
    whiteBrush.Dispose(); whiteBrush = null;
    g.Dispose(); g = null;
    Utility.DisposeImage(ref gBitmap);

    return ApplyBrush(srcImg, bitmap);
  }
} // class TechnoSquares

/**
* Holgaフィルタ
*/
public class Holga : Filter {
  /// <summary>
  /// Helper filters reused across calls. Apply sets their info before each use.
  /// </summary>
  private RedGreenBlue redGreenBlue = new RedGreenBlue();
  private CyanMagentaYellowKey cyanMagentaYellowKey = new CyanMagentaYellowKey();
  private BrightnessContrast brightnessContrast = new BrightnessContrast();
  private HSLCorrection hslCorrection = new HSLCorrection();
  private Gradient gradient = new Gradient(EffectType.MASK_1);
  private Vignette vignette = new Vignette();

  public Holga(EffectType effectType) {
    this.effectType = effectType;
    Init();
  }

  public override void Init() {
    // Int1 is how far, as a percent of width, the tinted overlay is shifted right. Int2 is a final
    // hue shift, and Bool1 adds a vignette.
    info = new FilterInfo(effectType, false, false, true,
      new IntParameter(LanguageItem.rg_mag_effect, 0, 0, 100, LanguageItem.unit_percent, "%"), // Int1
      new IntParameter(LanguageItem.hue, 0, -180, 180, LanguageItem.degrees, ""), // Int2
      new BoolParameter(LanguageItem.vignette, true, LanguageItem.yingdouMaker), // Bool1
      null, null, null);
  }

  public override void RandomValues() {
    info.RandomValues(rand);
    // rand.Next(100) > 50 holds for 49 of 100 values. In that case there is no shift; otherwise
    // the shift is 0 to 20 percent.
    info.Int1 = rand.Next(100) > 50 ? 0 : rand.Next(21);
  }
  
  public override IFilter Clone() {return info.Clone(new Holga(effectType));}
  
  /// <summary>
  /// Presets set Int2 = -180 + 20 * index, giving -180 to 160. Main index 9 gives 0, no hue change.
  /// </summary>
  public override int GetParamCount() {return 18;}
  
  public override int GetParamMainIndex() {return 9;}

  public override void SetParam(int index) {
    info.Int2 = -180 + 20 * index;
  }
  
  /// <summary>
  /// Calls SetParam, so building the label also changes info.Int2.
  /// </summary>
  public override string GetParamName(int language, int index) {
    SetParam(index);
    return info.Text(language, 2);
  }
  
  public override Bitmap Apply(Bitmap srcImg) {
    Bitmap dstImg;
    // PE_HOLGA3: the base is a CMYK-adjusted copy. A separately RGB-adjusted copy goes through the
    // gradient mask and is drawn over the base, shifted right. With width 800 and Int1 10, the
    // shift is 80 px.
    if (effectType == EffectType.PE_HOLGA3) {
      cyanMagentaYellowKey.info.Int3 = 50;
      dstImg = cyanMagentaYellowKey.Apply(srcImg);

      redGreenBlue.info.Int1 = -50;
      redGreenBlue.info.Int3 = 25;
      Bitmap gbImg = redGreenBlue.Apply(srcImg);
      gradient.info.List2 = 0;
      gradient.info.List3 = 100;
      gradient.Apply(ref gbImg);

      Graphics g = Graphics.FromImage(dstImg);
      g.DrawImage(gbImg, info.Int1 * dstImg.Width / 100f, 0);
      g.Dispose(); g = null;
      Utility.DisposeImage(ref gbImg);
    } else {
      // Other types: the base gets an RGB and contrast change. The overlay is that base with its
      // hue turned by 180, masked by the gradient.
      redGreenBlue.info.Int1 = -100;
      dstImg = redGreenBlue.Apply(srcImg);
      brightnessContrast.info.Int1 = 30;
      brightnessContrast.info.Int2 = 140;
      brightnessContrast.Apply(ref dstImg);

      hslCorrection.info.Int1 = 180;
      Bitmap bgImg = hslCorrection.Apply(dstImg);
      gradient.info.List2 = 0;
      gradient.info.List3 = 100;
      gradient.Apply(ref bgImg);

      Graphics g = Graphics.FromImage(dstImg);
      g.DrawImage(bgImg, info.Int1 * dstImg.Width / 100f, 0);
      g.Dispose(); g = null;
      Utility.DisposeImage(ref bgImg);
    }

    // 色相補正
    if (info.Int2 != 0) {
      // This reassigns the 180 used above, so it must come after the overlay is built.
      hslCorrection.info.Int1 = info.Int2;
      hslCorrection.Apply(ref dstImg);
    }
    
    // ビネット
    if (info.Bool1) vignette.Apply(ref dstImg);

    return ApplyBrush(srcImg, dstImg);
  }
} // class Holga

/**
* ゆるいトイカメラ風
*/
public class Whisky6 : Filter {
  public override void Init() {
    effectType = EffectType.MC_WHISKY6;
    info = new FilterInfo(effectType, false, false, true);
  }

  public override IFilter Clone() {return info.Clone(new Whisky6());}

  public Whisky6() {
    Init();
  }

  /// <summary>
  /// Works on a canvas 1.5 times the source size. Two gradients are combined through black bands,
  /// then frames and a shape outline are drawn. The source is pasted in the middle inside an
  /// ellipse, and the result gets an outer white frame.
  /// </summary>
  public override Bitmap Apply(Bitmap srcImg) {
    // オリジナルサイズの背景色を作成し画像との合成 
    Bitmap bm0 = MyImage.NewImage(srcImg, srcImg.Width * 3 / 2, srcImg.Height * 3 / 2);
    Graphics g0 = Graphics.FromImage(bm0);
    // 背景色を白に設定
    g0.Clear(Color.White);
    // 背景のグラデーションを作成
    MCGradient mcGradient = new MCGradient();
    mcGradient.Open(5);
    mcGradient.Draw(g0, new RectangleF(0, 0, bm0.Width, bm0.Height));
    // The width is cut into ninths, and bands fill ninths 1, 3, 5 and 7.
    int wd = bm0.Width / 9;
    // 中央に黒い帯を作る
    for (int i = 0; i < 4; i++) {
      g0.FillRectangle(Brushes.Black, (2 * i + 1)*wd, 0, wd, bm0.Height);
    }
    g0.Dispose(); g0 = null;

    Bitmap bm = (Bitmap)bm0.Clone();
    g0 = Graphics.FromImage(bm);
  
    // 背景の色紙を作る
    mcGradient.Open(6);
    mcGradient.Draw(g0, new RectangleF(0, 0, bm.Width,  bm.Height));

    // Black is keyed out, so bm0 covers bm except in the bands, where the second gradient stays
    // visible.
    ImageAttributes imgAttr1 = new ImageAttributes();
    imgAttr1.SetColorKey(Color.Black, Color.Black);
    g0.DrawImage(bm0, new Rectangle(0, 0, bm.Width, bm.Height), 0, 0,
      bm.Width, bm.Height, GraphicsUnit.Pixel, imgAttr1);

    Utility.DisposeImage(ref bm0);
    imgAttr1.Dispose(); imgAttr1 = null;

    // 白枠
    int wd2 =  Math.Max(1, Math.Min(srcImg.Width, srcImg.Height) / 100);
    // 水色の枠
    int frameX = bm.Width / 36;
    int frameY = frameX;
    int frameW = bm.Width - 2 * frameX;
    int frameH = bm.Height - 2 * frameY;
    Pen framePen = new Pen(Color.FromArgb(116, 220, 255), wd2);
    g0.DrawRectangle(framePen, frameX, frameY, frameW, frameH);
    framePen.Dispose();
    // 黒い枠←黄色い枠に変更
    Shape shape = new Shape();
    shape.Open(45);
    shape.BorderWidth = wd2;
    shape.Color1 = shape.Color2 = shape.BorderColor = Color.Yellow;
    // The yellow pass is wd2 + 2 pixels larger on every side than the second pass, around the same
    // centre. Both are about 10% larger than the canvas.
    shape.Draw(g0, new RectangleF(-bm.Width / 20 - wd2 - 2, -bm.Height / 20 - wd2 - 2,
      bm.Width * 1.1f+ 2 * wd2 + 4, bm.Height * 1.1f + 2 * wd2 + 4));
    // 白い枠
    shape.Open(45);
    shape.BorderWidth = wd2;
    shape.Draw(g0, new RectangleF(-bm.Width / 20, -bm.Height / 20,
      bm.Width * 1.1f, bm.Height * 1.1f));
    shape.Dispose();

    // 画像の作成
    int offX = bm.Width * 3 / 18;
    int offY = bm.Height * 3 / 18;
    int w = srcImg.Width;
    int h = srcImg.Height;
  
    Bitmap bm2 = (Bitmap)srcImg.Clone();
    Graphics g1 = Graphics.FromImage(bm2);
    // The background under the image area is copied in first. The TextureBrush then paints the
    // source, aligned at the origin, only inside the ellipse, so the corners show the background
    // once pasted back.
    g1.DrawImage(bm, new Rectangle(0, 0, w, h), offX, offY, w, h, GraphicsUnit.Pixel);
  
    g1.SmoothingMode = SmoothingMode.AntiAlias;
    TextureBrush brush = new TextureBrush(srcImg);
    g1.FillEllipse(brush, 0, 0, w, h);
    brush.Dispose();
    g1.Dispose(); g1 = null;
  
    // 合成
    g0.DrawImage(bm2, new Rectangle(offX, offY, w, h), 0, 0, w, h, GraphicsUnit.Pixel);
  
    // 画像の縁取り
    Pen pen = new Pen(Color.Yellow, wd2);
    g0.DrawEllipse(pen, offX, offY, w, h);
    pen.Dispose();

    Utility.DisposeImage(ref bm2);
    g0.Dispose(); g0 = null;
  
    // 白枠入れ
    wd2 = Math.Min(srcImg.Width, srcImg.Height) / 20;
    OutsideFrame outsideFrame = new OutsideFrame(wd2, wd2, Color.White);
    bm2 = outsideFrame.Apply(bm);
    outsideFrame.Dispose(); outsideFrame = null;

    Utility.DisposeImage(ref bm);
    return ApplyBrush(srcImg, bm2); 
  }
} // class Whisky6

/**
* 点描画風
*/
public class Pointillism : Filter {
  public override void Init() {
    effectType = EffectType.ML_POINTILLIST;
    info = new FilterInfo(effectType, false, false, true,
      new IntParameter(LanguageItem.point_size, 3, 1, 10, LanguageItem.unit_pixel, "px"),
      new IntParameter(LanguageItem.differentiation, 20, 0, 255, LanguageItem.unit_percent, "%"));
  }

  public override IFilter Clone() {return info.Clone(new Pointillism());}

  public override int GetParamCount() {return 24;}

  public override void SetParam(int index) {
    // There are 24 presets: Int1 cycles 1 to 8, and Int2 is 20, 40 or 60 for each block of eight.
    // Index 10 gives point size 3 and variation 40.
    info.Int1 = 1 + index % 8;
    info.Int2 = index < 8 ? 20 : index < 16 ? 40 : 60;
  }

  public override string GetParamName(int language, int index) {
    SetParam(index);
    return info.Text12(language);
  }

  public Pointillism() {
    Init();
  }

  /// <summary>
  /// Places elongated coloured ellipses on a grid of Int1-pixel cells. The first pass covers every
  /// grid point; the second adds extra strokes at about 10% of points. The result is then blurred.
  /// </summary>
  public override Bitmap Apply(Bitmap srcImg) {
    int w = info.Int1;
    int diff = info.Int2;
    Bitmap bitmap = (Bitmap)srcImg.Clone();
    Grayscale gr = new Grayscale();
    Bitmap grImg = gr.Apply(srcImg);

    // 配置矩形サイズ
    int wx = w;
    int wy = wx;
    // 配置数
    int numX = bitmap.Width / wx;
    int numY = bitmap.Height / wy;
    
    Graphics g = Graphics.FromImage(bitmap);
    g.SmoothingMode = SmoothingMode.AntiAlias;
    SolidBrush brush = new SolidBrush(Color.White);
    Pen pen = new Pen(Color.Black, 1f);

    for (int n = 0; n < 2; n ++) {
      // 配置開始
      for (int x = 0; x < numX + 1; x++) {
        for (int y = 0; y < numY + 1; y++) {
          if (n == 0 || rand.Next(100) < 10) {
            Color pixel = Utility.GetPixel(srcImg, x * wx, y * wy);
            // Each channel moves by a random amount in ±diff and is clamped to 0 to 255.
            brush.Color = Color.FromArgb(
              Math.Min(255, Math.Max(0, pixel.R - diff + (rand.Next(2 * diff + 1)))),
              Math.Min(255, Math.Max(0, pixel.G - diff + (rand.Next(2 * diff + 1)))),
              Math.Min(255, Math.Max(0, pixel.B - diff + (rand.Next(2 * diff + 1)))));
            // The second pass uses smaller size increments. Height has twice the base of width, so
            // strokes are elongated.
            int randVal = n == 0 ? rand.Next(wx) : rand.Next(wx/2);
            int ww = wx + randVal + rand.Next(wx/2);
            int wh = 2 * wx + randVal + rand.Next(wx);
            // The translation comes first, so the rotation below turns the ellipse about its grid
            // point.
            g.TranslateTransform(x * wx, y * wy);

            // Clamped so the last row and column, which lie past the whole cells, still sample
            // inside the image.
            int xx = Math.Min(bitmap.Width - 1, x * wx);
            int yy = Math.Min(bitmap.Height - 1, y * wy);

            Color p0 = Utility.GetPixel(grImg, xx - wx, yy - wy);
            Color p1 = Utility.GetPixel(grImg, xx, yy - wy);
            Color p2 = Utility.GetPixel(grImg, xx + wx, yy - wy);
            Color p3 = Utility.GetPixel(grImg, xx - wx, yy);
            Color p5 = Utility.GetPixel(grImg, xx + wx, yy);
            Color p6 = Utility.GetPixel(grImg, xx - wx, yy + wy);
            Color p7 = Utility.GetPixel(grImg, xx, yy + wy);
            Color p8 = Utility.GetPixel(grImg, xx + wx, yy + wy);
            // The stroke angle points toward the neighbour whose grayscale value is closest to
            // this point's luminance. Opposite neighbours give the same angle, ties keep the
            // earlier neighbour, and the start is 45 from p0.
            float gray = 0.2125f * pixel.R + 0.7154f * pixel.G + 0.0721f * pixel.B;
            float theta = 45f;
            float dt = Math.Abs(p0.R - gray);
            if (Math.Abs(p1.R - gray) < dt) {dt = Math.Abs(p1.R - gray); theta = 90f;}
            if (Math.Abs(p2.R - gray) < dt) {dt = Math.Abs(p2.R - gray); theta = 135f;}
            if (Math.Abs(p3.R - gray) < dt) {dt = Math.Abs(p3.R - gray); theta = 0f;}
            if (Math.Abs(p5.R - gray) < dt) {dt = Math.Abs(p5.R - gray); theta = 0f;}
            if (Math.Abs(p6.R - gray) < dt) {dt = Math.Abs(p6.R - gray); theta = 135f;}
            if (Math.Abs(p7.R - gray) < dt) {dt = Math.Abs(p7.R - gray); theta = 90f;}
            if (Math.Abs(p8.R - gray) < dt) {dt = Math.Abs(p8.R - gray); theta = 45f;}
            g.RotateTransform(theta + rand.Next(1));

            g.FillEllipse(brush, 0, 0, ww, wh);
            if (rand.Next(2) == 0) {
              // Half the strokes get an outline whose colour is within ±min(diff, 20) of the fill
              // and whose width is 1 to wx/2 + 1.
              int ri = Math.Min(diff, 20);
              pen.Width = 1 + rand.Next(wx / 2);
              pen.Color = Color.FromArgb(
                Math.Min(255, Math.Max(0, brush.Color.R - ri + rand.Next(2 * ri + 1))),
                Math.Min(255, Math.Max(0, brush.Color.G - ri + rand.Next(2 * ri + 1))),
                Math.Min(255, Math.Max(0, brush.Color.B - ri + rand.Next(2 * ri + 1))));
              g.DrawEllipse(pen, 0, 0, ww, wh);
            }
            // Without the reset, translations and rotations would add up across points.
            g.ResetTransform();
          }
        }
      }
    }
    g.Dispose(); g = null;
    brush.Dispose(); brush = null;
    pen.Dispose(); pen = null;
    Utility.DisposeImage(ref grImg);

    // The blur softens stroke edges. The source's alpha is copied onto the blurred result before
    // it is returned.
    GaussianBlur gaussianBlur = new GaussianBlur(5);
    Bitmap tmpImg = gaussianBlur.Apply(bitmap);
    Utility.DisposeImage(ref bitmap);
    CopyAlpha(srcImg, tmpImg);
    return ApplyBrush(srcImg, tmpImg);
  }
} // class Pointillism

/**
* モノクロ2値化フィルタ
*/
public class WillyBrandt : Filter {
  /// <summary>
  /// Copied from Bool1 at the start of every Apply.
  /// </summary>
  private bool invert; // ウィリー・ブラント反転

  public override void Init() {
    effectType = EffectType.BW_WILLI;
    info = new FilterInfo(effectType, false, false, true,
      new IntParameter(LanguageItem.thresholds, 128, 0, 255, LanguageItem.brightness), // Int1
      new IntParameter(LanguageItem.difference, 4, 0, 100, LanguageItem.unit_percent, "%"), // Int2
      new BoolParameter(LanguageItem.invert, false, LanguageItem.inversionEffect), // Bool1
      null,
      new ColorParameter(Color.FromArgb(128, 176, 180), LanguageItem.black), // Color1
      new ColorParameter(Color.FromArgb(230, 182, 150), LanguageItem.white) // Color2
      );
  }

  public override void RandomValues() {
    // Threshold 80 to 159, offset 4 to 23 percent, and two random palette colours.
    info.Int1 = 80 + rand.Next(80);
    info.Int2 = 4 + rand.Next(20);
    info.Bool1 = rand.Next(2) == 0;
    info.Color1 = ColorSpace.PMS.RandomColor(rand);
    info.Color2 = ColorSpace.PMS.RandomColor(rand);
  }

  public override IFilter Clone() {return info.Clone(new WillyBrandt());}
  
  public override int GetParamCount() {return 20;}

  /// <summary>
  /// There are 20 presets with threshold 50 to 145 in steps of 5 and a 4% offset.
  /// </summary>
  public override void SetParam(int index) {
    info.Int1 = 50 + 5 * index;
    info.Int2 = 4;
  }

  public override string GetParamName(int language, int index) {
    SetParam(index);
    return info.Text(language, 1);
  }
  
  public WillyBrandt() {
    Init();
  }

  /// <summary>
  /// Thresholds the source twice at the same level: once in Color1 and Color2, once in black and
  /// white, swapped when inverted. The black-and-white copy is laid over the coloured one, shifted
  /// right, with white keyed out, so only its black areas show. With Bool1, both passes run on an
  /// edge-preserving blur of the source.
  /// </summary>
  public override Bitmap Apply(Bitmap srcImg) {
    int width = srcImg.Width;
    int height = srcImg.Height;
    Bitmap smoothImg = null;
    invert = info.Bool1;
  
    // 地図には境界を残す
    if (info.Bool1) {
      EdgePreservingBlur edgePreservingBlur = new EdgePreservingBlur();
      smoothImg = edgePreservingBlur.Apply(srcImg);
    }
    Threshold threshold = new Threshold(
      (byte)info.Int1, 255, info.Color1, info.Color2);
    Bitmap bitmap1 = threshold.Apply(info.Bool1 ? smoothImg : srcImg);
    threshold.info.Color1 = invert ? Color.White : Color.Black;
    threshold.info.Color2 = invert ? Color.Black : Color.White;
    Bitmap bitmap2 = threshold.Apply(info.Bool1 ? smoothImg : srcImg);
    threshold.Dispose(); threshold = null;
    Utility.DisposeImage(ref smoothImg);

    Graphics g = Graphics.FromImage(bitmap1);
    ImageAttributes attributes = MyGraphics.GetImageAttributes(65);
    attributes.SetColorKey(Color.White, Color.White);
    // Width 1000 with Int2 4 shifts the copy 40 px. The source rectangle drops max(1, width / 800)
    // columns, so a 1600 px image maps 1598 columns onto 1600.
    g.DrawImage(bitmap2, new Rectangle(width * info.Int2 / 100, 0,
      width, height), 0, 0,
      bitmap2.Width - Math.Max(1, bitmap2.Width / 800),
      bitmap2.Height, GraphicsUnit.Pixel, attributes);
    attributes.Dispose(); attributes = null;
    Utility.DisposeImage(ref bitmap2);

    g.Dispose(); g = null;

    return ApplyBrush(srcImg, bitmap1);
  }
} // class WillyBrandt

} // namespace Velnefen
