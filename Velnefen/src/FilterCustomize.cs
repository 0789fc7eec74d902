/*
 * Two image filters built on Filter. Correlation runs a square, odd-sized integer kernel over
 * every pixel of a 32-bit ARGB copy of the image, optionally on a greyscale version, with a flag
 * per colour channel, and it stores the kernel and flags as separated text. SobelY is Correlation
 * preloaded with a fixed kernel. Gradient builds a System.Drawing brush (linear, bilinear, radial
 * or square) from info's colours, angle and style. It then either paints that brush over a copy of
 * the image or, for other effect types, turns it into grey levels that cap the copy's alpha. Both
 * filters pass the original and the result to ApplyBrush.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
namespace RenleZa
{
  public class Correlation : Filter
  {
    /// <summary>
    /// Indexed [row, column]; Apply uses size rather than this array's own length to decide how far
    /// to loop.
    /// </summary>
    public int[,] kernel;
    /// <summary>
    /// Side length of kernel as accepted by the Kernel setter; Apply derives its half-width from
    /// it.
    /// </summary>
    protected int size;
    #region Variablen
    private bool mgrayscale;
    public bool Grayscale { get { return mgrayscale; } set { mgrayscale = value; } }
    private bool mr;
    public bool R { get { return mr; } set { mr = value; } }
    private bool mg;
    public bool G { get { return mg; } set { mg = value; } }
    private bool mb;
    public bool B { get { return mb; } set { mb = value; } }
    public int[,] Kernel
    {
      set
      {
        int n = value.GetLength(0);
        // Rejects non-square, even or out-of-range (3..25) arrays silently, so a bad assignment
        // leaves the previous kernel and size in place.
        if (n != value.GetLength(1) || n < 3 || n > 25 || ((n / 2) * 2) == n) return;
        if (kernel != null) kernel = null;
        kernel = value;
        size = n;
      }
    }
    #endregion
    /// <summary>
    /// A 5x5 kernel with only the centre set to 1 copies each pixel unchanged, and all three
    /// channels start enabled.
    /// </summary>
    public override void Init()             // Standardwerte
    {
      int[,] kernel = new int[5, 5];
      kernel[2, 2] = 1;
      Kernel = kernel;
      Grayscale = false;
      R = true;
      G = true;
      B = true;
    }
    public override IFilter Clone()
    {
      // Copies by round-tripping through the text form, so the clone gets its own kernel array.
      Correlation f = new Correlation(effectType);
      string s = Save();
      f.Open(s);
      return f;
    }
    public override void Open(string file)
    {
      string[] str = filterIO.Split(file);
      // The text holds n*n kernel entries followed by four flags, so n is recovered from the count
      // minus 4; for example, 29 entries give n = 5.
      int n = (int)Math.Sqrt(str.Length - 4);
      // Uses the same odd 3..25 rule as the Kernel setter, but throws instead of ignoring;
      // int.Parse and bool.Parse also throw on malformed entries.
      if (n < 3 || n > 25 || ((n / 2) * 2) == n) throw new ArgumentException();
      if (kernel != null) kernel = null;
      kernel = new int[n, n];
      int i = 0;
      for (int y = 0; y < n; y++)
      {
        for (int x = 0; x < n; x++)
          kernel[y, x] = int.Parse(str[i++]);
      }
      Grayscale = bool.Parse(str[i++]);
      R = bool.Parse(str[i++]);
      G = bool.Parse(str[i++]);
      B = bool.Parse(str[i++]);
    }
    public override string Save()
    {
      string res = "";
      if (kernel != null)
      {
        for (int y = 0; y < kernel.GetLength(0); y++)
        {
          for (int x = 0; x < kernel.GetLength(1); x++)
            res += filterIO.SaveInt1(kernel[y, x]) + filterIO.SEPERATOR;
        }
      }
      res += filterIO.SaveBool4(Grayscale, R, G, B);
      return res;
    }
    public override int GetParamCount() { return 20; }
    /// <summary>
    /// Every parameter index gives a new random kernel; the index itself is not used.
    /// </summary>
    public override void SetParam(int index) { RandomKernel(); }
    protected Correlation() { Init(); }
    public Correlation(EffectType effectType) { Init(); this.effectType = effectType; }
    public Correlation(EffectType effectType, int[,] kernel) { Init(); this.effectType = effectType; Kernel = kernel; }
    public void RandomKernel()
    {
      int sum = 0;
      for (int y = 0; y < kernel.GetLength(0); y++)
      {
        for (int x = 0; x < kernel.GetLength(1); x++)
        {
          if (sum > 200) kernel[y, x] = -100 + rand.Next(101);
          else if (sum < 0 && y == kernel.GetLength(0) - 1 && x == kernel.GetLength(1) - 1) kernel[y, x] = Math.Min(100, -sum);
          else if (sum < -100) kernel[y, x] = rand.Next(101);
          else kernel[y, x] = -100 + rand.Next(201);
          sum += kernel[y, x];
        }
      }
    }
    public unsafe override Bitmap Apply(Bitmap srcImg)
    {
      // With no channel enabled and no greyscale, the result is a plain copy.
      if (!mgrayscale && !mr && !mg && !mb) return MyImage.Clone(srcImg);
      int width = srcImg.Width;
      int height = srcImg.Height;
      Bitmap srcImage = srcImg;
      // Greyscale mode convolves a greyscale version of the image and writes all three channels
      // regardless of R, G and B.
      if (mgrayscale)
      {
        Grayscale g = new Grayscale();
        srcImage = g.Apply(srcImg);
      }
      // The output is a clone of the original, so alpha and any disabled channels start from the
      // source.
      Bitmap tempImg = (Bitmap)srcImg.Clone();
      BitmapData bmdSrc = tempImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
      BitmapData bmdSrcImage = srcImage.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
      int scanline = bmdSrcImage.Stride;
      // Padding bytes at the end of each row; both pointers skip it because both images are 32-bit
      // and the same width.
      int whole = scanline - width * 4;
      int i, j, k, filterOffset, calcOffset, sumR, sumG, sumB, sumK;
      int halfsize = size / 2;
      byte* pSrcImage = (byte*)bmdSrcImage.Scan0.ToPointer();
      byte* pSrc = (byte*)bmdSrc.Scan0.ToPointer();
      for (int y = 0; y < height; y++)
      {
        int x = 0;
        while (x < width)
        {
          sumR = sumG = sumB = sumK = 0;
          for (i = 0; i < size; i++)
          {
            int temp2 = i - halfsize;
            filterOffset = y + temp2;
            // Taps above the top edge are skipped and the loop stops below the bottom, so border
            // pixels use only the in-bounds part of the kernel.
            if (filterOffset < 0) continue;
            if (filterOffset > height - 1) break;
            for (j = 0; j < size; j++)
            {
              int temp3 = j - halfsize;
              filterOffset = x + temp3;
              if (filterOffset < 0) continue;
              if (filterOffset > width - 1) break;
              int num = kernel[i, j];
              // The address is relative to the current pixel: temp2 rows up or down and temp3
              // pixels left or right.
              byte* p = &pSrcImage[temp2 * scanline + temp3 * 4];

              sumK += num;
              sumR += num * p[2];
              sumG += num * p[1];
              sumB += num * p[0];
            }
          }
          // Divides by the absolute sum of the weights actually used. For example, a 3x3 all-ones
          // kernel divides by 9 inside the image but by 4 at a corner. Sums of 0 or ±1, such as
          // SobelY, leave the weighted sums undivided.
          if (sumK < 0) sumK = -sumK;
          if (sumK > 1)
          {
            {
              sumR /= sumK;
              sumG /= sumK;
              sumB /= sumK;
            }
          }
          {
            byte* p = pSrc + 2;
            *p = !R && !mgrayscale ? pSrcImage[2] : (sumR > 255 ? (byte)255 : (sumR < 0 ? (byte)0 : (byte)sumR));
            p = pSrc + 1;
            *p = !G && !mgrayscale ? pSrcImage[1] : (sumG > 255 ? (byte)255 : (sumG < 0 ? (byte)0 : (byte)sumG));
            p = pSrc;
            *p = !B && !mgrayscale ? pSrcImage[0] : (sumB > 255 ? (byte)255 : (sumB < 0 ? (byte)0 : (byte)sumB));
            x++;
            pSrcImage += 4;
            pSrc += 4;
          }
        }
        pSrcImage += whole;
        pSrc += whole;
      }
      tempImg.UnlockBits(bmdSrc);
      srcImage.UnlockBits(bmdSrcImage);
      // The greyscale intermediate belongs to this method, so it is disposed; the caller's srcImg
      // is not.
      if (mgrayscale) Util.DisposeImage(ref srcImage);
      return ApplyBrush(srcImg, tempImg);
    }
  }
  public class SobelY : Correlation
  {
    /// <summary>
    /// Weights the row above positively and the row below negatively. The sum is 0, so responses
    /// are not normalised, and negative responses clamp to 0.
    /// </summary>
    public SobelY() : base(EffectType.Sobel, new int[,] { { 1, 2, 1 }, { 0, 0, 0 }, { -1, -2, -1 } }) { }
  }
  public class Gradient : Filter
  {
    #region Variablen
    public override void Init()             // Standardwerte
    {
      // The Gradient effect gets two user colours. Other effects get white and black plus two
      // 0..100 percentages (left 100, right 0) from which Apply rebuilds the colours. The style
      // list is ordered linear, bilinear, radial, square, which matches List1 values 0..3 in
      // GetGradientBrush.
      if (effectType == EffectType.Gradient) info = new FilterInfo(effectType, false, false, new IntParameter(LanguageItem.DESC_GradientAngle, 0, 0, 360, LanguageItem.Angle, ""), null, null, null, null, null, null, null, null, null, null, new ColorParameter(LanguageItem.DESC_GradientColors2, Color.FromArgb(0, 128, 255), LanguageItem.Left), new ColorParameter(LanguageItem.DESC_GradientColors2, Color.FromArgb(128, 0, 128), LanguageItem.Right), null, null, null, null, new ListParameter(LanguageItem.Style, 0, LanguageItem.Null, "", new LanguageItem[] { LanguageItem.GradientLinear, LanguageItem.GradientBilinear, LanguageItem.GradientRadial, LanguageItem.GradientSquare }), null, null);
      else info = new FilterInfo(effectType, false, false, new IntParameter(LanguageItem.DESC_GradientAngle, 0, 0, 360, LanguageItem.Angle, ""), null, null, null, null, null, null, null, null, null, null, new ColorParameter(LanguageItem.Null, Color.White, LanguageItem.Color, true), new ColorParameter(LanguageItem.Null, Color.Black, LanguageItem.Color, true), null, null, null, null, new ListParameter(LanguageItem.Style, 0, LanguageItem.Null, "", new LanguageItem[] { LanguageItem.GradientLinear, LanguageItem.GradientBilinear, LanguageItem.GradientRadial, LanguageItem.GradientSquare }), new ListParameter(LanguageItem.DESC_GradientColors3, 100, 0, 100, LanguageItem.Left, ""), new ListParameter(LanguageItem.DESC_GradientColors3, 0, 0, 100, LanguageItem.Right, ""));
      if (effectType == EffectType.Veertikal2) info.Int1 = 90;
    }
    public override void RandomValues()
    {
      info.RandomValues(rand);
      // Each coin flip independently resets the angle to 0, sets which end is light and which is
      // dark, or resets the style to linear.
      if (rand.Next(2) == 0) info.Int1 = 0;
      if (rand.Next(2) == 0)
      {
        info.Color1 = ColorSpace.PMS.GetLightColor(rand);
        info.Color2 = ColorSpace.PMS.GetDarkColor(rand);
      }
      else
      {
        info.Color1 = ColorSpace.PMS.GetDarkColor(rand);
        info.Color2 = ColorSpace.PMS.GetLightColor(rand);
      }
      if (rand.Next(2) == 0) info.List1 = 0;
    }
    public override IFilter Clone() { return info.Clone(new Gradient(effectType)); }
    public override int GetParamCount() { return 4 * 15; }
    /// <summary>
    /// Maps 60 indices onto the four styles in blocks of 15; for example, index 37 gives 37 / 15 =
    /// 2, the radial style.
    /// </summary>
    public override void SetParam(int index) { RandomValues(); info.List1 = index / 15; }
    public override string GetParamName(int language, int index) { return info.listPar[0].Text(language, index / 15); }
    #endregion
    public Gradient(EffectType effectType) { this.effectType = effectType; Init(); }
    public Brush GetGradientBrush(RectangleF rect)
    {
      // Bilinear runs Color1 to Color2 at the middle and back to Color1, along angle Int1.
      if (info.List1 == 1)            // bilinear
      {
        System.Drawing.Drawing2D.LinearGradientBrush brush = new System.Drawing.Drawing2D.LinearGradientBrush(rect, info.Color1, info.Color2, info.Int1);
        Color[] colors = new Color[3];
        colors[0] = info.Color1;
        colors[1] = info.Color2;
        colors[2] = info.Color1;
        float[] positions = new float[3];
        positions[0] = 0;
        positions[1] = 0.5f;
        positions[2] = 1;
        System.Drawing.Drawing2D.ColorBlend cb = new System.Drawing.Drawing2D.ColorBlend(3);
        cb.Colors = colors;
        cb.Positions = positions;
        brush.InterpolationColors = cb;
        return brush;
      }
      else if (info.List1 == 2 || info.List1 == 3)            // Rahmenfarben
      {
        System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();
        if (info.List1 == 2) path.AddEllipse(GetCircleRect(rect));
        else path.AddRectangle(rect);
        System.Drawing.Drawing2D.PathGradientBrush pBrush = new System.Drawing.Drawing2D.PathGradientBrush(path);
        pBrush.CenterPoint = MyMath.Center(rect);
        pBrush.CenterColor = info.Color2;
        Color[] colors = new Color[1];
        colors[0] = info.Color1;
        pBrush.SurroundColors = colors;
        return pBrush;
      }
      else return new System.Drawing.Drawing2D.LinearGradientBrush(rect, info.Color1, info.Color2, info.Int1);       // lineare
    }
    public void Draw(Graphics g, RectangleF layoutRectangle) { Draw(g, layoutRectangle, null, 0); }
    public override void Draw(Graphics g, RectangleF layoutRectangle, System.Drawing.Drawing2D.GraphicsPath layoutGraphicsPath, float rotationAngle)
    {
      Brush brush = GetGradientBrush(layoutRectangle);
      g.FillRectangle(brush, layoutRectangle);
      // The brush is created for this single fill only, so it is disposed here.
      brush.Dispose();
      brush = null;
    }
    public unsafe override Bitmap Apply(Bitmap srcImg)
    {
      int width = srcImg.Width;
      int height = srcImg.Height;
      Bitmap sImg = null;
      try
      {
        if (effectType == EffectType.Gradient)
        {
          sImg = (Bitmap)srcImg.Clone();
          Rectangle rect = new Rectangle(0, 0, width, height);
          Graphics g = Graphics.FromImage(sImg);
          Brush brush = GetGradientBrush(rect);
          g.FillRectangle(brush, rect);
          brush.Dispose();
          brush = null;
          g.Dispose();
          g = null;
        }
        else
        {
          // Maps the percentages to grey levels; for example, List2 = 100 gives 255 and List3 = 50
          // gives 127. This overwrites the stored colours.
          int left = 255 * info.List2 / 100;
          int right = 255 * info.List3 / 100;
          info.Color2 = Color.FromArgb(right, right, right);
          info.Color1 = Color.FromArgb(left, left, left);
          Bitmap sImg2 = (Bitmap)srcImg.Clone();
          Rectangle rect = new Rectangle(0, 0, width, height);
          Graphics g = Graphics.FromImage(sImg2);
          Brush brush = GetGradientBrush(rect);
          g.FillRectangle(brush, rect);
          brush.Dispose();
          brush = null;
          g.Dispose();
          g = null;
          // In selection mode, the grey gradient itself is the result.
          if (isSelection) return sImg2;
          sImg = (Bitmap)srcImg.Clone();
          System.Drawing.Imaging.BitmapData bmdSrc = sImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
          System.Drawing.Imaging.BitmapData bmdSrcImage = sImg2.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
          int whole = bmdSrcImage.Stride - width * 4;
          byte* pSrcImage = (byte*)bmdSrcImage.Scan0.ToPointer();
          byte* pSrc = (byte*)bmdSrc.Scan0.ToPointer();
          for (int y = 0; y < height; y++)
          {
            for (int x = 0; x < width; x++)
            {
              *(pSrc + 3) = (byte)Math.Min(*(pSrc + 3), (*(pSrcImage + 2) + *(pSrcImage + 1) + *pSrcImage) / 3);
              pSrcImage += 4;
              pSrc += 4;
            }
            pSrcImage += whole;
            pSrc += whole;
          }
          sImg.UnlockBits(bmdSrc);
          sImg2.UnlockBits(bmdSrcImage);
          Util.DisposeImage(ref sImg2);
        }
      }
      catch (Exception ex) { MyMessageBox.ErrorBoxDev(ex); }
      return ApplyBrush(srcImg, sImg);
    }

    /// <summary>
    /// Returns a square of side w centred on rect, where w comes from MyMath.Pythagoras of the
    /// width and height. For example, a 30x40 rect at the origin with w = 50 gives (-10, -5, 50,
    /// 50).
    /// </summary>
    public static RectangleF GetCircleRect(RectangleF rect)
    {
      float width = (float)MyMath.Pythagoras(rect.Width, rect.Height);
      return new RectangleF(rect.X + rect.Width / 2 - width / 2, rect.Y + rect.Height / 2 - width / 2, width, width);
    }
  }
}
