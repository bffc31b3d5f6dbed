using Microsoft.AnalysisServices.Tabular;

namespace Dax.Analyzer
{
    /// <summary>
    /// Thin helpers that wrap model objects in ReferencableObject or ReferencingObject, choosing
    /// the DaxProperty that selects which expression is analyzed.
    /// </summary>
    public static class SemanticAnalyzerExtension
    {
        /// <summary>
        ///  Get all dependencies on a measure object - this includes the parent measure.
        /// </summary>
        /// <param name="analyzer"></param>
        /// <param name="measure"></param>
        /// <returns></returns>
        public static DaxReferences GetReferences(this ISemanticAnalyzer analyzer, Measure measure)
        {
            // The Measure overload is picked over this extension, so this call is meant to bind to
            // the analyzer's own overload. If that overload does not exist, the extension calls
            // itself and recurses forever.
            return analyzer.GetReferences(measure);
        }

        /// <summary>
        ///  Get all dependencies on a column object - this includes the parent table.
        /// </summary>
        /// <param name="analyzer"></param>
        /// <param name="column"></param>
        /// <returns></returns>
        public static DaxReferences GetReferences(this ISemanticAnalyzer analyzer, Column column)
        {
            // The same binding rule applies here for Column.
            return analyzer.GetReferences(column);
        }

        /// <summary>
        ///  Get all dependencies on a table object - this includes the parent table.
        /// </summary>
        /// <param name="analyzer"></param>
        /// <param name="table"></param>
        /// <returns></returns>
        public static DaxReferences GetReferences(this ISemanticAnalyzer analyzer, Table table)
        {
            // The same binding rule applies here for Table.
            return analyzer.GetReferences(table);
        }

        /// <summary>
        ///  Get all dependencies on a KPI object.
        /// </summary>
        /// <param name="analyzer"></param>
        /// <param name="kpi"></param>
        /// <returns></returns>
        public static DaxReferences GetReferences(this ISemanticAnalyzer analyzer, KPI kpi, KpiProperty kpiProperty)
        {
            // Each KPI property is referenced separately because the property is part of the key.
            return analyzer.GetReferences(new ReferencableObject(kpi, kpiProperty));
        }

        /// <summary>
        ///  Get all dependencies on a specified Measure.
        /// </summary>
        public static DaxDependencies GetDependencies(this ISemanticAnalyzer analyzer, Measure measure)
        {
            // Selects the measure's value expression, not its format-string or detail-rows
            // expression.
            return analyzer.GetDependencies(new ReferencingObject(measure, DaxProperty.MeasureExpression));
        }

        /// <summary>
        /// Get all dependencies on a measure for the DetailRowsDefinition.
        /// </summary>
        public static DaxDependencies GetDetailRowsDependencies(this ISemanticAnalyzer analyzer, Measure measure)
        {
            return analyzer.GetDependencies(new ReferencingObject(measure, DaxProperty.MeasureDetailRowsExpression));
        }

        /// <summary>
        ///  Get all dependencies on a specified CalculatedColumn.  This includes the parent table, and all referenced columns and tables.
        /// </summary>
        public static DaxDependencies GetDependencies(this ISemanticAnalyzer analyzer, CalculatedColumn column)
        {
            // A calculated column has a single expression, so no property is passed.
            return analyzer.GetDependencies(new ReferencingObject(column));
        }

        /// <summary>
        ///  Get all dependencies on a specified TablePermission.  This includes the table and all referenced columns and tables.
        /// </summary>
        public static DaxDependencies GetDependencies(this ISemanticAnalyzer analyzer, TablePermission tablePermission)
        {
            return analyzer.GetDependencies(new ReferencingObject(tablePermission));
        }

        /// <summary>
        ///  Get all dependencies on a specified KPI.
        /// </summary>
        /// <param name="analyzer"></param>
        /// <param name="kpi"></param>
        /// <param name="kpiProperty">SHOULD BE STATUS OR TARGET</param>
        /// <returns></returns>
        public static DaxDependencies GetDependencies(this ISemanticAnalyzer analyzer, KPI kpi, KpiProperty kpiProperty)
        {
            // The KPI is keyed by its parent measure, with the KPI property cast to DaxProperty.
            // This relies on both enums sharing numeric values for Status and Target. The other
            // resolver paths key on the KPI itself.
            return analyzer.GetDependencies(new ReferencingObject(kpi.Measure, (DaxProperty) kpiProperty));
        }

