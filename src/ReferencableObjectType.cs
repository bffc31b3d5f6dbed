/*
 * Distinguishes a whole object from its KPI parts or its format-string expression.
 */
using System;

namespace Dax.Analyzer
{
    public enum ReferencableObjectType
    {
        Object,
        KpiGoal,
        KpiTrend,
        KpiStatus,
        FormatStringExpression
    }
}
