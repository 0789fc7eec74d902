/*
 * Builds and keeps the fill of a GDI+ Pen from one of four sources: a gradient, a pattern bitmap
 * rendered from a Shape, an image texture, or a plain solid or hatch colour. SetPen and SetBrush
 * store settings and source objects, and UpdateBrush then picks the first usable source to build
 * the brush it assigns to the pen. The bounds field is shared state that sizes both gradients and
 * rendered patterns. MyPenIO writes these settings to an XML element or reads them back, and
 * Dispose releases the pen and every image and source the instance holds.
 */
#region Using directives

using System;
using System.Drawing;
using System.Xml;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

#endregion

namespace RenleZa
{
	public class MyPen
	{
		public System.Drawing.Pen pen;					
		public SmoothingMode smoothingMode = SmoothingMode.AntiAlias;
		public int opacity = 100;
		public Color foreColor = Color.Black;
		public Color backColor = Color.White;
		public bool solid = true;
		public HatchStyle hatchStyle = HatchStyle.BackwardDiagonal;
		public Rectangle bounds = new Rectangle(0, 0, 0, 0);
		
		public bool useGradient;
		public MCGradient mcGradient;
		
		public bool usePattern;
		public Shape shape;
		public Bitmap imgPattern;
		
		public bool useImage;
		public Bitmap imgTexture;

		public MyPen()
		{
			CreatePen();
		}

		/// <summary>
		/// Builds its own MCGradient and Shape from the source's, and clones the pen and both
		/// bitmaps, so disposing one MyPen does not release the other's pen or bitmaps.
		/// </summary>
		public MyPen(MyPen myPen)
		{
			smoothingMode = myPen.smoothingMode;
			opacity = myPen.opacity;
			pen = (System.Drawing.Pen)myPen.pen.Clone();
			foreColor = myPen.foreColor;
			backColor = myPen.backColor;
			solid = myPen.solid;
			hatchStyle = myPen.hatchStyle;
			bounds = myPen.bounds;
			
			useGradient = myPen.useGradient;
			
			if (myPen.mcGradient != null)
				mcGradient = new MCGradient(myPen.mcGradient);
							
			usePattern = myPen.usePattern;
			
			if (myPen.shape != null)
				shape = new Shape(myPen.shape);
			
			if (myPen.imgPattern != null)
				imgPattern = (Bitmap)myPen.imgPattern.Clone();
			
			useImage = myPen.useImage;
			if (myPen.imgTexture != null)
				imgTexture = (Bitmap)myPen.imgTexture.Clone();
		}
		
		public void Dispose()
		{
			if (pen != null)
				pen.Dispose();
			
			if (mcGradient != null)
				mcGradient.Dispose();
			
			if (shape != null)
				shape.Dispose();
				
			if (imgPattern != null)
				imgPattern.Dispose();
			
			if (imgTexture != null)
				imgTexture.Dispose();
		}
				
		public void CreatePen()
		{
			pen = new System.Drawing.Pen(Color.Black, 2);		
		}
		
		/// <summary>
		/// Copies only the line geometry from aPen, not its brush. The brush is rebuilt only when
		/// no gradient, pattern or image mode is on, so an active fill mode keeps its current
		/// brush.
		/// </summary>
		public void SetPen(System.Drawing.Pen aPen, Color aForeColor, Color aBackColor, bool aSolid,
		                   HatchStyle aHatchStyle, int aOpacity)
		{
			pen.Width = aPen.Width;
			pen.LineJoin = aPen.LineJoin;
			pen.StartCap = aPen.StartCap;
			pen.EndCap = aPen.EndCap;
			pen.DashStyle = aPen.DashStyle;
			pen.DashCap = aPen.DashCap;
			
			foreColor = aForeColor;
			backColor = aBackColor;
			solid = aSolid;
			hatchStyle = aHatchStyle;
			opacity = aOpacity;
			
			if (!useGradient && !usePattern && !useImage)
				UpdateBrush();
		}
		
