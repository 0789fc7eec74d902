namespace RenleZa
{
    /// <summary>
    /// The values are ints starting at zero, so Sharp is 0, Smooth is 1 and ClearType is 2.
    /// </summary>
    public enum FontSmoothing : int
    {
        Sharp,
        Smooth,
        ClearType
    };
}
