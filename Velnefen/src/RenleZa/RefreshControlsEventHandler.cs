namespace RenleZa
{
    /// <summary>
    /// Raised by a control to ask the form that hosts it to refresh its controls and preview.
    /// </summary>
    public delegate void RefreshControlsEventHandler(object sender, RefreshControlsEventArgs e);
}
