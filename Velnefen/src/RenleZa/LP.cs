using System;
using System.Collections.Generic;
using System.Text;

namespace RenleZa
{
    /// <summary>
    /// Texts of the interface. The text of a LanguageItem or an EffectType is its member name in
    /// plain English, words split ("BrooklynBridge1" is "Brooklyn Bridge 1"); every language gets
    /// that same text. It also gives the place of a command in the menus (Parent, Menulevel) and
    /// the kind of dialog an effect opens (GetPreviewIndex).
    /// </summary>
    public class LP
    {
        // Names of parameters and their tool tips, used by effects as LanguageItem keys.
        public const LanguageItem BackgroundColorRadio = LanguageItem.BackgroundColorRadio;
        public const LanguageItem BackgroundMainColor = LanguageItem.BackgroundMainColor;
        public const LanguageItem BackgroundText = LanguageItem.BackgroundText;
        public const LanguageItem Blueprint = LanguageItem.Blueprint;
        public const LanguageItem BlueprintToolTip = LanguageItem.BlueprintToolTip;
        public const LanguageItem BrickColorToolTip = LanguageItem.BrickColorToolTip;
        public const LanguageItem BrickLayout = LanguageItem.BrickLayout;
        public const LanguageItem CobblestoneLayout = LanguageItem.CobblestoneLayout;
        public const LanguageItem Color = LanguageItem.Color;
        public const LanguageItem ColorFrame = LanguageItem.ColorFrame;
        public const LanguageItem ColorVariation = LanguageItem.ColorVariation;
        public const LanguageItem ContentText = LanguageItem.ContentText;
        public const LanguageItem DensityText = LanguageItem.DensityText;
        public const LanguageItem Draw = LanguageItem.Draw;
        public const LanguageItem Glossy = LanguageItem.Glossy;
        public const LanguageItem GrainText = LanguageItem.GrainText;
        public const LanguageItem Hexagon = LanguageItem.Hexagon;
        public const LanguageItem Horizontal = LanguageItem.Horizontal;
        public const LanguageItem House = LanguageItem.House;
        public const LanguageItem IsScratchesText = LanguageItem.IsScratchesText;
        public const LanguageItem LineColorToolTip = LanguageItem.LineColorToolTip;
        public const LanguageItem MixedSpanLayout = LanguageItem.MixedSpanLayout;
        public const LanguageItem MortarColorToolTip = LanguageItem.MortarColorToolTip;
        public const LanguageItem MortarWidth = LanguageItem.MortarWidth;
        public const LanguageItem NormalBrickLayout = LanguageItem.NormalBrickLayout;
        public const LanguageItem Pavement = LanguageItem.Pavement;
        public const LanguageItem Percent = LanguageItem.Percent;
        public const LanguageItem PizzaLayout = LanguageItem.PizzaLayout;
        public const LanguageItem RandomColorsToolTip = LanguageItem.RandomColorsToolTip;
        public const LanguageItem RedGreen = LanguageItem.RedGreen;
        public const LanguageItem RenderOptions = LanguageItem.RenderOptions;
        public const LanguageItem RenderingMode = LanguageItem.RenderingMode;
        public const LanguageItem Size = LanguageItem.Size;
        public const LanguageItem SizeText = LanguageItem.SizeText;
        public const LanguageItem TilesToolTip = LanguageItem.TilesToolTip;
        public const LanguageItem WaterDropCenter = LanguageItem.WaterDropCenter;
        public const LanguageItem WaterDropDirect = LanguageItem.WaterDropDirect;
        public const LanguageItem WaterDropRotate = LanguageItem.WaterDropRotate;
        public const LanguageItem WaterDropSize = LanguageItem.WaterDropSize;
        public const LanguageItem WidthScale = LanguageItem.WidthScale;
        public const LanguageItem WildBrickLayout = LanguageItem.WildBrickLayout;
        public const LanguageItem degree = LanguageItem.degree;
        public const LanguageItem fallPattern = LanguageItem.fallPattern;
        public const LanguageItem percent = LanguageItem.percent;
        public const LanguageItem px = LanguageItem.px;
        public const LanguageItem seaPattern = LanguageItem.seaPattern;

        /// <summary>
        /// Top menus of the main window, outermost first. A command whose name starts with one
        /// of them ("FileOpen", "EffectsArtistic") sits in that menu; Layer... commands sit in
        /// Layers.
        /// </summary>
        private static readonly string[] menus = { "File", "Edit", "View", "Image", "Layers", "Layer", "Selection", "Path", "Text", "Tools", "Animation", "Options", "Help", "HowDoI", "Effects" };

