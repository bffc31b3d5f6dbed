/*
 * Answers whether a column can be reached by relationship expansion from a table result or a set
 * of base tables, taking into account relationships that evaluation contexts modify. The public
 * overloads normalize their input and pass a factory for the relationship activation, so the
 * activation is built only when the plain per-table check fails. The private core tries three
 * stages in order: the cached model as is, a direct hop along an activated relationship, and a new
 * cache built with the activated relationships.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dax.Analyzer.Ast;
using Dax.Analyzer.Parser;
using Microsoft.AnalysisServices.Tabular;

namespace Dax.Analyzer.Util;

public static class ModelStructureCacheExtensions
{
    public static bool HasExpandedColumn(this IModelStructureCache cache, DaxResult tableResult, Column expandedColumn, IEnumerable<AbstractContext> evaluationContext)
    {
        // An empty lineage leaves no table to expand from, so the answer is false without
        // consulting the cache.
        if (tableResult.LineageTables.Count == 0)
        {
            return false;
        }

        // The lambda merges the relationships modified by the contexts with those carried by the
        // result itself.
        return cache.HasExpandedColumn(tableResult.LineageTables, expandedColumn,
            () => GetRelationshipActivation(evaluationContext, tableResult.ModifiedRelationships));
    }

    public static bool HasExpandedColumn(this IModelStructureCache cache, DaxResult tableResult, Column expandedColumn)
    {
        if (tableResult.LineageTables.Count == 0)
        {
            return false;
        }

        return cache.HasExpandedColumn(tableResult.LineageTables, expandedColumn,
            () => GetRelationshipActivation(tableResult.ModifiedRelationships));
    }

    public static bool HasExpandedColumn(this IModelStructureCache cache, IEnumerable<Table> baseTables,
        Column expandedColumn, IEnumerable<AbstractContext> evaluationContext)
    {
        // Materializing once avoids enumerating baseTables in each of the three loops of the core
        // method; an existing array is reused as is.
        var tables = baseTables as Table[] ?? baseTables.ToArray();
        return cache.HasExpandedColumn(tables, expandedColumn,
            () => GetRelationshipActivation(evaluationContext));
    }

    /// <summary>
    /// The stages run from cheapest to most expensive, and each returns true at the first matching
    /// table.
    /// </summary>
    private static bool HasExpandedColumn(this IModelStructureCache cache, IReadOnlyList<Table> tables,
        Column expandedColumn, Func<ModelStructureCache.RelationshipActivation?> activationCreator)
    {
        foreach (var table in tables)
        {
            //If we can expand into the column from the base table, there is nothing more to do
            if (cache.HasExpandedColumn(table, expandedColumn))
            {
                return true;
            }
        }

        // A null activation means no relationship is activated, so the plain model's negative
        // answer stands.
        var activation = activationCreator();

        if (activation == null)
        {
            return false;
        }

        foreach (var table in tables)
        {
            //If we just need to tweak the relationships to expand into the target column, we can just do this
            if (activation.Paths.TryGetValue(table, out var paths) && paths.Contains(expandedColumn.Table))
            {
                return true;
            }
        }

        // A fresh cache over the model with the activated relationships catches paths longer than
        // one hop; it is built on each call and not kept.
        var relationshipCachedModel = new ModelStructureCache(cache.Model, activation.Relationships);

        foreach (var table in tables)
        {
            if (relationshipCachedModel.HasExpandedColumn(table, expandedColumn))
            {
                return true;
            }
        }

        return false;
    }

    public static bool HasExpandedColumn(this IModelStructureCache cache, Table baseTable, Column expandedColumn,
        IEnumerable<AbstractContext> evaluationContext)
    {
        return cache.HasExpandedColumn(new[] { baseTable }, expandedColumn, evaluationContext);
    }

    private static ModelStructureCache.RelationshipActivation? GetRelationshipActivation(
        IReadOnlyDictionary<Relationship, CrossFilterDirection> modifiedRelationships)
    {
        // With no modified relationships the caller gets null and stops after the plain check.
        if (modifiedRelationships.Count == 0)
        {
            return null;
        }


        var activatedRels = modifiedRelationships.Keys.ToList();

        return new ModelStructureCache.RelationshipActivation(GetActivatedPaths(activatedRels), activatedRels);
    }

    private static ModelStructureCache.RelationshipActivation? GetRelationshipActivation(
        IEnumerable<AbstractContext>? evaluationContexts)
    {
        if (evaluationContexts == null)
        {
            return null;
        }

        var evaluationContextArray = evaluationContexts as AbstractContext[] ?? evaluationContexts.ToArray();
        if (evaluationContextArray.Length == 0)
        {
            return null;
        }

        // Relationships come from filter contexts and from the iterators of row contexts; other
        // context types contribute nothing, and duplicates are kept.
        var activatedRels = evaluationContextArray.OfType<FilterContext>().SelectMany(f => f.ModifiedRelationships.Keys)
            .Concat(evaluationContextArray.OfType<RowContext>().SelectMany(f => f.Iterator.ModifiedRelationships.Keys))
            .ToArray();

        if (activatedRels.Length == 0)
        {
            return null;
        }

        return new ModelStructureCache.RelationshipActivation(GetActivatedPaths(activatedRels), activatedRels);
    }


    private static ModelStructureCache.RelationshipActivation? GetRelationshipActivation(
        IEnumerable<AbstractContext>? evaluationContexts,
        IReadOnlyDictionary<Relationship, CrossFilterDirection> additionalModifiedRelationships)
    {
        // Null contexts return null even when additional relationships exist, so the result's own
        // modified relationships are then ignored.
        if (evaluationContexts == null)
        {
            return null;
        }

        var evaluationContextArray = evaluationContexts as AbstractContext[] ?? evaluationContexts.ToArray();
        // An empty context array with non-empty additional relationships still goes on to build an
        // activation.
        if (evaluationContextArray.Length == 0 && additionalModifiedRelationships.Count == 0)
        {
            return null;
        }

        var activatedRels = evaluationContextArray.OfType<FilterContext>().SelectMany(f => f.ModifiedRelationships.Keys)
            .Concat(evaluationContextArray.OfType<RowContext>().SelectMany(f => f.Iterator.ModifiedRelationships.Keys))
            .Concat(additionalModifiedRelationships.Keys)
            .ToArray();

        if (activatedRels.Length == 0)
        {
            return null;
        }

        return new ModelStructureCache.RelationshipActivation(GetActivatedPaths(activatedRels), activatedRels);
    }

    /// <summary>
    /// Example: relationships Sales→Product and Sales→Date give {Sales: {Product, Date}}.
    /// Relationships missing either end are skipped, and the cross-filter direction is not used, so
    /// paths only run from the from-table to the to-table.
    /// </summary>
    private static Dictionary<Table, HashSet<Table>>
        GetActivatedPaths(IList<Relationship> activatedRels)
    {
        var relationshipPaths = new Dictionary<Table, HashSet<Table>>();

        foreach (var rel in activatedRels)
        {
            if (rel.FromTable is null || rel.ToTable is null)
            {
                continue;
            }

            if (!relationshipPaths.TryGetValue(rel.FromTable, out var value))
            {
                value = new HashSet<Table>();
                relationshipPaths.Add(rel.FromTable, value);
            }

            value.Add(rel.ToTable);
        }

        return relationshipPaths;
    }
}
