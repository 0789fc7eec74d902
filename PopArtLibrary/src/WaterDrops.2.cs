/*
 * Scatters water drops over a grid of square cells on a copy of the image. Apply copies the shape,
 * crease and offset settings into one shared WaterDrop helper. For each cell it decides by chance
 * whether to place a drop, and picks the drop's size and corner. The drop is either painted onto
 * the canvas or, when layer export is on outside preview, stored as a separate layer.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;
using RenleZa;

namespace PopArtLibrary
{
	public class WaterDrops : Filter
	{
		public override void Init()
		{
			base.effectType = EffectType.WATER_DROPS;
			base.info.Initialize(base.effectType, false, true, true, new IntParameter(LanguageItem.CELL, 120, 20, 1000, LanguageItem.LENGTH, "px"), new IntParameter(LanguageItem.OFFSET, 0, -180, 180, LanguageItem.angle, ""), new IntParameter(LanguageItem.ENERGY, 80, 0, 100, LanguageItem.chance, "%"), null, new BoolParameter(LanguageItem.DROPS_SHAPE, true, LanguageItem.TRANSPARENT_PASSAGES), new BoolParameter(LanguageItem.CREASE, false, LanguageItem.ROUND), null, null, null, null, null, null, null);
			base.info.ExportAsLayers = true;
		}

		public override void RandomValues()
		{
			base.info.Int1 = Utility.Rand(this.rand, 50, 151);
			base.info.Int2 = 5;
			base.info.Int3 = Utility.Rand(this.rand, 50, 51);
		}

		public override IFilter Clone()
		{
			return base.Clone(new WaterDrops());
		}

		public override int GetParamCount()
		{
			return 20;
		}

		public override void SetParam(int index)
		{
			base.info.Int1 = 20 + 5 * index;
		}

		public override string GetParamName(int language, int index)
		{
			this.SetParam(index);
			return base.info.TextInt1(language, 1);
		}

		public WaterDrops()
		{
			this.Init();
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
			return this.Apply(srcImg, LanguageType.ENGLISH);
		}

		public override Bitmap Apply(Bitmap srcImg, LanguageType language)
		{
			base.layerInfo.Clear();
			// One helper serves every cell, so the settings are copied in before the loop; Int2 is
			// overwritten again for each cell.
			this.waterDrop.info.Bool1 = base.info.Bool1;
			this.waterDrop.info.Bool2 = base.info.Bool2;
			this.waterDrop.info.Int2 = base.info.Int2;
			int width = srcImg.Width;
			int height = srcImg.Height;
			Bitmap canvasImage = (Bitmap)srcImg.Clone();
			int @int = base.info.Int1;
			// Only whole cells are used, and the leftover is split evenly as margins. For example,
			// 1000x700 with 120 px cells gives 8 x 5 cells and margins of 20 and 50.
			int num = width / @int;
			int num2 = height / @int;
			int num3 = width % @int / 2;
			int num4 = height % @int / 2;
			for (int i = 0; i < num; i++)
			{
				for (int j = 0; j < num2; j++)
				{
					this.waterDrop.info.Int2 = base.info.Int2 - 4 + Utility.Rand(this.rand, 9);
					// The size is half a cell plus a random part of up to another half. A roll
					// under 25 halves it, and it never goes below 20 px.
					int num5 = @int / 2 + Utility.Rand(this.rand, @int / 2);
					if (Utility.Rand(this.rand, 100) < 25)
					{
						num5 /= 2;
					}
					if (num5 < 20)
					{
						num5 = 20;
					}
					// There are two separate Int3 rolls and either one is enough, so drops appear
					// more often than one Int3 percent roll would give.
					if (Utility.Rand(this.rand, 100) < base.info.Int3 || Utility.Rand(this.rand, 100) < base.info.Int3)
					{
						int num6 = num3 + i * @int;
						int num7 = num4 + j * @int;
						// About half the drops are shifted so their far edge meets the cell's
						// bottom-right corner.
						if (Utility.Rand(this.rand, 100) > 50)
						{
							num6 += @int - num5;
							num7 += @int - num5;
						}
						if (base.info.ExportAsLayers && this.exportLayers && !this.isPreview)
						{
							Bitmap dropImage = this.waterDrop.GetDropImage(srcImg, canvasImage, num6, num7, num5);
							if (dropImage != null)
							{
								// The layer name is the drop effect name plus a running number,
								// and the layer records the drop position and the Int2 value.
								base.layerInfo.Add(new LayerInfo(dropImage, LP.Name((int)language, EffectType.WATER_DROP) + (base.layerInfo.Count + 1).ToString(), num6, num7, (float)base.info.Int2, 100));
							}
						}
						else
						{
							// The drop is painted straight onto canvasImage, while srcImg is
							// passed along unchanged.
							this.waterDrop.ApplyDrop(srcImg, canvasImage, num6, num7, num5);
						}
					}
				}
			}
			return base.ApplyBrush(srcImg, canvasImage);
		}

		private WaterDrop waterDrop = new WaterDrop();
	}
}
