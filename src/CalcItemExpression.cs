/*
 * Tells a calculation item's main expression apart from its format-string expression.
 */
namespace Dax.Analyzer
{
    public enum CalcItemExpression
    {
        Calculation,
        FormatString
    }
}
