/*
 * Frames photos as instant-print cards: a white border, a taller bottom strip painted with a
 * gradient, an optional blurred drop shadow and an optional caption. The cards are laid out on a
 * background in a layout chosen by effectType: a fanned stack, a nested series, a row hanging from
 * a line or pins, a scatter cut from one photo, a grid of tiles or a corner-pinned card on an
 * envelope. Apply picks the layout. Every layout builds cards with CreatePolaroidImg, caches the
 * shadow with CreateBlurImg, places them with DrawPolaroidImg and captions them with DrawText.
 * Settings live in the shared info record and in the bendImage direction. Cached bitmaps are
 * rebuilt only when their size or colour changes, and layerInfo is emptied at the start of each
 * Apply before the drawing code appends to it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using RenleZa;
using System.Drawing.Drawing2D;
using System.Xml;

namespace PopArtLibrary {
    public partial class Polaroid : Filter {
        /// <summary>
        /// Row of pts used by the corner-pinned layouts and their shadow quad. SetParam sets it to
        /// index % pts.GetLength(0). Nothing here checks the range, so it must stay below that
        /// length.
        /// </summary>
        private int shapeIndex;
        /// <summary>
        /// Directory that ListFiles scans for HangingPolaroids. The Path setter also empties the
        /// files cache.
        /// </summary>
        private string path;
        /// <summary>
        /// Extension filter for ListFiles: 0 accepts every listed type, and 1 to 7 each accept one
        /// group of extensions.
        /// </summary>
        private int fileType;
        /// <summary>
        /// Rotation in degrees. The Angle setter limits it to -180..180.
        /// </summary>
        private int startAngle;
        /// <summary>
        /// Caption size adjustment in -10..20. DrawText scales the font by 1 + textSize/11.
        /// </summary>
        private int textSize;
        /// <summary>
        /// Height of the card's bottom strip in multiples of the border width d, limited to 1..10
        /// by TimesD.
        /// </summary>
        private int timesD;
        /// <summary>
        /// Chooses what Utility.GetBackGroundImage paints. HangingPolaroids overwrites it when
        /// isOnline is set.
        /// </summary>
        private BackgroundType backGround;
        /// <summary>
        /// When set, stamp images are passed through MyImage.SquareImage. HangingPolaroids then
        /// disposes the squared copies it made.
        /// </summary>
        private bool square;
        private bool bold;
        private bool italic;
        private bool underline;
        /// <summary>
        /// Captions, one per card. DrawText's index selects the entry and silently skips null,
        /// empty or out-of-range entries.
        /// </summary>
        private string[] text;
        /// <summary>
        /// One-shot flag: the next render copies the source's top-left pixel into info.Color2
        /// (unless isOnline) and then clears the flag.
        /// </summary>
        private bool initBackgroundColor;

        /// <summary>
        /// Randomises the shared settings: a card count of 4 plus Utility.Rand(rand, 9), and flags
        /// each switched on by comparing a draw against 80 or 20 out of 100.
        /// </summary>
        public override void RandomValues() {
            info.RandomValues(rand);
            info.Int1 = 4 + Utility.Rand(rand, 9);
            info.Bool1 = Utility.Rand(rand, 100) < 80;
            info.Bool2 = Utility.Rand(rand, 100) < 20;
            info.Bool3 = Utility.Rand(rand, 100) < 80;
            info.Bool4 = Utility.Rand(rand, 100) < 80;
            info.Bool5 = Utility.Rand(rand, 100) < 80;
        }

        /// <summary>
        /// Generates the textured background for Polaroid3. Its output is kept in canvasImg and
        /// reused while the size and Color2 stay the same.
        /// </summary>
        private Canvas canvas = new Canvas();
        private Bitmap canvasImg = null;
        /// <summary>
        /// Sepia-toned copy of the last source, used by Polaroid3 and EnvelopePolaroid in place of
        /// the photo. It is rebuilt when the source size changes.
        /// </summary>
        public Bitmap sepiaImg = null;
        /// <summary>
        /// Cached blurred shadow for the current card size. It is padded on every side by max(d,
        /// 50), which DrawPolaroidImg assumes when positioning it.
        /// </summary>
        public Bitmap blurImg = null;
        /// <summary>
        /// Envelope artwork, loaded from resources the first time EnvelopePolaroid needs it.
        /// </summary>
        private Bitmap envelopeImg = null;
        /// <summary>
        /// One slot for each entry of pinPath in HangingPolaroids. Only the slot selected by
        /// info.List1 is loaded, and it stays loaded across renders.
        /// </summary>
        private Bitmap[] pinImg = new Bitmap[7];
        /// <summary>
        /// Horizontally mirrored copy of pushpin image 2. When it exists, each pin of that type
        /// picks between it and the original on a Utility.Rand(rand, 2) draw.
        /// </summary>
        private Bitmap pinImg2 = null;
        /// <summary>
        /// Cloud background for HangingPolaroids, reused while the requested background size is
        /// unchanged.
        /// </summary>
        private Bitmap cloudsImg = null;

        /// <summary>
        /// Four corner points per shape, in BasicDistort.Max units. CreateBlurImg scales them by
        /// w/max and h/max, and CornerPin receives them unscaled.
        /// </summary>
        public PointF[,] pts = new PointF[9, 4];

        /// <summary>
        /// Images found by ListFiles. Each BitmapInfo keeps its loaded bitmap in bm once
        /// HangingPolaroids has read it, so later renders skip the disk.
        /// </summary>
        private List<BitmapInfo> files = new List<BitmapInfo>();
        /// <summary>
        /// Position of the next file HangingPolaroids will try. It is reset to 0 at the start of
        /// each call.
        /// </summary>
        private int fileIndex = 0;
        /// <summary>
        /// Paints each card's bottom strip. bgGradient, next, is the background gradient that
        /// SetXML, OpenCSV and the MCGradient property share.
        /// </summary>
        private MCGradient mcGradient = new MCGradient();
        private MCGradient bgGradient = new MCGradient();

        /// <summary>
        /// Caption font family. An empty name makes DrawText and FamilyName fall back to Arial.
        /// </summary>
        private string familyName = Fonts.ArialFontFamilyName;
        /// <summary>
        /// Reused for every caption. DrawText sets LineAlignment to Center on each call, so
        /// captions sit vertically centred in the strip.
        /// </summary>
        private StringFormat format = new StringFormat();

        /// <summary>
        /// Background as it was before any card was drawn, replaced on each BigPicture or
        /// PolaroidEffect run (previous copy disposed first).
        /// </summary>
        public Bitmap bgImg = null;

        private Clouds clouds = new Clouds(EffectType.Polaroid2_Clouds);

        /// <summary>
        /// effectType must be set before Init runs and is fixed for the instance. Clone passes the
        /// same type to a new instance.
        /// </summary>
        public Polaroid(EffectType effectType) {
            base.effectType = effectType;
            Init();
        }

        public override IFilter Clone() {
            return base.Clone(new Polaroid(effectType));
        }

        /// <summary>
        /// Frees layer bitmaps first and then every cached image, including each loaded pin slot.
        /// Any exception is reported through ErrorBoxDev rather than rethrown.
        /// </summary>
        public override void Dispose() {
            try {
                ClearLayerInfo(true);

                Utility.DisposeImage(ref canvasImg);
                Utility.DisposeImage(ref sepiaImg);
                Utility.DisposeImage(ref blurImg);
                Utility.DisposeImage(ref envelopeImg);
                Utility.DisposeImage(ref cloudsImg);
                Utility.DisposeImage(ref pinImg2);
                for (int i = 0; i < pinImg.Length; i++) Utility.DisposeImage(ref pinImg[i]);

                base.Dispose();
            }
            catch (Exception e) {
                MyMsgBox.ErrorBoxDev(e);
            }
        }

        /// <summary>
        /// Reads settings from a comma-style record in a fixed field order; the fields must appear
        /// in exactly this sequence, note Bool4 before Bool3. An empty or invalid string leaves
        /// every setting unchanged.
        /// </summary>
        public override void OpenCSV(string file) {
            try {
                if (!Utility.ValidString(file)) return;

                string[] csvArray = filterIO.Split(file);
                int index = 0;
                // Count and Angle go through their setters, so an out-of-range angle such as 300
                // is ignored and the count is clamped per effect type.
                Count = int.Parse(csvArray[index++]);
                Angle = int.Parse(csvArray[index++]);
                Color1 = FilterIO.StringToColor(csvArray[index++]);
                Color2 = FilterIO.StringToColor(csvArray[index++]);
                info.Bool4 = bool.Parse(csvArray[index++]);
                info.Bool3 = bool.Parse(csvArray[index++]);
                info.Bool5 = bool.Parse(csvArray[index++]);
                info.Bool2 = bool.Parse(csvArray[index++]);
                Bold = bool.Parse(csvArray[index++]);
                Italic = bool.Parse(csvArray[index++]);
                Underline = bool.Parse(csvArray[index++]);
                BackGround = (BackgroundType)int.Parse(csvArray[index++]);
                bgGradient.OpenCSV(csvArray[index++]);

                // Trailing fields are optional and are read only while entries remain. This inner
                // try keeps the thirteen fields above even if one of these fails to parse.
                try {
                    if (index < csvArray.Length) TextSize = int.Parse(csvArray[index++]);
                    if (index < csvArray.Length) TimesD = int.Parse(csvArray[index++]);
                    if (index < csvArray.Length) info.List1 = int.Parse(csvArray[index++]);
                    if (index < csvArray.Length) ShapeIndex = int.Parse(csvArray[index++]);
                    if (index < csvArray.Length) Direction = (DirectionType)int.Parse(csvArray[index++]);
                    if (index < csvArray.Length) info.Bool1 = bool.Parse(csvArray[index++]);
                    if (index < csvArray.Length) Square = bool.Parse(csvArray[index++]);
                }
                catch (Exception e) {
                    MyMsgBox.ErrorBoxDev(e);
                }
            }
            catch (Exception e) {
                MyMsgBox.ErrorBoxDev(e);
            }
        }

        /// <summary>
        /// One method serves both directions: with save true it writes each ref field into the XML,
        /// and with save false it reads them back into the same fields.
        /// </summary>
        public override void SetXML(bool save, XmlDocument xmlDoc, XmlElement xmlCustomData) {
            XmlElement xmlStyle = null;
            xmlStyle = XML.GetElement(save, xmlDoc, xmlCustomData, "Style");
            XML.SetInt(save, xmlDoc, xmlStyle, "Angle", ref startAngle);
            // Direction is a property backed by bendImage, so it cannot be passed by ref. A local
            // carries the value, and it is copied back only when loading.
            DirectionType directionType = Direction;
            XML.SetEnum(save, xmlDoc, xmlStyle, "DirectionType", ref directionType);
            XML.SetBool(save, xmlDoc, xmlStyle, "Square", ref square);
            XML.SetInt(save, xmlDoc, xmlStyle, "ShapeIndex", ref shapeIndex);
            XML.SetInt(save, xmlDoc, xmlStyle, "TimesD", ref timesD);

            XmlElement xmlFont = null;
            xmlFont = XML.GetElement(save, xmlDoc, xmlCustomData, "Font");
            XML.SetInt(save, xmlDoc, xmlFont, "TextSize", ref textSize);
            XML.SetBool(save, xmlDoc, xmlFont, "Bold", ref bold);
            XML.SetBool(save, xmlDoc, xmlFont, "Italic", ref italic);
            XML.SetBool(save, xmlDoc, xmlFont, "Underline", ref underline);

            XmlElement xmlBackGround = null;
            xmlBackGround = XML.GetElement(save, xmlDoc, xmlCustomData, "Background");
            XML.SetEnum(save, xmlDoc, xmlBackGround, ref backGround);
            XML.SetFilter(save, xmlDoc, xmlBackGround, "BackgroundGradient", bgGradient);

            if (!save) {
                Direction = directionType;
            }
        }

        /// <summary>
        /// Number of preset variations each effect offers. SetParam maps an index in 0..count-1
        /// onto the settings for that preset.
        /// </summary>
        public override int GetParamCount() {
            if (effectType == EffectType.Polaroid4 ||
                effectType == EffectType.Polaroid) {
                return 24;
            }
            else if (effectType == EffectType.Polaroid10) {
                return 10;
            }
            else if (effectType == EffectType.HangingPolaroids) {
                return 0;
            }
            else if (effectType == EffectType.EnvelopePolaroid) {
                return 0;
            }
            else if (effectType == EffectType.Polaroid7) {
                return 4;
            }
            else if (effectType == EffectType.Polaroid8) {
                // Every shape row in pts is paired with four directions, so 9 rows give 36
                // presets.
                return pts.GetLength(0) * 4;
            }

            return 8;
        }

        /// <summary>
        /// Applies preset number index. Most types treat it as a card count of index + 1, which
        /// Count then clamps.
        /// </summary>
        public override void SetParam(int index) {
            if (effectType == EffectType.Polaroid4 ||
                effectType == EffectType.Polaroid) {
                Count = 1 + index;
            }
            else if (effectType == EffectType.Polaroid10) {
                Count = 1 + index;
            }
            else if (effectType == EffectType.Polaroid7) {
                Direction = (DirectionType)index;
            }
            else if (effectType == EffectType.Polaroid8) {
                // Polaroid8 spreads the index over directions first and shapes second: index 17
                // with 9 shape rows gives Direction 1 and ShapeIndex 8.
                Direction = (DirectionType)(index / pts.GetLength(0));
                ShapeIndex = index % pts.GetLength(0);
            }
            else if (effectType == EffectType.EnvelopePolaroid) {
                return;
            }
            else {
                Count = 1 + index;
            }
        }

        /// <summary>
        /// Builds a preset's label by applying the preset through SetParam, so asking for a name
        /// also changes the filter's current settings.
        /// </summary>
        public override string GetParamName(int language, int index) {
            if (effectType == EffectType.EnvelopePolaroid) {
                return "";
            }
            else if (effectType == EffectType.Polaroid7) {
                SetParam(index);
                return LP.Text(language, LanguageItem.Direction) + " = " + Utility.GetDirection(language, (int)Direction);
            }
            else if (effectType == EffectType.Polaroid8) {
                SetParam(index);
                return LP.Text(language, LanguageItem.Shape) + " " + (shapeIndex + 1).ToString() + ", " +
                    LP.Text(language, LanguageItem.Direction) + " = " + Utility.GetDirection(language, (int)Direction);
            }

            SetParam(index);
            return LP.Text(language, LanguageItem.Image) + " = " + Count.ToString();
        }

        public BackgroundType BackGround {
            get {
                return backGround;
            }
            set {
                backGround = value;
            }
        }

        public MCGradient MCGradient {
            get {
                return bgGradient;
            }
            set {
                bgGradient = value;
            }
        }

        private TextureBrush textureBrush = null;
        /// <summary>
        /// Setting a new brush disposes the one held before. The filter owns whatever brush it is
        /// given.
        /// </summary>
        public TextureBrush TextureBrush {
            get {
                return textureBrush;
            }
            set {
                if (textureBrush != null) {
                    textureBrush.Dispose();
                    textureBrush = null;
                }
                textureBrush = value;
            }
        }

        public int ShapeIndex {
            get {
                return shapeIndex;
            }
            set {
                shapeIndex = value;
            }
        }

        /// <summary>
        /// Stored in bendImage.info.List1, so the bend direction and the corner-pinned shadow
        /// placement in DrawPolaroidImg read the same value.
        /// </summary>
        public DirectionType Direction {
            get {
                return (DirectionType)bendImage.info.List1;
            }
            set {
                bendImage.info.List1 = (int)value;
            }
        }

        public bool Square {
            get {
                return square;
            }
            set {
                square = value;
            }
        }

        /// <summary>
        /// Card count in info.Int1. Negatives become 0, then the cap depends on the type: Polaroid4
        /// 100, Polaroid 50, Polaroid5 8, others 20. Setting 150 on Polaroid gives 50.
        /// </summary>
        public int Count {
            get {
                return info.Int1;
            }
            set {
                info.Int1 = Math.Max(0, value);
                if (effectType == EffectType.Polaroid4) {
                    info.Int1 = Math.Min(100, info.Int1);
                }
                else if (effectType == EffectType.Polaroid) {
                    info.Int1 = Math.Min(50, info.Int1);
                }
                else if (effectType == EffectType.Polaroid5) {
                    info.Int1 = Math.Min(8, info.Int1);
                }
                else {
                    info.Int1 = Math.Min(20, info.Int1);
                }
            }
        }

        /// <summary>
        /// Values outside -180..180 are dropped silently, so Angle = 200 keeps the previous angle.
        /// </summary>
        public int Angle {
            get {
                return startAngle;
            }
            set {
                if (value < -180 || value > 180) return; startAngle = value;
            }
        }

        /// <summary>
        /// Bends cards when info.Bool5 is set. Its List1 also holds Direction and its Int1 the bend
        /// strength.
        /// </summary>
        private BendImage bendImage = new BendImage();

        public int TextSize {
            get {
                return textSize;
            }
            set {
                // Values outside -10..20 are ignored, keeping the old size.
                if (value < -10 || value > 20) return; textSize = value;
            }
        }

        public int TimesD {
            get {
                return timesD;
            }
            set {
                // Values outside 1..10 are ignored, so the bottom strip is never thinner than one
                // border width.
                if (value < 1 || value > 10) return; timesD = value;
            }
        }

        public string Path {
            get {
                return path;
            }
            set {
                // Changing the folder disposes and drops the cached file list. The next
                // HangingPolaroids call rebuilds it through ListFiles.
                path = value; ClearFiles();
            }
        }

        public int FileType {
            get {
                return fileType;
            }
            set {
                fileType = value; ClearFiles();
            }
        }

        /// <summary>
        /// Returns Arial's family name when none is set, so callers never see an empty name.
        /// </summary>
        public string FamilyName {
            get {
                if (familyName.Length > 0) {
                    return familyName;
                }
                else {
                    return Fonts.ArialFontFamilyName;
                }
            }
            set {
                familyName = value;
            }
        }

        public bool Bold {
            get {
                return bold;
            }
            set {
                bold = value;
            }
        }

        public bool Italic {
            get {
                return italic;
            }
            set {
                italic = value;
            }
        }

        public bool Underline {
            get {
                return underline;
            }
            set {
                underline = value;
            }
        }

        /// <summary>
        /// Write-only. The array is kept as given, and DrawText indexes it per card.
        /// </summary>
        public string[] Text {
            set {
                text = value;
            }
        }

        /// <summary>
        /// Releases every layer bitmap from the previous render before any layout adds new ones.
        /// </summary>
        public override Bitmap Apply(Bitmap srcImg) {
            ClearLayerInfo(true);

            if (effectType == EffectType.Polaroid4) {
                return SinglePhotoPolaroidCollage(srcImg);
            }
            else if (effectType == EffectType.Polaroid) {
                return BigPicture(srcImg);
            }
            else if (effectType == EffectType.Polaroid10 ||
                     effectType == EffectType.HangingPolaroids) {
                return HangingPolaroids(srcImg);
            }
            else if (effectType == EffectType.Polaroid5) {
                // Polaroid5 nests the image inside itself info.Int1 - 1 times. A count of 1 means
                // no nesting, so it returns a plain copy.
                if (info.Int1 == 1) {
                    return (Bitmap)srcImg.Clone();
                }
                else {
                    info.Int1 = Math.Min(8, info.Int1);
                    double ratio = 1;
                    // The source is shrunk by 5/8 once per nesting step. For Int1 = 3 the ratio is
                    // 0.390625, so a 1000x800 source starts at 390x312.
                    for (int i = 0; i < info.Int1 - 1; i++) ratio *= 5.0 / 8.0;
                    Resize resize = new Resize((int)(srcImg.Width * ratio), (int)(srcImg.Height * ratio), InterpolationMode.Bicubic);
                    Bitmap dstImg = resize.Apply(srcImg);
                    // Each pass frames the current result and pastes it on a background resized
                    // from the original. The previous result is disposed once the larger one
                    // exists.
                    for (int i = 0; i < info.Int1 - 1; i++) {
                        Bitmap img = PolaroidEffect(dstImg, srcImg);
                        Utility.DisposeImage(ref dstImg);
                        dstImg = img;
                    }
                    return dstImg;
                }
            }

            // Polaroid3, Polaroid7, Polaroid8, EnvelopePolaroid and any other type draw a single
            // framed card, using the source both as the card and as the original.
            return PolaroidEffect(srcImg, srcImg);
        }

        /// <summary>
        /// Disposes every cached BitmapInfo before clearing the list, so loaded bitmaps are not
        /// left waiting for finalisation.
        /// </summary>
        private void ClearFiles() {
            try {
                for (int i = 0; i < files.Count; i++) {
                    if (files[i] != null) {
                        files[i].Dispose();
                        files[i] = null;
                    }
                }
                files.Clear();
            }
            catch (Exception e) {
                MyMsgBox.ErrorBoxDev(e);
            }
        }

        /// <summary>
        /// Rebuilds files from the top level of path, keeping only extensions matched by fileType.
        /// It returns the number found, or 0 after a reported error.
        /// </summary>
        public int ListFiles() {
            try {
                ClearFiles();

                DirectoryInfo di = new DirectoryInfo(path);
                FileInfo[] rgFiles = di.GetFiles();
                int selection = fileType;

                foreach (FileInfo fi in rgFiles) {
                    string ext = fi.Extension.ToUpper();
                    // The extension is upper-cased first, so case does not matter: "photo.jpeg"
                    // passes for fileType 0 or 1, but not for 2.
                    if ((selection == 0 || selection == 1) && ext == ".JPG" ||
                        (selection == 0 || selection == 1) && ext == ".JIF" ||
                        (selection == 0 || selection == 1) && ext == ".JPE" ||
                        (selection == 0 || selection == 1) && ext == ".JPEG" ||
                        (selection == 0 || selection == 2) && ext == ".BMP" ||
                        (selection == 0 || selection == 2) && ext == ".DIB" ||
                        (selection == 0 || selection == 3) && ext == ".GIF" ||
                        (selection == 0 || selection == 4) && ext == ".TIF" ||
                        (selection == 0 || selection == 4) && ext == ".TIFF" ||
                        (selection == 0 || selection == 5) && ext == ".PNG" ||
                        (selection == 0 || selection == 6) && ext == ".ICO" ||
                        (selection == 0 || selection == 7) && ext == ".WMF")
                    {
                        files.Add(new BitmapInfo(fi));
                    }
                }

                return files.Count;
            }
            catch (Exception e) {
                MyMsgBox.ErrorBoxDev(e);
            }
            return 0;
        }

        /// <summary>
        /// Lays info.Int1 cards side by side across a wide background and attaches each with the
        /// pin or peg chosen by info.List1. HangingPolaroids takes its cards from the files in
        /// path, while Polaroid10 repeats the source image.
        /// </summary>
        private Bitmap HangingPolaroids(Bitmap srcImg) {
            Bitmap stampImg = null;
            fileIndex = 0;

            if (effectType == EffectType.HangingPolaroids) {
                // First preference is a file whose bitmap is already in memory. Only if none is
                // cached is the list walked again, loading from disk until one file succeeds.
                if (files.Count == 0) ListFiles();
                while (stampImg == null) {
                    if (fileIndex >= files.Count) break;
                    stampImg = files[fileIndex].bm;
                    fileIndex++;
                }
                if (stampImg == null) {
                    fileIndex = 0;
                    while (stampImg == null) {
                        if (fileIndex >= files.Count) break;
                        stampImg = MyImage.FromFile(files[fileIndex].fileInfo.FullName);
                        fileIndex++;
                    }
                    // fileIndex has already moved past the file that loaded, so index fileIndex -
                    // 1 is where its bitmap gets cached.
                    if (stampImg != null) files[fileIndex - 1].bm = stampImg;
                }
                // With no readable image in the folder, the source is returned unchanged as a
                // copy.
                if (stampImg == null) return (Bitmap)srcImg.Clone();
                if (square) {
                    stampImg = MyImage.SquareImage(stampImg);
                }
                // The stamp gets the source's DPI so that DrawImage overloads without an explicit
                // size do not rescale it.
                stampImg.SetResolution(srcImg.HorizontalResolution, srcImg.VerticalResolution);
            }
            else {
                if (square) {
                    stampImg = MyImage.SquareImage(srcImg);
                }
                else {
                    stampImg = srcImg;
                }
            }

            // Bending is switched off for this layout, and the change stays in info after the
            // call.
            info.Bool5 = false;
            // Card width is capped so all cards fit a 4000-pixel budget. Count 4 with a 3000x2000
            // stamp gives w = 800, h = 533, d = 33.
            int w = Math.Min(stampImg.Width, 4000 / (info.Int1 + 1));
            int h = w * stampImg.Height / stampImg.Width;
            int d = Math.Max(1, (w + h) / 40);
            Bitmap polaroidImg;
            if (info.Bool2) {
                Bitmap bw = new Grayscale().Apply(stampImg);
                polaroidImg = CreatePolaroidImg(bw, w, h, d, Color.White);
                Utility.DisposeImage(ref bw);
            }
            else {
                polaroidImg = CreatePolaroidImg(stampImg, w, h, d, Color.White);
            }
            CreateBlurImg(polaroidImg, d);

            // The background fits count + 1 card widths plus a tenth of a card between neighbours.
            // With the 866-pixel card above it is 4589 wide and three cards tall.
            int photoW = polaroidImg.Width;
            int photoH = polaroidImg.Height;
            int x = photoW;
            int hbgW = photoW * info.Int1 + photoW + (info.Int1 - 1) * photoW / 10;
            int hbgH = Math.Min(2, info.Int1) * photoH + photoH;

            // When isOnline is set, Bool4 alone picks between the cloud image and a solid fill,
            // overriding backGround.
            if (isOnline) {
                backGround = info.Bool4 ? BackgroundType.Image : BackgroundType.Solid;
            }

            Bitmap hbgImg;

            if (backGround == BackgroundType.Image) {
                // The cloud render is kept while the background size is the same. A size change
                // discards it so Clouds runs again.
                if (cloudsImg != null && (cloudsImg.Width != hbgW || cloudsImg.Height != hbgH)) {
                    Utility.DisposeImage(ref cloudsImg);
                }

                if (cloudsImg == null) {
                    cloudsImg = MyImage.NewImage(stampImg, hbgW, hbgH, Color.White);
                    // The cloud scale grows with the larger side but never drops below 100.
                    clouds.info.Int1 = Math.Max(100, Math.Max(hbgW, hbgH) / 2);
                    clouds.Apply(ref cloudsImg);
                }

                // Falls back to a plain Color2 fill if the cloud image could not be made.
                if (cloudsImg == null) {
                    hbgImg = MyImage.NewImage(stampImg, hbgW, hbgH, info.Color2);
                }
                else {
                    hbgImg = (Bitmap)cloudsImg.Clone();
                }
            }
            else {
                hbgImg = Utility.GetBackGroundImage(stampImg, hbgW, hbgH, backGround, info.Color2, bgGradient, textureBrush);
            }

            Graphics hbgG = Graphics.FromImage(hbgImg);
            hbgG.SmoothingMode = SmoothingMode.AntiAlias;
            hbgG.InterpolationMode = InterpolationMode.HighQualityBilinear;
            // Graphics settings for every card, rope and pin drawn on the background.
            hbgG.PixelOffsetMode = PixelOffsetMode.Half;

            // Resource files indexed by info.List1. pinImg has the same length, and the width
            // rules below treat 0 as the peg and 1 to 6 as the other pin or sticker styles.
            string[] pinPath = new string[]{"\\Resources\\Images\\clothes-peg.png", "\\Resources\\Images\\pushpin1.png",
            "\\Resources\\Images\\pushpin2.png", "\\Resources\\Images\\sticker1.png", "\\Resources\\Images\\sticker2.png",
            "\\Resources\\Images\\stamp.png", "\\Resources\\Images\\triangular-stamp.png"};
            // Only the selected pin style is loaded, and only once for the lifetime of the filter.
            for (int i = 0; i < pinImg.Length; i++) {
                if (info.List1 == i && pinImg[i] == null) {
                    pinImg[i] = MyImage.FromFile(FullPath(pinPath[i]));
                }
            }
            // For a List1 value past the table, pin is null and every card is drawn without a pin.
            Bitmap pin = info.List1 < pinImg.Length ? pinImg[info.List1] : null;
            if (info.List1 == 2 && pin != null) {
                pinImg2 = (Bitmap)pin.Clone();
                pinImg2.RotateFlip(RotateFlipType.RotateNoneFlipX);
            }

            // Placeholder sizes. Each pin style overwrites them inside the loop before the pin
            // rectangle is used.
            int pinW = hbgW;
            int pinH = hbgH;
            // Blurred peg shadow. It is built once on the first card and reused for the rest,
            // since every peg has the same size.
            Bitmap hbgShadowImg = null;
            for (int i = 0; i < info.Int1; i++) {
                if (effectType == EffectType.HangingPolaroids) {
                    // Card 0 uses the stamp already prepared above. Each later card loads the next
                    // readable file.
                    if (i == 0) {
                    }
                    else {
                        Bitmap stampImg2 = null;
                        // Walks forward from fileIndex, preferring a cached bitmap and otherwise
                        // loading and caching it. Files that fail are skipped.
                        while (stampImg2 == null) {
                            if (fileIndex >= files.Count) break;
                            stampImg2 = files[fileIndex].bm;
                            if (stampImg2 == null) {
                                stampImg2 = MyImage.FromFile(files[fileIndex].fileInfo.FullName);
                                if (stampImg2 != null) files[fileIndex].bm = stampImg2;
                            }
                            fileIndex++;
                        }
                        if (stampImg2 != null) {
                            polaroidImg = null;
                            // Only squared stamps were created here, so only those are disposed.
                            // Cached file bitmaps and srcImg are left alone.
                            if (square) {
                                Utility.DisposeImage(ref stampImg);
                            }
                            stampImg = stampImg2;
                            if (square) {
                                stampImg = MyImage.SquareImage(stampImg);
                            }
                            stampImg.SetResolution(srcImg.HorizontalResolution, srcImg.VerticalResolution);
                            // Later cards keep the first card's height and take their width from
                            // their own aspect ratio, so the row has a level top and bottom.
                            w = h * stampImg.Width / stampImg.Height;
                            if (info.Bool2) {
                                Bitmap bw = new Grayscale().Apply(stampImg);
                                polaroidImg = CreatePolaroidImg(bw, w, h, d, Color.White);
                                Utility.DisposeImage(ref bw);
                            }
                            else {
                                polaroidImg = CreatePolaroidImg(stampImg, w, h, d, Color.White);
                            }
                            CreateBlurImg(polaroidImg, d);
                            photoW = polaroidImg.Width;
                            photoH = polaroidImg.Height;
                        }
                    }
                }

                // Card tilt comes from a Utility.Rand(rand, -20, 41) draw when Bool3 is set, and 0
                // otherwise. angle2 tilts the pin on its own.
                float angle = info.Bool3 ? Utility.Rand(rand, -20, 41) : 0;
                float angle2 = Utility.Rand(rand, -10, 21);

                // Card centres are one card width apart plus a tenth of a card gap. Card 0 sits
                // one width in, leaving half a card of margin.
                float x2 = (i + 1) * x + i * x / 10;
                float y2 = hbgImg.Height / 2;

                if (pin != null) {
                    // Peg style: pegs hang from a rope that sags by v. Cards are pushed down a
                    // third of a peg height so the peg grips their top edge.
                    if (info.List1 == 0) {
                        pinW = 2 * d;
                        pinH = pinW * pin.Height / pin.Width;
                        y2 += pinH / 3;
                        // Sag grows with the count: d/4 for one card, d/2 for two, d for more.
                        float v = info.Int1 == 1 ? d / 4 : info.Int1 == 2 ? d / 2 : d;
                        // The rope is drawn once, before the first card, as four stacked curves
                        // (shadow below, grey, light grey, thin white) so it reads as shaded cord.
                        if (i == 0) {
                            float rowLine = y2 - photoH / 2 - pinH / 12;
                            float penWidth = Math.Max(1, d / 3);
                            Pen shadow = new Pen(Color.FromArgb(40, 0, 0, 0), penWidth);
                            Pen blue = new Pen(Color.FromArgb(128, 128, 128), penWidth);
                            Pen blueLight = new Pen(Color.LightGray, Math.Max(1, 3 * penWidth / 4));
                            Pen white = new Pen(Color.White, Math.Max(1, penWidth / 4));
                            PointF[] p1 = new PointF[3];
                            p1[0] = new PointF(-1, rowLine - v);
                            p1[1] = new PointF(hbgImg.Width / 2, rowLine + v);
                            p1[2] = new PointF(hbgImg.Width + 1, rowLine - v);
                            PointF[] p0 = new PointF[p1.Length];
                            PointF[] pLight = new PointF[p1.Length];
                            PointF[] p3 = new PointF[p1.Length];
                            for (int j = 0; j < p1.Length; j++) {
                                p0[j] = new PointF(p1[j].X, p1[j].Y + penWidth / 2);
                                pLight[j] = new PointF(p1[j].X, p1[j].Y - penWidth / 4);
                                p3[j] = new PointF(p1[j].X, p1[j].Y - penWidth / 8);
                            }
                            hbgG.DrawCurve(shadow, p0);
                            hbgG.DrawCurve(blue, p1);
                            hbgG.DrawCurve(blueLight, pLight);
                            hbgG.DrawCurve(white, p3);
                            shadow.Dispose(); shadow = null;
                            blue.Dispose(); blue = null;
                            blueLight.Dispose(); blueLight = null;
                            white.Dispose(); white = null;
                        }
                        // Card heights follow the rope's V shape. With 4 cards, mid = 2, so the
                        // offsets are -v, 0, +v, 0 around y2.
                        float mid = info.Int1 / 2.0f;
                        if (i <= mid) {
                            y2 = y2 - v + 2 * v * i / mid;
                        }
                        else {
                            y2 = y2 + v - 2 * v * (i - mid) / mid;
                        }
                    }
                    else if (info.List1 == 1 || info.List1 == 2) {
                        pinW = 5 * d / 2;
                        pinH = pinW * pin.Height / pin.Width;
                        y2 += pinH / 2;
                    }
                    else if (info.List1 == 3 || info.List1 == 4) {
                        pinW = 4 * d;
                        pinH = pinW * pin.Height / pin.Width;
                        y2 += pinH / 2;
                    }
                    else if (info.List1 == 5 || info.List1 == 6) {
                        pinW = 8 * d;
                        pinH = pinW * pin.Height / pin.Width;
                        y2 += pinH / 2;
                    }
                }

                // p is the card centre used for rotation, and p2 is its top-left corner.
                PointF p = new PointF(x2, y2);
                PointF p2 = new PointF(x2 - photoW / 2, y2 - photoH / 2);
                // The pin box is centred on the card and raised above its top edge by 5/8 of its
                // height plus a small random lift.
                Rectangle pin2 = new Rectangle((int)(x2 - pinW / 2), (int)(y2 - photoH / 2 - 5 * pinH / 8
                    - Utility.Rand(rand, 1 + pinH / 4)), pinW, pinH);

                // The pin turns with its card about p and then by angle2 about a point in its own
                // box.
                Matrix pinMatrix = new Matrix();
                pinMatrix.RotateAt(angle, p);
                pinMatrix.RotateAt(angle2, new PointF(pin2.X + pin2.Width / 2, pin2.Y + pin2.Width / 2));

                //Pushpin Shadow
                if (info.List1 == 0 && pin != null) {
                    if (info.Bool1) {
                        int d2 = Math.Max(d, 40);
                        if (hbgShadowImg == null) {
                            Bitmap bm = MyImage.NewImage(pin, pinW + 2 * d2, pinH + 2 * d2);
                            Graphics g = Graphics.FromImage(bm);
                            g.FillRectangle(shadowBrush, d2 + 2, d2 + 2, Math.Max(1, pinW - 4), Math.Max(1, pinH - 4));
                            g.Dispose(); g = null;
                            hbgShadowImg = new GaussianBlur(d2).Apply(bm);
                            Utility.DisposeImage(ref bm);
                        }
                        if (hbgShadowImg != null) {
                            hbgG.Transform = pinMatrix;
                            hbgG.DrawImage(hbgShadowImg, new Rectangle(pin2.X - d2 + Math.Max(1, d / 6), pin2.Y - d2, hbgShadowImg.Width,
                                hbgShadowImg.Height), 0, 0, hbgShadowImg.Width, hbgShadowImg.Height, GraphicsUnit.Pixel);
                            hbgG.ResetTransform();
                        }
                    }
                }

                // The card is drawn after the pin shadow and before the pin, so the shadow falls
                // behind the card and the pin sits on top of it.
                DrawPolaroidImg(hbgG, polaroidImg, p2, p, angle, d, d / 4.0f, Color.FromArgb(40, 0, 0, 0));

                // The graphics object still holds the card's rotation from DrawPolaroidImg, so the
                // caption turns with the card.
                DrawText(hbgG, i, p2, photoW, photoH, d);

                // Pushpin Image
                pinMatrix.Dispose();
                pinMatrix = new Matrix();
                pinMatrix.RotateAt(angle, p);
                if (info.List1 == 0 && pin != null) {
                    pinMatrix.RotateAt(angle2, new PointF(pin2.X + pin2.Width / 2, pin2.Y + pin2.Width / 2));
                    hbgG.Transform = pinMatrix;
                    hbgG.DrawImage(pin, pin2, 0, 0, pin.Width, pin.Height, GraphicsUnit.Pixel);
                }
                // Each pin style below draws a new tilt and a new random height, so pins along the
                // row do not look identical.
                if (info.List1 == 1 && pin != null) {
                    angle2 = Utility.Rand(rand, -20, 41);
                    pin2 = new Rectangle((int)(x2 - pinW / 2), (int)(y2 - photoH / 2 - pinH / 4
                        - Utility.Rand(rand, pinH) / 4), pinW, pinH);
                    pinMatrix.RotateAt(angle2, new PointF(pin2.X + pin2.Width / 2, pin2.Y + pin2.Width / 2));
                    hbgG.Transform = pinMatrix;
                    hbgG.DrawImage(pin, pin2, 0, 0, pin.Width, pin.Height, GraphicsUnit.Pixel);
                }
                if ((info.List1 == 3 || info.List1 == 4) && pin != null) {
                    angle2 = Utility.Rand(rand, 360);
                    pin2 = new Rectangle((int)(x2 - pinW / 2), (int)(y2 - photoH / 2 - pinH / 3
                        - Utility.Rand(rand, pinH) / 3), pinW, pinH);
                    pinMatrix.RotateAt(angle2, new PointF(pin2.X + pin2.Width / 2, pin2.Y + pin2.Width / 2));
                    hbgG.Transform = pinMatrix;
                    hbgG.DrawImage(pin, pin2, 0, 0, pin.Width, pin.Height, GraphicsUnit.Pixel);
                }
                if (info.List1 == 5 && pin != null) {
                    angle2 = Utility.Rand(rand, -20, 41);
                    pin2 = new Rectangle((int)(x2 - pinW / 2), (int)(y2 - photoH / 2 - pinH / 3
                        - Utility.Rand(rand, pinH) / 3), pinW, pinH);
                    pinMatrix.RotateAt(angle2, new PointF(pin2.X + pin2.Width / 2, pin2.Y + pin2.Width / 2));
                    hbgG.Transform = pinMatrix;

                    // Stamp style: a copy of the stamp artwork gets the photo painted inside it,
                    // inset by a tenth of its height.
                    Bitmap pin3 = (Bitmap)pin.Clone();
                    Graphics g = Graphics.FromImage(pin3);
                    g.SmoothingMode = SmoothingMode.AntiAlias;
                    g.InterpolationMode = InterpolationMode.HighQualityBilinear;
                    g.PixelOffsetMode = PixelOffsetMode.Half;
                    int n = pin3.Height / 10;
                    g.DrawImage(stampImg, new Rectangle(n, n, pin3.Width - 2 * n, pin3.Height - 2 * n),
                        0, 0, stampImg.Width, stampImg.Height, GraphicsUnit.Pixel);
                    g.Dispose(); g = null;

                    hbgG.DrawImage(pin3, pin2, 0, 0, pin3.Width, pin3.Height, GraphicsUnit.Pixel);
                    Utility.DisposeImage(ref pin3);
                }
                if (info.List1 == 6 && pin != null) {
                    angle2 = Utility.Rand(rand, -20, 41);
                    pin2 = new Rectangle((int)(x2 - pinW / 2), (int)(y2 - photoH / 2 - pinH / 3
                        - Utility.Rand(rand, pinH) / 3), pinW, pinH);
                    pinMatrix.RotateAt(angle2, new PointF(pin2.X + pin2.Width / 2, pin2.Y + pin2.Width / 2));
                    hbgG.Transform = pinMatrix;

                    Bitmap pin4 = (Bitmap)pin.Clone();
                    Graphics g = Graphics.FromImage(pin4);
                    g.SmoothingMode = SmoothingMode.AntiAlias;
                    // The triangular stamp uses fixed pixel coordinates tied to that resource
                    // image's layout. The photo is resized to the triangle's bounds and filled
                    // into it as a texture.
                    int xOffset = 33, yOffset = 32;
                    g.TranslateTransform(xOffset, yOffset);
                    Point[] destinationPoints = { new Point(137 - xOffset, 0), new Point(244 - xOffset,
                    147 - yOffset), new Point(0, 147 - yOffset) };
                    Bitmap bm = new Resize(244 - xOffset + 1, 147 - yOffset + 1, InterpolationMode.Bicubic).Apply(stampImg);
                    TextureBrush textureBrush = new TextureBrush(bm);
                    g.FillPolygon(textureBrush, destinationPoints);
                    g.Dispose(); g = null;
                    textureBrush.Dispose(); textureBrush = null;
                    Utility.DisposeImage(ref bm);

                    hbgG.DrawImage(pin4, pin2, 0, 0, pin4.Width, pin4.Height, GraphicsUnit.Pixel);
                    Utility.DisposeImage(ref pin4);
                }
                // Pushpin 2 uses the mirrored copy on half of its cards, drawn through
                // Utility.Rand(rand, 2).
                if (info.List1 == 2 && pin != null) {
                    angle2 = Utility.Rand(rand, -10, 21);
                    pin2 = new Rectangle((int)(x2 - pinW / 2), (int)(y2 - photoH / 2 - pinH / 2
                        - Utility.Rand(rand, pinH) / 3), pinW, pinH);
                    pinMatrix.RotateAt(angle2, new PointF(pin2.X + pin2.Width / 2, pin2.Y + pin2.Width / 2));
                    hbgG.Transform = pinMatrix;
                    if (pinImg2 != null && Utility.Rand(rand, 2) == 0) {
                        hbgG.DrawImage(pinImg2, pin2, 0, 0, pinImg2.Width, pinImg2.Height, GraphicsUnit.Pixel);
                    }
                    else {
                        hbgG.DrawImage(pin, pin2, 0, 0, pin.Width, pin.Height, GraphicsUnit.Pixel);
                    }
                }

                pinMatrix.Dispose();
                pinMatrix = null;
            }

            hbgG.Dispose();
            hbgG = null;

            // Disposes the squared copy of the last stamp. Unsquared stamps belong to the file
            // cache or to the caller.
            if (square) {
                Utility.DisposeImage(ref stampImg);
            }

            return hbgImg;
        }

        /// <summary>
        /// Scatters info.Int1 cards over a background. Each card shows the part of the source lying
        /// beneath it, and the positions come from hand-tuned tables for up to 25 cards and a
        /// jittered grid beyond that.
        /// </summary>
        private Bitmap SinglePhotoPolaroidCollage(Bitmap srcImg) {
            // Bending is switched off for this layout, and the change stays in info.
            info.Bool5 = false;
            int w = srcImg.Width;
            int h = srcImg.Height;
            Bitmap grayImg = null;
            bool gray = false;
            if (info.Bool2) {
                grayImg = new Grayscale().Apply(srcImg);
                gray = true;
            }
            else {
                grayImg = srcImg;
            }
            // Card side so the cards roughly share the area, shrunk to 85% for 20 or fewer. For
            // 1200x900 and 12 cards, s = 300, then 255, giving d = 12.
            int s = (int)Math.Sqrt(w * h / info.Int1);
            if (info.Int1 <= 20) s = s * 85 / 100;
            s = Math.Min(s, Math.Min(w, h));
            int d = Math.Max(1, s / 20);

            // This is an empty frame: borders and strip are painted and the centre is left
            // transparent. The photo is filled in behind it per card.
            Bitmap polaroidImg = MyImage.NewImage(srcImg, s + 2 * d, s + d + d * timesD);

            Graphics g = Graphics.FromImage(polaroidImg);
            g.SmoothingMode = SmoothingMode.None;
            // The gradient strip is painted first, then the white sides and top. The +1 on the
            // side heights overlaps the strip by one pixel.
            mcGradient.Draw(g, new RectangleF(0, polaroidImg.Height - d * timesD, polaroidImg.Width, d * timesD));
            g.FillRectangle(Brushes.White, 0, 0, d, polaroidImg.Height - d * timesD + 1);
            g.FillRectangle(Brushes.White, 0, 0, polaroidImg.Width, d);
            g.FillRectangle(Brushes.White, polaroidImg.Width - d, 0, d, polaroidImg.Height - d * timesD + 1);
            g.Dispose(); g = null;
            CreateBlurImg(polaroidImg, d);

            // Position tables: row n - 1 lists centres for n cards as fractions of width and
            // height. Every row holds at least n points, and only the first Int1 are read.
            PointF[,] pos = new PointF[100, 100];
            // Fractions of the image used as the vertical positions of rows. AddRow supplies the
            // horizontal ones.
            float L = 0.166f, LC = 0.2f, LCL = 0.25f, LCM = 0.33f,
                    LCR = 0.4f, C = 0.5f, RCL = 0.6f, RCM = 0.66f, RCR = 0.75f,
                    R = 0.8f, RR = 0.833f;
            int i = 0;
            int j = 0;
            // Each AddRow call adds count cards on one horizontal line at the given height. j
            // accumulates across calls, so one table row can span several lines.
            AddRow(pos, i, ref j, 1, C);
            i++;

            j = 0;
            AddRow(pos, i, ref j, 2, C);
            i++;

            j = 0;
            AddRow(pos, i, ref j, 3, C);
            i++;

            j = 0;
            AddRow(pos, i, ref j, 2, LCM);
            AddRow(pos, i, ref j, 2, RCM);
            i++;

            j = 0;
            AddRow(pos, i, ref j, 2, LCL);
            AddRow(pos, i, ref j, 2, RCR);
            AddRow(pos, i, ref j, 3, C);
            i++;

            j = 0;
            AddRow(pos, i, ref j, 2, LCL);
            AddRow(pos, i, ref j, 2, RCR);
            AddRow(pos, i, ref j, 2, C);
            i++;

            j = 0;
            AddRow(pos, i, ref j, 2, LCL);
            AddRow(pos, i, ref j, 2, RCR);
            AddRow(pos, i, ref j, 3, C);
            i++;

            j = 0;
            AddRow(pos, i, ref j, 2, LCL);
            AddRow(pos, i, ref j, 3, RCR);
            AddRow(pos, i, ref j, 3, C);
            i++;

            j = 0;
            AddRow(pos, i, ref j, 3, LCL);
            AddRow(pos, i, ref j, 3, RCR);
            AddRow(pos, i, ref j, 3, C);
            i++;

            j = 0;
            AddRow(pos, i, ref j, 3, LCL);
            AddRow(pos, i, ref j, 3, RCR);
            AddRow(pos, i, ref j, 4, C);
            i++;

            j = 0;
            AddRow(pos, i, ref j, 3, LCL);
            AddRow(pos, i, ref j, 4, RCR);
            AddRow(pos, i, ref j, 4, C);
            i++;

            j = 0;
            AddRow(pos, i, ref j, 4, LCL);
            AddRow(pos, i, ref j, 4, RCR);
            AddRow(pos, i, ref j, 4, C);
            i++;

            j = 0;
            AddRow(pos, i, ref j, 3, LC);
            AddRow(pos, i, ref j, 3, R);
            AddRow(pos, i, ref j, 3, RCL);
            AddRow(pos, i, ref j, 4, LCR);
            i++;

            j = 0;
            AddRow(pos, i, ref j, 3, LC);
            AddRow(pos, i, ref j, 3, R);
            AddRow(pos, i, ref j, 4, RCL);
            AddRow(pos, i, ref j, 4, LCR);
            i++;

            j = 0;
            AddRow(pos, i, ref j, 3, LC);
            AddRow(pos, i, ref j, 4, R);
            AddRow(pos, i, ref j, 4, RCL);
            AddRow(pos, i, ref j, 4, LCR);
            i++;

            j = 0;
            AddRow(pos, i, ref j, 4, LC);
            AddRow(pos, i, ref j, 4, R);
            AddRow(pos, i, ref j, 4, RCL);
            AddRow(pos, i, ref j, 4, LCR);
            i++;

            j = 0;
            AddRow(pos, i, ref j, 4, LC);
            AddRow(pos, i, ref j, 4, R);
            AddRow(pos, i, ref j, 4, RCL);
            AddRow(pos, i, ref j, 4, LCR);
            AddRow(pos, i, ref j, 1, C);
            i++;

            j = 0;
            AddRow(pos, i, ref j, 4, LC);
            AddRow(pos, i, ref j, 4, R);
            AddRow(pos, i, ref j, 4, RCL);
            AddRow(pos, i, ref j, 4, LCR);
            AddRow(pos, i, ref j, 2, C);
            i++;

            j = 0;
            AddRow(pos, i, ref j, 4, LC);
            AddRow(pos, i, ref j, 5, R);
            AddRow(pos, i, ref j, 5, RCL);
            AddRow(pos, i, ref j, 5, LCR);
            i++;

            j = 0;
            AddRow(pos, i, ref j, 5, LC);
            AddRow(pos, i, ref j, 5, R);
            AddRow(pos, i, ref j, 5, RCL);
            AddRow(pos, i, ref j, 5, LCR);
            i++;

            j = 0;
            AddRow(pos, i, ref j, 4, L);
            AddRow(pos, i, ref j, 4, RR);
            AddRow(pos, i, ref j, 4, LCM);
            AddRow(pos, i, ref j, 4, RCM);
            AddRow(pos, i, ref j, 5, C);
            i++;

            j = 0;
            AddRow(pos, i, ref j, 5, L);
            AddRow(pos, i, ref j, 5, RR);
            AddRow(pos, i, ref j, 4, LCM);
            AddRow(pos, i, ref j, 4, RCM);
            AddRow(pos, i, ref j, 4, C);
            i++;

            j = 0;
            AddRow(pos, i, ref j, 4, L);
            AddRow(pos, i, ref j, 4, RR);
            AddRow(pos, i, ref j, 5, LCM);
            AddRow(pos, i, ref j, 5, RCM);
            AddRow(pos, i, ref j, 5, C);
            i++;

            j = 0;
            AddRow(pos, i, ref j, 5, L);
            AddRow(pos, i, ref j, 5, RR);
            AddRow(pos, i, ref j, 5, LCM);
            AddRow(pos, i, ref j, 5, RCM);
            AddRow(pos, i, ref j, 4, C);
            i++;

            j = 0;
            AddRow(pos, i, ref j, 5, L);
            AddRow(pos, i, ref j, 5, RR);
            AddRow(pos, i, ref j, 5, LCM);
            AddRow(pos, i, ref j, 5, RCM);
            AddRow(pos, i, ref j, 5, C);
            i++;

            // Samples the source's corner colour for the background on the first run only, unless
            // isOnline is set.
            if (initBackgroundColor) {
                if (!isOnline) info.Color2 = Utility.GetPixel(srcImg, 0, 0);
                initBackgroundColor = false;
            }
            // When Bool2 asks for grayscale, the background is built from the grayscale copy too.
            // this.textureBrush is the field, not the local brush declared below.
            Bitmap polaroidBg = Utility.GetBackGroundImage(grayImg, grayImg.Width, grayImg.Height, backGround, info.Color2, bgGradient, this.textureBrush);

            g = Graphics.FromImage(polaroidBg);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.InterpolationMode = InterpolationMode.HighQualityBilinear;
            g.PixelOffsetMode = PixelOffsetMode.Half;
            // A texture brush over the (possibly gray) source is anchored at the origin, so any
            // area it fills shows exactly the source pixels at that spot.
            TextureBrush textureBrush = new TextureBrush(grayImg);
            SolidBrush shadow = new SolidBrush(Color.FromArgb(60, 0, 0, 0));
            for (i = 0; i < info.Int1; i++) {
                float x = 0;
                float y = 0;
                float angle = 0;
                // One card in four gets a wide tilt from -40 plus Utility.Rand(rand, 81). The rest
                // get -15 plus Utility.Rand(rand, 31).
                if (Utility.Rand(rand, 4) == 0) {
                    angle = -40 + Utility.Rand(rand, 81);
                }
                else {
                    angle = -15 + Utility.Rand(rand, 31);
                }
                // Jitter percentage shrinks as the count grows. 12 cards give 15 - 180/100 = 14,
                // so positions are scaled by a random percentage near 100 with spread 14.
                int xr = (15 - 15 * info.Int1 / 100);
                int yr = (15 - 15 * info.Int1 / 100);
                if (info.Int1 <= 25) {
                    // For portrait images the table's axes are swapped, so a row of cards becomes
                    // a column.
                    if (w < h) {
                        x = pos[info.Int1 - 1, i].Y * w - s / 2;
                        y = pos[info.Int1 - 1, i].X * h - s / 2;
                    }
                    else {
                        x = pos[info.Int1 - 1, i].X * w - s / 2;
                        y = pos[info.Int1 - 1, i].Y * h - s / 2;
                    }
                    x = (x - d) * (100 - xr + Utility.Rand(rand, 2 * xr + 1)) / 100;
                    y = (y - d) * (100 - yr + Utility.Rand(rand, 2 * yr + 1)) / 100;
                }
                else {
                    float count = (float)Math.Sqrt(info.Int1);
                    x = i % (int)count * w / count;
                    y = i / (int)count * h / count;
                    x += s / 4;
                    y += s / 4;
                    x = -s / 8 + Utility.Rand(rand, s / 4) + (x - d) * (100 - xr + Utility.Rand(rand, 2 * xr + 1)) / 100;
                    y = -s / 8 + Utility.Rand(rand, s / 4) + (y - d) * (100 - yr + Utility.Rand(rand, 2 * yr + 1)) / 100;
                    // Any card pushed off the image or too close to its far edge is given a fresh
                    // random position inside the image.
                    if (x > w || w - x < s / 2) x = s / 4 + Utility.Rand(rand, w - s / 2);
                    if (y > h || h - y < s / 2) y = s / 4 + Utility.Rand(rand, h - s / 2);
                }
                PointF p = new PointF(x - d, y - d);
                PointF center = new PointF(p.X + d + s / 2, p.Y + d + s / 2);

                Matrix pm = new Matrix();

                // The rotation is set before the shadow so the shadow tilts with the card.
                if (info.Bool3) {
                    pm.RotateAt(angle, center);
                    g.Transform = pm;
                }

                if (info.Bool1) {
                    // With no cached blur, a flat translucent rectangle offset down and right
                    // stands in for the shadow.
                    if (blurImg == null) {
                        g.FillRectangle(shadow, p.X + Math.Max(1, d / 5), p.Y + Math.Max(1, d / 4),
                        polaroidImg.Width, polaroidImg.Height);
                    }
                    else {
                        int d2 = Math.Max(d, 50);
                        g.DrawImage(blurImg, p.X - d2, p.Y - d2 + Math.Max(1, d / 4));
                    }
                }

                // The photo fill is made without the graphics transform, because a transformed
                // texture brush would rotate the source too. The square is rotated by hand
                // instead, keeping the pixels aligned with the background.
                if (info.Bool3) {
                    g.ResetTransform();
                    PointF[] poly = new PointF[4];
                    // The fill square reaches d/2 past the frame's inner edge on each side, so no
                    // gap shows between photo and border.
                    poly[0] = new PointF(p.X + d / 2, p.Y + d / 2);
                    poly[1] = new PointF(p.X + d + d / 2 + s, p.Y + d / 2);
                    poly[2] = new PointF(p.X + d + d / 2 + s, p.Y + d + d / 2 + s);
                    poly[3] = new PointF(p.X + d / 2, p.Y + d + d / 2 + s);
                    MyMath.RotatePoints(center, ref poly, angle);
                    g.FillPolygon(textureBrush, poly);
                    g.Transform = pm;
                }
                else {
                    g.FillRectangle(textureBrush, p.X + d / 2, p.Y + d / 2, s + d, s + d);
                }

                // The frame goes over the photo with the rotation restored.
                g.DrawImage(polaroidImg, p.X, p.Y);

                // Captions are indexed in reverse, so the last card drawn, which lies on top,
                // receives text[0].
                DrawText(g, info.Int1 - 1 - i, p, polaroidImg.Width, polaroidImg.Height, d);

                pm.Dispose();
                pm = null;
            }
            textureBrush.Dispose();
            textureBrush = null;
            shadow.Dispose();
            shadow = null;
            g.Dispose();
            g = null;
            Utility.DisposeImage(ref polaroidImg);
            // The grayscale copy is disposed only when it was made here. Otherwise grayImg is the
            // caller's source.
            if (gray) Utility.DisposeImage(ref grayImg);

            return polaroidBg;
        }

        /// <summary>
        /// Cuts the source into a grid of cards showing the part of the image under each one. When
        /// Bool4 is set, some cards are jittered and tilted, or set aside and drawn last so they
        /// overlap their neighbours.
        /// </summary>
        private Bitmap BigPicture(Bitmap srcImg) {
            int w = srcImg.Width;
            int h = srcImg.Height;
            int s;
            // One card fills the image less its margins: for 1100x800 with timesD 3 that is
            // min(1000, 666) = 666. Otherwise the width is split into info.Int1 columns.
            if (info.Int1 == 1) {
                s = Math.Min(w * 20 / 22, h * 20 / (21 + timesD));
            }
            else {
                s = w * 20 / 22 / info.Int1;
            }
            int d = Math.Max(1, s / 20);
            int s2 = s + 2 * d;
            int s3 = s + d + d * timesD;
            // If the last row would be more than half cut off, cards shrink to fit rows better.
            // For 1100x800, 4 columns, timesD 3: s = 250, card height 298, leftover 204, so s
            // becomes 203.
            if (info.Int1 > 1) {
                int m = (h) % s3;
                if (m > s3 / 2) {
                    s = Math.Max(1, s - (s3 - m) / Math.Max(1, h / s3));
                }
            }
            // d and the card sizes are recomputed from the adjusted s. They must match because
            // polaroidImg is built from them.
            d = Math.Max(1, s / 20);
            s2 = s + 2 * d;
            s3 = s + d + d * timesD;

            Bitmap polaroidImg = MyImage.NewImage(srcImg, s2, s3);

            Graphics g = Graphics.FromImage(polaroidImg);
            g.SmoothingMode = SmoothingMode.None;
            mcGradient.Draw(g, new RectangleF(0, polaroidImg.Height - d * timesD, polaroidImg.Width, d * timesD));
            g.FillRectangle(Brushes.White, 0, 0, d, polaroidImg.Height - d * timesD + 1);
            g.FillRectangle(Brushes.White, 0, 0, polaroidImg.Width, d);
            g.FillRectangle(Brushes.White, polaroidImg.Width - d, 0, d, polaroidImg.Height - d * timesD + 1);
            g.Dispose(); g = null;
            CreateBlurImg(polaroidImg, d);

            if (initBackgroundColor) {
                if (!isOnline) info.Color2 = Utility.GetPixel(srcImg, 0, 0);
                initBackgroundColor = false;
            }
            // A clean copy of the background is kept in bgImg before cards are drawn on a clone.
            Utility.DisposeImage(ref bgImg);
            bgImg = Utility.GetBackGroundImage(srcImg, srcImg.Width, srcImg.Height, backGround, info.Color2, bgGradient, textureBrush);
            Bitmap polaroidBg = (Bitmap)bgImg.Clone();

            g = Graphics.FromImage(polaroidBg);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.InterpolationMode = InterpolationMode.HighQualityBilinear;
            g.PixelOffsetMode = PixelOffsetMode.Half;
            SolidBrush shadow = new SolidBrush(Color.FromArgb(60, 0, 0, 0));

            int row = 0;
            // Two extra rows so partial rows are covered. x0 and y0 centre the grid by splitting
            // the leftover pixels.
            int m2 = h / polaroidImg.Height + 2;
            int x0 = w % polaroidImg.Width / 2;
            int y0 = h % polaroidImg.Height / 2;
            // Marks cells deferred to the second pass so they are drawn on top of everything else.
            bool[,] near = new bool[info.Int1, m2];
            int nearCount = 0;

            for (int m = 0; m < m2; m++) {
                for (int n = 0; n < info.Int1; n++) {
                    near[n, m] = false;

                    int x = x0 + n * polaroidImg.Width;
                    int y = y0 + m * polaroidImg.Height;
                    // Cells whose card would run past the bottom edge are skipped without a draw.
                    if (x > polaroidBg.Width || y + polaroidImg.Height > polaroidBg.Height) continue;

                    // The chance of deferring or scattering a cell drops as more have been picked:
                    // with 4 columns and 2 picked, each test has odds 1 in 12.
                    int ran = info.Int1 * (nearCount + 1);
                    // row numbers cards in drawing order and is used as the caption index.
                    // Deferred cells get theirs in the second pass.
                    if (info.Bool4 && info.Int1 > 1 && Utility.Rand(rand, ran) == 0) {
                        near[n, m] = true;
                        nearCount++;
                    }
                    else if (info.Bool4 && info.Int1 > 3 && Utility.Rand(rand, ran) == 0) {
                        DrawBigPicture(n, m, row, x0, y0, w, h, s, d, g, srcImg, polaroidBg, polaroidImg, true, true);
                        nearCount++;
                        row++;
                    }
                    else {
                        DrawBigPicture(n, m, row, x0, y0, w, h, s, d, g, srcImg, polaroidBg, polaroidImg, false, false);
                        row++;
                    }
                }
            }
            // Deferred cells are drawn last, with drawLater set and near cleared, so
            // DrawBigPicture may push them up to a full card size away.
            for (int m = 0; m < m2; m++) {
                for (int n = 0; n < info.Int1; n++) {
                    if (!near[n, m]) continue;

                    DrawBigPicture(n, m, row, x0, y0, w, h, s, d, g, srcImg, polaroidBg, polaroidImg, true, false);

                    row++;
                }
            }

            shadow.Dispose();
            shadow = null;
            g.Dispose();
            g = null;
            Utility.DisposeImage(ref polaroidImg);

            return polaroidBg;
        }

        /// <summary>
        /// Draws one grid cell (column i, row j) as a card holding the source pixels it covers.
        /// With drawLater set the card is displaced and tilted more.
        /// </summary>
        private void DrawBigPicture(int i, int j, int k, int xOffset, int yOffset, int w, int h, int s, int d, Graphics g,
                Bitmap srcImg, Bitmap dstImg, Bitmap polaroidImg, bool drawLater, bool near) {
            int x = xOffset + i * polaroidImg.Width;
            int y = yOffset + j * polaroidImg.Height;
            int xr = 0;
            int yr = 0;
            float angle = 0;
            angle = info.Bool3 ? -5 + Utility.Rand(rand, 11) : 0;
            if (drawLater) {
                // Displacement is up to half a card, or, for one non-near card in five, up to a
                // full card in each direction.
                if (near || Utility.Rand(rand, 5) != 0) {
                    xr = -s / 2 + Utility.Rand(rand, s + 1);
                    yr = -s / 2 + Utility.Rand(rand, s + 1);
                }
                else {
                    xr = -s + Utility.Rand(rand, 2 * s + 1);
                    yr = -s + Utility.Rand(rand, 2 * s + 1);
                }
                if (Utility.Rand(rand, 4) == 0) {
                    angle = -40 + Utility.Rand(rand, 81);
                }
                else {
                    angle = -15 + Utility.Rand(rand, 31);
                }
            }
            // The photo window of this cell, clipped to the image so edge cells copy only real
            // pixels. The rest of the card stays white.
            Rectangle r1 = new Rectangle(x + d, y + d, s, s);
            r1.Intersect(new Rectangle(0, 0, w, h));
            Bitmap srcImg2 = MyImage.NewImage(polaroidImg, Color.White);
            Graphics g2 = Graphics.FromImage(srcImg2);
            // The source region is copied at (d, d), then the frame is laid over it and the
            // caption added before any bending.
            g2.DrawImage(srcImg, d, d, r1, GraphicsUnit.Pixel);
            g2.DrawImage(polaroidImg, 0, 0);
            DrawText(g2, k, new PointF(0, 0), srcImg2.Width, srcImg2.Height, d);
            g2.Dispose();
            g2 = null;

            // Bend strength comes from Utility.Rand(rand, 40, 21). The bent copy replaces the flat
            // one, which is disposed.
            if (info.Bool5) {
                bendImage.info.Int1 = Utility.Rand(rand, 40, 21);
                Bitmap img = bendImage.Apply(srcImg2);
                Utility.DisposeImage(ref srcImg2);
                srcImg2 = img;
            }

            PointF p = new PointF(x + xr, y + yr);
            // Rotation centre is the middle of the photo window, not of the whole card with its
            // taller strip.
            PointF center = new PointF(p.X + d + s / 2, p.Y + d + s / 2);
            DrawPolaroidImg(g, srcImg2, p, center, angle, d, d / 6.0f, Color.FromArgb(40, 0, 0, 0));
        }

        /// <summary>
        /// Disposes and removes the layer entries. With all false the newest entry is kept, which
        /// requires at least one entry, as the caller checks.
        /// </summary>
        private void ClearLayerInfo(bool all) {
            try {
                int n = all ? layerInfo.Count : layerInfo.Count - 1;
                for (int i = 0; i < n; i++) {
                    if (layerInfo[i] != null) Utility.DisposeImage(ref layerInfo[i].bm);
                }
                layerInfo.RemoveRange(0, n);
            }
            catch (Exception e) {
                MyMsgBox.ErrorBoxDev(e);
            }
        }

        /// <summary>
        /// Draws a single card, or a fanned stack of info.Int1 copies, on a background sized to
        /// allow for rotation. orgImg feeds Polaroid5's background, and srcImg is the card's photo.
        /// </summary>
        public Bitmap PolaroidEffect(Bitmap srcImg, Bitmap orgImg) {
            // The sepia copy is cached by size and drawn by CreatePolaroidImg in place of the
            // photo for these two types.
            if (effectType == EffectType.Polaroid3 || effectType == EffectType.EnvelopePolaroid) {
                if (sepiaImg != null) {
                    if (sepiaImg.Width != srcImg.Width || sepiaImg.Height != srcImg.Height) {
                        Utility.DisposeImage(ref sepiaImg);
                    }
                }
                if (sepiaImg == null) {
                    sepiaImg = new Sepia().Apply(srcImg);
                    new RedGreenBlue(-10, 5, -10, 0).Apply(ref sepiaImg);
                    new Grayscale(20).Apply(ref sepiaImg);
                }
            }

            // These types always show one upright card. The reset goes through the setters and
            // stays in the filter's settings.
            if (effectType == EffectType.Polaroid7 || effectType == EffectType.Polaroid8) {
                Count = 1;
                Angle = 0;
            }

            int w = srcImg.Width;
            int h = srcImg.Height;
            // Border width is a fortieth of width plus height: a 600x400 source gives d = 25.
            int d = Math.Max(1, (w + h) / 40);
            Bitmap polaroidImg;

            if ((effectType == EffectType.Polaroid7 || effectType == EffectType.Polaroid8) && info.Bool2) {
                Bitmap bw = new Grayscale().Apply(srcImg);
                polaroidImg = CreatePolaroidImg(bw, w, h, d, Color.White);
                Utility.DisposeImage(ref bw);
            }
            else {
                polaroidImg = CreatePolaroidImg(srcImg, w, h, d, Color.White);
            }

            Graphics g;

            // Caption is drawn before the corner pin so it distorts with the card. Later code
            // skips captions for these types for that reason.
            if (effectType == EffectType.EnvelopePolaroid || effectType == EffectType.Polaroid8) {
                g = Graphics.FromImage(polaroidImg);
                DrawText(g, 0, new PointF(0, 0), polaroidImg.Width, polaroidImg.Height, d);
                g.Dispose(); g = null;

                // Card corners are moved to the shape in pts[shapeIndex]. The distorted result
                // replaces the flat card.
                CornerPin cornerPin = new CornerPin();
                for (int i = 0; i < 4; i++) {
                    cornerPin.SetPointF(i, pts[shapeIndex, i]);
                }

                Bitmap img = cornerPin.Apply(polaroidImg);
                Utility.DisposeImage(ref polaroidImg);
                polaroidImg = img;
                // Fixed gentle bend for the distorted card types. Others draw a strength from
                // Utility.Rand(rand, 40, 21).
                bendImage.info.Int1 = 10;
            }
            else {
                bendImage.info.Int1 = Utility.Rand(rand, 40, 21);
            }

            // The shadow is built from the final card size, after any corner pin.
            CreateBlurImg(polaroidImg, d);

            w = polaroidImg.Width;
            h = polaroidImg.Height;
            // Leaves room for rotation: a 600x700 card gives bgW = 1300*11/8/2 = 893 and bgH =
            // 962.
            int bgW = (w + Math.Max(w, h)) * 11 / 8 / 2;
            int bgH = (h + Math.Max(w, h)) * 11 / 8 / 2;
            if (effectType == EffectType.Polaroid5) {
                bgW = w * 12 / 8;
                // Polaroid5's background is 1.5 times the card, ignoring all of the strip but one
                // d, so nested cards sit centred.
                bgH = (h - (timesD - 1) * d) * 12 / 8;
            }
            else if (effectType == EffectType.Polaroid7) {
                // Upright card types keep the card's aspect ratio, with at least 100 (Polaroid7)
                // or 200 (Polaroid8) pixels of margin in height.
                bgH = h + Math.Max(2 * d, 100);
                bgW = w * bgH / h;
            }
            else if (effectType == EffectType.Polaroid8) {
                bgH = h + Math.Max(4 * d, 200);
                bgW = w * bgH / h;
            }

            if (effectType != EffectType.Polaroid3 && effectType != EffectType.EnvelopePolaroid &&
                initBackgroundColor) {
                if (!isOnline) info.Color2 = Utility.GetPixel(srcImg, 0, 0);
                initBackgroundColor = false;
            }

            Bitmap polaroidBg;
            if (effectType == EffectType.Polaroid3) {
                // The canvas is rebuilt when the size or background colour changes, then cloned so
                // the cached copy stays unmarked.
                if (canvasImg != null && (bgW != canvasImg.Width || bgH != canvasImg.Height
                    || canvas.Color2 != info.Color2)) {
                    Utility.DisposeImage(ref canvasImg);
                }
                if (canvasImg == null) {
                    canvas.Color2 = info.Color2;
                    // The second canvas colour is slightly darker per channel: (200, 180, 160)
                    // becomes (185, 170, 155).
                    canvas.Color1 = Color.FromArgb(Math.Max(0, info.Color2.R - 15), Math.Max(0, info.Color2.G - 10),
                        Math.Max(0, info.Color2.B - 5));
                    canvasImg = MyImage.NewImage(srcImg, bgW, bgH, info.Color2);
                    canvas.Apply(ref canvasImg);
                }
                polaroidBg = (Bitmap)canvasImg.Clone();
            }
            else if (effectType == EffectType.Polaroid5) {
                // Polaroid5 stretches the original full image behind the card, which makes the
                // nesting effect.
                polaroidBg = new Resize(bgW, bgH, InterpolationMode.Bicubic).Apply(orgImg);
            }
            else if (effectType == EffectType.Polaroid7 || effectType == EffectType.Polaroid8) {
                polaroidBg = MyImage.NewImage(srcImg, bgW, bgH);
            }
            else {
                polaroidBg = Utility.GetBackGroundImage(srcImg, bgW, bgH, backGround, info.Color2, bgGradient, textureBrush);
            }
            Utility.DisposeImage(ref bgImg);
            bgImg = (Bitmap)polaroidBg.Clone();

            // img2 is the top card and carries the caption. polaroidImg is used for the cards
            // beneath, which stay uncaptioned.
            Bitmap img2 = polaroidImg;
            if (info.Bool5) {
                // With a single card, the caption is baked into the card before bending so text
                // and card bend together.
                if (info.Int1 == 1 || effectType == EffectType.Polaroid5) {
                    if (effectType != EffectType.EnvelopePolaroid &&
                        effectType != EffectType.Polaroid8) {
                        g = Graphics.FromImage(polaroidImg);
                        DrawText(g, 0, new PointF(0, 0), polaroidImg.Width, polaroidImg.Height, d);
                        g.Dispose(); g = null;
                    }

                    Bitmap img = bendImage.Apply(polaroidImg);
                    Utility.DisposeImage(ref polaroidImg);
                    polaroidImg = img;
                    img2 = polaroidImg;
                }
                else {
                    img2 = (Bitmap)polaroidImg.Clone();
                    if (effectType != EffectType.EnvelopePolaroid &&
                        effectType != EffectType.Polaroid8) {
                        g = Graphics.FromImage(img2);
                        DrawText(g, 0, new PointF(0, 0), polaroidImg.Width, polaroidImg.Height, d);
                        g.Dispose(); g = null;
                    }

                    Bitmap img = bendImage.Apply(polaroidImg);
                    Utility.DisposeImage(ref polaroidImg);
                    polaroidImg = img;
                    Bitmap img3 = bendImage.Apply(img2);
                    Utility.DisposeImage(ref img2);
                    img2 = img3;
                }
            }

            g = Graphics.FromImage(polaroidBg);
            Matrix m = new Matrix();
            PointF bgCenter = new PointF(bgW / 2, bgH / 2);
            PointF bgP = new PointF((bgW - w) / 2, (bgH - h) / 2);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.InterpolationMode = InterpolationMode.HighQualityBilinear;
            g.PixelOffsetMode = PixelOffsetMode.Half;

            // The card is shifted down by d and centred on itself, drawn over the envelope
            // artwork. The envelope is also added as its own layer.
            if (effectType == EffectType.EnvelopePolaroid) {
                bgP.Y = bgP.Y + d;
                bgCenter = new PointF(bgP.X + img2.Width / 2, bgP.Y + img2.Height / 2);

                if (envelopeImg == null) envelopeImg = MyImage.FromFile(FullPath("\\Resources\\Images\\envelope.png"));
                if (envelopeImg != null) {
                    Rectangle r = new Rectangle(2 * d, 2 * d, bgW - 4 * d, (bgW - 4 * d) * envelopeImg.Height / envelopeImg.Width);
                    g.DrawImage(envelopeImg, r, 0, 0, envelopeImg.Width, envelopeImg.Height, GraphicsUnit.Pixel);
                    layerInfo.Add(new LayerInfo((Bitmap)envelopeImg.Clone(), "Envelope", r.X, r.Y, r.Width, r.Height, 0));
                }

                DrawPolaroidImg(g, img2, bgP, bgCenter, startAngle, d, d / 6.0f, Color.FromArgb(40, 0, 0, 0));
            }
            else if (effectType == EffectType.Polaroid8) {
                DrawPolaroidImg(g, img2, bgP, bgCenter, startAngle, d, d / 6.0f, Color.FromArgb(40, 0, 0, 0));
            }
            else if (effectType == EffectType.Polaroid5) {
                DrawPolaroidImg(g, img2, bgP, bgCenter, startAngle, d, d / 6.0f, Color.FromArgb(40, 0, 0, 0));
                if (layerInfo.Count > 0) ClearLayerInfo(false);
            }
            #region Polaroid
            else {
                // Fan: back cards step by deltaAngle from topAngle. For 5 cards and startAngle 10,
                // delta = 6.6 and the back cards sit at -26.4, -19.8, -13.2 and -6.6, with the
                // front one at 13.2.
                if (info.Int1 > 3) {
                    float deltaAngle = (float)startAngle / (float)info.Int1 + 5 - (info.Int1 - 3) * 0.2f;
                    float topAngle = -deltaAngle * info.Int1 + deltaAngle;
                    for (int i = 0; i < info.Int1 - 1; i++)
                        DrawPolaroidImg(g, polaroidImg, bgP, bgCenter, topAngle + deltaAngle * i, d, d / 8.0f,
                        Color.FromArgb(60, 0, 0, 0));
                    DrawPolaroidImg(g, img2, bgP, bgCenter, topAngle + deltaAngle * (info.Int1 + 1), d,
                    d / 6.0f, Color.FromArgb(40, 0, 0, 0));
                }
                else if (info.Int1 == 3) {
                    // Back cards get darker, tighter shadows (alpha 80, then 60) than the front
                    // card (alpha 40), giving depth.
                    DrawPolaroidImg(g, polaroidImg, bgP, bgCenter, -startAngle - 10, d, d / 10.0f, Color.FromArgb(80, 0, 0, 0));
                    DrawPolaroidImg(g, polaroidImg, bgP, bgCenter, -startAngle / 2.0f - 5, d, d / 8.0f, Color.FromArgb(60, 0, 0, 0));
                    DrawPolaroidImg(g, img2, bgP, bgCenter, startAngle + 10, d, d / 6.0f, Color.FromArgb(40, 0, 0, 0));
                }
                else if (info.Int1 == 2) {
                    DrawPolaroidImg(g, polaroidImg, bgP, bgCenter, -startAngle - 7.5f, d, d / 8.0f, Color.FromArgb(60, 0, 0, 0));
                    DrawPolaroidImg(g, img2, bgP, bgCenter, startAngle + 7.5f, d, d / 6.0f, Color.FromArgb(40, 0, 0, 0));
                }
                else {
                    DrawPolaroidImg(g, img2, bgP, bgCenter, startAngle, d, d / 6.0f, Color.FromArgb(40, 0, 0, 0));
                }
            }
            #endregion

            // Unbent captions are drawn last on the background. g still holds the front card's
            // rotation from DrawPolaroidImg, so the text follows it.
            if (!info.Bool5 && effectType != EffectType.EnvelopePolaroid &&
                effectType != EffectType.Polaroid8) {
                DrawText(g, 0, bgP, img2.Width, img2.Height, d);
            }

            m.Dispose();
            m = null;
            g.Dispose();
            g = null;
            return polaroidBg;
        }

        /// <summary>
        /// Builds a card w+2d wide and h+d+d*timesD tall with the photo at (d, d). 600x400 with d
        /// 25 and timesD 3 gives 650x500.
        /// </summary>
        private Bitmap CreatePolaroidImg(Bitmap srcImg, int w, int h, int d, Color color) {
            Bitmap polaroidImg = MyImage.NewImage(srcImg, w + 2 * d, h + d + d * timesD, color);
            Graphics g = Graphics.FromImage(polaroidImg);
            g.SmoothingMode = SmoothingMode.None;
            // Only a white card gets the gradient strip, with white painted over everything above
            // it plus one pixel of overlap.
            if (color.R == 255 && color.G == 255 && color.B == 255) {
                mcGradient.Draw(g, new RectangleF(0, polaroidImg.Height - d * timesD, polaroidImg.Width, d * timesD));
                g.FillRectangle(Brushes.White, 0, 0, polaroidImg.Width, polaroidImg.Height - d * timesD + 1);
            }
            g.SmoothingMode = SmoothingMode.None;
            if ((effectType == EffectType.Polaroid3 || effectType == EffectType.EnvelopePolaroid) && sepiaImg != null) {
                g.DrawImage(sepiaImg, d, d);
            }
            else {
                // Same-size photos are drawn unscaled. Otherwise they are stretched into the w by
                // h window.
                if (srcImg.Width == w && srcImg.Height == h) {
                    g.DrawImage(srcImg, d, d);
                }
                else {
                    g.DrawImage(srcImg, new Rectangle(d, d, w, h), 0, 0, srcImg.Width, srcImg.Height, GraphicsUnit.Pixel);
                }
            }
            g.Dispose();
            g = null;

            return polaroidImg;
        }

        /// <summary>
        /// Builds and caches the blurred shadow for a card. It does nothing when the shadow flag
        /// info.Bool1 is off, and keeps the cached image when the size still matches.
        /// </summary>
        private void CreateBlurImg(Bitmap polaroidImg, int d) {
            if (!info.Bool1) return;

            try {
                // Padding of at least 50 pixels gives the blur room to fade out. DrawPolaroidImg
                // offsets by the same max(d, 50).
                d = Math.Max(d, 50);
                int w = polaroidImg.Width;
                int h = polaroidImg.Height;
                int w2 = w + 2 * d;
                int h2 = h + 2 * d;

                if (effectType == EffectType.EnvelopePolaroid || effectType == EffectType.Polaroid8) {
                    if (blurImg != null) {
                        if (blurImg.Width != w2 || blurImg.Height != h2) {
                            Utility.DisposeImage(ref blurImg);
                        }
                    }
                    if (blurImg == null) {
                        PointF[] dst = new PointF[4];
                        float max = BasicDistort.Max;
                        // Shadow corners follow the pinned shape scaled to the card. Points 3 and
                        // 2 are swapped so the polygon follows the quad's outline.
                        dst[0] = new PointF(d + pts[shapeIndex, 0].X * w / max, d + pts[shapeIndex, 0].Y * h / max);
                        dst[1] = new PointF(d + pts[shapeIndex, 1].X * w / max, d + pts[shapeIndex, 1].Y * h / max);
                        dst[2] = new PointF(d + pts[shapeIndex, 3].X * w / max, d + pts[shapeIndex, 3].Y * h / max);
                        dst[3] = new PointF(d + pts[shapeIndex, 2].X * w / max, d + pts[shapeIndex, 2].Y * h / max);

                        Bitmap bm = MyImage.NewImage(polaroidImg, w2, h2);
                        Graphics g = Graphics.FromImage(bm);
                        // This changes the colour of the shared shadowBrush, which later fills
                        // elsewhere also use.
                        shadowBrush.Color = Color.FromArgb(128, 0, 0, 0);
                        g.FillPolygon(shadowBrush, dst);
                        g.Dispose(); g = null;

                        // A bent card gets a shadow bent 1.5 times as strongly. Direction 1 is
                        // mapped to 0 and 2 and 3 kept, while other values leave the new bender's
                        // default.
                        if (info.Bool5) {
                            BendImage bendImage = new BendImage();
                            bendImage.info.Int1 = 3 * this.bendImage.info.Int1 / 2;
                            if (this.bendImage.info.List1 == 0) bendImage.info.List1 = 0;
                            else if (this.bendImage.info.List1 == 1) bendImage.info.List1 = 0;
                            else if (this.bendImage.info.List1 == 2) bendImage.info.List1 = 2;
                            else if (this.bendImage.info.List1 == 3) bendImage.info.List1 = 3;
                            bendImage.Apply(ref bm);
                        }

                        blurImg = new GaussianBlur(d).Apply(bm);
                        Utility.DisposeImage(ref bm);
                    }
                }
                else {
                    // A bent card's shadow is made d/2 shorter, so it tucks under the curled card.
                    if (info.Bool5) {
                        h2 = h + 3 * d / 2;
                    }
                    if (blurImg != null) {
                        if (blurImg.Width != w2 || blurImg.Height != h2) {
                            Utility.DisposeImage(ref blurImg);
                        }
                    }
                    if (blurImg == null) {
                        Bitmap bm = MyImage.NewImage(polaroidImg, w2, h2);
                        Graphics g = Graphics.FromImage(bm);
                        if (info.Bool5) {
                            g.FillRectangle(shadowBrush, d, d, w, Math.Max(1, h - d / 2));
                        }
                        else {
                            g.FillRectangle(shadowBrush, d, d, w, h);
                        }
                        g.Dispose(); g = null;
                        blurImg = new GaussianBlur(d).Apply(bm);
                        Utility.DisposeImage(ref bm);
                    }
                }
            }
            catch (Exception e) {
                MyMsgBox.ErrorBoxDev(e);
            }
        }

        /// <summary>
        /// Draws a card at p, rotated by angle about c, over its shadow, and records it as a layer.
        /// The rotation is left on g for later drawing.
        /// </summary>
        public void DrawPolaroidImg(Graphics g, Bitmap polaroidImg, PointF p, PointF c, float angle, int d, float di, Color color) {
            try {
                Matrix m = new Matrix();
                // Resetting first keeps rotations from earlier cards from compounding. Angle 0
                // then means an untransformed draw.
                g.ResetTransform();
                if (angle != 0) {
                    m.RotateAt(angle, c);
                    g.Transform = m;
                }

                if (info.Bool1) {
                    int d2 = (int)Math.Max(1, di);
                    // Without a cached blur, a flat shadow in color is offset by di (at least 1),
                    // and drawn shorter and lower for bent cards.
                    if (blurImg == null) {
                        SolidBrush shadow = new SolidBrush(color);
                        if (info.Bool5) {
                            g.FillRectangle(shadow, p.X + d2 / 2, p.Y + 4 * d2, polaroidImg.Width,
                            polaroidImg.Height - 3 * d2);
                        }
                        else {
                            g.FillRectangle(shadow, p.X + d2, p.Y + d2, polaroidImg.Width,
                                polaroidImg.Height);
                        }
                        shadow.Dispose();
                        shadow = null;
                    }
                    else {
                        // The blur image's padding is removed here by subtracting max(d, 50), so
                        // the shadow sits under the card, offset for bending and Direction.
                        int d3 = Math.Max(d, 50);
                        if (info.Bool5) {
                            if (effectType == EffectType.EnvelopePolaroid || effectType == EffectType.Polaroid8) {
                                if (Direction == DirectionType.Landscape) {
                                    if (blurImg.Height > blurImg.Width) {
                                        g.DrawImage(blurImg, p.X - d3, p.Y - d3 / 2 + d / 2);
                                    }
                                    else {
                                        g.DrawImage(blurImg, p.X - d3, p.Y - d3 / 2 + d);
                                    }
                                }
                                else if (Direction == DirectionType.Portrait) {
                                    g.DrawImage(blurImg, p.X - d3, p.Y - d3 + d);
                                }
                                else {
                                    g.DrawImage(blurImg, p.X - d3, p.Y - d3 + d / 2);
                                }
                            }
                            else {
                                g.DrawImage(blurImg, p.X - d3, p.Y - d3 / 2 + d / 2);
                            }
                        }
                        else {
                            g.DrawImage(blurImg, p.X - d3 + d2, p.Y - d3 + d2);
                        }
                    }
                }

                g.DrawImage(polaroidImg, p);
                // Layer names are numbered from the current layer count, e.g. the third entry
                // becomes "Polaroid3".
                layerInfo.Add(new LayerInfo(polaroidImg, "Polaroid" + (layerInfo.Count + 1).ToString(),
                    (int)p.X, (int)p.Y, angle, 100));

                m.Dispose();
                m = null;
            }
            catch (Exception e) {
                MyMsgBox.ErrorBoxDev(e);
            }
        }

        /// <summary>
        /// Draws caption text[index] in the card's bottom strip at p, using info.Color1 and the
        /// bold, italic and underline flags.
        /// </summary>
        private void DrawText(Graphics g, int index, PointF p, int w, int h, int d) {
            try {
                if (text == null || index >= text.Length || text[index] == null || text[index].Length == 0)
                    return;

                FontStyle style = FontStyle.Regular;
                if (bold) style |= FontStyle.Bold;
                if (italic) style |= FontStyle.Italic;
                if (underline) style |= FontStyle.Underline;
                Font font;
                // Font size is 1.5 d scaled by 1 + textSize/11, at least 4. With d 20 it is 30, 60
                // at textSize 11, and 4 at -10.
                float size = d * 3 / 2.0f;
                size *= 1.0f + textSize / 11.0f;
                size = Math.Max(4, size);
                if (familyName.Length == 0) {
                    font = Fonts.GetArialFont(size, style, GraphicsUnit.Pixel);
                }
                else {
                    font = Fonts.GetFont(familyName, size, style, GraphicsUnit.Pixel, null);
                }
                SolidBrush b = new SolidBrush(info.Color1);
                g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                format.LineAlignment = StringAlignment.Center;
                // The text box is the strip inset by d on both sides, timesD*d tall.
                g.DrawString(text[index], font, b, new RectangleF(p.X + d, p.Y + h - timesD * d, w - 2 * d, timesD * d), format);
                b.Dispose(); b = null;
            }
            catch (Exception e) {
                MyMsgBox.ErrorBoxDev(e);
            }
        }

        /// <summary>
        /// Makes shape row i the mirror image of row i - 1 across the width, swapping the left and
        /// right corners of each pair. Row 0 and out-of-range rows are left alone.
        /// </summary>
        private void FlipH(int i) {
            try {
                if (i <= 0 || i >= pts.GetLength(0)) return;

                float max = BasicDistort.Max;
                int j = i - 1;
                pts[i, 0] = new PointF(max - pts[j, 1].X, pts[j, 1].Y);
                pts[i, 1] = new PointF(max - pts[j, 0].X, pts[j, 0].Y);
                pts[i, 2] = new PointF(max - pts[j, 3].X, pts[j, 3].Y);
                pts[i, 3] = new PointF(max - pts[j, 2].X, pts[j, 2].Y);
            }
            catch (Exception e) {
                MyMsgBox.ErrorBoxDev(e);
            }
        }

        /// <summary>
        /// Appends count centres (1 to 5) to table row i at height h, advancing j. The horizontal
        /// order is shuffled so draw order, and thus overlap, varies between runs.
        /// </summary>
        private void AddRow(PointF[,] pts, int i, ref int j, int count, float h) {
            float L = 0.166f, LC = 0.2f, LCL = 0.25f, LCM = 0.33f,
                    LCR = 0.4f, C = 0.5f, RCL = 0.6f, RCM = 0.66f, RCR = 0.75f,
                    R = 0.8f, RR = 0.833f;

            // Other counts add nothing and leave j unchanged.
            if (count < 1 || count > 5) return;

            if (count == 1) pts[i, j++] = new PointF(C, h);
            else if (count == 2) {
                if (Utility.Rand(rand, 2) == 0) {
                    pts[i, j++] = new PointF(LCM, h);
                    pts[i, j++] = new PointF(RCM, h);
                }
                else {
                    pts[i, j++] = new PointF(RCM, h);
                    pts[i, j++] = new PointF(LCM, h);
                }
            }
            else if (count == 3) {
                // Three cards: the left-centre-right order gets 2 of 12 draws, its reverse 2, each
                // centre-first order 1, and left, right, centre the remaining 6.
                int ran = Utility.Rand(rand, 12);
                if (ran == 0 || ran == 1) {
                    pts[i, j++] = new PointF(LCL, h);
                    pts[i, j++] = new PointF(C, h);
                    pts[i, j++] = new PointF(RCR, h);
                }
                else if (ran == 2 || ran == 3) {
                    pts[i, j++] = new PointF(RCR, h);
                    pts[i, j++] = new PointF(C, h);
                    pts[i, j++] = new PointF(LCL, h);
                }
                else if (ran == 4) {
                    pts[i, j++] = new PointF(C, h);
                    pts[i, j++] = new PointF(LCL, h);
                    pts[i, j++] = new PointF(RCR, h);
                }
                else if (ran == 5) {
                    pts[i, j++] = new PointF(C, h);
                    pts[i, j++] = new PointF(RCR, h);
                    pts[i, j++] = new PointF(LCL, h);
                }
                else {
                    pts[i, j++] = new PointF(LCL, h);
                    pts[i, j++] = new PointF(RCR, h);
                    pts[i, j++] = new PointF(C, h);
                }
            }
            else if (count == 4) {
                pts[i, j++] = new PointF(LC, h);
                pts[i, j++] = new PointF(R, h);
                if (Utility.Rand(rand, 2) == 0) {
                    pts[i, j++] = new PointF(LCR, h);
                    pts[i, j++] = new PointF(RCL, h);
                }
                else {
                    pts[i, j++] = new PointF(RCL, h);
                    pts[i, j++] = new PointF(LCR, h);
                }
            }
            else if (count == 5) {
                // Five cards: the outer pair is placed first and the inner three follow in an
                // order picked by a cascade of draws.
                pts[i, j++] = new PointF(L, h);
                pts[i, j++] = new PointF(RR, h);
                if (Utility.Rand(rand, 5) == 0) {
                    pts[i, j++] = new PointF(C, h);
                    pts[i, j++] = new PointF(LCM, h);
                    pts[i, j++] = new PointF(RCM, h);
                }
                else if (Utility.Rand(rand, 4) == 0) {
                    pts[i, j++] = new PointF(C, h);
                    pts[i, j++] = new PointF(RCM, h);
                    pts[i, j++] = new PointF(LCM, h);
                }
                else if (Utility.Rand(rand, 3) == 0) {
                    pts[i, j++] = new PointF(LCM, h);
                    pts[i, j++] = new PointF(C, h);
                    pts[i, j++] = new PointF(RCM, h);
                }
                else if (Utility.Rand(rand, 2) == 0) {
                    pts[i, j++] = new PointF(RCM, h);
                    pts[i, j++] = new PointF(C, h);
                    pts[i, j++] = new PointF(LCM, h);
                }
                else {
                    pts[i, j++] = new PointF(LCM, h);
                    pts[i, j++] = new PointF(RCM, h);
                    pts[i, j++] = new PointF(C, h);
                }
            }
        }
    }
}
