namespace Dax.Analyzer;

using System.Collections;

/// <summary>
/// Analyses keyed by referencing object, plus reference statistics that are only filled after
/// AggregateReferenceStatistics runs.
/// </summary>
internal class SemanticAnalysisCollection : IReadOnlyDictionary<ReferencingObject, SemanticAnalysis> {
    private readonly Dictionary<ReferencingObject, SemanticAnalysis> analyses = new();
    private Dictionary<object, ReferenceStatistics>? aggregatedStats;

    public IReadOnlyDictionary<object, ReferenceStatistics>? ReferenceStats => aggregatedStats;

    public void Clear() {
        analyses.Clear();
        aggregatedStats?.Clear();
    }
    
    /// <summary>
    /// Recursively count the number of references to a specified base object. Also return the number of direct references.
    /// </summary>
    /// <param name="usedBy">Mapping of referenced object to referencing objects (including number of occurences).</param>
    /// <param name="baseObj">The target reference</param>
    /// <param name="directRefs">The number of direct references to the base object, filled as an out parameter.</param>
    private int CountRefs(Dictionary<object, Dictionary<ReferencingObject, int>> usedBy, object baseObj, out int directRefs, HashSet<object>? path = null) {
        // Recollection of the algorithm:
        // To determine total refs to baseObj:
        // total_refs(baseObj) = direct_refs(baseObj) + sum(total_refs(ref) * refs_in_ref for ref in refs_to(baseObj) if ref != baseObj)

        directRefs = 0;
        
        // An object nobody references has zero direct and zero total references.
        if (!usedBy.TryGetValue(baseObj, out var refs)) {
            return 0;
        }

        // Direct references count every link, so a measure using the target twice adds 2.
        directRefs = refs.Values.Sum();
        int sum = 0;
        path ??= [];
        path.Add(baseObj);

        foreach (var (referencingObj, count) in refs) {
            // skip self-references and objects already on the path (cycles)
            if (referencingObj.TomObject != baseObj && !path.Contains(referencingObj.AsReferencable())) {
                // Indirect uses multiply: if B uses A twice and B is itself used 3 times in total,
                // those uses add 3 * 2 = 6 to A.
                sum += CountRefs(usedBy, referencingObj.AsReferencable(), out _, path) * count;
            }
        }
        path.Remove(baseObj);

        return directRefs + sum;
    }

    /// <summary>
    /// Calculate the number of direct and indirect references for each measure or KPI in the model
    /// </summary>
    public void AggregateReferenceStatistics() {
        // Inverted graph: referenced object to the referencing objects and their link counts.
        Dictionary<object, Dictionary<ReferencingObject, int>> usedBy = [];

        // first, build graph for easier traversal    
        foreach (var (referencingObj, semanticAnalysis) in this.Where(kvp => kvp.Key.IsMeasureOrKpi())) {
            foreach (var (referencedObject, daxLinks) in semanticAnalysis.References) {
                if (!usedBy.TryGetValue(referencedObject, out var refCounts)) {
                    refCounts = new();
                    usedBy.Add(referencedObject, refCounts);
                }

                // Add a reference to this object to the references dictionary
                if (refCounts.TryGetValue(referencingObj, out var count)) {
                    // Counts accumulate when several keys map to the same referencing object.
                    refCounts[referencingObj] = count + daxLinks.Count;
                } else {
                    refCounts[referencingObj] = daxLinks.Count;
                }
            }
        }

        // calculate direct and total references for each measure or KPI
        aggregatedStats = this.Keys
            .Where(obj => obj.IsMeasureOrKpi())
            .Select(obj => obj.AsReferencable())
            .ToDictionary(
                obj => obj,
                obj => {
                    // Indirect references are the total minus the direct ones; for example 5 total
                    // with 2 direct gives 3 indirect.
                    var totalRefs = CountRefs(usedBy, obj, out int directRefs);
                    return new ReferenceStatistics(obj, directRefs, totalRefs - directRefs);
                }
            );
    }

    public void Add(ReferencingObject obj, SemanticAnalysis semanticAnalysis) {
        // Adding an existing key overwrites its analysis instead of throwing.
        analyses[obj] = semanticAnalysis;
    }

    public SemanticAnalysis this[ReferencingObject key] => analyses[key];

    public IEnumerable<ReferencingObject> Keys => analyses.Keys;
    public IEnumerable<SemanticAnalysis> Values => analyses.Values;
    public int Count => analyses.Count;

    public bool ContainsKey(ReferencingObject key) => analyses.ContainsKey(key);
    public IEnumerator<KeyValuePair<ReferencingObject, SemanticAnalysis>> GetEnumerator() => analyses.GetEnumerator();
    public bool TryGetValue(ReferencingObject key, out SemanticAnalysis value) => analyses.TryGetValue(key, out value);
    IEnumerator IEnumerable.GetEnumerator() => ((IEnumerable)analyses).GetEnumerator();
    
    internal bool Remove(ReferencingObject key) {
        return analyses.Remove(key);
    }
}
