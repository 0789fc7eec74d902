namespace RenleZa
{
    /// <summary>
    /// Licence modes. The offline variants pair with PAS and BATCH, and NONE is 0, the default.
    /// </summary>
    public enum RegistrationType
    {
        NONE,
        PAS,
        BATCH,
        PAS_OFFLINE,
        BATCH_OFFLINE
    }
}