        // Commands whose names tell no menu, each followed by the menu that holds it.
        private static readonly string[] homes = { "Template", "File", "RepeatLastAction", "Edit", "ASE_COLOR_PALETTES", "Edit", "SlideShow", "View",
            "MagicPen", "Tools", "ClipArtPen", "Tools", "MagicDesigner", "Tools",
            "Crop", "Image", "CropNonRectangular", "Image", "Rotate90", "Image", "Rotate180", "Image", "Rotate270", "Image", "RotateByAngle", "Image",
            "FlipHorizontal", "Image", "FlipX", "Image", "FlipY", "Image", "CanvasSize", "Image", "Resize", "Image", "CmdConvertToRasterLayer", "Layers",
            "EffectBrowser", "Effects", "VelnefenWarhol", "Effects", "Multiply", "Effects", "D3Object", "Effects", "UltimateFractal", "Effects",
            "MandelbrotFractal", "Effects", "JuliaFractal", "Effects", "ClipArt", "Effects", "OrganizeClipArt", "Effects",
            "PhotoCollage", "EffectsCollage", "_PLANET", "EffectsRender", "_PLANET_NO_RING", "EffectsRender", "_PLANET_RING", "EffectsRender" };

        /// <summary>
        /// The groups of the Effects menu, each followed by the words that put an effect in it: a
        /// word (or words) of the effect's name or, where no group has one, of the name of the
        /// class that serves it. The first group with such a word wins; an effect none places is
        /// in EffectsSpecial.
        /// </summary>
        private static readonly string[][] effectGroups = {
            new string[] { "EffectsPolaroid", "Polaroid", "Holga" },
            new string[] { "EffectsFrame", "Frame", "Gallery Wrap" },
            new string[] { "EffectsReflection", "Reflection", "Stained Glass" },
            new string[] { "EffectsKaleidoscope", "Kaleidoscope", "Mirror" },
            new string[] { "EffectsMosaic", "Mosaic", "Pixelate", "Lego", "Puzzle" },
            new string[] { "EffectsCollage", "Collage", "Panels", "Galatea" },
            new string[] { "EffectsTessellation", "Tessellation", "Tiles", "Escher", "Honeycomb", "Triangles", "Seamless", "Layers" },
            new string[] { "EffectsFlags", "Flag", "Flags" },
            new string[] { "EffectsTypographic", "Typo", "Typographic", "Text", "Ascii", "Letter", "Writing" },
            new string[] { "EffectsBlur", "Blur", "Smooth", "Mean", "Median", "Despeckle", "Tilt Shift", "Sharpen", "Unsharp Mask" },
            new string[] { "EffectsEdge", "Edge", "Edges", "Sobel", "Laplace", "Canny", "Contour", "Outline" },
            new string[] { "EffectsTwoColors", "Two Colors", "Duotone", "Threshold", "Dithering" },
            new string[] { "EffectsRender", "Render", "Gradient", "Cloud", "Clouds", "Stars", "Rays", "Rain", "Snow", "Fire", "Lights", "Checkerboard", "Stripes", "Confetti", "Splatters" },
            new string[] { "EffectsTexture", "Texture", "Canvas", "Sand", "Brick", "Wall", "Cracked", "Paper", "Noise", "Woven" },
            new string[] { "EffectsColors", "Color", "Colors", "Colored", "Hue", "HSL", "Levels", "Curves", "Brightness", "Gamma", "Grayscale", "Sepia", "Invert",
                "Posterize", "Solarize", "Channel", "Channels", "Red Green Blue", "Red Eye", "Cyan", "Dodge" },
            new string[] { "EffectsDistort", "Warp", "Bulge", "Twist", "Swirl", "Ripple", "Waves", "Polar", "Sphere", "Bend", "Fold", "Shift", "Skew", "Offset", "Glass",
                "Lens", "Cube", "Curled", "Curls", "Droste", "Shatter", "Photobend", "Photofold", "Inside Out", "Corner Pin", "Water Drop", "Water Drops" },
            new string[] { "EffectsDesign", "Maze", "Meander", "Shape", "Ellipse", "Pattern", "Lines", "Squares", "Circles" },
            new string[] { "EffectsStylize", "Emboss", "Engraved", "Relief", "Extrude", "Wind", "Neon", "Glow", "Halftone", "Dots", "Vectorize", "Vector", "Vectra", "Blueprint" },
            new string[] { "EffectsArtistic", "Art", "Pop", "Painting", "Sketch", "Pencil", "Impressionism", "Cubism", "Pointillism", "Graffiti", "Stencil", "Ink", "Pen",
                "Banksy", "Lichtenstein", "Klee", "Mondriaan" } };

