/*
 * Contract for a text expression that is evaluated at a given x value.
 */
namespace GraphingLibrary
{
    public interface IEvaluatable
    {
        double Evaluate(double dvalueX);

        string ExpressionText { get; set; }

        bool IsValid { get; }
    }
}
