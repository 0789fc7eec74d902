/*
 * Paints a pop-art grid of shapes, each a base shape with Int2-1 smaller shapes stacked inside it
 * and shifted along an angle, drawn as circles or, when Bool2 is set, as squares. effectType picks
 * the layout. For RetroPopSquares, blocks of 1..4 grid units are packed randomly through
 * DrawShape. Otherwise there is a regular grid of equal cells. Init reads effectType, so the
 * constructor sets it first and Clone passes it on. Color1 is the background and Color2..Color6
 * form the cycling palette.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using RenleZa;
using System.Security.Cryptography;

namespace Velnefen
{
	public class RetroPopCircles : Filter
	{
		public override void Init()
		{
			//info
			if (effectType == EffectType.RetroPopSquares)
			{
				// This variant has no angle parameter and no random-angle slot, since every shape
				// gets a random angle. It defaults to 5 circles on white.
				info = new FilterInfo(effectType, false, true, true,
					new IntParameter(LanguageItem.Size, 100, 10, 1000, LanguageItem.px, "px"),
					new IntParameter(LanguageItem.Circles, 5, 1, 20, LanguageItem.CircleCount, ""),
					null,
					null,
					new BoolParameter(LanguageItem.UseBackground, false, LanguageItem.NewBackground),
					new BoolParameter(LanguageItem.Change, false, LanguageItem.RandomColors),
					null, null,
                    new ColorParameter(LanguageItem.PictureBackground,   Color.White         ,LanguageItem.ColorBackground),
					new ColorParameter(Color.FromArgb(107, 74, 74), LanguageItem.C72    ),
					new ColorParameter(Color.FromArgb(107, 201, 219), LanguageItem.C73  ),
					new ColorParameter(Color.FromArgb(221, 89, 0), LanguageItem.C74     ),
					new ColorParameter(Color.FromArgb(186, 182, 110), LanguageItem.C75  ),
					new ColorParameter(Color.FromArgb(128, 0, 0), LanguageItem.C76      ));
            }
            else
			{
				// This variant adds Int3, the stacking angle in degrees, and Bool3, which draws a
				// new random angle for each cell.
				info = new FilterInfo(effectType, false, true, true,
					new IntParameter(LanguageItem.Size, 100, 10, 1000, LanguageItem.px, "px"),
					new IntParameter(LanguageItem.Circles, 4, 1, 20, LanguageItem.CircleCount, ""),
					new IntParameter(LanguageItem.Angle, 45, 0, 360, LanguageItem.C12, ""),
					null,
					new BoolParameter(LanguageItem.UseBackground, false, LanguageItem.NewBackground),
					new BoolParameter(LanguageItem.Change, false, LanguageItem.RandomColors),
					new BoolParameter(LanguageItem.LargeAngle, false, LanguageItem.RandomAngle),
					null,
					new ColorParameter(LanguageItem.PictureBackground, Color.FromArgb(75, 136, 52), LanguageItem.ColorBackground),
					new ColorParameter(Color.FromArgb(142, 190, 133), LanguageItem.C72),
					new ColorParameter(Color.FromArgb(255, 242, 112), LanguageItem.C73),
					new ColorParameter(Color.FromArgb(246, 162, 65), LanguageItem.C74),
					new ColorParameter(Color.FromArgb(190, 65, 15), LanguageItem.C75),
					new ColorParameter(Color.FromArgb(255, 255, 255), LanguageItem.C76));
            }
		}

		public override void RandomValues()
		{
			info.RandomValues(rand);
			// Int1 falls in 50..200 and Int2 in 1..10. Bool1 is set about 9% of the time, Bool2
			// and Bool3 about 24% each.
			info.Int1 = 50 + rand.Next(150 + 1); //Size
			info.Int2 = 1 + rand.Next(10); //number of circles
			info.Bool1 = rand.Next(100) > 90; // Custom Background
			info.Bool2 = rand.Next(100) > 75; // Square
			info.Bool3 = rand.Next(100) > 75; // Random angle

			// These colours overwrite the ones just picked by info.RandomValues.
			RandomColors();
		}

		public override IFilter Clone()
		{
			return info.Clone(new RetroPopCircles(effectType));
		}

		public override int GetParamCount()
		{
			return 40;
		}

		public override int GetParamMainIndex()
		{
			return 5;
		}

		public override void SetParam(int index)
		{
			// Indices 0..19 give circles and 20..39 give squares, each with size 40..116 in steps
			// of 4. The main index 5 gives 60.
			if (index < 20)
			{
				info.Int1 = 40 + 4 * index;
				info.Bool2 = false;
			}
			else
			{
				info.Int1 = 40 + 4 * (index - 20);
				info.Bool2 = true;
			}
			info.Bool1 = false;
			RandomColors();
		}

		public override string GetParamName(int language, int index)
		{
			return info.TextIntBool(language, 1, 2);
		}

        public RetroPopCircles(EffectType effectType)
        {
            this.effectType = effectType;
            Init();
        }

        private void RandomColors()
        {
            // About half the time the dark/light roles of Color1 (background) and Color2 (first
            // palette entry) are swapped, which keeps the two in contrast.
            if (rand.Next(100) > 50)
            {
                info.Color1 = ColorSpace.PMS.GetDarkColor(rand);
                info.Color2 = ColorSpace.PMS.GetLightColor(rand);
            }
            else
            {
                info.Color1 = ColorSpace.PMS.GetLightColor(rand);
                info.Color2 = ColorSpace.PMS.GetDarkColor(rand);
            }
            info.Color3 = ColorSpace.PMS.RandomColor(rand);
            info.Color4 = ColorSpace.PMS.GetDarkColor(rand);
            info.Color5 = ColorSpace.PMS.GetLightColor(rand);
            info.Color6 = ColorSpace.PMS.RandomColor(rand);
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            int W = srcImg.Width;
            int H = srcImg.Height;
            Bitmap res;
            // The palette leaves out Color1, because that is the background colour.
            Color[] palette = new Color[5];
            palette[0] = info.Color2;
            palette[1] = info.Color3;
            palette[2] = info.Color4;
            palette[3] = info.Color5;
            palette[4] = info.Color6;
            if (effectType == EffectType.RetroPopSquares)
			{
				// wh is the grid unit and dist the gap between blocks. For example, W=800, H=600
				// and Int1=100 give wh=25, dist≈8.33 and a grid of 32x24; the rows follow the
				// aspect ratio.
				int wh = System.Math.Max(1, info.Int1 / 4);
				float dist = wh / 3f;
				int W2 = System.Math.Max(1, W / wh);
				int H2 = System.Math.Max(1, W2 * H / W);
				if (info.Bool1) res = (Bitmap)srcImg.Clone();
				else res = RenleZa.MyImage.NewImage(srcImg, info.Color1);
				Graphics g = Graphics.FromImage(res);
				g.SmoothingMode = info.Bool2? SmoothingMode.None: SmoothingMode.AntiAlias;
				float wh2 = dist / 2;

				SolidBrush br = new SolidBrush(info.Color1);
				SolidBrush br2 = new SolidBrush(info.Color2);


                // Cells already covered by a placed block are marked true so that later blocks
                // skip them.
                bool[,] used = new bool[W2, H2];
				for (int i = 0; i < W2; i++)
				{
					for (int j = 0; j < H2; j++)
					{
						if (!used[i, j])
						{
							// A block of 3 or 4 units is proposed, then clamped to the columns and
							// rows left. Because i<W2 and j<H2, gr stays at least 1.
							int gr = 3 + rand.Next(2);
							if (i + gr > W2) gr = W2 - i;
							if (j + gr > H2) gr = H2 - j;
							bool bad = true;
							// The block shrinks until its gr×gr area is free. Cell (i,j) itself is
							// unused, so gr=1 always fits.
							while (gr > 1 && bad != false)
							{
								bad = false;
								for (int k = i; k < i + gr; k++)
								{
									for (int l = j; l < j + gr; l++)
									{
										if (used[k, l])
										{
											bad = true;
											break;
										}
									}
								}
								if (bad) gr--;
							}

							if (bad == false || gr == 1)
							{
								// Inset by half the gap, the block leaves dist between neighbours.
								// For example, gr=3 and wh=25 give a side of 66.67 starting 4.17
								// into a 75 px span.
								DrawShape(g, palette, i * wh + wh2, j * wh + wh2, gr * wh - dist);
								for (int k = i; k < i + gr; k++)
								{
									for (int l = j; l < j + gr; l++)
									{
										if (k >= 0 && k < W2 && l >= 0 && l < H2)
										used[k, l] = true;
									}
								}
							}
						}
					}
				}

				br.Dispose();
				br = null;
				br2.Dispose();
				br2 = null;

				g.Dispose();
				g = null;
			}
			else
			{

				// Each cell is size px, with a gap of size/10. For example, W=800, H=600 and
				// Int1=100 give an 8x6 grid, and the new image is W2*size by H2*size, here
				// 800x600.
				int size = System.Math.Max(1, info.Int1);
				float wh = size / 10f;
				int W2 = System.Math.Max(1, W / size);
				int H2 = System.Math.Max(1, W2 * H / W);

				if (info.Bool1) res = (Bitmap)srcImg.Clone();
				else res = RenleZa.MyImage.NewImage(srcImg, W2 * size, H2 * size, info.Color1);
				Graphics g = Graphics.FromImage(res);
				g.SmoothingMode = info.Bool2 ? SmoothingMode.None : SmoothingMode.AntiAlias;
				float wh2 = wh / 2;

				SolidBrush br = new SolidBrush(info.Color2);

                for (int i = 0; i < W2; i++)
                {
                    for (int j = 0; j < H2; j++)
                    {
                        // Every cell restarts at palette[0], so all cells share the same colour
                        // order.
                        int curColor = 0;
						br.Color = palette[curColor];
						float size2 = size-wh;
						float wh3 = size2 / 2;
						RectangleF sq = new RectangleF(i * size + wh2, j * size + wh2, size2, size2);
						if(info.Bool2) g.FillRectangle(br, sq);
						else g.FillEllipse(br, sq);
						if (info.Int2 != 1)
						{
							double ang;
							// With Bool3 set, each cell gets its own random angle; otherwise every
							// cell uses Int3.
							if(info.Bool3) ang = rand.Next(360) * Math.PI / 180;
							else ang = info.Int3 *Math.PI / 180;
							float X0 = sq.X + wh3;
							float Y0 = sq.Y + wh3;
							// The offset is 3/4 of the radius, pointing against the angle, and is
							// halved for squares. For size2=90 and angle 0 this gives dx = -33.75
							// and dy = 0.
							float dx = (float)(-wh3*System.Math.Cos(ang)*3.0 / 4);
							float dy = (float)(-wh3 * System.Math.Sin(ang)*3.0 / 4);
							if (info.Bool2)
							{
								dx/=2;
								dy/=2;
							}
							for (int k = 0; k < (info.Int2 - 1); k++)
							{
								// Inner shape k has side size2*(1-s), and its centre moves by s
								// along the offset. Int2=4 gives s = 0.25, 0.5, 0.75 and sides of
								// 67.5, 45 and 22.5.
								float s = (k+1f) / (info.Int2);
								sq = Utility.RectangleFromCenter(X0+dx*s, Y0+dy*s, size2-size2*s);
                                // The colour index wraps to 0 after the fifth palette entry.
                                curColor++;
                                if (curColor == palette.Length)
                                {
                                    curColor = 0;
                                }
                                br.Color = palette[curColor];
								if(info.Bool2) g.FillRectangle(br, sq);
								else g.FillEllipse(br, sq);
							}
						}
                    }
				}

				br.Dispose();
				br = null;

				g.Dispose();
				g = null;
			}
			return ApplyBrush(srcImg, res);
		}

		/// <summary>
		/// Draws one stack at (x,y) with side dia. If colors is null it falls back to
		/// Color2..Color6. The starting colour and the angle are random on each call, and Int3 is
		/// not used. Inner shapes k=0 and k=4 take Color1, the background colour, so they read as
		/// rings; the others keep cycling the palette. k=4 is only reached when Int2 ≥ 6.
		/// </summary>
		public void DrawShape(Graphics g, Color[] colors, float x, float y, float dia)
		{
			// Any exception while drawing is swallowed, so the grid loop in Apply carries on with
			// the next block.
			try
			{
				if (colors == null)
				{
					colors = new Color[5];
					colors[0] = info.Color2;
					colors[1] = info.Color3;
					colors[2] = info.Color4;
					colors[3] = info.Color5;
					colors[4] = info.Color6;
				}

				SolidBrush br = new SolidBrush(info.Color1);
				SolidBrush br2 = new SolidBrush(info.Color2);

				// This changes the smoothing mode on the caller's Graphics, and the setting stays
				// after the call.
				g.SmoothingMode = info.Bool2? SmoothingMode.None: SmoothingMode.AntiAlias;

				int curPal = rand.Next(colors.Length);
				br2.Color = colors[curPal];
				float d2 = dia / 2;
				RectangleF rect = new RectangleF(x, y, dia, dia);
				if(info.Bool2) g.FillRectangle(br2, rect);
				else g.FillEllipse(br2, rect);
				// With a single circle only the base shape is drawn.
				if(info.Int2 == 1) return;
				
				double ang = rand.Next(360) * Math.PI / 180;
				float X0 = rect.X + d2;
				float Y0 = rect.Y + d2;
				float dx = (float)(-d2*System.Math.Cos(ang)*3.0 / 4);
				float dy = (float)(-d2 * System.Math.Sin(ang)*3.0 / 4);
				if (info.Bool2)
				{
					dx/=2;
					dy/=2;
				}
				for (int k = 0; k < (info.Int2 - 1); k++)
				{
					float s = (k+1f) / (info.Int2);
					rect = Utility.RectangleFromCenter(X0+dx*s, Y0+dy*s, dia-dia*s);
					if(k==0 || k==4)
					{
						if(info.Bool2)g.FillRectangle(br, rect);
						else g.FillEllipse(br, rect);
					}
					else
					{
						curPal++;
						if (curPal == colors.Length)
						{
							curPal = 0;
						}
						br2.Color = colors[curPal];
						if(info.Bool2) g.FillRectangle(br2, rect);
						else g.FillEllipse(br2, rect);
					}
				}



				br2.Dispose();
				br2 = null;

				br.Dispose();
				br = null;
			}
			catch
			{}

		}
	}
}
