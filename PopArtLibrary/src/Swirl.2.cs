/*
 * Twists the image around its centre. For each output pixel it computes a source coordinate
 * rotated by Int1 degrees, weakened by the square of the distance from the centre, and the map is
 * resampled by Deform.OffsetFilterAntiAlias.
 */
using System;
using System.Drawing;
using RenleZa;

namespace PopArtLibrary
{
	public class Swirl : Filter
	{
		public override void Init()
		{
			effectType=EffectType.Swirl;
			info.Initialize(effectType, false, false, true,
			                new IntParameter(LanguageItem.Degree, 10, 0, 360, LanguageItem.TextDegree));
		}
		
		public override IFilter Clone()
		{
			return base.Clone(new Swirl());
		}
		
		public override int GetParamCount()
		{
			return 20;
		}
		
		public override void SetParam(int index)
		{
			info.Int1=5+index*4;
		}
		
		public override string GetParamName(int language, int index)
		{
			SetParam(index);
			return info.TextInt1(language, 1);
		}
		
		public Swirl()
		{
			Init();
		}
		
		public override Bitmap Apply(Bitmap srcImg)
		{
			// A zero angle returns an unchanged copy and skips building the map.
			if(info.Int1==0){
				return (Bitmap)srcImg.Clone();
			}
			
			int w=srcImg.Width;
			int h=srcImg.Height;
			double[,,] srcPixels=new double[w, h, 2];
			double tX, tY;
			double centerX=w/2.0;
			double centerY=h/2.0;
			double radius=Math.Min(centerX, centerY);
			double angle=info.Int1*2*Math.PI/360;
			
			for(int x=0;x<w;x++){
				double relX=x-centerX;
				for(int y=0;y<h;y++){					
					double relY=y-centerY;
					double distance=MyMath.Pythagoras(relX, relY);
					double oldAngle=Math.Atan2(relY, relX);
					// The twist fades with (1-d/r)^2, where r is half the smaller side: full at
					// the centre and zero at r and beyond. Example: Int1=80 at half the radius
					// gives 80*0.25=20 degrees.
					double distancePart=1-distance/radius;
					if(distancePart>0){
						double scaledAngle=angle*distancePart*distancePart;
						tX=centerX+distance*Math.Cos(oldAngle+scaledAngle);
						tY=centerY+distance*Math.Sin(oldAngle+scaledAngle);
					}else{
						tX=x;
						tY=y;
					}
					// Rotated points near the corners can leave the image, so they are clamped
					// into the range 0 to size-1.
					if(tX<0){
						tX=0;
					}
					if(tY<0){
						tY=0;
					}
					if(tX>=w){
						tX=w-1;
					}
					if(tY>=h){
						tY=h-1;
					}
					srcPixels[x, y, 0]=tX;
					srcPixels[x, y, 1]=tY;
				}
			}
				  
			return ApplyBrush(srcImg, Deform.OffsetFilterAntiAlias(srcImg, srcPixels, false));
		}
	}
}