        // Most items a menu shows: Mono's menus do not scroll, and a 900 pixel screen holds about 38.
        private const int MaxMenuItems = 35;

        // Effects with a dialog of their own (PreviewHandler.Preview1).
        private static readonly string[] effectDialogs = { "AsciiArt", "BasicEffect", "NeonGlow2", "Curves", "Levels", "Flags", "PictureFrame", "GalleryWrap", "GridLines",
            "TomSlaughtersLetterArt", "JazzLandscape", "ManhattanMuralArt", "TestPatternArt", "TimelessArt", "Relief3", "Relief", "Lichtenstein", "MazeFromClipArt", "MCEscher",
            "LinearGradient", "MCGradient", "MCShape", "Shape", "ShapeSquares", "Pow", "Tada", "Confetti", "Triangles", "Tiles3", "Layers", "Texture",
            "CustomFilter", "Watermark" };
        // Effects whose dialog hands back a finished bitmap (PreviewHandler.Preview2).
        private static readonly string[] bitmapDialogs = { "PopArtGalatea", "GrammyArt", "GrammyArtSuperRemix", "GrammyArtFilter", "GrammyArtRemix", "TypographyMosaic", "Puzzle",
            "PolaroidMirror90", "Polaroid90Rotated", "PolaroidMirror180", "Polaroid", "PolaroidRotated", "PolaroidMirror270", "Polaroid90", "Vectorize", "VectorPopArt" };
        // Effects that go through the threshold dialog.
        private static readonly string[] thresholdDialogs = { "OilPainting" };

        private const int NoEffect = int.MinValue;
        private static Dictionary<EffectType, int> previewIndex = new Dictionary<EffectType, int>();
        private static Dictionary<EffectType, string> classNames = new Dictionary<EffectType, string>();
        private static Dictionary<EffectType, string> menuParts = null;
        private static EffectType[] brushEffectTypes = null;
        private static bool buildingBrushEffectTypes = false;

        private int language;

        public LP(int language)
        {
            this.language = language;
        }

        public string Text(LanguageItem item)
        {
            return Text(language, item);
        }

        public string Name(EffectType effectType)
        {
            return Name(language, effectType);
        }

        /// <summary>
        /// The text of a command in its menu: its name without the name of the menu it is in
        /// ("FileOpen" in File is "Open").
        /// </summary>
        public string MenuName(EffectType effectType)
        {
            EffectType parent = Parent(effectType);
            string name = effectType.ToString();
            if (parent != EffectType.Null && name.StartsWith(MenuPrefix(parent)))
                return SplitWords(name.Substring(MenuPrefix(parent).Length));
            return Name(language, effectType);
        }

        public static string Text(int language, LanguageItem item)
        {
            // A key for a name ("RasterLayerName") gives the name itself.
            string name = item.ToString();
            return SplitWords(name.EndsWith("Name") && name.Length > 4 ? name.Remove(name.Length - 4) : name);
        }

        public static string Text(int language, int item)
        {
            return Text(language, (LanguageItem)item);
        }

        public static string Name(int language, EffectType effectType)
        {
            return SplitWords(effectType.ToString());
        }

        /// <summary>
        /// Help text of an effect; "&lt;name&gt;" stands for its name.
        /// </summary>
        public static string Description(int language, EffectType effectType)
        {
            return "<name>";
        }

        /// <summary>
        /// The options of an effect for its help page: none are kept.
        /// </summary>
        public static string Options(EffectType effectType)
        {
            return "";
        }

        public static LanguageType GetLanguageType(int language)
        {
            return Enum.IsDefined(typeof(LanguageType), language) ? (LanguageType)language : LanguageType.English;
        }

