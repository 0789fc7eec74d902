namespace RenleZa
{
    /// <summary>
    /// How the effect brush uses an effect: paints its result (Normal), moves pixels along the
    /// stroke (MoveFilter), deforms at the brush (Deform, DeformFreeHand), or paints big strokes
    /// with noise.
    /// </summary>
    public enum EffectBrushType
    {
        Normal,
        MoveFilter,
        Deform,
        DeformFreeHand,
        Big_Strokes_And_Noise
    }
}
