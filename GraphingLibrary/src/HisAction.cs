/// <summary>
/// Tags a History record as holding colors, x and y ranges, or expressions.
/// </summary>
public enum HisAction
{
    LAYOUT,
    PLOTTER,
    EXPRESSIONS
}
