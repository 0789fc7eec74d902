/*
 * Paints a soft rainbow arc over the image. Init loads a multi-colour gradient from an embedded
 * XML description into mcGradient. Apply draws that gradient into a square on a new image sized
 * like the source. Int1 sets the square's horizontal position, Int2 the horizon height and Int3
 * the scale. Apply then zeroes the alpha of every row below the horizon so only the upper part
 * remains. It blurs the layer heavily, composites it over a clone of the source at Int4 opacity,
 * and finishes through ApplyBrush.
 */
using RenleZa;
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace PopArtLibrary
{
	public class Rainbow : Filter
	{
		/// <summary>
		/// Filled by Open in Init and reused by every Apply. Clone builds a new Rainbow whose
		/// constructor loads it again.
		/// </summary>
		private MCGradient mcGradient = new MCGradient();

		#region Custom Functions

		public override void Init()
		{
			effectType = EffectType.Rainbow;
			info.Initialize(effectType, false, true, true,
							new IntParameter(LanguageItem.Position_X, 25, -100, 100, LanguageItem.Percent_X, "%"),
							new IntParameter(LanguageItem.Position_Y, 60, 0, 100, LanguageItem.Percent_Y, "%"),
							new IntParameter(LanguageItem.Scale, 200, 1, 1000, LanguageItem.Size, "%"),
							new IntParameter(LanguageItem.Rainbow_Opacity, 50, 0, 100, LanguageItem.Opacity_Desc, ""),
							new BoolParameter(LanguageItem.Right, false, LanguageItem.Invert),
							null, null, null, null, null, null, null, null);

			// Serialized gradient settings read by MCGradient.Open. Changing this string changes
			// the arc's colours, stops and opacities, and it is parsed again on every Init.
			string data = "<?xml version=\"1.0\"?><Filter name=\"MCGradient\"><FilterData><Int><Int1 name=\"Count\">9</Int1><Int2 name=\"Angle\">0</Int2></Int><Bool><Bool1 name=\"Alternating Colors\">False</Bool1></Bool><Color><Color1 name=\"Color1\">255,0,0</Color1><Color2 name=\"Color2\">255,128,0</Color2><Color3 name=\"Color3\">255,255,0</Color3><Color4 name=\"Color4\">128,255,0</Color4><Color5 name=\"Color5\">0,255,128</Color5><Color6 name=\"Color6\">0,255,255</Color6><Color7 name=\"Color7\">0,128,255</Color7><Color8 name=\"Color8\">0,0,255</Color8><Color9 name=\"Color9\">0,128,255</Color9><Color10 name=\"Color10\">0,255,255</Color10></Color><List><List1 name=\"Type\">1</List1></List><String /><Font><Family>Arial</Family><Size>10.0000</Size><FontStyle>Regular</FontStyle></Font><Ints /><Colors /><Points /><Filters /><BaseData><Opacity>100</Opacity><FrameWidth>0</FrameWidth><FrameHeight>0</FrameHeight><FrameShapeType>AcentricCircles</FrameShapeType><BrushIndex>0</BrushIndex><BrushInvert>False</BrushInvert></BaseData></FilterData><CustomData><X>50</X><Y>50</Y><Opacity>100</Opacity><Popart>0</Popart><ShapeType>Star5_1</ShapeType><Colors><Length>20</Length><C0>255,0,0</C0><C1>255,0,0</C1><C2>255,0,0</C2><C3>255,255,0</C3><C4>0,255,255</C4><C5>0,128,255</C5><C6>128,64,255</C6><C7>128,64,255</C7><C8>128,64,255</C8><C9>0,255,0</C9><C10>255,128,0</C10><C11>255,255,0</C11><C12>255,255,0</C12><C13>128,255,0</C13><C14>0,255,128</C14><C15>0,255,255</C15><C16>0,255,128</C16><C17>0,128,255</C17><C18>255,255,0</C18><C19>255,128,0</C19></Colors><Positions><Length>20</Length><F0>0.0000</F0><F1>0.2326</F1><F2>0.2463</F2><F3>0.2686</F3><F4>0.2919</F4><F5>0.3012</F5><F6>0.3140</F6><F7>0.3421</F7><F8>0.6842</F8><F9>0.7636</F9><F10>0.7895</F10><F11>0.7927</F11><F12>0.8421</F12><F13>0.8947</F13><F14>0.9474</F14><F15>1.0000</F15><F16>1.0000</F16><F17>1.0000</F17><F18>1.0000</F18><F19>1.0000</F19></Positions><Opacities><Length>20</Length><I0>0</I0><I1>0</I1><I2>100</I2><I3>100</I3><I4>100</I4><I5>50</I5><I6>25</I6><I7>0</I7><I8>0</I8><I9>100</I9><I10>100</I10><I11>100</I11><I12>100</I12><I13>100</I13><I14>100</I14><I15>100</I15><I16>100</I16><I17>100</I17><I18>100</I18><I19>100</I19></Opacities></CustomData></Filter>";
			mcGradient.Open(data);
		}

		public override void RandomValues()
		{
			info.Int3 = 100 + Utility.Rand(rand, 201);
			info.Int4 = Utility.Rand(rand, 40, 21);
		}

		public override IFilter Clone()
		{
			return base.Clone(new Rainbow());
		}

		public override int GetParamCount()
		{
			// 12 presets map through SetParam to scales 200 to 310 in steps of 10. The main index
			// 6 gives 260.
			return 12;
		}

		public override int GetParamMainIndex()
		{
			return 6;
		}

		public override void SetParam(int index)
		{
			info.Int3 = 200 + 10 * index;
		}

		public override string GetParamName(int language, int index)
		{
			SetParam(index);
			return info.TextInt1(language, 3);
		}
		#endregion

		public Rainbow()
		{
			Init();
		}

		public unsafe override Bitmap Apply(Bitmap srcImg)
		{
			int w = srcImg.Width;
			int h = srcImg.Height;
			// Row of the horizon. For example, h = 400 and Int2 = 60 put it at 240.
			float offsetY = (float)h * info.Int2 / 100;
			float scale = info.Int3 / 100f;
			// Side of the square the gradient fills, taken from the larger dimension. For example,
			// 800x600 at Int3 = 200 gives 1600.
			float size = Math.Max(scale * w, scale * h);

			Bitmap temp = MyImage.NewImage(srcImg);
			Graphics g = Graphics.FromImage(temp);

			// Bool1 mirrors the placement, putting the square's right edge at (100 - Int1)% of the
			// width instead of its left edge at Int1%.
			if (info.Bool1)
			{
				mcGradient.Draw(g, new RectangleF((float)w * (100 - info.Int1) / 100f - size, offsetY - 4 * size / 10, size, size));
			}
			else
			{
				// Int1 may be negative, down to -100, which starts the square left of the image.
				// In both branches the top is offsetY - 0.4 * size, so 40% of the square lies
				// above the horizon.
				mcGradient.Draw(g, new RectangleF((float)w * (info.Int1) / 100f, offsetY - 4 * size / 10, size, size));
			}

			g.Dispose();
			g = null;

			BitmapData tempData = temp.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			int offset = tempData.Stride - w * 4;
			byte* p = (byte*)tempData.Scan0.ToPointer();

			for (int y = 0; y < h; y++)
			{
				for (int x = 0; x < w; x++, p += 4)
				{
					// The test depends only on y. Every pixel on a row strictly below offsetY
					// becomes fully transparent, which cuts off the lower half of the drawn arc.
					if (y > offsetY)
					{
						p[3] = 0;
					}
				}
				// Skips the row padding after each row of w pixels.
				p += offset;
			}
			Utility.UnlockBits(temp, tempData);

			// The large blur softens both the colour bands and the hard cut at the horizon.
			GaussianBlur gaussianBlur = new GaussianBlur(75);
			gaussianBlur.Apply(ref temp);

			Bitmap resultImg = (Bitmap)srcImg.Clone();

			g = Graphics.FromImage(resultImg);
			// At 100 the layer is drawn unchanged. Any other value goes through ImageAttributes
			// built from Int4.
			if (info.Int4 == 100)
			{
				g.DrawImage(temp, 0, 0);
			}
			else
			{
				ImageAttributes imgAttr = MyGraphics.GetImageAttributes(info.Int4);
				g.DrawImage(temp, new Rectangle(0, 0, w, h), 0, 0, w, h, GraphicsUnit.Pixel, imgAttr);
				imgAttr.Dispose();
				imgAttr = null;
			}
			g.Dispose();
			g = null;
			Utility.DisposeImage(ref temp);

			return ApplyBrush(srcImg, resultImg);
		}
	}
}
