/*
 * Draws a line screen over a copy of the source and passes both to ApplyBrush. Init registers only
 * the parameters each kind uses, leaving null slots, and RandomValues and SetParam test those
 * slots before writing. Draw spaces lines by line width plus distance and draws one of four
 * patterns: rotated wavy curves, concentric circles or ellipses, nested rectangles, or straight
 * lines with optional crossing lines. Rotated patterns are laid out in a square as wide as the
 * area's diagonal and centred on it, so the corners stay covered at any angle.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

using ColorSpace;
using RenleZa;

namespace PopArtLibrary
{
	/// <summary>
	/// Line screens chosen by effectType: contour waves, concentric circles or ellipses, nested
	/// rectangles, or straight lines at an angle with optional cross lines. The kinds the filter
	/// collection and Engraved build join those four: RenderWave, Waves and DiagonalZigZag draw as
	/// ContourLine, LineLoop and ChromeSpheres as RenderWave3, RenderWaves as RenderWave09,
	/// RenderLines and Lines as RenderWave4.
	/// </summary>
	public class RenderWaves : Filter
	{
		public override void Init()
		{
        // Slot positions match intPar and boolPar: Int1 width, Int2 distance, Int3 angle, Int4 and
        // Int5 for wave kinds only, Bool1, and Bool2 as double or cross lines. Color1 is the line
        // colour and Color2 the background.
        info.Initialize(effectType, true, false,true,
        new IntParameter(LanguageItem.LineWidth,3,1,100,LanguageItem.LineWidthDescr,"px"),
        new IntParameter(LanguageItem.Distance,9,0,1000,LanguageItem.DistanceDescr,"px"),
				(effectType==EffectType.RenderWave3 || effectType == EffectType.RenderWave09 || effectType == EffectType.LineLoop || effectType == EffectType.ChromeSpheres || effectType == EffectType.RenderWaves) ? null : new IntParameter(LanguageItem.Angle,0,0,180,LanguageItem.AngleDescr),
				(effectType == EffectType.ContourLine || effectType == EffectType.RenderWave || effectType == EffectType.Waves || effectType == EffectType.DiagonalZigZag)?(new IntParameter(LanguageItem.AngleOffset,100,1,1000,LanguageItem.AngleOffsetDescr)):null,
        (effectType == EffectType.ContourLine || effectType == EffectType.RenderWave || effectType == EffectType.Waves || effectType == EffectType.DiagonalZigZag) ? (new IntParameter(LanguageItem.Wavelength, 20, 1, 1000, LanguageItem.WavelengthDescr)) : null,
				null,
				new BoolParameter(LanguageItem.EraseBackground,false,LanguageItem.EraseBackgroundDescr),
				(effectType==EffectType.RenderWave3 || effectType == EffectType.LineLoop || effectType == EffectType.ChromeSpheres) ? new BoolParameter(LanguageItem.DoubleLines,false,LanguageItem.DoubleLinesDescr) : ((effectType==EffectType.RenderWave4 || effectType == EffectType.RenderLines || effectType == EffectType.Lines) ? new BoolParameter(LanguageItem.CrossLines,false,LanguageItem.CrossLinesDescr) : null),
        null,
        null,
        null,
        null,
				new ColorParameter(LanguageItem.LineColor,Color.FromArgb(8,8,8),LanguageItem.LineColorDescr),
				new ColorParameter(LanguageItem.BackgroundColor,Color.White,LanguageItem.BackgroundColorDescr),
        null,
        null,
        null,
        null,
        null,
        null,
        null);
		}
		
    

		public override void RandomValues()
		{
			// Distance is drawn as a multiple of the line width. The angle is either a multiple of
			// 45 or any value, and each bool turns on only when its draw exceeds 75.
			info.Int1=Utility.Rand(rand,1,5);
			info.Int2=info.Int1*Utility.Rand(rand,1,8);
      if (info.intPar[2] != null) info.Int3 = Utility.Rand(rand, 100) > 50 ? 45 * Utility.Rand(rand, 5) : Utility.Rand(rand, 180);
			if(info.intPar[3]!=null)info.Int4=Utility.Rand(rand,20,81);
      if (info.intPar[4] != null) info.Int5 = Utility.Rand(rand, 40);
      if (info.boolPar[0] != null) info.Bool1 = Utility.Rand(rand, 100) > 75;
      if (info.boolPar[1] != null) info.Bool2 = Utility.Rand(rand, 100) > 75;
			info.Color1=PMS.GetDarkColor(rand);
      info.Color2 = PMS.RandomColor(rand,false);
		}
    
		public override IFilter Clone()
		{
      return Clone(new RenderWaves(effectType));
		}
    public override int GetParamCount()
    {
      return 40;
    }
    public override int GetParamMainIndex()
    {
      return 0;
    }
    public override void SetParam(int index)
    {
      // Indexes repeat every 20 with distance 6 to 25 and angle 9 times the remainder; index 27
      // gives Int2 13 and Int3 63. Indexes from 20 upward turn on Bool2 if the kind has it,
      // otherwise Bool1.
      info.Int1 = 2;
      info.Int2 = 6+index%20;
      if (info.intPar[2] != null) info.Int3 = 9 * (index % 20);

      if (info.intPar[3] != null) info.Int4 = 50;
      if (info.intPar[4] != null) info.Int5 = info.Int4 / 5;
      if (info.boolPar[1] == null) info.Bool1 = index >=20;
      else info.Bool1 = false;
      if (info.boolPar[1] != null) info.Bool2 = index >=20;
			info.Color1=PMS.GetDarkColor(rand);
      info.Color2 = PMS.RandomColor(rand,false);
    }

    public override string GetParamName(int language, int index)
    {
      // The name reports whichever bool SetParam toggles for this kind.
      if (info.boolPar[1]==null)
      {
        return info.boolPar[0].GetName(language)+" = "+(index >=20 ? "1" : "0");
      }
      else
      {
        return info.boolPar[1].GetName(language) + " = " + (index >=20 ? "1" : "0");
      }
    }
    
		#region Apply
	  public RenderWaves(EffectType effectType)
		{
      this.effectType=effectType;
			Init();
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
			Bitmap Img = (Bitmap)srcImg.Clone();
			Graphics g = Graphics.FromImage(Img);
			Draw(g,new RectangleF(0,0,Img.Width,Img.Height), null, 0);
			g.Dispose(); g = null;
			return ApplyBrush(srcImg, Img);
		}
    public override void Draw(Graphics g, RectangleF layoutRectangle, GraphicsPath layoutGraphicsPath, float rotationAngle)
    {
      float Width = layoutRectangle.Width;
      float Height = layoutRectangle.Height;
      
      // When Bool1 is false the area is cleared to Color2; when true, lines go over the existing
      // image.
      if(!info.Bool1) g.Clear(info.Color2);
		  g.SmoothingMode = SmoothingMode.AntiAlias;
      Matrix m = new Matrix();
      Pen pen=new Pen(info.Color1,info.Int1);
      float diagonal = MyMath.Pythagoras(Width, Height);
      // Line centres sit one line width plus one distance apart. The defaults 3 and 9 give 12 px.
      int WaveLength = info.Int1 + info.Int2;
      if(effectType==EffectType.ContourLine || effectType == EffectType.RenderWave || effectType == EffectType.Waves || effectType == EffectType.DiagonalZigZag)
      {
        int c = info.Int5;
        // Extra lines cover the amplitude above and below. y1 starts at -c so the first crest
        // still reaches the top.
        int j = (int)((diagonal + 2 * c) / WaveLength + 1);
        m.RotateAt(info.Int3,new PointF(Width/2,Height/2));
        m.Translate((Width - diagonal) / 2, (Height - diagonal) / 2);
        g.Transform = m;
        for (int i = 0; i < j; i++)
        {
          try
          {
            float y1 = i * WaveLength - c;
            // Points lie Int4 apart along the diagonal, alternately c above and below the line,
            // and DrawCurve smooths them into a wave; a 500 px diagonal with Int4 50 gives 11
            // points. An exception on one line skips only that line.
            PointF[] list = new PointF[Math.Max(2, (int)(diagonal / info.Int4 + 1))];
            for (int k = 0; k < list.Length; k++)
            {
              list[k] = new PointF(k * diagonal / (list.Length - 1), y1 + ((k % 2 == 0) ? c : -c));
            }
            g.DrawCurve(pen, list);
          }
          catch { }
        }
      }
      else if(effectType==EffectType.RenderWave3 || effectType == EffectType.LineLoop || effectType == EffectType.ChromeSpheres)
      {
        // Bool2 draws ellipses sized to the diagonal plus the area's width and height, all centred
        // on the area. Each ring shrinks by two spacings until a side would be no more than twice
        // the pen width.
        if (info.Bool2)
        {
          int n = (int)((diagonal + Math.Max(Width, Height)) / WaveLength / 2) + 1;
          for (int i = 0; i < n; i++)
          {
            float x = -diagonal / 2 + i * WaveLength, y = -diagonal / 2 + i * WaveLength,
              aw = diagonal + Width - 2 * i * WaveLength, ah = diagonal + Height - 2 * i * WaveLength;
            if (aw <= 2 * pen.Width || ah <= 2 * pen.Width) break;
            g.DrawEllipse(pen, x, y, aw, ah);
          }
        }
        else
        {
          // Circles start at the diagonal as diameter, centred on the area, and shrink by two
          // spacings per ring.
          int n = (int)(diagonal / WaveLength / 2 + 1);
          float x = (Width - diagonal) / 2;
          float y = (Height - diagonal) / 2;
          for (int i = 0; i < n; i++)
          {
            float ad = diagonal - 2 * i * WaveLength;
            g.DrawEllipse(pen, x + i * WaveLength, y + i * WaveLength, ad, ad);
          }
        }
      }
      else if (effectType == EffectType.RenderWave09 || effectType == EffectType.RenderWaves)
      {
        // An inset pen keeps each stroke inside its rectangle, and the rectangles step inward by
        // one spacing until one side reaches twice the pen width.
        pen.Alignment = PenAlignment.Inset;
        g.SmoothingMode = SmoothingMode.None;
        int n = (int)(Math.Max(Width, Height) / WaveLength / 2) + 1;
        for(int i=0;i<n;i++)
        {
          float x = i * WaveLength;
          float y = i * WaveLength;
          float w = Width -2*i*WaveLength;
          float h = Height - 2 * i*WaveLength;
          if(w<=2*pen.Width || h<=2*pen.Width) break;
          g.DrawRectangle(pen, x,y,w,h);
        }
      }
      else if(effectType==EffectType.RenderWave4 || effectType == EffectType.RenderLines || effectType == EffectType.Lines)
      {
        // Multiples of 90 degrees draw axis-aligned lines without antialiasing. 90 gives vertical
        // lines and 0 or 180 horizontal, with Bool2 adding the crossing set; lines reach a pen
        // width past each edge.
        if (info.Int3 % 90 == 0)
        {
          g.SmoothingMode = SmoothingMode.None;
        }
        if(info.Int3==90)
        {
          int n = (int)(Math.Max(Width, Height)/WaveLength)+1;
          for (int i = 0; i < n; i++)
          {
            float x = i * WaveLength;
            g.DrawLine(pen, x, -pen.Width, x, Height + pen.Width);
          }

          if (info.Bool2)
          {
            for (int i = 0; i < n; i++)
            {
              float y = i * WaveLength;
              g.DrawLine(pen, -pen.Width, y, Width + pen.Width, y);
            }
          }
        }
        else if (info.Int3 % 180 == 0)
        {
          int n = (int)(Math.Max(Width, Height) / WaveLength) + 1;
          for (int i = 0; i < n; i++)
          {
            float y = i * WaveLength;
            g.DrawLine(pen, -pen.Width, y, Width + pen.Width, y);
          }

          if (info.Bool2)
          {
            for (int i = 0; i < n; i++)
            {
              float x = i * WaveLength;
              g.DrawLine(pen, x, -pen.Width, x, Height + pen.Width);
            }
          }
        }
        else
        {
          // Other angles rotate the diagonal square about the area's centre and draw lines across
          // it, plus perpendicular lines when Bool2 is set.
          int n = (int)(diagonal / WaveLength + 1);
          m.RotateAt(info.Int3,new PointF(Width/2,Height/2));
          m.Translate((Width - diagonal) / 2, (Height - diagonal) / 2);
          g.Transform = m;
          for (int i = 0; i < n; i++)
          {
            float x = i * WaveLength;
            g.DrawLine(pen, -pen.Width, x, diagonal + pen.Width, x);
          }
          if (info.Bool2)
          {
            for (int i = 0; i < n; i++)
            {
              float x = i * WaveLength;
              g.DrawLine(pen, x, -pen.Width, x, diagonal + pen.Width);
            }
          }
        }
      }
      m.Dispose(); m = null;
      g.Dispose(); g = null;
    }
    
		#endregion
	}
}
