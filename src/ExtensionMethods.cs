/*
 * Supplies the DAX analyzer with helpers for dictionaries keyed by model objects, a cache of
 * analysis results, display labels for model objects and KPI naming. Filter-removal dictionaries
 * keep the lowest FilterRemoval seen per key. Filter dictionaries collect distinct DaxBaseNode
 * expressions per key. ObjectCache stores DaxResult and DaxColumn values in ConditionalWeakTable
 * instances keyed on Tabular objects, and KPI parts are wrapped in a ReferencableObject that names
 * a measure together with one of its expressions. The text extensions build localized labels from
 * Strings resource formats and return null for a null object or a property they do not handle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Dax.Analyzer.Ast;
using Dax.Analyzer.Parser;
using Antlr4.Runtime;
using Microsoft.AnalysisServices;
using Microsoft.AnalysisServices.Tabular;
using ColumnType = Microsoft.AnalysisServices.Tabular.ColumnType;
using DataType = Microsoft.AnalysisServices.Tabular.DataType;
using Function = Microsoft.AnalysisServices.Tabular.Function;
using JsonSerializer = Newtonsoft.Json.JsonSerializer;

namespace Dax.Analyzer
{
    #region FilterRemoval

    /// <summary>
    /// Merge helpers used while collecting filter information; every AddFilterRemoval overload
    /// returns the same dictionary so calls can be chained.
    /// </summary>
    internal static class FilterRemovalDictionaryExtensions
    {
        /// <summary>
        /// Routes each pair through the single-key overload, so a key that appears more than once
        /// ends with its lowest value.
        /// </summary>
        public static Dictionary<T, FilterRemoval> AddFilterRemoval<T>(
            this Dictionary<T, FilterRemoval> dictionary,
            IEnumerable<KeyValuePair<T, FilterRemoval>> values)
        {
            foreach (var value in values)
            {
                dictionary.AddFilterRemoval(value.Key, value.Value);
            }

            return dictionary;
        }

        /// <summary>
        /// Gives every key the same value, each one merged with the lowest-value-wins rule of the
        /// single-key overload.
        /// </summary>
        public static Dictionary<T, FilterRemoval> AddFilterRemoval<T>(
            this Dictionary<T, FilterRemoval> dictionary,
            IEnumerable<T> keys,
            FilterRemoval value)
        {

            foreach (var key in keys)
            {
                dictionary.AddFilterRemoval(key, value);
            }

            return dictionary;
        }

        /// <summary>
        /// Keeps the lowest FilterRemoval per key, compared by enum value: if the stored value is
        /// 2, adding 1 replaces it, while adding 3 or 2 leaves it unchanged. A missing key is
        /// simply added.
        /// </summary>
        public static Dictionary<T, FilterRemoval> AddFilterRemoval<T>(
            this Dictionary<T, FilterRemoval> dictionary,
            T key,
            FilterRemoval value)
        {
            if ( dictionary.TryGetValue(key, out FilterRemoval currentRemoval) )
            {
                if (value < currentRemoval)
                {
                    dictionary[key] = value;
                }
            }
            else
            {
                dictionary.Add(key, value);
            }

            return dictionary;
        }

        /// <summary>
        /// Yields the TOM columns behind the node's column-reference arguments, skipping any
        /// reference whose Column or TomColumn is null, so unresolved references add nothing.
        /// </summary>
        public static IEnumerable<Column> GetColumns(this FunctionNode node)
        {
            return node.Args.OfTypeColumnRef()
                .Where(crn => crn.Column != null && crn.Column.TomColumn != null)
                .Select(crn => crn.Column.TomColumn);
        }

        /// <summary>
        /// Merges lists of filter expressions into the dictionary key by key, without duplicating
        /// nodes already stored; returns the same dictionary typed as T for chaining.
        /// </summary>
        public static T AddFilters<T, TKey>(
            this T dictionary,
            IEnumerable<KeyValuePair<TKey, IReadOnlyList<DaxBaseNode>>> filters)
            where T : IDictionary<TKey, IReadOnlyList<DaxBaseNode>>
        {
            foreach (var filter in filters)
            {
                // A missing key or a null entry gets a fresh list, so after this step the key
                // always maps to a non-null list.
                if (!dictionary.TryGetValue(filter.Key, out IReadOnlyList<DaxBaseNode> existing) || existing == null)
                {
                    existing = new List<DaxBaseNode>();
                    dictionary[filter.Key] = existing;
                }

                // A null or empty incoming list adds nothing, but the key still ends up present
                // with at least an empty list.
                if (filter.Value != null && filter.Value.Count > 0)
                {
                    // Only entries stored as a List<DaxBaseNode> can grow; any other IReadOnlyList
                    // already in the dictionary is left as it is.
                    if (existing is List<DaxBaseNode> list)
                    {
                        // Except yields distinct items in first-seen order and drops those already
                        // stored, so existing [a] plus incoming [b, a, b] gives [a, b].
                        list.AddRange(filter.Value.Except(existing));
                    }
                }
            }

            return dictionary;
        }

        /// <summary>
        /// Adds one expression under one key, creating the key's list on first use or when its
        /// entry is null.
        /// </summary>
        public static void AddFilter<T>(
            this IDictionary<T, IReadOnlyList<DaxBaseNode>> dictionary,
            DaxBaseNode filterExpression,
            T key)
        {
            if (!dictionary.TryGetValue(key, out IReadOnlyList<DaxBaseNode> existing) || existing == null)
            {
                existing = new List<DaxBaseNode>();
                dictionary[key] = existing;
            }

            // The Contains check keeps each expression at most once per key, comparing with the
            // node's own equality.
            if (!existing.Contains(filterExpression))
            {
                if (existing is List<DaxBaseNode> list)
                {
                    list.Add(filterExpression);
                }
            }
        }

        /// <summary>
        /// Adds the same expression under each key in turn, each key getting its own list.
        /// </summary>
        public static void AddFilter<T>(
            this IDictionary<T, IReadOnlyList<DaxBaseNode>> dictionary,
            DaxBaseNode filterExpression,
            IEnumerable<T> keys)
        {
            foreach (var key in keys)
            {
                dictionary.AddFilter(filterExpression, key);
            }
        }
    }

    #endregion

    #region ObjectCache

    /// <summary>
    /// Caches analysis results per model object. A ConditionalWeakTable matches keys by reference
    /// identity and does not keep a key alive, so an entry disappears once its model object is
    /// collected.
    /// </summary>
    public class ObjectCache : IObjectCache
    {
        /// <summary>
        /// Measures, KPI parts, columns and tables each have their own table, so a lookup only ever
        /// searches the table that matches the overload chosen.
        /// </summary>
        protected readonly ConditionalWeakTable<Microsoft.AnalysisServices.Tabular.Measure, DaxResult> Measures =
            new ConditionalWeakTable<Microsoft.AnalysisServices.Tabular.Measure, DaxResult>();

        protected readonly ConditionalWeakTable<ReferencableObject, DaxResult> Kpis =
            new ConditionalWeakTable<ReferencableObject, DaxResult>();

        protected readonly ConditionalWeakTable<Microsoft.AnalysisServices.Tabular.Column, DaxColumn> Columns =
            new ConditionalWeakTable<Microsoft.AnalysisServices.Tabular.Column, DaxColumn>();

        protected readonly ConditionalWeakTable<Microsoft.AnalysisServices.Tabular.Table, DaxResult> Tables =
            new ConditionalWeakTable<Microsoft.AnalysisServices.Tabular.Table, DaxResult>();

        /// <summary>
        /// Empties all four tables; results computed before the call must be recomputed and cached
        /// again.
        /// </summary>
        public virtual void Clear()
        {
            Measures.Clear();
            Tables.Clear();
            Kpis.Clear();
            Columns.Clear();
        }

        /// <summary>
        /// Gets the cached DAX Column, or null if it is not cached
        /// </summary>
        /// <param name="column"></param>
        public virtual DaxColumn Get(Microsoft.AnalysisServices.Tabular.Column column)
        {
            return Columns.TryGetValue(column, out DaxColumn result) ? result : null;
        }

        /// <summary>
        /// Gets the cached DAX Result of a table, or null if it is not cached
        /// </summary>
        /// <param name="table"></param>
        public virtual DaxResult Get(Microsoft.AnalysisServices.Tabular.Table table)
        {
            return Tables.TryGetValue(table, out DaxResult result) ? result : null;
        }

        /// <summary>
        /// Gets the cached DAX Result of a measure, or null if it is not cached
        /// </summary>
        /// <param name="measure"></param>
        public virtual DaxResult Get(Microsoft.AnalysisServices.Tabular.Measure measure)
        {
            return Measures.TryGetValue(measure, out DaxResult result) ? result : null;
        }

        /// <summary>
        /// Gets the cached DAX Result of a kpi, or null if it is not cached
        /// </summary>
        /// <param name="kpi"></param>
        public virtual DaxResult Get(ReferencableObject kpi)
        {
            return Kpis.TryGetValue(kpi, out DaxResult result) ? result : null;
        }

        /// <summary>
        /// Caches a DAX Object
        /// </summary>
        /// <param name="column"></param>
        /// <param name="result"></param>
        public virtual void Cache(Microsoft.AnalysisServices.Tabular.Column column, DaxColumn result)
        {
            // AddOrUpdate overwrites any result already stored for this exact column instance
            // instead of throwing on a duplicate key.
            Columns.AddOrUpdate(column,result);
        }

        /// <summary>
        /// Caches a DAX Result
        /// </summary>
        /// <param name="measure"></param>
        /// <param name="result"></param>
        public virtual void Cache(Microsoft.AnalysisServices.Tabular.Measure measure, DaxResult result)
        {
            Measures.AddOrUpdate(measure, result);
        }

        /// <summary>
        /// Caches a table's DAX Result
        /// </summary>
        /// <param name="table"></param>
        /// <param name="result"></param>
        public virtual void Cache(Microsoft.AnalysisServices.Tabular.Table table, DaxResult result)
        {
            Tables.AddOrUpdate(table, result);
        }

        /// <summary>
        /// Caches a KPIs's DAX Result
        /// </summary>
        /// <param name="kpi"></param>
        /// <param name="result"></param>
        public virtual void Cache(ReferencableObject kpi, DaxResult result)
        {
            Kpis.AddOrUpdate(kpi, result);
        }
    }

    /// <summary>
    /// Lets callers cache and look up a KPI part by KPI and property, without building the key
    /// object themselves.
    /// </summary>
    public static class ObjectCacheExtension
    {
        public static void Cache(this IObjectCache objectCache, KPI kpi, KpiProperty property, DaxResult result)
        {
            // The key wraps the KPI's measure plus a type taken from the property, so Target,
            // Status and Trend of one KPI are stored separately.
            objectCache.Cache(new ReferencableObject(kpi, property),result);
        }

        public static DaxResult Get(this IObjectCache objectCache, KPI kpi, KpiProperty property)
        {
            return objectCache.Get(new ReferencableObject(kpi, property));
        }
    }
    #endregion

    /// <summary>
    /// Event data describing a measure whose data type changes; its setters are internal, so only
    /// this assembly fills them in.
    /// </summary>
    public class MeasureChangeEventArgs : EventArgs
    {
        /// <summary>
        ///     The measure that will be impacted by this change
        /// </summary>
        public Measure Measure { get; internal set; }

        /// <summary>
        ///     The the new data type of the updated measure
        /// </summary>
        public DataType UpdatedDataType { get; internal set; }
    }

    #region Object Text

    /// <summary>
    /// Builds human-readable labels for expression-bearing model objects from Strings resource
    /// formats; every overload returns null when given a null object.
    /// </summary>
    public static class ObjectTextExtension
    {
        public static string GetText(this CalculationItem calculationItem,
            DaxProperty property = DaxProperty.CalculationItemExpression)
        {
            if (calculationItem == null)
            {
                return null;
            }
            
            // A removed item gets no suffix; otherwise the suffix names the table of the item's
            // calculation group.
            string objectName = calculationItem.IsRemoved ? "" : string.Format(Strings.OnObject, calculationItem.CalculationGroup.Table.Name);
            switch (property)
            {
                case DaxProperty.CalculationItemExpression:
                    return string.Format(Strings.CalculationItemX, calculationItem.Name) + objectName;

                case DaxProperty.CalculationItemFormatStringExpression:
                    return string.Format(Strings.FormatStringOnCalculationItemX, calculationItem.Name) + objectName;

            }

            // Any other property value has no label and gives null.
            return null;
        }
        
        public static string GetText(this Measure measure,
            DaxProperty property = DaxProperty.MeasureExpression)
        {
            if (measure == null ) return null;

            // For measure Sales on table Fact this gives 'Fact'[Sales]; a removed measure gives
            // just [Sales], since no table part is added.
            string measureObj = measure.IsRemoved ? "" : string.Format(@"'{0}'", measure.Table.Name);
            string obj = $@"{measureObj}[{measure.Name}]";

            switch ( property )
             {
                case DaxProperty.MeasureExpression:
                   return string.Format(Strings.MeasureX,obj);

                case DaxProperty.MeasureDetailRowsExpression:
                    return string.Format(Strings.DetailRowsOnMeasureX,obj);

                case DaxProperty.MeasureFormatStringExpression:
                    return string.Format(Strings.FormatStringOnMeasureX,obj);

                case DaxProperty.KpiStatusExpression:
                    return string.Format(Strings.KPIStatusOnMeasureX,obj);

                case DaxProperty.KpiTargetExpression:
                    return string.Format(Strings.KPITargetOnMeasureX,obj);

                case DaxProperty.KpiTrendExpression:
                    return string.Format(Strings.KPITrendOnMeasureX,obj);
            }

            // Properties that do not belong to a measure or its KPI give null.
            return null;
        }

        public static string GetText(this TablePermission tablePermission)
        {
            if (tablePermission == null)
            {
                return null;
            }

            // A removed permission gives null rather than a label without table and role names.
            return !tablePermission.IsRemoved
                ? string.Format(Strings.RLSFilterOnTableAndRole, tablePermission.Table.Name, tablePermission.Role.Name)
                : null;
        }

        public static string GetText(this Function function)
        {
            if (function == null)
            {
                return null;
            }

            // A removed function gives null, as with table permissions.
            return !function.IsRemoved
                ? string.Format(Strings.UserDefinedFunctionX, function.Name)
                : null;
        }

        /// <summary>
        /// No IsRemoved check here; the table name is used as is for each handled property, and any
        /// other property gives null.
        /// </summary>
        public static string GetText(this Table table, DaxProperty property = DaxProperty.CalculatedTableExpression)
        {
            if (table == null)
            {
                return null;
            }

            switch (property)
            {
                case DaxProperty.CalculatedTableExpression:
                    return string.Format(Strings.TableX, table.Name);
                case DaxProperty.TableDefaultDetailRowsExpression:
                    return string.Format(Strings.DetailRowsOnTableX, table.Name);
                case DaxProperty.CalculationGroupMultipleOrEmptySelectionExpression:
                    return string.Format(Strings.MultipleOrEmptySelectionExpressionOnCalcGroupX, table.Name);
                case DaxProperty.CalculationGroupMultipleOrEmptySelectionFormatStringExpression:
                    return string.Format(Strings.MultipleOrEmptySelectionFormatStringExpressionOnCalcGroupX, table.Name);
                case DaxProperty.CalculationGroupNoSelectionExpression:
                    return string.Format(Strings.NoSelectionExpressionOnCalcGroupX, table.Name);
                case DaxProperty.CalculationGroupNoSelectionFormatStringExpression:
                    return string.Format(Strings.NoSelectionFormatStringExpressionOnCalcGroupX, table.Name);
            }

            return null;
        }

        public static string GetText(this CalculatedColumn column)
        {
            if (column == null)
            {
                return null;
            }

            // A removed column keeps a label, but only with its own name and no table.
            return !column.IsRemoved ? string.Format(Strings.TableColumnX, column.Table.Name, column.Name) :
                string.Format(Strings.ColumnX, column.Name);
        }


        public static string GetText(this Partition partition )
        {
            if (partition == null)
            {
                return null;
            }

            // A removed partition is labelled by its name alone; otherwise its table name is
            // added.
            return !partition.IsRemoved
                ? string.Format(Strings.DataCoverageDefinitionOnPartitionXOfTableY, partition.Name, partition.Table.Name)
                : string.Format(Strings.DataCoverageDefinitionOnPartitionX, partition.Name);
        }

    }

    #endregion

    #region ReferenceableObject

    /// <summary>
    /// Defines an object that can be referenced in a DAX expression
    /// </summary>
    public class ReferencableObject
    {
        /// <summary>
        /// MEASURE_FORMAT brackets a name, e.g. Sales becomes [Sales]; OTHER_FORMAT writes the
        /// object type followed by the quoted name.
        /// </summary>
        private const string MEASURE_FORMAT = @"[{0}]";
        private const string OTHER_FORMAT = @"{0} ""{1}""";

        /// <summary>
        /// Object means the object itself; the KPI and format-string values mean one specific
        /// expression attached to the measure held in Object.
        /// </summary>
        public ReferencableObjectType Type { get; internal set; }

        public NamedMetadataObject Object { get; internal set; }

        /// <summary>
        /// Two instances are equal only if they have the same Type and hold the very same model
        /// object instance, not just objects with the same name.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is ReferencableObject referenceableObject))
            {
                return false;
            }

            return Type == referenceableObject.Type && ReferenceEquals(Object, referenceableObject.Object);
        }

        /// <summary>
        /// KPI and format-string kinds are always labelled as belonging to a measure; plain objects
        /// are labelled by their metadata type, with OTHER_FORMAT for any type not listed.
        /// </summary>
        public override string ToString()
        {
            var name = Object.Name;
            switch (Type)
            {
                case ReferencableObjectType.KpiGoal:
                    return string.Format(Strings.KPITargetOnMeasureX,string.Format(MEASURE_FORMAT, name));
                case ReferencableObjectType.KpiTrend:
                    return string.Format(Strings.KPITrendOnMeasureX, string.Format(MEASURE_FORMAT, name));
                case ReferencableObjectType.KpiStatus:
                    return string.Format(Strings.KPIStatusOnMeasureX, string.Format(MEASURE_FORMAT, name));
                case ReferencableObjectType.FormatStringExpression:
                    return string.Format(Strings.FormatStringExpressionOnMeasureX, string.Format(MEASURE_FORMAT,name));
                default:
                    switch ( Object.ObjectType )
                    {
                        case ObjectType.Table:
                            return string.Format(Strings.TableX, name);
                        case ObjectType.Column:
                            // The ObjectType check makes the cast to Column apply only to column
                            // objects, whose table name is needed for the label.
                            return string.Format(Strings.TableColumnX,
                                (Object as Column).Table.Name, name);
                     case ObjectType.Measure:
                            return string.Format(Strings.MeasureX,
                                string.Format(MEASURE_FORMAT,name));
                    }

                    return string.Format(OTHER_FORMAT, Object.ObjectType, name);
            }
        }

        /// <summary>
        /// Tells whether the referencing expression is the one that defines this object: same owner
        /// instance, plus a DAX property that matches Type. For example, a KpiStatus entry matches
        /// a KpiStatusExpression on its measure but not that measure's MeasureExpression.
        /// </summary>
        public bool Equals(ReferencingObject obj)
        {
            if (obj == null) return false;

            // A plain object matches only the main expression of a measure, calculated table,
            // calculated column or user-defined function, never a secondary expression such as a
            // format string.
            if ( Type == ReferencableObjectType.Object && ReferenceEquals(obj.Owner, Object))
            {
                switch (obj.DaxProperty)
                {
                    case DaxProperty.MeasureExpression:
                    case DaxProperty.CalculatedTableExpression:
                    case DaxProperty.CalculatedColumnExpression:
                    case DaxProperty.UdfExpression:
                        return true;
                    default:
                        return false;
                }
            }

            // For KPI kinds, each kind matches only its own KPI expression property; any other
            // property falls through to false.
            if (ReferenceEquals(obj.Owner, Object))
            {
                switch (obj.DaxProperty)
                {
                    case DaxProperty.KpiStatusExpression:
                        return Type == ReferencableObjectType.KpiStatus;
                    case DaxProperty.KpiTargetExpression:
                        return Type == ReferencableObjectType.KpiGoal;
                    case DaxProperty.KpiTrendExpression:
                        return Type == ReferencableObjectType.KpiTrend;
                }
            }

            return false;
        }

        /// <summary>
        /// Equal instances share Type and Object, so they always get the same hash. A plain object
        /// hashes like the wrapped model object; other kinds mix in Type so a measure and its KPI
        /// parts usually land in different buckets.
        /// </summary>
        public override int GetHashCode()
        {
            if (Type == ReferencableObjectType.Object)
            {
                return Object.GetHashCode();
            }
            
            // The seed and multiplier combine the two hashes in order; the arithmetic can overflow
            // and wrap around, which is harmless in unchecked context.
            var hashCode = 1605498703;
            hashCode = hashCode * -1521134295 + Type.GetHashCode();
            hashCode = hashCode * -1521134295 + Object.GetHashCode();
            return hashCode;
        }

        /// <summary>
        /// A KPI part is identified by its measure, not the KPI object, plus a Type taken from the
        /// property.
        /// </summary>
        internal ReferencableObject(KPI kpi, KpiProperty property)
        {
            switch (property)
            {
                case KpiProperty.Target :
                    Type = ReferencableObjectType.KpiGoal;
                    break;
                case KpiProperty.Status :
                    Type = ReferencableObjectType.KpiStatus;
                    break;
                case KpiProperty.Trend :
                    Type = ReferencableObjectType.KpiTrend;
                    break;
            }

            Object = kpi.Measure;
        }

        /// <summary>
        /// Maps a reference kind to its Type; any kind not listed, including a plain measure
        /// reference, becomes Object.
        /// </summary>
        internal ReferencableObject(Measure measure, ReferenceType referenceType)
        {
            switch (referenceType)
            {
                case ReferenceType.KpiGoal:
                    Type = ReferencableObjectType.KpiGoal;
                    break;
                case ReferenceType.KpiStatus:
                    Type = ReferencableObjectType.KpiStatus;
                    break;
                case ReferenceType.KpiTrend:
                    Type = ReferencableObjectType.KpiTrend;
                    break;
                case ReferenceType.MeasureFormatString:
                    Type = ReferencableObjectType.FormatStringExpression;
                    break;
                default:
                    Type = ReferencableObjectType.Object;
                    break;

            }

            Object = measure;
        }

        /// <summary>
        /// Wraps any named model object as a reference to the object itself.
        /// </summary>
        internal ReferencableObject(NamedMetadataObject obj)
        {
            Type = ReferencableObjectType.Object;
            Object = obj;
        }
    }

    #endregion

    #region KpiProperty

    public static class KpiPropertyExtension
    {
        /// <summary>
        /// Gives the measure property that holds a given kind of reference; any kind not listed
        /// maps to the main measure expression.
        /// </summary>
        public static DaxProperty GetMeasureProperty(this ReferenceType referenceType)
        {
            switch (referenceType)
            {
                case ReferenceType.KpiGoal:
                    return DaxProperty.KpiTargetExpression;
                case ReferenceType.MeasureFormatString:
                    return DaxProperty.MeasureFormatStringExpression;
                case ReferenceType.KpiTrend:
                    return DaxProperty.KpiTrendExpression;
                case ReferenceType.KpiStatus:
                    return DaxProperty.KpiStatusExpression;
                default:
                    return DaxProperty.MeasureExpression;
            }
        }

        /// <summary>
        /// Localized name of a KPI part; any value other than Status, Target or Trend throws
        /// NotSupportedException.
        /// </summary>
        public static string GetDisplayString(this KpiProperty value)
        {
            switch (value)
            {
                case KpiProperty.Status:
                    return Strings.KpiStatus;
                case KpiProperty.Target:
                    return Strings.KpiTarget;
                case KpiProperty.Trend:
                    return Strings.KpiTrend;
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Builds an internal name that is not translated: a Status KPI on measure Sales gives
        /// "_Sales Status".
        /// </summary>
        [System.ComponentModel.Localizable(false)]
        public static string GetName(this KPI kpi, KpiProperty kpiProperty)
        {
            return @"_" + kpi.Measure.Name + " " + kpiProperty.ToString();
        }

        [System.ComponentModel.Localizable(false)]
        public static string GetFormatStringName(this Measure measure)
        {
            // For measure Sales this gives "_Sales FormatString", following the same
            // underscore-prefixed pattern as GetName.
            return @"_" + measure.Name + " FormatString";
        }

        /// <summary>
        /// Returns the KPI's DAX text for the property, null when the KPI is null, and throws for
        /// any property other than Status, Target or Trend.
        /// </summary>
        public static string GetDax(this KpiProperty value, KPI kpi)
        {

            if (kpi == null)
            {
                return null;
            }

            switch (value)
            {
                case KpiProperty.Status:
                    return kpi.StatusExpression;
                case KpiProperty.Target:
                    return kpi.TargetExpression;
                case KpiProperty.Trend:
                    return kpi.TrendExpression;
                default:
                    throw new NotSupportedException();
            }
        }
    }

    #endregion

}
