/*
 * Draws a party-style frame: the source goes onto a canvas cleared to the background color, then
 * up to MAX randomly sized, rotated shapes are scattered along each of the four edges. Each edge
 * loop asks GetY for a position that InPos finds clear of the shapes already recorded in pos and
 * width, then paints through DrawShape. ClearPos runs before each edge so spacing is checked only
 * within that edge. Shapes take the source as texture for FrameParty3, random colors for
 * FrameParty2, and the foreground color otherwise.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;


using RenleZa;

namespace PopArtLibrary
{
/// <summary>Forme cadre de fête</summary>
public class FrameParty : Filter
{
	/// <summary>
	/// Most shapes per edge, and the length of the pos and width arrays.
	/// </summary>
	private const int MAX = 25;

	/// <summary>Initializes</summary>
	public override void Init()
	{
		// Int1 picks the ShapeType of the scattered shapes, Int2 divides shape size to give the
		// border pen width, Color1 is background and border color, Color2 the shape color.
		info.Initialize(effectType, false, true, true, new IntParameter[] {
		                	new IntParameter(LanguageItem.shape, 67, 0, Enum.GetNames(typeof(ShapeType)).Length - 1, LanguageItem.type, ""),
		                	new IntParameter(LanguageItem.shape, 15, 1, 1000, LanguageItem.size, "")
		                }, new ColorParameter[] {
		                	new ColorParameter(LanguageItem.background, Color.White, LanguageItem.color1EditTip, true),
		                	new ColorParameter(LanguageItem.foreground, Color.Blue, LanguageItem.color2EditTip, true)
		                });
		frameWidth = 50;
		frameHeight = 50;
		frameShapeType = ShapeType.Random1V2H;
	}

	/// <summary>Clone the filter object</summary>
	/// <returns>FrameParty</returns>
	public override IFilter Clone()
	{
		return base.Clone(new FrameParty(effectType));
	}

	#region OpenCSV
	public override void OpenCSV(string file)
	{
		try
		{
			if (!Utility.ValidString(file))
				return;

			// Fields are read in a fixed order: Int2, frame width, frame height, background and
			// foreground colors; on a parse failure the error is reported and values already read
			// stay changed.
			string[] s = filterIO.Split(file);
			int i = 0;
			info.Int2 = int.Parse(s[i++]);

			frameWidth = int.Parse(s[i++]);
			frameHeight = int.Parse(s[i++]);

			info.Color1 = FilterIO.StringToColor(s[i++]);
			info.Color2 = FilterIO.StringToColor(s[i++]);
		}
		catch (Exception e)
		{
			MyMsgBox.ErrorBoxDev(e);
		}
	}
	#endregion

	#region Variables

	/// <summary>
	/// Start position along the current edge and size of each shape placed there; ClearPos marks
	/// empty slots with pos -1000.
	/// </summary>
	int[] pos = new int[MAX];
	int[] width = new int[MAX];

	#endregion

	#region Construct


	/// <summary>构造函数</summary>
	/// <param name="effectType"></param>
	public FrameParty(EffectType effectType)
	{
		this.effectType = effectType;
		Init();
	}

	#endregion

	#region Properties

	/// <summary>0-50, 50-1 should implement as softly changing slider</summary>
	public int BorderWidth
	{
		// Turns Int2 into a rising scale: Int2 1 reads as 50 and 51 reads as 0, which DrawShape
		// draws with no border; setting 51 or more is ignored.
		get {	return (51 - info.Int2);	}
		set	{	if (value < 51)
				info.Int2 = 51 - value;	}
	}

	#endregion

	#region Apply
	/// <summary>Apply the filter with the specified parameters</summary>
	/// <param name="srcImg"></param>
	/// <returns></returns>
	public override Bitmap Apply(Bitmap srcImg)
	{
		int width1, height1;
		Bitmap dstImg;

		if (effectType == EffectType.FrameParty3)
		{
			// For FrameParty3 the canvas grows only where the frame exceeds a quarter of the
			// source: frameWidth 50 on a 400-pixel-wide source gives width1 0, so the canvas keeps
			// the source size.
			width1 = Math.Max(0, frameWidth - srcImg.Width / 4);
			height1 = Math.Max(0, frameHeight - srcImg.Height / 4);

			dstImg = MyImage.NewImage(srcImg, srcImg.Width + 2 * width1, srcImg.Height + 2 * height1);
		}
		else
		{
			width1 = 0;
			height1 = 0;
			dstImg = MyImage.NewImage(srcImg, srcImg.Width + 2 * frameWidth, srcImg.Height + 2 * frameHeight);
		}

		Graphics g = Graphics.FromImage(dstImg);
		// Fill background
		g.Clear(info.Color1);
		Rectangle rectangle = new Rectangle(frameWidth, frameHeight, dstImg.Width - 2 * frameWidth, dstImg.Height - 2 * frameHeight);

		if (effectType == EffectType.FrameParty3)
		{
			if (frameShapeType == ShapeType.Random1V2H)
			{
				// Copies the source region that lines up with the inner area, shifted by width1
				// and height1 when the canvas grew.
				g.DrawImage(srcImg, rectangle, frameWidth - width1, frameHeight - height1, rectangle.Width, rectangle.Height, GraphicsUnit.Pixel);
			}
			else
			{
				g.SmoothingMode = SmoothingMode.AntiAlias;

				// 绘制起始图像
				TextureBrush brush;
				Bitmap tempImage = null;
				if ((frameWidth == 0) && (frameHeight == 0))
				{
					brush = new TextureBrush(srcImg);
				}
				else
				{
					tempImage = (Bitmap)dstImg.Clone();
					Graphics gg = Graphics.FromImage(tempImage);
					gg.DrawImage(srcImg, rectangle, frameWidth - width1, frameHeight - height1, rectangle.Width, rectangle.Height, GraphicsUnit.Pixel);
					brush = new TextureBrush(tempImage);
					gg.Dispose();
					gg = null;
					Utility.DisposeImage(ref tempImage);
				}
				// Fills the chosen frame outline over the inner area with the textured picture.
				using (GraphicsPath gp = ShapeProvider.GetGraphicsPath(frameShapeType, rectangle, 0, false))
				{
					g.FillPath(brush, gp);
				}
				brush.Dispose();
				brush = null;
			}
		}
		else
		{
			DrawOrgImage(g, srcImg, dstImg);
		}

		// Draw patterns
		g.SmoothingMode = SmoothingMode.AntiAlias;

		// Background fills
		SolidBrush backgroundBrush = new SolidBrush(Color.White);
		TextureBrush textureBrush = new TextureBrush(srcImg);
		// Bordered
		Pen p = new Pen(info.Color1, 1.0F);
		// Base shape size: frameWidth 50 gives 25 for Random1V2H and 33 otherwise.
		int w = (frameShapeType == ShapeType.Random1V2H ? frameWidth / 2 : (2 * frameWidth) / 3);
		// Left
		ClearPos();
		for (int i = 0; i < MAX; i++)
		{
			int width = Math.Min(dstImg.Width / 4, w + Utility.Rand(rand, frameWidth));
			// Starting at minus the size lets shapes hang past the left canvas edge.
			int x = -width + Utility.Rand(rand, 3 * w / 2 + width);
			int y = -width + Utility.Rand(rand, dstImg.Height);
			int r = Utility.Rand(rand, 360);
			y = GetY(y, width, dstImg.Height, rand);
			// GetY found no free spot, so this edge ends with fewer shapes.
			if (y == -1000)
			{
				break;
			}

			pos[i] = y;
			this.width[i] = width;
			if (effectType == EffectType.FrameParty3)  // original image
			{
				DrawShape(g, textureBrush, p, i, x, y, width, r);
			}
			else
			{
				// FrameParty2 gives each shape a random PMS color.
				backgroundBrush.Color = (effectType == EffectType.FrameParty2) ? ColorSpace.PMS.RandomColor(rand, false) : info.Color2;
				DrawShape(g, backgroundBrush, p, i, x, y, width, r);
			}
		}
		// Right
		ClearPos();
		for (int i = 0; i < MAX; i++)
		{
			int width = Math.Min(dstImg.Width / 4, w + Utility.Rand(rand, frameWidth));
			// Right band starts the frame width plus the shape size inside the right border.
			int x = dstImg.Width - frameWidth - width + Utility.Rand(rand, 3 * w / 2 + width);
			int y = -width + Utility.Rand(rand, dstImg.Height);
			int r = Utility.Rand(rand, 360);
			y = GetY(y, width, dstImg.Height, rand);
			if (y == -1000)
			{
				break;
			}


			pos[i] = y;
			this.width[i] = width;
			if (effectType == EffectType.FrameParty3)
			{
				DrawShape(g, textureBrush, p, i, x, y, width, r);
			}
			else
			{
				backgroundBrush.Color = (effectType == EffectType.FrameParty2) ? ColorSpace.PMS.RandomColor(rand, false) : info.Color2;
				DrawShape(g, backgroundBrush, p, i, x, y, width, r);
			}
		}
		// Top
		ClearPos();
		for (int i = 0; i < MAX; i++)
		{
			int height = Math.Min(dstImg.Height / 4, w + Utility.Rand(rand, frameHeight));
			// For top and bottom, y holds the position along the width and x the depth into the
			// band; they are passed swapped to DrawShape.
			int y = frameWidth + Utility.Rand(rand, dstImg.Width - frameWidth);
			int x = -height + Utility.Rand(rand, 3 * w / 2 + height);
			int r = Utility.Rand(rand, 360);
			y = GetY(y, height, dstImg.Width, rand);
			if (y == -1000)
			{
				break;
			}

			pos[i] = y;
			this.width[i] = height;
			if (effectType == EffectType.FrameParty3)
			{
				DrawShape(g, textureBrush, p, i, y, x, height, r);
			}
			else
			{
				backgroundBrush.Color = (effectType == EffectType.FrameParty2) ? ColorSpace.PMS.RandomColor(rand, false) : info.Color2;
				DrawShape(g, backgroundBrush, p, i, y, x, height, r);
			}
		}
		// Bottom
		ClearPos();
		for (int i = 0; i < MAX; i++)
		{
			int height = Math.Min(dstImg.Height / 4, w + Utility.Rand(rand, frameHeight));
			int y = frameWidth + Utility.Rand(rand, dstImg.Width - frameWidth);
			// Bottom band starts frameHeight plus the shape size above the lower border.
			int x = dstImg.Height - frameHeight - height + Utility.Rand(rand, 3 * w / 2 + height);
			int r = Utility.Rand(rand, 360);
			y = GetY(y, height, dstImg.Width, rand);
			if (y == -1000)
			{
				break;
			}

			pos[i] = y;
			this.width[i] = height;
			if (effectType == EffectType.FrameParty3)
			{
				DrawShape(g, textureBrush, p, i, y, x, height, r);
			}
			else
			{
				backgroundBrush.Color = (effectType == EffectType.FrameParty2) ? ColorSpace.PMS.RandomColor(rand, false) : info.Color2;
				DrawShape(g, backgroundBrush, p, i, y, x, height, r);
			}
		}

		// Recovery resources
		textureBrush.Dispose();
		textureBrush = null;
		g.Dispose();
		g = null;

		return ApplyBrush(srcImg, dstImg);
	}

	// Graphic Shape
	void DrawShape( Graphics g , Brush brush, Pen pen, int i, int x, int y, int w, int a)
	{
		using (GraphicsPath gp = ShapeProvider.GetGraphicsPath((ShapeType)info.Int1, x, y, w, w, a, true))
		{
			g.FillPath(brush, gp);
			// Int2 51 and 0 both skip the outline.
			if (info.Int2 == 51)
			{	// Do not draw borders
			}
			else if (info.Int2 == 0)
			{	// Only paint white
			}
			else
			{
				// Pen width scales with shape size: w 30 with Int2 15 gives 2, never below 1.
				pen.Width = Math.Max(1, w / info.Int2);
				g.DrawPath(pen, gp);
			}
		}
	}


	// Assigns the position of the graphic, if not in the allocated position
	int GetY(int y, int w, int h, Random rand)
	{
		// Rerolls y while it overlaps a recorded shape; a y that is free at once comes back
		// unchanged.
		int tryCount = 0;	// Each calculation do not exceed 100 times, to prevent the disaster of infinite loop to occur
		while (InPos(y, w) && tryCount < 100)
		{
			y = -w + Utility.Rand(rand, h);
			tryCount++;
		}
		// Reaching 100 attempts returns the -1000 value the edge loops stop on.
		if (tryCount == 100)
			return -1000;
		else
			return y;
	}

	void ClearPos()
	{
		for (int i = 0; i < pos.Length; i++)
		{
			pos[i] = -1000; width[i] = 0;
		}
	}

	// Whether in location
	bool InPos(int y, int w)
	{
		for (int i = 0; i < pos.Length; i++)
		{
			// Each span is shortened by its border share, size divided by Int2: with Int2 5, a new
			// shape at y 10 of size 20 spans 10 to 26 and overlaps one recorded at pos 20.
			if (y <= pos[i] && y + w - (info.Int2 == 0 ? 0 : w / info.Int2) >= pos[i] )
				return true;
			if (pos[i] <= y && pos[i] + width[i] - (info.Int2 == 0 ? 0 : width[i]/info.Int2) >= y)
				return true;
		}
		return false;
	}

	#endregion
}
}
