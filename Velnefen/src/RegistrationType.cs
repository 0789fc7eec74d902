namespace RenleZa
{
    /// <summary>
    /// Licence modes. The offline variants pair with PAS and BATCH, and NONE is 0, the default.
    /// NONE is also Unregistered, the state of a program with no valid key; Trial is the fractal
    /// program's unregistered state.
    /// </summary>
    public enum RegistrationType
    {
        NONE,
        PAS,
        BATCH,
        PAS_OFFLINE,
        BATCH_OFFLINE,
        Trial,
        Unregistered = NONE,
        UnRegistered = NONE
    }
}
