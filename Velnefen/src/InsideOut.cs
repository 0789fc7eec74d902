/*
 * Turns the picture inside out within the largest centred circle, as a transition frame. Each
 * output pixel is sampled from the same direction but at radius minus its own distance, so the rim
 * shows the middle and the middle shows the rim. The filled, rim-faded result may be cropped to a
 * square or put on a coloured canvas before it goes to ApplyBrush with the source.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using RenleZa;
using ColorSpace;

namespace Velnefen
{
  public class InsideOut : Filter
  {       
    public override void Init()
    {                      
      effectType = EffectType.Transition;    
      info = new FilterInfo(effectType,false,false,true,
        null, null, null, null,
        new BoolParameter(LanguageItem.LBL_CIRCULAR,true,LanguageItem.MSG_CIRCULAR),
        new BoolParameter(LanguageItem.LBL_FITIMAGE,true,LanguageItem.MSG_FITIMAGE),    
        null,
        new ColorParameter(LanguageItem.LBL_BACKCOLOR,Color.White,LanguageItem.MSG_BACKCOLOR),                
        null,null,null,null
        );           
    }  
           
    public override IFilter Clone()
    {      
      return info.Clone(new InsideOut());            
    }           

    public InsideOut():base()
    {      
      Init();    
    }
    
    public override System.Drawing.Bitmap Apply(System.Drawing.Bitmap srcImg)
    {
      int w = srcImg.Width;
      int h = srcImg.Height;
            
      double x1,y1,x2,y2;
      double cx = w/2.0,cy = h/2.0;
      // The radius is that of the largest circle that fits. A 200x100 picture gives cx=100, cy=50
      // and radius=50.
      double radius = Math.Min(cx,cy);                
      System.Drawing.Bitmap dstImg = MyImage.NewImage(srcImg);            
        
      BitmapData data1 = dstImg.LockBits(new Rectangle(0, 0, w, h),
        ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
      BitmapData data2 = srcImg.LockBits(new Rectangle(0, 0, w, h),
        ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
      // These are the padding bytes that follow the w*4 pixel bytes of each row.
      int offset = data2.Stride-w*4;                
      unsafe {                  
        byte* srcimg = (byte *)data2.Scan0.ToPointer();
        byte* srcimg2 = srcimg;
        byte * tar = (byte *)data1.Scan0.ToPointer();

        for(int i=0;i<h;i++)
        {                                                  
          y1 = i-cy;       
          for(int j=0; j<w; j++)
          {                
            x1 = j-cx;            
            double dist = MyMath.Pythagoras(x1,y1);    
            if(dist<=radius)
            {                              
              double angle = Math.Atan2(y1,x1);                                                              
              // The distance is mirrored about half the radius. In the 200x100 case, pixel
              // (130,50) has dist 30 and newdist 20, so it samples (120,50).
              double newdist = radius-dist;

              x2 = cx + newdist*Math.Cos(angle);
              y2 = cy + newdist*Math.Sin(angle);
              
              // ClampBicubic gets the target pointer, the fractional sample position, the picture
              // size and the source stride.
              ClampBicubic(w,h,x2,y2,tar,srcimg,data2.Stride);
              // Within one pixel of the rim, alpha is scaled by radius-dist, which lies in 0..1.
              // At dist = radius-0.25, an alpha of 255 becomes 63.
              if(dist>=radius-1)
              {              
                double a = (radius-dist);
                tar[3] = (byte)(a*tar[3]);
              }
            }             
            srcimg2 += offset;
            tar += offset;
            
            srcimg2 += 4;            
            tar += 4;            
          }
        }                     
        // Both bitmaps are unlocked before the Graphics drawing below reads dstImg.
        dstImg.UnlockBits(data1);
        srcImg.UnlockBits(data2);                                      
      }                                             

      // Bool1 makes the canvas a square of side min(w,h). Bool2 false builds the new canvas with
      // Color1.
      if(info.Bool1 || !info.Bool2)
      {
        int newW = w;
        int newH = h;
        if(info.Bool1)
        {
          newW = System.Math.Min(w,h);
          newH = newW;
        }
                
        System.Drawing.Bitmap dstImg2;

        if(info.Bool2)
          dstImg2 = MyImage.NewImage(dstImg,newW,newH);
        else
          dstImg2 = MyImage.NewImage(dstImg,newW,newH,info.Color1);              
        
        Graphics g = Graphics.FromImage(dstImg2);      
        g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
        // Drawing at half the size difference centres the old image. For 200x100 squared to
        // 100x100, the offset is (-50,0), which crops 50 pixels from each side.
        g.DrawImage(dstImg,(newW-w)/2,(newH-h)/2);                  
        g.Dispose();
        g=null;    
        // The first result is released and replaced, so only the reframed bitmap reaches
        // ApplyBrush.
        Utility.DisposeImage(ref dstImg);
        dstImg = dstImg2;        
        dstImg2=null;                        
      }                              
      return ApplyBrush(srcImg,dstImg);
    }    
  }
}
