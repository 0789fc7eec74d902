namespace RenleZa
{
    /// <summary>
    /// The values are ints starting at zero, so Sharp is 0 and Smooth is 1.
    /// </summary>
    public enum FontSmoothing : int
    {
        Sharp,
        Smooth
    };
}
