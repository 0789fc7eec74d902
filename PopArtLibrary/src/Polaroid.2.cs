/*
 * Renders photos as Polaroid-style frames in several layouts chosen by effectType. Apply picks the
 * layout: a collage of frames cut from one photo, a grid of framed tiles that rebuilds the
 * picture, a row of hanging or pinned frames fed from a folder, or one framed photo (optionally a
 * fanned stack) on a background. Each layout builds a frame bitmap with CreatePolaroidImg or
 * inline code, then calls CreateBlurImg for the shared shadow in blurImg, then draws each frame
 * with DrawPolaroidImg and its caption with DrawText. CreateBlurImg must run before the drawing so
 * blurImg matches the current frame size. DrawPolaroidImg appends every drawn frame to layerInfo,
 * and Apply clears that list at the start of each run.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using RenleZa;

namespace PopArtLibrary
{
  //============================================================
  //
  //  Polaroid
  //
  //============================================================
  public class Polaroid: Filter
  {
    /// <summary>
    /// Used only by the Abstract effect to paint the textured cardboard background. The result is
    /// cached in canvasImg.
    /// </summary>
    private Canvas canvas = new Canvas();   // cardboard
    /// <summary>
    /// Cached Abstract background. PolaroidEffect reuses it while its size and canvas.Color2 still
    /// match the current background size and Color2; otherwise it is disposed and repainted.
    /// </summary>
    private Bitmap canvasImg;
    /// <summary>
    /// Set only for Abstract and Envelope, and rebuilt from the source on each PolaroidEffect call.
    /// When set, CreatePolaroidImg draws it inside the frame in place of the photo.
    /// </summary>
    public Bitmap sepiaImg;   // sepia filter
    /// <summary>
    /// Shadow bitmap shared by every frame drawn in one run. CreateBlurImg builds it and
    /// DrawPolaroidImg draws it. When shadows (info.Bool1) are off, CreateBlurImg returns early and
    /// does not touch it.
    /// </summary>
    public Bitmap blurImg;   // gaussian blurred image of the Polaroid frame
    /// <summary>
    /// Loaded from the Resources folder the first time the Envelope effect runs, then kept until
    /// Dispose.
    /// </summary>
    private Bitmap envelopeImg;
    /// <summary>
    /// One slot per attachment choice in the ListParameter, indexed by info.List1. A slot is loaded
    /// the first time its attachment is selected and is kept afterwards.
    /// </summary>
    private Bitmap[] pinImg = new Bitmap[7];   // image of pin
    /// <summary>
    /// Horizontally mirrored copy of pinImg[2], so attachment 2 can be drawn facing either way at
    /// random.
    /// </summary>
    private Bitmap pinImg2;   // image of pin
    /// <summary>
    /// Cloud background for HangingPolaroids, reused as long as the canvas size stays the same.
    /// </summary>
    private Bitmap cloudsImg;
    /// <summary>
    /// The setter disposes the previous brush, so the filter owns whatever brush is assigned. It is
    /// passed to Utility.GetBackGroundImage for the TextureBrush background type.
    /// </summary>
    private TextureBrush textureBrush;
    /// <summary>
    /// Init sets three stops, white to light gray at 90 degrees. It is drawn only into the bottom
    /// caption strip of each frame.
    /// </summary>
    private MCGradient mcGradient = new MCGradient();    // gradient for the background of the Polaroid frame
    /// <summary>
    /// Set to SilverGradient in Init, stored by SetXML and OpenCSV, and exposed through the
    /// MCGradient property.
    /// </summary>
    private MCGradient bgGradient = new MCGradient();    // gradient for the background image
    private Clouds clouds = new Clouds(EffectType.Clouds);   // clouds for the background image
    //==========================
    // parameters of the filter
    //==========================
    private int shapeIndex;
    /// <summary>
    /// Index into files used by HangingPolaroids. It is reset to 0 at the start of each run and
    /// moved past every file tried, so each new frame takes the next file that loads.
    /// </summary>
    private int fileIndex;
    /// <summary>
    /// Images found in path that match fileType, as listed by ListFiles. Each BitmapInfo caches its
    /// decoded bitmap in bm. The list is disposed and emptied whenever Path or FileType is set.
    /// </summary>
    private List<BitmapInfo> files = new List<BitmapInfo>();
    private string path;           // the path of the directory
    /// <summary>
    /// ListFiles accepts codes 1 to 7, each for one extension group. Any other nonzero value
    /// matches no file.
    /// </summary>
    private int fileType;          // 0 - all, 1 - jpg, etc.
    /// <summary>
    /// The Angle setter ignores values outside this range and keeps the old angle. PolaroidEffect
    /// uses it as the tilt of the top frame.
    /// </summary>
    private int startAngle;        // [-180, 180]
    /// <summary>
    /// DrawText multiplies the font size by 1 + textSize/11. So -10 shrinks it to about a tenth,
    /// and 20 makes it about 2.8 times larger.
    /// </summary>
    private int textSize;          // [-10, 20]
    /// <summary>
    /// Height of the bottom caption strip, in units of the border width d. A frame is h + d +
    /// d*timesD pixels tall.
    /// </summary>
    private int timesD;            // [1, 10]
    private BackgroundType backGround;    // 0 - image, 1 - solid color
    /// <summary>
    /// When true, HangingPolaroids crops each image with MyImage.SquareImage. It must then dispose
    /// those crops itself.
    /// </summary>
    private bool square;
    /// <summary>
    /// The FamilyName getter treats an empty name as Arial, and so does DrawText.
    /// </summary>
    private string familyName = Fonts.ArialFontFamilyName;    // name of the font family
    private bool bold;        // true -> Bold font
    private bool italic;      // true -> italic font
    private bool underline;   // true -> font underline
    /// <summary>
    /// Shared by all DrawText calls. Only LineAlignment is set, which centers captions vertically
    /// in the strip.
    /// </summary>
    private StringFormat format = new StringFormat();
    /// <summary>
    /// Captions indexed by frame number. An index past the end, or a null or empty entry, draws no
    /// caption.
    /// </summary>
    private string[] text;
    //--------------------------
    // fields for BigPicture
    //--------------------------
    private bool initBackgroundColor;   // initialize the background color to the pixel at (0, 0)
    /// <summary>
    /// Background of the last BigPicture or PolaroidEffect run, kept after the method returns. It
    /// is disposed and replaced on the next such run.
    /// </summary>
    public Bitmap bgImg;
    /// <summary>
    /// Bends frames when info.Bool5 is set. Its info.List1 is also where the Direction property is
    /// stored, and its info.Int1 (the bend amount) is set just before each use.
    /// </summary>
    private BendImage bendImage = new BendImage();
    //--------------------------
    // fields for SinglePhotoPolaroidCollage
    //--------------------------
    public PointF[,] pts = new PointF[9, 4];
    /// <summary>
    /// Randomizes parameters: first the base values in info, then the count and five independent
    /// switches with fixed odds. In the drawing code Bool1 turns on shadows, Bool2 grayscale, Bool3
    /// random tilt, Bool4 clouds online or scattered tiles in BigPicture, and Bool5 bending.
    /// </summary>
    public override void RandomValues()
    {
      info.RandomValues(rand);

      // Count
      info.Int1 = 4 + Utility.Rand(rand, 9);   // [4, 12]

      // Square
      info.Bool1 = Utility.Rand(rand, 100) < 80;

      // Brain!
      info.Bool2 = Utility.Rand(rand, 100) < 20;

      // Sway
      info.Bool3 = Utility.Rand(rand, 100) < 80;

      // Roll, pin
      info.Bool4 = Utility.Rand(rand, 100) < 80;

      // Bend
      info.Bool5 = Utility.Rand(rand, 100) < 80;
    }
    //****************************
    // Init
    //****************************
    public override void Init()
    {
      // Pin and hanging effects get a parameter set that includes the attachment list (info.List1)
      // and a blue default background. All other effects get the bend and roll switches instead.
      if (effectType == EffectType.PolaroidWithPin ||
      effectType == EffectType.HangingPolaroids)
      {
        info.Initialize(effectType, false, false, true,
          new IntParameter(LanguageItem.mCount, 4, 1, 50, LanguageItem.mTimes, ""),
          null, null, null, null, null,
          new BoolParameter(LanguageItem.mSquare, true, LanguageItem.mSquareInfo),
          new BoolParameter(LanguageItem.mBrain, false, LanguageItem.mBrainInfo),
          new BoolParameter(LanguageItem.mSway, true, LanguageItem.mSwayInfo),
          new BoolParameter(LanguageItem.mType, false, LanguageItem.mCloudsInfo),
          null, null,
          new ColorParameter(LanguageItem.mTextColor, Color.FromArgb(0, 0, 0), LanguageItem.mTextColorInfo),
          new ColorParameter(LanguageItem.mBackgroundColor, Color.FromArgb(76, 165, 254), LanguageItem.mBackgroundColorInfo),
          null, null, null, null,
          new ListParameter(LanguageItem.mType, 0, LanguageItem.mTypeInfo, "", false, LanguageItem.mTypePhoto, LanguageItem.mTypePin, LanguageItem.mTypePin2, LanguageItem.mTypeSticker, LanguageItem.mTypeSticker2, LanguageItem.mTypeStamp, LanguageItem.mTypeStamp2),
          null, null);
      }
      else
      {
        info.Initialize(effectType, false, false, true,
          new IntParameter(LanguageItem.mCount, 6, 1, 50, LanguageItem.mTimes, ""),
          null,
          new BoolParameter(LanguageItem.mSquare, true, LanguageItem.mSquareInfo),
          new BoolParameter(LanguageItem.mBrain, false, LanguageItem.mBrainInfo),
          new BoolParameter(LanguageItem.mSway, true, LanguageItem.mSwayInfo),
          new BoolParameter(LanguageItem.mBend, true, LanguageItem.mBendInfo),
          new BoolParameter(LanguageItem.mRoll, true, LanguageItem.mRollInfo),
          null,
          new ColorParameter(LanguageItem.mTextColor, Color.FromArgb(0, 0, 0), LanguageItem.mTextColorInfo),
          new ColorParameter(LanguageItem.mBackgroundColor, Color.FromArgb(192, 192, 192), LanguageItem.mBackgroundColorInfo),
          null);
      }

      //-------------------------
      // Initialize the corner pin filter
      //-------------------------
      float m = BasicDistort.Max;
      // Shape 0 is an irregular quadrilateral. Shapes 1 and 3 are mirror images of the shape
      // before them, so FlipH must run only after its predecessor is filled.
      int i = 0;
      pts[i, 0] = new PointF(m/4f, 0);
      pts[i, 1] = new PointF(m, m/5);
      pts[i, 2] = new PointF(0, 3*m/4);
      pts[i, 3] = new PointF(m, m);
      //
      // 1 - horizontal flush
      i++;
      FlipH(i);
      //
      // 2
      float x;
      i++;
      // With x = 5m/6, the top-right corner moves to (5m/6, m/6), so the top edge slopes down
      // toward the right.
      x = m * 5f/6f;
      pts[i, 0] = new PointF(0, 0);
      pts[i, 1] = new PointF(x, m - x);
      pts[i, 2] = new PointF(0, m );
      pts[i, 3] = new PointF(m, m);
      //
      // 3 - horizontal flush
      i++;
      FlipH(i);
      //
      // 4
      i++;
      // Small skew used by shapes 4 to 7. Shape 4 shortens the right edge by x at both ends, 5
      // does the same on the left, 6 narrows the top edge and 7 narrows the bottom.
      x = m/12f;
      pts[i, 0] = new PointF(0, 0);
      pts[i, 1] = new PointF(m, x);
      pts[i, 2] = new PointF(0, m);
      pts[i, 3] = new PointF(m, m - x);
      //
      // 5
      i++;
      pts[i, 0] = new PointF(0, x);
      pts[i, 1] = new PointF(m, 0);
      pts[i, 2] = new PointF(0, m - x);
      pts[i, 3] = new PointF(m, m);
      //
      // 6
      i++;
      pts[i, 0] = new PointF(x, 0);
      pts[i, 1] = new PointF(m - x, 0);
      pts[i, 2] = new PointF(0, m);
      pts[i, 3] = new PointF(m, m);
      //
      // 7
      i++;
      pts[i, 0] = new PointF(0, 0);
      pts[i, 1] = new PointF(m, 0);
      pts[i, 2] = new PointF(x, m);
      pts[i, 3] = new PointF(m - x , m);
      //
      // 8
      i++;
      // Shape 8 is the full square, so CornerPin leaves the frame undistorted.
      pts[i, 0] = new PointF(0, 0);
      pts[i, 1] = new PointF(m, 0);
      pts[i, 2] = new PointF(0, m);
      pts[i, 3] = new PointF(m, m);

      // Default frame counts per effect. The Count setter clamps them, for example to at most 8
      // for Polaroid1.
      if (effectType == EffectType.SinglePhotoPolaroidCollage)
      {
        Count = 10;
      }
      else if (effectType == EffectType.BigPicture)
      {
        Count = 6;
      }
      else if (effectType == EffectType.PolaroidWithPin)
      {
        Count = 4;
      }
      else if (effectType == EffectType.HangingPolaroids)
      {
        Count = 3;
      }
      else if (effectType == EffectType.Polaroid2 ||
        effectType == EffectType.Polaroid3)
      {
        Count = 1;
      }
      else
      {
        Count = 3;
      }

      if (effectType == EffectType.Polaroid2 ||
        effectType == EffectType.Polaroid3)
      {
        Angle = 0;
      }
      else
      {
        // Of all the effects, only Polaroid1 starts tilted, by 10 degrees.
        Angle = (effectType == EffectType.Polaroid1) ? 10 : 0;
      }
      TextSize = 0;
      TimesD = 3;
      if (effectType == EffectType.PolaroidWithPin ||
          effectType == EffectType.HangingPolaroids)
      {
        this.BackGround = BackgroundType.Color;
      }
      else if (effectType == EffectType.Polaroid2 ||
        effectType == EffectType.Polaroid3)
      {
        this.BackGround = BackgroundType.MultiColor;
      }
      else if (effectType == EffectType.Envelope)
      {
        this.BackGround = BackgroundType.TextureBrush;
      }
      else
      {
        this.BackGround = BackgroundType.Color;
      }
      info.List1 = 0;
      Square = true;
      ShapeIndex = 0;
      Direction = DirectionType.Up;
      Color1 = Color.Black;
      // Default background color per effect. Pin and hanging effects keep the color from their
      // ColorParameter in the Initialize call above.
      if (effectType == EffectType.Abstract)
      {
        Color2 = Color.FromArgb(65, 40, 20);    // dark brown, Perfect Stained Wood for cardboard
      }
      else if (effectType == EffectType.Envelope)
      {
        Color2 = Color.FromArgb(160, 164, 160);
      }
      else if (effectType != EffectType.PolaroidWithPin &&
          effectType != EffectType.HangingPolaroids)
      {
        Color2 = Color.FromArgb(192, 192, 192);   // background color
      }
      // With initBackgroundColor true, the next run replaces Color2 with the source's corner pixel
      // unless running online.
      bgGradient.SilverGradient();   // background gradient
      initBackgroundColor = true;
      //-----------------
      Bold = false;
      Italic = false;
      Underline = false;

      // The Path setter clears the file list, so this also releases bitmaps cached from an earlier
      // folder.
      Path = @"C:\";
      FileType = 0;

      //--------------
      // Gradient for Polaroid frame
      //--------------
      mcGradient.Count = 3;
      mcGradient.SetColor(0, Color.White);
      mcGradient.SetColor(1, Color.White);
      mcGradient.SetColor(2, Color.FromArgb(232, 232, 232));
      mcGradient.Angle = 90;
    }
    /// <summary>
    /// effectType must be set before Init, because Init chooses parameters and defaults from it.
    /// </summary>
    public Polaroid(EffectType effectType)
    {
      this.effectType = effectType;
      Init();
    }
    public override IFilter Clone()
    {
      // Creates a new filter of the same effect type and passes it to the base Clone overload.
      return Clone(new Polaroid(effectType));
    }
    //****************************
    // Dispose
    //****************************
    public override void Dispose()
    {
      // Releases the layer bitmaps and every cached image. Any error goes to the developer error
      // box instead of propagating.
      try
      {
        ClearLayerInfo(true);
        Utility.DisposeImage(ref canvasImg);
        Utility.DisposeImage(ref sepiaImg);
        Utility.DisposeImage(ref blurImg);
        Utility.DisposeImage(ref envelopeImg);
        Utility.DisposeImage(ref cloudsImg);
        Utility.DisposeImage(ref pinImg2);
        for (int i = 0; i < pinImg.Length; i++)
        {
          Utility.DisposeImage(ref pinImg[i]);
        }
        base.Dispose();
      }
      catch (Exception ex)
      {
        MyMsgBox.ErrorBoxDev(ex);
      }
    }
    //**************************
    // Open a CSV file
    //**************************
    public override void OpenCSV(string file)
    {
      // Reads fields in a fixed order: count, angle, two colors, Bool4, Bool3, Bool5, Bool2, the
      // three font flags, background type and background gradient. If a required field fails to
      // parse, the outer catch reports it, and the fields before it stay applied.
      try
      {
        // An invalid string returns at once and leaves every setting unchanged.
        if (!Utility.ValidString(file))
        {
          return;
        }
        string[] parts = filterIO.Split(file);
        int i = 0;
        Count = int.Parse(parts[i++]);
        Angle = int.Parse(parts[i++]);
        Color1 = FilterIO.StringToColor(parts[i++]);
        Color2 = FilterIO.StringToColor(parts[i++]);

        info.Bool4 = bool.Parse(parts[i++]);
        info.Bool3 = bool.Parse(parts[i++]);
        info.Bool5 = bool.Parse(parts[i++]);
        info.Bool2 = bool.Parse(parts[i++]);

        Bold = bool.Parse(parts[i++]);
        Italic = bool.Parse(parts[i++]);
        Underline = bool.Parse(parts[i++]);

        BackGround = (BackgroundType) int.Parse(parts[i++]);

        bgGradient.OpenCSV(parts[i++]);
        // The trailing fields are optional. A missing one keeps its current value, and the inner
        // catch keeps a bad one from discarding the required fields already read.
        try
        {
          if (i < parts.Length)
            TextSize = int.Parse(parts[i++]);
          if (i < parts.Length)
            TimesD = int.Parse(parts[i++]);
          if (i < parts.Length)
            info.List1 = int.Parse(parts[i++]);
          if (i < parts.Length)
            ShapeIndex = int.Parse(parts[i++]);
          if (i < parts.Length)
            Direction = (DirectionType) int.Parse(parts[i++]);
          if (i < parts.Length)
            info.Bool1 = bool.Parse(parts[i++]);
          if (i < parts.Length)
            Square = bool.Parse(parts[i++]);
        }
        catch (Exception ex)
        {
          MyMsgBox.ErrorBoxDev(ex);
        }
      }
      catch (Exception ex)
      {
        MyMsgBox.ErrorBoxDev(ex);
      }
    }
    //****************************
    // SetXML
    //****************************
    public override void SetXML(bool save, XmlDocument xmlDoc, XmlElement xmlCustomData)
    {
      // One routine both saves and loads. With save true, each XML.Set call writes its ref field;
      // with save false, it overwrites the field from the document.
      XmlElement xmlL0 = null;

      //------------------------------------
      xmlL0 = XML.GetElement(save, xmlDoc, xmlCustomData, "Style");

        XML.SetInt(save, xmlDoc, xmlL0, "Angle", ref startAngle);

        // Direction has no backing field in this class, so it goes through a local copy that is
        // written back only when loading.
        DirectionType direction = Direction;
        XML.SetEnum(save, xmlDoc, xmlL0, "DirectionType", ref direction);

        XML.SetBool(save, xmlDoc, xmlL0, "Square", ref square);

        XML.SetInt(save, xmlDoc, xmlL0, "ShapeIndex", ref shapeIndex);

        XML.SetInt(save, xmlDoc, xmlL0, "TimesD", ref timesD);

      //------------------------------------
      xmlL0 = XML.GetElement(save, xmlDoc, xmlCustomData, "Font");

        XML.SetInt(save, xmlDoc, xmlL0, "TextSize", ref textSize);

        XML.SetBool(save, xmlDoc, xmlL0, "Bold", ref bold);

        XML.SetBool(save, xmlDoc, xmlL0, "Italic", ref italic);

        XML.SetBool(save, xmlDoc, xmlL0, "Underline", ref underline);

      //------------------------------------
      xmlL0 = XML.GetElement(save, xmlDoc, xmlCustomData, "Background");

        XML.SetEnum(save, xmlDoc, xmlL0, ref backGround);

        XML.SetFilter(save, xmlDoc, xmlL0, "BackgroundGradient", bgGradient);

      if (!save)
      {
        Direction = direction;
      }
    }
    //****************************
    // Parameter
    //****************************
    public override int GetParamCount()
    {
      // Number of preset variants the host can step through with SetParam and GetParamName.
      // Polaroid3 has nine shapes times four directions, which gives 36.
      if (effectType == EffectType.SinglePhotoPolaroidCollage ||
          effectType == EffectType.BigPicture)
      {
        return 24;
      }
      else if (effectType == EffectType.PolaroidWithPin)
      {
        return 10;
      }
      else if (effectType == EffectType.HangingPolaroids)
      {
        return 0;
      }
      else if (effectType == EffectType.Envelope)
      {
        return 0;
      }
      else if (effectType == EffectType.Polaroid2)
      {
        return 4;
      }
      else if (effectType == EffectType.Polaroid3)
      {
        return pts.GetLength(0) * 4;
      }
      return 8;
    }
    /// <summary>
    /// Maps a zero-based variant index onto settings. For Polaroid3, index 20 gives Direction 20 /
    /// 9 = 2 and ShapeIndex 20 % 9 = 2.
    /// </summary>
    public override void SetParam(int index)
    {
      if (effectType == EffectType.SinglePhotoPolaroidCollage ||
          effectType == EffectType.BigPicture)
      {
        Count = 1 + index;
      }
      else if (effectType == EffectType.PolaroidWithPin)
      {
        Count = 1 + index;
      }
      else if (effectType == EffectType.Polaroid2)
      {
        Direction = (DirectionType) index;
      }
      else if (effectType == EffectType.Polaroid3)
      {
        Direction = (DirectionType)(index / pts.GetLength(0));
        ShapeIndex = index % pts.GetLength(0);
      }
      else if (effectType == EffectType.Envelope)
      {
      }
      else
      {
        Count = 1 + index;
      }
    }
    /// <summary>
    /// Calls SetParam before building the label, so asking for a name also applies that variant to
    /// the filter.
    /// </summary>
    public override string GetParamName(int language, int index)
    {
      if (effectType == EffectType.Envelope)
      {
        return "";
      }
      else if (effectType == EffectType.Polaroid2)
      {
        SetParam(index);
        return LP.Text(language, LanguageItem.mDirection) + " = " + Utility.GetDirection(language, (int)Direction);
      }
      else if (effectType == EffectType.Polaroid3)
      {
        SetParam(index);
        return LP.Text(language, LanguageItem.mAffinePerspective) + " " + (shapeIndex + 1) + ", " + LP.Text(language, LanguageItem.mDirection) + " = " + Utility.GetDirection(language, (int)Direction);
      }
      else
      {
        SetParam(index);
        // The label shows Count after clamping. For Polaroid1, index 20 asks for 21 but is labeled
        // 8.
        return LP.Text(language, LanguageItem.mTimes) + " = " + Count;
      }
    }
    //****************************
    // BackGround
    //****************************
    public BackgroundType BackGround
    {
      get
      {
        return backGround;
      }
      set
      {
        backGround = value;
      }
    }
    //****************************
    // MCGradient
    //****************************
    public MCGradient MCGradient
    {
      // Gets and sets the background gradient bgGradient, not the frame gradient mcGradient.
      get
      {
        return bgGradient;
      }
      set
      {
        bgGradient = value;
      }
    }
    //****************************
    // TextureBrush
    //****************************
    public TextureBrush TextureBrush
    {
      get
      {
        return textureBrush;
      }
      // The old brush is disposed here, so a caller must not keep using a brush after replacing
      // it.
      set
      {
        if (textureBrush != null)
        {
          textureBrush.Dispose();
          textureBrush = null;
        }
        textureBrush = value;
      }
    }
    //****************************
    // ShapeIndex
    //****************************
    public int ShapeIndex
    {
      get
      {
        return shapeIndex;
      }
      set
      {
        shapeIndex = value;
      }
    }
    //****************************
    // Direction
    //****************************
    public DirectionType Direction
    {
      // Stored in bendImage.info.List1, so the bend filter reads the direction directly with no
      // copying step.
      get
      {
        return (DirectionType) bendImage.info.List1;
      }
      set
      {
        bendImage.info.List1 = (int) value;
      }
    }
    //****************************
    // Square
    //****************************
    public bool Square
    {
      get
      {
        return square;
      }
      set
      {
        square = value;
      }
    }
    //****************************
    // Count
    //****************************
    public int Count
    {
      get
      {
        return info.Int1;
      }
      set
      {
        // Negative values become 0. The upper limit depends on the effect: 100 for the collage, 50
        // for BigPicture, 8 for Polaroid1 and 20 otherwise.
        info.Int1 = Math.Max(0, value);
        if (effectType == EffectType.SinglePhotoPolaroidCollage)
        {
          info.Int1 = Math.Min(100, info.Int1);
        }
        else if (effectType == EffectType.BigPicture)
        {
          info.Int1 = Math.Min(50, info.Int1);
        }
        else if (effectType == EffectType.Polaroid1)
        {
          info.Int1 = Math.Min(8, info.Int1);
        }
        else
        {
          info.Int1 = Math.Min(20, info.Int1);
        }
      }
    }
    //****************************
    // Angle
    //****************************
    public int Angle
    {
      get
      {
        return startAngle;
      }
      set
      {
        // An out-of-range value is ignored silently, so the previous angle stays.
        if (value >= -180 && value <= 180)
        {
          startAngle = value;
        }
      }
    }
    //****************************
    // TextSize
    //****************************
    public int TextSize
    {
      get
      {
        return textSize;
      }
      set
      {
        // Out-of-range sizes are ignored rather than clamped.
        if (value >= -10 && value <= 20)
        {
          textSize = value;
        }
      }
    }
    //****************************
    // TimesD
    //****************************
    public int TimesD
    {
      get
      {
        return timesD;
      }
      set
      {
        // Out-of-range values are ignored, so the strip height stays between 1 and 10 border
        // widths.
        if (value >= 1 && value <= 10)
        {
          timesD = value;
        }
      }
    }
    //****************************
    // Path
    //****************************
    public string Path
    {
      get
      {
        return path;
      }
      set
      {
        path = value;
        // Clearing here makes the next HangingPolaroids run rescan the new folder.
        ClearFiles();
      }
    }
    //****************************
    // FileType
    //****************************
    public int FileType
    {
      get
      {
        return fileType;
      }
      set
      {
        fileType = value;
        // A new filter code also forces a rescan on the next HangingPolaroids run.
        ClearFiles();
      }
    }
    public string FamilyName
    {
      get
      {
        // An empty name falls back to Arial.
        if (familyName.Length > 0)
        {
          return familyName;
        }
        else
        {
          return Fonts.ArialFontFamilyName;
        }
      }
      set
      {
        familyName = value;
      }
    }
    public bool Bold
    {
      get
      {
        return bold;
      }
      set
      {
        bold = value;
      }
    }
    public bool Italic
    {
      get
      {
        return italic;
      }
      set
      {
        italic = value;
      }
    }
    public bool Underline
    {
      get
      {
        return underline;
      }
      set
      {
        underline = value;
      }
    }
    //****************************
    // Text
    //****************************
    public string[] Text
    {
      // Write-only; DrawText reads the array by frame index.
      set
      {
        text = value;
      }
    }
    //****************************
    // Apply
    //****************************
    public override Bitmap Apply(Bitmap srcImg)
    {
      // Drops the layers of the previous run before drawing, because every drawing path appends to
      // layerInfo.
      ClearLayerInfo(true);
      if (effectType == EffectType.SinglePhotoPolaroidCollage)
      {
        return SinglePhotoPolaroidCollage(srcImg);
      }
      else if (effectType == EffectType.BigPicture)
      {
        return BigPicture(srcImg);
      }
      else if (effectType == EffectType.PolaroidWithPin ||
          effectType == EffectType.HangingPolaroids)
      {
        return HangingPolaroids(srcImg);
      }
      else if (effectType == EffectType.Polaroid1)
      {
        // A count of 1 returns an untouched copy of the source.
        if (info.Int1 == 1)
        {
          return (Bitmap) srcImg.Clone();
        }
        info.Int1 = Math.Min(8, info.Int1);   // [1, 8]
        // ratio = (5/8)^(Count-1); for Count 3 it is 25/64, about 0.39, so a 1000-pixel-wide
        // source starts at 390 pixels.
        double ratio = 1;
        for (int i = 0; i < info.Int1 - 1; i++)
        {
          ratio *= 5.0/8.0;
        }
        Resize resize = new Resize((int) (srcImg.Width*ratio), (int) (srcImg.Height*ratio), InterpolationMode.Bicubic);
        Bitmap dstImg = resize.Apply(srcImg);
        // Each pass frames the previous result and places it on the original photo resized to 12/8
        // of the frame width, so the image grows every pass; the initial shrink counters that
        // growth.
        for (int i = 0; i < info.Int1 - 1; i++)
        {
          Bitmap dstImg2 = PolaroidEffect(dstImg, srcImg);
          Utility.DisposeImage(ref dstImg);
          dstImg = dstImg2;
        }
        return dstImg;
      }
      else
      {
        return PolaroidEffect(srcImg, srcImg);
      }
    }
    //****************************
    // ClearFile
    //****************************
    private void ClearFiles()
    {
      // Disposes each cached bitmap before emptying the list, so decoded files are not left
      // behind.
      try
      {
        for (int i = 0; i < files.Count; i++)
        {
          if (files[i] != null)
          {
            files[i].Dispose();
            files[i] = null;
          }
        }
        files.Clear();
      }
      catch (Exception ex)
      {
        MyMsgBox.ErrorBoxDev(ex);
      }
    }
    //****************************
    // ListFiles
    //****************************
    public int ListFiles()
    {
      // Rescans path from scratch. It returns the number of matching files, or 0 after reporting
      // an error such as a missing folder.
      try
      {
        ClearFiles();

        DirectoryInfo dif = new DirectoryInfo(path);
        FileInfo[] filesArray = dif.GetFiles();
        int type = fileType;
        foreach (FileInfo fileInfo in filesArray)
        {
          string s = fileInfo.Extension.ToUpper();
          // && binds tighter than ||, so each line is one clause pairing a type code with an
          // extension. For example, type 2 accepts only .BMP and .DIB, and type 0 accepts all
          // twelve.
          if ((type == 0 || type == 1) && s == ".JPG" ||
              (type == 0 || type == 1) && s == ".JIF" ||
              (type == 0 || type == 1) && s == ".JPE" ||
              (type == 0 || type == 1) && s == ".JPEG" ||
              (type == 0 || type == 2) && s == ".BMP" ||
              (type == 0 || type == 2) && s == ".DIB" ||
              (type == 0 || type == 3) && s == ".GIF" ||
              (type == 0 || type == 4) && s == ".TIF" ||
              (type == 0 || type == 4) && s == ".TIFF" ||
              (type == 0 || type == 5) && s == ".PNG" ||
              (type == 0 || type == 6) && s == ".ICO" ||
              (type == 0 || type == 7) && s == ".WMF")
          {
            files.Add(new BitmapInfo(fileInfo));
          }
        }
        return files.Count;
      }
      catch (Exception ex)
      {
        MyMsgBox.ErrorBoxDev(ex);
      }
      return 0;
    }
    //************************************
    // HangingPolaroids
    //************************************
    private Bitmap HangingPolaroids(Bitmap srcImg)
    {
      // Draws a row of frames hung from a clothes line or fixed by pins, stickers or stamps.
      // HangingPolaroids takes one photo per frame from the folder, while PolaroidWithPin repeats
      // the source photo.
      Bitmap img = null;
      // Each run starts again from the first file.
      fileIndex = 0;
      if (effectType == EffectType.HangingPolaroids)
      {
        if (files.Count == 0)
        {
          ListFiles();
        }
        // First tries the files already decoded in an earlier run. fileIndex ends just past the
        // file used, so the frame loop continues from there.
        while (fileIndex < files.Count && img == null)
        {
          img = files[fileIndex].bm;
          fileIndex++;
        }
        // If nothing is cached yet, decodes files in order until one loads, and caches it in its
        // BitmapInfo.
        if (img == null)
        {
          fileIndex = 0;
          while (img == null)
          {
            if (fileIndex >= files.Count)
              break;
            img = MyImage.FromFile(files[fileIndex].fileInfo.FullName);
            fileIndex++;
          }
          if (img != null)
            files[fileIndex - 1].bm = img;
        }
        // With no loadable file, the source is returned unchanged as a copy.
        if (img == null)
        {
          return (Bitmap) srcImg.Clone();
        }
        if (square)
        {
          // SquareImage returns a new bitmap here, so this method disposes it later or when it is
          // replaced.
          img = MyImage.SquareImage(img);
        }
        // Matching the source DPI makes the unscaled DrawImage calls draw the photo at its pixel
        // size.
        img.SetResolution(srcImg.HorizontalResolution, srcImg.VerticalResolution);
      }
      else
      {
        if (square)
        {
          img = MyImage.SquareImage(srcImg);
        }
        else
        {
          // Here img is the caller's bitmap itself. Because square is false, it is not disposed at
          // the end.
          img = srcImg;
        }
      }

      // Bending is always turned off for hanging and pinned frames. This changes the stored
      // parameter too.
      info.Bool5 = false;   // no bending

      // Caps the frame width so the whole row stays near 4000 pixels; Count 4 allows at most 800.
      // For an 800x600 photo, h = 600 and d = 1400/40 = 35.
      int w = Math.Min(img.Width, 4000/(info.Int1 + 1));
      int h = w*img.Height/img.Width;
      int d = Math.Max(1, ((w + h)/40));
      System.Drawing.Bitmap polaroidImg;
      if (info.Bool2)
      {
        Filter grayscale = new Grayscale();
        Bitmap grayscaleImg = grayscale.Apply(img);
        polaroidImg = CreatePolaroidImg(grayscaleImg, w, h, d, Color.White);
        Utility.DisposeImage(ref grayscaleImg);
      }
      else
      {
        polaroidImg = CreatePolaroidImg(img, w, h, d, Color.White);
      }
      // The shadow is sized to the first frame. The frame loop calls CreateBlurImg again for each
      // new photo, and it rebuilds only when the size changes.
      CreateBlurImg(polaroidImg, d);

      int dw = polaroidImg.Width;
      int dh = polaroidImg.Height;
      int dw2 = dw;
      // Room for Count frames plus one frame width of margin plus gaps of a tenth of a frame. With
      // dw = 870 and Count 4: 3480 + 870 + 261 = 4611. The height is three frame heights, or two
      // for a single frame.
      int canvasWidth = dw*info.Int1 + dw + (info.Int1 - 1)*dw/10;
      int canvasHeight = Math.Min(2, info.Int1)*dh + dh;
      if (isOnline)
      {
        // When online, Bool4 alone chooses between clouds and a plain color.
        backGround = (info.Bool4) ? BackgroundType.Image : BackgroundType.Color;
      }
      Bitmap dstImg = null;
      if (backGround == BackgroundType.Image)
      {
        if (cloudsImg != null)
        {
          // The cloud image is cached and regenerated only when the canvas size changes.
          if (cloudsImg.Width != canvasWidth || cloudsImg.Height != canvasHeight)
          {
            Utility.DisposeImage(ref cloudsImg);
          }
        }
        if (cloudsImg == null)
        {
          cloudsImg = MyImage.NewImage(img, canvasWidth, canvasHeight, Color.White);
          clouds.info.Int1 = Math.Max(100, Math.Max(canvasWidth, canvasHeight) / 2);
          clouds.Apply(ref cloudsImg);
        }
        // If the clouds could not be made, the canvas falls back to plain Color2.
        if (cloudsImg == null)
        {
          dstImg = MyImage.NewImage(img, canvasWidth, canvasHeight, info.Color2);
        }
        else
        {
          // Works on a clone so the cached clouds stay clean for the next run.
          dstImg = (Bitmap) cloudsImg.Clone();
        }
      }
      else
          dstImg = Utility.GetBackGroundImage(img, canvasWidth, canvasHeight, backGround, info.Color2, bgGradient, textureBrush);

      Graphics g = Graphics.FromImage(dstImg);
      g.SmoothingMode = SmoothingMode.AntiAlias;
      g.InterpolationMode = InterpolationMode.HighQualityBilinear;
      g.PixelOffsetMode = PixelOffsetMode.Half;

      //-------------
      // Get the pin image
      //-------------
      string[] pinFiles = new string[] 
        {
          @"\Resources\Images\clothes-peg.png",  // 0
          @"\Resources\Images\pushpin1.png",     // 1
          @"\Resources\Images\pushpin2.png",     // 2
          @"\Resources\Images\sticker1.png",     // 3
          @"\Resources\Images\sticker2.png",     // 4
          @"\Resources\Images\stamp.png",        // 5
          @"\Resources\Images\triangular-stamp.png",     // 6
        };
      // Loads only the attachment selected by List1, and only the first time it is needed.
      for (int i = 0; i < this.pinImg.Length; i++)
      {
        if (info.List1 == i && this.pinImg[i] == null)
        {
          this.pinImg[i] = MyImage.FromFile(FullPath(pinFiles[i]));
        }
      }
      // List1 values past the seven entries mean no attachment is drawn.
      Bitmap pinImg = (info.List1 < this.pinImg.Length) ? this.pinImg[info.List1] : null;
      // Pushpin 2 gets a mirrored copy so that the frame loop can pick either facing at random.
      if (info.List1 == 2 && pinImg != null)
      {
        this.pinImg2 = (Bitmap) pinImg.Clone();
        this.pinImg2.RotateFlip(RotateFlipType.RotateNoneFlipX);
      }

      //---------------
      // Draw the Polaroid pictures
      //---------------
      int pinW = canvasWidth;
      int pinH = canvasHeight;
      Bitmap bm2 = null;
      for (int i = 0; i < info.Int1; i++)
      {
        // In HangingPolaroids, each frame after the first takes the next file that loads. When the
        // files run out, img2 stays null and the previous photo and frame are drawn again.
        if (effectType == EffectType.HangingPolaroids && i != 0)
        {
          // Get the image file
          Bitmap img2 = null;
          while (img2 == null)
          {
            if (fileIndex >= files.Count)
              break;
            img2 = files[fileIndex].bm;
            if (img2 == null)
            {
              img2 = MyImage.FromFile(files[fileIndex].fileInfo.FullName);
              if (img2 != null)
                files[fileIndex].bm = img2;
            }
            fileIndex++;
          }
          if (img2 != null)
          {
            // img is disposed only when square, as it is then a bitmap made by SquareImage;
            // otherwise it is a cached file bitmap.
            // The previous frame belongs to its layer, which disposes it.
            polaroidImg = null;
            if (square)
              Utility.DisposeImage(ref img);
            img = img2;
            if (square)
            {
              img = MyImage.SquareImage(img);
            }
            img.SetResolution(srcImg.HorizontalResolution, srcImg.VerticalResolution);
            // New photos keep the first frame's height h and their own aspect ratio. Frames can
            // therefore differ in width, but spacing still uses the first width dw2.
            w = h*img.Width/img.Height;
            if (info.Bool2)
            {
              Bitmap grayscaleImg = new Grayscale().Apply(img);
              polaroidImg = CreatePolaroidImg(grayscaleImg, w, h, d, Color.White);
              Utility.DisposeImage(ref grayscaleImg);
            }
            else
            {
              polaroidImg = CreatePolaroidImg(img, w, h, d, Color.White);
            }
            CreateBlurImg(polaroidImg, d);
            dw = polaroidImg.Width;
            dh = polaroidImg.Height;
          }
        }

        // a tilts the whole frame, and only when Bool3 is set. b is a separate random tilt for the
        // attachment, which the pin, sticker and stamp branches below replace.
        float a = ((info.Bool3) ? Utility.Rand(rand, -20, 41) : 0);
        float b = Utility.Rand(rand, -10, 21);
        // Frame i is centered at (i + 1) first-frame widths plus i gaps. The first frame's left
        // edge is then half a frame from the canvas edge, and the same margin is left on the
        // right.
        float x = (i + 1)*dw2 + i*dw2/10;
        float y = dstImg.Height/2;
        // Pushpins are 2.5d wide. y moves down by half the pin height so the pin fits above the
        // frame.
        if (info.List1 == 1 || info.List1 == 2)
        {
          if (pinImg != null)
          {
            pinW = 5*d/2;
            pinH = pinW*pinImg.Height/pinImg.Width;
            y += pinH/2;
          }
        }
        // Stickers are 4d wide. For List1 5 the next block also runs, so that stamp ends up 8d
        // wide and y is shifted by both halves.
        if (info.List1 == 3 || info.List1 == 4 || info.List1 == 5)
        {
          if (pinImg != null)
          {
            pinW = 4*d;
            pinH = pinW*pinImg.Height/pinImg.Width;
            y += pinH/2;
          }
        }
        if ((info.List1 == 5 || info.List1 == 6) && pinImg != null)
        {
          pinW = 8*d;
          pinH = pinW*pinImg.Height/pinImg.Width;
          y += pinH/2;
        }
        // The clothes-peg line: pegs are 2d wide, and r is how far the line sags. r is d/4, d/2 or
        // d for one, two or more frames, using integer division.
        if (info.List1 == 0 && pinImg != null)
        {
          pinW = 2*d;
          pinH = pinW*pinImg.Height/pinImg.Width;
          y += pinH/3;
          float r = (info.Int1 == 1) ? d/4 : ((info.Int1 == 2) ? d/2 : d);
          // The line is drawn once, with the first frame. It runs from x = -1 to one pixel past
          // the right edge, with its ends raised by r and its middle lowered by r.
          if (i == 0)
          {
            // y0 is just above the top of the frame. Four offset curves give a faint shadow below,
            // a gray body, and light gray and white highlights above.
            float y0 = y - dh/2 - pinH/12;
            float sd = Math.Max(1, d/3);
            Pen pen0 = new Pen(Color.FromArgb(40, 0, 0, 0), sd);
            Pen pen1 = new Pen(Color.FromArgb(128, 128, 128), sd);
            Pen pen2 = new Pen(Color.LightGray, Math.Max(1, 3f*sd/4f));
            Pen pen3 = new Pen(Color.White, Math.Max(1, sd/4));
            PointF[] pts = new PointF[3];
            pts[0] = new PointF(-1, y0 - r);
            pts[1] = new PointF(dstImg.Width/2, y0 + r);
            pts[2] = new PointF(dstImg.Width + 1, y0 - r);
            PointF[] pts0 = new PointF[pts.Length];
            PointF[] pts2 = new PointF[pts.Length];
            PointF[] pts3 = new PointF[pts.Length];
            for (int j = 0; j < pts.Length; j++)
            {
              pts0[j] = new PointF(pts[j].X, pts[j].Y + sd/2);
              pts2[j] = new PointF(pts[j].X, pts[j].Y - sd/4);
              pts3[j] = new PointF(pts[j].X, pts[j].Y - sd/8);
            }
            g.DrawCurve(pen0, pts0);
            g.DrawCurve(pen1, pts);
            g.DrawCurve(pen2, pts2);
            g.DrawCurve(pen3, pts3);
            pen0.Dispose();
            pen0 = null;
            pen1.Dispose();
            pen1 = null;
            pen2.Dispose();
            pen2 = null;
            pen3.Dispose();
            pen3 = null;
          }
          // Moves each frame with the line. For Count 4 and r = d, the offsets for frames 0 to 3
          // come out as -r, 0, +r, 0.
          float xCenter = info.Int1/2f;
          if (i <= xCenter)
          {
            y -= (r - 2*r*i/xCenter);
          }
          else
          {
            y += (r - 2*r*(i - xCenter)/xCenter);
          }
        }
        PointF p = new PointF(x, y);
        // c is the frame's top-left corner and p its center. They are passed to DrawPolaroidImg in
        // that order, which takes position first and pivot second.
        PointF c = new PointF(x - dw/2, y - dh/2);
        // The attachment box is centered over the frame and sits 5/8 of its height above the frame
        // top, raised further by a random amount of up to a quarter of its height.
        Rectangle bounds = new Rectangle((int) (x - pinW/2), (int) (y - dh/2 - 5*pinH/8 - Utility.Rand(rand, 1 + pinH/4)), pinW, pinH);
        // The attachment rotates with the frame around the frame center, then by its own angle b
        // around itself.
        Matrix matrix = new Matrix();
        matrix.RotateAt(a, p);
        matrix.RotateAt(b, new PointF(bounds.X + bounds.Width/2, bounds.Y + bounds.Width/2));

        // Peg shadow, drawn when shadows are on. A blurred dark rectangle is made once per run in
        // bm2 and reused for every peg, offset by its d0 padding.
        if ((info.List1 == 0 && pinImg != null) && info.Bool1)
        {
          int d0 = Math.Max(d, 40);
          if (bm2 == null)
          {
            System.Drawing.Bitmap bm0 = MyImage.NewImage(pinImg, pinW + 2*d0, pinH + 2*d0);
            Graphics g0 = Graphics.FromImage(bm0);
            g0.FillRectangle(shadowBrush, d0 + 2, d0 + 2, Math.Max(1, pinW - 4), Math.Max(1, pinH - 4));
            g0.Dispose();
            g0 = null;
            Filter blur = new GaussianBlur(d0);
            bm2 = blur.Apply(bm0);
            Utility.DisposeImage(ref bm0);
          }
          if (bm2 != null)
          {
            g.Transform = matrix;
            g.DrawImage(bm2, new Rectangle(bounds.X - d0 + Math.Max(1, d/6), bounds.Y - d0, bm2.Width, bm2.Height), 0, 0, bm2.Width, bm2.Height, GraphicsUnit.Pixel);
            g.ResetTransform();
          }
        }

        // DrawPolaroidImg leaves its rotation set on g, so the caption DrawText writes next turns
        // with the frame.
        DrawPolaroidImg(g, polaroidImg, c, p, a, d, d/4f, Color.FromArgb(40, 0, 0, 0));
        DrawText(g, i, c, dw, dh, d);
        matrix.Dispose();
        // A fresh matrix carrying only the frame rotation; each attachment branch adds its own
        // tilt to it.
        matrix = new Matrix();
        matrix.RotateAt(a, p);
        if (info.List1 == 0 && pinImg != null)
        {
          matrix.RotateAt(b, new PointF(bounds.X + bounds.Width/2, bounds.Y + bounds.Width/2));
          g.Transform = matrix;
          g.DrawImage(pinImg, bounds, 0, 0, pinImg.Width, pinImg.Height, GraphicsUnit.Pixel);
        }

        // Pushpins get a new random tilt and sit lower than the peg, overlapping the frame top by
        // about a quarter of their height.
        if (info.List1 == 1 && pinImg != null)
        {
          b = Utility.Rand(rand, -20, 41);
          bounds = new Rectangle((int) (x - pinW/2), (int) (y - dh/2 - pinH/4 - Utility.Rand(rand, pinH)/4), pinW, pinH);
          matrix.RotateAt(b, new PointF(bounds.X + bounds.Width/2, bounds.Y + bounds.Width/2));
          g.Transform = matrix;
          g.DrawImage(pinImg, bounds, 0, 0, pinImg.Width, pinImg.Height, GraphicsUnit.Pixel);
        }

        // Stickers take any rotation from 0 to 359 degrees.
        if (info.List1 == 3 || info.List1 == 4)
        {
          if (pinImg != null)
          {
            b = Utility.Rand(rand, 360);
            bounds = new Rectangle((int) (x - pinW/2), (int) (y - dh/2 - pinH/3 - Utility.Rand(rand, pinH)/3), pinW, pinH);
            matrix.RotateAt(b, new PointF(bounds.X + bounds.Width/2, bounds.Y + bounds.Width/2));
            g.Transform = matrix;
            g.DrawImage(pinImg, bounds, 0, 0, pinImg.Width, pinImg.Height, GraphicsUnit.Pixel);
          }
        }

        // The stamp is a clone of the artwork with the photo drawn inside, inset by a tenth of the
        // stamp height on each side. The clone is discarded after drawing, so the cached artwork
        // stays clean.
        if (info.List1 == 5 && pinImg != null)
        {
          b = Utility.Rand(rand, -20, 41);
          bounds = new Rectangle((int) (x - pinW/2), (int) (y - dh/2 - pinH/3 - Utility.Rand(rand, pinH)/3), pinW, pinH);
          matrix.RotateAt(b, new PointF(bounds.X + bounds.Width/2, bounds.Y + bounds.Width/2));
          g.Transform = matrix;
          Bitmap bm1 = (Bitmap) pinImg.Clone();
          Graphics gg = Graphics.FromImage(bm1);
          gg.SmoothingMode = SmoothingMode.AntiAlias;
          gg.InterpolationMode = InterpolationMode.HighQualityBilinear;
          gg.PixelOffsetMode = PixelOffsetMode.Half;
          int k = bm1.Height/10;
          gg.DrawImage(img, new Rectangle(k, k, bm1.Width - 2*k, bm1.Height - 2*k), 0, 0, img.Width, img.Height, GraphicsUnit.Pixel);
          gg.Dispose();
          gg = null;
          g.DrawImage(bm1, bounds, 0, 0, bm1.Width, bm1.Height, GraphicsUnit.Pixel);
          Utility.DisposeImage(ref bm1);
        }

        // The triangular stamp fills a triangle with a brush made from the photo, resized to the
        // triangle's bounding size. The vertices are fixed pixel positions measured from the
        // translated origin in the artwork.
        if (info.List1 == 6 && pinImg != null)
        {
          b = Utility.Rand(rand, -20, 41);
          bounds = new Rectangle((int) (x - pinW/2), (int) (y - dh/2 - pinH/3 - Utility.Rand(rand, pinH)/3), pinW, pinH);
          matrix.RotateAt(b, new PointF(bounds.X + bounds.Width/2, bounds.Y + bounds.Width/2));
          g.Transform = matrix;
          Bitmap bm1 = (Bitmap) pinImg.Clone();
          Graphics gg = Graphics.FromImage(bm1);
          gg.SmoothingMode = SmoothingMode.AntiAlias;
          int left = 33;
          int top = 32;
          gg.TranslateTransform(left, top);
          Point[] points = new Point[] 
            {
              new Point(137 - left, 0),
              new Point(244 - left, 147 - top),
              new Point(0, 147 - top),
            };
          Bitmap resizedImg = new Resize(244 - left + 1, 147 - top + 1, InterpolationMode.Bicubic).Apply(img);
          TextureBrush brush = new TextureBrush(resizedImg);
          gg.FillPolygon(brush, points);
          gg.Dispose();
          gg = null;
          brush.Dispose();
          brush = null;
          Utility.DisposeImage(ref resizedImg);
          g.DrawImage(bm1, bounds, 0, 0, bm1.Width, bm1.Height, GraphicsUnit.Pixel);
          Utility.DisposeImage(ref bm1);
        }

        // Attachment 2 randomly uses the original or the mirrored artwork.
        if (info.List1 == 2 && pinImg != null)
        {
          b = Utility.Rand(rand, -10, 21);
          bounds = new Rectangle((int) (x - pinW/2), (int) (y - dh/2 - pinH/2 - Utility.Rand(rand, pinH)/3), pinW, pinH);
          matrix.RotateAt(b, new PointF(bounds.X + bounds.Width/2, bounds.Y + bounds.Width/2));
          g.Transform = matrix;
          if (pinImg2 != null && Utility.Rand(rand, 2)==0)
          {
            g.DrawImage(this.pinImg2, bounds, 0, 0, this.pinImg2.Width, this.pinImg2.Height, GraphicsUnit.Pixel);
          }
          else
          {
            g.DrawImage(pinImg, bounds, 0, 0, pinImg.Width, pinImg.Height, GraphicsUnit.Pixel);
          }
        }
        matrix.Dispose();
        matrix = null;
      }

      g.Dispose();
      g = null;
      // Only the squared copy belongs to this method. Otherwise img is a cached file bitmap or the
      // caller's source.
      if (square)
      {
        Utility.DisposeImage(ref img);
      }
      return dstImg;
    }
    //************************************
    // SinglePhotoPolaroidCollage
    //************************************
    private Bitmap SinglePhotoPolaroidCollage(Bitmap srcImg)
    {
      // Scatters framed squares over the photo, each showing the part of the photo under it, on a
      // separate background. Bending is always turned off for this layout.
      info.Bool5 = false;   // no bending

      int w = srcImg.Width;
      int h = srcImg.Height;
      //------------------
      // Make input image being grayscale, the original image is uded for 
      // onlineretrier, for getting the background color. 
      // copy or direct assign doens't work as the grayscale would modify
      // original as well. 
      //--------------------
      Bitmap img = null;

      bool dispose = false;
      if (info.Bool2)
      {
        img = new Grayscale().Apply(srcImg);
        dispose = true; 
      }
      else
      {
        img = srcImg;
      }
      //----------------------
      // create Polaroid frame
      //----------------------
      int d2 = (int) Math.Sqrt(w * h / info.Int1);
      if (info.Int1 <= 20)
      {
        d2 = d2*85/100;   // slightly smaller
      }
      d2 = Math.Min(d2, Math.Min(w, h));   // the size of the photo
      int d = Math.Max(1, d2/20);   // the size of the frame
      // Only the borders and the caption strip are painted. The photo window is left unpainted, so
      // the texture fill drawn under it at the same spot stays visible.
      Bitmap polaroidImg = MyImage.NewImage(srcImg, d2 + 2 * d, d2 + d + (d * timesD));
      Graphics g = Graphics.FromImage(polaroidImg);
      g.SmoothingMode = SmoothingMode.None;
      mcGradient.Draw(g, new RectangleF(0, polaroidImg.Height - d*timesD, polaroidImg.Width, d*timesD));
      g.FillRectangle(Brushes.White, 0, 0, d, polaroidImg.Height - d * timesD + 1);
      g.FillRectangle(Brushes.White, 0, 0, polaroidImg.Width, d);
      g.FillRectangle(Brushes.White, polaroidImg.Width - d, 0, d, polaroidImg.Height - d * timesD + 1);
      g.Dispose();
      g = null;

      //--------------------
      // Create a Gaussian blurred image for shadow
      //--------------------
      CreateBlurImg(polaroidImg, d);

      //-------------
      // Create the Polaroid images
      //-------------
      // Create the positions for the Polaroid images
      PointF[,] table = new PointF[100, 100];
      float xCenter = 0.166f;
      float xx      = 0.2f;
      float x0      = 0.25f;
      float x1      = 0.33f;
      float x2      = 0.4f;
      float x3      = 0.5f;
      float x4      = 0.6f;
      float x5      = 0.66f;
      float x6      = .75f;
      float x7      = 0.8f;
      float xLast   = 0.833f;
      int row = 0;
      int col = 0;
      AddRow(table, row, ref col, 1, x3);
      row++;
      col = 0;
      AddRow(table, row, ref col, 2, x3);
      row++;
      col = 0;
      AddRow(table, row, ref col, 3, x3);
      row++;
      col = 0;
      AddRow(table, row, ref col, 2, x1);
      AddRow(table, row, ref col, 2, x5);
      row++;
      col = 0;
      AddRow(table, row, ref col, 2, x0);
      AddRow(table, row, ref col, 2, x6);
      AddRow(table, row, ref col, 3, x3);
      row++;
      col = 0;
      AddRow(table, row, ref col, 2, x0);
      AddRow(table, row, ref col, 2, x6);
      AddRow(table, row, ref col, 2, x3);
      row++;
      col = 0;
      AddRow(table, row, ref col, 2, x0);
      AddRow(table, row, ref col, 2, x6);
      AddRow(table, row, ref col, 3, x3);
      row++;
      col = 0;
      AddRow(table, row, ref col, 2, x0);
      AddRow(table, row, ref col, 3, x6);
      AddRow(table, row, ref col, 3, x3);
      row++;
      col = 0;
      AddRow(table, row, ref col, 3, x0);
      AddRow(table, row, ref col, 3, x6);
      AddRow(table, row, ref col, 3, x3);
      row++;
      col = 0;
      AddRow(table, row, ref col, 3, x0);
      AddRow(table, row, ref col, 3, x6);
      AddRow(table, row, ref col, 4, x3);
      row++;
      col = 0;
      AddRow(table, row, ref col, 3, x0);
      AddRow(table, row, ref col, 4, x6);
      AddRow(table, row, ref col, 4, x3);
      row++;
      col = 0;
      AddRow(table, row, ref col, 4, x0);
      AddRow(table, row, ref col, 4, x6);
      AddRow(table, row, ref col, 4, x3);
      row++;
      col = 0;
      AddRow(table, row, ref col, 3, xx);
      AddRow(table, row, ref col, 3, x7);
      AddRow(table, row, ref col, 3, x4);
      AddRow(table, row, ref col, 4, x2);
      row++;
      col = 0;
      AddRow(table, row, ref col, 3, xx);
      AddRow(table, row, ref col, 3, x7);
      AddRow(table, row, ref col, 4, x4);
      AddRow(table, row, ref col, 4, x2);
      row++;
      col = 0;
      AddRow(table, row, ref col, 3, xx);
      AddRow(table, row, ref col, 4, x7);
      AddRow(table, row, ref col, 4, x4);
      AddRow(table, row, ref col, 4, x2);
      row++;
      col = 0;
      AddRow(table, row, ref col, 4, xx);
      AddRow(table, row, ref col, 4, x7);
      AddRow(table, row, ref col, 4, x4);
      AddRow(table, row, ref col, 4, x2);
      row++;
      col = 0;
      AddRow(table, row, ref col, 4, xx);
      AddRow(table, row, ref col, 4, x7);
      AddRow(table, row, ref col, 4, x4);
      AddRow(table, row, ref col, 4, x2);
      AddRow(table, row, ref col, 1, x3);
      row++;
      col = 0;
      AddRow(table, row, ref col, 4, xx);
      AddRow(table, row, ref col, 4, x7);
      AddRow(table, row, ref col, 4, x4);
      AddRow(table, row, ref col, 4, x2);
      AddRow(table, row, ref col, 2, x3);
      row++;
      col = 0;
      AddRow(table, row, ref col, 4, xx);
      AddRow(table, row, ref col, 5, x7);
      AddRow(table, row, ref col, 5, x4);
      AddRow(table, row, ref col, 5, x2);
      row++;
      col = 0;
      AddRow(table, row, ref col, 5, xx);
      AddRow(table, row, ref col, 5, x7);
      AddRow(table, row, ref col, 5, x4);
      AddRow(table, row, ref col, 5, x2);
      row++;
      col = 0;
      AddRow(table, row, ref col, 4, xCenter);
      AddRow(table, row, ref col, 4, xLast);
      AddRow(table, row, ref col, 4, x1);
      AddRow(table, row, ref col, 4, x5);
      AddRow(table, row, ref col, 5, x3);
      row++;
      col = 0;
      AddRow(table, row, ref col, 5, xCenter);
      AddRow(table, row, ref col, 5, xLast);
      AddRow(table, row, ref col, 4, x1);
      AddRow(table, row, ref col, 4, x5);
      AddRow(table, row, ref col, 4, x3);
      row++;
      col = 0;
      AddRow(table, row, ref col, 4, xCenter);
      AddRow(table, row, ref col, 4, xLast);
      AddRow(table, row, ref col, 5, x1);
      AddRow(table, row, ref col, 5, x5);
      AddRow(table, row, ref col, 5, x3);
      row++;
      col = 0;
      AddRow(table, row, ref col, 5, xCenter);
      AddRow(table, row, ref col, 5, xLast);
      AddRow(table, row, ref col, 5, x1);
      AddRow(table, row, ref col, 5, x5);
      AddRow(table, row, ref col, 4, x3);
      row++;
      col = 0;
      AddRow(table, row, ref col, 5, xCenter);
      AddRow(table, row, ref col, 5, xLast);
      AddRow(table, row, ref col, 5, x1);
      AddRow(table, row, ref col, 5, x5);
      AddRow(table, row, ref col, 5, x3);

      //---------------
      if (initBackgroundColor)
      {
        if (!isOnline)
        {
          info.Color2 = Utility.GetPixel(srcImg, 0, 0);
        }
        initBackgroundColor = false;
      }
      // The collage is drawn onto a fresh background of the photo's size, so the photo itself
      // shows only through the frames.
      Bitmap bgImg = Utility.GetBackGroundImage(img, img.Width, img.Height, backGround, info.Color2, bgGradient, textureBrush);
      g = Graphics.FromImage(bgImg);
      g.SmoothingMode = SmoothingMode.AntiAlias;
      g.InterpolationMode = InterpolationMode.HighQualityBilinear;
      g.PixelOffsetMode = PixelOffsetMode.Half;
      // fill the canvas with the photo
      TextureBrush texBrush = new TextureBrush(img);
      SolidBrush bgSb = new SolidBrush(Color.FromArgb(60, 0, 0, 0));   // semi-transparent
      //------------------
      // Iterate through all of the photos.
      //------------------
      for (int i = 0; i < info.Int1; i++)
      {
        // calculate the top-left position of the Polaroid frame
        float left = 0, top = 0;
        // One frame in four gets a wide tilt between -40 and 40 degrees; the others get -15 to 15.
        float a = ((Utility.Rand(rand, 4) == 0) ? -40 + Utility.Rand(rand, 81) : -15 + Utility.Rand(rand, 31));
        // Jitter percentage: 15 for small counts, falling toward 0 at 100 frames. With Count 10 it
        // is 14, so positions are scaled by 86% to 114%.
        int d3 = 15 - 15 * info.Int1 / 100;
        int d4 = 15 - 15 * info.Int1 / 100;
        if (info.Int1 <= 25)   // do not allow any overlap
        {
          // Slots run along the longer side. In portrait images the two table coordinates swap
          // roles, so portrait and landscape photos share one table.
          if (w < h)
          {
            left = table[info.Int1 - 1, i].Y*w - d2/2;
            top = table[info.Int1 - 1, i].X*h - d2/2;
          }
          else
          {
            // Count 2 on a 1200x900 photo (d2 = 623) puts a frame at left = 0.33×1200 - 311 = 85
            // and top = 0.5×900 - 311 = 139, before jitter.
            left = table[info.Int1 - 1, i].X*w - d2/2;
            top = table[info.Int1 - 1, i].Y*h - d2/2;
          }
          left = (left - d)*(100 - d3 + Utility.Rand(rand, 2*d3 + 1))/100;   // slightly moving the location
          top = (top - d)*(100 - d4 + Utility.Rand(rand, 2*d4 + 1))/100;   // slightly moving the location
        }
        else
        {
          // Above 25 frames, the layout is a grid with floor(sqrt(Count)) columns. For Count 30,
          // frame 7 lands in column 2 of row 1, each cell w/5.48 wide, before random offsets.
          float sqrt = (float) Math.Sqrt(info.Int1);
          left = i%((int) sqrt)*w/sqrt;
          top = i/((int) sqrt)*h/sqrt;
          left = left + d2/4;
          top = top + d2/4;
          left = -d2/8 + Utility.Rand(rand, d2/4) + (left - d)*(100 - d3 + Utility.Rand(rand, 2*d3 + 1))/100;
          top = -d2/8 + Utility.Rand(rand, d2/4) + (top - d)*(100 - d4 + Utility.Rand(rand, 2*d4 + 1))/100;
          // Positions that fall too near or past the right or bottom edge are redrawn at random
          // inside the canvas.
          if (left > w || (w - left) < d2/2)
          {
            left = d2/4 + Utility.Rand(rand, w - d2/2);
          }
          if (top > h || (h - top) < d2/2)
          {
            top = d2/4 + Utility.Rand(rand, h - d2/2);
          }
        }
        // draw the Polaroid
        PointF p = new PointF(left - d, top - d);    // top-left corner of the Polaroid frame
        // c is the center of the photo window, used as the rotation pivot.
        PointF c = new PointF(p.X + d + d2/2, p.Y + d + d2/2);    // center
        Matrix matrix = new Matrix();
        if (info.Bool3)
        {
          matrix.RotateAt((float) a, c);   // rotate the frame
          g.Transform = matrix;
        }
        // draw shadow
        if (info.Bool1)
        {
          // If no blurred shadow exists, a semi-transparent rectangle shifted slightly down and
          // right is used instead.
          if (blurImg == null)
          {
            g.FillRectangle(bgSb, p.X + Math.Max(1, d/5), p.Y + Math.Max(1, d/4), polaroidImg.Width, polaroidImg.Height);
          }
          else
          {
            int d5 = Math.Max(d, 50);
            // blurImg carries max(d, 50) of padding on every side, so it is drawn that far up and
            // left to line up with the frame, then lowered by d/4.
            g.DrawImage(blurImg, p.X - d5, p.Y - d5 + Math.Max(1, d/4));
          }
        }
        if (info.Bool3)   // rotate
        {
          // The transform is reset before the texture fill, so the photo stays aligned with the
          // picture beneath while only the polygon outline is rotated.
          g.ResetTransform();
          // The window is enlarged by d/2 on each side so that the texture tucks under the frame
          // border.
          PointF[] pts = new PointF[4];
          pts[0] = new PointF(p.X + d/2, p.Y + d/2);
          pts[1] = new PointF(p.X + d + d/2 + d2, p.Y + d/2);
          pts[2] = new PointF(p.X + d + d/2 + d2, p.Y + d + d/2 + d2);
          pts[3] = new PointF(p.X + d/2, p.Y + d + d/2 + d2);
          MyMath.RotatePoints(c, ref pts, a);
          g.FillPolygon(texBrush, pts);
          g.Transform = matrix;
        }
        else
        {
          g.FillRectangle(texBrush, p.X + d/2, p.Y + d/2, d2 + d, d2 + d);
        }
        // draw the Polaroid pciture
        g.DrawImage(polaroidImg, p.X, p.Y);
        // Captions are assigned in reverse, so the last frame drawn, which is on top, gets
        // text[0].
        DrawText(g, info.Int1 - 1 - i, p, polaroidImg.Width, polaroidImg.Height, d);
        matrix.Dispose();
        matrix = null;
      }  // for

      texBrush.Dispose();
      texBrush = null;
      bgSb.Dispose();
      bgSb = null;

      g.Dispose();
      g = null;

      Utility.DisposeImage(ref polaroidImg);
      if (dispose)
        Utility.DisposeImage(ref img);
      return bgImg;
    }
    //********************
    // BigPicture
    //********************
    private Bitmap BigPicture(Bitmap srcImg)
    {
      // Cuts the photo into a grid of framed tiles, Count per row, that together rebuild the
      // picture. Some tiles may be displaced and tilted.
      int w = srcImg.Width;
      int h = srcImg.Height;

      //-------------------
      // Create the Polaroid pictures
      //-------------------
      int m;
      // One tile fits the whole photo. Otherwise the size comes from the width: w = 1200 and Count
      // 6 give m = 1090 / 6 = 181, d = 9, and a tile of 199 by 217 with timesD 3.
      if (info.Int1 == 1)
      {
        m = Math.Min(w*20/22, h*20/(21 + timesD));
      }
      else
      {
        m = w*20/22/info.Int1;
      }
      int d = Math.Max(1, m/20);
      int dw = m + 2*d;
      int dh = m + d + d*timesD;
      // If more than half a tile height is left over, m shrinks so one more row fits. For h =
      // 1000: 1000 % 217 = 132, so m = 181 - 85/4 = 160 and tiles become 192 tall, five rows with
      // 40 pixels left.
      if (info.Int1 > 1)
      {
        int remainder = h%dh;
        if (remainder > dh/2)
        {
          m = Math.Max(1, m - (dh - remainder)/Math.Max(1, h/dh));
        }
      }
      d = Math.Max(1, m/20);
      dw = m + 2*d;
      dh = m + d + d*timesD;
      Bitmap polaroidImg = MyImage.NewImage(srcImg, dw, dh);
      Graphics g = Graphics.FromImage(polaroidImg);
      g.SmoothingMode = SmoothingMode.None;
      mcGradient.Draw(g, new RectangleF(0, polaroidImg.Height - d*timesD, polaroidImg.Width, d*timesD));
      g.FillRectangle(Brushes.White, 0, 0, d, polaroidImg.Height - d * timesD + 1);
      g.FillRectangle(Brushes.White, 0, 0, polaroidImg.Width, d);
      g.FillRectangle(Brushes.White, polaroidImg.Width - d, 0, d, polaroidImg.Height - d * timesD + 1);
      g.Dispose();
      g = null;

      //-------------------
      // Apply Gaussian blue on the Polaroid picture for shadow
      //-------------------
      CreateBlurImg(polaroidImg, d);

      //-----------------
      // Draw the background image
      //-----------------
      if (initBackgroundColor)
      {
        if (!isOnline)
        {
          info.Color2 = Utility.GetPixel(srcImg, 0, 0);
        }
        initBackgroundColor = false;
      }
      Utility.DisposeImage(ref bgImg);
      // bgImg is kept clean as the background, and the tiles are drawn onto a clone of it.
      bgImg = Utility.GetBackGroundImage(srcImg, srcImg.Width, srcImg.Height, backGround, info.Color2, bgGradient, textureBrush);

      Bitmap dstImg = (Bitmap) bgImg.Clone();
      g = Graphics.FromImage(dstImg);
      g.SmoothingMode = SmoothingMode.AntiAlias;
      g.InterpolationMode = InterpolationMode.HighQualityBilinear;
      g.PixelOffsetMode = PixelOffsetMode.Half;
      SolidBrush sb = new SolidBrush(Color.FromArgb(60, 0, 0, 0));
      int num = 0;
      // Two extra rows are scanned, and rows that would cross the bottom edge are skipped. initX
      // and initY center the grid: 1200 % 176 = 144 gives initX = 72.
      int hCount = h/polaroidImg.Height + 2;
      int initX = w%polaroidImg.Width/2;
      int initY = h%polaroidImg.Height/2;
      // Tiles marked here are drawn in the second pass, so they lie on top of the regular grid.
      bool[,] near = new bool[info.Int1, hCount];   // near the other horizontally
      int num2 = 0;   // number of near images for the row
      for (int j = 0; j < hCount; j++)
      {
        for (int i = 0; i < info.Int1; i++)
        {
          near[i, j] = false;
          int x = initX + i*polaroidImg.Width;
          int y = initY + j*polaroidImg.Height;
          if (x > dstImg.Width || y + polaroidImg.Height > dstImg.Height)
            continue;
          // The odds are 1 in Count×(num2+1). num2 counts tiles already displaced across the whole
          // image, so each displacement makes the next less likely; with Count 6 the first chance
          // is 1 in 6.
          int m2 = info.Int1*(num2 + 1);
          if (info.Bool4 && info.Int1 > 1 && Utility.Rand(rand, m2) == 0)
          {
            near[i, j] = true;
            num2++;
          }
          else if (info.Bool4 && info.Int1 > 3 && Utility.Rand(rand, m2) == 0)
          {
            // Drawn at once but displaced and tilted. Passing near as true keeps its offset within
            // half a tile.
            DrawBigPicture(i, j, num, initX, initY, w, h, m, d, g, srcImg, dstImg, polaroidImg, true, true);
            num2++;
            num++;
          }
          else
          {
            DrawBigPicture(i, j, num, initX, initY, w, h, m, d, g, srcImg, dstImg, polaroidImg, false, false);
            num++;
          }
        }
      }
      for (int j = 0; j < hCount; j++)
      {
        for (int i = 0; i < info.Int1; i++)
        {
          if (near[i, j] == true)
          {
            // Postponed tiles are passed near as false, so one in five of them moves up to a full
            // tile away.
            DrawBigPicture(i, j, num, initX, initY, w, h, m, d, g, srcImg, dstImg, polaroidImg, true, false);
            num++;
          }
        }
      }

      sb.Dispose();
      sb = null;
      g.Dispose();
      g = null;

      Utility.DisposeImage(ref polaroidImg);
      return dstImg;
    }
    //************************************
    // DrawBigPicture
    //************************************
    private void DrawBigPicture(int i, int j, int k, int xOffset, int yOffset, 
      int w, int h, int s, int d, Graphics g, Bitmap srcImg, Bitmap dstImg, Bitmap polaroidImg, bool drawLater, bool near)
    {
      // Builds one tile. It copies the s×s area of the source under the photo window into a white
      // tile, lays the frame over it and writes caption k, then bends and draws the tile.
      int x0 = xOffset + i*polaroidImg.Width;
      int y0 = yOffset + j*polaroidImg.Height;
      int dx = 0;
      int dy = 0;
      // Regular tiles tilt at most 5 degrees, and only with Bool3. Displaced tiles get the wider
      // collage tilt below.
      float a = ((info.Bool3) ? -5 + Utility.Rand(rand, 11) : 0);
      if (drawLater)
      {
        if (near || Utility.Rand(rand, 5)!=0)
        {
          dx = (-s/2 + Utility.Rand(rand, s+1));
          dy = (-s/2 + Utility.Rand(rand, s + 1));
        }
        else
        {
          dx = (-s + Utility.Rand(rand, 2*s + 1));
          dy = (-s + Utility.Rand(rand, 2*s + 1));
        }
        a = ((Utility.Rand(rand, 4) == 0) ? -40 + Utility.Rand(rand, 81) : -15 + Utility.Rand(rand, 31));
      }
      // get img
      Rectangle bounds = new Rectangle(x0 + d, y0 + d, s, s);
      // Clips the copied area to the source, so edge tiles show a smaller part of the photo.
      bounds.Intersect(new Rectangle(0, 0, w, h));
      Bitmap img = MyImage.NewImage(polaroidImg, Color.White);
      Graphics g2 = Graphics.FromImage(img);
      g2.DrawImage(srcImg, d, d, bounds, GraphicsUnit.Pixel);
      g2.DrawImage(polaroidImg, 0, 0);
      DrawText(g2, k, new PointF(0, 0), img.Width, img.Height, d);
      g2.Dispose();
      g2 = null;

      // bending
      if (info.Bool5)
      {
        // Each tile gets its own random bend amount.
        bendImage.info.Int1 = Utility.Rand(rand, 40, 21);
        Bitmap srcImg2 = bendImage.Apply(img);
        Utility.DisposeImage(ref img);
        img = srcImg2;
      }

      // draw it
      PointF p = new PointF(x0 + dx, y0 + dy);
      // c is the photo center, used as the pivot. Here p and c are passed in DrawPolaroidImg's own
      // order.
      PointF c = new PointF(p.X + d + s/2, p.Y + d + s/2);
      DrawPolaroidImg(g, img, p, c, a, d, d/6f, Color.FromArgb(40, 0, 0, 0));
    }
    //****************************
    // ClearLayerInfo
    //****************************
    private void ClearLayerInfo(bool all)
    {
      // With all false, every entry except the newest is disposed and removed. Polaroid1 uses this
      // so that only its final frame stays a layer.
      try
      {
        int num = (all) ? layerInfo.Count : layerInfo.Count - 1;
        for (int i = 0; i < num; i++)
        {
          if (layerInfo[i] != null)
          {
            Utility.DisposeImage(ref layerInfo[i].bm);
          }
        }
        layerInfo.RemoveRange(0, num);
      }
      catch (Exception ex)
      {
        MyMsgBox.ErrorBoxDev(ex);
      }
    }

    //****************************
    // PolaroidEffect
    //****************************
    public Bitmap PolaroidEffect(Bitmap srcImg, Bitmap orgImg)
    {
      //-------------
      // Create a sepiaImg
      //-------------
      if (effectType == EffectType.Abstract ||
          effectType == EffectType.Envelope)
      {
        // The sepia image is rebuilt from the source on every run.
        if (sepiaImg != null)
        {
          Utility.DisposeImage(ref sepiaImg);
        }
        if (sepiaImg == null)
        {
          Filter sepia = new Sepia();
          sepiaImg = sepia.Apply(srcImg);
          Filter filter = new RedGreenBlue(-10, 5, -10, 0);
          filter.Apply(ref sepiaImg);
          filter = new Grayscale(20);
          filter.Apply(ref sepiaImg);
        }
      }
      // Polaroid2 and Polaroid3 always use one unrotated frame. This overwrites the stored Count
      // and Angle.
      if (effectType == EffectType.Polaroid2 ||
          effectType == EffectType.Polaroid3)
      {
        Count = 1;
        Angle = 0;
      }

      //------------
      // Calculate the size of the Polaroid frame
      //------------
      int polaroidWidth = srcImg.Width;
      int polaroidHeight = srcImg.Height;
      // Border width is an eightieth of the perimeter: 800x600 gives d = 35.
      int d = Math.Max(1, ((polaroidWidth + polaroidHeight)/40));

      //-------------
      // Create a blurred image
      //-------------
      Bitmap polaroidImg;
      if (effectType == EffectType.Polaroid2 ||
          effectType == EffectType.Polaroid3)
      {
        if (info.Bool2)
        {
          Filter grayscale = new Grayscale();
          Bitmap grayscaleImg = grayscale.Apply(srcImg);
          polaroidImg = CreatePolaroidImg(grayscaleImg, polaroidWidth, polaroidHeight, d, Color.White);
          Utility.DisposeImage(ref grayscaleImg);
        }
        else
        {
          polaroidImg = CreatePolaroidImg(srcImg, polaroidWidth, polaroidHeight, d, Color.White);
        }
      }
      else
      {
        polaroidImg = CreatePolaroidImg(srcImg, polaroidWidth, polaroidHeight, d, Color.White);
      }
      Graphics g;
      // Envelope and Polaroid3 write the caption before the corner pin, so the text distorts with
      // the frame. They also use a fixed bend amount of 10 instead of a random one.
      if (effectType == EffectType.Envelope ||
          effectType == EffectType.Polaroid3)
      {
        g = Graphics.FromImage(polaroidImg);
        DrawText(g, 0, new PointF(0, 0), polaroidImg.Width, polaroidImg.Height, d);
        g.Dispose();
        g = null;

        CornerPin cornerPin = new CornerPin();
        for (int i = 0; i < 4; i++)
        {
          cornerPin.SetPointF(i, pts[shapeIndex, i]);
        }
        Bitmap corner = cornerPin.Apply(polaroidImg);
        Utility.DisposeImage(ref polaroidImg);
        polaroidImg = corner;
        bendImage.info.Int1 = 10;
      }
      else
      {
        bendImage.info.Int1 = Utility.Rand(rand, 40, 21);
      }
      // The shadow is built after distortion, so it matches the final frame size and shape.
      CreateBlurImg(polaroidImg, d);
      polaroidWidth = polaroidImg.Width;
      polaroidHeight = polaroidImg.Height;

      //---------------
      // Create the background
      //---------------
      int backgroundWidth = (polaroidWidth + Math.Max(polaroidWidth, polaroidHeight)) * 11 / 8 / 2;
      int backgroundHeight = (polaroidHeight + Math.Max(polaroidWidth, polaroidHeight)) * 11 / 8 / 2;
      if (effectType == EffectType.Polaroid1)
      {
        // For Polaroid1 the height leaves out all of the caption strip beyond one border width.
        backgroundWidth = polaroidWidth * 12 / 8;
        backgroundHeight = (polaroidHeight - (timesD - 1) * d) * 12 / 8;
      }
      else if (effectType == EffectType.Polaroid2)
      {
        // Polaroid2 and Polaroid3 add a fixed margin to the height and scale the width to keep the
        // frame's aspect ratio.
        backgroundHeight = polaroidHeight + Math.Max(2*d, 100);
        backgroundWidth = polaroidWidth*backgroundHeight/polaroidHeight;
      }
      else if (effectType == EffectType.Polaroid3)
      {
        backgroundHeight = polaroidHeight + Math.Max(4*d, 200);
        backgroundWidth = polaroidWidth*backgroundHeight/polaroidHeight;
      }
      if (effectType != EffectType.Abstract &&
        effectType != EffectType.Envelope)
      {
        if (initBackgroundColor)
        {
          if (!isOnline)
          {
            info.Color2 = Utility.GetPixel(srcImg, 0, 0);
          }
          initBackgroundColor = false;
        }
      }
      Bitmap img;

      if (effectType == EffectType.Abstract)
      {
        if (canvasImg != null)
        {
          if (backgroundWidth != canvasImg.Width || backgroundHeight != canvasImg.Height || canvas.Color2 != info.Color2)
          {
            Utility.DisposeImage(ref canvasImg);
          }
        }
        if (canvasImg == null)
        {
          canvas.Color2 = info.Color2;
          // The canvas texture uses a second color slightly darker than Color2 (R-15, G-10, B-5,
          // floored at 0).
          canvas.Color1 = Color.FromArgb(Math.Max(0, info.Color2.R - 15), Math.Max(0, info.Color2.G - 10), Math.Max(0, info.Color2.B - 5));
          canvasImg = MyImage.NewImage(srcImg, backgroundWidth, backgroundHeight, info.Color2);
          canvas.Apply(ref canvasImg);
        }
        img = (Bitmap) canvasImg.Clone();
      }
      else if (effectType == EffectType.Polaroid1)
      {
        // Polaroid1's background is the original photo, so nested passes show the photo around
        // each frame.
        img = new Resize(backgroundWidth, backgroundHeight, InterpolationMode.Bicubic).Apply(orgImg);
      }
      else if (effectType == EffectType.Polaroid2 ||
        effectType == EffectType.Polaroid3)
      {
        img = MyImage.NewImage(srcImg, backgroundWidth, backgroundHeight);
      }
      else
      {
        img = Utility.GetBackGroundImage(srcImg, backgroundWidth, backgroundHeight, backGround, info.Color2, bgGradient,
          textureBrush);
      }
      Utility.DisposeImage(ref bgImg);
      // bgImg keeps a clean copy of the background before any frame is drawn.
      bgImg = (Bitmap) img.Clone();

      Bitmap bmp = polaroidImg;
      if (info.Bool5)
      {
        // With only one frame drawn, the caption is burned in before bending so it bends too.
        if (info.Int1 == 1 || effectType == EffectType.Polaroid1)
        {
          if (effectType != EffectType.Envelope && effectType != EffectType.Polaroid3)
          {
            g = Graphics.FromImage(polaroidImg);
            DrawText(g, 0, new PointF(0, 0), polaroidImg.Width, polaroidImg.Height, d);
            g.Dispose();
            g = null;
          }
          Bitmap srcImg2 = bendImage.Apply(polaroidImg);
          Utility.DisposeImage(ref polaroidImg);
          polaroidImg = srcImg2;
          bmp = polaroidImg;
        }
        else
        {
          // With a stack, bmp is a captioned copy for the top frame, and the uncaptioned
          // polaroidImg is used for the frames beneath. Both are bent with the same settings.
          bmp = (Bitmap) polaroidImg.Clone();
          if (effectType != EffectType.Envelope && effectType != EffectType.Polaroid3)
          {
            g = Graphics.FromImage(bmp);
            DrawText(g, 0, new PointF(0, 0), polaroidImg.Width, polaroidImg.Height, d);
            g.Dispose();
            g = null;
          }
          Bitmap srcImg2 = bendImage.Apply(polaroidImg);
          Utility.DisposeImage(ref polaroidImg);
          polaroidImg = srcImg2;
          Bitmap dstImg = bendImage.Apply(bmp);
          Utility.DisposeImage(ref bmp);
          bmp = dstImg;
        }
      }

      //-------------
      // Normal photo mode
      //-------------
      g = Graphics.FromImage(img);
      Matrix matrix = new Matrix();
      // c is the background center, used as the pivot for every frame, and p centers the frame on
      // the background.
      PointF c = new PointF(backgroundWidth/2, backgroundHeight/2);
      PointF p = new PointF((backgroundWidth - polaroidWidth)/2, (backgroundHeight - polaroidHeight)/2);
      //--------------
      // Draw the polaroid image
      //--------------
      g.SmoothingMode = SmoothingMode.AntiAlias;
      g.InterpolationMode = InterpolationMode.HighQualityBilinear;
      g.PixelOffsetMode = PixelOffsetMode.Half;
      if (effectType == EffectType.Envelope)
      {
        // The frame moves down by d. The envelope artwork spans the width with a 2d margin, keeps
        // its aspect ratio and is recorded as its own layer under the frame.
        p.Y = p.Y + d;
        c = new PointF(p.X + bmp.Width/2, p.Y + bmp.Height/2);
        if (envelopeImg == null)
        {
          string file2 = Application.StartupPath + @"\Resources\Images\envelope.png";
          envelopeImg = MyImage.FromFile(file2);
        }
        if (envelopeImg != null)
        {
          Rectangle bounds = new Rectangle(2*d, 2*d, backgroundWidth - 4*d, (backgroundWidth - 4*d)*envelopeImg.Height/envelopeImg.Width);
          g.DrawImage(envelopeImg, bounds, 0, 0, envelopeImg.Width, envelopeImg.Height, GraphicsUnit.Pixel);
          layerInfo.Add(new LayerInfo((Bitmap) envelopeImg.Clone(), "Envelope", bounds.X, bounds.Y, bounds.Width, bounds.Height, 0));
        }
        DrawPolaroidImg(g, bmp, p, c, (float) startAngle, d, d/6f, Color.FromArgb(40, 0, 0, 0));
      }
      else if (effectType == EffectType.Polaroid3)
      {
        DrawPolaroidImg(g, bmp, p, c, (float) startAngle, d, d/6f, Color.FromArgb(40, 0, 0, 0));
      }
      else if (effectType == EffectType.Polaroid1)
      {
        DrawPolaroidImg(g, bmp, p, c, (float) startAngle, d, d/6f, Color.FromArgb(40, 0, 0, 0));
        if (layerInfo.Count > 0)
        {
          ClearLayerInfo(false);
        }
      }
      else if (info.Int1 > 3)
      {
        // Fans the lower frames evenly. For startAngle 10 and Count 5: a1 = 6.6 and a2 = -26.4, so
        // the lower frames sit at -26.4, -19.8, -13.2 and -6.6, and the top frame at 13.2.
        float a1 = ((float) startAngle)/(info.Int1) + 5 - (info.Int1 - 3)*0.2f;
        float a2 = -a1*info.Int1 + a1;
        for (int i = 0; i < info.Int1 - 1; i++)
        {
          DrawPolaroidImg(g, polaroidImg, p, c, a2 + a1*i, d, d/8f, Color.FromArgb(60, 0, 0, 0));
        }
        DrawPolaroidImg(g, bmp, p, c, a2 + a1*(info.Int1 + 1), d, d/6f, Color.FromArgb(40, 0, 0, 0));
      }
      else if (info.Int1 == 3)
      {
        // With startAngle 10, three frames lie at -20, -10 and 20 degrees.
        DrawPolaroidImg(g, polaroidImg, p, c, -startAngle - 10, d, d/10f, Color.FromArgb(80, 0, 0, 0));
        DrawPolaroidImg(g, polaroidImg, p, c, (float) -startAngle/2 - 5, d, d/8f, Color.FromArgb(60, 0, 0, 0));
        DrawPolaroidImg(g, bmp, p, c, startAngle + 10, d, d/6f, Color.FromArgb(40, 0, 0, 0));
      }
      else if (info.Int1 == 2)
      {
        // With startAngle 10, two frames lie at -17.5 and 17.5 degrees.
        DrawPolaroidImg(g, polaroidImg, p, c, -startAngle - 7.5f, d, d/8f, Color.FromArgb(60, 0, 0, 0));
        DrawPolaroidImg(g, bmp, p, c, startAngle + 7.5f, d, d/6f, Color.FromArgb(40, 0, 0, 0));
      }
      else
      {
        DrawPolaroidImg(g, bmp, p, c, (float) startAngle, d, d/6f, Color.FromArgb(40, 0, 0, 0));
      }

      // draw text
      if (!info.Bool5 && effectType != EffectType.Envelope &&
        effectType != EffectType.Polaroid3)
      {
        DrawText(g, 0, p, bmp.Width, bmp.Height, d);
      }
      g.Dispose();
      g = null;
      matrix.Dispose();
      matrix = null;
      return img;
    }
    //****************************
    // CreatePolaroidImg
    //****************************
    private Bitmap CreatePolaroidImg(Bitmap srcImg, int w, int h, int d, Color color)
    {
      // Frame size is (w + 2d) by (h + d + d×timesD); an 800x600 photo with d = 35 and timesD 3
      // gives 870x740. Only a white frame gets the gradient caption strip and a white fill above
      // it.
      Bitmap img = MyImage.NewImage(srcImg, w + 2 * d, h + d + (d * timesD), color);
      Graphics g = Graphics.FromImage(img);
      g.SmoothingMode = SmoothingMode.None;
      if (color.R == 255 && color.G == 255 && color.B == 255)
      {
        mcGradient.Draw(g, new RectangleF(0, img.Height - d*timesD, img.Width, d*timesD));
        g.FillRectangle(Brushes.White, new Rectangle(0, 0, img.Width, img.Height - d * timesD + 1));
      }
      g.SmoothingMode = SmoothingMode.None;
      // For Abstract and Envelope the sepia image, built from this same source, replaces the photo
      // unscaled.
      if ((effectType == EffectType.Abstract ||
          effectType == EffectType.Envelope) && sepiaImg != null)
      {
        g.DrawImage(sepiaImg, d, d);
      }
      else if (srcImg.Width == w && srcImg.Height == h)
      {
        // A photo already at the window size is drawn unscaled; any other size is scaled to fit
        // the window.
        g.DrawImage(srcImg, d, d);
      }
      else
      {
        g.DrawImage(srcImg, new Rectangle(d, d, w, h), 0, 0, srcImg.Width, srcImg.Height, GraphicsUnit.Pixel);
      }
      g.Dispose();
      g = null;
      return img;
    }
    //********************
    // CreateBlurImg
    //********************
    private void CreateBlurImg(Bitmap polaroidImg, int d)
    {
      // Does nothing unless shadows are on. The padding is at least 50 pixels so the blur is not
      // clipped: an 870x740 frame gets a 970x840 shadow.
      if (!info.Bool1)
      {
        return;
      }

      try
      {
        d = Math.Max(d, 50);
        int w = polaroidImg.Width;
        int h = polaroidImg.Height;
        int dw = w + 2 * d;
        int dh = h + 2 * d;

        if (effectType == EffectType.Envelope ||
            effectType == EffectType.Polaroid3)
        {
          if (blurImg != null)
          {
            // The shadow follows the current shape, so it is rebuilt on every run.
            Utility.DisposeImage(ref blurImg);
          }
          if (blurImg == null)
          {
            PointF[] points = new PointF[4];
            float max = BasicDistort.Max;
            // The shadow copies the corner-pin shape, scaled from Max space to the frame size.
            // Points are taken in the order 0, 1, 3, 2 so the polygon follows the outline instead
            // of crossing itself.
            points[0] = new PointF(d + pts[shapeIndex, 0].X*w/max, d + pts[shapeIndex, 0].Y*h/max);
            points[1] = new PointF(d + pts[shapeIndex, 1].X*w/max, d + pts[shapeIndex, 1].Y*h/max);
            points[2] = new PointF(d + pts[shapeIndex, 3].X*w/max, d + pts[shapeIndex, 3].Y*h/max);
            points[3] = new PointF(d + pts[shapeIndex, 2].X*w/max, d + pts[shapeIndex, 2].Y*h/max);
            Bitmap bm = MyImage.NewImage(polaroidImg, dw, dh);
            Graphics g = Graphics.FromImage(bm);
            shadowBrush.Color = Color.FromArgb(128, 0, 0, 0);
            g.FillPolygon(shadowBrush, points);
            g.Dispose();
            g = null;
            // A bent frame gets a shadow bent 1.5 times as much. Direction 1 is bent as 0, and 2
            // and 3 keep their own values.
            if (info.Bool5)
            {
              BendImage bendImage = new BendImage();
              bendImage.info.Int1 = 3*this.bendImage.info.Int1/2;
              if (this.bendImage.info.List1 == 0)
              {
                bendImage.info.List1 = 0;
              }
              else if (this.bendImage.info.List1 == 1)
              {
                bendImage.info.List1 = 0;
              }
              else if (this.bendImage.info.List1 == 2)
              {
                bendImage.info.List1 = 2;
              }
              else if (this.bendImage.info.List1 == 3)
              {
                bendImage.info.List1 = 3;
              }
              bendImage.Apply(ref bm);
            }
            Filter blur = new GaussianBlur(d);
            blurImg = blur.Apply(bm);
            Utility.DisposeImage(ref bm);
          }
        }
        else
        {
          // A bent frame's shadow is made shorter, h - d/2 tall on a canvas only h + 1.5d high.
          // Otherwise the cached shadow is reused while its size still matches.
          if (info.Bool5)
            dh = h + (3 * d) / 2;
          if (blurImg != null)
          {
            if (blurImg.Width != dw || blurImg.Height != dh)
            {
              Utility.DisposeImage(ref blurImg);
            }
          }
          if (blurImg == null)
          {
            Bitmap bm = MyImage.NewImage(polaroidImg, dw, dh);
            Graphics g = Graphics.FromImage(bm);
            if (info.Bool5)
              g.FillRectangle(shadowBrush, d, d, w, Math.Max(1, h - d / 2));
            else
              g.FillRectangle(shadowBrush, d, d, w, h);
            g.Dispose();
            g = null;
            Filter blur = new GaussianBlur(d);
            blurImg = blur.Apply(bm);
            Utility.DisposeImage(ref bm);
          }
        }
      }
      catch (Exception ex)
      {
        MyMsgBox.ErrorBoxDev(ex);
      }
    }
    //****************************
    // DrawPolaroidImg
    //****************************
    public void DrawPolaroidImg(Graphics g, Bitmap polaroidImg, PointF p, PointF c, float angle, int d, float di, Color color)
    {
      // Resets the transform and rotates about c when angle is nonzero, then draws the shadow, the
      // frame at p, and a layer record. The rotation stays on g for the caller's later drawing.
      try
      {
        Matrix matrix = new Matrix();
        g.ResetTransform();
        if (angle != 0)
        {
          matrix.RotateAt(angle, c);
          g.Transform = matrix;
        }
        if (info.Bool1)
        {
          // di is the offset of the fallback shadow rectangle, at least one pixel.
          int w = (int) Math.Max(1, di);
          if (blurImg == null)
          {
            SolidBrush sb = new SolidBrush(color);
            if (info.Bool5)
              g.FillRectangle(sb, p.X + w/2, p.Y + 4*w, polaroidImg.Width, polaroidImg.Height - 3 * w);
            else
              g.FillRectangle(sb, p.X + w, p.Y + w, polaroidImg.Width, polaroidImg.Height);
            sb.Dispose();
            sb = null;
          }
          else
          {
            // dd is the padding CreateBlurImg put around the shadow, so subtracting it lines the
            // shadow up with the frame. Bent shadows are lowered by an amount that depends on
            // direction and shape.
            int dd = Math.Max(d, 50);
            if (info.Bool5)
            {
              if (effectType == EffectType.Envelope ||
                effectType == EffectType.Polaroid3)
              {
                if (Direction == DirectionType.Up)
                {
                  if (blurImg.Height > blurImg.Width)
                  {
                    g.DrawImage(blurImg, p.X - dd, p.Y - dd/2 + d/2);
                  }
                  else
                  {
                    g.DrawImage(blurImg, p.X - dd, p.Y - dd/2 + d);
                  }
                }
                else if (Direction == DirectionType.Down)
                {
                  g.DrawImage(blurImg, p.X - dd, p.Y - dd + d);
                }
                else
                {
                  g.DrawImage(blurImg, p.X - dd, p.Y - dd + d/2);
                }
              }
              else
              {
                g.DrawImage(blurImg, p.X - dd, p.Y - dd/2 + d/2);
              }
            }
            else
            {
              // Unbent shadows are shifted down and right by di.
              g.DrawImage(blurImg, p.X - dd + w, p.Y - dd + w);
            }
          }
        }
        g.DrawImage(polaroidImg, p);
        // Layers are named in drawing order, Polaroid1, Polaroid2 and so on, and keep the frame's
        // position and rotation angle.
        layerInfo.Add(new LayerInfo(polaroidImg, "Polaroid" + (layerInfo.Count + 1), (int) p.X, (int) p.Y, angle, 100));
        matrix.Dispose();
        matrix = null;
      }
      catch (Exception ex)
      {
        MyMsgBox.ErrorBoxDev(ex);
      }
    }
    //********************
    // DrawText
    //********************
    private void DrawText(Graphics g, int index, PointF p, int w, int h, int d)
    {
      try
      {
        // A missing, null or empty caption draws nothing.
        if (text == null || index >= text.Length || text[index] == null || text[index].Length==0)
        {
          return;
        }

        FontStyle style = FontStyle.Regular;
        if (bold)
        {
          style = style | FontStyle.Bold;
        }
        if (italic)
        {
          style = style | FontStyle.Italic;
        }
        if (underline)
        {
          style = style | FontStyle.Underline;
        }

        //--------------
        // Font
        //--------------
        Font font;
        // Font size is 1.5d scaled by textSize, in pixels, with a minimum of 4. With d = 35,
        // textSize 0 gives 52.5 and textSize 11 gives 105.
        float size = d*3f/2f;
        size *= (1f + ((float) textSize)/11f);
        size = Math.Max(4, size);
        if (familyName.Length == 0)
        {
          font = Fonts.GetArialFont(size, style, GraphicsUnit.Pixel);
        }
        else
        {
          font = Fonts.GetFont(familyName, size, style, GraphicsUnit.Pixel, null);
        }
        SolidBrush sb = new SolidBrush(info.Color1);
        g.TextRenderingHint = TextRenderingHint.AntiAlias;
        format.LineAlignment = StringAlignment.Center;
        // The caption fills the bottom strip with a d inset on each side, centered vertically;
        // horizontal alignment is left at the format's default.
        g.DrawString(text[index], font, sb, new RectangleF(p.X + d, p.Y + h - timesD * d, w - 2 * d, timesD * d), format);
        sb.Dispose();
        sb = null;
      }
      catch (Exception ex)
      {
        MyMsgBox.ErrorBoxDev(ex);
      }
    }
    /// <summary>
    /// Makes shape i the mirror image of shape i - 1 across the vertical axis: x becomes M - x, and
    /// left and right corners swap so the corner order is kept. Shape 0's top-left (m/4, 0) becomes
    /// shape 1's top-right (3m/4, 0). i = 0 and out-of-range i are ignored.
    /// </summary>
    private void FlipH(int i)
    {
      try
      {
        if (i > 0 && i < pts.GetLength(0))
        {
          float M = BasicDistort.Max;
          int o = i - 1;
          pts[i, 0] = new PointF(M - pts[o, 1].X, pts[o, 1].Y);
          pts[i, 1] = new PointF(M - pts[o, 0].X, pts[o, 0].Y);
          pts[i, 2] = new PointF(M - pts[o, 3].X, pts[o, 3].Y);
          pts[i, 3] = new PointF(M - pts[o, 2].X, pts[o, 2].Y);
        }
      }
      catch (Exception ex)
      {
        MyMsgBox.ErrorBoxDev(ex);
      }
    }
    /// <summary>
    /// Appends count positions (1 to 5) to row i of pos starting at column j, and advances j past
    /// them. All share the second coordinate h, and count values outside 1 to 5 add nothing.
    /// </summary>
    private void AddRow(PointF[,] pos, int i, ref int j, int count, float h)
    {
      float xCenter = 0.166f;
      float xx = 0.2f;
      float x0 = 0.25f;
      float x1 = .33f;
      float x2 = 0.4f;
      float x3 = 0.5f;
      float x4 = 0.6f;
      float x5 = 0.66f;
      float x6 = .75f;
      float x7 = .8f;
      float xLast = .833f;
      if (count >= 1 && count <= 5)
      {
        if (count == 1)
        {
          pos[i, j++] = new PointF(x3, h);
        }
        else if (count == 2)
        {
          // Two positions are placed either way round with equal odds.
          if (Utility.Rand(rand, 2) == 0)
          {
            pos[i, j++] = new PointF(x1, h);
            pos[i, j++] = new PointF(x5, h);
          }
          else
          {
            pos[i, j++] = new PointF(x5, h);
            pos[i, j++] = new PointF(x1, h);
          }
        }
        else if (count == 3)
        {
          // a runs from 0 to 11. The first two orders each have a 2 in 12 chance, the next two 1
          // in 12, and the last order takes the remaining half.
          int a = Utility.Rand(rand, 12);
          if (a == 0 || a == 1)
          {
            pos[i, j++] = new PointF(x0, h);
            pos[i, j++] = new PointF(x3, h);
            pos[i, j++] = new PointF(x6, h);
          }
          else if (a == 2 || a == 3)
          {
            pos[i, j++] = new PointF(x6, h);
            pos[i, j++] = new PointF(x3, h);
            pos[i, j++] = new PointF(x0, h);
          }
          else if (a == 4)
          {
            pos[i, j++] = new PointF(x3, h);
            pos[i, j++] = new PointF(x0, h);
            pos[i, j++] = new PointF(x6, h);
          }
          else if (a == 5)
          {
            pos[i, j++] = new PointF(x3, h);
            pos[i, j++] = new PointF(x6, h);
            pos[i, j++] = new PointF(x0, h);
          }
          else
          {
            pos[i, j++] = new PointF(x0, h);
            pos[i, j++] = new PointF(x6, h);
            pos[i, j++] = new PointF(x3, h);
          }
        }
        else if (count == 4)
        {
          // The outer positions come first, and the inner pair is placed in a random order.
          pos[i, j++] = new PointF(xx, h);
          pos[i, j++] = new PointF(x7, h);
          if (Utility.Rand(rand, 2) == 0)
          {
            pos[i, j++] = new PointF(x2, h);
            pos[i, j++] = new PointF(x4, h);
          }
          else
          {
            // inversion
            pos[i, j++] = new PointF(x4, h);
            pos[i, j++] = new PointF(x2, h);
          }
        }
        else if (count == 5)
        {
          pos[i, j++] = new PointF(xCenter, h);
          pos[i, j++] = new PointF(xLast, h);
          // The chained checks give each of the five orders of the middle three a 1 in 5 chance:
          // 1/5, then 4/5 × 1/4, and so on.
          if (Utility.Rand(rand, 5) == 0)
          {
            pos[i, j++] = new PointF(x3, h);
            pos[i, j++] = new PointF(x1, h);
            pos[i, j++] = new PointF(x5, h);
          }
          else if (Utility.Rand(rand, 4) == 0)
          {
            pos[i, j++] = new PointF(x3, h);
            pos[i, j++] = new PointF(x5, h);
            pos[i, j++] = new PointF(x1, h);
          }
          else if (Utility.Rand(rand, 3) == 0)
          {
            pos[i, j++] = new PointF(x1, h);
            pos[i, j++] = new PointF(x3, h);
            pos[i, j++] = new PointF(x5, h);
          }
          else if (Utility.Rand(rand, 2) == 0)
          {
            pos[i, j++] = new PointF(x5, h);
            pos[i, j++] = new PointF(x3, h);
            pos[i, j++] = new PointF(x1, h);
          }
          else
          {
            pos[i, j++] = new PointF(x1, h);
            pos[i, j++] = new PointF(x5, h);
            pos[i, j++] = new PointF(x3, h);
          }
        }
      }
    }
  }
}
