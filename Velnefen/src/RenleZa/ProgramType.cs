namespace RenleZa
{
    /// <summary>
    /// The programs that share this core. Each keeps its own settings and registration.
    /// </summary>
    public enum ProgramType
    {
        MAIN,
        UltimateFractal
    }
}
