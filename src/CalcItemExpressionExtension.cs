using Microsoft.AnalysisServices.Tabular;

namespace Dax.Analyzer;

internal static class CalcItemExpressionExtension {
    /// <summary>
    /// Any value other than Calculation maps to the format string property.
    /// </summary>
    public static DaxProperty ToDaxProperty(this CalcItemExpression value) {
        return value switch {
            CalcItemExpression.Calculation => DaxProperty.CalculationItemExpression,
            _ => DaxProperty.CalculationItemFormatStringExpression
        };
    }
}