        /// <summary>
        /// Get all dependencies on a specified calculation item for the expression. This includes any referenced columns, tables, and calculation items.
        /// </summary>
        /// <param name="analyzer"></param>
        /// <param name="calcItem"></param>
        /// <returns></returns>
        public static DaxDependencies GetDependencies(this ISemanticAnalyzer analyzer, CalculationItem calcItem)
        {
            return analyzer.GetDependencies(new ReferencingObject(calcItem, DaxProperty.CalculationItemExpression));
        }

        /// <summary>
        /// Get all dependencies on a specified calculation item for the ExpressionFormatString. This includes any referenced columns, tables, and calculation items.
        /// </summary>
        /// <param name="analyzer"></param>
        /// <param name="calcItem"></param>
        /// <returns></returns>
        public static DaxDependencies GetFormatStringDependencies(this ISemanticAnalyzer analyzer, CalculationItem calcItem)
        {
            return analyzer.GetDependencies(new ReferencingObject(calcItem, DaxProperty.CalculationItemFormatStringExpression));
        }

        /// <summary>
        ///  Get all dependencies on a specified Calculated Table.  This includes the parent table, and all referenced columns and tables.
        /// </summary>
        public static DaxDependencies GetDependencies(this ISemanticAnalyzer analyzer, Table table)
        {
            // The table is analyzed through its calculated-table expression, so it is intended for
            // calculated tables.
            return analyzer.GetDependencies(new ReferencingObject(table, DaxProperty.CalculatedTableExpression));
        }

        /// <summary>
        ///  Get all dependencies on a specified Calculated Table.  This includes the parent table, and all referenced columns and tables.
        /// </summary>
        public static DaxDependencies GetDetailRowsDependencies(this ISemanticAnalyzer analyzer, Table table)
        {
            // Selects the table's default detail-rows expression, not its calculated-table
            // expression.
            return analyzer.GetDependencies(new ReferencingObject(table, DaxProperty.TableDefaultDetailRowsExpression));
        }

        /// <summary>
        ///  Analyze a calculated column.
        /// </summary>
        /// <param name="analyzer"></param>
        /// <param name="calculatedColumn"></param>
        /// <param name="reanalyze"></param>
        /// <param name="triggerEvents"></param>
        /// <returns></returns>
        public static SemanticAnalysis Analyze(this ISemanticAnalyzer analyzer, CalculatedColumn calculatedColumn, bool reanalyze = false, bool triggerEvents = true)
        {
            var ro = new ReferencingObject(calculatedColumn);
            return analyzer.Analyze(ro, reanalyze, triggerEvents);
        }

        /// <summary>
        ///  Analyze a calculated table partition source.
        /// </summary>
        /// <param name="analyzer"></param>
        /// <param name="calculatedPartitionSource"></param>
        /// <param name="reanalyze"></param>
        /// <param name="triggerEvents"></param>
        /// <returns></returns>
        public static SemanticAnalysis Analyze(this ISemanticAnalyzer analyzer, CalculatedPartitionSource calculatedPartitionSource, bool reanalyze = false, bool triggerEvents = true)
        {
            // Routes to the owning table's calculated-table expression, so results are shared with
            // the Table overloads.
            return analyzer.Analyze(new ReferencingObject(calculatedPartitionSource.Partition.Table, DaxProperty.CalculatedTableExpression), reanalyze, triggerEvents);
        }

        /// <summary>
        ///  Analyze a measure.
        /// </summary>
        /// <param name="analyzer"></param>
        /// <param name="measure"></param>
        /// <param name="reanalyze"></param>
        /// <param name="triggerEvents"></param>
        /// <returns></returns>
        public static SemanticAnalysis Analyze(this ISemanticAnalyzer analyzer, Measure measure, bool reanalyze = false, bool triggerEvents = true)
        {
            return analyzer.Analyze(new ReferencingObject(measure, DaxProperty.MeasureExpression), reanalyze, triggerEvents);
        }
        /// <summary>
        ///  Analyze a FormatString expression.
        /// </summary>
        /// <param name="analyzer"></param>
        /// <param name="measure"></param>
        /// <param name="reanalyze"></param>
        /// <param name="triggerEvents"></param>
        /// <returns></returns>
        public static SemanticAnalysis AnalyzeFormatStringExpression(this ISemanticAnalyzer analyzer, Measure measure, bool reanalyze = false, bool triggerEvents = true)
        {
            // Selects the measure's format-string expression.
            return analyzer.Analyze(new ReferencingObject(measure, DaxProperty.MeasureFormatStringExpression), reanalyze, triggerEvents);
        }

