/*
 * Reference kinds with fixed numbers; the KPI values 21 to 23 equal DaxProperty's KPI entries.
 */
namespace Dax.Analyzer
{
    public enum ReferenceType
    {
        Measure = 11,
        Table = 12,
        Column = 13,
        Variable = 14,
        KpiStatus = 21,
        KpiGoal = 22,
        KpiTrend = 23,
        MeasureFormatString = 24
    }
}
