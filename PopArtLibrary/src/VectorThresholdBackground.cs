/*
 * Builds a two-part picture: a background, which is a random image, multi-colour gradient, shape,
 * multi-colour shape or solid Color2, with a copy of the threshold image drawn over it after a
 * foreground choice has been applied to it. foregroundType and backgroundType each pick one of
 * three paired objects, and only the picked one is randomized or applied. InitParams creates those
 * objects unless the effect type is BackgroundRandom, in which case only randomImage exists, and
 * ApplyEffect branches on the same split. ApplyEffect either fills layerInfo and returns null for
 * layer export or returns a flattened bitmap.
 */
using System.Xml;
using System.Drawing;
using System.Drawing.Imaging;
using RenleZa;


namespace PopArtLibrary
{
	public class VectorThresholdBackground : VectorThreshold
	{
		/// <summary>
		/// Foreground selection among shape1, mcShape1 and mcGradient1; any other value makes
		/// ApplyEffect use Color1 instead.
		/// </summary>
		public BackgroundType foregroundType = BackgroundType.Solid;
		public Shape shape1 = null;
		public MCShape mcShape1 = null;
		public MCGradient mcGradient1 = null;

		/// <summary>
		/// Background selection among shape2, mcShape2 and mcGradient2; any other value gives a
		/// plain Color2 background.
		/// </summary>
		public BackgroundType backgroundType = BackgroundType.Shape;
		public Shape shape2 = null;
		public MCShape mcShape2 = null;
		public MCGradient mcGradient2 = null;

		/// <summary>
		/// Created only for BackgroundRandom and null otherwise; every use checks for null except
		/// ApplyEffect, which reaches it only in that mode.
		/// </summary>
		private RandomImage randomImage = null;

		/// <summary>
		/// Width handed to shape randomization; it stays 800 until ApplyEffect records the source
		/// width, so RandomValues called before the first apply sizes shapes for 800 pixels.
		/// </summary>
		private int imageWidth = 800;

		public VectorThresholdBackground(EffectType effectType) : base(effectType)
		{
			this.effectType = effectType;
			InitParams();
		}


		/// <summary>
		/// Only the objects matching the current selections get new colours; unselected ones keep
		/// theirs until they are selected again.
		/// </summary>
		public override void RandomColors()
		{
			base.RandomColors();
			if (foregroundType == BackgroundType.Shape && shape1 != null)
				shape1.RandomColors();
			if (backgroundType == BackgroundType.Shape && shape2 != null)
				shape2.RandomColors();
			if (foregroundType == BackgroundType.MCShape && mcShape1 != null)
				mcShape1.RandomColors();
			if (backgroundType == BackgroundType.MCShape && mcShape2 != null)
				mcShape2.RandomColors();
			if (foregroundType == BackgroundType.MCGradient && mcGradient1 != null)
				mcGradient1.RandomColors();
			if (backgroundType == BackgroundType.MCGradient && mcGradient2 != null)
				mcGradient2.RandomColors();

			if (randomImage != null)
				randomImage.RandomColors();
		}

		public override void RandomValues()
		{
			base.RandomValues();
			info.Bool3 = false; //сбрасываем наложение статистических фильтров, фильтр должен возвращать корректное изображение для следущего фильтра.
			// Forcing Solid here means the foreground checks below all fail in online mode, so
			// foreground objects keep their values.
			if (isOnline)
				foregroundType = BackgroundType.Solid;
			if (foregroundType == BackgroundType.Shape && shape1 != null)
				shape1.RandomValues(imageWidth);
			if (backgroundType == BackgroundType.Shape && shape2 != null)
				shape2.RandomValues(imageWidth);
			if (foregroundType == BackgroundType.MCShape && mcShape1 != null)
				mcShape1.RandomValues(imageWidth, false);
			if (backgroundType == BackgroundType.MCShape && mcShape2 != null)
				mcShape2.RandomValues(imageWidth, false);
			if (foregroundType == BackgroundType.MCGradient && mcGradient1 != null)
				mcGradient1.RandomValues();
			if (backgroundType == BackgroundType.MCGradient && mcGradient2 != null)
				mcGradient2.RandomValues();
			if (randomImage != null)
				randomImage.RandomValues();
		}


		public override IFilter Clone()
		{
			// The new instance is built for the same effect type, so its constructor creates the
			// matching set of objects before base.Clone receives it.
			return base.Clone(new VectorThresholdBackground(base.effectType));
		}

