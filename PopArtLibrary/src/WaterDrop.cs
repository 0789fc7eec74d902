/*
 * Turns a square of the image into a water drop. The region is cut out, sphere-mapped, optionally
 * given a highlight, then noised and shadowed. The drop is either pasted back centred on its box
 * or handed out as a separate layer. GetDropImage builds the drop and ApplyDrop composites it;
 * WaterDrops calls both for many drops, so the helper filters held in fields are shared across
 * calls.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;
using RenleZa;

namespace PopArtLibrary
{
	public class WaterDrop : Filter
	{
		private MapImage mapImage = new MapImage(EffectType.PopArt_Sphere);
		GammaCorrection gammaCorrection = new GammaCorrection(110);
		AddNoise addNoise = new AddNoise();
		DropShadow dropShadow = new DropShadow();
		Twist twist = new Twist();
		SolidBrush solidBrush = new SolidBrush(Color.FromArgb(255, 240, 240, 255));


		public WaterDrop()
		{
			Init();
		}

		public override void Init()
		{
			effectType = EffectType.WaterDropEffect;


			info.Initialize(effectType,
							false, true, true,

							new IntParameter[]  {
												 new IntParameter(LP.WaterDropSize, 100, 10, 1000, LP.px),
												 new IntParameter(LP.WaterDropRotate, 0, -180, 180, LP.degree),
												 new IntParameter(LP.Percent, 10, 0, 100, LP.percent)
												},
							new BoolParameter[] {
												 new BoolParameter(LP.WaterDropCenter, true, LP.seaPattern),
												 new BoolParameter(LP.WaterDropDirect, false, LP.fallPattern)
												}
						   );

			mapImage.WaterDrop = true;
			info.ExportAsLayers = true;
		}

		public override void RandomValues()
		{
			// Takes random values from info, then overrides size, rotation and shadow percent.
			info.RandomValues(rand);
			info.Int1 = Utility.Rand(rand, 50, 351);
			info.Int2 = 0;
			info.Int3 = 5;
		}

		public override IFilter Clone()
		{
			return Clone(new WaterDrop());
		}
		//---------------------------------------------------------------

		public override int GetParamCount()
		{
			return 20;
		}

		public override void SetParam(int index)
		{
			// Twenty presets, with sizes from 10 to 200 pixels.
			info.Int1 = (1 + index) * 10;
		}

		public override string GetParamName(int language, int index)
		{
			SetParam(index);
			return info.TextInt1(language, 1);
		}
		//---------------------------------------------------------------

		public override Bitmap Apply(Bitmap srcImg)
		{
			return Apply(srcImg, 0);
		}
		//---------------------------------------------------------------

		public override Bitmap Apply(Bitmap srcImg, LanguageType language)
		{
			layerInfo.Clear();
			Bitmap dstImg = (Bitmap)srcImg.Clone();

			int size = info.Int1;
			// The drop box is centred on the image, and its corner is clamped to 0 when size
			// exceeds the image.
			int x = Math.Max(0, (srcImg.Width - size) / 2);
			int y = Math.Max(0, (srcImg.Height - size) / 2);

			// In layer export outside preview, the drop is stored as a numbered layer with its
			// position and rotation, and dstImg stays an unchanged copy.
			if (info.ExportAsLayers && exportLayers && !isPreview)
			{
				Bitmap dropImage = GetDropImage(srcImg, dstImg, x, y, size);
				if (dropImage != null)
				{
					layerInfo.Add(new LayerInfo(dropImage, LP.Name((int)language, EffectType.WaterDropEffect) + (layerInfo.Count + 1).ToString(), x, y, info.Int2));
				}
			}
			else
				ApplyDrop(srcImg, dstImg, x, y, size);

			return ApplyBrush(srcImg, dstImg);
		}
		//---------------------------------------------------------------

		public void ApplyDrop(Bitmap srcImg, Bitmap dstImg, int x, int y, int size)
		{
			try
			{
				Bitmap drop = GetDropImage(srcImg, dstImg, x, y, size);
				if (drop != null)
				{
					Graphics gDst = Graphics.FromImage(dstImg);
					int xW = size;
					int yW = size;
					if (x + size > srcImg.Width)  xW = srcImg.Width - x;
					if (y + size > srcImg.Height)  yW = srcImg.Height - y;

					// The drop is centred on the clipped box, since its size can differ from the
					// box after the shadow and twist steps.
					PointF p = new PointF(x + (xW - drop.Width) / 2, y + (yW - drop.Height) / 2);

					// A nonzero Int2 rotates the drop about its own centre with antialiasing;
					// otherwise it is drawn unsmoothed.
					if (info.Int2 != 0)
					{
						gDst.SmoothingMode = SmoothingMode.AntiAlias;

						Matrix semiTraMatrix = new Matrix();
						semiTraMatrix.RotateAt(info.Int2, new PointF(p.X + drop.Width / 2, p.Y + drop.Height / 2));
						gDst.Transform = semiTraMatrix;
					}
					else
					{
						gDst.SmoothingMode = SmoothingMode.None;
					}


					gDst.DrawImage(drop, p.X, p.Y);

					gDst.Dispose(); gDst = null;

					Utility.DisposeImage(ref drop);
				}
			}
			catch (Exception ex)
			{
				MyMsgBox.ErrorBoxDev(ex);
			}
		}
		/**********************************************************/

		public Bitmap GetDropImage(Bitmap srcImg, Bitmap dstImg, int x, int y, int size)
		{
			Bitmap drop = null;

			try
			{
				int xW = size;
				int yW = size;
				if (x + size > srcImg.Width)  xW = srcImg.Width - x;
				if (y + size > srcImg.Height)  yW = srcImg.Height - y;
				// A box starting at or beyond the image edge has no visible part, so no drop is
				// made.
				if ((xW <= 0) || (yW <= 0))  return null;


				drop = MyImage.Clone(srcImg, new Rectangle(x, y, xW, yW));
				mapImage.Apply(ref drop);


				if (info.Bool1)
				{
					float w = drop.Width / 6;
					// The highlight is about a sixth of the drop, jittered. A 120-pixel drop gives
					// w = 20, then 15 plus Utility.Rand of 10.
					w = Math.Max(1, w - w / 4 + Utility.Rand(rand, (int)(w / 2)));

					solidBrush.Color = Color.FromArgb(160 + Utility.Rand(rand, 96), 224 + Utility.Rand(rand, 32),
																							        224 + Utility.Rand(rand, 32), 255);
					Graphics g = Graphics.FromImage(drop);
					g.SmoothingMode = SmoothingMode.AntiAlias;
					// Three ellipses offset by one pixel thicken the highlight.
					g.FillEllipse(solidBrush, 7 * w / 4, 7 * w / 4, w, w);
					g.FillEllipse(solidBrush, 7 * w / 4 + 1, 7 * w / 4, w, w);
					g.FillEllipse(solidBrush, 7 * w / 4, 7 * w / 4 + 1, w, w);
					g.Dispose(); g = null;
				}

				addNoise.info.Int1 = 20;
				addNoise.info.Bool1 = true;
				addNoise.Apply(ref drop);


				// The shadow offset is a twelfth of the drop width on both axes, at least 1, and
				// its spread grows with size. Width 120 and size 120 give offset 10 and spread 30;
				// Int3 is passed on as the fourth shadow value.
				int dShadow = (int)Math.Max(1, drop.Width / 12);
				dropShadow.info.Int1 = dShadow;
				dropShadow.info.Int2 = dShadow;
				dropShadow.info.Int3 = 10 + size / 6;
				dropShadow.info.Int4 = info.Int3;

				dropShadow.Apply(ref drop);


				// Without Bool2, the drop is set at a random corner of a box-sized canvas and
				// twisted by a random amount of random sign. It is cut back to its own rectangle
				// only when it fits inside the canvas on both axes.
				if (!info.Bool2)
				{
					Rectangle rect = new Rectangle((Utility.Rand(rand, 2) == 0) ? 0 : xW - drop.Width,
																  (Utility.Rand(rand, 2) == 0) ? 0 : yW - drop.Height,
																  drop.Width, drop.Height);

					Bitmap p = MyImage.NewImage(srcImg, xW, yW);
					Graphics gP = Graphics.FromImage(p);
					gP.DrawImage(drop, rect.X, rect.Y);
					gP.Dispose(); gP = null;
					Utility.DisposeImage(ref drop);

					drop = p;
					int aa = Utility.Rand(rand, 8, 7);
					if (Utility.Rand(rand, 100) > 50)  aa = -aa;
					twist.info.Int1 = aa;
					twist.Apply(ref drop);


					try
					{
						if ((rect.Width < drop.Width) && (rect.Height < drop.Height))
						{
							p = MyImage.Clone(drop, rect);
							Utility.DisposeImage(ref drop);
							drop = p;
						}
					}
					catch (Exception ex1)
					{
						// A failed crop is reported, and the uncropped twisted canvas is returned.
						MyMsgBox.ErrorBoxDev(ex1);
					}
				}
			}
			catch (Exception ex)
			{
				// On error, the drop as built so far, or null, is returned.
				MyMsgBox.ErrorBoxDev(ex);
			}

			return drop;
		}
	}
}
