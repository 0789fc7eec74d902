/*
 * Scatters water drops over the image on a grid of size-by-size cells. One WaterDrop instance
 * builds and composites each drop, or exports it as a layer. Highlight, fall and rotation settings
 * are copied to it before the loop.
 */
using System.Drawing;
using RenleZa;

namespace PopArtLibrary
{
	public class WaterDrops : Filter
	{
		public WaterDrops()
		{
			Init();
		}

		WaterDrop waterDrop = new WaterDrop();

		public override void Init()
		{
			effectType = EffectType.WaterDropsEffect;

			info.Initialize(effectType,
							false, true, true,

							new IntParameter(LP.WaterDropSize, 120, 20, 1000, LP.px),
							new IntParameter(LP.WaterDropRotate, 0, -180, 180, LP.degree),
							new IntParameter(LP.WaterDropsPercent, 80, 0, 100),
							null,
							new BoolParameter(LP.WaterDropCenter, true, LP.seaPattern),
							new BoolParameter(LP.WaterDropDirect, false, LP.fallPattern),
							null, null, null, null, null, null, null
						   );

			info.ExportAsLayers = true;
		}

		public override void RandomValues()
		{
			info.Int1 = Utility.Rand(rand, 50, 151);
			info.Int2 = 5;
			info.Int3 = Utility.Rand(rand, 50, 51);
		}

		public override IFilter Clone()
		{
			return Clone(new WaterDrops());
		}
		//---------------------------------------------------------------

		public override int GetParamCount()
		{
			return 20;
		}

		public override void SetParam(int index)
		{
			// Twenty presets, with cell sizes from 20 to 115.
			info.Int1 = 20 + 5 * index;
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

		public override Bitmap Apply(Bitmap srcImg, LanguageType language)
		{
			layerInfo.Clear();
			waterDrop.info.Bool1 = info.Bool1;
			waterDrop.info.Bool2 = info.Bool2;
			waterDrop.info.Int2 = info.Int2;

			int width = srcImg.Width;
			int height = srcImg.Height;
			Bitmap dstImg = (Bitmap)srcImg.Clone();


			int size = info.Int1;

			// Only whole cells are used, with the spare margin split evenly. Width 1000 and size
			// 120 give 8 columns starting at x = 20, and an image narrower than size gets no
			// drops.
			int maxX = width / size;
			int maxY = height / size;

			int x = width % size / 2;
			int y = height % size / 2;

			for (int aa = 0; aa < maxX; aa++)
			{
				for (int bb = 0; bb < maxY; bb++)
				{
					// Each drop's rotation is jittered by a few degrees around Int2.
					waterDrop.info.Int2 = info.Int2 - 4 + Utility.Rand(rand, 9);
					// Drop size is half the cell plus a random part of the other half. It is
					// sometimes halved, but never made smaller than 20 pixels.
					int sizeRand = size / 2 + Utility.Rand(rand, size / 2);
					if (Utility.Rand(rand, 100) < 25)  sizeRand /= 2;
					if (sizeRand < 20)  sizeRand = 20;


					// A cell gets a drop if either of two draws falls under Int3, so drops appear
					// more often than a single draw would give.
					if ((Utility.Rand(rand, 100) < info.Int3) || (Utility.Rand(rand, 100) < info.Int3))
					{
						int xx = x + aa * size;
						int yy = y + bb * size;
						// Some drops are moved to the cell's lower-right corner instead of its top
						// left.
						if (Utility.Rand(rand, 100) > 50)
						{
							xx += size - sizeRand;
							yy += size - sizeRand;
						}

						if (info.ExportAsLayers && exportLayers && !isPreview)
						{
							Bitmap dropImage = waterDrop.GetDropImage(srcImg, dstImg, xx, yy, sizeRand);
							if (dropImage != null)
							{
								// Layers record the unjittered Int2 as their rotation.
								layerInfo.Add(new LayerInfo(dropImage, LP.Name((int)language, EffectType.WaterDropEffect) + (layerInfo.Count + 1).ToString(), xx, yy, info.Int2));
							}
						}
						else
							waterDrop.ApplyDrop(srcImg, dstImg, xx, yy, sizeRand);
					}
				}
			}

			return ApplyBrush(srcImg, dstImg);
		}
		//---------------------------------------------------------------
	}
}
