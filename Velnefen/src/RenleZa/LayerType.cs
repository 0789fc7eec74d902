namespace RenleZa
{
    /// <summary>
    /// Kind of a layer: a bitmap, vector content drawn from effects and a selection, or a group
    /// that holds the layers below it.
    /// </summary>
    public enum LayerType
    {
        Raster,
        Vector,
        Group
    }
}
