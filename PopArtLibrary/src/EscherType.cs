namespace PopArtLibrary
{
	/// <summary>
	/// The tile motifs of MCEscher, in the order of its List1 and presets (index / 5).
	/// </summary>
	public enum EscherType
	{
		Lizards, Pegasus, Horsemen, Swans, StrongMen, FlyingFish, Birds
	}
}
