/*
 * Holds the string keys that name settings such as font, pen style, view toggles and expressions.
 * All of them are const, so each value is compiled into the code that uses it.
 */
namespace GraphingLibrary
{
    using System.Runtime.CompilerServices;

    public class MySettings
    {
        public const string KEY_AUTOAXESCOLOR = "AutoAxesColor";
        public const string KEY_BOLD = "Bold";
        public const string KEY_COLOR = "Color";
        public const string KEY_DASHES = "Dashes";
        public const string KEY_DOCK_LEFT = "DockLeft";
        public const string KEY_EXPRESSION = "Expression";
        public const string KEY_EXPRESSION_CHECKED = "ExpressionChecked";
        public const string KEY_EXPRESSION_COUNT = "ExpressionCount";
        public const string KEY_FONTFAMILY = "FontFamily";
        public const string KEY_FONTSIZE = "FontSize";
        public const string KEY_ITALIC = "Italic";
        public const string KEY_PEN_WIDTH = "PenWidth";
        public const string KEY_STRIKEOUT = "Strikeout";
        public const string KEY_UNDERLINE = "Underline";
        public const string KEY_VIEW_AXES = "ViewAxes";
        public const string KEY_VIEW_DERIVATIVE = "ViewDerivative";
        public const string KEY_VIEW_GRID = "ViewGrid";
        public const string KEY_VIEW_LABELS = "ViewLabels";
        public const string KEY_VIEW_LEGEND = "ViewLegend";
        /// <summary>
        /// Unlike the other KEY_VIEW_ constants, its text lacks the View prefix, so it cannot be
        /// derived from the constant name.
        /// </summary>
        public const string KEY_VIEW_MULTIPLES_OF_PI = "MultiplesOfPi";
    }
}
