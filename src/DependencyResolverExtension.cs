/*
 * Lets callers notify a dependency resolver before a measure, table, calculated column, KPI
 * property or function is analyzed, by wrapping the model object in a ReferencableObject and
 * forwarding it.
 */
using Microsoft.AnalysisServices.Tabular;

namespace Dax.Analyzer;

public static class DependencyResolverExtension
{
    public static void BeforeAnalyze(this IDependencyResolver resolver, Measure measure)
    {
        resolver.BeforeAnalyze(new ReferencableObject(measure));
    }

    public static void BeforeAnalyze(this IDependencyResolver resolver, Table table)
    {
        resolver.BeforeAnalyze(new ReferencableObject(table));
    }

    public static void BeforeAnalyze(this IDependencyResolver resolver, CalculatedColumn calcColummn)
    {
        resolver.BeforeAnalyze(new ReferencableObject(calcColummn));
    }

    /// <summary>
    /// A KPI is identified together with the property being analyzed, so each KPI property gets its
    /// own ReferencableObject.
    /// </summary>
    public static void BeforeAnalyze(this IDependencyResolver resolver, KPI kpi, KpiProperty kpiProperty)
    {
        resolver.BeforeAnalyze(new ReferencableObject(kpi, kpiProperty));
    }

    public static void BeforeAnalyze(this IDependencyResolver resolver, Function function)
    {
        resolver.BeforeAnalyze(new ReferencableObject(function));
    }
}