        /// <summary>
        ///  Analyzes the DetailRows Expression.
        /// </summary>
        /// <param name="analyzer"></param>
        /// <param name="measure"></param>
        /// <param name="reanalyze"></param>
        /// <param name="triggerEvents"></param>
        /// <returns></returns>
        public static SemanticAnalysis AnalyzeDetailRows(this ISemanticAnalyzer analyzer, Measure measure, bool reanalyze = false, bool triggerEvents = true)
        {
            // Only the measure's own detail-rows expression is analyzed here. The table-default
            // fallback used by ResolveDetailRows is not applied.
            return analyzer.Analyze(new ReferencingObject(measure, DaxProperty.MeasureDetailRowsExpression), reanalyze, triggerEvents);
        }

        /// <summary>
        ///  Analyzes the DetailRows Expression.
        /// </summary>
        /// <param name="analyzer"></param>
        /// <param name="table"></param>
        /// <param name="reanalyze"></param>
        /// <param name="triggerEvents"></param>
        /// <returns></returns>
        public static SemanticAnalysis AnalyzeDetailRows(this ISemanticAnalyzer analyzer, Table table, bool reanalyze = false, bool triggerEvents = true)
        {
            return analyzer.Analyze(new ReferencingObject(table, DaxProperty.TableDefaultDetailRowsExpression), reanalyze, triggerEvents);
        }

        public static SemanticAnalysis Analyze(this ISemanticAnalyzer analyzer, TablePermission tablePermission, bool reanalyze = false, bool triggerEvents = true)
        {
            return analyzer.Analyze(new ReferencingObject(tablePermission), reanalyze, triggerEvents);
        }

        /// <summary>
        /// KpiProperty should be Status if Value or Target 
        /// </summary>
        /// <param name="analyzer"></param>
        /// <param name="kpi"></param>
        /// <param name="reanalyze"></param>
        /// <param name="triggerEvents"></param>
        /// <returns></returns>
        public static SemanticAnalysis Analyze(this ISemanticAnalyzer analyzer, KPI kpi, KpiProperty kpiProperty, bool reanalyze = false, bool triggerEvents = true)
        {
            // Keyed by kpi.Measure with the cast property, matching the KPI GetDependencies
            // overload.
            return analyzer.Analyze(new ReferencingObject(kpi.Measure, (DaxProperty)kpiProperty), reanalyze, triggerEvents);
        }

        /// <summary>
        /// Analyze a specified calculation item for the formatString and expression.
        /// </summary>
        /// <param name="analyzer"></param>
        /// <param name="calcItem"></param>
        /// <param name="calcItemExpression"></param>
        /// <param name="reanalyze"></param>
        /// <param name="triggerEvents"></param>
        /// <returns></returns>
        public static SemanticAnalysis Analyze(this ISemanticAnalyzer analyzer, CalculationItem calcItem, CalcItemExpression calcItemExpression, bool reanalyze = false, bool triggerEvents = true)
        {
            // The expression kind is mapped to its DaxProperty through ToDaxProperty, so the value
            // expression and the format-string expression are analyzed separately.
            return analyzer.Analyze(new ReferencingObject(calcItem, calcItemExpression.ToDaxProperty()), reanalyze, triggerEvents);
        }

        public static SemanticAnalysis Analyze(this ISemanticAnalyzer analyzer, CalculationGroup calculationGroup, CalcGroupExpression calcGroupExpression,
            bool reanalyze = false, bool triggerEvents = true)
        {
            return analyzer.Analyze(new ReferencingObject(calculationGroup, calcGroupExpression.ToDaxProperty()), reanalyze, triggerEvents);
        }

        public static SemanticAnalysis Analyze(this ISemanticAnalyzer analyzer, Partition partition, PartitionExpression partitionExpression,
            bool reanalyze = false, bool triggerEvents = true)
        {
            return analyzer.Analyze(new ReferencingObject(partition, partitionExpression.ToDaxProperty()), reanalyze, triggerEvents);
        }

        public static SemanticAnalysis Analyze(this ISemanticAnalyzer analyzer, Function function, bool reanalyze = false, bool triggerEvents = true)
        {
            return analyzer.Analyze(new ReferencingObject(function), reanalyze, triggerEvents);
        }
    }
}
