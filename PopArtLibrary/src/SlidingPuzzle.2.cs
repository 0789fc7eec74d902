/*
 * Declares the sliding-puzzle filter's parameters: number of parts, a shuffle seed, shuffle by
 * rows, bevel on or off, and a background color. A BevelEdges helper is held per instance.
 */
using System.Drawing;
using RenleZa;

namespace PopArtLibrary
{
    public class SlidingPuzzle : Filter
	{	
		public override void Init()
		{
			effectType = EffectType.SlidingPuzzle;

			info.Initialize(effectType, 
			                false, 	/* hasOnlineExtraParameters 		*/
			                false, 	/* hasOnlineLongExtraParameters 	*/
			                true,	/* hasFit 							*/
			                new IntParameter[] {
                                new IntParameter(LanguageItem.Parts, 4, 2, 100, LanguageItem.NumberOfParts_Description, ""),
                                new IntParameter(LanguageItem.ShuffleSeed, 3, 0, 1000, LanguageItem.ShuffleSeed_Description, "")
			                },
			                new BoolParameter[] {
			                    new BoolParameter(LanguageItem.ShuffleByRows, false, LanguageItem.ShuffleByRows_Description),
			                    new BoolParameter(LanguageItem.Bevel, true, LanguageItem.Bevel_Description)
			                },
			                new ColorParameter[] {
			                    new ColorParameter(LanguageItem.Background, Color.FromArgb(32, 32, 32), LanguageItem.EffectBackground)
			                },
			                null
			               );
		}

		public override void RandomValues()
		{
			info.RandomValues(rand);
			// Overrides the random part count from info.RandomValues with a smaller range.
			info.Int1 = Utility.Rand(rand, 2, 9);
		}

		public override IFilter Clone()
		{
			return Clone(new SlidingPuzzle());
		}

		BevelEdges bevelEdges = new BevelEdges();

        public SlidingPuzzle() { Init(); }
		
		public override int GetParamCount() {return 8;}
		public override int GetParamMainIndex() {return 2;}
		public override void SetParam(int index) 	
		{
			// Presets 0..7 give 2..9 parts with seeds 1..8, so each preset also changes the seed.
			info.Int1 = 2 + index;
			info.Int2 = 1 + index;
		}

        public override string GetParamName(int language, int index) 
		{
			SetParam(index);
            // The label comes from Int1 and Int2 after the preset is applied.
            return info.TextInt12(language);
		}
	}
}
