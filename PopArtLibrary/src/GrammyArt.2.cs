/*
 * Builds a word-cloud poster from the image. A posterized gradient of the source
 * (fourColorGradient1) is blurred and lightened toward Color5. Words from the pipe-separated text
 * are then packed into the dark areas of a thresholded copy of the source, largest font first.
 * Each placed word marks its bounding box as filled in a shared occupancy grid, so smaller words
 * only fill the gaps that are left. The black text layer, a darkened second gradient used as a
 * shadow, and the lightened background are passed to MyGraphics.Merge, which writes into the
 * background bitmap that is returned.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using RenleZa;

namespace PopArtLibrary {
	public class GrammyArt : Filter {
		/// <summary>
		/// The default text is a pipe-separated list of greetings, one word per entry.
		/// </summary>
		private readonly string default_text = "Bonjour|Salut|Hello|Hi|Olá|Hei|Hola|Hallo|Hey|Salve";

		/// <summary>
		/// This is filled on the first Apply and reused afterwards. It falls back to Arial alone
		/// when the installed families cannot be read.
		/// </summary>
		public FontFamily[] fontFamilies;
		private readonly FourColorGradient fourColorGradient1 = new FourColorGradient(EffectType.GrammyArt);
		private readonly FourColorGradient fourColorGradient2 = new FourColorGradient(EffectType.FourColorGradient);

		public override void Init() {
			effectType = EffectType.GrammyArt;

			info.Initialize(effectType, false, false, true, new IntParameter[] {
				new IntParameter(LanguageItem.Level, LanguageItem.Threshold, false)
			}, new BoolParameter[] {
				new BoolParameter(LanguageItem.Randomize, false, LanguageItem.BoldFontRandomize),
				new BoolParameter(LanguageItem.PipeSeparator, true, LanguageItem.CapitalLetters)
			}, new ColorParameter[] {
				new ColorParameter(Color.FromArgb(255, 102, 0), LanguageItem.Color1),
				new ColorParameter(Color.FromArgb(153, 15, 30), LanguageItem.Color2),
				new ColorParameter(Color.FromArgb(0, 128, 0), LanguageItem.Color3),
				new ColorParameter(Color.FromArgb(0, 0, 192), LanguageItem.Color4),
				new ColorParameter(Color.White, LanguageItem.Color5)
			});

			info.InitializeString(new StringParameter(LanguageItem.Text, default_text, LanguageItem.TextShape), Fonts.ArialFontFamilyName, 10, FontStyle.Regular);
		}

		public override IFilter Clone() {
			return Clone(new GrammyArt());
		}

		public override int GetParamCount() {
			return 20;
		}

		public override void SetParam(int index) {
			info.Int1 = 50 + 5 * index;
		}

		public override string GetParamName(int language, int index) {
			SetParam(index);
			return LP.Text(language, LanguageItem.Threshold) + " = " + info.Int1;
		}

		public GrammyArt() {
			Init();
		}

		/// <summary>
		/// The separator is '|', and the sequence "&lt;pipe/&gt;" turns back into a literal pipe
		/// inside a word. Entries that are empty or whitespace are dropped, so "a||b" gives two
		/// words. When toUpper is set, each word is upper-cased.
		/// </summary>
		public static string[] Split(string line, bool toUpper) {
			string[] strArray = line.Split('|');

			var strings = new List<string>();

			if (strArray.Length > 0)
				try {
					for (int i = 0; i < strArray.Length; i++)
						if (strArray[i].Trim().Length > 0) {
							if (toUpper)
								strings.Add(strArray[i].Replace("<pipe/>", "|").ToUpper());
							else
								strings.Add(strArray[i].Replace("<pipe/>", "|"));
						}
				} catch {
				}

			return strings.ToArray();
		}

		public string[] Text {
			// Bool2 decides whether the words come back in capital letters.
			get => Split(info.String1, info.Bool2);

			// This joins the non-blank words with '|' and escapes pipes inside a word as
			// "<pipe/>". For example, {"A|B", " ", "C"} is stored as "A<pipe/>B|C". If the loop
			// throws, for example on a null array, String1 is left unchanged.
			set {
				string str = "";

				try {
					for (int i = 0; i < value.Length; i++)
						if (value[i].Trim().Length > 0)
							str += (str == "" ? "" : "|") + value[i].Replace("|", "<pipe/>");
				} catch {
					return;
				}

				info.String1 = str;
			}
		}

		public override unsafe Bitmap Apply(Bitmap srcImg) {
			int width = srcImg.Width;
			int height = srcImg.Height;
			var stringFormat = new StringFormat();

			// Both gradients get the same five colors. Only the first one gets the threshold
			// level, and the second one is used later for the shadow.
			fourColorGradient2.Color1 = fourColorGradient1.Color1 = info.Color1;
			fourColorGradient2.Color2 = fourColorGradient1.Color2 = info.Color2;
			fourColorGradient2.Color3 = fourColorGradient1.Color3 = info.Color3;
			fourColorGradient2.Color4 = fourColorGradient1.Color4 = info.Color4;
			fourColorGradient2.Color5 = fourColorGradient1.Color5 = info.Color5;

			fourColorGradient1.info.Int1 = info.Int1;
			Bitmap bitmap = fourColorGradient1.Apply(srcImg);

			if (fontFamilies == null)
				try {
					fontFamilies = FontFamily.Families;
				} catch (Exception exception) {
					MyMsgBox.ErrorBoxDev(exception);
				}

			if (fontFamilies == null)
				try {
					fontFamilies = new FontFamily[1]
					{
						Fonts.ArialFontFamily
					};
				} catch (Exception exception) {
					MyMsgBox.ErrorBoxDev(exception);
				}

			string[] text = Text;

			// With no words, or no usable font, the result is the unblurred gradient.
			if (text.Length == 0 || fontFamilies == null) return bitmap;

			var gaussianBlur = new GaussianBlur(7);
			Bitmap blurred = gaussianBlur.Apply(bitmap);
			Utility.DisposeImage(ref bitmap);
			bitmap = blurred;

			BitmapData bitmapData = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

			int stride = bitmapData.Stride - width * 4;
			var scan0 = (byte*)bitmapData.Scan0.ToPointer();

			for (int i = 0; i < height; i++) {
				for (int j = 0; j < width; j++, scan0 += 4) {
					// Each channel becomes three parts blurred color to one part Color5. For
					// example, red 200 with Color5 red 255 gives (600 + 255) / 4 = 213. The alpha
					// channel is left as it is.
					scan0[2] = (byte)((3 * scan0[2] + info.Color5.R) / 4);
					scan0[1] = (byte)((3 * scan0[1] + info.Color5.G) / 4);
					*scan0 = (byte)((3 * *scan0 + info.Color5.B) / 4);
				}

				scan0 += stride;
			}

			bitmap.UnlockBits(bitmapData);

			var threshold = new Threshold(info.Int1);

			Bitmap thresholdImage = threshold.Apply(srcImg);
			var emptySpaces = new bool[width, height];

			bitmapData = thresholdImage.LockBits(new System.Drawing.Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			stride = bitmapData.Stride - width * 4;
			scan0 = (byte*)bitmapData.Scan0.ToPointer();

			for (int l = 0; l < height; l++) {
				// A pixel counts as free for text when its red channel in the threshold image is
				// 0.
				for (int j = 0; j < width; j++, scan0 += 4) emptySpaces[j, l] = scan0[2] == 0;

				scan0 += stride;
			}

			thresholdImage.UnlockBits(bitmapData);

			Bitmap image = MyImage.NewImage(srcImg, Color.White);

			Graphics graphics = Graphics.FromImage(image);
			graphics.SmoothingMode = SmoothingMode.AntiAlias;
			graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;

			// The font sizes scale with image height and have lower limits. For a height of 600,
			// fontSize is 60 and the list is 60, 40, 30, 20, 15, 12, 11, 10, 10, 8, 6.
			int fontSize = height / 10;

			int[] fontSizes =
			{
				Math.Max(12, fontSize),
				Math.Max(12, fontSize * 2 / 3),
				Math.Max(12, fontSize / 2),
				Math.Max(12, fontSize / 3),
				Math.Max(12, fontSize / 4),
				Math.Max(12, fontSize / 6),
				Math.Max(11, fontSize / 9),
				Math.Max(10, fontSize / 12),
				10,
				8,
				6
			};

			// These are per-size caps. Placement at size m stops once the count goes above
			// minuts[m], so the largest size gets at most two words and the last two sizes have no
			// cap.
			int[] minuts = {1, 2, 4, 8, 32, 64, 128, 256, 512, int.MaxValue, int.MaxValue};

			int fontSizesCount = fontSizes.Length;
			var minuts2 = new int[fontSizesCount];

			var graphicsPaths = new GraphicsPath[fontSizesCount, text.Length];
			var sizes = new RectangleF[fontSizesCount, text.Length];

			for (int k = 0; k < fontSizesCount; k++) {
				minuts2[k] = 0;

				for (int l = 0; l < text.Length; l++) {
					// With Bool1, every word at every size gets its own random font family;
					// otherwise all words use FamilyName. The trailing space widens each word's
					// box, which leaves a gap after it.
					using (Font font = Fonts.GetFont(info.Bool1 ? Fonts.RandomFontFamily(fontFamilies, rand).Name : info.FamilyName, fontSizes[k], FontStyle.Bold, GraphicsUnit.Pixel)) {
						graphicsPaths[k, l] = MyGraphics.GetNormalizedGraphicsPath(text[l] + " ", font, stringFormat);
						sizes[k, l] = graphicsPaths[k, l].GetBounds();
					}
				}
			}

			for (int m = 0; m < fontSizes.Length; m++) {
				int lineHeight = fontSizes[m];
				// The extra line covers the remainder of the height. Its y can reach or pass the
				// height, and the check below skips such lines.
				int lineCount = height / lineHeight + 1;
				int textIndex = 0;
				var usedLines = new bool[lineCount];

				for (int i = 0; i < lineCount; i++) usedLines[i] = false;

				int lastLine = 0;

				for (int n = 0; n < lineCount; n++) {
					if (minuts2[m] > minuts[m]) break;

					// Lines are visited in random order, and a line already used moves to the next
					// free one. If all lines are used, the probe gives up after lineCount steps
					// and the line is used again.
					int line = (lastLine + Utility.Rand(rand, lineCount)) % lineCount;
					int tries = 0;

					while (usedLines[line]) {
						line = (line + 1) % lineCount;
						++tries;

						if (tries == lineCount) break;
					}

					lastLine = line;
					usedLines[line] = true;

					int y = line * lineHeight;

					if (y >= 0 && y < height)
						for (int j = 0; j < width; j++) {
							if (minuts2[m] > minuts[m]) break;

							if (!emptySpaces[j, y])
								continue;

							for (int i = 0; i < text.Length; i++)
								try {
									// The words are tried in turn, starting at textIndex, so
									// consecutive placements cycle through the list.
									int index = (textIndex + i) % text.Length;
									var pointF = new PointF(j, y);
									RectangleF size = sizes[m, index];

									int bottom = y + (int)size.Height;

									if (bottom < height && !emptySpaces[j, bottom])
										continue;

									var textWidth = (int)size.Width;
									int quarter = (int)(size.Width / 4f);
									int half = (int)(size.Width / 2f);
									int threeQuarters = (int)(3f * size.Width / 4f);

									// The top edge is sampled at five points (just after the
									// start, the quarters and the end) rather than along every
									// pixel. A box that reaches the right edge is rejected.
									if (j + size.Width >= width
									    || !emptySpaces[j + 1, y]
									    || !emptySpaces[j + quarter, y]
									    || !emptySpaces[j + half, y]
									    || !emptySpaces[j + threeQuarters, y]
									    || !emptySpaces[j + textWidth - 1, y])
										continue;

									// The bottom edge is sampled at the same five points, unless
									// the box runs past the bottom of the image, which is allowed.
									if (bottom >= height
									    || (emptySpaces[j + 1, bottom]
									        && emptySpaces[j + quarter, bottom]
									        && emptySpaces[j + half, bottom]
									        && emptySpaces[j + threeQuarters, bottom]
									        && emptySpaces[j + textWidth - 1, bottom])) {
										graphics.TranslateTransform(pointF.X, pointF.Y);
										graphics.FillPath(Brushes.Black, graphicsPaths[m, index]);

										graphics.ResetTransform();

										// The whole bounding box, clipped to the image, is marked
										// as filled so that later and smaller words cannot overlap
										// it.
										for (int dx = 0; dx < size.Width; dx++)
											for (int dy = 0; dy < size.Height; dy++) {
												int px = (int)(pointF.X + dx);
												int py = (int)(pointF.Y + dy);

												if (px >= 0
												    && py >= 0
												    && px < width
												    && py < height)
													emptySpaces[px, py] = false;
											}

										++minuts2[m];
										// The next attempt starts with the word after the one just
										// placed, and the scan jumps past this word's width.
										textIndex = (textIndex + i + 1) % text.Length;
										j = (int)(j + size.Width);

										break;
									}
								} catch {
								}
						}
				}
			}

			// minuts has the same length as fontSizes, so this frees every path that was built.
			for (int k = 0; k < minuts.Length; k++) {
				minuts2[k] = 0;

				for (int l = 0; l < text.Length; l++) graphicsPaths[k, l].Dispose();
			}

			graphics.Dispose();

			Utility.DisposeImage(ref thresholdImage);
			Bitmap shadow = fourColorGradient2.Apply(srcImg);
			new Darken(75).Apply(ref shadow);
			// The text layer and the darkened shadow gradient are merged into the blurred
			// background, which is the bitmap returned.
			MyGraphics.Merge(bitmap, shadow, image);

			Utility.DisposeImage(ref image);
			Utility.DisposeImage(ref shadow);

			return bitmap;
		}
	}
}
