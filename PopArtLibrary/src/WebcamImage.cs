/*
 * Wraps one gallery image: either a captured webcam frame, marked by an empty path, or an image
 * file. The source is kept scaled to at most MAX_SIZE pixels and reloaded from the path when it is
 * null. The filtered result and the thumbnail are cached and rebuilt on demand. DisposeSrc frees
 * the source after first saving a webcam frame to a JPEG, so that later access can reload it
 * through path. Dispose frees every bitmap and deletes that saved file for webcam images.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;

using RenleZa;

namespace PopArtLibrary
{
	public class WebcamImage
	{
		public string path;
		/// <summary>
		/// Pixel-count cap; larger images are shrunk to about this area with the aspect ratio kept.
		/// </summary>
		private int MAX_SIZE = 1920000;// 1600 x 1200
		private Bitmap src = null, dst = null;
		public Bitmap thumb = null;
		private Size size = new Size(0, 0);
		/// <summary>
		/// Height of the rectangle the current thumbnail was built for.
		/// </summary>
		private int controlHeight = 0;
		private bool isWebcamImage = false;
		public bool remove = false;

		public WebcamImage(Bitmap newImg, string path)
		{
			this.src = ScaleImage(newImg);
			this.path = path;
			// path must not be null; webcam images keep this flag even after DisposeSrc fills
			// path.
			isWebcamImage = path.Length == 0;//empty if webcam image
		}

		/// <summary>
		/// A zero dimension means the size is not known yet and triggers GetSize.
		/// </summary>
		public int Width { get { if (size.Width == 0) GetSize();return size.Width; } }
		public int Height { get { if (size.Height == 0) GetSize();return size.Height; } }
		public Size Size { get { if (size.Width == 0 || size.Height == 0) GetSize();return size; } }

		private void GetSize()
		{
			try
			{
				// The file is opened only to compute its scaled size and is released immediately.
				if (src != null) size = new Size(src.Width, src.Height);
				else if (path.Length > 0) { using (Bitmap bm = MyImage.FromFile(path)) GetScaledSize(bm); }
			}
			catch (Exception ex) { MyMsgBox.ErrorBoxDev(ex); }
		}

		public Bitmap srcImg
		{
			get
			{
				if (src == null && path.Length > 0) 
				{
					Bitmap bm = MyImage.FromFile(path);
					// A file that fails to load flags the item for removal rather than throwing.
					if (bm == null) remove = true;
					else src = ScaleImage(bm);
				}
				return src;
			}
		}
		/// <summary>
		/// Unlike srcImg, this check never loads from disk.
		/// </summary>
		public bool SrcNull { get { if (src == null) return true;else return false; } }

		public Bitmap dstImg(IFilter filter1, IFilter filter2)
		{
			// The result is cached, so different filters have no effect until DisposeDst clears
			// it.
			if (dst == null) dst = GetImage(filter1, filter2);
			return dst;
		}

		public bool ThumbNull(Rectangle rect) { return thumb == null || controlHeight != rect.Height; }

		public Bitmap GetThumb(Rectangle rect, int d, bool dispose)
		{
			try
			{
				// When the control shrank, the existing thumbnail is scaled down instead of
				// reloading the source; a taller control falls through to a rebuild.
				if (thumb != null && rect.Height < controlHeight)
				{
					RectangleF newRect = Utility.FitPicture(rect, thumb.Width, thumb.Height, d, false);
					Resize resize = new Resize((int)newRect.Width, (int)newRect.Height, InterpolationMode.HighQualityBilinear);
					Bitmap bmp = resize.Apply(thumb);
					Utility.DisposeImage(ref thumb);
					thumb = bmp;
				}
				else if (thumb == null || controlHeight != rect.Height)
				{
					Utility.DisposeImage(ref thumb);
					bool tmp = false;
					if (src == null && path.Length > 0)
					{
						// With dispose set, the file is loaded unscaled only for this thumbnail
						// and freed afterwards. Otherwise srcImg loads a scaled copy and keeps it.
						if (dispose)
						{
							src = MyImage.FromFile(path);
							if (src != null) GetScaledSize(src);
							tmp = true;
						}
						else { Bitmap bm = srcImg; }//set size
					}
					if (src != null)
					{
						RectangleF newRect = Utility.FitPicture(rect, src.Width, src.Height, d, false);
						Resize resize = new Resize((int)newRect.Width, (int)newRect.Height, InterpolationMode.HighQualityBilinear);
						thumb = resize.Apply((Bitmap)src);
						if (tmp && dispose) Utility.DisposeImage(ref src);
					}
				}
			}
			catch (Exception ex) { MyMsgBox.ErrorBoxDev(ex); }
			// Recorded even after an error, so ThumbNull reports no rebuild for this height.
			controlHeight = rect.Height;
			return thumb;
		}

		private Bitmap ScaleImage(Bitmap newImg)
		{
			Bitmap bmp = newImg;
			try
			{
				if (bmp != null)
				{
					// For example, 3000x2000 is 6,000,000 pixels, so it is resized to 1697x1131.
					// The passed-in bitmap is disposed and replaced.
					if (bmp.Width * bmp.Height > MAX_SIZE)
					{
						GetScaledSize(bmp);
						Resize resize = new Resize(size.Width, size.Height, InterpolationMode.HighQualityBilinear);
						Bitmap tmpImg = resize.Apply(bmp);
						Utility.DisposeImage(ref bmp);
						bmp = tmpImg;
					}
					else size = new Size(bmp.Width, bmp.Height);
				}
			}
			catch (Exception ex) { MyMsgBox.ErrorBoxDev(ex); }
			return bmp;
		}

		private void GetScaledSize(Bitmap bm)
		{
			try
			{
				if (bm != null)
				{
					if (bm.Width * bm.Height > MAX_SIZE)
					{
						// Dividing both sides by the square root of the area ratio brings the area
						// down to the cap.
						double factor = Math.Sqrt((double)bm.Width * (double)bm.Height / MAX_SIZE);
						size = new Size((int)(bm.Width / factor), (int)(bm.Height / factor));
					}
					else size = new Size(bm.Width, bm.Height);
				}
			}
			catch (Exception ex) { MyMsgBox.ErrorBoxDev(ex); }
		}

		private Bitmap GetImage(IFilter filter1, IFilter filter2)
		{
			try
			{
				// Reading srcImg may load the file from path.
				if (srcImg == null) return null;

				if (filter1 != null)
				{
					// The filters are chained: filter2 runs on filter1's output, or on the source
					// if filter1 returned null, and the intermediate image is freed.
					Bitmap tmpImg1 = filter1.Apply(srcImg);
					if (filter2 != null)
					{
						if (tmpImg1 == null) tmpImg1 = filter2.Apply(srcImg);
						else//tmpImg1 != null
						{
							Bitmap tmpImg2 = filter2.Apply(tmpImg1);
							Utility.DisposeImage(ref tmpImg1);
							tmpImg1 = tmpImg2;
						}
					}
					return tmpImg1;
				}
				else if (filter2 != null) return filter2.Apply(srcImg);

			}
			catch (Exception ex) { MyMsgBox.ErrorBoxDev(ex); }
			// Without filters, or after an error, a copy of the source is returned, so dst never
			// shares the bitmap with src.
			return (Bitmap)srcImg.Clone();
		}

		public int GetPixels()
		{
			// This local shadows the size field; it counts pixels across the cached bitmaps.
			int size = 0;
			try
			{
				if (src != null) size += src.Width * src.Height;
				if (dst != null) size += dst.Width * dst.Height;
				if (thumb != null) size += thumb.Width * thumb.Height;
			}
			catch (Exception ex) { MyMsgBox.ErrorBoxDev(ex); }
			return size;
		}

		public void Dispose()
		{
			try
			{
				Utility.DisposeImage(ref src);
				Utility.DisposeImage(ref dst);
				Utility.DisposeImage(ref thumb);
				// Deletes only a webcam frame that DisposeSrc saved to disk.
				if (isWebcamImage && path.Length > 0) File.Delete(path);
			}
			catch (Exception ex) { MyMsgBox.ErrorBoxDev(ex); }
		}

		public void DisposeSrc(StaticVariables staticVariables)
		{
			try
			{
				//save webcam image one time
				if (isWebcamImage && path.Length == 0)
				{
					string path = Application.StartupPath + @"\ImageCache\";
					if (!Directory.Exists(path)) Directory.CreateDirectory(path);
					// Falls back to a temp subfolder if the application folder still does not
					// exist.
					if (!Directory.Exists(path)) path = Path.GetTempPath() + @"PartyBooth\";
					if (!Directory.Exists(path)) Directory.CreateDirectory(path);
					if (Directory.Exists(path))
					{
						// A GUID name keeps saved frames from colliding; from now on srcImg
						// reloads from this file.
						this.path = path + @"img_" + Guid.NewGuid().ToString() + ".jpg";
						MyImage.Save(staticVariables, src, this.path, "JPG", 100, 128, 7);
					}
				}
				Utility.DisposeImage(ref src);
			}
			catch (Exception ex) { MyMsgBox.ErrorBoxDev(ex); }
		}

		public void DisposeDst() 
		{
			Utility.DisposeImage(ref dst); 
		}

		public void DisposeThumb() { Utility.DisposeImage(ref thumb); }
	}
}
