/*
 * Maps each calculation group expression kind to its matching DaxProperty, one to one, so an
 * expression can be tagged with the model property it came from.
 */
using Microsoft.AnalysisServices.Tabular;

namespace Dax.Analyzer;

internal static class CalcGroupExpressionExtension {
    public static DaxProperty ToDaxProperty(this CalcGroupExpression value) {
        // Any value outside the four listed kinds throws an ArgumentException with no message.
        return value switch {
            CalcGroupExpression.MultipleOrEmptySelection => DaxProperty.CalculationGroupMultipleOrEmptySelectionExpression,
            CalcGroupExpression.MultipleOrEmptySelectionFormatString => DaxProperty.CalculationGroupMultipleOrEmptySelectionFormatStringExpression,
            CalcGroupExpression.NoSelection => DaxProperty.CalculationGroupNoSelectionExpression,
            CalcGroupExpression.NoSelectionFormatString => DaxProperty.CalculationGroupNoSelectionFormatStringExpression,
            _ => throw new ArgumentException()
        };
    }
}