		public void SetBrush(bool update, int aOpacity, Color aForeColor, Color aBackColor,
		                     Rectangle rect,
		                     bool aUseGradient, MCGradient aMCGradient,
		                     bool aUsePattern, Shape aShape,
		                     bool aUseImage, Bitmap aImgTexture)
		{
			opacity = aOpacity;
			foreColor = aForeColor;
			backColor = aBackColor;
			bounds = rect;
			
			useGradient = aUseGradient;
			usePattern = aUsePattern;
			useImage = aUseImage;
			
			// Source objects are replaced only when update is forced or the active mode has no
			// object yet. With update false and a shape already stored, the old shape and its
			// rendered imgPattern are kept.
			if (update || (useGradient && (mcGradient == null)) ||
			    (usePattern && (shape == null)) || (useImage && (imgTexture == null)))
			{										
				// The else-if chain copies at most one source, with gradient first, then pattern,
				// then image.
				if (useGradient && (aMCGradient != null))					
				{
					if (mcGradient != null)
						mcGradient.Dispose();
					
					mcGradient = new MCGradient(aMCGradient);					
				}
				else if (usePattern && (aShape != null))	
				{
					if (shape != null)
						shape.Dispose();
					
					shape = new Shape(aShape);
					
					if (imgPattern != null)
						imgPattern.Dispose();
					
					// Renders the pattern bitmap at the bounds set above, so the new bounds must
					// be stored before this call.
					imgPattern = shape.Apply(bounds);
				}				
				else if (useImage && (aImgTexture != null))
				{
					if (imgTexture != null)
						imgTexture.Dispose();
					
					imgTexture = (Bitmap)aImgTexture.Clone();	
				}
			}

			UpdateBrush();
		}
		
		/// <summary>
		/// Drops the cached pattern bitmap only when the size changes, so UpdateBrush renders it
		/// again at the new size. For example, moving 100x50 bounds keeps the bitmap, but resizing
		/// to 200x50 renders it again.
		/// </summary>
		public void UpdateBrush(Rectangle rect)
		{
			if (usePattern && (shape != null) && (imgPattern != null) && (rect.Size != bounds.Size))
			{
				imgPattern.Dispose();
				imgPattern = null;
			}
			bounds = rect;
			UpdateBrush();
		}
		
		public void UpdateBrush()
		{
			Brush brush = null;			
			
			// Tries gradient, then pattern, then image. If the chosen source yields no brush, it
			// falls through to a solid or hatch colour.
			if (useGradient && (mcGradient != null))
			{
				brush = mcGradient.GetGradientBrush(bounds);
			}
			else if (usePattern)
			{
				// Renders the pattern lazily when no cached bitmap exists, for example after
				// UpdateBrush(Rectangle) or a load has cleared it.
				if ((imgPattern == null) && (shape != null))
					imgPattern = shape.Apply(bounds);
				
				if (imgPattern != null)
					brush = new TextureBrush(imgPattern);
			}
			else if (useImage && (imgTexture != null))
			{
				brush = new TextureBrush(imgTexture);
			}
			
			if (brush == null)
			{
				// Writes the alpha derived from opacity back into the stored colours, so they keep
				// that alpha after this call.
				foreColor = Color.FromArgb(Util.GetAlpha(opacity), foreColor.R, foreColor.G, foreColor.B);
				backColor = Color.FromArgb(Util.GetAlpha(opacity), backColor.R, backColor.G, backColor.B);
				
				if (solid)
					brush = new SolidBrush(foreColor);
				else
					brush = new HatchBrush(hatchStyle, foreColor, backColor);
			}
			
			pen.Brush = brush;
		}
		
