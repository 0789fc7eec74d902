/*
 * Gives the inside-out effect's text keys short aliases. Each constant holds the LanguageItem
 * member of the same name and keeps that member's mixed-case spelling, so LT.X equals
 * LanguageItem.X.
 */
namespace RenleZa
{
    /// <summary>
    /// Text keys of the inside-out effect.
    /// </summary>
    public static class LT
    {
        public const LanguageItem bestFormat = LanguageItem.bestFormat;
        public const LanguageItem colorhint = LanguageItem.colorhint;
        public const LanguageItem colouredBackground = LanguageItem.colouredBackground;
        public const LanguageItem framearoundpicture = LanguageItem.framearoundpicture;
        public const LanguageItem insideOutHint1 = LanguageItem.insideOutHint1;
        public const LanguageItem insideOutHint2 = LanguageItem.insideOutHint2;
    }
}
