namespace RenleZa
{
    /// <summary>
    /// Interface languages. The value of each is its language index (StaticVariables.language):
    /// English is 0, in the order of the fractal program's Language menu. The other names stand
    /// for the same languages; Undefined and NULL mean none.
    /// </summary>
    public enum LanguageType
    {
        Undefined = -1,
        English = 0,
        French,
        German,
        Spanish,
        Italian,
        Portuguese,
        Russian,
        Dutch,
        Polish,
        Chinese,
        NULL = Undefined,
        Default = English,
        EN = English,
        GB = English,
        ENGLISH = English,
        LANGUAGE_EN = English,
        Inglés = English,
        SimpleChinese = Chinese
    }
}