        /// <summary>
        /// The menu that holds a command; Null for a top menu and for a command in no menu. A
        /// command named in homes sits in the menu given there, an effect (one the filter
        /// collection builds) in its group of the Effects menu, any other command in the menu its
        /// name starts with.
        /// </summary>
        public static EffectType Parent(EffectType effectType)
        {
            string name = effectType.ToString();
            // Layers is also an effect kind (Tessellation); as such it sits in its effect group.
            if (Array.IndexOf(menus, name) >= 0 && (name != "Layers" || DialogKind(effectType) == NoEffect))
                return EffectType.Null;
            EffectType parent;
            int home = Array.IndexOf(homes, name);
            if (home >= 0 && home % 2 == 0)
                return (EffectType)Enum.Parse(typeof(EffectType), homes[home + 1]);
            if (DialogKind(effectType) != NoEffect)
            {
                string className;
                lock (previewIndex)
                {
                    classNames.TryGetValue(effectType, out className);
                }
                string group = EffectGroup(name);
                if (group == null && className != null)
                    group = EffectGroup(className);
                return (EffectType)Enum.Parse(typeof(EffectType), group ?? "EffectsSpecial");
            }
            for (int i = 0; i < menus.Length; i++)
            {
                if (name.Length > menus[i].Length && name.StartsWith(menus[i]) && !char.IsLower(name[menus[i].Length]))
                {
                    if ((menus[i] == "Layer" && Enum.TryParse("Layers", out parent)) || Enum.TryParse(menus[i], out parent))
                        return parent;
                }
            }
            return EffectType.Null;
        }

        // The group of effectGroups one of whose words is a word of name; null for none.
        private static string EffectGroup(string name)
        {
            string words = " " + SplitWords(name) + " ";
            foreach (string[] group in effectGroups)
            {
                for (int i = 1; i < group.Length; i++)
                {
                    if (words.Contains(" " + group[i] + " "))
                        return group[0];
                }
            }
            return null;
        }

        /// <summary>
        /// The item of its group an effect is listed under when the group has more effects than
        /// a menu shows, named by the first letters of its first and last effect ("A - F"); ""
        /// where the group shows whole. Such a group is cut, in the order of the effects' names,
        /// into as few parts of equal size as fit.
        /// </summary>
        public static string MenuPart(EffectType effectType)
        {
            if (menuParts == null)
            {
                Dictionary<EffectType, List<string>> groups = new Dictionary<EffectType, List<string>>();
                foreach (EffectType member in Enum.GetValues(typeof(EffectType)))
                {
                    EffectType group = Parent(member);
                    if (Parent(group) == EffectType.Effects)
                    {
                        if (!groups.ContainsKey(group))
                            groups[group] = new List<string>();
                        if (!groups[group].Contains(member.ToString()))
                            groups[group].Add(member.ToString());
                    }
                }
                Dictionary<EffectType, string> parts = new Dictionary<EffectType, string>();
                foreach (List<string> effects in groups.Values)
                {
                    effects.Sort(delegate(string a, string b) { return string.Compare(SplitWords(a), SplitWords(b)); });
                    int count = (effects.Count + MaxMenuItems - 1) / MaxMenuItems;
                    int size = (effects.Count + count - 1) / count;
                    for (int i = 0; i < effects.Count; i++)
                    {
                        int last = Math.Min(effects.Count, (i / size + 1) * size) - 1;
                        string part = count == 1 ? "" : char.ToUpperInvariant(effects[i / size * size][0]) + " - " + char.ToUpperInvariant(effects[last][0]);
                        parts[(EffectType)Enum.Parse(typeof(EffectType), effects[i])] = part;
                    }
                }
                menuParts = parts;
            }
            string text;
            return menuParts.TryGetValue(effectType, out text) ? text : "";
        }

        /// <summary>
        /// How deep a command sits in the menus: 0 for a top menu, 1 for a command in one, 2 for
        /// an effect in a group of the Effects menu.
        /// </summary>
        public static int Menulevel(EffectType effectType)
        {
            int level = 0;
            for (EffectType parent = Parent(effectType); parent != EffectType.Null && level < 10; parent = Array.IndexOf(menus, parent.ToString()) >= 0 ? EffectType.Null : Parent(parent))
                level++;
            return level;
        }

        /// <summary>
        /// The dialog an effect opens: -1 its own dialog, -2 a dialog that hands back a bitmap,
        /// -3 the threshold dialog, 1 PreviewForm1 for an effect with parameters and 0 (apply at
        /// once) for one without or for a command that is no effect.
        /// </summary>
        public static int GetPreviewIndex(EffectType effectType)
        {
            int index = DialogKind(effectType);
            return index == NoEffect ? 0 : index;
        }

