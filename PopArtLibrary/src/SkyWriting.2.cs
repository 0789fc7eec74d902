/*
 * Writes text as clouds on top of a copy of the image. The text is drawn black on white into a
 * bitmap that covers the area from the offset to the bottom-right corner. That bitmap is blurred
 * by an amount tied to the font size and fed to the Clouds filter. MyImage.MakeTransparent is then
 * given both bitmaps, and the text bitmap is drawn back at the offset. Empty text skips all of
 * this, and any exception is reported through MyMsgBox while the plain copy still goes through
 * ApplyBrush.
 */
using System;
using System.Drawing;
using RenleZa;

namespace PopArtLibrary {
	/// <summary>
	/// SkyWriting is a Filter that draws a string, and renders a text shape, consisting of one or several Clouds and a gaussian blur.
	/// </summary>
	public class SkyWriting : Filter {

		public override void Init() {
			this.effectType = EffectType.SKYWRITING;
			info.Initialize(effectType, false, true, true,
				new IntParameter[] {
					new IntParameter(LanguageItem.XOffset, 5, 0, 100, LanguageItem.XOffsetTip, "%"),
					new IntParameter(LanguageItem.YOffset, 2, 0, 100, LanguageItem.YOffsetTip, "%"),
					new IntParameter(LanguageItem.CloudSize, 100, 2, 2000, LanguageItem.CloudSizeTip, "px"),
					new IntParameter(LanguageItem.CloudDetail, 80, 0, 100, LanguageItem.CloudDetailTip, "") },
				null,
				new ColorParameter[] {
					new ColorParameter(Color.FromArgb(208, 224, 255), LanguageItem.Color1),
					new ColorParameter(Color.FromArgb(246, 252, 255), LanguageItem.Color2) },
				new ListParameter[] {
					new ListParameter(LanguageItem.TextSize, 120, 1, 1000, LanguageItem.TextSizeTip, "px") });
			info.InitializeString(new StringParameter(LanguageItem.Text, "Thank You", LanguageItem.TextTip), "Tahoma", 10, FontStyle.Bold);
		}
		public override void RandomValues() {
			// Only cloud size and cloud detail are randomized; the text, offsets and colors keep
			// their values.
			info.RandomInt(info.intPar[2], rand);
			info.RandomInt(info.intPar[3], rand);
		}
		public override IFilter Clone() { return base.Clone(new SkyWriting()); }
		private Clouds clouds = new Clouds(EffectType.CLOUDS);
		private GaussianBlur gaussianBlur = new GaussianBlur(60);
		public SkyWriting() {
			Init();
		}
		public override int GetParamCount() { return 20; }
		public override int GetParamMainIndex() { return 3; }
		/// <summary>
		/// Set a new parameter value.
		/// </summary>
		/// <param name="index">Value index of the current filter.</param>
		public override void SetParam(int index) {
			// Twenty presets set the text size from 5 to 100 px in steps of 5.
			info.List1 = 5 + 5 * index;
		}
		public override string GetParamName(int language, int index) {
			SetParam(index);
			// The result reads as the text-size label, then " = ", the value and its unit.
			return ((ListParameter)info.listPar[0]).GetName(language) + " = " + info.List1.ToString() + " " + ((ListParameter)info.listPar[0]).Unit;
		}

		/// <summary>
		/// Apply SkyWriting filter on an image.
		/// </summary>
		/// <param name="srcImg">Image that should be applied SkyWriting effect.</param>
		/// <returns>Image with SkyWriting effect, that is generated with Bitmap source.</returns>
		public override Bitmap Apply(Bitmap srcImg) {
			int width = srcImg.Width;
			int height = srcImg.Height;
			Bitmap dstImg = (Bitmap)srcImg.Clone();
			if(info.String1.Length > 0) try {
				Font fontDummy = Fonts.GetFont(info.FamilyName, info.List1, info.fontStyle, GraphicsUnit.Pixel, null);
				if(fontDummy != null) {
					// Offsets are percentages. An 800 by 600 image with 5 and 2 gives Xx 40 and Yy
					// 12, so the text area is 760 by 588.
					int Xx = info.Int1 * width / 100, Yy = info.Int2 * height / 100;
					Rectangle r = new Rectangle(Xx, Yy, Math.Max(1, width - Xx), Math.Max(1, height - Yy));
					Bitmap img = MyImage.NewImage(srcImg, r.Width, r.Height, Color.White);
					Graphics g = Graphics.FromImage(img); g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
					StringFormat fmt = Fonts.GetStringFormat(StringAlignment.Center, StringAlignment.Near);
					g.DrawString(info.String1, fontDummy, Brushes.Black, new Rectangle(0, 0, r.Width, r.Height), fmt);
					g.Dispose(); g = null;
					// The blur grows with font size and is clamped to 10..100. A 120 px font gives
					// 10 + 54 = 64, and 200 px or more gives 100.
					gaussianBlur.info.Int1 = Utility.Clamp((int)(10 + 90 * fontDummy.Size / 200), 10, 100);
					gaussianBlur.Apply(ref img);
					clouds.info.Int1 = info.Int3;
					clouds.info.Int2 = info.Int4;
					clouds.info.Color1 = info.Color1;
					clouds.info.Color2 = info.Color2;
					// The Clouds filter gets the cloud size, detail and both colors, and takes the
					// blurred text as its input.
					Bitmap temp = clouds.Apply(img);
					MyImage.MakeTransparent(temp, img);
					g = Graphics.FromImage(dstImg); g.DrawImage(img, Xx, Yy); g.Dispose(); g = null;

					fontDummy.Dispose(); fontDummy = null;
					Utility.DisposeImage(ref img);
					Utility.DisposeImage(ref temp);
				}
			} catch(Exception exc) {
				MyMsgBox.ErrorBoxDev(exc);
			}
			return ApplyBrush(srcImg, dstImg);
		}
	}
}
