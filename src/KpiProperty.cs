/*
 * KPI properties whose values equal the matching DaxProperty numbers, so casts between the two
 * enums hold.
 */
namespace Dax.Analyzer
{
    public enum KpiProperty
    {
        Status = DaxProperty.KpiStatusExpression,
        Target = DaxProperty.KpiTargetExpression,
        Trend = DaxProperty.KpiTrendExpression
    }
}
