/*
 * Collects the references found in a DAX expression, keyed by the referenced object: a model
 * metadata object, or a ReferencableObject key pairing a measure or KPI with a reference kind.
 * Each stored link goes into that object's DaxLinks and into one flat list that SortReferences
 * orders by stop position. Column, measure and KPI references also add an indirect link to their
 * table. Two separate sets record tables and columns marked as iterated and filtered. The typed
 * indexers return a shared empty list for unknown objects.
 */
namespace Dax.Analyzer;

using System.Collections;
using System.ComponentModel;
using Antlr4.Runtime;
using Dax.Analyzer.Util;
using Microsoft.AnalysisServices.Tabular;

[Localizable(false)]
public class DaxDependencies : IReadOnlyDictionary<object, DaxLinks>
{
    private HashSet<Table> iteratedFilteredTables = new HashSet<Table>();
    private HashSet<Column> iteratedFilteredColumns = new HashSet<Column>();

    public IReadOnlySet<Table> IteratedFilteredTables => iteratedFilteredTables;

    public IReadOnlySet<Column> IteratedFilteredColumns => iteratedFilteredColumns;

    private Dictionary<object, DaxLinks> linksByObject = new Dictionary<object, DaxLinks>();
    private List<DaxLink> allLinks = new List<DaxLink>();

    public IReadOnlyList<DaxLink> AllLinks => allLinks;

    public IEnumerable<object> Keys => linksByObject.Keys;

    public IEnumerable<DaxLinks> Values => linksByObject.Values;

    public int Count => linksByObject.Count;

    internal static readonly DaxDependencies Empty = new DaxDependencies();
    private static IReadOnlyList<DaxLink> EmptyList = new List<DaxLink>();

    /// <summary>
    /// Unlike the typed indexers, this one returns null for an unknown key.
    /// </summary>
    public DaxLinks this[object key] => linksByObject.TryGetValue(key, out var value) ? value : null;

    public IReadOnlyList<DaxLink> this[Tabular.NamedMetadataObject obj] => linksByObject.TryGetValue(obj, out var value) ? value : EmptyList;

    public IReadOnlyList<DaxLink> this[Tabular.KPI kpi, KpiProperty kpiProperty]
    {
        get
        {
            var key = new ReferencableObject(kpi, kpiProperty);
            return linksByObject.TryGetValue(key, out var value) ? value : EmptyList;
        }
    }

    void InternalAdd(object obj, DaxLink reference)
    {
        if (!linksByObject.TryGetValue(obj, out var links))
        {
            // The list for this object is only created when the very first
            // dependency is determined.
            links = new DaxLinks();
            linksByObject.Add(obj, links);
        }

        // A duplicate is the same object at the same start index; a second reference at one
        // position is dropped from both collections.
        if (!links.Any(r => r.Object == reference.Object && r.StartIndex == reference.StartIndex))
        {
            links.Add(reference);
            allLinks.Add(reference);
        }
    }

    public void SortReferences()
    {
        // Orders by stop index only; List.Sort is not stable, so links sharing a stop index can
        // come out in any order.
        allLinks.Sort((i1, i2) => i1.StopIndex.CompareTo(i2.StopIndex));
    }

    internal void AddIteratedFilteredTable(Table table)
    {
        iteratedFilteredTables.Add(table);
    }

    internal void AddIteratedFilteredColumn(Column column)
    {
        iteratedFilteredColumns.Add(column);
    }

    internal void Add(ReferencableObject obj, DaxLink reference)
    {
        InternalAdd(obj, reference);
    }

    internal void Add(Tabular.NamedMetadataObject obj, DaxLink reference)
    {
        InternalAdd(obj, reference);
    }

    internal void Add(Tabular.NamedMetadataObject obj, ParserRuleContext context, bool fullyQualified, bool filterRemoval)
    {
        // The extra table link covers only the first token of the reference, is marked fully
        // qualified and indirect, and carries the same filterRemoval flag.
        if (obj.ObjectType == ObjectType.Measure || obj.ObjectType == ObjectType.Column)
        {
            Add(obj, new DaxLink(context, fullyQualified, filterRemoval, obj));
            Add((obj.Parent as Table), new DaxLink(context.Start.StartIndex, context.Start.StopIndex, true, filterRemoval, obj.Parent, true));
        }
        else if (obj.ObjectType == ObjectType.Table)
        {
            // Table references are recorded as not fully qualified.
            Add(obj, new DaxLink(context, false, filterRemoval, obj));
        }
        else if (obj.ObjectType == ObjectType.Function || obj.ObjectType == ObjectType.Calendar)
        {
            // Functions and calendars span only the start token and are never marked fully
            // qualified, filter-removing or indirect.
            Add(obj, new DaxLink(context.Start.StartIndex, context.Start.StopIndex, false, false, obj, false));
        }
        else
        {
            throw new ArgumentException("This method can only add references to measures, columns, tables, calendars, or functions", nameof(obj));
        }
    }

    internal void Add(Tabular.Measure measure, ReferenceType referenceType, ParserRuleContext context, bool fullyQualified, bool filterRemoval)
    {
        // Keyed by measure plus reference type, so each kind of reference is tracked apart; the
        // table link falls back to the measure's table.
        var key = new ReferencableObject(measure, referenceType);
        Add(key, new DaxLink(context, fullyQualified, filterRemoval, key));
        Add(measure.Table, new DaxLink(context.Start.StartIndex, context.Start.StopIndex, true, filterRemoval, measure.Table, true));
    }

    internal void Add(Tabular.KPI kpi, KpiProperty kpiProperty, ParserRuleContext context, bool fullyQualified, bool filterRemoval)
    {
        var key = new ReferencableObject(kpi, kpiProperty);
        Add(key, new DaxLink(context, fullyQualified, filterRemoval, key));
        Add(kpi.Measure.Table, new DaxLink(context.Start.StartIndex, context.Start.StopIndex, true, filterRemoval, kpi.Measure.Table, true));
    }

    public bool ContainsKey(object key) => linksByObject.ContainsKey(key);

    public bool TryGetValue(object key, out DaxLinks value) => linksByObject.TryGetValue(key, out value);

    public IEnumerator<KeyValuePair<object, DaxLinks>> GetEnumerator() => linksByObject.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => linksByObject.GetEnumerator();
}