		/// <summary>
		/// One routine serves both saving and loading, with the save flag choosing the direction.
		/// Foreground and background each get their own element holding the type and all three
		/// objects whatever is selected, and RandomImage is written only when it exists.
		/// </summary>
		public override void SetXML(bool save, XmlDocument xmlDoc, XmlElement xmlCustomData)
		{
			XmlElement xmlBackgroundData = XML.GetElement(save, xmlDoc, xmlCustomData, "ForeGround");
			XML.SetEnum(save, xmlDoc, xmlBackgroundData, ref foregroundType);
			XML.SetFilter(save, xmlDoc, xmlBackgroundData, "Shape", shape1);
			XML.SetFilter(save, xmlDoc, xmlBackgroundData, "MCShape", mcShape1);
			XML.SetFilter(save, xmlDoc, xmlBackgroundData, "MCGradient", mcGradient1);
			xmlBackgroundData = XML.GetElement(save, xmlDoc, xmlCustomData, "Background");
			XML.SetEnum(save, xmlDoc, xmlBackgroundData, ref backgroundType);
			XML.SetFilter(save, xmlDoc, xmlBackgroundData, "Shape", shape2);
			XML.SetFilter(save, xmlDoc, xmlBackgroundData, "MCShape", mcShape2);
			XML.SetFilter(save, xmlDoc, xmlBackgroundData, "MCGradient", mcGradient2);
			if (randomImage != null)
				XML.SetFilter(save, xmlDoc, xmlCustomData, "RandomImage", randomImage);
		}



		//***********
		//*** SAV ***
		//***********
		public override int GetParamCount() { return 20; }
		public override void SetParam(int index)
		{
			// Index 0 to 19 maps Int1 to 50 through 145 in steps of 5, e.g. index 4 gives 70.
			info.Int1 = 50 + 5 * index;
		}
		public override string GetParamName(int language, int index)
		{
			SetParam(index);
			return info.TextInt1(language, 1);
		}


		public override void Init()
		{
			// InitParams runs after base.Init so its descriptions, hidden colour, third bool
			// parameter and default colours are applied on top of what the base sets.
			base.Init();
			InitParams();
		}

		private void InitParams()
		{
			// Random mode gets only randomImage and hides the second colour; every shape and
			// gradient field stays null.
			if (effectType == EffectType.BackgroundRandom)
			{
				randomImage = new RandomImage();
				info.colorPar[1].Hide = true;
			}
			else
			{
				info.colorPar[0].Description = LanguageItem.COLOR1;
				info.colorPar[1].Description = LanguageItem.COLOR2;
				info.colorPar[1].Hide = true;
				info.boolPar[2] = new BoolParameter(LanguageItem.USE_SELECTED_FILTER_PARAMETERS, false, LanguageItem.FILTER_ON_SHAPES);

				foregroundType = BackgroundType.Solid;
				backgroundType = BackgroundType.Shape;

				info.Color1 = Color.FromArgb(32, 32, 32);
				info.Color2 = Color.FromArgb(255, 255, 255);

				shape1 = new Shape();
				shape1.shapeType = ShapeType.Spiral;
				shape1.Count = 15;
				shape1.Color1 = Color.FromArgb(0, 153, 217);
				shape1.Color2 = Color.FromArgb(121, 206, 242);
				shape1.Color3 = shape1.Color1;

				shape2 = new Shape();
				shape2.shapeType = ShapeType.Star;
				shape2.Count = 8;
				shape2.Color1 = Color.FromArgb(176, 224, 230);
				shape2.Color2 = Color.FromArgb(0, 181, 155);
				shape2.Color3 = Color.FromArgb(237, 226, 17);
				shape2.Width = 90;
				shape2.Height = 90;

				mcShape1 = new MCShape();
				mcShape1.OpenCSV(1);

				mcShape2 = new MCShape();
				mcShape2.shapeType = ShapeType.Spiral;
				mcShape2.ColorCount = 4;
				mcShape2.TotCount = 20;
				mcShape2.SetColor(0, Color.FromArgb(230, 85, 64));
				mcShape2.SetColor(1, Color.FromArgb(248, 236, 194));
				mcShape2.SetColor(2, Color.FromArgb(101, 168, 166));
				mcShape2.SetColor(3, Color.FromArgb(121, 137, 109));

				mcGradient1 = new MCGradient();
				mcGradient1.DarkBlueGradient();

				mcGradient2 = new MCGradient();
				mcGradient2.GradientType = GradientType.Linear;
				mcGradient2.Angle = 90;
				mcGradient2.Count = 3;
				mcGradient2.SetColor(0, Color.FromArgb(255, 255, 0));
				mcGradient2.SetColor(1, Color.FromArgb(254, 50, 72));
				mcGradient2.SetColor(2, Color.FromArgb(60, 30, 142));
			}
		}






