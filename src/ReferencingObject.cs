/*
 * Wraps one DAX expression property of a tabular model object as a triple: the object that owns it
 * (Owner), the TOM instance that actually holds the text (TomObject) and a DaxProperty tag naming
 * which property. Each constructor handles one owner kind and fixes all three values once. GetDax
 * and SetDax then pick the property to read or write from DaxProperty, and Dax wraps them so
 * carriage returns are removed in both directions. ObjectName and Description use the same tag to
 * cast Owner. Equality compares Owner and TomObject by reference plus the tag, so two wrappers
 * built separately for the same expression compare equal.
 */
using System;
using Microsoft.AnalysisServices.Tabular;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Dax.Analyzer.Util;
using System.ComponentModel;

namespace Dax.Analyzer;

/// <summary>
/// ObjectName and Description pick their cast from DaxProperty alone. The KPI kinds report the
/// owning Measure and the calculation group kinds report the group's Table, because that is what
/// those constructors store as Owner. For a kind not listed, ObjectName throws
/// NotSupportedException while Description returns null.
/// </summary>
public class ReferencingObject
{
    /// <summary>
    /// These strings equal the names of TOM properties read in GetDax: Expression, the KPI's
    /// StatusExpression, TargetExpression and TrendExpression, and TablePermission's
    /// FilterExpression.
    /// </summary>
    public const string EXPRESSION = "Expression";
    public const string STATUS = "StatusExpression";
    public const string TARGET = "TargetExpression";
    public const string TREND = "TrendExpression";
    public const string FILTER = "FilterExpression";

    /// <summary>
    /// Is the expression expected to return a table?
    /// (If not, it should return a scalar value)
    /// </summary>
    [JsonIgnore]
    public bool ExpectsTable => this.DaxProperty == DaxProperty.CalculatedTableExpression || this.DaxProperty == DaxProperty.MeasureDetailRowsExpression || this.DaxProperty == DaxProperty.TableDefaultDetailRowsExpression;
    /// <summary>
    /// DAX expression unencumbered by newline carriage returns
    /// </summary>
    [Localizable(false)]
    public virtual string Dax
    {
        get { return GetDax()?.Replace("\r", ""); } //strip carriage returns
        // The setter strips carriage returns too, so "A\r\nB" is stored as "A\nB" and reading it
        // back gives the same "A\nB".
        set { SetDax(value?.Replace("\r", "")); }
    }

    /// <summary>
    /// Resolved through Owner, so a role filter wrapper reports the model of its TablePermission.
    /// </summary>
    [JsonIgnore]
    public Model Model => Owner.Model;
    /// <summary>
    /// Type of expression (if the object has multiple expressions such as a Table, Measure etc)
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public DaxProperty DaxProperty { get; private set; }
    /// <summary>
    /// Top level object in tabular model e.g. Table or Measure
    /// </summary>
    [JsonIgnore]
    public NamedMetadataObject Owner { get; private set; }
    /// <summary>
    /// Tabular object e.g. Table, Measure, Column etc containing expression property
    /// </summary>
    [JsonIgnore]
    public object TomObject { get; private set; }
    /// <summary>
    /// Returns the name of this object. 
    /// If it is a nested object e.g. KpiTrend, this will return the name of the measure that owns this KPI.
    /// </summary>
    [JsonIgnore]
    public string ObjectName => DaxProperty switch
    {
        DaxProperty.MeasureExpression or DaxProperty.MeasureDetailRowsExpression or DaxProperty.MeasureFormatStringExpression or
            DaxProperty.KpiStatusExpression or DaxProperty.KpiTargetExpression or DaxProperty.KpiTrendExpression => (Owner as Measure)!.Name,
        DaxProperty.CalculationItemExpression or DaxProperty.CalculationItemFormatStringExpression => (Owner as CalculationItem)!.Name,
        DaxProperty.RoleFilterExpression => (Owner as TablePermission).Role.Name,
        DaxProperty.CalculatedTableExpression or DaxProperty.TableDefaultDetailRowsExpression or
            DaxProperty.CalculationGroupMultipleOrEmptySelectionExpression or DaxProperty.CalculationGroupMultipleOrEmptySelectionFormatStringExpression or
            DaxProperty.CalculationGroupNoSelectionExpression or DaxProperty.CalculationGroupNoSelectionFormatStringExpression => (Owner as Table)!.Name,
        DaxProperty.PartitionDataCoverageDefinitionExpression => (Owner as Partition)!.Name,
        DaxProperty.CalculatedColumnExpression => (Owner as CalculatedColumn)!.Name,
        DaxProperty.UdfExpression => (Owner as Function)!.Name,
        _ => throw new NotSupportedException()
    };
    /// <summary>
    /// Returns a string description of this object, or null when this type of object is not supported by DaxAnalyzer.
    /// </summary>
    [JsonIgnore]
    public string Description => DaxProperty switch
    {
        DaxProperty.MeasureExpression or DaxProperty.MeasureDetailRowsExpression or DaxProperty.MeasureFormatStringExpression or
            DaxProperty.KpiStatusExpression or DaxProperty.KpiTargetExpression or DaxProperty.KpiTrendExpression 
            => (Owner as Measure).GetText(DaxProperty),
        DaxProperty.CalculationItemExpression or DaxProperty.CalculationItemFormatStringExpression => (Owner as CalculationItem).GetText(DaxProperty),
        DaxProperty.RoleFilterExpression => (TomObject as TablePermission).GetText(),
        DaxProperty.CalculatedTableExpression or DaxProperty.TableDefaultDetailRowsExpression or
            DaxProperty.CalculationGroupMultipleOrEmptySelectionExpression or DaxProperty.CalculationGroupMultipleOrEmptySelectionFormatStringExpression or
            DaxProperty.CalculationGroupNoSelectionExpression or DaxProperty.CalculationGroupNoSelectionFormatStringExpression => (Owner as Table).GetText(DaxProperty),
        DaxProperty.PartitionDataCoverageDefinitionExpression => (Owner as Partition).GetText(),
        DaxProperty.CalculatedColumnExpression => (Owner as CalculatedColumn).GetText(),
        DaxProperty.UdfExpression => (Owner as Function).GetText(),
        _ => null
    };