		/// <summary>
		/// With save true it creates an element named by name, fills it, and appends it to
		/// xmlParent at the end. With save false it reads the child of xmlParent with that name.
		/// Any exception is caught and reported through MyMessageBox.ErrorBoxDev.
		/// </summary>
		public void MyPenIO(bool save, XmlDocument xmlDoc, XmlNode xmlParent, string name)
		{
			XmlElement xe = null;
				
			try
			{
				if (save)
				{
					xe = xmlDoc.CreateElement(string.Empty, name, string.Empty);
				}
				else
				{
					xe = (XmlElement)(xmlParent.SelectSingleNode(name));
				}
				
				// Each XML helper call both writes and reads through its ref argument. The enum's
				// current name is stored first so a save writes it, and on load the returned text
				// is parsed back.
				string str = "";
				str = Enum.GetName(typeof(SmoothingMode), smoothingMode);				
				XML.SetString(save, xmlDoc, xe, "SmoothingMode", ref str, "AntiAlias");
				if (!save)
					smoothingMode = (SmoothingMode)(Enum.Parse(typeof(SmoothingMode), str, true));
				
				XML.SetInt(save, xmlDoc, xe, "Opacity", ref opacity, 100);
				XML.SetColor(save, xmlDoc, xe, "ForeColor", ref foreColor, Color.Black);										
				XML.SetColor(save, xmlDoc, xe, "BackColor", ref backColor, Color.White);				
				XML.SetBool(save, xmlDoc, xe, "Solid", ref solid, true);				
				
				str = Enum.GetName(typeof(HatchStyle), hatchStyle);	
				XML.SetString(save, xmlDoc, xe, "HatchStyle", ref str, "BackwardDiagonal");
				if (!save)
					hatchStyle = Util.GetHatchStyle(str);
								
				float width = pen.Width;
				XML.SetFloat(save, xmlDoc, xe, "Width", ref width, 1);
				if (!save)
					pen.Width = width;
				
				XmlElement xe1;
				
				// Pen geometry is nested in a LineStyle child element.
				if (save)
				{
					xe1 = xmlDoc.CreateElement(string.Empty, "LineStyle", string.Empty);
					xe.AppendChild(xe1);
				}
				else
				{
					xe1 = (XmlElement)(xe.SelectSingleNode("LineStyle"));
				}
				
				str = Enum.GetName(typeof(LineJoin), pen.LineJoin);
				XML.SetString(save, xmlDoc, xe1, "LineJoin", ref str, "MiterClipped");
				if (!save)
					pen.LineJoin = (LineJoin)(Enum.Parse(typeof(LineJoin), str, true));
				
				str = Enum.GetName(typeof(LineCap), pen.StartCap);
				
				XML.SetString(save, xmlDoc, xe1, "StartCap", ref str, "Flat");
				if (!save)
					pen.StartCap = (LineCap)(Enum.Parse(typeof(LineCap), str, true));
				
				str = Enum.GetName(typeof(LineCap), pen.EndCap);
				XML.SetString(save, xmlDoc, xe1, "EndCap", ref str, "Flat");
				if (!save)
					pen.EndCap = (LineCap)(Enum.Parse(typeof(LineCap), str, true));
				
				str = Enum.GetName(typeof(DashStyle), pen.DashStyle);
				XML.SetString(save, xmlDoc, xe1, "DashStyle", ref str, "Solid");
				if (!save)
					pen.DashStyle = (DashStyle)(Enum.Parse(typeof(DashStyle), str, true));
				
				str = Enum.GetName(typeof(DashCap), pen.DashCap);
				XML.SetString(save, xmlDoc, xe1, "DashCap", ref str, "Flat");				
				if (!save)
					pen.DashCap = (DashCap)(Enum.Parse(typeof(DashCap), str, true));
	
				if (save)
				{										
					// Only the active gradient or pattern source is written; image textures are
					// not.
					if ((mcGradient != null) && useGradient)
						XML.AppendChild(xmlDoc, xe, "MCGradient", mcGradient.Save());
					
					if ((shape != null) && usePattern)
						XML.AppendChild(xmlDoc, xe, "Shape", shape.Save());
				}
				else
				{
					// After a load, image mode is always off. A gradient found in the XML takes
					// precedence, and a shape is tried only when no gradient was read.
					useGradient = usePattern = useImage = false;
					
					// Each source has its own try block, so a bad gradient entry is reported and
					// loading still goes on to the shape.
					try
					{
						str = "";
						XML.SetString(save, xmlDoc, xe, "MCGradient", ref str, "");
						if (str.Length > 0)
						{
							mcGradient = new MCGradient(str);
							useGradient = true;
						}
					}
					catch (Exception err) {MyMessageBox.ErrorBoxDev(err);}
					
					if (!useGradient)
					{
						try
						{
							str = "";
							XML.SetString(save, xmlDoc, xe, "Shape", ref str, "");
							if (str.Length > 0)
							{			
								shape = new Shape(EffectType.Shape, str);
								// Drops the old pattern bitmap so the next UpdateBrush renders one
								// from the loaded shape.
								if (imgPattern != null)
								{
									imgPattern.Dispose();
									imgPattern = null;
								}
								usePattern = true;
							}
						}
						catch (Exception err) {MyMessageBox.ErrorBoxDev(err);}
					}
				}
				
				if (save)
					xmlParent.AppendChild(xe);
			}
			catch (Exception err) {MyMessageBox.ErrorBoxDev(err);}
		}
	}
}
