namespace History
{
    /// <summary>
    /// How much of the document one undo step holds and restores.
    /// </summary>
    public enum ActionScope
    {
        Document,
        Layers,
        Layer,
        FloatingLayer,
        Frames,
        Error,
        None
    }
}