    /// <summary>
    /// Every arm uses an `as` cast followed by `?.`, so a null TomObject yields null instead of
    /// throwing; a measure with no DetailRowsDefinition is one example. An unlisted DaxProperty
    /// throws NotSupportedException. CalculationItemExpression reads through Owner rather than
    /// TomObject, but that constructor stores the same calculation item in both.
    /// </summary>
    internal string GetDax()
    {
        return this.DaxProperty switch
        {
            DaxProperty.MeasureExpression => (TomObject as Measure)?.Expression,
            DaxProperty.MeasureDetailRowsExpression => (TomObject as DetailRowsDefinition)?.Expression,
            DaxProperty.MeasureFormatStringExpression => (TomObject as FormatStringDefinition)?.Expression,
            DaxProperty.KpiStatusExpression => (TomObject as KPI)?.StatusExpression,
            DaxProperty.KpiTargetExpression => (TomObject as KPI)?.TargetExpression,
            DaxProperty.KpiTrendExpression => (TomObject as KPI)?.TrendExpression,
            DaxProperty.RoleFilterExpression => (TomObject as TablePermission)?.FilterExpression,
            DaxProperty.CalculationItemExpression => (Owner as CalculationItem)?.Expression,
            DaxProperty.CalculationItemFormatStringExpression => (TomObject as FormatStringDefinition)?.Expression,
            DaxProperty.CalculatedTableExpression => (TomObject as CalculatedPartitionSource)?.Expression,
            DaxProperty.CalculatedColumnExpression => (TomObject as CalculatedColumn)?.Expression,
            DaxProperty.TableDefaultDetailRowsExpression => (TomObject as DetailRowsDefinition)?.Expression,
            DaxProperty.CalculationGroupMultipleOrEmptySelectionExpression => (TomObject as CalculationGroupExpression)?.Expression,
            DaxProperty.CalculationGroupMultipleOrEmptySelectionFormatStringExpression => (TomObject as FormatStringDefinition)?.Expression,
            DaxProperty.CalculationGroupNoSelectionExpression => (TomObject as CalculationGroupExpression)?.Expression,
            DaxProperty.CalculationGroupNoSelectionFormatStringExpression => (TomObject as FormatStringDefinition)?.Expression,
            DaxProperty.PartitionDataCoverageDefinitionExpression => (TomObject as DataCoverageDefinition)?.Expression,
            DaxProperty.UdfExpression => (TomObject as Function)?.Expression,
            _ => throw new NotSupportedException()
        };
    }

