/*
 * Identifies which DAX-bearing property of a model object an expression belongs to, using fixed
 * numeric values.
 */
namespace Dax.Analyzer
{
    public enum DaxProperty
    {
        /// <summary>
        /// Zero, so a default-initialized DaxProperty reads as Unknown.
        /// </summary>
        Unknown = 0,
        MeasureExpression = 1,
        MeasureDetailRowsExpression = 2,
        CalculationItemExpression = 3,
        CalculationItemFormatStringExpression = 4,
        CalculatedTableExpression = 5,
        CalculatedColumnExpression = 6,
        TableDefaultDetailRowsExpression = 7,
        RoleFilterExpression = 8,
        MeasureFormatStringExpression = 9,
        CalculationGroupMultipleOrEmptySelectionExpression = 10,
        CalculationGroupMultipleOrEmptySelectionFormatStringExpression = 11,
        CalculationGroupNoSelectionExpression = 12,
        CalculationGroupNoSelectionFormatStringExpression = 13,
        PartitionDataCoverageDefinitionExpression = 14,
        UdfExpression = 15,

        /// <summary>
        /// KPI values start at 21, which leaves 16 to 20 unused; KpiProperty defines its members
        /// from these three, so the numbers must stay in step.
        /// </summary>
        KpiStatusExpression = 21,
        KpiTargetExpression = 22,
        KpiTrendExpression = 23
    }
}
