/*
 * Collects, for one target object, the DAX links that each referencing object makes to it, and
 * exposes them as a read-only dictionary keyed by the referencing object. Add pulls the links for
 * the target out of a semantic analysis and appends them to that referencer's list, while Remove
 * drops the referencer entirely. The constructors only fix the target, which for a KPI is wrapped
 * together with the chosen KPI property.
 */
using Microsoft.AnalysisServices.Tabular;
using System.Collections;
using System.Collections.Generic;

namespace Dax.Analyzer;

public class DaxReferences : IReadOnlyDictionary<ReferencingObject, List<DaxLink>>
{
    /// <summary>
    /// Shared instance with no target and no entries.
    /// </summary>
    internal static readonly DaxReferences Empty = new();

    private readonly object targetObject;

    private readonly Dictionary<ReferencingObject, List<DaxLink>> cache = new();


    private DaxReferences()
    {
    }

    public DaxReferences(object obj)
    {
        targetObject = obj;
    }

    public DaxReferences(KPI kpi, KpiProperty kpiProperty)
    {
        targetObject = new ReferencableObject(kpi, kpiProperty);
    }

    public DaxReferences(Column column)
    {
        targetObject = column;
    }

    public DaxReferences(Table table)
    {
        targetObject = table;
    }

    public DaxReferences(Measure measure)
    {
        targetObject = measure;
    }

    internal void Add(ReferencingObject refObj, SemanticAnalysis analysis)
    {
        if (!cache.TryGetValue(refObj, out var list))
        {
            list = new List<DaxLink>();
            cache[refObj] = list;
        }

        // Links are appended, so adding the same referencer twice without a Remove in between
        // keeps both sets of links.
        list.AddRange(analysis.References[targetObject]);
    }

    internal void Remove(ReferencingObject refObj)
    {
        cache.Remove(refObj);
    }

    public List<DaxLink> this[ReferencingObject key] => cache[key];

    public IEnumerable<ReferencingObject> Keys => cache.Keys;

    public IEnumerable<List<DaxLink>> Values => cache.Values;

    public int Count => cache.Count;

    public bool ContainsKey(ReferencingObject key) => cache.ContainsKey(key);

    public IEnumerator<KeyValuePair<ReferencingObject, List<DaxLink>>> GetEnumerator()
    {
        return cache.GetEnumerator();
    }

    public bool TryGetValue(ReferencingObject key, out List<DaxLink> value)
    {
        return cache.TryGetValue(key, out value);
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return cache.GetEnumerator();
    }
}
