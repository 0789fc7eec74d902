/*
 * Overlays a tiled texture on an image, optionally embossed first. A texture comes from a lazily
 * loaded embedded resource chosen through Index1 or Index2, or from a bitmap given to Image. It is
 * embossed at the current angle by an owned Emboss filter, and UpdateTexture copies either the
 * embossed or the plain version into a colour array. Apply adds each texture colour's distance
 * from mid-grey 128, scaled by amount, to the matching source pixel. When isOnline is set, Apply
 * first reads amount, angle, relief and texture choice from the parameters.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Reflection;
using ColorSpace;
using RenleZa;

namespace PopArtLibrary
{
	/// <summary>
	/// Summary description for Texture.
	/// </summary>
	public class Texture : Filter
	{
		int amount;
		public bool relief;

		/// <summary>
		/// Stored 0-based, while the setters take 1-based values; a negative value means nothing is
		/// selected from that list.
		/// </summary>
		int index1,index2;

		public override void Init()
		{
			effectType = EffectType.PopArtTexture;		
			
			// ListPar
			string[] liststr=new string[res1.Length];
			for(int i=0;i<res1.Length;i++)
			{
				string Name=res1[i].ToLower();
				// Display names are lower-cased, stripped of extension and every '0', then
				// capitalised: "Canvas01.jpg" becomes "Canvas1" and "Wood04.jpg" becomes "Wood4".
				Name=Name.Replace(".jpg","").Replace(".gif","").Replace("0","");
				Name=Name.Substring(0,1).ToUpper()+
					Name.Substring(1,Name.Length-1);
				liststr[i]=Name;
			}
			info.Initialize(effectType,false,false,true,
				new IntParameter[]{
					new IntParameter(LanguageItem.Amount,
					40,0,255,LanguageItem.NoUnit),
					new IntParameter(LanguageItem.Angle,
					70,0,360,LanguageItem.Degree)},
				new BoolParameter[]{
					new BoolParameter(LanguageItem.Relief,
					true,LanguageItem.ReliefDescribe)},
				null,
				new ListParameter[]{
					new ListParameter(LanguageItem.Texture,0,
					LanguageItem.Texture_describe,
					"",liststr)});

#region orgImages
			// Caches are created only if still null: one slot per resource name for the texture
			// list, fifty for the pattern list.
			if(orgImages1==null)
				orgImages1=new Bitmap[res1.Length];
			if(images1==null)
				images1=new Bitmap[res1.Length];

			if(orgImages2==null)
				orgImages2=new Bitmap[50];
			if(images2==null)
				images2=new Bitmap[50];
#endregion

			// initial
			amount=40;
			relief=true;
			// Goes through the Angle setter; emboss and res1 already exist because field
			// initialisers run before the constructor body.
			Angle=70;
			index1=0;index2=0;

		}

		public override IFilter Clone()
		{
			return new Texture();
		}

		public Texture()
		{
			Init();
			// Loads and embosses the first texture resource; 0 for Index2 selects nothing.
			Index1=1;		// index starts from 1
			Index2=0;
		}
		public Texture(int amount,int angle,bool relief)
		{
			Init();
			this.amount=amount;
			this.relief=relief;
			emboss.info.Int1=angle;
			// Index 0 stores -1, so no texture is loaded and Apply returns an unchanged copy until
			// Index1, Index2, Image or the isOnline path chooses one.
			Index1=0;
			Index2=0;

		}
		// =================================
		//         resource
		// =================================
#region  resource
		string[] res1=new string[]{
									  "Canvas01.jpg",
            "Canvas02.jpg",
            "Canvas03.jpg",
            "Canvas04.jpg",
            "Color01.jpg",
            "Color02.jpg",
            "Color03.jpg",
            "craquele.jpg",
            "Fabric01.jpg",
            "Fabric02.jpg",
            "Fabric03.jpg",
            "ic.gif",
            "lepard.jpg",
            "Marble01.jpg",
            "Marble02.jpg",
            "Marble03.jpg",
            "Marble04.jpg",
            "Metal01.jpg",
            "Metal02.jpg",
            "Metal03.jpg",
            "Metal04.jpg",
            "Nature01.jpg",
            "Nature02.jpg",
            "Nature03.jpg",
            "Nature04.jpg",
            "Paper01.jpg",
            "Paper02.jpg",
            "Paper03.jpg",
            "Paper04.jpg",
            "Sandstone01.jpg",
            "Sandstone02.jpg",
            "Sandstone03.jpg",
            "tiger.jpg",
            "Wall01.jpg",
            "Wall02.jpg",
            "Wall03.jpg",
            "Wall04.jpg",
            "Wood01.jpg",
            "Wood02.jpg",
            "Wood03.jpg",
            "Wood04.jpg",
            "zebra.jpg"};

#endregion

		//
		// ====================================
		//         orgImages, images
		// ====================================

		Emboss emboss=new Emboss(0);	// temporary, no need to dispose it
		Bitmap[] orgImages1;
		Bitmap[] images1;
		Bitmap[] orgImages2; // images from 1 to 50
		Bitmap[] images2;

		Bitmap orgImage;
		Bitmap image;	// after embossed
		Color[,] texture;	// embossed color
		/// <summary>
		/// True when orgImage came from the Image setter and is disposed on replacement; when
		/// false, orgImage points into a cache array that Dispose releases.
		/// </summary>
		bool iscustom=false;

		public override void Dispose()
		{
			if(orgImages1!=null)
			{			
				for(int i=0;i<orgImages1.Length;i++)
				{
					Utility.DisposeImage(ref orgImages1[i]);
					Utility.DisposeImage(ref images1[i]);
				}
			}

			if(orgImages2!=null)
			{
				for(int i=0;i<orgImages2.Length;i++)
				{
					if(orgImages2[i]!=null)
					{
						orgImages2[i].Dispose();
						orgImages2[i]=null;
					}
					if(images2[i]!=null)
					{
						images2[i].Dispose();
						images2[i]=null;
					}
				}			
			}
			
			Utility.DisposeImage(ref orgImage);
			Utility.DisposeImage(ref image);
		}

		
		public int Amount
		{
			set
			{
				// Values outside 0..255 are ignored and the previous amount stays.
				if(amount!=value && value>=0 && value<=255)
				{
					amount=value;				
				}
			}
			get
			{
				return amount;
			}
		}
		
		public int Angle
		{
			set
			{
				emboss.info.Int1=value;
				Utility.DisposeImage(ref image);
				// With no current image, only the angle is stored; the next selection embosses
				// with it.
				if(orgImage!=null)
				{
					image=emboss.Apply(orgImage);
					UpdateTexture();
				}
			}
			get
			{
				return emboss.info.Int1;
			}
		}

		private void UpdateTexture()
		{

			// Copies from the embossed image when relief is on, otherwise from the plain one; if
			// that source is null, the previous array is kept.
			if(relief)
			{
				if(image==null)
					return;

				texture=null;
				texture=new Color[image.Width,image.Height];
				for(int y=0; y<image.Height; y++)
				{
					for(int x=0; x<image.Width; x++)
					{
						texture[x,y]=Utility.GetPixel(image,x,y);
					}
				}
			}
			else			// not embossd
			{
				if(orgImage==null)
					return;

				texture=null;
				texture=new Color[orgImage.Width,orgImage.Height];
				for(int y=0; y<orgImage.Height; y++)
				{
					for(int x=0; x<orgImage.Width; x++)
					{
						texture[x,y]=Utility.GetPixel(orgImage,x,y);
					}
				}
			}
		}

		public bool Relief
		{
			set
			{
				if(relief!=value)
				{					
					relief=value;
					UpdateTexture();
				}
			}
			get
			{
				return relief;
			}
		}
		
		public int Index1
		{
			set
			{
				// Value 3 stores 2 and selects "Canvas03.jpg"; the getter then returns 2, not 3.
				index1=value-1;	// value starts from 1
				if(index1>=0)
				{
					// load image
					if(orgImages1[index1]==null)
					{
						// Each slot loads once; on failure the error is reported, the slot stays
						// null, the selection below is skipped and the previous texture remains.
						try
						{
							Assembly asmbly=Assembly.GetExecutingAssembly();							
							orgImages1[index1]=MyImage.FromStream(asmbly.GetManifestResourceStream("PopArtLibrary.Resources.Textures."+res1[index1]));
						}
						catch(Exception e)
						{
							MyMsgBox.ErrorBoxDev(e);
						}

					}

					if(orgImages1[index1]!=null)	// if load image ok!!!
					{
						// apply embossing				
						Utility.DisposeImage(ref images1[index1]);
						images1[index1]=emboss.Apply(orgImages1[index1]);
						if(iscustom&&orgImage!=null)
							Utility.DisposeImage(ref orgImage);
						Utility.DisposeImage(ref image);
						orgImage=orgImages1[index1];
						image=images1[index1];
						iscustom=false;

						UpdateTexture();
					}
				}
			
			}
			
			get
			{
				return index1;
			}
		
		}
	
		public int Index2
		{
			set
			{
				// Values 1..50 map to slots 0..49 of the fifty-slot arrays.
				index2=value-1;	//from 1 to 50
				if(index2>-1)
				{
					// load image
					if(orgImages2[index2]==null)
					{
						try
						{
							Assembly asmbly=Assembly.GetExecutingAssembly();							
							// Value 6 gives index 5 and "Graphic 05.gif"; value 12 gives "Graphic
							// 11.gif".
							orgImages2[index2]=MyImage.FromStream(asmbly.GetManifestResourceStream("PopArtLibrary.Resources.Patterns.Graphic "+(index2<10?"0":"")+index2+".gif"));					
						}
						catch(Exception e)
						{
							MyMsgBox.ErrorBoxDev(e);
						}
					}

					if(orgImages2[index2]!=null)	// if load image ok!!!
					{
						// apply embossing				
						Utility.DisposeImage(ref images2[index2]);
						images2[index2]=emboss.Apply(orgImages2[index2]);
						if(iscustom&&orgImage!=null)
							Utility.DisposeImage(ref orgImage);
						Utility.DisposeImage(ref image);
						orgImage=orgImages2[index2];
						image=images2[index2];
						iscustom=false;					
						
						UpdateTexture();
					}
				}
			}
			
			get
			{
				return index2;
			}
		}

		public Bitmap Image
		{
			set
			{
				try
				{
					if(iscustom&&orgImage!=null)
						Utility.DisposeImage(ref orgImage);
					Utility.DisposeImage(ref image);
					orgImage=(Bitmap)MyImage.Clone(value);
					image=emboss.Apply(orgImage);
					iscustom=true;		
				
					UpdateTexture();
				}
				catch(Exception e)
				{
					MyMsgBox.ErrorBoxDev(e);
				}
			}
			get
			{
				return orgImage;
			}
		}
		
		public override unsafe Bitmap Apply(Bitmap srcImg)
		{
			if(isOnline)
			{
				// Index1 is set last so that its re-emboss uses the new angle and its
				// UpdateTexture uses the new relief flag, which is written here without a rebuild.
				amount=info.Int1;
				emboss.info.Int1=info.Int2;
				relief=info.Bool1;

				//update index
				Index1=info.List1+1;	// list index is 0-based, Index1 is 1-based
			}

			if(amount==0 ||image==null|| texture==null)
			{
				return (Bitmap)srcImg.Clone();
			}

			int width=srcImg.Width;
			int height=srcImg.Height;

			Bitmap bmp=(Bitmap)(srcImg.Clone());
			BitmapData dstData=Utility.LockBits(bmp,width,height);			
			BitmapData srcData=Utility.LockBits(srcImg,width,height,ImageLockMode.ReadOnly);

			int scanline=srcData.Stride-width*4;

			byte * src=(byte*)srcData.Scan0.ToPointer();
			byte * dst=(byte*)dstData.Scan0.ToPointer();
			
			int yy,xx;
			Color c;

			for (yy=0;yy<height;yy++)
			{
				for(xx=0;xx<width;xx++)
				{
					// Wrapping the coordinates with modulo tiles the texture across the image.
					c=texture[xx%image.Width,yy%image.Height];	// use texture's color as mixed color.

					// Mid-grey 128 leaves a channel unchanged; texture red 178 at amount 40 adds
					// 50*40/100 = 20, and -3*40/100 truncates to -1. Alpha keeps the cloned value.
					dst[2]=Utility.Byte((c.R-128)*amount/100+src[2]);
					dst[1]=Utility.Byte((c.G-128)*amount/100+src[1]);
					dst[0]=Utility.Byte((c.B-128)*amount/100+src[0]);

					src+=4;
					dst+=4;

				}	
		
				src+=scanline;
				dst+=scanline;
			}
			
			Utility.UnlockBits(bmp,dstData);
			Utility.UnlockBits(srcImg,srcData);

			return bmp;
		}
	}
}
