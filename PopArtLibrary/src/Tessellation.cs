/*
 * Sets up a tiled-pattern filter whose parameters depend on the variant passed to the constructor
 * and on isOnline. Every variant gets scale, inverse, three colours and a variety list; Advanced
 * and Tiles3 add an angular switch, and online builds add a preset list. Presets are
 * comma-separated rows that info.Open loads into the parameters. RandomValues either randomizes
 * everything or loads a preset row, and then overrides the scale and both named colours. The menu
 * methods step through Preset entries, and naming an entry loads it, so the current settings
 * change while the menu is built.
 */
using System.Drawing;
using System.Drawing.Imaging;
using ColorSpace;
using RenleZa;

namespace PopArtLibrary
{
    public partial class Tessellation : Filter
    {
        /// <summary>
        /// Passed as the final argument to every info.Initialize call in Init, in the online and
        /// offline branches alike.
        /// </summary>
        public const int MAX_SIZE = 40;
        /// <summary>
        /// Row for Basic and Triangles. info.Open reads its fields in order, so that order must
        /// keep matching the parameter order of the matching Initialize call.
        /// </summary>
        string[] preset1 = { "1,4,True,#000000,#FFFFFF,9,0" };

        /// <summary>
        /// Advanced rows carry one more boolean than the other variants, matching the angular
        /// parameter only the Advanced variant declares.
        /// </summary>
        string[] preset2 = { "1,2,True,False,#000000,#FFFFFF,8,0" };

        /// <summary>
        /// Rows for every variant other than Basic, Triangles, Advanced and Tiles3. The row count
        /// sets the upper bound of that group's online preset list, so adding a row widens the
        /// range.
        /// </summary>
        string[] preset3 = { "3,4,False,#000000,#FFFFFF,20,0",
                             "0,7,False,#FFA200,#FFFFFF,14,0",
                             "0,6,False,#BE5D5D,#FFFFFF,13,0",
                             "0,6,True,#256EB9,#FFFFFF,9,0",
                             "0,5,False,#FFC900,#FFFFFF,7,0",
                             "2,4,False,#000000,#FFFFFF,10,0",
                             "0,4,True,#F66370,#FFFFFF,14,0",
                             "0,4,True,#CD530B,#FFFFFF,15,0",
                             "0,4,False,#C9AB10,#FFFFFF,9,0"
        };

        /// <summary>
        /// Reads effectType, so it must run after that field is set. The three variant groups
        /// differ in the angular switch and in the variety default and range: 1 in 1..10, 2 in
        /// 1..10, and 4 in 2..20. Scale is 8 in 1..100 for all of them.
        /// </summary>
        public override void Init()
        {
            // The online branches pass an extra true flag to the border and background colours and
            // extra arguments to variety. The offline branches omit these and leave the preset
            // slot null.
            if (isOnline)
            {
                // Online variants also expose a preset list whose range is 0 to the last index of
                // the variant's preset array; with one preset, as in preset1, that range is 0..0.
                if (effectType == EffectType.Basic || effectType == EffectType.Triangles)
                    info.Initialize(effectType, false, true, true,
                        new IntParameter(LanguageItem.scale, 8, 1, 100, msgScale), null, null, null, null,
                        new BoolParameter(LanguageItem.inverse, false, msgInverseColor),
                        null, null, null, null,
                        new ColorParameter(LanguageItem.borderColor, Color.Black, msgSeparateColor, true),
                        new ColorParameter(LanguageItem.background, Color.White, msgBackground, true),
                        new ColorParameter(LanguageItem.complementColor, Color.LightGray, msgComplementColor0),
                        null, null,
                        new ListParameter(LanguageItem.variety, 1, 1, 10, msgVariety, "", true),
                        new ListParameter(LanguageItem.preset, 0, 0, preset1.Length - 1, msgPreset),
                        MAX_SIZE);
                else if (effectType == EffectType.Advanced || effectType == EffectType.Tiles3)
                    info.Initialize(effectType, false, true, true,
                        new IntParameter(LanguageItem.scale, 8, 1, 100, msgScale), null, null, null, null,
                        new BoolParameter(LanguageItem.inverse, false, msgInverseColor),
                        new BoolParameter(LanguageItem.angular, false, msgAngularEffect), null, null, null,
                        new ColorParameter(LanguageItem.borderColor, Color.Black, msgSeparateColor, true),
                        new ColorParameter(LanguageItem.background, Color.White, msgBackground, true),
                        new ColorParameter(LanguageItem.complementColor, Color.LightGray, msgComplementColor0),
                        null, null,
                        new ListParameter(LanguageItem.variety, 2, 1, 10, msgVariety, "", true),
                        new ListParameter(LanguageItem.preset, 0, 0, preset2.Length - 1, msgPreset),
                        MAX_SIZE);
                else
                    info.Initialize(effectType, false, true, true,
                        new IntParameter(LanguageItem.scale, 8, 1, 100, msgScale), null, null, null, null,
                        new BoolParameter(LanguageItem.inverse, false, msgInverseColor),
                        null, null, null, null,
                        new ColorParameter(LanguageItem.borderColor, Color.Black, msgSeparateColor, true),
                        new ColorParameter(LanguageItem.background, Color.White, msgBackground, true),
                        new ColorParameter(LanguageItem.complementColor, Color.LightGray, msgComplementColor0),
                        null, null,
                        new ListParameter(LanguageItem.variety, 4, 2, 20, msgVariety, "", true),
                        new ListParameter(LanguageItem.preset, 0, 0, preset3.Length - 1, msgPreset),
                        MAX_SIZE);
            }
            else
            {
                // Offline variants have no preset parameter; presets are used only by
                // RandomValues.
                if (effectType == EffectType.Basic || effectType == EffectType.Triangles)
                    info.Initialize(effectType, false, true, true,
                        new IntParameter(LanguageItem.scale, 8, 1, 100, msgScale), null, null, null, null,
                        new BoolParameter(LanguageItem.inverse, false, msgInverseColor),
                        null, null, null, null,
                        new ColorParameter(LanguageItem.borderColor, Color.Black, msgSeparateColor),
                        new ColorParameter(LanguageItem.background, Color.White, msgBackground),
                        new ColorParameter(LanguageItem.complementColor, Color.LightGray, msgComplementColor0),
                        null, null,
                        new ListParameter(LanguageItem.variety, 1, 1, 10, msgVariety),
                        null,
                        MAX_SIZE);
                else if (effectType == EffectType.Advanced || effectType == EffectType.Tiles3)
                    info.Initialize(effectType, false, true, true,
                        new IntParameter(LanguageItem.scale, 8, 1, 100, msgScale), null, null, null, null,
                        new BoolParameter(LanguageItem.inverse, false, msgInverseColor),
                        new BoolParameter(LanguageItem.angular, false, msgAngularEffect), null, null, null,
                        new ColorParameter(LanguageItem.borderColor, Color.Black, msgSeparateColor),
                        new ColorParameter(LanguageItem.background, Color.White, msgBackground),
                        new ColorParameter(LanguageItem.complementColor, Color.LightGray, msgComplementColor0),
                        null, null,
                        new ListParameter(LanguageItem.variety, 2, 1, 10, msgVariety),
                        null,
                        MAX_SIZE);
                else
                    info.Initialize(effectType, false, true, true,
                        new IntParameter(LanguageItem.scale, 8, 1, 100, msgScale), null, null, null, null,
                        new BoolParameter(LanguageItem.inverse, false, msgInverseColor),
                        null, null, null, null,
                        new ColorParameter(LanguageItem.borderColor, Color.Black, msgSeparateColor),
                        new ColorParameter(LanguageItem.background, Color.White, msgBackground),
                        new ColorParameter(LanguageItem.complementColor, Color.LightGray, msgComplementColor0),
                        null, null,
                        new ListParameter(LanguageItem.variety, 4, 2, 20, msgVariety),
                        null,
                        MAX_SIZE);
            }
        }

