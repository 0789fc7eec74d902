/*
 * Tessellation builds the settings for three tessellation effect types and fills them with random
 * or named-preset values. Init picks one of three parameter layouts by effectType, in an online or
 * offline form, and RandomValues fills the settings in a matching way. The preset1, preset2 and
 * preset3 name arrays serve both steps: their lengths set the online preset list ranges, and their
 * names are passed to info.Open when offline values are randomised. The Preset members load stored
 * settings into the shared info object, so calling them changes the filter's current values.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using RenleZa;

namespace PopArtLibrary
{
    public partial class Tessellation : Filter
    {
        /// <summary>
        /// Passed as the last argument of every info.Initialize call in Init, in both the online
        /// and offline branches.
        /// </summary>
        public const int MAX_SIZE = 40;
        /// <summary>
        /// Names opened for TesselationSquares; its three entries give the online preset list a
        /// range of 0 to 2.
        /// </summary>
        private string[] preset1 = new string[] { "HexagonalTile", 
            "Pentagons", "Rhombs" };
        /// <summary>
        /// Names opened for TesselationRound; four entries give a preset range of 0 to 3.
        /// </summary>
        private string[] preset2 = new string[] { "StampNotched", 
            "HorizontalEmboss", "Engraved", "MesografhNotch" };
        /// <summary>
        /// Names opened for every other effect type; ten entries give a preset range of 0 to 9.
        /// </summary>
        private string[] preset3 = new string[] { "DNA", 
            "EndlessKnot", "DragonScale", "OctagonsWithSquares", 
            "OctagonsAndSquares", "Continuos", "Windmills", "Relativity", 
            "Crosses", "JokerCard" };

        /// <summary>
        /// Builds the parameter layout in info, so it must run before RandomValues or the Preset
        /// members read or write info's values.
        /// </summary>
        public override void Init()
        {
            // The online layouts pass an extra true flag to each ColorParameter and add a preset
            // ListParameter. The offline layouts pass null in that preset slot.
            if (isOnline)
            {
                // Squares defaults Order to 1 within 1 to 10. Round uses 2 within 1 to 10 and adds
                // a Random BoolParameter in the slot after FormX. Any other type falls to the last
                // branch, with Order 4 within 2 to 20.
                if (effectType == EffectType.TesselationSquares)
                    info.Initialize(effectType, false, true, true,
                        new IntParameter(LanguageItem.Brightness, 8, 1, 100, LanguageItem.Percent),
                        null, null, null, null,
                        new BoolParameter(LanguageItem.FormX, false, LanguageItem.ByVariable),
                        null, null, null, null,
                        new ColorParameter(LanguageItem.LineColor, Color.Black, LanguageItem.Transparent,
                            true),
                        new ColorParameter(LanguageItem.MainColor, Color.White,
                            LanguageItem.TransparentRandom, true),
                        new ColorParameter(LanguageItem.SecondColor, Color.LightGray,
                            LanguageItem.ByPattern), null, null,
                        new ListParameter(LanguageItem.Order, 1, 1, 10, LanguageItem.ParameterValue,
                            "", true),
                        new ListParameter(LanguageItem.Preset, 0, 0, preset1.Length - 1,
                            LanguageItem.Parameter), MAX_SIZE);
                else if (effectType == EffectType.TesselationRound)
                    info.Initialize(effectType, false, true, true,
                        new IntParameter(LanguageItem.Brightness, 8, 1, 100, LanguageItem.Percent),
                        null, null, null, null,
                        new BoolParameter(LanguageItem.FormX, false, LanguageItem.ByVariable),
                        new BoolParameter(LanguageItem.Random, false, LanguageItem.RandomDesignFill),
                        null, null, null,
                        new ColorParameter(LanguageItem.LineColor, Color.Black, LanguageItem.Transparent,
                            true),
                        new ColorParameter(LanguageItem.MainColor, Color.White,
                            LanguageItem.TransparentRandom, true),
                        new ColorParameter(LanguageItem.SecondColor, Color.LightGray,
                            LanguageItem.ByPattern), null, null,
                        new ListParameter(LanguageItem.Order, 2, 1, 10, LanguageItem.ParameterValue,
                            "", true),
                        new ListParameter(LanguageItem.Preset, 0, 0, preset2.Length - 1,
                            LanguageItem.Parameter), MAX_SIZE);
                else
                    info.Initialize(effectType, false, true, true,
                        new IntParameter(LanguageItem.Brightness, 8, 1, 100, LanguageItem.Percent),
                        null, null, null, null,
                        new BoolParameter(LanguageItem.FormX, false, LanguageItem.ByVariable),
                        null, null, null, null,
                        new ColorParameter(LanguageItem.LineColor, Color.Black, LanguageItem.Transparent,
                            true),
                        new ColorParameter(LanguageItem.MainColor, Color.White,
                            LanguageItem.TransparentRandom, true),
                        new ColorParameter(LanguageItem.SecondColor, Color.LightGray,
                            LanguageItem.ByPattern), null, null,
                        new ListParameter(LanguageItem.Order, 4, 2, 20, LanguageItem.ParameterValue,
                            "", true),
                        new ListParameter(LanguageItem.Preset, 0, 0, preset3.Length - 1,
                            LanguageItem.Parameter), MAX_SIZE);
            }
            else
            {
                // Matches the online layouts argument for argument, except for the missing color
                // flag and the null preset list. A change to one layout usually needs the same
                // change in its twin.
                if (effectType == EffectType.TesselationSquares)
                    info.Initialize(effectType, false, true, true,
                        new IntParameter(LanguageItem.Brightness, 8, 1, 100, LanguageItem.Percent),
                        null, null, null, null,
                        new BoolParameter(LanguageItem.FormX, false, LanguageItem.ByVariable),
                        null, null, null, null,
                        new ColorParameter(LanguageItem.LineColor, Color.Black, LanguageItem.Transparent),
                        new ColorParameter(LanguageItem.MainColor, Color.White,
                            LanguageItem.TransparentRandom),
                        new ColorParameter(LanguageItem.SecondColor, Color.LightGray,
                            LanguageItem.ByPattern), null, null,
                        new ListParameter(LanguageItem.Order, 1, 1, 10, LanguageItem.ParameterValue),
                        null, MAX_SIZE);
                else if (effectType == EffectType.TesselationRound)
                    info.Initialize(effectType, false, true, true,
                        new IntParameter(LanguageItem.Brightness, 8, 1, 100, LanguageItem.Percent),
                        null, null, null, null,
                        new BoolParameter(LanguageItem.FormX, false, LanguageItem.ByVariable),
                        new BoolParameter(LanguageItem.Random, false, LanguageItem.RandomDesignFill),
                        null, null, null,
                        new ColorParameter(LanguageItem.LineColor, Color.Black, LanguageItem.Transparent),
                        new ColorParameter(LanguageItem.MainColor, Color.White,
                            LanguageItem.TransparentRandom),
                        new ColorParameter(LanguageItem.SecondColor, Color.LightGray,
                            LanguageItem.ByPattern), null, null,
                        new ListParameter(LanguageItem.Order, 2, 1, 10, LanguageItem.ParameterValue),
                        null, MAX_SIZE);
                else
                    info.Initialize(effectType, false, true, true,
                        new IntParameter(LanguageItem.Brightness, 8, 1, 100, LanguageItem.Percent),
                        null, null, null, null,
                        new BoolParameter(LanguageItem.FormX, false, LanguageItem.ByVariable),
                        null, null, null, null,
                        new ColorParameter(LanguageItem.LineColor, Color.Black, LanguageItem.Transparent),
                        new ColorParameter(LanguageItem.MainColor, Color.White,
                            LanguageItem.TransparentRandom),
                        new ColorParameter(LanguageItem.SecondColor, Color.LightGray,
                            LanguageItem.ByPattern), null, null,
                        new ListParameter(LanguageItem.Order, 4, 2, 20, LanguageItem.ParameterValue),
                        null, MAX_SIZE);
            }
        }

        /// <summary>
        /// Every path ends by setting Color1 to a dark PMS color and Color2 to a random PMS color.
        /// Only Int1, Bool1 and the starting values differ between paths.
        /// </summary>
        public override void RandomValues()
        {
            if (isOnline)
            {
                // Online values are randomised across all parameters first. Int1 and Bool1 are
                // overwritten afterwards, so those two never keep the values chosen here.
                info.RandomValues(rand);
                info.Int1 = Utility.Rand(rand, 4, 9);
                info.Bool1 = false;
            }
            else if (effectType == EffectType.TesselationSquares)
            {
                // Offline values start from a randomly chosen preset name in the array that
                // matches effectType.
                info.Open(preset1[Utility.Rand(rand, preset1.Length)]);
                // Assigned after Open, so this random Int1 is the value left in info, whatever the
                // preset held.
                info.Int1 = Utility.Rand(rand, 4, 7);
            }
            else if (effectType == EffectType.TesselationRound)
            {
                info.Open(preset2[Utility.Rand(rand, preset2.Length)]);
                // Round draws Int1 from a wider range than the squares and default branches, which
                // both use 4 and 7.
                info.Int1 = Utility.Rand(rand, 2, 9);
            }
            else
            {
                info.Open(preset3[Utility.Rand(rand, preset3.Length)]);
                info.Int1 = Utility.Rand(rand, 4, 7);
            }
            // Set after either the online randomisation or the opened preset, so these two colors
            // always replace the earlier ones.
            info.Color1 = ColorSpace.PMS.GetDarkColor(rand);
            info.Color2 = ColorSpace.PMS.RandomColor(rand, false);
        }

        /// <summary>
        /// The copy is built with the same effectType, so its Init selects the same layout. The
        /// Clone overload receives the new instance.
        /// </summary>
        public override IFilter Clone()
        {
            return Clone(new Tessellation(effectType));
        }

        public override int GetParamCount()
        {
            // One selectable entry per element of Preset.
            return Preset.Length;
        }

        public override int GetParamMainIndex()
        {
            // Points at the final element of Preset. For a five-element Preset this returns 4.
            return Preset.Length - 1;
        }

        public override void SetParam(int index)
        {
            // index must fall between 0 and Preset.Length - 1, or the indexer fails. Opening the
            // entry replaces the current values in info.
            info.Open(Preset[index]);
        }

        /// <summary>
        /// Calls SetParam before building the text, so naming an entry also loads it into info as a
        /// side effect.
        /// </summary>
        public override string GetParamName(int language, int index)
        {
            SetParam(index);
            if (effectType == EffectType.TesselationSquares)
                return info.TextInt1(language, 1);
            return info.TextInt1(language, 1) + ", " +
                info.listPar[0].Text(language);
        }
    }
}
