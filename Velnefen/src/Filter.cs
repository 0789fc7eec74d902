/*
 * Base class for image effects. It holds the effect's parameter set in info, and beside it shared
 * state such as the border size, the brush mask index, opacity and a cached rendered layer;
 * subclasses override the IFilter members, which otherwise do nothing or forward to info. Pixel
 * work comes in through the Apply overloads. The selection-aware Apply takes a layer node and does
 * one of three things: draws the effect straight into the shape through Graphics, turns a
 * white-canvas pass into alpha for the TransparencyGradient type, or runs the plain Apply on the
 * shape's bounds and pastes that back through the shape path. Draw(Graphics, ...) keeps its
 * rendering in layerImg until an update is forced. ApplyBrush finishes a result with an opacity
 * blend, a mask texture and an optional border, and static helpers lock bitmaps and sample pixels
 * bilinearly or bicubically.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Xml;
using Velnefen;
using PopArtLibrary;

namespace RenleZa
{
	/// <summary>
	/// Subclasses must supply Init and Clone; most other members have a default that does nothing,
	/// returns null, 0 or -1, or forwards to info.
	/// </summary>
	public abstract class Filter : IFilter
	{
		// byte offsets of the channels in a Format32bppArgb pixel
		public const int R = 2, G = 1, B = 0, A = 3;
		// the flags of FilterInfo: brush use and preview use
		protected const bool USEBRUSH_NO = false, CAN_USE_PREVIEW_YES = true;
		// descriptions shared by the parameters of several effects
		protected const LanguageItem msgScale = LanguageItem.Scale, msgInverseColor = LanguageItem.Invert, msgSeparateColor = LanguageItem.borderColor,
			msgBackground = LanguageItem.Background, msgComplementColor0 = LanguageItem.complementColor, msgVariety = LanguageItem.variety,
			msgPreset = LanguageItem.preset, msgAngularEffect = LanguageItem.angular;
		/// <summary>
		/// Picks the display name through LP.Name, and the value TransparencyGradient selects the
		/// feathering branch of the selection Apply.
		/// </summary>
		protected EffectType   effectType = EffectType.Effect;//special effect
		/// <summary>
		/// The five colour parameters, the first black and the others white, are what Color1 to
		/// Color5 and ColorX read and write; Clone, Save, Open, Undo and Redo also go through this
		/// object.
		/// </summary>
		public  FilterInfo     info = new FilterInfo(EffectType.Effect,false,false,
			                          new ColorParameter(LanguageItem.Null,Color.Black,LanguageItem.Color,true),
			                          new ColorParameter(LanguageItem.Null,Color.White,LanguageItem.Color,true),
			                          new ColorParameter(LanguageItem.Null,Color.White,LanguageItem.Color,true),
			                          new ColorParameter(LanguageItem.Null,Color.White,LanguageItem.Color,true),
			                          new ColorParameter(LanguageItem.Null,Color.White,LanguageItem.Color,true));
		/// <summary>
		/// CheckColor moves colour 1 or 2 off this exact RGB value.
		/// </summary>
		protected Color        tpcColor = Color.FromArgb(255,255,254);//transparent color
		/// <summary>
		/// In this class only Draw(Graphics, ...) reads this field, when it composites layerImg;
		/// ApplyOpacity uses info.Opacity instead.
		/// </summary>
		public int             opacity = 100;//opacity, 0-100

		protected FilterIO     filterIO = new FilterIO();
		public bool            isPreview;
		/// <summary>
		/// Set to true only while the feathering branch of the selection Apply runs the effect on
		/// its white mask canvas, and reset afterwards.
		/// </summary>
		public bool            isSelection;
		public bool            exportLayers;//the effect adds its parts as layers (layerInfo)
		public List<LayerInfo> layerInfo = new List<LayerInfo>();
		public bool            isOnline;
		/// <summary>
		/// FullPath prefixes data file names with this value when isOnline is set.
		/// </summary>
		public string          serverPath = "";
		protected Random       rand = new Random();

		// Brush indexes reach 42 (StreetArtStencil's rendering modes), one mask each.
		private Bitmap[]        mask = new Bitmap[42];
		/// <summary>
		/// frameWidth and frameHeight are border sizes in pixels on each side: ApplyBrush grows its
		/// result by twice each, and DrawOrgImage places the source image at this offset.
		/// </summary>
		protected int           frameWidth;
		protected int           frameHeight;
		/// <summary>
		/// 0 means no mask; values 1 to 42 select mask[brushIndex-1] in ApplyBrush.
		/// </summary>
		protected int           brushIndex;
		protected bool          brushInvert;
		protected ShapeType     frameShapeType;
		protected SolidBrush    shadowBrush = new SolidBrush(Color.FromArgb(128,0,0,0));

		/// <summary>
		/// Draw(Graphics, ...) rebuilds this when update is set or it is null. The direct-drawing
		/// selection Apply stretches it into the selection whenever it is not null, without running
		/// the effect.
		/// </summary>
		public Bitmap           layerImg;//自由运动时使用，存放这次运动的内容
		
		public Filter()
		{
			// The seed comes from the instance's hash code rather than the clock, so filters
			// created at the same moment usually get different random sequences.
			rand = new Random(GetHashCode());
		}
		public abstract void Init();
		public abstract IFilter Clone();
		public virtual void RandomValues()
		{
			// Uses this instance's own rand, so the values follow the seed chosen in the
			// constructor.
			info.RandomValues(rand);
		}
		public virtual bool DefaultValues()
		{
			return info.DefaultValues();
		}
		public virtual void Undo()
		{
			info.Undo();
		}
		public virtual void Redo()
		{
			info.Redo();
		}
		public virtual void Dispose()
		{
		}
		public virtual void Open(string file)
		{
			// Parameters are read into info first, so AfterOpen already sees the new values.
			info.Open(file,true);
			AfterOpen();
		}
		/// <summary>
		/// Called after Open has read the parameters, for effects that keep state beside info.
		/// </summary>
		public virtual void AfterOpen()
		{
		}
		/// <summary>
		/// A preset in the effect's own text form; by default the text of Save.
		/// </summary>
		public virtual void OpenCSV(string file)
		{
			Open(file);
		}
		public virtual void OpenCSV(int index)
		{
			Open(index);
		}
		/// <summary>
		/// Writes (save) or reads the effect's own data beside its parameters in an XML document.
		/// </summary>
		public virtual void SetXML(bool save,XmlDocument xmlDoc,XmlElement xmlElement)
		{
		}
		public virtual void RandomColors()
		{
			// Each non-null colour parameter that is not marked Hide gets a random colour from
			// ColorSpace.PMS; info then randomizes its own colours with its second argument false.
			for(int i=0;i<info.colorPar.Length;i++)
			{
				if(info.colorPar[i] != null && !info.colorPar[i].Hide)
					info.colorPar[i].Value = ColorSpace.PMS.RandomColor(rand);
			}
			info.RandomColors(rand,false);
		}
		public virtual void SetClipArtItems(List<ClipArtItem> clipArtItems,int index)
		{
		}
		public virtual EffectBrushType GetEffectBrushType()
		{
			return EffectBrushType.Normal;
		}
		public virtual void ExportLayers(bool exportLayers)
		{
			this.exportLayers = exportLayers;
		}
		/// <summary>
		/// The layers the last Apply made when exportLayers was set.
		/// </summary>
		public virtual List<LayerInfo> GetLayerInfo(int language)
		{
			return layerInfo;
		}
		public virtual void IsOnline(bool isOnline)
		{
			this.isOnline = isOnline;
		}
		public virtual void ServerPath(string serverPath)
		{
			this.serverPath = serverPath;
		}
		/// <summary>
		/// A data file path (relative, starting with a backslash) under the server path when online,
		/// else under the program folder.
		/// </summary>
		protected string FullPath(string file)
		{
			return (isOnline ? serverPath : Application.StartupPath) + file;
		}
		protected IFilter Clone(IFilter copy)
		{
			// Returns whatever info.Clone gives back for the instance passed in.
			return info.Clone(copy);
		}
		public virtual void Open(int index)
		{
		}
		public virtual string Save()
		{
			return info.Save();
		}
		public virtual void IsPreview(bool preview)
		{
			isPreview = preview;
		}
		public virtual void ScaleFilter(float aScale,int par1)
		{
		}
		public virtual void ScaleBack()
		{
		}
		public virtual int PreviewIndex()
		{
			return -1;
		}
		public virtual int PresetCount()
		{
			return 0;
		}
		public virtual int GetParamCount()
		{
			return 0;
		}
		public virtual int GetParamMainIndex()
		{
			// The middle of the parameter list, rounded down: 5 parameters give 2, 0 parameters
			// give 0.
			return GetParamCount()/2;
		}
		public virtual string GetParamName(int language,int index)
		{
			return Name(language);
		}
		public virtual void SetParam(int index)
		{
		}
		//以Graphics为参数时
		//update:是否需要强行更新图层
		//isTumb:当为true时,说明图层大小被缩放了,但是在绘图的时候是按layoutRectangle大小的比例绘制的
		public virtual void Draw(Graphics g,RectangleF layoutRectangle0,RectangleF layoutRectangle,bool update,bool isThumb,GraphicsPath layoutGraphicsPath,float rotationAngle)
		{
			try
			{
				// The layer bitmap is rendered once at the whole-pixel size of layoutRectangle0
				// and reused until a caller passes update.
				if(update || layerImg == null)
				{
					Util.DisposeImage(ref layerImg);
					Rectangle rect = new Rectangle(0,0,(int)layoutRectangle0.Width,(int)layoutRectangle0.Height);
					layerImg = MyImage.NewImage(g,rect.Width,rect.Height);
					//绘制itemImg层
					Graphics gx = Graphics.FromImage(layerImg);
					// Cleared to fully transparent, so pixels the effect does not draw stay
					// see-through when composited.
					gx.Clear(Color.FromArgb(0,0,0,0));//background
					// The effect draws into the rectangle at origin 0,0; layoutRectangle0's
					// position is not used here.
					Draw(gx,rect,layoutGraphicsPath,rotationAngle);
					gx.Dispose();
				}
				if(layerImg != null)
				{
					Rectangle rectSrc = new Rectangle(0,0,(int)layoutRectangle0.Width,(int)layoutRectangle0.Height);
					if(isThumb)
					{
						// Rescales the source rectangle when the bitmap was made at another size
						// than layoutRectangle0: a 400-wide layout with a 100-wide bitmap gives
						// 400*100/400 = 100.
						rectSrc.Width = (int)(rectSrc.Width*layerImg.Width/layoutRectangle0.Width);
						rectSrc.Height = (int)(rectSrc.Height*layerImg.Height/layoutRectangle0.Height);
					}
					// Both modes are saved here and restored after drawing, so the caller's
					// Graphics is left as it was.
					InterpolationMode mode = g.InterpolationMode;
					PixelOffsetMode   mode2 = g.PixelOffsetMode;
					g.PixelOffsetMode = PixelOffsetMode.Half;
					// Smooth sampling is used when the drawing is turned by other than a multiple
					// of 90 degrees or shrunk, for example at 45 degrees or when a 400-wide source
					// goes into a 200-wide target; otherwise nearest neighbour keeps pixels sharp.
					if(rotationAngle%90 != 0 || layoutRectangle.Width < rectSrc.Width)
					{
						g.InterpolationMode = InterpolationMode.HighQualityBilinear;
					}
					else
					{
						g.InterpolationMode = InterpolationMode.NearestNeighbor;
					}
					//使用透明度
					if(opacity != 100)
					{
						// Partial opacity is drawn through attributes built from opacity; only in
						// this branch the target rectangle is truncated to whole pixels.
						ImageAttributes ia = Util.GetImageAttributes(opacity);
						g.DrawImage(layerImg,new Rectangle((int)layoutRectangle.X,(int)layoutRectangle.Y,(int)layoutRectangle.Width,(int)layoutRectangle.Height),rectSrc.X,rectSrc.Y,rectSrc.Width,rectSrc.Height,GraphicsUnit.Pixel,ia);
						ia.Dispose();
					}
					else
					{
						g.DrawImage(layerImg,layoutRectangle,new Rectangle(rectSrc.X,rectSrc.Y,rectSrc.Width,rectSrc.Height),GraphicsUnit.Pixel);
					}
					g.InterpolationMode = mode;
					g.PixelOffsetMode = mode2;
				}
			}
			catch(Exception exc)
			{
				// Any error in rendering or compositing is shown through ErrorBoxDev and not
				// rethrown, so the caller's drawing goes on.
				MyMessageBox.ErrorBoxDev(exc);
			}
		}
		public virtual void Draw(Graphics g,RectangleF layoutRectangle,GraphicsPath layoutGraphicsPath,float rotationAngle)
		{
		}
		public virtual void Apply(Bitmap srcImg,Bitmap orgImg)
		{
		}
		public virtual Bitmap Apply(Bitmap srcImg)
		{
			return null;
		}
		/// <summary>
		/// Effects that name the layers they export get the language of the names here.
		/// </summary>
		public virtual Bitmap Apply(Bitmap srcImg,LanguageType language)
		{
			return Apply(srcImg);
		}
		public virtual Bitmap Apply(Bitmap srcImg1,Bitmap srcImg2,int par1,int par2)
		{
			return null;
		}
		public void Apply(ref Bitmap srcImg)
		{
			// Replaces srcImg with the result of Apply(srcImg) and disposes the old bitmap; a null
			// result or an exception from the effect leaves srcImg as it was.
			try
			{
				Bitmap dstImg = null;
				dstImg = this.Apply(srcImg);
				if(dstImg != null)
				{
					Util.DisposeImage(ref srcImg);
					srcImg = dstImg;
				}
			}
			catch(Exception exc)
			{
				MyMessageBox.ErrorBoxDev(exc);
			}
		}
		public FilterInfo GetFilterInfo()
		{
			return info;
		}
		public virtual string Name(int language)
		{
			return LP.Name(language,effectType);
		}
		public virtual EffectType GetEffectType()
		{
			return effectType;
		}
		public virtual void SetEffectType(EffectType effectType)
		{
			this.effectType = effectType;
		}

		public virtual Color ColorX(int index)
		{
			// Indexes 2 to 5 select that colour; any other value, including 1, 0 or 6, gives
			// Color1.
			if(index == 2)
			{
				return info.Color2;
			}
			else if(index == 3)
			{
				return info.Color3;
			}
			else if(index == 4)
			{
				return info.Color4;
			}
			else if(index == 5)
			{
				return info.Color5;
			}
			return info.Color1;
		}

		public virtual void ColorX(int index,Color color)
		{
			// Indexes outside 1 to 5 are ignored.
			if(index == 1)
			{
				info.Color1 = color;
			}
			else if(index == 2)
			{
				info.Color2 = color;
			}
			else if(index == 3)
			{
				info.Color3 = color;
			}
			else if(index == 4)
			{
				info.Color4 = color;
			}
			else if(index == 5)
			{
				info.Color5 = color;
			}
		}

		public virtual Color Color1
		{
			get
			{
				return info.Color1;
			}
			set
			{
				info.Color1 = value;
			}
		}
		public virtual Color Color2
		{
			get
			{
				return info.Color2;
			}
			set
			{
				info.Color2 = value;
			}
		}
		public virtual Color Color3
		{
			get
			{
				return info.Color3;
			}
			set
			{
				info.Color3 = value;
			}
		}
		public virtual Color Color4
		{
			get
			{
				return info.Color4;
			}
			set
			{
				info.Color4 = value;
			}
		}
		public virtual Color Color5
		{
			get
			{
				return info.Color5;
			}
			set
			{
				info.Color5 = value;
			}
		}
		protected void CheckColor(int index)
		{
			// If colour 1 or 2 has exactly tpcColor's RGB, its blue is set to 255, so
			// (255,255,254) becomes (255,255,255). Alpha is not compared, the three-value FromArgb
			// makes the result opaque, and other indexes do nothing.
			if(index == 1)
			{
				if(info.Color1.R == tpcColor.R && info.Color1.G == tpcColor.G && info.Color1.B == tpcColor.B)
				{
					info.Color1 = Color.FromArgb(info.Color1.R,info.Color1.G,255);
				}
			}
			else if(index == 2)
			{
				if(info.Color2.R == tpcColor.R && info.Color2.G == tpcColor.G && info.Color2.B == tpcColor.B)
				{
					info.Color2 = Color.FromArgb(info.Color2.R,info.Color2.G,255);
				}
			}
		}
		public virtual int GetWidth()
		{
			return frameWidth;
		}
		public virtual void SetWidth(int width)
		{
			frameWidth = width;
		}
		public virtual int GetHeight()
		{
			return frameHeight;
		}
		public virtual void SetHeight(int height)
		{
			frameHeight = height;
		}
		public virtual ShapeType GetShapeType()
		{
			return frameShapeType;
		}
		public virtual void SetShapeType(ShapeType shapeType)
		{
			frameShapeType = shapeType;
		}
		public virtual int GetBrushIndex()
		{
			return brushIndex;
		}
		public virtual void SetBrushIndex(int index)
		{
			brushIndex = index;
		}
		public virtual bool GetBrushInvert()
		{
			return brushInvert;
		}
		public virtual void SetBrushInvert(bool invert)
		{
			brushInvert = invert;
		}
		protected Bitmap GetThresholdImg(Bitmap srcImg,Threshold threshold,bool reduceNoide)
		{
			try
			{
				// With reduceNoide the source is first smoothed by EdgePreservingBlur and then
				// thresholded; otherwise it is thresholded directly. If an error occurs, a clone
				// of srcImg is returned instead, so the caller always receives a bitmap it must
				// dispose.
				if(reduceNoide)
				{
					EdgePreservingBlur lp = new EdgePreservingBlur();
					Bitmap bitmap = lp.Apply(srcImg);
					threshold.Apply(ref bitmap);
					return bitmap;
				}
				else
				{
					return threshold.Apply(srcImg);
				}
			}
			catch(Exception exc)
			{
				MyMessageBox.ErrorBoxDev(exc);
			}
			return (Bitmap)srcImg.Clone();
		}
		#region 绘制图像
		public Bitmap Apply(Rectangle rect)
		{
			// Draws the effect on a new white bitmap of rect's size, with no path and no rotation.
			// Because rect keeps its position, a non-zero X or Y shifts the drawing inside the
			// bitmap; the caller disposes the result.
			Bitmap newImage = MyImage.NewImage(rect.Width,rect.Height,180,180);
			Graphics g = Graphics.FromImage(newImage);
			g.Clear(Color.White);
			Draw(g,rect,null,0);
			g.Dispose();
			return newImage;
		}

		/// <summary>
		/// 在Src图像上绘制特效
		/// </summary>
		/// <param name="srcImg">绘制的目标图像</param>
		/// <param name="doc">绘制的文档对象</param>
		/// <param name="aNode">绘制图层的图形</param>
		/// <param name="Antialias">是否启动抗锯齿</param>
		/// <param name="useGraphics">是否使用Graphics直接在图像上做图</param>
		/// <param name="invert">0是正常内部绘图,1是反转内部绘图,用于铅笔为橡皮时的绘制</param>
		/// <returns>返回处理完的图片,如果选区为空则返回原图(克隆)</returns>
		public Bitmap Apply(Bitmap srcImg,Document doc,LayerNode aNode,bool Antialias,bool useGraphics,bool invert)
		{
			// Count 1 marks the outer call, so the feathering branch can call once more with count
			// 2 without repeating itself.
			return this.Apply(srcImg,doc,aNode,Antialias,useGraphics,invert,1);
		}
		private unsafe Bitmap Apply(Bitmap srcImg,Document doc,LayerNode aNode,bool Antialias,bool useGraphics,bool invert,int count)
		{
			Layer layer = aNode.Layer;
			// Without a selection the effect runs on the whole image.
			if(!aNode.selected)
			{
				return this.Apply(srcImg);
			}
			// If the selection lies wholly outside the image, nothing changes, and a clone is
			// returned so that the result is a separate bitmap.
			if(aNode.selection0.X >= srcImg.Width || aNode.selection0.Y >= srcImg.Height 
				|| aNode.selection0.X+aNode.selection0.Width <= 0|| aNode.selection0.Y+aNode.selection0.Height <= 0)
			{
				return (Bitmap)srcImg.Clone();
			}
			PointF[] points = null;
			Graphics g = null;
			Bitmap   newImg = null;
			GraphicsPath gp = null;

			// Direct mode: the effect draws into a clone of the image, clipped to the region of
			// the node's shape.
			if(useGraphics)//直接使用Grpahics
			{
				int i;
				newImg = (Bitmap)srcImg.Clone();
				g = Graphics.FromImage(newImg);
				g.SmoothingMode = aNode.GetSmoothingMode();
				RectangleF r = aNode.selection0;
				PointF targetPoint = new PointF(r.X,r.Y);
				//图形存在旋转的话
				if(aNode.Angle != 0 && !aNode.IsPolygon() && !aNode.IsSymmetricShape())
				{
					Matrix m = new Matrix();
					m.RotateAt(aNode.Angle,new PointF(r.X+r.Width/2,r.Y+r.Height/2));
					g.Transform = m;
				}
				// A cached layer bitmap is stretched into the selection rectangle and returned at
				// once; the effect is not run, and no clip or shadow is applied.
				if(layerImg != null)
				{
					g.DrawImage(layerImg,r,new Rectangle(0,0,layerImg.Width,layerImg.Height),GraphicsUnit.Pixel);
					g.Dispose();
					return newImg;
				}
				Region region;
				//如果为文字
				if(aNode.shapeType == ShapeType.Text && layer.textTool != null)
				{
					gp = layer.textTool.GetGraphicsPath(r);
					region = new Region(gp);
				}
				//如果为魔棒
				else if(aNode.shapeType == ShapeType.MagicWand)
				{
					// The clone is fitted to r, so the node's stored magic-wand path is left as it
					// was.
					gp = (GraphicsPath)aNode.orgMagicWand0.Clone();
					LayerNode.FitGraphicsPath(gp,r);
					region = new Region(gp);
				}
				else
				{
					if(aNode.shapeType == ShapeType.Lasso)
					{
						points = new PointF[aNode.lasso0.Count];
						for(i=0;i<aNode.lasso0.Count;i++)
						{
							// With a rotation, lasso points are made relative to the selection's
							// top-left; with angle 0 they stay in image coordinates. Example:
							// point (120,80), selection at (100,50), angle 30 gives (20,30).
							points[i].X = aNode.lasso0[i].X - (aNode.Angle == 0? 0: targetPoint.X);
							points[i].Y = aNode.lasso0[i].Y - (aNode.Angle == 0? 0: targetPoint.Y);
						}
					}
					else if(aNode.IsPolygon())
					{
						// The polygon is moved to selection0 only to read its points, then moved
						// back to selection, so the node keeps its selection-space points.
						aNode.polygon.MoveResize(aNode.selection0);
						points = new PointF[aNode.polygon.points.Length];
						for(i=0;i<aNode.polygon.points.Length;i++)
						{
							points[i] = new PointF(aNode.polygon.points[i].X,aNode.polygon.points[i].Y);
						}
						aNode.polygon.MoveResize(aNode.selection);
					}
					else if(aNode.IsSymmetricShape())
					{
						aNode.symmetricShape.MoveResize(aNode.selection0);
						points = new PointF[aNode.symmetricShape.points.Length];
						for(i=0;i<aNode.symmetricShape.points.Length;i++)
						{
							points[i] = new PointF(aNode.symmetricShape.points[i].X,aNode.symmetricShape.points[i].Y);
						}
						aNode.symmetricShape.MoveResize(aNode.selection);
					}
					else
					{
						// Other shapes come from ShapeProvider; a null result is handled below as
						// an ellipse or a plain rectangle.
						points = ShapeProvider.GetShape(aNode.shapeType,r,0,aNode.Curve);
					}
					//不是曲线的情况
					if(points == null)
					{
						// Ellipses get a path and a region built from it; any other shape without
						// points gets the rectangle r as its region.
						if(aNode.shapeType == ShapeType.Ellipse)
						{
							gp = new GraphicsPath();
							gp.AddEllipse(r);
							region = new Region(gp);
						}
						else
						{
							region = new Region(r);
						}
					}
					else
					{
						gp = aNode.GetGraphicsPath(points,aNode.selection0);
						region = new Region(gp);
					}
				}

				bool textDrawn = false;
				// Text on an ellipse, a path or a curve is drawn by the text tool in place of the
				// effect, but only while showText is set.
				if(aNode.TextEllipse || aNode.TextPath || aNode.TextBezier)
				{
					if(aNode.showText)
					{
						//文字还需要重新生成GraphicsPath
						if(gp != null)
							gp.Dispose();
						// The text path is rebuilt from r rather than selection0.
						gp = new GraphicsPath();
						if(aNode.TextEllipse)
						{
							gp.AddEllipse(r);
						}
						else
						{
							gp = aNode.GetGraphicsPath(points,r);
						}
						layer.textTool.Draw(g,r,gp,aNode.IsClosedFigure());
						textDrawn = true;
					}
				}
				if(!textDrawn)
				{
					//绘制阴影
					if(aNode.shadow && aNode.showBackground && !aNode.shadowdrawn)
					{
						aNode.shadowdrawn = true;
						g.TranslateTransform(aNode.shadowX,aNode.shadowY);
						g.FillPath(aNode.shadowBrush,gp);
						g.TranslateTransform(-aNode.shadowX,-aNode.shadowY);
					}
					// The effect draws over the whole rectangle r, and the clip keeps only what
					// falls inside the shape.
					g.Clip = region;
					this.Draw(g,r,gp,aNode.Angle);
				}
				if(region != null)
				{
					region.Dispose();
					region = null;
				}
				if(gp != null)
				{
					gp.Dispose();
					gp = null;
				}
				g.Dispose();
				g = null;
				return newImg;
			}
			//如果是羽化模式
			else if(effectType == EffectType.TransparencyGradient && count == 1)
			{
				newImg = (Bitmap)srcImg.Clone();
				try
				{
					Bitmap newImg2 = MyImage.NewImage(srcImg,Color.White);
					// The flag tells the effect it is drawing on the mask canvas; it is cleared
					// after the loop even if an error occurred.
					isSelection = true;
					Bitmap newImg3 = Apply(newImg2,doc,aNode,Antialias,false,invert,2);
					Util.DisposeImage(ref newImg2);
					int width = srcImg.Width;
					int height = srcImg.Height;
					BitmapData dstData = newImg.LockBits(new Rectangle(0,0,width,height),ImageLockMode.WriteOnly,PixelFormat.Format32bppArgb);
					BitmapData srcData = newImg3.LockBits(new Rectangle(0,0,width,height),ImageLockMode.ReadOnly,PixelFormat.Format32bppArgb);
					// k is the padding at the end of each row after width*4 bytes; the same k
					// serves both bitmaps because they share size and format.
					int k = srcData.Stride-width*4;
					byte * src =(byte*) (srcData.Scan0.ToPointer());
					byte * dst =(byte*) (dstData.Scan0.ToPointer());
					for(int i=0;i<height;i++)
					{
						for(int j=0;j<width;j++)
						{
							// New alpha is the smaller of the old alpha and the mean of the mask's
							// B, G and R. A mask pixel of (90,120,150) averages 120, so an opaque
							// pixel gets alpha 120 and one at 60 stays at 60.
							dst[3] = (byte)Math.Min(dst[3],((int)src[2]+src[1]+src[0])/3);
							src+=4;
							dst+=4;
						}
						src+=k;
						dst+=k;
					}
					newImg.UnlockBits(dstData);
					newImg3.UnlockBits(srcData);
					Util.DisposeImage(ref newImg3);
				}
				catch(Exception exc)
				{
					MyMessageBox.ErrorBoxDev(exc);
				}
				isSelection = false;
				return newImg;
			}
			else
			{
				Bitmap pickImg = null;//原图像的选择区域部分
				Bitmap resImg  = null;//新生成的图像
				// Normal mode: the effect runs only on the shape's bounding box, and its output is
				// painted back through the shape path.
				gp = aNode.GetGraphicsPath();
				if(gp == null)
					return (Bitmap)srcImg.Clone();
				RectangleF gRect = gp.GetBounds();
				// The bounds are clipped to the image. A box at X = -20 with width 100 on a
				// 60-wide image becomes X = 0 and width 80, and then min(80, 60-0) = 60.
				gRect.Width += Math.Min(0,gRect.X);
				gRect.Height += Math.Min(0,gRect.Y);
				gRect.X = Math.Max(0,gRect.X);
				gRect.Y = Math.Max(0,gRect.Y);
				gRect.Width  = Math.Min(gRect.Width,srcImg.Width-gRect.X);
				gRect.Height = Math.Min(gRect.Height,srcImg.Height-gRect.Y);
				// The paint bucket's start point is shifted by the selection's top-left, with
				// negative coordinates counted as 0, because its Apply sees only the cropped
				// region.
				if(aNode.IsPaintBucket && !invert)
				{
					PaintBucket p = (PaintBucket)this;
					p.StartPoint = new Point(p.StartPoint.X-(int)Math.Max(0,aNode.selection0.X),p.StartPoint.Y-(int)Math.Max(0,aNode.selection0.Y));
				}
				// Inverted pass: the effect covers the whole image and the unchanged image becomes
				// the fill texture, so inside the shape the original is restored while the outside
				// keeps the effect.
				if(invert)
				{
					newImg  = this.Apply(srcImg);//整体绘制
					resImg = (Bitmap)srcImg.Clone();//原图像
				}
				else		  //绘制区域大小(通常都是无选区的)
				{
					// Otherwise the effect runs on the cropped box and is drawn back at gRect over
					// a full copy, which becomes the texture. Filling the path on an untouched
					// copy puts the effect inside the shape only.
					newImg = (Bitmap)srcImg.Clone();
					resImg = (Bitmap)srcImg.Clone(gRect,srcImg.PixelFormat);
					pickImg  = this.Apply(resImg);	  //绘制区域(完整大小)
					Util.DisposeImage(ref resImg);
					resImg = (Bitmap)srcImg.Clone();//需要重新设置，否则会出问题
					g = Graphics.FromImage(resImg);
					g.DrawImage(pickImg,gRect);
					g.Dispose();g=null;
					Util.DisposeImage(ref pickImg);
				}
				g = Graphics.FromImage(newImg);
				// Anti-aliasing is off for the paint bucket and for rectangles, the Cross1, Cross3
				// and Cross4 shapes, and a lasso with snap to grid, when they sit at a multiple of
				// 90 degrees without curves.
				if(Antialias && !(aNode.IsPaintBucket || ((aNode.shapeType == ShapeType.Rectangle || aNode.shapeType == ShapeType.Cross1 
					|| aNode.shapeType == ShapeType.Cross3 || aNode.shapeType == ShapeType.Cross4
					|| (aNode.shapeType == ShapeType.Lasso && doc.snapToGrid)) && aNode.Angle%90 == 0 && !aNode.Curve)))
				{
					g.SmoothingMode = SmoothingMode.AntiAlias;
				}
				else
				{
					g.SmoothingMode = SmoothingMode.None;
				}
				//================抗锯齿填文字小心===================
				if(aNode.shapeType == ShapeType.Text)//为文字的话
				{
					g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
				}
				// The texture brush is anchored at the image origin, so each filled pixel takes
				// its value from the same position in resImg.
				TextureBrush fillBrush = new TextureBrush(resImg);
				g.FillPath(fillBrush,gp);
				gp.Dispose();
				gp = null;
				Util.DisposeImage(ref resImg);
				fillBrush.Dispose();
				g.Dispose();
				points = null;
				return newImg;
			}
		}

		/// <summary>
		/// 对图层图形外部区域进行裁切
		/// </summary>
		/// <param name="srcImg">原始图像</param>
		/// <param name="color">原图未裁切部分的背景颜色</param>
		/// <param name="doc">文档</param>
		/// <param name="aNode">当前图层树节点</param>
		/// <param name="Antialias">是否抗锯齿</param>
		/// <returns>裁切后的图像</returns>
		public static Bitmap Crop(Bitmap srcImg,Color color,Document doc,LayerNode aNode,bool Antialias)
		{
			Layer layer = aNode.Layer;
			// An invalid selection returns an uncropped clone.
			if(!aNode.ValidSelection)
			{
				return (Bitmap)srcImg.Clone();
			}
			Bitmap newImg,resImg;
			Graphics g;
			if(aNode.invertSelection)
			{
				// For an inverted selection, ClearImage with color goes through the selection
				// Apply with this node, and that result is returned at full size, not cut to the
				// bounds.
				ClearImage filter = new ClearImage(color);
				return filter.Apply(srcImg,doc,aNode,Antialias,false,false);
			}
			else if(aNode.shapeType == ShapeType.Rectangle && aNode.Angle%180 == 0)
			{
				// An unrotated rectangle, or one turned by 180 degrees, is copied straight out by
				// the node.
				return aNode.CloneToSelection(srcImg);
			}
			GraphicsPath gp = aNode.GetGraphicsPath();
			if(gp == null)
				return (Bitmap)srcImg.Clone();
			// For other shapes, the source fills the path as a texture on a canvas of color, and
			// then the path's bounds, clipped to the canvas, are cut out. Example: bounds
			// (-10,5,50,40) on a 30x30 image give (0,5,30,25).
			TextureBrush fillBrush = new TextureBrush(srcImg);
			resImg = MyImage.NewImage(srcImg,color);
			g = Graphics.FromImage(resImg);
			// Same anti-aliasing rule as the selection Apply, except that there is no paint-bucket
			// case.
			if(Antialias && !((aNode.shapeType == ShapeType.Rectangle || aNode.shapeType == ShapeType.Cross1 
				|| aNode.shapeType == ShapeType.Cross3 || aNode.shapeType == ShapeType.Cross4
				|| (aNode.shapeType == ShapeType.Lasso && doc.snapToGrid)) && aNode.Angle%90 == 0 && !aNode.Curve))
			{
				g.SmoothingMode = SmoothingMode.AntiAlias;
			}
			else
			{
				g.SmoothingMode = SmoothingMode.None;
			}
			//================抗锯齿填文字小心===================
			if(aNode.shapeType == ShapeType.Text)//为文字的话
			{
				g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
			}
			g.FillPath(fillBrush,gp);
			RectangleF gRect = gp.GetBounds();
			gRect.Intersect(new RectangleF(0,0,resImg.Width,resImg.Height));
			newImg = resImg.Clone(gRect,srcImg.PixelFormat);
			Util.DisposeImage(ref resImg);
            gp.Dispose();
            gp = null;
            g.Dispose();
            g = null;
            fillBrush.Dispose();
            fillBrush = null;
			return newImg;
		}
		#endregion
		#region 私有函数
		protected static void DisposeImage(ref Bitmap bitmap)
		{
			// The caller's variable is set to null, so a second call on it does nothing.
			if(bitmap != null)
			{
				bitmap.Dispose();
				bitmap = null;
			}
		}
		protected static BitmapData LockBits(Bitmap bitmap,int width,int height)
		{
			// Locks the top-left width x height area as 32bpp ARGB for reading and writing; each
			// lock must be undone with UnlockBits on the same bitmap before the bitmap is used
			// elsewhere.
			return LockBits(bitmap,width,height,ImageLockMode.ReadWrite,PixelFormat.Format32bppArgb);
		}
		protected static BitmapData LockBits(Bitmap bitmap,int width,int height,ImageLockMode mode)
		{
			return LockBits(bitmap,width,height,mode,PixelFormat.Format32bppArgb);
		}
		protected static BitmapData LockBits(Bitmap bitmap,int width,int height,ImageLockMode mode,PixelFormat format)
		{
			return bitmap.LockBits(new Rectangle(0,0,width,height),mode,format);
		}
		protected static void UnlockBits(Bitmap bitmap,BitmapData data)
		{
			bitmap.UnlockBits(data);
		}
		/// <summary>
		/// Applies an effect at an angle: the image is turned by angle degrees on a canvas large
		/// enough to hold it, the effect is applied, and the result is turned back and cut to the
		/// source size.
		/// </summary>
		protected Bitmap RotateEffect(Func<Bitmap,Bitmap> effect,Bitmap srcImg,int angle)
		{
			if(angle%360 == 0)
				return effect(srcImg);
			int w = srcImg.Width,h = srcImg.Height;
			// The canvas side is the image diagonal, so the image fits at any angle: 300x400 gives
			// d = 500.
			int d = (int)Math.Ceiling(Math.Sqrt((double)w*w+(double)h*h));
			Bitmap rotImg = new Bitmap(d,d,PixelFormat.Format32bppArgb);
			Graphics g = Graphics.FromImage(rotImg);
			// Drawing about the canvas centre keeps the turned image centred; the corners around
			// it stay transparent.
			g.TranslateTransform(d/2f,d/2f);
			g.RotateTransform(angle);
			g.DrawImage(srcImg,-w/2f,-h/2f,w,h);
			g.Dispose();
			Bitmap effImg = effect(rotImg);
			Bitmap dstImg = new Bitmap(w,h,PixelFormat.Format32bppArgb);
			g = Graphics.FromImage(dstImg);
			g.TranslateTransform(w/2f,h/2f);
			// Turning back by -angle about the target's centre lines the image up again, and
			// dstImg's bounds cut away the extra canvas.
			g.RotateTransform(-angle);
			g.DrawImage(effImg,-d/2f,-d/2f,d,d);
			g.Dispose();
			// The effect may return its input bitmap; in that case the bitmap is disposed only
			// once, as rotImg.
			if(effImg != rotImg)
				DisposeImage(ref effImg);
			DisposeImage(ref rotImg);
			return dstImg;
		}
		protected void DrawFrame(Graphics g,Color color,int w,int h,int dw,int dh)
		{
			// Fills four bands along the edges of a w x h area with info.Color1: dw wide on the
			// left and right, dh high on the top and bottom. The corners are painted twice.
			SolidBrush brush = new SolidBrush(info.Color1);
			g.FillRectangle(brush,0,0,dw,h);
			g.FillRectangle(brush,0,0,w,dh);
			g.FillRectangle(brush,w-dw,0,dw,h);
			g.FillRectangle(brush,0,h-dh,w,dh);
			brush.Dispose();
			brush = null;
		}
		protected void CopyAlpha(Bitmap srcImg,Bitmap dstImg)
		{
			// Copies only the alpha byte of each pixel from srcImg to dstImg and leaves the colour
			// bytes alone; if the sizes differ, nothing changes.
			if(srcImg.Width != dstImg.Width || srcImg.Height != dstImg.Height)
				return;
			int	width = srcImg.Width;
			int	height = srcImg.Height;
			BitmapData dstData = dstImg.LockBits(new Rectangle(0,0,width,height),ImageLockMode.ReadWrite,PixelFormat.Format32bppArgb);
			BitmapData srcData = srcImg.LockBits(new Rectangle(0,0,width,height),ImageLockMode.ReadOnly,PixelFormat.Format32bppArgb);
			unsafe
			{
				int	k = srcData.Stride -width*4;
				byte * src =(byte*) (srcData.Scan0.ToPointer());
				byte * dst =(byte*) (dstData.Scan0.ToPointer());
				for(int i=0;i<height;i++)
				{
					for(int j=0;j<width;j++)
					{
						//Alpha
						dst[3] = src[3];
						//Next
						src+=4;
						dst+=4;
					}
					src+=k;
					dst+=k;
				}
			}
			dstImg.UnlockBits(dstData);
			srcImg.UnlockBits(srcData);
		}
		protected void DrawOrgImage(Graphics g,Bitmap srcImg,Bitmap dstImg)
		{
			Pen pen = new Pen(Color.Orange,Math.Min(srcImg.Width,srcImg.Height)/50);
			// Rectangles draw the source image directly at the frame offset. Other shapes are
			// filled with the image as a texture, with anti-aliasing.
			if(frameShapeType == ShapeType.Rectangle)
			{
				g.DrawImage(srcImg,frameWidth,frameHeight,srcImg.Width,srcImg.Height);
			}
			else
			{
				g.SmoothingMode = SmoothingMode.AntiAlias;
				TextureBrush brush;
				Bitmap newImg = null;
				// With no frame the source itself is the texture. With a frame, a copy of dstImg
				// with the source drawn at the offset is used, so texture pixels line up with the
				// shape's position.
				if(frameWidth == 0 && frameHeight == 0)
				{
					brush = new TextureBrush(srcImg);
				}
				else
				{
					newImg = (Bitmap)dstImg.Clone();
					Graphics gx = Graphics.FromImage(newImg);
					gx.DrawImage(srcImg,frameWidth,frameHeight,srcImg.Width,srcImg.Height);
					brush = new TextureBrush(newImg);
					gx.Dispose();
					gx = null;
					Util.DisposeImage(ref newImg);
				}
				if(frameShapeType == ShapeType.Ellipse)
				{
					g.FillEllipse(brush,frameWidth,frameHeight,srcImg.Width,srcImg.Height);
				}
				else
				{
					// The shape's points come from ShapeProvider at the same offset and size and
					// are filled with the winding rule.
					PointF[] points = ShapeProvider.GetShape(frameShapeType,frameWidth,frameHeight,srcImg.Width,srcImg.Height,0,false);
					g.FillPolygon(brush,points,FillMode.Winding);
				}
				brush.Dispose();
				brush = null;
			}
			pen.Dispose();
		}
		static public unsafe void ClampBilinear(int width,int height,double x,double y,byte* dst,byte* scan0,int stride)
		{
            // Writes into dst the bilinear mix of the four pixels around (x, y) in a 32bpp buffer;
            // a point outside [0,width) x [0,height) leaves dst untouched.
            if (x < 0 || y < 0 || x >= width || y >= height) return ;
			int	limitX = height- 1,limitY = width - 1;
			double e,f;
			byte *pA, pB, pC, pD;
			
			int  x1 = (int)x;
			int   y1 = (int)y;
            // At the last column or row the second neighbour is the same pixel, so reads stay
            // inside the buffer.
            int x2 = (x1 != limitY)?(x1 + 1):x1;
			int y2 = (y1 != limitX) ?(y1+1):y1;

			pA = scan0 + y1 * stride + x1 * 4;
			pB = scan0 + y1 * stride + x2 * 4;
			pC = scan0 + y2 * stride + x1 * 4;
			pD = scan0 + y2 * stride + x2 * 4;
			
			// Example: x = 10.25 weights columns 10 and 11 by 0.75 and 0.25, and y mixes the two
			// rows the same way; the byte cast truncates, so 127.9 is stored as 127.
			double fx = x - x1;
			if(fx < 0) fx = 0;
			double m = 1 - fx;
			double fy = y-y1;
			if(fy < 0) fy = 0;
			double n = (1 - fy);

			e = m * (*(pA+2)) + fx * (*(pB+2));
			f = m * (*(pC+2)) + fx * (*(pD+2));
			*(dst+2) = (byte)(n*e+fy*f);

			e = m * (*(pA+1)) + fx * (*(pB+1));
			f = m * (*(pC+1)) + fx * (*(pD+1));
			*(dst+1) = (byte)(n*e+fy*f);

			e = m * (*(pA)) + fx * (*(pB));
			f = m * (*(pC)) + fx * (*(pD));
			*(dst) = (byte)(n*e+fy*f);

			e = m * (*(pA+3)) + fx * (*(pB+3));
			f = m * (*(pC+3)) + fx * (*(pD+3));
			*(dst+3) = (byte)(n*e+fy*f);
		}
		static public unsafe void ClampBicubic(int width,int height,double x,double y,byte *dst,byte* scan0,int stride)
		{
            // Sums the 4x4 neighbourhood at offsets -1 to 2 from the sample point, weighted by the
            // bicubic kernel along both axes; the neighbour rows and columns are clamped to the
            // edges of the buffer.
            if (x < 0 || y < 0 || x >= width || y >= height) return ;
			float a,b,u,v,A,R,G,B;
			int   i,j,m,n;
			int	limitX = height- 1,limitY = width - 1,ii,jj;
			i = (int)x; j = (int)y;
			u = (float)x - i; v = (float)y - j;
			byte* p;
			B = G = R = A = 0;
			// m walks the rows with weights taken from v, and n walks the columns with weights
			// taken from u.
			for(m = -1;m < 3;m++)
			{
				a = Interpolation.BiCubicKernel(v-m);

				// fix for positions outside of image
				ii = j+m;
				if (ii < 0) ii = 0;
				if (ii > limitX) ii = limitX;

				for(n = -1;n < 3;n++)
				{
					// calculate Y weights
					b = a * Interpolation.BiCubicKernel(n - u);

					jj = i+n;
					if(jj<0)jj = 0;
					if(jj>limitY)jj = limitY;
					// get RGB values of the pixel
					p = scan0+ii*stride+jj*4;
					//set pixel
					R += (b * (*(p+2)));
					G += (b * (*(p+1)));
					B += (b * (*(p)));
					A += (b * (*(p+3)));
				}
			}
			*(dst+2) = (byte)R;
			*(dst+1) = (byte)G;
			*(dst+0) = (byte)B;
			*(dst+3) = (byte)A;
		}
		//修正透明度。
		public unsafe void ApplyOpacity(Bitmap srcImg,Bitmap dstImg)
		{
			// Mixes the effect result back toward the source in place. Each colour channel becomes
			// (Opacity*dst + (100-Opacity)*src)/100 over the area both bitmaps share, and alpha is
			// unchanged. Example: Opacity 70, dst 200 and src 100 give (14000+3000)/100 = 170.
			if(info == null || info.Opacity == 100)
				return;
			int	opacity1 = info.Opacity,opacity2 = 100-info.Opacity;
			int	width = Math.Min(srcImg.Width,dstImg.Width);
			int	height = Math.Min(srcImg.Height,dstImg.Height);
			BitmapData dstData = dstImg.LockBits(new Rectangle(0,0,width,height),ImageLockMode.ReadWrite,PixelFormat.Format32bppArgb);
			BitmapData srcData = srcImg.LockBits(new Rectangle(0,0,width,height),ImageLockMode.ReadOnly,PixelFormat.Format32bppArgb);
			byte* srcRow,dstRow,src,dst;
			int i,j;
			srcRow = (byte*)srcData.Scan0.ToPointer();
			dstRow = (byte*)dstData.Scan0.ToPointer();
			src = srcRow;
			dst = dstRow;
			for (i = 0; i < height; i++)
			{
				// Each row is addressed with that bitmap's own stride, so bitmaps of different
				// widths line up.
				src = srcRow + i * srcData.Stride;
				dst = dstRow + i * dstData.Stride;
				for (j = 0; j < width; j++)
				{
					*(dst + 2) = (byte)((opacity1 * *(dst+2) + opacity2 * (*(src+2)))/100);
					*(dst + 1) = (byte)((opacity1 * *(dst+1) + opacity2 * (*(src+1)))/100);
					*(dst + 0) = (byte)((opacity1 * *(dst+0) + opacity2 * (*(src+0)))/100);
					src += 4;
					dst += 4;
				}
			}
			dstImg.UnlockBits(dstData);
			srcImg.UnlockBits(srcData);
		}
		//採用笔刷纹理
		public unsafe Bitmap ApplyBrush(Bitmap srcImg,Bitmap dstImg)
		{
			// Opacity, then the mask, then the border. The result may be a new bitmap, in which
			// case dstImg is disposed, so callers must use the returned bitmap.
			this.ApplyOpacity(srcImg,dstImg);
			// No mask is applied for index 0, or when the source is smaller than the result,
			// because the source is read at the result's pixel positions.
			if(brushIndex == 0 || srcImg.Width < dstImg.Width || srcImg.Height < dstImg.Height)
				return dstImg;
			// brushIndex 1 to 42 maps to the cached masks. A masked-out index is loaded once
			// and kept for the filter's lifetime.
			int	 index = brushIndex-1;
			if(mask[index] == null)
			{
				// The mask loads from an embedded resource chosen by index. If that yields null,
				// the result is returned unmasked and the load is tried again on the next call.
				mask[index] = MyImage.FromResource("Velnefen.Resources.Masks.Image"+index+".jpg");
			}
			if(mask[index] == null)
				return dstImg;
			int	width = dstImg.Width;
			int	height = dstImg.Height;
			// The mask is stretched to the result's size; this copy is disposed after use, while
			// the cached original is kept.
			Bitmap reszWMask = new Resize(width,height).Apply(mask[index]);
			BitmapData dstData = dstImg.LockBits(new Rectangle(0,0,width,height),ImageLockMode.ReadWrite,PixelFormat.Format32bppArgb);
			BitmapData srcData = srcImg.LockBits(new Rectangle(0,0,srcImg.Width,srcImg.Height),ImageLockMode.ReadOnly,PixelFormat.Format32bppArgb);
			BitmapData mskData = reszWMask.LockBits(new Rectangle(0,0,width,height),ImageLockMode.ReadOnly,PixelFormat.Format32bppArgb);
			try
			{
				int	k = dstData.Stride -width*4;
				byte * src =(byte*) (srcData.Scan0.ToPointer());
				byte * dst =(byte*) (dstData.Scan0.ToPointer());
				byte * msk =(byte*) (mskData.Scan0.ToPointer());
	
				byte * ssrc;
				for(int i=0;i<height;i++)
				{
					for(int j=0;j<width;j++)
					{
                        // The source address is recomputed from the source's own stride, because
                        // the source can be wider than the result.
                        ssrc = src + i *srcData.Stride+ 4 * j;
                        // For each colour channel, mask byte 255 keeps the result and 0 takes the
                        // source; brushInvert swaps the two. Example without invert: mask 64, src
                        // 200 and dst 40 give (191*200+64*40)/255 = 159. Alpha is untouched.
                        if (brushInvert)//取反
                        {
                            *(dst + 2) = (byte)(((255 - *(msk + 2)) * *(dst + 2) + *(msk + 2) * *(ssrc + 2)) / 255);
                            *(dst + 1) = (byte)(((255 - *(msk + 1)) * *(dst + 1) + *(msk + 1) * *(ssrc + 1)) / 255);
                            *(dst + 0) = (byte)(((255 - *(msk + 0)) * *(dst + 0) + *(msk + 0) * *(ssrc + 0)) / 255);
                        }
                        else
                        {
                            *(dst + 2) = (byte)(((255 - *(msk + 2)) * *(ssrc + 2) + *(msk + 2) * *(dst + 2)) / 255);
                            *(dst + 1) = (byte)(((255 - *(msk + 1)) * *(ssrc + 1) + *(msk + 1) * *(dst + 1)) / 255);
                            *(dst + 0) = (byte)(((255 - *(msk + 0)) * *(ssrc + 0) + *(msk + 0) * *(dst + 0)) / 255);
                        }
						dst+=4;
						msk+=4;
					}
					dst+=k;
					msk+=k;
				}
			}
			catch(Exception exc)
			{
				// Errors are reported, and all three bitmaps are still unlocked below.
				MyMessageBox.ErrorBoxDev(exc);
			}
			dstImg.UnlockBits(dstData);
			srcImg.UnlockBits(srcData);
			reszWMask.UnlockBits(mskData);
			Util.DisposeImage(ref reszWMask);
			//绘制边框
			if(frameWidth != 0 || frameHeight != 0)
			{
				// The border canvas is the source size plus twice the frame on each axis, made
				// with info.Color1, and the result is drawn at the frame offset. Example: a
				// 400x300 source with frame 20, 10 gives 440x320.
				Bitmap newImg = MyImage.NewImage(dstImg,srcImg.Width+2*frameWidth,srcImg.Height+2*frameHeight,info.Color1);
				Graphics g = Graphics.FromImage(newImg);
				g.DrawImage(dstImg,frameWidth,frameHeight,dstImg.Width,dstImg.Height);
				g.Dispose();g=null;
				Util.DisposeImage(ref dstImg);
				dstImg = newImg;
			}
			return dstImg;
		}
		#endregion
	}
}
