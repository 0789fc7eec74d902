/*
 * Cuts the source into a grid of panels, runs one chosen sub-filter on each panel with that
 * panel's own settings, and places the results on a larger canvas with a coloured gap between
 * them. The effect type selects both the sub-filter and which per-panel arrays RandomValues fills,
 * and setting Type refills them. Save writes the counts, gap, gap colour and type name, and Open
 * reads them back in that order. Apply reads the arrays by column j and row i.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using RenleZa;

namespace Velnefen
{
	/// <summary>Make image as panels.</summary>
	public class Panels: Filter
	{
		/// <summary>
		/// Per-panel settings indexed [column, row]; the arrays are MAX×MAX, so any count allowed
		/// by the parameters fits without reallocation.
		/// </summary>
		private int[,] Par1 = new int[MAX, MAX];
		private int[,] Par2 = new int[MAX, MAX];
		private Color[,] Par3 = new Color[MAX, MAX];
		private Color[,] Par4 = new Color[MAX, MAX];
		private const	int MAX = 20;

		public Panels(EffectType effectType)
		{
			Init();
			Type = effectType;
		}

		public override void Init()
		{
			info = new FilterInfo(effectType, false, false, true, new IntParameter(LanguageItem.HorizontalNumber, 4, 1, MAX, LanguageItem.Horizontal, ""), new IntParameter(LanguageItem.VerticalNumber, 3, 1, MAX, LanguageItem.Vertical, ""), 
					new IntParameter(LanguageItem.Gap, 5, 0, 200, LanguageItem.Grid, "px"), null, null, null, null, new ColorParameter(Color.White, LanguageItem.Color), null, null, null, null);
		}

		public EffectType Type
		{
			get { return effectType; }
			set
			{
				effectType = value;
				// Refilling here ties the random settings to the current effect type and panel
				// counts.
				RandomValues();
			}
		}

		public override void RandomValues()
		{
			int a = info.Int1;
			int b = info.Int2;
			// One random base hue shared by every panel in Hue360 mode.
			int h = rand.Next(361);
			for(int i=0; i<MAX; i++)
			{
				for(int j=0; j<MAX; j++)
				{
					// In Hue360 mode each panel adds (column+1)×(row+1)×360/(a×b) degrees to the
					// base hue: with 4×3 panels the top-left adds 30 and the bottom-right adds
					// 360, wrapping back to the base.
					if(effectType == EffectType.Psychedelic)
					{
						// Psychedelic panels get a first value in 20..100 and a second in 8..20
						// when the first exceeds 50, otherwise 8..40.
						Par1[j, i] = MAX + rand.Next(81);
						Par2[j, i] = 8 + rand.Next(Par1[j, i] > 50 ? 13 : 33);
					}
					else if(effectType == EffectType.Hue360)
						Par1[j, i] = (h + (j+1) * (i+1) * 360 / (a * b)) % 360;
					else if(effectType == EffectType.HSLCorrection)
						Par1[j, i] = -180 + rand.Next(361);
					else if(effectType == EffectType.NeonArt || effectType == EffectType.UnsharpMask || effectType == EffectType.Threshold)
					{
						Par3[j, i] = ColorSpace.PMS.RandomColor(rand);
						Par4[j, i] = ColorSpace.PMS.RandomColor(rand);
					}
				}
			}
		}

		public override IFilter Clone()
		{
			Panels filter = new Panels(effectType);
			string s = Save();
			// Open reassigns Type, which reruns RandomValues, so the clone's per-panel values are
			// drawn afresh rather than copied.
			filter.Open(s);
			return filter;
		}


		public override void Open(string file)
		{
			string []res = filterIO.Split(file);
			int k=0;
			info.Int1 = int.Parse(res[k++]);
			info.Int2 = int.Parse(res[k++]);
			info.Int3 = int.Parse(res[k++]);
			info.Color1 = filterIO.StringToColor(res[k++]);
			// Type is read last so RandomValues sees the loaded panel counts; the name is matched
			// without regard to case.
			Type = (EffectType)Enum.Parse(typeof(EffectType), res[k++], true);
		}

		public override string Save()
		{
			return filterIO.SaveInt3Color1(info.Int1, info.Int2, info.Int3, info.Color1) + filterIO.SEPERATOR +
				Enum.GetName(typeof(EffectType), Type);
		}

		public override int GetParamCount()
		{
			return 9;
		}

		public override void SetParam(int index)
		{
			// Preset index 0..8 gives 2×2 up to 10×10 panels, with gap 5 for indices 0–2, 2 for
			// 3–6 and 1 for 7–8.
			info.Int1 = 2 + index;
			info.Int2 = 2 + index;
			info.Int3 = 5;
			if(index > 2)
				info.Int3 = 2;
			if(index > 6)
				info.Int3 = 1;
		}

		public override string GetParamName(int language, int index)
		{
			SetParam(index);
			return info.Text12(language);
		}

		/// <summary>Process the filter on the image.</summary>
		public override Bitmap Apply(Bitmap srcImg)
		{
			int	n = info.Int1, m = info.Int2;
			int d = info.Int3;
			// The canvas grows by one gap per inner boundary and is pre-filled with the gap
			// colour; a 100-wide image in 4 columns with gap 5 becomes 115 wide.
			Bitmap dstImg = MyImage.NewImage(srcImg, srcImg.Width + (n-1) * d, srcImg.Height + (m-1) * d, info.Color1);
			Graphics dstGraphics = Graphics.FromImage(dstImg);
			Psychedelic psycha = null;
			Hue hue = null;
			HSLCorrection hsl = null;
			NeonArt neon = null;
			UnsharpMask unsharp = null;
			Threshold threshold = null;
			if(effectType == EffectType.Psychedelic)
				psycha = new Psychedelic();
			else if(effectType == EffectType.HSLCorrection)
				hue = new Hue();
			else if(effectType == EffectType.Hue360)
				hsl = new HSLCorrection();
			else if(effectType == EffectType.NeonArt)
				neon = new NeonArt();
			else if(effectType == EffectType.UnsharpMask)
			{
				unsharp = new UnsharpMask(EffectType.DiskBlurrer);
				unsharp.info.Int1 = 20;
			}
			else if(effectType == EffectType.Threshold)
			{
				threshold = new Threshold();
				threshold.info.Int1 = 128;
			}
			// Panel size is rounded up by one so the grid covers the image; 100 px in 4 columns
			// gives x1 = 26 and widths 26, 26, 26 and a last panel of 22.
			int	x1 = srcImg.Width / n + 1;
			int y1 = srcImg.Height / m + 1;
			Bitmap srcBitmap = null, bitmap = null;
			for(int i=0; i<m; i++)
				for(int j=0; j<n; j++)
				{
					// The last column takes whatever remains, and earlier ones are capped by it.
					// With 5 px and 4 columns, x1 is 2 and the widths come out 2, 2, 1 and -1; the
					// check below skips the empty one.
					int width = j == n-1 ? srcImg.Width - j * x1 : Math.Min(x1, srcImg.Width - j * x1);
					int height = i == m-1 ? srcImg.Height - i * y1 : Math.Min(y1, srcImg.Height - i * y1);
					if(width <= 0 || height <= 0)
						continue;
					// Each panel is copied into its own 32-bit ARGB bitmap so the sub-filter sees
					// that region only.
					srcBitmap = srcImg.Clone(new Rectangle(j * x1, i * y1, width, height), PixelFormat.Format32bppArgb);
					if(effectType == EffectType.Psychedelic)
					{
						psycha.info.Int1 = Par1[j, i];
						psycha.info.Int2 = Par2[j, i];
						bitmap = psycha.Apply(srcBitmap);
					}    
					else if(effectType == EffectType.HSLCorrection)
					{
						hue.info.Int1 = Par1[j, i];
						bitmap = hue.Apply(srcBitmap);
					}
					else if(effectType == EffectType.Hue360)
					{
						hsl.info.Int1 = Par1[j, i];
						bitmap = hsl.Apply(srcBitmap);
					}
					else if(effectType == EffectType.NeonArt)
					{
						neon.Color1 = Par3[j, i];
						neon.Color2 = Par4[j, i];
						bitmap = neon.Apply(srcBitmap);
					}
					else if(effectType == EffectType.UnsharpMask)
					{
						unsharp.info.Color1 = Par3[j, i];
						bitmap = unsharp.Apply(srcBitmap);
					}
					else if(effectType == EffectType.Threshold) 
					{
						threshold.Color1 = Par3[j, i];
						threshold.Color2 = Par4[j, i];
						bitmap = threshold.Apply(srcBitmap);
					}
					else
						bitmap = srcBitmap;
						
					if (bitmap != null)
					{
						// Each panel is shifted right and down by its index times the gap, so with
						// x1 = 26 and gap 5 the columns start at 0, 31, 62 and 93.
						dstGraphics.DrawImage(bitmap,
							new Rectangle(j * x1 + (j > 0 ? j * d : 0), i * y1 + (i > 0 ? i * d : 0), bitmap.Width, bitmap.Height),
							0, 0, bitmap.Width, bitmap.Height, GraphicsUnit.Pixel); 
						Utility.DisposeImage(ref bitmap);
					}
					Utility.DisposeImage(ref srcBitmap);
				}
			// Each sub-filter instance served every panel and is released once after the loop.
			if(psycha != null)
				psycha.Dispose();
			if(hue != null)
				hue.Dispose();
			if(hsl != null)
				hsl.Dispose();
			if(neon != null)
				neon.Dispose();
			if(unsharp != null)
				unsharp.Dispose();
			if(threshold != null)
				threshold.Dispose();
			dstGraphics.Dispose();
			dstGraphics = null;
			return ApplyBrush(srcImg, dstImg);
		}
	}
}
