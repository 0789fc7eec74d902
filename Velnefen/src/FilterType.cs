namespace Velnefen
{
    /// <summary>
    /// Families of per-character text filters.
    /// </summary>
    public enum FilterType
    {
        WordArt
    }
}
