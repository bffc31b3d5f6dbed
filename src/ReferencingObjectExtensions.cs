/*
 * Converts between ReferencingObject wrappers and referencable targets, and sorts wrappers into
 * groups by DaxProperty. AsReferencable maps a wrapper's TomObject to a ReferencableObject, a bare
 * TOM object or null. AsReferencing goes the other way, using FromReferencable to pick the measure
 * property. IsMeasureSelectionObject and IsScalar are both built from IsMeasureOrKpi and
 * IsCalculationItem plus extra calculation group kinds.
 */
using Microsoft.AnalysisServices.Tabular;
using System;
using Dax.Analyzer.Util;

namespace Dax.Analyzer;

/// <summary>
/// Extension methods for ReferencingObject
/// </summary>
public static class ReferencingObjectExtensions
{
    /// <summary>
    /// Arms are tried in order. A format string definition counts only when attached to a Measure,
    /// so a calculation item's format string yields null. A KPI's DaxProperty is cast back to
    /// KpiProperty by number. A calculated table source yields its table. Role filters, detail
    /// rows, data coverage and calculation group expressions fall through to null.
    /// </summary>
    public static object AsReferencable(this ReferencingObject obj) =>
        obj.TomObject switch
        {
            FormatStringDefinition formatStringDefinition => (formatStringDefinition.Object as Measure) is Measure formatStringDefinitionMeasure
                ? new ReferencableObject(formatStringDefinitionMeasure, ReferenceType.MeasureFormatString)
                : null,
            Measure measure => obj.DaxProperty == DaxProperty.MeasureFormatStringExpression
                ? new ReferencableObject(measure, ReferenceType.MeasureFormatString)
                : measure,
            CalculatedPartitionSource cps => cps.Partition.Table,
            KPI kpi => new ReferencableObject(kpi, (KpiProperty)obj.DaxProperty),
            Column or Function => obj.TomObject,
            _ => null
        };
    /// <summary>
    /// A measure's property comes from its type through FromReferencable. A table always maps to
    /// CalculatedTableExpression, so a non-calculated table throws ArgumentException from the
    /// constructor. Any other object throws NotSupportedException.
    /// </summary>
    public static ReferencingObject AsReferencing(this ReferencableObject obj) =>
        obj.Object switch
        {
            Measure measure => new ReferencingObject(measure, obj.Type.FromReferencable()),
            Table table => new ReferencingObject(table, DaxProperty.CalculatedTableExpression),
            CalculatedColumn cc => new ReferencingObject(cc),
            Function func => new ReferencingObject(func),
            _ => throw new NotSupportedException(),
        };
    /// <summary>
    /// This is the only predicate here that accepts null, returning false. The others dereference
    /// obj directly.
    /// </summary>
    public static bool IsMeasureSelectionObject(this ReferencingObject obj)
    {
        if (obj == null)
        {
            return false;
        }
        return obj.IsMeasureOrKpi() ||
            obj.IsCalculationItem() ||
            obj.DaxProperty == DaxProperty.CalculationGroupMultipleOrEmptySelectionExpression ||
            obj.DaxProperty == DaxProperty.CalculationGroupMultipleOrEmptySelectionFormatStringExpression ||
            obj.DaxProperty == DaxProperty.CalculationGroupNoSelectionExpression ||
            obj.DaxProperty == DaxProperty.CalculationGroupNoSelectionFormatStringExpression;
    }

    /// <summary>
    /// Detail rows expressions are excluded even though they belong to a measure.
    /// </summary>
    public static bool IsMeasureOrKpi(this ReferencingObject obj)
    {
        return obj.DaxProperty == DaxProperty.MeasureExpression ||
            obj.DaxProperty == DaxProperty.MeasureFormatStringExpression ||
            obj.DaxProperty == DaxProperty.KpiStatusExpression ||
            obj.DaxProperty == DaxProperty.KpiTargetExpression ||
            obj.DaxProperty == DaxProperty.KpiTrendExpression;
    }

    /// <summary>
    /// Detail rows, calculated table and UDF kinds return false. The first three are exactly the
    /// ExpectsTable kinds, so a UDF expression is neither scalar nor table-expecting here.
    /// </summary>
    public static bool IsScalar(this ReferencingObject obj)
    {
        return obj.IsMeasureOrKpi() ||
            obj.IsCalculationItem() ||
            obj.DaxProperty == DaxProperty.CalculatedColumnExpression ||
            obj.DaxProperty == DaxProperty.RoleFilterExpression ||
            obj.DaxProperty == DaxProperty.CalculationGroupMultipleOrEmptySelectionExpression ||
            obj.DaxProperty == DaxProperty.CalculationGroupMultipleOrEmptySelectionFormatStringExpression ||
            obj.DaxProperty == DaxProperty.CalculationGroupNoSelectionExpression ||
            obj.DaxProperty == DaxProperty.CalculationGroupNoSelectionFormatStringExpression ||
            obj.DaxProperty == DaxProperty.PartitionDataCoverageDefinitionExpression;
    }
    public static bool IsCalculationItem(this ReferencingObject obj)
    {
        return obj.DaxProperty == DaxProperty.CalculationItemExpression ||
            obj.DaxProperty == DaxProperty.CalculationItemFormatStringExpression;
    }

    /// <summary>
    /// A measure format string maps to MeasureFormatStringExpression. Any other type that is not a KPI
    /// part, including one with no matching property, falls back to MeasureExpression.
    /// </summary>
    public static DaxProperty FromReferencable(this ReferencableObjectType type)
        => type switch
        {
            ReferencableObjectType.KpiGoal => DaxProperty.KpiTargetExpression,
            ReferencableObjectType.KpiStatus => DaxProperty.KpiStatusExpression,
            ReferencableObjectType.KpiTrend => DaxProperty.KpiTrendExpression,
            ReferencableObjectType.FormatStringExpression => DaxProperty.MeasureFormatStringExpression,
            _ => DaxProperty.MeasureExpression
        };
}
