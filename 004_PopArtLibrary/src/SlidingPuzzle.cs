using System.Drawing;
using System.Drawing.Drawing2D;
using RenleZa;

namespace PopArtLibrary
{
	public class SlidingPuzzle : Filter
	{
		public override void Init()
		{
			this.effectType = EffectType.filt_SlidingPuzzle;
			base.info.Initialize(this.effectType, false, false, true, new IntParameter[]
			{
				new IntParameter(LanguageItem.x03ee, 4, 2, 100, LanguageItem.x00e4, ""),
				new IntParameter(LanguageItem.x05de, 10, 0, 1000, LanguageItem.x05dd, "")
			}, new BoolParameter[]
			{
				new BoolParameter(LanguageItem.x05e0, false, LanguageItem.x05df),
				new BoolParameter(LanguageItem.x05e2, true, LanguageItem.x05e1)
			}, new ColorParameter[]
			{
				new ColorParameter(LanguageItem.x02ca, Color.FromArgb(32, 32, 32), LanguageItem.x0096)
			}, null);
		}
		public override void RandomValues()
		{
			// Everything is randomised first, then Int1 is overridden with a small grid value.
			base.info.RandomValues(this.rand);
			base.info.Int1 = Utility.Rand(this.rand, 2, 9);
		}
		public override IFilter Clone()
		{
			return base.Clone((IFilter)(new SlidingPuzzle()));
		}
		private BevelEdges bevelEdges = new BevelEdges();
		public SlidingPuzzle() : base()
		{
			this.Init();
		}
		public override int GetParamCount()
		{
			return 8;
		}
		public override int GetParamMainIndex()
		{
			return 2;
		}
		public override void SetParam(int index)
		{
			// Presets give Int1 2..9 and Int2 1..8. Preset 0 still meets Int1's minimum of 2.
			base.info.Int1 = 2 + index;
			base.info.Int2 = 1 + index;
		}
		public override string GetParamName(int language, int index)
		{
			this.SetParam(index);
			return base.info.TextInt12(language);
		}
	}
}
