using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace RenleZa
{
	/// <summary>
	/// Fills the image with tiles of itself, each Int1 percent of its size. With Bool1 every other
	/// tile is mirrored, so neighbouring tiles meet without a seam.
	/// </summary>
	public class ImageFill : Filter
	{
		public override void Init()
		{
			effectType = EffectType.ImageFill;
			info.Initialize(effectType, false, false, true,
				new IntParameter[] { new IntParameter(LanguageItem.Size, 25, 5, 100, LanguageItem.Tile, "%") },
				new BoolParameter[] { new BoolParameter(LanguageItem.Pattern, false, LanguageItem.Pattern) },
				(ColorParameter[])null, (ListParameter[])null);
		}

		public override IFilter Clone()
		{
			return info.Clone(new ImageFill());
		}

		public ImageFill()
		{
			Init();
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
			int width = srcImg.Width, height = srcImg.Height;
			int tileWidth = Math.Max(1, width * info.Int1 / 100), tileHeight = Math.Max(1, height * info.Int1 / 100);
			Bitmap tile = MyImage.NewImage(srcImg, tileWidth, tileHeight);
			using (Graphics g = Graphics.FromImage(tile))
			{
				g.InterpolationMode = InterpolationMode.HighQualityBicubic;
				g.DrawImage(srcImg, 0, 0, tileWidth, tileHeight);
			}
			Bitmap dstImg = MyImage.NewImage(srcImg);
			using (TextureBrush brush = new TextureBrush(tile, info.Bool1 ? WrapMode.TileFlipXY : WrapMode.Tile))
			using (Graphics g = Graphics.FromImage(dstImg))
			{
				g.FillRectangle(brush, 0, 0, width, height);
			}
			tile.Dispose();
			return ApplyBrush(srcImg, dstImg);
		}
	}
}