    /// <summary>
    /// These casts are not null-conditional, so writing requires TomObject to exist. A measure with
    /// no FormatStringDefinition, for example, makes the assignment throw NullReferenceException
    /// rather than creating a definition.
    /// </summary>
    private void SetDax(string value)
    {
        switch (this.DaxProperty)
        {
            case DaxProperty.MeasureExpression: (TomObject as Measure).Expression = value; break;
            case DaxProperty.MeasureDetailRowsExpression: (TomObject as DetailRowsDefinition).Expression = value; break;
            case DaxProperty.MeasureFormatStringExpression: (TomObject as FormatStringDefinition).Expression = value; break;
            case DaxProperty.KpiStatusExpression: (TomObject as KPI).StatusExpression = value; break;
            case DaxProperty.KpiTargetExpression: (TomObject as KPI).TargetExpression = value; break;
            case DaxProperty.KpiTrendExpression: (TomObject as KPI).TrendExpression = value; break;
            case DaxProperty.RoleFilterExpression: (TomObject as TablePermission).FilterExpression = value; break;
            case DaxProperty.CalculationItemExpression: (Owner as CalculationItem).Expression = value; break;
            case DaxProperty.CalculationItemFormatStringExpression: (TomObject as FormatStringDefinition).Expression = value; break;
            case DaxProperty.CalculatedTableExpression: (TomObject as CalculatedPartitionSource).Expression = value; break;
            case DaxProperty.CalculatedColumnExpression: (TomObject as CalculatedColumn).Expression = value; break;
            case DaxProperty.TableDefaultDetailRowsExpression: (TomObject as DetailRowsDefinition).Expression = value; break;
            case DaxProperty.CalculationGroupMultipleOrEmptySelectionExpression: (TomObject as CalculationGroupExpression).Expression = value; break;
            case DaxProperty.CalculationGroupMultipleOrEmptySelectionFormatStringExpression: (TomObject as FormatStringDefinition).Expression = value; break;
            case DaxProperty.CalculationGroupNoSelectionExpression: (TomObject as CalculationGroupExpression).Expression = value; break;
            case DaxProperty.CalculationGroupNoSelectionFormatStringExpression: (TomObject as FormatStringDefinition).Expression = value; break;
            case DaxProperty.PartitionDataCoverageDefinitionExpression: (TomObject as DataCoverageDefinition).Expression = value; break;
            case DaxProperty.UdfExpression: (TomObject as Function).Expression = value; break;
            default: throw new NotSupportedException();
        }
    }

    /// <summary>
    /// The three KPI kinds all share measure.KPI as their TomObject and differ only in DaxProperty,
    /// which is why GetDax and SetDax pick StatusExpression, TargetExpression or TrendExpression
    /// from the tag.
    /// </summary>
    public ReferencingObject(Measure measure, DaxProperty daxProperty)
    {
        Owner = measure;
        this.DaxProperty = daxProperty;
        switch (daxProperty)
        {
            case DaxProperty.MeasureExpression:
                this.TomObject = measure; break;
            case DaxProperty.MeasureDetailRowsExpression:
                // If the measure has no detail rows or format string definition, TomObject stays
                // null and Dax reads null.
                this.TomObject = measure.DetailRowsDefinition; break;
            case DaxProperty.MeasureFormatStringExpression:
                this.TomObject = measure.FormatStringDefinition; break;
            case DaxProperty.KpiStatusExpression:
                this.TomObject = measure.KPI; break;
            case DaxProperty.KpiTargetExpression:
                this.TomObject = measure.KPI; break;
            case DaxProperty.KpiTrendExpression:
                this.TomObject = measure.KPI; break;
            // Any other property, such as a calculation item kind, throws ArgumentException before
            // TomObject is set.
            default: throw new ArgumentException();
        }
    }
    /// <summary>
    /// The cast keeps the numeric value, so each KpiProperty member must share its number with the
    /// matching Kpi DaxProperty member. A value that matches no measure case throws
    /// ArgumentException in the measure constructor.
    /// </summary>
    public ReferencingObject(KPI kpi, KpiProperty kpiProperty) : this(kpi.Measure, (DaxProperty)kpiProperty) { }
    /// <summary>
    /// Returns Description, so the result is null in exactly the cases where Description is null.
    /// </summary>
    public override string ToString() => Description;
    /// <summary>
    /// For a function, Owner and TomObject are the same instance.
    /// </summary>
    public ReferencingObject(Function function)
    {
        this.DaxProperty = DaxProperty.UdfExpression;
        Owner = function;
        this.TomObject = function;
    }
    /// <summary>
    /// Owner and TomObject are both the permission, so ObjectName reports the name of the role that
    /// holds it rather than a table name.
    /// </summary>
    public ReferencingObject(TablePermission tablePermission)
    {
        this.DaxProperty = DaxProperty.RoleFilterExpression;
        Owner = tablePermission;
        this.TomObject = tablePermission;
    }
    /// <summary>
    /// For the item's own expression, TomObject is the item itself; for its format string,
    /// TomObject is the item's FormatStringDefinition, which may be null.
    /// </summary>
    public ReferencingObject(CalculationItem calcItem, DaxProperty daxProperty)
    {
        Owner = calcItem;
        this.DaxProperty = daxProperty;
        switch (daxProperty)
        {
            case DaxProperty.CalculationItemExpression:
                this.TomObject = calcItem; break;
            case DaxProperty.CalculationItemFormatStringExpression:
                this.TomObject = calcItem.FormatStringDefinition; break;
            default: throw new ArgumentException();
        }
    }

