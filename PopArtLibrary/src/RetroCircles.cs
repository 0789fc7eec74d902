/*
 * Paints a grid of square cells in two colours, each holding a circle, and passes the result with
 * the source to ApplyBrush. Int1 sets the number of cells across, List1 the style, and Bool2
 * whether the canvas is trimmed to whole cells. Apply draws square backgrounds first without
 * antialiasing, then antialiased circles on top.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

using ColorSpace;
using RenleZa;

namespace PopArtLibrary
{
  public class RetroCircles: Filter
  {
    public override void Init()
    {
      effectType = EffectType.RetroCircles;
      // List1 styles run 0 to 3, and the first bool slot is left empty, so the smoothing switch is
      // Bool2.
      info.Initialize(effectType, false, true, true,
        new IntParameter[] { new IntParameter(LanguageItem.Amount, 10, 1, 100, LanguageItem.AmountDescr) },
        new BoolParameter[] { null, new BoolParameter(LanguageItem.UseSmoothers, true, LanguageItem.UseSmoothersDescr) },
        new ColorParameter[]
        {
          new ColorParameter(Color.FromArgb(183, 216, 75), LanguageItem.ForegroundColor),
          new ColorParameter(Color.FromArgb(32, 32, 32), LanguageItem.SecondColor)
        },
        new ListParameter[] { new ListParameter(LanguageItem.Style, 0, 0, 3, LanguageItem.StyleDescr) }
        );
    }
    public override void RandomValues()
    {
      info.RandomValues(rand);
      // Cell count and trimming are overridden after the generic randomisation; trimming is on
      // when the draw exceeds 25.
      info.Int1 = Utility.Rand(rand, 2, 11);
      info.Bool2 = Utility.Rand(rand, 100) > 25;
      RandomColors();
    }
    public override IFilter Clone()
    {
      return Clone(new RetroCircles());
    }
    public override int GetParamCount()
    {
      return 24;
    }
    public override int GetParamMainIndex()
    {
      return 4;
    }
    public override void SetParam(int index)
    {
      // The 24 presets give 1 to 24 cells across.
      info.Int1=1+index;
      info.Bool2 = true;
      RandomColors();
    }
    

    public RetroCircles()
    {
      Init();
    }
    
    public override void RandomColors()
    {
        // One dark and one light colour, in either order.
        if(Utility.Rand(rand,100)>50)
        {
          info.Color1=PMS.GetDarkColor(rand);
          info.Color2=PMS.GetLightColor(rand);
        }
        else
        {
          info.Color1=PMS.GetLightColor(rand);
          info.Color2=PMS.GetDarkColor(rand);
        }
    }
    public override Bitmap Apply(Bitmap srcImg)
    {
			int w = srcImg.Width;
      int h = srcImg.Height;
      int a = info.Int1;
      
      // b is the cell size, c half a cell and d the rows that fit. For example, w=500, h=320 and
      // a=7 give b=71, c=35 and d=4; trimming then yields a 497×284 canvas.
      int b = Math.Max(1,w/a);
      int c = Math.Max(1,b/2);
      int d = Math.Max(1,h/b);
      Bitmap Img;
      if (info.Bool2)
      {
        Img = MyImage.NewImage(srcImg, a * b, d * b, info.Color1);
      }
      else
			  Img=MyImage.NewImage(srcImg,info.Color1);
			Graphics g=Graphics.FromImage(Img);
      g.SmoothingMode = SmoothingMode.None;
      SolidBrush brush1 = new SolidBrush(info.Color1);
      SolidBrush brush2 = new SolidBrush(info.Color2);
      // Loops run to the source size, so on a trimmed canvas cells past the edge are clipped.
      for (int i = 0; (i * b) < w; i++)
      {
				for (int j = 0; (j * b) < h; j++)
				{
          // Style 0 alternates whole rows; the other styles use a checkerboard.
          if ((info.List1==0 && j % 2 == 0) || (info.List1!=0 && (i+j) % 2 == 0))
          {
            // "On" cells turn Color2. Styles 0 and 3 paint their left half Color1, and style 2
            // paints the top-left and bottom-right quarters; the +1 covers the pixel lost when b
            // is odd.
            g.FillRectangle(brush2, i * b, j * b, b, b);
		        if(info.List1==0 || info.List1==3) g.FillRectangle(brush1, i * b, j * b, c, b);
            else if(info.List1==2)
            {
              g.FillRectangle(brush1, i * b, j * b, c, c);
              g.FillRectangle(brush1, i * b+c, j * b+c, c+1, c+1);
            }
		      }
          else
          {
            // "Off" cells keep the Color1 canvas and get the same halves or quarters in Color2,
            // mirroring the on cells.
            if(info.List1==0 || info.List1==3) g.FillRectangle(brush2, i * b, j * b, c, b);
            else if(info.List1==2)
            {
              g.FillRectangle(brush2, i * b, j * b, c, c);
              g.FillRectangle(brush2, i * b+c, j * b+c, c+1, c+1);
            }
          }
        }
      }
			g.SmoothingMode=SmoothingMode.AntiAlias;
			for (int i = 0; (i * b) < w; i++)
			{
				for (int j= 0; (j * b) < h; j++)
				{
					if (((info.List1==0 && j % 2 == 0) || (info.List1!=0 && (i+j) % 2 == 0)))
					{
						// Each circle takes the colour opposite its square.
						g.FillEllipse(brush1, i * b, j * b, b, b);
						if(info.List1==0)
						{
							// In style 0 a clip restricted to the left half repaints that half of
							// the circle in the other colour, giving split circles.
							g.Clip=new Region(new Rectangle(i * b, j * b, c, b));
							g.FillEllipse(brush2,i * b, j * b, b, b);
							g.ResetClip();
						}
					}
					else
					{
						g.FillEllipse(brush2, i * b, j * b, b, b);
						if(info.List1==0)
						{
							g.Clip=new Region(new Rectangle(i * b, j * b, c, b));
							g.FillEllipse(brush1, i * b, j * b, b, b);
							g.ResetClip();
						}
				  }
        }
      }
      brush1.Dispose(); brush1 = null;
      brush2.Dispose(); brush2 = null;
			g.Dispose(); g = null;
			return ApplyBrush(srcImg, Img);
    }
  }
}
