namespace RenleZa
{
    /// <summary>
    /// Shape of a brush tip: plain shapes, a tip read from an image (also mirrored), a custom
    /// factor map, or a sine falloff.
    /// </summary>
    public enum BrushTipType
    {
        None,
        Round,
        Square,
        Circle,
        Custom,
        Image,
        ImageFlip,
        Sine
    }
}
