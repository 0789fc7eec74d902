/*
 * Keeps one stroke style: a GDI+ Pen plus the settings for the brush that fills it, which can be a
 * solid colour, a hatch, a gradient, a shape pattern or an image texture. SetPen and SetBrush
 * store incoming settings, and UpdateBrush turns the active fill mode into pen.Brush. UpdateBrush
 * uses bounds and a cached pattern bitmap that UpdateBrush(Rectangle) discards when the size
 * changes. BrushPenIO writes the pen's fields and line style to XML or reads them back. Loading
 * does not rebuild the brush, so UpdateBrush has to run before drawing. The Draw methods stroke
 * shapes through the pen, optionally laying a solid gap-colour stroke underneath and stitches on
 * top.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml;

namespace RenleZa
{
	/// <summary>
	/// Pen and brush style pair. Colour, gap colour, hatch, gradient, pattern and texture settings
	/// are rebuilt into pen.Brush by UpdateBrush, and all of them round-trip through XML.
	/// </summary>
	public class BrushPen
	{
        /// <summary>
        /// Saved and loaded by name, but none of the Draw methods here read it or set it on the
        /// Graphics.
        /// </summary>
        public SmoothingMode smoothingMode = SmoothingMode.AntiAlias;
		/// <summary>
		/// A percentage passed to Util.GetAlpha. It is applied only in UpdateBrush's solid or hatch
		/// fallback. Gradient, pattern and texture brushes built here do not use it.
		/// </summary>
		public int opacity = 100;
        /// <summary>
        /// The drawing pen. Width, alignment, joins, caps and dash settings live only on this
        /// object, and BrushPenIO reads and writes them from it directly.
        /// </summary>
        public Pen pen=new Pen(Color.Black, 1);
        /// <summary>
        /// Scratch pen drawn under a dashed pen in gapColor, so that the gaps between dashes are
        /// filled. It is refreshed from pen before each use.
        /// </summary>
        private Pen solidPen = new Pen(Color.Black, 1);
		     
        /// <summary>
        /// Has an effect in the Draw methods only when pen.DashStyle is not Solid. With a solid
        /// dash style there are no gaps to fill.
        /// </summary>
        private bool useGapColor=false;

        /// <summary>
        /// The foreground colour. UpdateBrush's fallback rewrites its alpha from opacity, so the
        /// stored value changes after that call.
        /// </summary>
        private Color color=Color.Black;
        /// <summary>
        /// Used as the hatch background in UpdateBrush and as the colour of the underlay stroke in
        /// UpdateSolidPen. BrushPenIO stores it as BackColor.
        /// </summary>
        private Color gapColor=Color.White;
        // stitches: a thin dashed line in stitchColor drawn along the middle of the stroke
        private bool stitch=false;
        /// <summary>
        /// Only DrawLine(Point), DrawLines(Point[]) and DrawPath draw stitches. The PointF,
        /// ellipse, pie, polygon and closed-curve methods ignore the stitch setting.
        /// </summary>
        private Color stitchColor=Color.White;

        /// <summary>
        /// Consulted only when no gradient, pattern or texture brush was built. True gives a
        /// SolidBrush and false gives a HatchBrush.
        /// </summary>
        public bool solid=true;
        /// <summary>
        /// Drawn with color as foreground and gapColor as background.
        /// </summary>
        public HatchStyle hatchStyle=HatchStyle.BackwardDiagonal;
        /// <summary>
        /// The area used for the gradient brush and for rendering the pattern bitmap. It starts
        /// empty until SetBrush or UpdateBrush(Rectangle) sets it.
        /// </summary>
        public Rectangle bounds=new Rectangle(0,0,0,0);

        /// <summary>
        /// Takes effect in UpdateBrush only while mcGradient is non-null.
        /// </summary>
        public bool useGradient=false;
        /// <summary>
        /// Owned copy. SetBrush and the copy constructor create a new MCGradient rather than
        /// keeping the caller's instance.
        /// </summary>
        public MCGradient mcGradient;

        /// <summary>
        /// When true and no gradient is active, UpdateBrush uses imgPattern, rendering it from
        /// shape first if needed.
        /// </summary>
        public bool usePattern = false;
        /// <summary>
        /// Owned copy of the pattern shape. Its Apply(bounds) produces imgPattern.
        /// </summary>
        public Shape shape;
        /// <summary>
        /// Cached rendering of shape at the size of bounds. It is null until first needed or after
        /// a size change.
        /// </summary>
        public Bitmap imgPattern;

        /// <summary>
        /// Used only when neither a gradient nor a pattern is active. BrushPenIO neither saves nor
        /// restores a texture.
        /// </summary>
        public bool useImage = false;
        /// <summary>
        /// Owned clone of the bitmap passed to SetBrush.
        /// </summary>
        public Bitmap imgTexture;

		/// <summary>
		/// Fields keep their initial values. The pen already strokes solid black at width 1, and
		/// opacity is folded into colour only once UpdateBrush runs.
		/// </summary>
		public BrushPen()
		{
		}

        /// <summary>
        /// No separate field exists, so the width read back here and saved by BrushPenIO is always
        /// pen.Width.
        /// </summary>
        public float Width
        {
            set
            {
                this.pen.Width=value;
            }
            get
            {
                return this.pen.Width;
            }
        }
 
        /// <summary>
        /// The getter returns the stored field, which UpdateBrush may have given a new alpha.
        /// </summary>
        public Color Color
        {
            get
            {
                return this.color;
            }
            set
            {
                this.color=value;
                // The colour is pushed straight onto the pen, which also replaces any brush the
                // pen held until UpdateBrush runs again.
                this.pen.Color = value;
            }
        }

        /// <summary>
        /// Only the field is stored. A hatch background or gap stroke picks the new value up at the
        /// next UpdateBrush or Draw call.
        /// </summary>
        public Color GapColor
        {
            get
            {
                return this.gapColor;
            }
            set
            {
                this.gapColor=value;
            }
        }

        /// <summary>
        /// Read by every Draw method before deciding whether to draw the gap-colour underlay.
        /// </summary>
        public bool UseGapColor
        {
            set
            {
                this.useGapColor=value;
            }
            get
            {
                return this.useGapColor;
            }
        }

        /// <summary>
        /// Consumed only by the three Draw methods that call DrawStitch.
        /// </summary>
        public bool Stitch
        {
            get { return this.stitch; }
            set { this.stitch=value; }
        }

        public Color StitchColor
        {
            get { return this.stitchColor; }
            set { this.stitchColor=value; }
        }

        /// <summary>
        /// Saves the pen as the child element name of parent, or reads it from there.
        /// </summary>
        public void SetXML(bool save, XmlDocument xmlDoc, XmlElement parent, string name)
        {
            // The string returned by BrushPenIO is discarded. On save the element is appended
            // under parent, and on load it is looked up there by name.
            BrushPenIO(save, xmlDoc, parent, name);
        }

        /// <summary>
        /// Produces a full copy through the copy constructor, including clones of the bitmaps and
        /// new gradient and shape objects.
        /// </summary>
        public BrushPen Clone() 
        { 
            return new BrushPen(this);
        } 

        /// <summary>
        /// Deep copy. The pen, gradient, shape and bitmaps are cloned so that disposing either
        /// instance leaves the other usable. solidPen is not copied; it is rebuilt on demand.
        /// </summary>
        public BrushPen( BrushPen brushPen)
        {
            // Value fields are copied first. The reference-type fields are copied further down,
            // each only when the source has one, so nulls stay null.
            smoothingMode=brushPen.smoothingMode;
            opacity = brushPen.opacity;
            // Pen.Clone gives an independent pen that carries over width, dash settings and the
            // current brush.
            pen=(Pen)brushPen.pen.Clone();
            
            this.useGapColor=brushPen.useGapColor;
            this.stitch=brushPen.stitch;
            this.stitchColor=brushPen.stitchColor;

            color=brushPen.color;
            gapColor=brushPen.gapColor;

            solid=brushPen.solid;
            hatchStyle=brushPen.hatchStyle;
            // Rectangle is a struct, so bounds is copied by value.
            bounds=brushPen.bounds;

            useGradient=brushPen.useGradient;

            if(brushPen.mcGradient !=null)
            {
                // The MCGradient copy constructor gives this instance its own gradient to dispose.
                mcGradient=new MCGradient(brushPen.mcGradient);
            }

            usePattern=brushPen.usePattern;

            if(brushPen.shape != null)
            {
                shape=new Shape(brushPen.shape);
            }

            if(brushPen.imgPattern != null)
            {
                imgPattern = (Bitmap)brushPen.imgPattern.Clone();
            }

            useImage=brushPen.useImage;

            if(brushPen.imgTexture != null)
            {
                imgTexture = (Bitmap)brushPen.imgTexture.Clone();
            }            
        }

        /// <summary>
        /// Each value goes through the property setters, so the colour is applied to pen as well.
        /// For example, (Color.Red, Color.White, 3, true) gives a 3-wide red pen whose dash gaps
        /// are painted white once the dash style is not Solid.
        /// </summary>
        public BrushPen( Color color, Color gapColor, float width, bool useGapColor)
        {
            this.Width=width;
            this.Color=color;
            this.GapColor=gapColor;
            this.UseGapColor=useGapColor;
        }

        /// <summary>
        /// The owned GDI+ objects are released here. solidPen is not disposed in this method.
        /// </summary>
        public void Dispose()
        {
            // References are left in place after disposal, so the instance must not be drawn with,
            // cloned or saved afterwards.
            if(pen!=null)
            {
                pen.Dispose();
            }          

            if(mcGradient!=null)
            {
                mcGradient.Dispose();
            }     
            if(shape!=null)
            {
                shape.Dispose();
            }     
            if(imgPattern!=null)
            {
                imgPattern.Dispose();
            }  
            if(imgTexture!=null)
            {
                imgTexture.Dispose();
            }  
        }

        public void SetPen(Pen aPen, bool aUseGapColor, Color aForeColor, Color aBackColor, bool aSolid, HatchStyle aHatchStyle, int aOpacity)
        {
            // The pen's properties are taken from aPen through MyGraphics.CopyPenProperties. aPen
            // itself is not stored.
            MyGraphics.CopyPenProperties(pen, aPen);
            useGapColor=aUseGapColor;
            color=aForeColor;
            gapColor=aBackColor;
            solid=aSolid;
            hatchStyle=aHatchStyle;
            opacity=aOpacity;
            
            // A gradient, pattern or image brush is kept as it is. Only solid and hatch brushes
            // depend on the values set above.
            if(!useGradient && !usePattern && !useImage)
            {
                UpdateBrush();
            }
        }

        /// <summary>
        /// Stores the brush settings. The gradient, shape or texture is replaced only when update
        /// is true or when the active mode has no object yet. Only the first active mode in
        /// gradient, pattern, image order is copied.
        /// </summary>
        public void SetBrush(bool update, int aOpacity, Color aForeColor, Color aBackColor, Rectangle rect, bool aUseGradient, MCGradient aMCGradient, bool aUsePattern, Shape aShape, bool aUseImage, Bitmap aImgTexture)
        {
            // These scalar settings are always stored, even when the objects below are kept.
            opacity=aOpacity;
            color=aForeColor;
            gapColor=aBackColor;
            bounds=rect;
            useGradient=aUseGradient;
            usePattern=aUsePattern;
            useImage=aUseImage;

            // For example, with update false, useGradient true and an existing mcGradient, the
            // stored gradient stays even if aMCGradient differs. With update true, the argument
            // replaces it.
            if(update || (useGradient && mcGradient==null) || (usePattern && shape==null) || (useImage && imgTexture==null))
            {
                // If useGradient is true but aMCGradient is null, this branch is skipped and the
                // pattern branch can still run when usePattern is true.
                if(useGradient && aMCGradient!=null)
                {            
                    if (mcGradient!=null)
                        mcGradient.Dispose();

                    // The caller keeps ownership of aMCGradient. Only a copy is stored.
                    mcGradient=new MCGradient(aMCGradient);
                }
                else if(usePattern && aShape!=null)
                {    
                    if (shape!=null)
                        shape.Dispose();

                    // A copy of aShape is stored, so the caller may dispose its own shape.
                    shape=new Shape(aShape);

                    if (imgPattern!=null)
                        imgPattern.Dispose();

                    // The pattern bitmap is rendered at the current bounds, so it must be rebuilt
                    // when bounds change.
                    imgPattern = shape.Apply(bounds);
                }
                else if(useImage && aImgTexture!=null)
                {
                    if (imgTexture!=null)
                        imgTexture.Dispose();

                    // The texture is cloned, so the caller's bitmap stays independent of this
                    // instance.
                    imgTexture = (Bitmap)aImgTexture.Clone();
                }
            }            

            // Runs whether or not an object was replaced, so new opacity or colours reach
            // pen.Brush.
            UpdateBrush();
        }

        /// <summary>
        /// For example, a move from (0,0,100,50) to (10,10,100,50) keeps the cached pattern. A
        /// change to (0,0,120,50) disposes it, and UpdateBrush re-renders it at the new size.
        /// </summary>
        public void UpdateBrush(Rectangle rect)
        {
            if (usePattern && shape!=null && imgPattern!=null && rect.Size!=bounds.Size)
            {
                imgPattern.Dispose();
                imgPattern = null;
            }
            // bounds is updated even when the size stays the same, so the gradient brush follows
            // the new position.
            bounds=rect;
            UpdateBrush();
        }
        
        /// <summary>
        /// Priority order is gradient, then pattern, then image texture, then a solid or hatch
        /// fallback. A mode that is enabled but has no object falls through to the fallback.
        /// </summary>
        public void UpdateBrush()
        {
            try
            {
                // A null brush at the end of the mode checks selects the solid or hatch fallback.
                Brush brush=null;

                if(useGradient && mcGradient!=null)
                {
                    // The gradient brush is built for the current bounds, so bounds must be set
                    // before this runs.
                    brush=mcGradient.GetGradientBrush(bounds);
                }
                else if(usePattern)
                {
                    
                    // Lazily renders the pattern after UpdateBrush(Rectangle) has dropped it or
                    // before it has ever been drawn.
                    if(imgPattern==null && shape!=null)
                    {
                        imgPattern = shape.Apply(bounds);
                    }

                    if(imgPattern!=null)
                    { 
                        // TextureBrush tiles the bitmap over the filled area by default.
                        brush = new TextureBrush(imgPattern);
                    }
                }
                else if(useImage && imgTexture!=null)
                {
                    // The texture is used at its own size, with no scaling to bounds.
                    brush = new TextureBrush(imgTexture);
                }

                // This is reached when no mode is enabled, and also when the enabled mode's object
                // or bitmap is missing.
                if(brush==null)
                {             
                    // Opacity is folded into the stored colour's alpha, so color and gapColor are
                    // rewritten each time, not only the brush.
                    color = Color.FromArgb(Util.GetAlpha(opacity), color.R, color.G, color.B);
                    gapColor = Color.FromArgb(Util.GetAlpha(opacity), gapColor.R, gapColor.G, gapColor.B);

                    // solid decides between a flat colour and a hatch made of color and gapColor.
                    if (solid)
                        brush=new SolidBrush(color);
                    else
                        brush=new HatchBrush(hatchStyle, color, gapColor);
                }

                // Assigning Brush makes the pen draw with this fill in place of the colour set
                // through the Color property.
                pen.Brush=brush;
            }
            catch(Exception err)
            {
                // If building a brush throws, the error is reported and pen.Brush keeps its
                // previous value.
                MyMessageBox.ErrorBoxDev(err);
            }
        }
     
        /// <summary>
        /// String front end. On save it returns the inner XML of a "Pen" element. On load it wraps
        /// innerXml in Parent/Pen so the node-based overload can find it, and it returns "" for
        /// empty input. The load path always returns "".
        /// </summary>
        public string BrushPenIO(bool save, string innerXml)
        {
            try
            {
                if(save)
                {
                    XmlDocument xmlDoc=new XmlDocument();
                    // No parent is passed, so the "Pen" element stays detached and only its inner
                    // XML is returned.
                    return BrushPenIO(save, xmlDoc, null, "Pen");
                }
                else
                {               
                    // A null innerXml throws here instead. The catch below reports it and "" is
                    // returned.
                    if(innerXml.Length==0)
                        return "";

                    XmlDocument xmlDoc=new XmlDocument();
                    // The wrapper is never added to xmlDoc. SelectSingleNode("Pen") in the node
                    // overload searches relative to xmlParent, so a detached tree is enough.
                    XmlElement xmlParent = xmlDoc.CreateElement(string.Empty, "Parent", string.Empty); 
                    XmlElement xmlPen = xmlDoc.CreateElement(string.Empty, "Pen", string.Empty); 

                    // Malformed innerXml throws when assigned. The error is reported and no field
                    // is changed.
                    xmlPen.InnerXml=innerXml;
                    xmlParent.AppendChild(xmlPen);

                    // The node overload's return value is ignored, because loading produces no
                    // string.
                    this.BrushPenIO(save, xmlDoc, xmlParent, "Pen");
                }
            }
            catch (Exception err)
            {
                MyMessageBox.ErrorBoxDev(err);
            }

            return "";
        }

        /// <summary>
        /// Shared save/load routine. Each XML.SetX call writes the field on save, or reads it back
        /// on load using the given default, so both directions must keep the same element names and
        /// order.
        /// </summary>
        public string BrushPenIO(bool save, XmlDocument xmlDoc, XmlNode xmlParent, string name)
        {
            XmlElement xmlPen=null;
            string ret="";

            try
            {
                if(save)
                {
                    // On save the element is created detached and attached to xmlParent only at
                    // the end, after all children are written.
                    xmlPen = xmlDoc.CreateElement(string.Empty, name, string.Empty);
                }
                else if(xmlParent!=null)
                {
                    // If the named child is missing, xmlPen is null and the reads below rely on
                    // the XML helpers' handling of a null node. Any exception is reported and an
                    // empty string is returned.
                    xmlPen = (XmlElement)xmlParent.SelectSingleNode(name);
                }
                else
                {
                    // Loading without a parent node changes nothing and returns "".
                    return ret;
                }

                float fVal;
                string sVal="";

                // The current value's name is placed in sVal so that save writes it. On load the
                // helper supplies the stored text or "AntiAlias".
                sVal = Enum.GetName(typeof(SmoothingMode), smoothingMode);
                XML.SetString(save, xmlDoc, xmlPen, "SmoothingMode", ref sVal, "AntiAlias");
                if(!save)
                {
                    // Enum.Parse ignores case. An unknown name throws, which ends the load in the
                    // outer catch and leaves the fields read before it already changed.
                    smoothingMode=(SmoothingMode)Enum.Parse(typeof(SmoothingMode), sVal, true);
                }

                // These fields are plain variables, so they can be passed by ref directly and need
                // no temporary.
                XML.SetInt(save, xmlDoc, xmlPen, "Opacity", ref opacity, 100);
                XML.SetColor(save, xmlDoc, xmlPen, "ForeColor", ref color, Color.Black);
                XML.SetColor(save, xmlDoc, xmlPen, "BackColor", ref gapColor, Color.White);
                XML.SetBool(save, xmlDoc, xmlPen, "UseGapColor", ref useGapColor, false);
                XML.SetBool(save, xmlDoc, xmlPen, "Stitch", ref stitch, false);
                XML.SetColor(save, xmlDoc, xmlPen, "StitchColor", ref stitchColor, Color.White);
                XML.SetBool(save, xmlDoc, xmlPen, "Solid", ref solid, true);

                // HatchStyle has aliases that share values, so Enum.GetName may write any of the
                // names for the same value.
                sVal = Enum.GetName(typeof(HatchStyle), hatchStyle);  
                XML.SetString(save, xmlDoc, xmlPen, "HatchStyle", ref sVal, "BackwardDiagonal");
                if(!save)
                {
                    hatchStyle=MyGraphics.GetHatchStyle(sVal);
                }

                // Properties cannot be passed by ref, so each pen property goes through a local
                // and is assigned back only on load.
                fVal = pen.Width;
                XML.SetFloat(save, xmlDoc, xmlPen, "Width", ref fVal, 1);
                if(!save)
                {
                    pen.Width=fVal;
                }
                
                sVal = Enum.GetName(typeof(PenAlignment), pen.Alignment);  
                XML.SetString(save, xmlDoc, xmlPen, "PenAlignment", ref sVal, "Center");
                if(!save)
                {
                    pen.Alignment=MyGraphics.GetPenAlignment(sVal);
                }
   
                XmlElement xmlLineStyle;

                if(save)
                {
                    // Join, cap and dash settings are grouped in a LineStyle child element, and on
                    // load they are read from that same child.
                    xmlLineStyle = xmlDoc.CreateElement(string.Empty, "LineStyle", string.Empty);
                    xmlPen.AppendChild(xmlLineStyle);
                }
                else
                {
                    xmlLineStyle = (XmlElement)xmlPen.SelectSingleNode("LineStyle");
                }
                
                sVal = Enum.GetName(typeof(LineJoin), pen.LineJoin);
                // Each pen enum is written by name and read back with case-insensitive Enum.Parse,
                // so an unknown stored name throws into the outer catch.
                XML.SetString(save, xmlDoc, xmlLineStyle, "LineJoin", ref sVal, "MiterClipped");
                if(!save)
                {
                    pen.LineJoin=(LineJoin)Enum.Parse(typeof(LineJoin), sVal, true); 
                }

                fVal = pen.MiterLimit;
                XML.SetFloat(save, xmlDoc, xmlLineStyle, "MiterLimit", ref fVal, 10);
                if(!save)
                {
                    pen.MiterLimit = fVal;
                }
     
                sVal = Enum.GetName(typeof(LineCap), pen.StartCap);
                XML.SetString(save, xmlDoc, xmlLineStyle, "StartCap", ref sVal, "Flat");
                if(!save)
                {
                    pen.StartCap=(LineCap)Enum.Parse(typeof(LineCap), sVal, true); 
                }
                
                sVal = Enum.GetName(typeof(LineCap), pen.EndCap);
                XML.SetString(save, xmlDoc, xmlLineStyle, "EndCap", ref sVal, "Flat");
                if(!save)
                {
                    pen.EndCap=(LineCap)Enum.Parse(typeof(LineCap), sVal, true); 
                }

                sVal = Enum.GetName(typeof(DashCap), pen.DashCap);
                XML.SetString(save, xmlDoc, xmlLineStyle, "DashCap", ref sVal, "Flat");
                if(!save)
                {
                    pen.DashCap=(DashCap)Enum.Parse(typeof(DashCap), sVal, true); 
                }

                sVal = Enum.GetName(typeof(DashStyle), pen.DashStyle);
                XML.SetString(save, xmlDoc, xmlLineStyle, "DashStyle", ref sVal, "Solid");
                if(!save)
                {
                    pen.DashStyle=(DashStyle)Enum.Parse(typeof(DashStyle), sVal, true); 
                }

                fVal=pen.DashOffset;
                XML.SetFloat(save, xmlDoc, xmlLineStyle, "DashOffset", ref fVal, 0);
                if(!save)
                {
                    pen.DashOffset=fVal;
                }

                // The dash array is stored only for Custom dashes. It is written as Length
                // followed by Dash0..DashN-1.
                if(pen.DashStyle == DashStyle.Custom)
                {                
                    // On load pen.DashStyle has just been read above, so this block runs only when
                    // the stored style is Custom.
                    try
                    {
                        if(save)
                        {
                            // Without a pattern, no DashPattern element is written. On load, that
                            // leads to the Solid fallback below.
                            if(pen.DashPattern!=null)
                            {
                                XmlElement xmlDashPattern;
                                xmlDashPattern = xmlDoc.CreateElement(string.Empty, "DashPattern", string.Empty);
                                xmlLineStyle.AppendChild(xmlDashPattern);

                                int penDashPattern = pen.DashPattern.Length;
                                // Length is written before the entries so the reader can size the
                                // array. For example, {3, 1} is saved as Length 2, Dash0 3 and
                                // Dash1 1.
                                XML.SetInt(save, xmlDoc, xmlDashPattern, "Length", ref penDashPattern, 0);

                                for(int i=0; i<penDashPattern; i++)
                                {
                                    float fValue = pen.DashPattern[i];
                                    XML.SetFloat(save, xmlDoc, xmlDashPattern, "Dash"+i.ToString(), ref fValue, 1);
                                }
                            }
                        }
                        else
                        {
                            // Stays 0 when the DashPattern element is absent, which selects the
                            // Solid fallback.
                            int penDashPattern=0;
                            XmlElement xmlDashPattern = (XmlElement)xmlLineStyle.SelectSingleNode("DashPattern");
                
                            if(xmlDashPattern!=null)
                            {
                                XML.SetInt(save, xmlDoc, xmlDashPattern, "Length", ref penDashPattern, 0);
                            }

                            if(penDashPattern>0)
                            {
                                float[] fArray = new float[penDashPattern];
                
                                for(int i=0; i<penDashPattern; i++)
                                {
                                    // An entry missing from the XML reads as 1, so the array keeps
                                    // the stored length.
                                    float fValue=1;
                                    XML.SetFloat(save, xmlDoc, xmlDashPattern, "Dash"+i.ToString(), ref fValue, 1);
                                    fArray[i]=fValue;
                                }
                                pen.DashPattern=fArray;
                            }
                            else
                            {
                                // A Custom style with no stored pattern has no dashes to use, so
                                // the pen falls back to Solid. The same fallback is applied when
                                // reading fails.
                                pen.DashStyle=DashStyle.Solid;
                            }                           
                        }
                    }
                    catch(Exception err)
                    {           
                        MyMessageBox.ErrorBoxDev(err);
                        pen.DashStyle=DashStyle.Solid;
                    }
                }

                
                if(save)
                {
                    // Only the object of an active mode is written. An inactive gradient or shape
                    // is not saved even when present.
                    if(mcGradient!=null && this.useGradient)
                    {
                        XML.AppendChild(xmlDoc, xmlPen, "MCGradient", mcGradient.Save());
                    }

                    if(shape!=null && this.usePattern)
                    {
                        XML.AppendChild(xmlDoc, xmlPen, "Shape", shape.Save());
                    }
                }
                else
                {
                    // All fill modes are cleared before loading. A gradient wins over a shape, and
                    // an image texture is never restored from XML.
                    this.useGradient=false;
                    this.usePattern=false;
                    this.useImage=false;

                    try
                    {
                        string sMCGradient = "";
                        // An empty string means no gradient was saved.
                        XML.SetString(save, xmlDoc, xmlPen, "MCGradient", ref sMCGradient, "");
                        
                        if (sMCGradient.Length!=0)
                        {
                            // Built from the stored string. When parsing fails, the error is
                            // reported and useGradient stays false, so a saved shape can still
                            // load.
                            this.mcGradient = new MCGradient(sMCGradient);
                            this.useGradient = true;
                        }
                    }
                    catch(Exception err)
                    {
                        MyMessageBox.ErrorBoxDev(err);
                    }

                    // The shape is read only when no gradient was restored, matching the save
                    // side, where a gradient and a shape are both written only when both modes
                    // were active.
                    if(!this.useGradient)
                    {
                        try
                        {
                            string sShape = "";
                            XML.SetString(save, xmlDoc, xmlPen, "Shape", ref sShape, "");
                        
                            if (sShape.Length!=0)
                            {
                                // The shape is constructed with EffectType.Shape and the stored
                                // string.
                                this.shape = new Shape(EffectType.Shape, sShape);
                                // The cached bitmap belongs to the previous shape, so it is
                                // dropped and UpdateBrush renders the new one at the current
                                // bounds.
                                if (this.imgPattern!=null)
                                {
                                    this.imgPattern.Dispose();
                                    this.imgPattern = null;
                                }
                                this.usePattern = true;
                            }
                        }
                        catch(Exception err)
                        {
                            MyMessageBox.ErrorBoxDev(err);
                        }
                    }
                }               

                if(save)
                {
                    // When xmlParent is null, which is the string save path, the element stays
                    // detached and only its content is returned.
                    if (xmlParent != null)
                    {
                        xmlParent.AppendChild(xmlPen);
                    }
                    
                    // The returned string holds only the children of the element, not the
                    // element's own tag. The string overload's load path wraps it back in a "Pen"
                    // element.
                    ret=xmlPen.InnerXml;
                }
            }
            catch(Exception err)
            {
                MyMessageBox.ErrorBoxDev(err);
            }

            // On load ret is still "". pen.Brush has not been rebuilt from the loaded colours or
            // modes, so UpdateBrush must be called before drawing.
            return ret;
        }

        /// <summary>
        /// Prepares the underlay stroke. Properties are copied first and then overridden, because
        /// copying after the overrides would restore the dashed style.
        /// </summary>
        private void UpdateSolidPen()
        {
            try
            {
                // Copying on every call picks up any width, cap or join change made to pen since
                // the last draw.
                MyGraphics.CopyPenProperties(this.solidPen, pen);
                this.solidPen.DashStyle=DashStyle.Solid;
                // Setting Color gives solidPen a flat brush, so the underlay shows plain gapColor
                // even when pen uses a gradient or texture.
                this.solidPen.Color=this.gapColor;
            }
            catch(Exception err)
            {
                MyMessageBox.ErrorBoxDev(err);
            }
        }
        
        // DRAWING
        /// <summary>
        /// Draws the stitches along gp (and disposes it): dashes a quarter of the pen wide.
        /// </summary>
        private void DrawStitch(Graphics g, GraphicsPath gp)
        {
            // The stitch width is a quarter of the pen width with a floor of 1. For example, width
            // 8 gives 2, and width 2 gives 0.5, raised to 1.
            Pen stitchPen=new Pen(this.stitchColor, Math.Max(1f, this.pen.Width/4));
            stitchPen.DashStyle=DashStyle.Dash;
            g.DrawPath(stitchPen, gp);
            stitchPen.Dispose();
            // gp is disposed here, so callers must pass a path they do not need afterwards.
            gp.Dispose();
        }

        public void DrawLine(System.Drawing.Graphics g, Point point1, Point point2)
        {
            try
            {
                // When gap colour is on, the solid gap-colour stroke is drawn first so that the
                // dashes land on top of it.
                if(this.useGapColor && this.pen.DashStyle != DashStyle.Solid)
                {
                    // Refreshed just before use, so the underlay matches pen's current geometry
                    // and gapColor.
                    UpdateSolidPen();
                    g.DrawLine(this.solidPen, point1, point2);
                    g.DrawLine(pen, point1, point2);
                }
    
                // Like the other Draw methods, the pen is drawn once inside the gap branch and
                // once after it.
                g.DrawLine(pen, point1, point2);
                if(this.stitch)
                {
                    // A fresh path is built from the two points because DrawStitch disposes
                    // whatever it receives.
                    GraphicsPath gp=new GraphicsPath();
                    gp.AddLine(point1, point2);
                    DrawStitch(g, gp);
                }
            }
            catch(Exception err)
            {
                MyMessageBox.ErrorBoxDev(err);
            }
        }

        public void DrawLine(System.Drawing.Graphics g, PointF point1, PointF point2)
        {
            try
            {
                // This overload draws no stitches even when stitch is set.
                if(this.useGapColor && this.pen.DashStyle != DashStyle.Solid)
                {
                    UpdateSolidPen();
                    g.DrawLine(solidPen, point1, point2);
                    g.DrawLine(pen, point1, point2);
                }
                
                // The pen is drawn without stitches in this overload as well.
                g.DrawLine(pen, point1, point2);
            }
            catch(Exception err)
            {
                MyMessageBox.ErrorBoxDev(err);
            }
        }
        
        public void DrawLines(System.Drawing.Graphics g, Point[] points)
        {
            try
            {
                // The underlay is drawn along the same points, so it covers exactly the stroke's
                // gaps.
                if(this.useGapColor && this.pen.DashStyle != DashStyle.Solid)
                {
                    UpdateSolidPen();
                    g.DrawLines(this.solidPen, points);
                    g.DrawLines(pen, points);
                }
                
                g.DrawLines(pen, points);
                if(this.stitch)
                {
                    // AddLines joins the points into one open figure, so the stitches follow the
                    // polyline across its corners.
                    GraphicsPath gp=new GraphicsPath();
                    gp.AddLines(points);
                    DrawStitch(g, gp);
                }
            }
            catch(Exception err)
            {
                MyMessageBox.ErrorBoxDev(err);
            }
        }
        
        public void DrawLines(System.Drawing.Graphics g, PointF[] points)
        {
            try
            {
                // The PointF polyline has the gap underlay but no stitch pass.
                if(this.useGapColor && this.pen.DashStyle != DashStyle.Solid)
                {
                    UpdateSolidPen();
                    g.DrawLines(this.solidPen, points);
                    g.DrawLines(pen, points);
                }
                
                g.DrawLines(pen, points);
            }
            catch(Exception err)
            {
                MyMessageBox.ErrorBoxDev(err);
            }
        }

        /// <summary>
        /// Ellipses get the optional gap underlay but no stitches.
        /// </summary>
        public void DrawEllipse(System.Drawing.Graphics g, float x, float y, float width, float height)
        {
            try
            {
                if(this.useGapColor && this.pen.DashStyle != DashStyle.Solid)
                {
                    UpdateSolidPen();
                    g.DrawEllipse(this.solidPen, x, y, width, height);
                    g.DrawEllipse(pen, x, y, width, height);
                }
                
                g.DrawEllipse(pen, x, y, width, height);
            }
            catch(Exception err)
            {
                MyMessageBox.ErrorBoxDev(err);
            }
        }

        public void DrawPath(Graphics g, GraphicsPath gp)
        {
            try
            {
                if(this.useGapColor && this.pen.DashStyle != DashStyle.Solid)
                {
                    UpdateSolidPen();
                    // The underlay is drawn along the same path, so every figure in gp gets its
                    // gaps filled.
                    g.DrawPath(this.solidPen, gp);
                    g.DrawPath(pen, gp);
                }
                
                g.DrawPath(pen, gp);
                if(this.stitch)
                {
                    // A clone is passed because DrawStitch disposes its path, and gp belongs to
                    // the caller.
                    DrawStitch(g, (GraphicsPath)gp.Clone());
                }
            }
            catch(Exception err)
            {
                MyMessageBox.ErrorBoxDev(err);
            }
        }
        
        public void DrawPie(Graphics g, float x, float y, float width, float height, 
            float startAngle, float sweepAngle)
        {
            try
            {
                // The gap underlay also traces the pie's radial edges, since DrawPie outlines both
                // the arc and the two radii.
                if(this.useGapColor && this.pen.DashStyle != DashStyle.Solid)
                {
                    UpdateSolidPen();
                    g.DrawPie(this.solidPen, x,y,width,height,startAngle,sweepAngle);
                    g.DrawPie(pen, x,y,width,height,startAngle,sweepAngle);
                }
                
                g.DrawPie(pen, x,y,width,height,startAngle,sweepAngle);
            }
            catch(Exception err)
            {
                MyMessageBox.ErrorBoxDev(err);
            }
        }

        /// <summary>
        /// The polygon is closed by DrawPolygon, so the underlay also covers the closing segment.
        /// </summary>
        public void DrawPolygon(Graphics g, PointF[] points)
        {
            try
            {
                if(this.useGapColor && this.pen.DashStyle != DashStyle.Solid)
                {
                    UpdateSolidPen();
                    g.DrawPolygon(this.solidPen, points);
                    g.DrawPolygon(pen, points);
                }
                
                g.DrawPolygon(pen, points);
            }
            catch(Exception err)
            {
                MyMessageBox.ErrorBoxDev(err);
            }
        }
        
        /// <summary>
        /// DrawClosedCurve uses GDI+'s default tension for both the underlay and the dashed stroke,
        /// so the two curves coincide.
        /// </summary>
        public void DrawClosedCurve(Graphics g, PointF[] points)
        {
            try
            {
                if(this.useGapColor && this.pen.DashStyle != DashStyle.Solid)
                {
                    UpdateSolidPen();
                    g.DrawClosedCurve(this.solidPen, points);
                    g.DrawClosedCurve(pen, points);
                }
                
                g.DrawClosedCurve(pen, points);
            }
            catch(Exception err)
            {
                MyMessageBox.ErrorBoxDev(err);
            }
        }
    }
}
