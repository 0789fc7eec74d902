namespace Velnefen
{
    /// <summary>
    /// Template categories, in the order of the template dialog's list and its folders.
    /// </summary>
    public enum TemplateType
    {
        Various,
        Logo,
        Button,
        Animation,
        Balloon
    }
}
