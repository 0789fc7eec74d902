namespace Velnefen
{
    /// <summary>
    /// How the glyphs of a symbol font are taken as clip art: abcOnly stops at the digits, and
    /// the characters in abcException are skipped.
    /// </summary>
    public class DingbatFont
    {
        public string name;
        public bool abcOnly;
        public string abcException = "";

        public DingbatFont(string name, bool abcOnly, string abcException)
        {
            this.name = name;
            this.abcOnly = abcOnly;
            this.abcException = abcException;
        }
    }
}