        /// <summary>
        /// The result depends on isOnline and on the variant group, but every path ends with the
        /// same two colour picks.
        /// </summary>
        public override void RandomValues()
        {
            if (isOnline)
            {
                // After randomizing every parameter, scale is narrowed to the 4..9 call range and
                // inverse is turned off.
                info.RandomValues(rand);
                info.Int1 = Utility.Rand(rand, 4, 9);
                info.Bool1 = false;
            }
            else
            {
                // Each offline group draws from its own preset array, using the same variant
                // grouping as Init.
                if (effectType == EffectType.Basic || effectType == EffectType.Triangles)
                {
                    // Loading a preset first lets the scale and colour overrides below replace its
                    // values; in the reverse order the preset would overwrite them.
                    info.Open(preset1[Utility.Rand(rand, preset1.Length)]);
                    info.Int1 = Utility.Rand(rand, 4, 7);
                }
                else if (effectType == EffectType.Advanced || effectType == EffectType.Tiles3)
                {
                    info.Open(preset2[Utility.Rand(rand, preset2.Length)]);
                    // Advanced and Tiles3 use a wider scale call range, 2 to 9, than the other
                    // offline groups, which use 4 to 7.
                    info.Int1 = Utility.Rand(rand, 2, 9);
                }
                else
                {
                    info.Open(preset3[Utility.Rand(rand, preset3.Length)]);
                    info.Int1 = Utility.Rand(rand, 4, 7);
                }
            }
            // Both colours are picked after the preset or random values, so the preset's own
            // colours never survive a random pick.
            info.Color1 = PMS.GetDarkColor(rand);
            // Color1 comes from the dark-colour picker and Color2 from the general random picker
            // with false, whichever branch ran above.
            info.Color2 = PMS.RandomColor(rand, false);
        }

        /// <summary>
        /// The variant is stored before Init so that Init picks the matching parameter layout. With
        /// the two lines swapped, the parameters would be built for whatever effectType held
        /// beforehand.
        /// </summary>
        public Tessellation(EffectType effectType)
        {
            this.effectType = effectType;
            Init();
        }

        public override IFilter Clone()
        {
            // The copy keeps the same variant, so it gets the same parameter set and presets.
            return Clone(new Tessellation(effectType));
        }

        /// <summary>
        /// The menu has one entry per Preset row, so a one-row preset array yields a single entry.
        /// </summary>
        public override int GetParamCount()
        {
            return Preset.Length;
        }

        public override int GetParamMainIndex()
        {
            // The main entry is the last preset.
            return Preset.Length - 1;
        }

        /// <summary>
        /// Rows load through info.Open, the same call the offline RandomValues uses, so a menu pick
        /// and a random pick set the parameters the same way.
        /// </summary>
        public override void SetParam(int index)
        {
            // index must be within 0..Preset.Length-1.
            info.Open(Preset[index]);
        }

        public override string GetParamName(int language, int index)
        {
            // Naming a preset loads it into info, so the current settings are replaced by that
            // preset as a side effect.
            SetParam(index);
            // Basic and Triangles name an entry by its scale alone. Other variants append the text
            // of listPar[0], which is variety, the first list parameter in every layout.
            if (effectType == EffectType.Basic || effectType == EffectType.Triangles)
                return info.TextInt1(language, 1);
            else
                return info.TextInt1(language, 1) + ", " + info.listPar[0].Text(language);
        }
    }
}