		public override Bitmap ApplyEffect(Bitmap srcImg, Bitmap thresholdImg, int language)
		{
			layerInfo.Clear();
			Bitmap result = null;

			// 95 stays only in random mode, where the threshold is drawn semi-transparently; every
			// other mode resets it to 100 below and draws it opaque.
			int imageOpacity = 95;
			if (effectType != EffectType.BackgroundRandom)
			{
				imageWidth = srcImg.Width;
				// Every apply forces these flags on, overriding any loaded or randomized setting.
				shape1.FillOut = shape2.FillOut = true;
				shape1.Background = shape2.Background = true;
				mcShape1.FillOut = mcShape2.FillOut = true;
				mcShape1.Background = mcShape2.Background = true;
			}
			// Online mode picks the background from the effect type; other effect types keep the
			// current background choice.
			if (isOnline)
			{
				foregroundType = BackgroundType.Solid;
				if (effectType == EffectType.BackgroundJaggedGradient)
					backgroundType = BackgroundType.MCGradient;
				else if (effectType == EffectType.BackgroundJaggedShapes)
					backgroundType = BackgroundType.Shape;
				else if (effectType == EffectType.BackgroundVectorialShapes)
					backgroundType = BackgroundType.MCShape;
			}
			// Works on a clone so the caller's threshold bitmap is not altered; the clone is
			// disposed only on the result path, while export hands it to layerInfo.
			Bitmap threshold = (Bitmap)thresholdImg.Clone();
			if (effectType != EffectType.BackgroundRandom)
			{
				//************
				//*** TASK ***
				//************

				imageOpacity = 100;

				if (foregroundType == BackgroundType.Shape)
				{
					// The foreground is generated at the threshold's size, passed with the
					// threshold to MyImage.MakeTransparent, then disposed.
					using (Bitmap shapeImg = shape1.Apply(threshold))
						MyImage.MakeTransparent(shapeImg, threshold);
				}
				else if (foregroundType == BackgroundType.MCShape)
				{
					using (Bitmap shapeImg = mcShape1.Apply(threshold))
						MyImage.MakeTransparent(shapeImg, threshold);
				}
				else if (foregroundType == BackgroundType.MCGradient)
				{
					using (Bitmap gradientImg = mcGradient1.Apply(threshold))
						MyImage.MakeTransparent(gradientImg, threshold);
				}
				else
					MyImage.MakeTransparent(threshold, info.Color1);
			}


			//**************
			//*** EXPORT ***
			//**************
			if (exportLayers && !isPreview)
			{
				// Export adds the background layer first and the threshold layer second; the
				// returned null means the output exists only in layerInfo.
				if (effectType == EffectType.BackgroundRandom)
					layerInfo.Add(new LayerInfo(randomImage.Apply(srcImg), LP.Text(language, LanguageItem.BACKGROUND), 100));
				else if (backgroundType == BackgroundType.MCGradient)
					layerInfo.Add(new LayerInfo(null, null, null, mcGradient2, new RectangleF(0, 0, srcImg.Width, srcImg.Height), LP.Text(language, LanguageItem.PSEUDOPALETTE)));
				else if (backgroundType == BackgroundType.Shape)
					layerInfo.Add(new LayerInfo(null, shape2, null, null, new RectangleF(0, 0, srcImg.Width, srcImg.Height), LP.Text(language, LanguageItem.SHAPE)));
				else if (backgroundType == BackgroundType.MCShape)
					layerInfo.Add(new LayerInfo(null, null, mcShape2, null, new RectangleF(0, 0, srcImg.Width, srcImg.Height), LP.Name(language, EffectType.VectorColorShapes)));
				else
					layerInfo.Add(new LayerInfo(MyImage.NewImage(srcImg, info.Color2), LP.Text(language, LanguageItem.SOLID_BACKGROUND), 100));
				layerInfo.Add(new LayerInfo(threshold, LP.Text(language, LanguageItem.THRESHOLD), 0, 0, 0, imageOpacity));
				return null;
			}
			//**************
			//*** RESULT ***
			//**************
			if (effectType == EffectType.BackgroundRandom)
				result = randomImage.Apply(srcImg);
			else if (backgroundType == BackgroundType.MCGradient)
				result = mcGradient2.Apply(srcImg);
			else if (backgroundType == BackgroundType.Shape)
				result = shape2.Apply(srcImg);
			else if (backgroundType == BackgroundType.MCShape)
				result = mcShape2.Apply(srcImg);
			else
				result = MyImage.NewImage(srcImg, info.Color2);
			// The threshold is drawn into the full result rectangle, scaling if sizes differ, and
			// ImageAttributes are built only when opacity is below 100.
			using (Graphics g = Graphics.FromImage(result))
			{
				if (imageOpacity != 100)
				using (ImageAttributes attributes = MyGraphics.GetImageAttributes(imageOpacity))
					g.DrawImage(threshold, new Rectangle(0, 0, result.Width, result.Height), 0, 0, threshold.Width, threshold.Height, GraphicsUnit.Pixel, attributes);
				else
					g.DrawImage(threshold, new Rectangle(0, 0, result.Width, result.Height), 0, 0, threshold.Width, threshold.Height, GraphicsUnit.Pixel);
				threshold.Dispose();
				return result;
			}
		}
	}
}
