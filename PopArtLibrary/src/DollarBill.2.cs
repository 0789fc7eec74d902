/*
 * Builds a banknote-style image: the source is cropped to the aspect ratio of a mask, run through
 * an Engraved filter, and shown through a window in a bill picture whose alpha comes from that
 * mask. The bill and mask bitmaps are loaded once and kept in fields, so later Apply calls reuse
 * the prepared bill. ApplyDollar is a static helper that renders one bill with a given DollarBill,
 * shrinks it and adds a drop shadow. It then lays several copies on a square canvas, either fanned
 * around the center or scattered at random, or hands each copy out as a layer.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using RenleZa;

namespace PopArtLibrary
{
	public class DollarBill : Filter
	{
		/// <summary>
		/// Bill picture, loaded on the first Apply; its alpha channel is rewritten from the mask
		/// starting at column 900, so the window there becomes see-through.
		/// </summary>
		private Bitmap db;
		/// <summary>
		/// Mask whose alpha is copied into db; its size also sets the aspect ratio the source is
		/// cropped to.
		/// </summary>
		private Bitmap dbmask;
		
		private Engraved engraved = new Engraved(EffectType.Engraved);
						
		public override void Init()
		{
			effectType = EffectType.DollarBill;
			info.Initialize(effectType, false, true, false,
				new IntParameter(LanguageItem.Move, 40, 0, 100, LanguageItem.ValuesMovementRelativeToSize, "")
			);
		}
		
		public override IFilter Clone()
		{
			return base.Clone(new DollarBill());
		}
		
		public override int GetParamCount() { return 12; }
		
		public override void SetParam(int index)
		{
			// Preset i sets the Move value to 30 + 2i, so the 12 presets run 30, 32, ..., 52.
			info.Int1 = 30 + 2 * index;
		}
		
		public override string GetParamName(int language, int index)
		{
			// Int1 is set first so the returned text describes this preset's value.
			SetParam(index);
			return info.TextInt1(language, 1);
		}
		
		public DollarBill() { Init(); }
		
		public override Bitmap Apply(Bitmap srcImg)
		{
			if (db == null)
			{
				db = MyImage.FromFile(FullPath("\\Resources\\Images\\100-Dollar-Bill.jpg"));
				if (dbmask == null) { dbmask = MyImage.FromFile(FullPath("\\Resources\\Images\\100-Dollar-Bill-mask.png")); }
				// If either image failed to load, a copy of the source is returned unchanged and
				// db is released.
				if (db == null || dbmask == null) { Utility.DisposeImage(ref db); return (Bitmap) srcImg.Clone(); }
				int width = dbmask.Width;
				int height = dbmask.Height;
				BitmapData dbmaskData = Utility.LockBits(dbmask, width, height, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
				BitmapData dbData = Utility.LockBits(db, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
				// Padding bytes at the end of each mask row; the mask pointer walks the rows in
				// sequence and must skip them, while the bill pointer is recomputed from Stride
				// for each pixel.
				int delta = dbmaskData.Stride - width * 4;
				unsafe
				{
					byte* dbmaskp = (byte*) dbmaskData.Scan0.ToPointer();
					byte* dbp = (byte*) dbData.Scan0.ToPointer();
					for (int y = 0; y < height; y++)
					{
						for (int x = 0; x < width; x++)
						{
							// Mask pixel (x, y) maps to bill pixel (900 + x, y), so the bill must
							// be at least 900 plus the mask width wide and as tall as the mask;
							// only byte 3, the alpha byte in 32bpp ARGB, is copied.
							byte* dbPixel = dbp + y * dbData.Stride + (900 + x) * 4;
							dbPixel[3] = dbmaskp[3];
							dbmaskp += 4;
						}
						dbmaskp += delta;
					}
				}
				Utility.UnlockBits(dbmask, dbmaskData);
				Utility.UnlockBits(db, dbData);
			}
			// Int1 follows this filter's Move value; the other engraving values and both colors
			// are fixed.
			engraved.info.Int1 = info.Int1;
			engraved.info.Int2 = 2;
			engraved.info.Int3 = 3;
			engraved.info.Color1 = Color.FromArgb(62, 62, 64);
			engraved.info.Color2 = Color.FromArgb(214, 214, 192);
			Bitmap cropped = null;
			Bitmap engravedImg = null;
			int maskWidth = dbmask.Width;
			int maskHeight = dbmask.Height;
			int srcWidth = srcImg.Width;
			int srcHeight = srcImg.Height;
			Rectangle srcRect = new Rectangle(0, 0, srcWidth, srcHeight);
			double maskR = (double) maskHeight / maskWidth;
			double srcR = (double) srcHeight / srcWidth;
			// When the two ratios are exactly equal the source is used as is; otherwise it is cut
			// to the mask's ratio around its center.
			if (srcR == maskR)
			{
				engraved.info.Int5 = 200 - 120 * Math.Max(0, 1000 - srcImg.Width) / 1000;
				engravedImg = engraved.Apply(srcImg);
			}
			else
			{
				// Example: a 1000x400 mask gives maskR 0.4; an 800x600 source has srcR 0.75, so it
				// keeps its full width and 320 rows starting at y = (600 - 320) / 2 = 140. A
				// source that is too wide keeps its full height instead.
				if (srcR > maskR) { srcRect = new Rectangle(0, (int) ((srcHeight - maskR * srcWidth) / 2), srcWidth, (int) (maskR * srcWidth)); }
				else { srcRect = new Rectangle((int) ((srcWidth - srcHeight / maskR) / 2), 0, (int) (srcHeight / maskR), srcHeight); }
				cropped = MyImage.Clone(srcImg, srcRect);
				// Integer math: 200 for widths of 1000 px or more, 200 - 120*500/1000 = 140 for
				// 500 px.
				engraved.info.Int5 = 200 - 120 * Math.Max(0, 1000 - cropped.Width) / 1000;
				engravedImg = engraved.Apply(cropped);
			}
			Utility.DisposeImage(ref cropped);
			// The canvas is as tall as the engraving and as wide as the bill at that height,
			// filled with info.Color2.
			Bitmap result = MyImage.NewImage(srcImg, engravedImg.Height * db.Width / db.Height, engravedImg.Height, info.Color2);
			Graphics resg = Graphics.FromImage(result);
			// The engraving goes first, at column 900 scaled to the canvas width; the bill is then
			// drawn over the whole canvas, so the engraving shows only through the transparent
			// window. Swapping the order would hide the bill.
			resg.DrawImage(engravedImg, new Rectangle(900 * result.Width / db.Width, 0, engravedImg.Width, engravedImg.Height),
				0, 0, engravedImg.Width, engravedImg.Height, GraphicsUnit.Pixel);
			resg.InterpolationMode = InterpolationMode.Bicubic;
			resg.DrawImage(db, new Rectangle(0, 0, result.Width, result.Height),
				0, 0, db.Width, db.Height, GraphicsUnit.Pixel);
			resg.Dispose();
			resg = null;
			Utility.DisposeImage(ref engravedImg);
			return result;
		}
		
		/// <summary>
		/// Reads count, angle and flags from the calling filter's info, uses dollarBill only to
		/// render one bill, and empties and refills that filter's layer list for the given
		/// language.
		/// </summary>
		public static Bitmap ApplyDollar(Bitmap srcImg, EffectType type, Filter filter, Random rand, DollarBill dollarBill, LanguageType language)
		{
			FilterInfo info = filter.info;
			System.Collections.Generic.List<LayerInfo> layerInfo = filter.GetLayerInfo((int) language);
			layerInfo.Clear();
			dollarBill.info.Int1 = info.Int1;
			Bitmap dbBmp = dollarBill.Apply(srcImg);
			Resize resize = new Resize(5 * dbBmp.Width / 12, 5 * dbBmp.Height / 12, InterpolationMode.Bicubic);
			Bitmap dbSmall = resize.Apply(dbBmp);
			DropShadow dropShadow = new DropShadow();
			dropShadow.info.Int1 = 0;
			dropShadow.info.Int2 = 0;
			dropShadow.info.Int3 = Math.Max(40, dbSmall.Width / 12);
			dropShadow.info.Int4 = 40;
			dropShadow.Apply(ref dbSmall);
			// Example: a 600 px wide small bill gives space 60, dbWidth 660 and a 1320x1320
			// canvas, so a bill starting at the center fits in any direction.
			int space = Math.Max(10, dbSmall.Width / 10);
			int dbWidth = dbSmall.Width + space;
			// With Bool1 the canvas is made without a fill color; otherwise it is filled with
			// Color1.
			Bitmap result = info.Bool1 ? MyImage.NewImage(srcImg, 2 * dbWidth, 2 * dbWidth) : MyImage.NewImage(srcImg, 2 * dbWidth, 2 * dbWidth, info.Color1);
			Graphics resg = Graphics.FromImage(result);
			resg.SmoothingMode = SmoothingMode.AntiAlias;
			resg.InterpolationMode = InterpolationMode.HighQualityBicubic;
			float rotatedX = 0;
			float rotatedY = 0;
			float rotationAngle = 0;
			if (type == EffectType.RotatedDollarBills)
			{
				float rotationStep = 0;
				// Example: Int2 = 5 and Int3 = 180 give a step of 45 and drawn angles of -90, -45,
				// 0, 45 and 90; with one bill the step stays 0.
				if (info.Int2 > 1) { rotationStep = (float) info.Int3 / (info.Int2 - 1); }
				for (int i = 0; i < info.Int2; i++)
				{
					if (info.ExportAsLayers && filter.exportLayers && !filter.isPreview)
					{
						rotationAngle = 90 + i * rotationStep;
						double rotationRad = Math.PI * rotationAngle / 180;
						// Top-left of the unrotated layer, placed so its center lands where the
						// drawing branch puts the bill's middle, half a bill width from the canvas
						// center along the angle.
						rotatedX = dbWidth - dbSmall.Width * (float) Math.Cos(rotationRad) / 2 - dbSmall.Width / 2;
						rotatedY = dbWidth - dbSmall.Width * (float) Math.Sin(rotationRad) / 2 - dbSmall.Height / 2;
						if (info.Bool2)
						{
							// Bool2 adds jitter from -space/2 up to just under space/2.
							rotatedX = rotatedX - space / 2f + rand.Next(space);
							rotatedY = rotatedY - space / 2f + rand.Next(space);
						}
						layerInfo.Add(new LayerInfo((Bitmap) dbSmall.Clone(), LP.Name((int) language, EffectType.DollarBill) + " " + (layerInfo.Count + 1), (int) rotatedX, (int) rotatedY, rotationAngle, 100));
					}
					else
					{
						rotationAngle = -90 + i * rotationStep;
						// Pivot at the canvas center, rotate, then shift up half a bill height so
						// the midpoint of the bill's left edge sits on the pivot and the bill
						// points outward.
						resg.TranslateTransform(dbWidth, dbWidth);
						resg.RotateTransform(rotationAngle);
						resg.TranslateTransform(0, -dbSmall.Height / 2f);
						if (info.Bool2) { resg.TranslateTransform(-space / 2f + rand.Next(space), rotatedY); }
						resg.DrawImage(dbSmall, new Rectangle(0, 0, dbSmall.Width, dbSmall.Height), 0, 0, dbSmall.Width, dbSmall.Height, GraphicsUnit.Pixel);
						resg.ResetTransform();
					}
				}
			}
			else
			{
				for (int i = 0; i < info.Int2; i++)
				{
					// Random top-left from minus half the bill size up to just under the canvas
					// size, so bills may hang over any edge.
					rotatedX = -dbSmall.Width / 2 + rand.Next(dbSmall.Width / 2 + result.Width);
					rotatedY = -dbSmall.Height / 2 + rand.Next(dbSmall.Height / 2 + result.Height);
					// Each bill turns a further random 0 to 89 degrees from the last, wrapping at
					// 360.
					rotationAngle += rand.Next(90);
					rotationAngle = rotationAngle % 360;
					if (info.ExportAsLayers && filter.exportLayers && !filter.isPreview)
					{
						layerInfo.Add(new LayerInfo((Bitmap) dbSmall.Clone(), LP.Name((int) language, EffectType.DollarBill) + " " + (layerInfo.Count + 1),
							(int) (rotatedX - (dbSmall.Width + dbSmall.Height) / 4), (int) (rotatedY - (dbSmall.Width + dbSmall.Height) / 4), rotationAngle, 100));
					}
					else
					{
						MyMath.RotateGraphics(resg, new RectangleF(rotatedX, rotatedY, dbSmall.Width, dbSmall.Height), rotationAngle);
						resg.DrawImage(dbSmall, 0, 0);
						resg.ResetTransform();
					}
				}
			}
			resg.Dispose();
			resg = null;
			// Layers hold clones, so both working bitmaps can be disposed here.
			Utility.DisposeImage(ref dbBmp);
			Utility.DisposeImage(ref dbSmall);
			return result;
		}
	}
}
