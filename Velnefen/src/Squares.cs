/*
 * Surrounds the picture with a one-cell checkerboard border as a transition effect. Apply derives
 * a square cell size from Int1 and grows the canvas by one cell on every side. It then draws the
 * picture unscaled into the inner area and paints alternating Color2 cells over the frame drawn in
 * Color1. RandomValues, SetParam and GetParamCount let the hosting code vary Int1 and both
 * colours.
 */
using System.Drawing;
using System.Drawing.Imaging;
using RenleZa;
using ColorSpace;

namespace Velnefen
{
  public class Squares : Filter
  {       
    public override void Init()
    {                      
      effectType = EffectType.Transition;    
      info = new FilterInfo(effectType,true,true,true,
        new IntParameter(LanguageItem.LBL_SQUARECOUNT,5,3,100,LanguageItem.MSG_SQUARECOUNT,""),             
        null, null, null,        
        null,null,null,        
        new ColorParameter(Color.Black,LanguageItem.LBL_FIRSTCOLOR),                
        new ColorParameter(Color.White,LanguageItem.LBL_SECONDCOLOR),                
        null,null,null,null
        );           
    }  

    public override void RandomValues() 
    {
      info.RandomValues(rand);      
      // rand.Next(10) yields 0..9, so Int1 falls in 3..12.
      info.Int1 = 3 + rand.Next(10);

      info.Color1 = PMS.RandomColor(rand);
      info.Color2 = PMS.GetLightColor(rand);                        
    }         

    public override IFilter Clone()
    {      
      return info.Clone(new Squares());            
    }            

    public override int GetParamCount()
    {
      return 20;
    }

    public override void SetParam(int index)    
    {
      // Indexes 0..19, from GetParamCount, map Int1 to 3..22, and each call draws fresh random
      // colours.
      info.Int1 = 3+index;      
      info.Color1 = PMS.RandomColor(rand);
      info.Color2 = PMS.GetLightColor(rand);      
    }    

    public override string GetParamName(int language,int index)
    {
      // The same name is returned for every index.
      return info.Text(language,1);
    }      

    public Squares():base()
    {      
      Init();    
    }
    
    public override System.Drawing.Bitmap Apply(System.Drawing.Bitmap srcImg)
    {
      // Int1 counts cells across including both corners, so squares is the inner count.
      int squares = info.Int1-2;
      // newH is the cell size. For example, 600x450 with Int1=5 gives squares=3, newH=200 and
      // newV=2, so the output is 1000x800.
      // A cell is no taller than the picture, so newV is at least 1.
      int newH = System.Math.Max(1, System.Math.Min(srcImg.Width/squares, srcImg.Height));      
      int newV = srcImg.Height/newH;
      Bitmap dstImg = MyImage.NewImage(srcImg,
      (squares+2)*newH,
      (newV+2)*newH);      
      
      Graphics g = Graphics.FromImage(dstImg);
      DrawFrame(g,info.Color1,dstImg.Width,dstImg.Height,newH,newH);
      // Source and destination rectangles are the same size, so nothing is scaled. In the 600x450
      // example the inner area is 600x400, and the bottom 50 source rows are left out.
      g.DrawImage(srcImg,new System.Drawing.Rectangle(newH,newH,dstImg.Width-2*newH,dstImg.Height-2*newH),
        0,0,dstImg.Width-2*newH,dstImg.Height-2*newH,GraphicsUnit.Pixel);                                    
      SolidBrush sb = new SolidBrush(info.Color2);      

      // Top cells go in even columns, and squares/2+2 iterations reach the end of the squares+2
      // wide row. The bottom row has index newV+1, so the checkerboard needs even columns there
      // when newV is odd and odd columns otherwise.
      for(int i=0;i<squares/2+2;i++)
      {
        g.FillRectangle(sb,2*i*newH,0,newH,newH);
        if(newV%2==1)        
          g.FillRectangle(sb,2*i*newH,dstImg.Height-newH,newH,newH);
        else          
          g.FillRectangle(sb,(2*i+1)*newH,dstImg.Height-newH,newH,newH); 
      }  

      // The side columns follow the same parity rule with squares in place of newV, since the
      // right column has index squares+1.
      for(int i=0;i<newV/2+2;i++)
      {
        g.FillRectangle(sb,0,2*i*newH,newH,newH);          
        if(squares%2==1)                  
          g.FillRectangle(sb,dstImg.Width-newH,2*i*newH,newH,newH);        
        else
          g.FillRectangle(sb,dstImg.Width-newH,(2*i+1)*newH,newH,newH);        
      }  
      
      sb.Dispose();
      sb=null;
      g.Dispose();
      g=null;
      
      return ApplyBrush(srcImg,dstImg);
    }
  }
}