    /// <summary>
    /// TomObject is always the partition's DataCoverageDefinition, whatever daxProperty is passed.
    /// When that definition is null, Dax reads null.
    /// </summary>
    public ReferencingObject(Partition partition, DaxProperty daxProperty = DaxProperty.PartitionDataCoverageDefinitionExpression)
    {
        Owner = partition;
        this.DaxProperty = daxProperty;
        this.TomObject = partition.DataCoverageDefinition;
    }

    public ReferencingObject(CalculationGroup calculationGroup, DaxProperty daxProperty)
    {
        // Owner is the group's Table rather than the group itself, so ObjectName and Description
        // treat all four calculation group kinds as table-level.
        Owner = calculationGroup.Table;
        this.DaxProperty = daxProperty;
        switch (daxProperty)
        {
            case DaxProperty.CalculationGroupMultipleOrEmptySelectionExpression:
                this.TomObject = calculationGroup.MultipleOrEmptySelectionExpression; break;
            case DaxProperty.CalculationGroupMultipleOrEmptySelectionFormatStringExpression:
                // The `?.` leaves TomObject null when the group has no multiple-or-empty selection
                // expression, so Dax then reads null instead of the constructor throwing.
                this.TomObject = calculationGroup.MultipleOrEmptySelectionExpression?.FormatStringDefinition; break;
            case DaxProperty.CalculationGroupNoSelectionExpression:
                this.TomObject = calculationGroup.NoSelectionExpression; break;
            case DaxProperty.CalculationGroupNoSelectionFormatStringExpression:
                this.TomObject = calculationGroup.NoSelectionExpression?.FormatStringDefinition; break;
        }
    }

    public ReferencingObject(Table table, DaxProperty daxProperty)
    {
        Owner = table;
        this.DaxProperty = daxProperty;
        switch (daxProperty)
        {
            case DaxProperty.CalculatedTableExpression:
                // Only a calculated table has a source holding DAX; GetDax reads it as a
                // CalculatedPartitionSource.
                if (table.IsCalculatedTable())
                {
                    this.TomObject = table.GetCPS();
                    break;
                }
                // A table that is not calculated is rejected with ArgumentException, and this is
                // also what AsReferencing hits for an ordinary table.
                throw new ArgumentException();
            case DaxProperty.TableDefaultDetailRowsExpression: 
                this.TomObject = table.DefaultDetailRowsDefinition; break;
            default: throw new ArgumentException();
        }
    }

    /// <summary>
    /// Owner and TomObject are both the column.
    /// </summary>
    public ReferencingObject(CalculatedColumn column)
    {
        this.DaxProperty = DaxProperty.CalculatedColumnExpression;
        this.TomObject = column;
        Owner = column;
    }

    /// <summary>
    /// Two wrappers are equal only when they have the same Owner, point at the very same TOM instance
    /// and the same property. Several kinds share a TomObject, such as the three KPI kinds, so DaxProperty must
    /// be part of the comparison.
    /// </summary>
    public override bool Equals(object obj) 
        => obj is ReferencingObject tomExpr && Object.ReferenceEquals(this.TomObject, tomExpr.TomObject)
            && Object.ReferenceEquals(this.Owner, tomExpr.Owner)
            && this.DaxProperty == tomExpr.DaxProperty;

    /// <summary>
    /// A null argument gives false. Otherwise the result is whatever ReferencableObject.Equals
    /// decides when given this wrapper.
    /// </summary>
    public bool Equals(ReferencableObject obj) => obj == null ? false : obj.Equals(this);

    /// <summary>
    /// The hash mixes only Owner and DaxProperty. This agrees with Equals, because equal wrappers
    /// always share both values. The three KPI wrappers of one measure share Owner but differ in
    /// DaxProperty, so they get distinct inputs to the hash.
    /// </summary>
    public override int GetHashCode()
    {
        int hashCode = 474377772;
        hashCode = hashCode * -1521134295 + Owner.GetHashCode();
        hashCode = hashCode * -1521134295 + DaxProperty.GetHashCode();
        return hashCode;
    }
}
