namespace Velnefen
{
    /// <summary>
    /// The drawing tools of the tessellation editor (TessellationControl.tool).
    /// </summary>
    public static class Tools
    {
        public const int PENCIL = 0;
        public const int BUCKET = 1;
    }
}
