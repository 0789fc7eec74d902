namespace RenleZa
{
	/// <summary>
	/// Floyd-Steinberg dithering to black and white: the error of each pixel goes 7/16 to the
	/// right, 3/16 down left, 5/16 down and 1/16 down right. FSDitheringRandom shares the right
	/// and down parts at random (4/16 to 10/16 to the right, the rest of 12/16 down), which breaks
	/// up the regular patterns on flat areas.
	/// </summary>
	public class Dithering : ErrorDiffusionDithering
	{
		public override void Init()
		{
			info.Initialize(effectType, false, false, true);
		}

		public override IFilter Clone()
		{
			return info.Clone(new Dithering(effectType));
		}

		public Dithering(EffectType effectType)
		{
			this.effectType = effectType;
			Init();
		}

		protected override unsafe void Diffuse(int error, byte* ptr)
		{
			int right = effectType == EffectType.FSDitheringRandom ? rand.Next(4, 11) : 7;
			if (x < widthM1)
				Add(ptr + 1, error * right / 16);
			if (y != heightM1)
			{
				ptr += stride;
				if (x > 0)
					Add(ptr - 1, error * 3 / 16);
				Add(ptr, error * (12 - right) / 16);
				if (x < widthM1)
					Add(ptr + 1, error / 16);
			}
		}

		private static unsafe void Add(byte* ptr, int error)
		{
			int value = *ptr + error;
			*ptr = (byte)(value > 255 ? 255 : (value < 0 ? 0 : value));
		}
	}
}