        private static int DialogKind(EffectType effectType)
        {
            int index;
            lock (previewIndex)
            {
                if (previewIndex.TryGetValue(effectType, out index))
                    return index;
            }
            string name = effectType.ToString();
            if (Array.IndexOf(effectDialogs, name) >= 0)
                index = -1;
            else if (Array.IndexOf(bitmapDialogs, name) >= 0)
                index = -2;
            else if (Array.IndexOf(thresholdDialogs, name) >= 0)
                index = -3;
            else
            {
                index = NoEffect;
                IFilter filter = null;
                try
                {
                    filter = new PopArtLibrary.FilterCollection().GetFilter(effectType);
                    if (filter != null)
                    {
                        index = HasParameters(filter.GetFilterInfo()) ? 1 : 0;
                        lock (previewIndex)
                        {
                            classNames[effectType] = filter.GetType().Name;
                        }
                    }
                }
                catch
                {
                }
                if (filter != null)
                    filter.Dispose();
            }
            lock (previewIndex)
            {
                previewIndex[effectType] = index;
            }
            return index;
        }

        private static bool HasParameters(FilterInfo info)
        {
            if (info == null)
                return false;
            foreach (object[] pars in new object[][] { info.intPar, info.boolPar, info.colorPar, info.listPar, info.stringPar })
            {
                if (pars != null && Array.Exists(pars, delegate(object par) { return par != null; }))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The effects a brush can paint with: every effect the filter collection builds that
        /// works from its parameters alone (no dialog of its own). Asked again while it is being
        /// worked out (a brush among those effects asks for it), it is empty.
        /// </summary>
        public static EffectType[] BrushEffectTypes()
        {
            if (brushEffectTypes != null)
                return brushEffectTypes;
            if (buildingBrushEffectTypes)
                return new EffectType[0];
            buildingBrushEffectTypes = true;
            List<EffectType> list = new List<EffectType>();
            foreach (EffectType effectType in Enum.GetValues(typeof(EffectType)))
            {
                int kind = DialogKind(effectType);
                if (!list.Contains(effectType) && (kind == 0 || kind == 1))
                    list.Add(effectType);
            }
            brushEffectTypes = list.ToArray();
            buildingBrushEffectTypes = false;
            return brushEffectTypes;
        }

        private static string MenuPrefix(EffectType menu)
        {
            return menu.ToString() == "Layers" ? "Layer" : menu.ToString();
        }

        /// <summary>
        /// A member name in plain English: the key kind and control name parts of the names
        /// (prefixes MSG_, COMMENT_, IDM_, TRID_, DESC_, TOOLTIP_, LP_, id_, lang_ and lbl, label,
        /// mnu, item, chk, btn, l, m before a capital; suffixes _Text, _TT, _comment, ToolTip,
        /// Tooltip, _TOOLTIP) left off, a name in capitals longer than three letters
        /// ("BRUSHFRAME", "GRID_LINES") in small letters; then words are split at underscores and
        /// where a capital, a number or a letter after a number starts a word.
        /// </summary>
        public static string SplitWords(string name)
        {
            foreach (string prefix in new string[] { "MSG_", "COMMENT_", "IDM_", "TRID_", "DESC_", "TOOLTIP_", "LP_", "id_", "lang_", "lbl", "label", "Label", "mnu", "item", "chk", "btn", "l", "m" })
            {
                if (name.StartsWith(prefix) && name.Length > prefix.Length && (prefix.EndsWith("_") || char.IsUpper(name[prefix.Length])))
                    name = name.Substring(prefix.Length);
            }
            foreach (string suffix in new string[] { "_Text", "_TT", "_comment", "ToolTip", "Tooltip", "_TOOLTIP" })
            {
                if (name.EndsWith(suffix) && name.Length > suffix.Length)
                    name = name.Substring(0, name.Length - suffix.Length);
            }
            if (name == name.ToUpperInvariant() && (name.Contains("_") || name.Length > 3))
                name = name.ToLowerInvariant();
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < name.Length; i++)
            {
                char c = name[i];
                if (c == '_')
                {
                    sb.Append(' ');
                    continue;
                }
                if (i > 0 && name[i - 1] != '_')
                {
                    char p = name[i - 1];
                    bool upperStart = char.IsUpper(c) && (char.IsLower(p) || char.IsDigit(p) || (i + 1 < name.Length && char.IsUpper(p) && char.IsLower(name[i + 1])));
                    bool digitStart = char.IsDigit(c) && char.IsLetter(p);
                    bool afterDigit = char.IsLetter(c) && char.IsDigit(p);
                    if (upperStart || digitStart || afterDigit)
                        sb.Append(' ');
                }
                sb.Append(c);
            }
            string text = sb.ToString().Trim();
            return text.Length == 0 ? text : char.ToUpperInvariant(text[0]) + text.Substring(1);
        }
    }
}
