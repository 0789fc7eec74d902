/*
 * Bitmap helpers for a paint program: format checks and file dialog filters, loading from files,
 * streams and embedded resources, copying into 32-bit ARGB, blank and grayscale bitmap creation,
 * thumbnail and fit scaling, per-pixel clearing and alpha work, saving per format, and SVG export
 * of layers. Loaders and creators mostly route through Clone and NewImage, so results come out as
 * Format32bppArgb with the source resolution carried over. Most methods catch exceptions, report
 * them through MyMessageBox.ErrorBoxDev and return null or a fallback image, so callers must check
 * what they get back. The pointer loops assume the B, G, R, A byte order of locked Format32bppArgb
 * data.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Reflection;
using Velnefen;

namespace RenleZa
{
	/// <summary>
	/// Hulpklasse met handige functies voor bitmaps.
	/// </summary>
	public class MyImage
	{
		/// <summary>
		/// Alpha 0 makes these pixels fully transparent; the white RGB shows only if a later step
		/// such as CopyAlpha raises the alpha. It is the default fill for NewImage and for the
		/// Clear and MakeTransparent overloads that take no colour.
		/// </summary>
		public static Color TransparentColor=Color.FromArgb(0,255,255,255);

		/* ------------------------------------------------------------------ */

		/// <summary>
		/// Is het bestandsformaat leesbaar?
		/// </summary>
		/// <param name="extension">Bestandsformaat extensie</param>
		/// <returns>
		/// True als bestandsformaat leesbaar is.
		/// </returns>
		public static bool IsReadableFormat(string extension)
		{
			// Upper-casing and removing every dot make ".png", "PNG" and "png" all compare equal;
			// the accepted set matches the patterns offered by OpenDialogFilter.
			string f=extension.ToUpper();
			f=f.Replace(".","");
			if(f=="PAS" || f=="GIF" || f=="JPG" || f=="JPEG" || f=="PNG" || f=="BMP" || f=="PSD" || f=="TIF" || f=="TIFF" || f=="SVG" || f=="ICO")
				return true;
			else
				return false;
		}

		public static string OpenDialogFilter()
		{
			// Entries are description|pattern pairs joined by '|', with ';' between several
			// patterns of one entry; "All Files" comes first, so filter index 1 shows every file.
			string filter="";
			filter=
				"All Files (*.*)|*.*"+
				"|Pop Art Studio Files (*.pas)|*.pas"+
				"|JPG (*.jpg,*.jpeg)|*.jpg;*.jpeg"+
				"|GIF (*.gif)|*.gif"+
				"|PNG (*.png)|*.png"+
				"|BMP (*.bmp)|*.bmp"+
				"|TIFF (*.tif, *.tiff)|*.tif;*.tiff"+
				"|Adobe Photoshop (*.psd)|*.psd"+
				"|SVG (*.svg)|*.svg"+
				"|ICO (*.ico)|*.ico";
			return filter;
		}

		public static string SaveDialogFilter()
		{
			// Only formats that Save can write are offered here, so there are no "All Files", PAS,
			// SVG or ICO entries, and index 1 is JPG.
			string filter="";
			filter=
				"JPG (*.jpg,*.jpeg)|*.jpg;*.jpeg"+
				"|GIF (*.gif)|*.gif"+
				"|PNG (*.png)|*.png"+
				"|Bitmap (*.bmp)|*.bmp"+
				"|TIFF (*.tif, *.tiff)|*.tif;*.tiff"+
				"|Adobe Photoshop (*.psd)|*.psd";
			return filter;
		}

		public static int SaveDialogFilterIndex(string format)
		{
			// Codes are compared exactly, so case matters here, unlike Save, which upper-cases its
			// code; "IFF" is one of the three-letter codes that Save also accepts, and any
			// unmatched code gives 1.
			if(format=="PAS")
				return 1;
			if(format=="JPG")
				return 2;
			if(format=="GIF")
				return 3;
			if(format=="PNG")
				return 4;
			if(format=="BMP")
				return 5;
			if(format=="IFF")
				return 6;
			if(format=="PSD")
				return 7;
			return 1;
		}

		/* ------------------------------------------------------------------ */

		public static bool IsGrayscale(Bitmap bmp)
		{
			bool isGrayscale = false;

			// Only an 8bpp indexed bitmap can qualify; any other format returns false, even a
			// 32bpp image whose pixels are all gray.
			if (bmp.PixelFormat == PixelFormat.Format8bppIndexed)
			{
				isGrayscale = true;
				
				// https://msdn.microsoft.com/en-us/library/system.drawing.imaging.colorpalette.aspx
				ColorPalette cp = bmp.Palette;
				// The length check keeps the 256-step loop below from indexing past a shorter
				// palette.
				isGrayscale = cp.Entries.Length >= 256;
				for (int i=0; isGrayscale && i<256; i++)
				{
					Color c = cp.Entries[i];
					// Only an exact ramp (entry i equals i,i,i) counts as grayscale. Alpha is not
					// checked, and a palette with fewer than 256 entries does not count.
					if (c.R != i || c.G != i || c.B != i)
					{
						isGrayscale = false;
						break;
					}
				}
			}
			return isGrayscale;
		}

		// https://docs.microsoft.com/en-us/dotnet/framework/winforms/advanced/how-to-access-the-palette-of-a-bitmap
		public static void SetGrayscalePalette(Bitmap srcImg)
		{
			if(srcImg.PixelFormat != PixelFormat.Format8bppIndexed)
				throw new ArgumentException();
			// Palette hands out a copy, so the edited entries only take effect when the palette is
			// assigned back below.
			ColorPalette cp = srcImg.Palette;
			for(int i=0; i<256; i++)
			{
				cp.Entries[i] = Color.FromArgb(i,i,i);
			}
			srcImg.Palette = cp;
		}

		/* ------------------------------------------------------------------ */

		public static Bitmap FromResource(Assembly assembly, string name)
		{
			try
			{
				// The name is the full manifest resource name; a name that is not found gives a
				// null stream, and FromStream then reports the failure and returns null.
				Stream stream=assembly.GetManifestResourceStream(name);
				return FromStream(stream);
			}
			catch(Exception ex)
			{
				MyMessageBox.ErrorBoxDev(ex);
			}
			return null;
		}

		public static Bitmap FromResource(string name)
		{
			// GetExecutingAssembly is the assembly that holds this class, not the caller's, so
			// resources of other assemblies need the two-argument overload.
			Assembly assembly = Assembly.GetExecutingAssembly();
			return FromResource(assembly,name);
		}
		
		public static Bitmap FromStream(Stream stream)
		{
			Bitmap bm=null;
			try
			{
				// A Bitmap built on a stream needs that stream for its whole life; copying it
				// through Clone gives a bitmap independent of the stream, so the temporary one can
				// be disposed here.
				Bitmap tmp=new Bitmap(stream);
				bm=MyImage.Clone(tmp);
				if(tmp!=null)
				{
					tmp.Dispose();
					tmp=null;
				}
			}
			catch(Exception ex)
			{
				MyMessageBox.ErrorBoxDev(ex);
			}
			// When the copy failed, the result is built directly on the stream and stays tied to
			// it.
			if(bm==null)
			{
				try
				{
					bm=new Bitmap(stream);
				}
				catch(Exception ex)
				{
					MyMessageBox.ErrorBoxDev(ex);
				}
			}
			return bm;
		}

		/* ------------------------------------------------------------------ */

		public static Bitmap FromFile(string filename)
		{
			return FromFile(null,filename);
		}

		public static Bitmap FromFile(FormMain form, string filename)
		{
			Bitmap bm=null;
			// A missing file returns null without any message.
			if(!File.Exists(filename)) return bm;
			try
			{
				// The test is a plain suffix on the upper-cased name, with no dot required. A PAS
				// document needs a FormMain, so the one-argument overload returns null for it;
				// otherwise the document is flattened through doc.lm.GetFlatImage and disposed at
				// once.
				if(filename.ToUpper().EndsWith("PAS"))
				{
					if(form==null) return bm;
					Document doc = new Document(form,filename,false,false,(ProgressBar)null);
					bm=doc.lm.GetFlatImage();
					doc.Dispose(true);
					doc=null;
				}
				else if(filename.ToUpper().EndsWith("PSD"))
				{
					// PSD files are parsed by PsdFile without a Document and decoded into a single
					// bitmap.
					PhotoshopFile.PsdFile psdFile = new PhotoshopFile.PsdFile();
					psdFile.Load(filename,(Document)null);
					bm = PhotoshopFile.ImageDecoder.DecodeImage(psdFile);
				}
				else
				{
					// Backslashes become the platform separator so Windows-style paths also open
					// on Unix. A Bitmap opened from a file keeps the file in use, so the Clone
					// copy lets the temporary be disposed; if Clone fails, the temporary is
					// returned and the file stays in use.
					Bitmap tmp=new Bitmap(filename.Replace('\\',Path.DirectorySeparatorChar));
					if(tmp!=null)
					{
						bm=Clone(tmp);
						if(bm==null)
							bm=tmp;
						else
						{
							tmp.Dispose();
							tmp=null;
						}
					}
				}
			}
			catch(Exception ex)
			{
				MyMessageBox.ErrorBoxDev(ex);
			}
			return bm;
		}

		/* ------------------------------------------------------------------ */

		public static Bitmap Clone(Bitmap srcImg)
		{
			return Clone(srcImg, PixelFormat.Format32bppArgb);
		}

		/// <summary>
		/// Bitmap.RotateFlip into bm. Under Mono (libgdiplus) a flip without rotation is ignored on a
		/// bitmap that a Graphics has drawn on or from, so the turn is made on a fresh copy.
		/// </summary>
		public static void RotateFlip(ref Bitmap bm, RotateFlipType rotateFlipType)
		{
			// The caller's variable is switched to the turned copy and the old bitmap is disposed,
			// so any other reference to the old bitmap must not be used afterwards.
			Bitmap copy = (Bitmap)bm.Clone();
			copy.RotateFlip(rotateFlipType);
			bm.Dispose();
			bm = copy;
		}

		public static Bitmap Clone(Bitmap srcImg, PixelFormat format)
		{
			// Null input returns null. The copy is attempted by redrawing into a new bitmap, then
			// Bitmap.Clone with the format, then a plain Clone; each failure is reported and the
			// next attempt runs, so the last fallback can return the source's own pixel format.
			if(srcImg==null) return null;
			Bitmap bm=null;
			int w=srcImg.Width;
			int h=srcImg.Height;

			try
			{
				if(srcImg.PixelFormat==format)
					bm=(Bitmap)srcImg.Clone();
			}
			catch(Exception ex)
			{
				MyMessageBox.ErrorBoxDev(ex);
			}
			
			try
			{
				// Drawing through a Graphics converts any source format, including indexed ones;
				// Graphics.FromImage throws for an indexed target format, which leads on to the
				// fallbacks below.
				bm=new Bitmap(w,h,format);
				Graphics g=Graphics.FromImage(bm);
				// The explicit width and height stop DrawImage from rescaling by the ratio of
				// source and target resolution.
				g.DrawImage(srcImg,0,0,w,h);
				g.Dispose();
				g=null;
			}
			catch(Exception ex)
			{
				MyMessageBox.ErrorBoxDev(ex);
			}
			if(bm==null)
			{
				try
				{
					bm=srcImg.Clone(new Rectangle(0,0,w,h),format);
				}
				catch(Exception ex)
				{
					MyMessageBox.ErrorBoxDev(ex);
				}
			}
			if(bm==null)
			{
				try
				{
					if(bm==null)
						bm=(Bitmap)srcImg.Clone();
				}
				catch(Exception ex)
				{
					MyMessageBox.ErrorBoxDev(ex);
				}
			}
			if(bm != null)
			{
				try
				{
					// A new Bitmap gets a default resolution, so the source DPI is copied to keep
					// print size and later scaling consistent. Under Mono a JPEG without DPI
					// reports 0, which SetResolution refuses; 0 stands for GDI+'s 96.
					bm.SetResolution(srcImg.HorizontalResolution > 0 ? srcImg.HorizontalResolution : 96, srcImg.VerticalResolution > 0 ? srcImg.VerticalResolution : 96);
				}
				catch(Exception ex)
				{
					MyMessageBox.ErrorBoxDev(ex);
				}
			}
			return bm;
		}

		public unsafe static Bitmap CloneIndexed(Bitmap src)
		{
			// The copy keeps the source pixel format, so it also works for indexed formats that a
			// Graphics cannot draw into.
			int width = src.Width;
			int height = src.Height;
			BitmapData srcData = src.LockBits(new Rectangle(0,0,width,height),ImageLockMode.ReadWrite,src.PixelFormat);
			Bitmap dst = new Bitmap(width, height, src.PixelFormat);
			BitmapData dstData = dst.LockBits(new Rectangle(0,0,width,height),ImageLockMode.ReadWrite,dst.PixelFormat);
			// One block of height*Stride bytes is copied, which relies on two bitmaps of the same
			// size and format having the same stride; the source is unlocked only after the copy.
			Win32.memcpy(dstData.Scan0, srcData.Scan0, height*srcData.Stride);
			dst.UnlockBits(dstData);
			src.UnlockBits(srcData);
			if(src.PixelFormat==PixelFormat.Format1bppIndexed || src.PixelFormat==PixelFormat.Format4bppIndexed || src.PixelFormat==PixelFormat.Format8bppIndexed || src.PixelFormat==PixelFormat.Indexed)
			{
				// Both palettes are copies; the entries are moved into dst's palette, which has
				// the same size for the same format, and the palette is then assigned back to take
				// effect.
				ColorPalette sp = src.Palette;
				ColorPalette dp = dst.Palette;
				for(int i=0,cmax=sp.Entries.Length; i<cmax; i++)
				{
					dp.Entries[i]=sp.Entries[i];
				}
				dst.Palette=dp;
			} 
			return dst;
		}

		public static Bitmap CloneMetAntialiasRandje(Bitmap srcImg)
		{
			// The result is 2 pixels larger each way; the first DrawImage stretches the whole
			// source over it, and the second puts the unscaled source at (1,1). For a 10x10
			// source, pixels 1..10 of the 12x12 result are an exact copy and the outer ring holds
			// the stretched edge colours.
			Bitmap bm=null;
			try
			{
				int w=srcImg.Width;
				int h=srcImg.Height;
				bm=NewImage(srcImg,w+2,h+2);
				Graphics g=Graphics.FromImage(bm);
				g.DrawImage(srcImg,new Rectangle(0,0,bm.Width,bm.Height),0,0,w,h,GraphicsUnit.Pixel);
				g.DrawImage(srcImg,new Rectangle(1,1,w,h),0,0,w,h,GraphicsUnit.Pixel);
				g.Dispose();
				g=null;
			}
			catch(Exception ex)
			{
				MyMessageBox.ErrorBoxDev(ex);
			}
			return bm;
		}

		/* ------------------------------------------------------------------ */

		public static Size CreateThumbnail(int bmWidth, int bmHeight, int width, int height)
		{
			try
			{
				// The box is shrunk to the image's aspect ratio and is never enlarged; an image
				// that already fits keeps its own size.
				int newWidth = width;
				int newHeight = height;
				if (bmWidth <= width && bmHeight <= height)
				{
					newWidth = bmWidth;
					newHeight = bmHeight;
				}
				else
				{
					// Comparing cross products avoids floating point: true means the box is
					// relatively narrower, so width limits. Example: 400x200 into 100x100 gives
					// 20000 <= 40000, width 100, height 100*200/400 = 50. Max(1, ...) keeps a very
					// thin image at least one pixel high or wide.
					if ((width * bmHeight) <= (height * bmWidth))
					{
						newWidth = Math.Min(width, bmWidth);
						newHeight = Math.Max(1, (newWidth * bmHeight) / bmWidth);
					}
					else
					{
						newHeight = Math.Min(height,bmHeight);
						newWidth = Math.Max(1,(newHeight * bmWidth) / bmHeight);
					}
				}
				return new Size(newWidth,newHeight);
			}
			catch(Exception exp)
			{
				MyMessageBox.ErrorBoxDev(exp);
			}
			return new Size(width,height);
		}

		public static Bitmap CreateThumbnail(int bmWidth, int bmHeight, int width, int height, float DpiX, float DpiY)
		{
			try
			{
				// The result is a blank transparent bitmap of the fitted size with the given
				// resolution; the caller draws into it.
				Size size = CreateThumbnail(bmWidth,bmHeight,width,height);
				return NewImage(Math.Max(1,size.Width),Math.Max(1,size.Height), DpiX, DpiY);
			}
			catch(Exception exp)
			{
				MyMessageBox.ErrorBoxDev(exp);
			}
			return null;
		}

		public static Bitmap CreateThumbnail(Bitmap srcImg, int width, int height)
		{
			Bitmap bm=null;
			try
			{
				if(srcImg!=null)
				{
					// Only an image larger than the box is scaled; a smaller one is cloned in its
					// own pixel format.
					bool shouldScale = ( (srcImg.Width>width) || (srcImg.Height>height) );

					if(shouldScale)
					{
						bm=CreateThumbnail(srcImg.Width,srcImg.Height,width,height,srcImg.HorizontalResolution, srcImg.VerticalResolution);
					}
					else
					{
						bm=(Bitmap)srcImg.Clone();
					}
					// LayerBackGround(4) is drawn over the whole bitmap first and the image on
					// top, so in the unscaled case it covers the cloned pixels before the source
					// is drawn again.
					Graphics g=Graphics.FromImage(bm);
					LayerBackGround lbg = new LayerBackGround(4);
					lbg.Draw(g,new Rectangle(0,0,bm.Width,bm.Height),null,0);

					if(shouldScale)
					{
						// Resize produces a bilinear copy of exactly the thumbnail size, drawn at
						// the origin and then disposed.
						Bitmap tmp=(new Resize(bm.Width,bm.Height,System.Drawing.Drawing2D.InterpolationMode.Bilinear)).Apply(srcImg);
						g.DrawImage(tmp,0,0);
						Util.DisposeImage(ref tmp);
					}
					else
					{
						g.DrawImage(srcImg,0,0);
					}

					g.Dispose();
					g=null;
				}
			}
			catch(Exception exp)
			{
				MyMessageBox.ErrorBoxDev(exp);
			}
			return bm;
		}

		public static Bitmap ScaleSmart(Bitmap small, Bitmap large)
		{
			// The argument order matters: the large bitmap is scaled to the small one's size.
			return ScaleSmart(large,small.Width,small.Height);
		}

		public static Bitmap ScaleSmart(Bitmap bm, int w, int h)
		{
			try
			{
				Bitmap res = MyImage.NewImage(w,h,bm.HorizontalResolution, bm.VerticalResolution);
				Graphics g = Graphics.FromImage(res);
				g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBilinear;
				g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.Half;
				g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
				Rectangle bounds = new Rectangle(0, 0, bm.Width, bm.Height);
				
				// The drawn rectangle keeps the aspect ratio, fills both w and h, and sits at the
				// top-left, so any overflow is cut off on the right or bottom. Example: 200x100
				// into 50x50 takes this branch and is drawn 100x50, so its right half falls
				// outside. If anything throws, a blank transparent w x h image is returned.
				if(w*bm.Height < h*bm.Width)
				{
					// width the limiting factor
					g.DrawImage(bm, new Rectangle(0, 0, (h*bm.Width/bm.Height), h), bounds, GraphicsUnit.Pixel);
				}
				else
				{
					// height the limiting factor
					g.DrawImage(bm, new Rectangle(0, 0, w, (w*bm.Height/bm.Width)), bounds, GraphicsUnit.Pixel);
				}
				
				g.Dispose();
				g=null;

				return res;
			}
			catch(Exception exp)
			{
				MyMessageBox.ErrorBoxDev(exp);
			}
			return MyImage.NewImage(w,h,bm.HorizontalResolution, bm.VerticalResolution);
		}

		public static Bitmap SquareImage(Bitmap orgImg)
		{
			try
			{
				// A square image is returned as a plain clone; otherwise a centred square of the
				// shorter side is cut out in the source pixel format.
				if(orgImg.Width==orgImg.Height)
				{
					return (Bitmap)orgImg.Clone();
				}
				// Example: 300x200 gives size 200 and the rectangle (50, 0, 200, 200).
				int size = Math.Min(orgImg.Width,orgImg.Height);
				if(size==orgImg.Width)
				{
					return orgImg.Clone(new Rectangle(0,(orgImg.Height-size)/2,size,size),orgImg.PixelFormat);
				}
				else
				{
					return orgImg.Clone(new Rectangle((orgImg.Width-size)/2,0,size,size),orgImg.PixelFormat);
				}
			}
			catch(Exception exp)
			{
				MyMessageBox.ErrorBoxDev(exp);
			}
			return (Bitmap)orgImg.Clone();
		}

		/* ------------------------------------------------------------------ */

		public static Bitmap NewGrayscaleImage(int width, int height)
		{
			try
			{
				// Setting the ramp palette makes IsGrayscale accept the new bitmap; being indexed,
				// it cannot be drawn into through a Graphics.
				Bitmap newImage = new Bitmap(width,height,PixelFormat.Format8bppIndexed);
				SetGrayscalePalette(newImage);
				return newImage;
			}
			catch(Exception exp)
			{
				MyMessageBox.ErrorBoxDev(exp);
			}
			return null;
		}

		/* ------------------------------------------------------------------ */

		public static Bitmap NewImage(Bitmap orgImg)
		{
			// These overloads take size and resolution from a bitmap or from a Graphics' DpiX and
			// DpiY, and default the fill to TransparentColor.
			return NewImage(orgImg.Width,orgImg.Height,orgImg.HorizontalResolution,orgImg.VerticalResolution);
		}

		public static Bitmap NewImage(Bitmap orgImg, int width, int height)
		{
			return NewImage(width,height,orgImg.HorizontalResolution,orgImg.VerticalResolution);
		}

		public static Bitmap NewImage(Graphics g, int width, int height)
		{
			return NewImage(width,height,g.DpiX,g.DpiY);
		}

		public static Bitmap NewImage(Bitmap orgImg, int width, int height, Color color)
		{
			return NewImage(width,height,color,orgImg.HorizontalResolution,orgImg.VerticalResolution);
		}
		
		public static Bitmap NewImage(Graphics g, int width, int height, Color color)
		{
			return NewImage(width,height,color,g.DpiX,g.DpiY);
		}
		
		public static Bitmap NewImage(Bitmap orgImg, Color color)
		{
			return NewImage(orgImg.Width,orgImg.Height,color,orgImg.HorizontalResolution,orgImg.VerticalResolution);
		}

		public static Bitmap NewImage(int width, int height, float horizontalResolution, float verticalResolution)
		{
			return NewImage(width,height,TransparentColor,horizontalResolution,verticalResolution);
		}

		public static Bitmap NewImage(int width, int height, Color color, float horizontalResolution, float verticalResolution)
		{
			// The format is always Format32bppArgb, whatever the source of the size or resolution.
			Bitmap newImage = new Bitmap(width,height,PixelFormat.Format32bppArgb);
			// Filled through LockBits: under Mono (libgdiplus) a bitmap once cleared by a Graphics
			// keeps drawing as that clear colour after later LockBits writes.
			Clear(newImage, color);
			// Set after drawing; new bitmaps otherwise get a default resolution rather than the
			// one passed in. Under Mono (libgdiplus) a new bitmap reports 0 dpi where GDI+ gives
			// 96, and SetResolution refuses 0, so 0 stands for 96.
			newImage.SetResolution(horizontalResolution > 0 ? horizontalResolution : 96, verticalResolution > 0 ? verticalResolution : 96);
			return newImage;
		}

		/* ------------------------------------------------------------------ */

		public static unsafe void Clear(Bitmap srcImg, Color color)
		{
			// Colour bytes are written B, G, R, A because that is the memory order of locked
			// Format32bppArgb data; alpha is stored as given, with no premultiplying.
			int width = srcImg.Width;
			int height = srcImg.Height;
			BitmapData srcData = srcImg.LockBits( new Rectangle(0,0,width,height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
			// Stride can exceed width*4; the extra bytes at the end of each row are skipped after
			// the row is filled.
			int otherBytes = srcData.Stride-(width * 4);
			byte* sp = (byte*)srcData.Scan0.ToPointer();
			int y,x;
			for(y=0; y<height; ++y)
			{
				for(x=0; x<width; ++x)
				{
					*(sp+2) = color.R;
					*(sp+1) = color.G;
					*(sp+0) = color.B;
					*(sp+3) = color.A;
					sp+=4;
				}
				sp+=otherBytes;
			}
			srcImg.UnlockBits(srcData);
		}

		public static void Clear(Bitmap srcImg, Rectangle rect)
		{
			Clear(srcImg, rect, TransparentColor);
		}
		
		public static unsafe void Clear(Bitmap srcImg, Rectangle rect, Color color)
		{
			try
			{
				// The whole image is locked: under Mono (libgdiplus) a partial lock's Scan0 is the
				// image's top-left pixel, so writes land at the origin as well as in rect.
				Rectangle all = new Rectangle(0,0,srcImg.Width,srcImg.Height);
				// A rect reaching past the image goes to LockBits itself, which throws for bounds
				// outside the image; the catch reports it and nothing is written. MakeTransparent
				// clips its rect first for this reason.
				BitmapData data = srcImg.LockBits(all.Contains(rect) ? all : rect,ImageLockMode.ReadWrite,PixelFormat.Format32bppArgb);
				// Example: rect at (10, 5) with a stride of 400 gives pBase = Scan0 + 5*400 + 10*4
				// = Scan0 + 2040.
				byte * pBase = (byte *)data.Scan0.ToPointer() + rect.Y*data.Stride + rect.X*4;
				for(int y=0;y<rect.Height;y++)
				{
					for(int x=0; x<rect.Width; x++)
					{
						// pBase points at the rectangle's top-left pixel, so offsets are relative
						// to rect, not to the whole image.
						byte* srcByte=(byte *)(pBase+y*data.Stride+x*4);
						*(srcByte+2) = color.R;
						*(srcByte+1) = color.G;
						*(srcByte+0) = color.B;
						*(srcByte+3) = color.A;
					}
				}
				srcImg.UnlockBits(data);
			}
			catch(Exception exp)
			{
				MyMessageBox.ErrorBoxDev(exp);
			}
		}
		
		/* ------------------------------------------------------------------ */

		public static ImageCodecInfo GetImageCodecInfo(ImageFormat format)
		{
			try
			{
				// The installed encoders are searched linearly by format GUID; null comes back
				// when none matches or the lookup throws.
				ImageCodecInfo[] encoders = ImageCodecInfo.GetImageEncoders();
				foreach(ImageCodecInfo encoder in encoders)
				{
					if(encoder.FormatID == format.Guid)
						return encoder;
				}
			}
			catch(Exception exp)
			{
				MyMessageBox.ErrorBoxDev(exp);
			}
			return null;
		}

		/* ------------------------------------------------------------------ */

		public static void Save(IWin32Window parent, int language, Bitmap bm, string name, string format, int quality, int threshold, int dithering)
		{
			// A null bitmap is ignored silently. The format code is upper-cased before matching,
			// and any code not listed, including BMP, is written as BMP; write errors go to
			// ErrorBoxSave with the file name.
			if(bm==null) return;
			try
			{
				switch(format.ToUpper())
				{
					case "JPG":
					case "JIF":
					case "JPE":
					case "PEG":
						ImageCodecInfo info = GetImageCodecInfo(ImageFormat.Jpeg);
						EncoderParameters eps = new EncoderParameters(1);
						// The cast to long picks the Int64 constructor, the value type the JPEG
						// quality parameter takes.
						EncoderParameter ep = new EncoderParameter(Encoder.Quality, (long)quality);
						eps.Param[0]=ep;
						bm.Save(name, info, eps);
						break;
					case "GIF":
						try
						{
							// GIFQuality builds a reduced copy that is saved and disposed by the
							// using; if that throws, the untouched original is saved and the GIF
							// encoder reduces the colours itself. bm is never changed on either
							// path.
							GIFQuality gifq=new GIFQuality(threshold,dithering);
							using(Bitmap gifBitmap=gifq.Apply(bm))
							{
								gifBitmap.Save(name, ImageFormat.Gif);
							}
						}
						catch
						{
							//dithering heeft mislukt dus maar wel opslaan
							bm.Save(name, ImageFormat.Gif);
						}
						break;
					case "PNG":
						bm.Save(name, ImageFormat.Png);
						break;
					case "TIF":
					// "IFF" is accepted next to "TIF", the three-letter code also used by
					// SaveDialogFilterIndex.
					case "IFF":
						bm.Save(name, ImageFormat.Tiff);
						break;
					case "WMF":
						bm.Save(name, ImageFormat.Wmf);
						break;
					default:
						bm.Save(name, ImageFormat.Bmp);
						break;
				}
			}
			catch(Exception ex)
			{
				MyMessageBox.ErrorBoxSave(parent,ex,name);
			}
		}

		/* ------------------------------------------------------------------ */

		public static bool IsAnimatedGif(string filename)
		{
			try
			{
				// Image.FromFile keeps the file in use until the image is disposed below; any
				// error, such as a missing or unreadable file, gives false.
				Image image = Image.FromFile(filename);
				FrameDimension dimension = new FrameDimension(image.FrameDimensionsList[0]);
				// Frames are counted along the first frame dimension, so any multi-frame image,
				// such as a multi-page TIFF, also returns true.
				int count = image.GetFrameCount(dimension);
				Util.DisposeImage(ref image);
				return (count>1);
			} catch {}
			return false;
		}

		/* ------------------------------------------------------------------ */

		public unsafe static Rectangle BitmapBounds(Bitmap bm)
		{
			Rectangle rect = new Rectangle(0,0,bm.Width,bm.Height);
			// Min values start at the far edge and max values at 0, so the first pixel with alpha
			// above 0 sets all four.
			int minX = bm.Width-1;
			int maxX = 0;
			int minY = bm.Height-1;
			int maxY = 0;
			try
			{
				int width=bm.Width;
				int height=bm.Height;
				// Locking as Format32bppArgb converts other formats for reading, so alpha is
				// always byte 3 of each pixel.
				BitmapData data = bm.LockBits(new Rectangle(0,0,width,height),ImageLockMode.ReadWrite,PixelFormat.Format32bppArgb);
				int stride = data.Stride;
				int offset = stride-width*4;
				byte* sp=(byte *)data.Scan0.ToPointer();
				for(int y=0; y<height; y++)
				{
					for(int x=0; x<width; x++)
					{
						if(*(sp+3)>0)
						{
							if(x<minX) minX=x;
							if(x>maxX) maxX=x;
							if(y<minY) minY=y;
							if(y>maxY) maxY=y;
						}
						sp+=4;
					}
					sp+=offset;
				}
				bm.UnlockBits(data);
			}
			catch
			{
				return rect;
			}
			// Example: opaque pixels only at (3,4) and (7,9) give (3, 4, 5, 6). When the test
			// fails, as for a fully transparent image, the full image rectangle is returned.
			if(maxX>minX && maxY>minY)
			{
				return new Rectangle(minX,minY,maxX-minX+1,maxY-minY+1);
			}
			return rect;
		}

			/* ------------------------------------------------------------------ */

		/// <summary>
		/// A transparent square image of the given size, for small previews.
		/// </summary>
		public static Bitmap TempImage(int size)
		{
			return NewImage(size, size, 96f, 96f);
		}

		public static Bitmap Clone(Bitmap srcImg, Rectangle rect)
		{
			// The source rectangle is in pixels and the target has the same size, so the region is
			// copied unscaled; parts of rect outside the source stay transparent.
			Bitmap bm = NewImage(srcImg, rect.Width, rect.Height);
			using (Graphics g = Graphics.FromImage(bm))
			{
				g.DrawImage(srcImg, new Rectangle(0, 0, rect.Width, rect.Height), rect, GraphicsUnit.Pixel);
			}
			return bm;
		}

		public static Bitmap Clone(Bitmap srcImg, RectangleF rect)
		{
			// Rectangle.Round rounds position and size separately, so (0.6, 0, 2.4, 3) becomes (1,
			// 0, 2, 3).
			return Clone(srcImg, Rectangle.Round(rect));
		}

		/// <summary>
		/// A copy with one extra pixel on each side that repeats the edge colours.
		/// </summary>
		public static Bitmap CloneWithEdge1(Bitmap srcImg)
		{
			return CloneMetAntialiasRandje(srcImg);
		}

		/// <summary>
		/// Replaces the image by a copy with a transparent one-pixel border, so that its edges are
		/// smoothed when it is drawn turned.
		/// </summary>
		public static void CloneWithEdge2(ref Bitmap srcImg)
		{
			// The image is drawn at (1,1) into a transparent bitmap 2 pixels larger, so a 10x10
			// image becomes 12x12 with a transparent outer ring.
			Bitmap bm = NewImage(srcImg, srcImg.Width + 2, srcImg.Height + 2);
			using (Graphics g = Graphics.FromImage(bm))
			{
				g.DrawImage(srcImg, new Rectangle(1, 1, srcImg.Width, srcImg.Height), 0, 0, srcImg.Width, srcImg.Height, GraphicsUnit.Pixel);
			}
			// The old bitmap is disposed and the caller's variable replaced, so other references
			// to the old one must not be used.
			srcImg.Dispose();
			srcImg = bm;
		}

		/* ------------------------------------------------------------------ */

		public static void MakeTransparent(Bitmap srcImg)
		{
			Clear(srcImg, TransparentColor);
		}

		public static void MakeTransparent(Bitmap srcImg, Rectangle rect)
		{
			// Clipping to the image first makes a rectangle that is partly or wholly off the image
			// a partial or empty clear instead of a LockBits error.
			rect.Intersect(new Rectangle(0, 0, srcImg.Width, srcImg.Height));
			if (rect.Width > 0 && rect.Height > 0)
				Clear(srcImg, rect, TransparentColor);
		}

		public static void MakeTransparent(Bitmap srcImg, RectangleF rect)
		{
			MakeTransparent(srcImg, Rectangle.Round(rect));
		}

		/// <summary>
		/// Pixels other than the red, green and blue of color become transparent, so a drawing in
		/// color keeps only its strokes (the threshold and vector effects pass their drawing colour).
		/// </summary>
		public static unsafe void MakeTransparent(Bitmap srcImg, Color color)
		{
			BitmapData data = srcImg.LockBits(new Rectangle(0, 0, srcImg.Width, srcImg.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			// Each row pointer is computed from Scan0 + y*Stride, so row padding needs no separate
			// skip.
			for (int y = 0; y < srcImg.Height; y++)
			{
				byte* p = (byte*)data.Scan0.ToPointer() + y * data.Stride;
				for (int x = 0; x < srcImg.Width; x++, p += 4)
				{
					// The match is exact, with no tolerance; matching pixels keep their alpha, and
					// other pixels keep their RGB and only lose alpha, so mixed edge colours also
					// become transparent.
					if (p[2] != color.R || p[1] != color.G || p[0] != color.B)
						p[3] = 0;
				}
			}
			srcImg.UnlockBits(data);
		}

		/// <summary>
		/// Turns the mask into a picture of colorImg: each mask pixel takes the colour of colorImg
		/// and keeps as much of its own opacity as it is dark, so black shows colorImg and white
		/// becomes transparent. Both images have the same size.
		/// </summary>
		public static unsafe void MakeTransparent(Bitmap colorImg, Bitmap mask)
		{
			int width = Math.Min(colorImg.Width, mask.Width);
			int height = Math.Min(colorImg.Height, mask.Height);
			BitmapData cData = colorImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			BitmapData mData = mask.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			for (int y = 0; y < height; y++)
			{
				byte* c = (byte*)cData.Scan0.ToPointer() + y * cData.Stride;
				byte* m = (byte*)mData.Scan0.ToPointer() + y * mData.Stride;
				for (int x = 0; x < width; x++, c += 4, m += 4)
				{
					// The gray level must be taken before the colour bytes are overwritten below;
					// only the area both images share is processed.
					int gray = (m[0] + m[1] + m[2]) / 3;
					// New alpha = mask alpha * (255 - gray) * colour alpha / 65025. Example: an
					// opaque mask pixel of gray 64 over an opaque colour pixel gives
					// 255*191*255/65025 = 191. The largest product, 255 cubed, fits in an int.
					m[3] = (byte)(m[3] * (255 - gray) * c[3] / (255 * 255));
					m[0] = c[0];
					m[1] = c[1];
					m[2] = c[2];
				}
			}
			colorImg.UnlockBits(cData);
			mask.UnlockBits(mData);
		}

		/// <summary>
		/// Gives dstImg the alpha of srcImg; both have the same size.
		/// </summary>
		public static unsafe void CopyAlpha(Bitmap srcImg, Bitmap dstImg)
		{
			// Only the area both images share is copied, and the RGB of dstImg is left as it was.
			int width = Math.Min(srcImg.Width, dstImg.Width);
			int height = Math.Min(srcImg.Height, dstImg.Height);
			BitmapData sData = srcImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			BitmapData dData = dstImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			for (int y = 0; y < height; y++)
			{
				byte* s = (byte*)sData.Scan0.ToPointer() + y * sData.Stride;
				byte* d = (byte*)dData.Scan0.ToPointer() + y * dData.Stride;
				for (int x = 0; x < width; x++, s += 4, d += 4)
					d[3] = s[3];
			}
			srcImg.UnlockBits(sData);
			dstImg.UnlockBits(dData);
		}

		/* ------------------------------------------------------------------ */

		public static void Save(StaticVariables staticVariables, Bitmap bm, string name, string format, int quality, int threshold, int dithering)
		{
			// staticVariables is not used; the main Save runs with no parent window and language
			// 0.
			Save(null, 0, bm, name, format, quality, threshold, dithering);
		}

		/// <summary>
		/// Asks the JPG quality (1..100) in the preview dialog; false when the dialog is cancelled.
		/// </summary>
		public static bool JPGQuality(IWin32Window owner, ref PreviewForm1 form, StaticVariables staticVariables, Bitmap bm, ref int quality)
		{
			// The form is created on first use and handed back by ref, so the caller can reuse it
			// on later calls; staticVariables matters only when the form is created.
			if (form == null)
				form = new PreviewForm1(staticVariables, null, null);
			JPGQuality filter = new JPGQuality();
			filter.info.Int1 = quality;
			form.Filter = filter;
			form.Image = bm;
			if (form.ShowDialog() != DialogResult.OK)
				return false;
			// quality changes only on OK; after a cancel it keeps its value.
			quality = filter.info.Int1;
			return true;
		}

		/// <summary>
		/// Asks the GIF transparency threshold and dithering level in the preview dialog; false
		/// when the dialog is cancelled.
		/// </summary>
		public static bool GIFQuality(IWin32Window owner, ref PreviewForm2 form, StaticVariables staticVariables, Bitmap bm, ref int threshold, ref int dithering)
		{
			if (form == null)
				form = new PreviewForm2(staticVariables, null, null);
			// threshold and dithering seed the filter and are read back from info.Int1 and
			// info.Int2 only when the dialog returns OK.
			GIFQuality filter = new GIFQuality(threshold, dithering);
			form.Filter = filter;
			form.Image = bm;
			if (form.ShowDialog() != DialogResult.OK)
				return false;
			threshold = filter.info.Int1;
			dithering = filter.info.Int2;
			return true;
		}
			/* ------------------------------------------------------------------ */

		/// <summary>
		/// Asks a file name (starting beside path) and writes the vector layers as SVG of the
		/// given size: paths, polygons (smoothed when curve) and circles in their colours, bitmap
		/// layers as embedded PNG, on a background rectangle when background is set.
		/// </summary>
		public static void ExportAsSVG(IWin32Window owner, string path, System.Collections.Generic.List<LayerInfo> layers, Size size, Color backColor, bool background, StaticVariables staticVariables)
		{
			// Null layers return before any dialog is shown, and a cancelled dialog writes
			// nothing.
			if (layers == null) return;
			using (SaveFileDialog dialog = new SaveFileDialog())
			{
				dialog.Filter = "SVG (*.svg)|*.svg";
				if (!string.IsNullOrEmpty(path))
				{
					// A path that is a directory is used as it is, otherwise its parent; a file
					// name is suggested only when path is an existing file, with the extension
					// changed to .svg.
					dialog.InitialDirectory = Directory.Exists(path) ? path : Path.GetDirectoryName(path);
					if (File.Exists(path)) dialog.FileName = Path.GetFileNameWithoutExtension(path) + ".svg";
				}
				if (dialog.ShowDialog(owner) != DialogResult.OK) return;
				// File.WriteAllText writes UTF-8 without a byte order mark, matching the encoding
				// in the XML header.
				File.WriteAllText(dialog.FileName, GetSVG(layers, size, backColor, background));
			}
		}

		public static string GetSVG(System.Collections.Generic.List<LayerInfo> layers, Size size, Color backColor, bool background)
		{
			// The invariant culture makes numbers use '.' as the decimal separator, which SVG
			// requires in any locale.
			System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.InvariantCulture;
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.AppendFormat(ci, "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<svg xmlns=\"http://www.w3.org/2000/svg\" xmlns:xlink=\"http://www.w3.org/1999/xlink\" width=\"{0}\" height=\"{1}\">\n", size.Width, size.Height);
			if (background)
				sb.AppendFormat("<rect width=\"100%\" height=\"100%\" fill=\"{0}\"/>\n", ColorSpace.ColorSpaceConverter.Color2HEX(backColor));
			foreach (LayerInfo li in layers)
			{
				if (li == null) continue;
				string fill = ColorSpace.ColorSpaceConverter.Color2HEX(li.color);
				System.Drawing.Drawing2D.GraphicsPath gp = null;
				// Each layer writes at most one element, tried in this order: path, then 3 or more
				// points, then bitmap, then ellipse. The path is cloned and the clone disposed, so
				// li.path is not altered. Example ellipse: rect (10, 20, 40, 30) gives cx 30, cy
				// 35, rx 20, ry 15.
				if (li.path != null)
					gp = (System.Drawing.Drawing2D.GraphicsPath)li.path.Clone();
				else if (li.points != null && li.points.Length > 2)
				{
					gp = new System.Drawing.Drawing2D.GraphicsPath();
					if (li.curve) gp.AddClosedCurve(li.points);
					else gp.AddPolygon(li.points);
				}
				if (gp != null)
				{
					sb.AppendFormat("<path fill=\"{0}\" d=\"{1}\"/>\n", fill, GetSVGPathData(gp));
					gp.Dispose();
				}
				else if (li.bm != null)
				{
					// A bitmap layer is embedded as a base64 PNG data URI at li.x, li.y in its own
					// pixel size.
					using (MemoryStream ms = new MemoryStream())
					{
						li.bm.Save(ms, ImageFormat.Png);
						sb.AppendFormat(ci, "<image x=\"{0}\" y=\"{1}\" width=\"{2}\" height=\"{3}\" xlink:href=\"data:image/png;base64,{4}\"/>\n", li.x, li.y, li.bm.Width, li.bm.Height, Convert.ToBase64String(ms.ToArray()));
					}
				}
				else if (li.rect.Width > 0 && li.rect.Height > 0)
					sb.AppendFormat(ci, "<ellipse fill=\"{0}\" cx=\"{1}\" cy=\"{2}\" rx=\"{3}\" ry=\"{4}\"/>\n", fill, li.rect.X + li.rect.Width / 2, li.rect.Y + li.rect.Height / 2, li.rect.Width / 2, li.rect.Height / 2);
			}
			sb.Append("</svg>\n");
			return sb.ToString();
		}

		/// <summary>
		/// SVG path data of a GraphicsPath: M at a figure start, L for lines, C for beziers, Z
		/// where a figure closes.
		/// </summary>
		public static string GetSVGPathData(System.Drawing.Drawing2D.GraphicsPath gp)
		{
			System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.InvariantCulture;
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			PointF[] p = gp.PathPoints;
			byte[] t = gp.PathTypes;
			for (int i = 0; i < p.Length; i++)
			{
				// The low three bits are the PathPointType (0 Start, 1 Line, 3 Bezier); 0x80 is
				// the CloseSubpath flag, and other marker bits are masked off.
				int type = t[i] & 0x07;
				// 'C' goes before every third bezier point of a run. Example: Start then six
				// bezier points give "M p0 C p1 p2 p3 C p4 p5 p6"; the points between need no
				// letter.
				if (type == 0) sb.Append('M');
				else if (type == 1) sb.Append('L');
				else if (type == 3 && CountBezier(t, i) % 3 == 0) sb.Append('C');
				// Coordinates keep at most two decimals, with trailing zeros dropped.
				sb.AppendFormat(ci, "{0:0.##},{1:0.##} ", p[i].X, p[i].Y);
				// The close flag sits on the last point of a figure, so "Z" follows that point's
				// coordinates.
				if ((t[i] & 0x80) != 0) sb.Append("Z ");
			}
			// Trim removes the space left after the last coordinate or "Z".
			return sb.ToString().Trim();
		}

		// Number of bezier points before index i in the same run.
		private static int CountBezier(byte[] t, int i)
		{
			int n = 0;
			// The count stops at the start point or at a point that closes a subpath, so each
			// figure's bezier triples are counted on their own.
			for (int j = i - 1; j >= 0 && (t[j] & 0x07) == 3 && (t[j] & 0x80) == 0; j--) n++;
			return n;
		}
	}
}
