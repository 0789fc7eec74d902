namespace RenleZa
{
    /// <summary>
    /// Shows the help page of a command; dialogs take the main window's ShowHelp as one.
    /// </summary>
    public delegate void HelpDelegate(EffectType effectType);
}
