using Dax.Analyzer.Ast;
using Dax.Analyzer.Parser;
using Dax.Analyzer.Util;
using DaxMetadata = Dax.Analyzer.Util.DaxMetadata;
using Microsoft.AnalysisServices.Tabular;
using System.ComponentModel;
using Column = Microsoft.AnalysisServices.Tabular.Column;
using Measure = Microsoft.AnalysisServices.Tabular.Measure;

namespace Dax.Analyzer;

[Localizable(false)]
public static class SemanticAnalyzerFixupExtension
{
    private static string QuoteColumnOrMeasure(string objectName)
    {
        // A closing bracket in the name is doubled, so "a]b" becomes "[a]]b]".
        return '[' + objectName.Replace("]", "]]") + ']';
    }

    private static string QuoteTable(string tableName)
    {
        // A single quote in the name is doubled, so "O'Brien" becomes "'O''Brien'".
        return '\'' + tableName.Replace("'", "''") + '\'';
    }

    /// <summary>
    /// Reanalyzes all objects that are affected by a rename of an object or a new object with the same name.
    /// </summary>
    /// <param name="analyzer"></param>
    /// <param name="newName">The new name of the renamed object or the name of the new object.</param>
    public static void ReanalyzeAffectedChainByName(this ISemanticAnalyzer analyzer, string newName)
    {
        // Only analyses that already fail are picked, whose owner still exists and whose text
        // holds the new name anywhere, ignoring case. A new or renamed object may resolve
        // references that were broken before. The text match is loose, so unrelated expressions
        // can be picked too; that only costs an extra reanalysis.
        var broken = analyzer.SemanticAnalyses.Where(
                kvp => kvp.Value != null &&
                kvp.Value.HasError &&
                !kvp.Key.Owner.IsRemoved &&
                kvp.Key.Dax?.IndexOf(newName, StringComparison.OrdinalIgnoreCase) >= 0)
            .Select(kvp => kvp.Key).ToList();

        // The visited set is seeded with the broken objects, so they are reanalyzed even if
        // nothing else references them.
        var visited = new HashSet<ReferencingObject>(broken);
        // An object that cannot act as a referencable target still gets reanalyzed, but its
        // dependents are not walked.
        var stack = new Stack<object>(broken.Select(refObj => refObj.AsReferencable()).Where(obj => obj != null));
        while (stack.Count > 0)
        {
            var refObj = stack.Pop();
            foreach (var affectedRefObject in analyzer.GetReferences(refObj).Keys)
            {
                // The visited check stops cycles between objects that reference each other from
                // looping forever.
                if (visited.Contains(affectedRefObject))
                    continue;

                visited.Add(affectedRefObject);

                if (affectedRefObject.AsReferencable() is { } affectedReferencable)
                    stack.Push(affectedReferencable);
            }
        }

        // force reanalysis so broken analyses of old expressions attached to notifications don't leak through
        analyzer.ClearAnalysis(visited);
        // The analysis is cleared before it runs again, so stale results are not reused. Removed
        // owners are skipped inside Analyze.
        analyzer.Analyze(visited, false, true);
    }

    /// <summary>
    /// Reanalyzes all objects that are affected by a change of an object.
    /// </summary>
    /// <param name="analyzer"></param>
    /// <param name="refObj">The changed object.</param>
    public static void ReanalyzeAffectedChain(this ISemanticAnalyzer analyzer, object refObj)
    {
        // Depth-first walk over everything that depends, directly or not, on the changed object.
        // The changed object itself is added only when something references it.
        var visited = new HashSet<ReferencingObject>();
        var stack = new Stack<object>();
        stack.Push(refObj);
        while (stack.Count > 0)
        {
            refObj = stack.Pop();
            foreach (var affectedRefObject in analyzer.GetReferences(refObj).Keys)
            {
                if (visited.Contains(affectedRefObject))
                    continue;

                visited.Add(affectedRefObject);

                if (affectedRefObject.AsReferencable() is { } affectedReferencable)
                    stack.Push(affectedReferencable);
            }
        }

        // force reanalysis of entire chain so broken analyses of old expressions attached to notifications don't leak through
        analyzer.ClearAnalysis(visited);
        analyzer.Analyze(visited, false, true);
    }

    private static void ClearAnalysis(this ISemanticAnalyzer analyzer, IEnumerable<ReferencingObject> objects)
    {
        foreach (var obj in objects)
            analyzer.ClearAnalysis(obj);
    }

    private static void Analyze(this ISemanticAnalyzer analyzer, IEnumerable<ReferencingObject> objects, bool reanalyze,
        bool triggerEvents)
    {
        foreach (var obj in objects)
        {
            // Objects deleted during the rename or delete are skipped, since analyzing them would
            // refer to objects no longer in the model.
            if (!obj.Owner.IsRemoved)
                analyzer.Analyze(obj, reanalyze, triggerEvents);
        }
    }

    private static void DefaultFixupApplier(ReferencingObject obj, string newDax)
    {
        obj.Dax = newDax;
    }

    /// <summary>
    /// Fixes up a dependency container of nodes (usually a DAX expression). Replaces all references to the renamed object accordingly.
    /// </summary>
    /// <param name="analyzer">
    /// Analyzer.
    /// </param>
    /// <param name="table">
    /// Table that was renamed.
    /// </param>
    /// <param name="newName">New name.</param>
    /// <param name="alwaysAddQuotes">Adds single quotes around the table name, even if it's valid unquoted.</param>
    /// <param name="fixQualifiers">Fixes table name for object qualifiers authored without quotes when switching from valid unquoted name to quoted name.</param>
    /// <param name="fixupApplier">
    /// Performs the actual renaming. If null, sets <code>Dax</code> property to the new expression. 
    /// Override and don't use the extensions to trigger TOM events and thus refresh all open files.
    /// </param>
    public static void Fixup(this ISemanticAnalyzer analyzer, Table table, string newName,
        bool alwaysAddQuotes = false, bool fixQualifiers = false, Action<ReferencingObject, string>? fixupApplier = null)
    {
        // A name that is not valid unquoted must be quoted wherever it is written, whatever the
        // caller asked for.
        if (!DaxMetadata.IsValidUnquotedTableName(newName))
        {
            alwaysAddQuotes = true;
        }

        analyzer.Fixup(table, (link, org) =>
        {
            // replace unqualified table reference, potentially not a table reference -> ok
            if (!link.FullyQualified && link.Object == table)
            {
                // An unqualified reference that was authored quoted stays quoted, even when the
                // new name would be valid unquoted.
                if (alwaysAddQuotes || org[0] == '\'')
                {
                    return QuoteTable(newName);
                }

                return newName;
            }

            // replace qualified column or measure reference where base table changed 
            if (fixQualifiers || link.FullyQualified)
            {
                if (link.Object is Column col && col.Table == table)
                {
                    // Marks the link as qualified, since the replacement text always carries the
                    // table prefix.
                    link.FullyQualified = true;
                    return (alwaysAddQuotes || org[0] == '\'' ? QuoteTable(newName) : newName) +
                           QuoteColumnOrMeasure(col.Name);
                }
            }

            // replace fully qualified measures with unqualified measures, because they are not allowed with fully qualified name
            // fix measure qualifier reference where base table changed if fixQualifier is true
            if (link.FullyQualified)
            {
                if (link.Object is Measure m && m.Table == table)
                {
                    // This keeps the flag true only when fixQualifiers is set. It is reached only
                    // when the link is already qualified, so the flag itself stays true either
                    // way.
                    link.FullyQualified = fixQualifiers || link.FullyQualified;
                    // Without fixQualifiers the table prefix is dropped and only the bracketed
                    // measure name stays.
                    return (fixQualifiers ? (alwaysAddQuotes || org[0] == '\'' ? QuoteTable(newName) : newName) : "") +
                           QuoteColumnOrMeasure(m.Name);
                }
            }

            return org;
        }, fixupApplier ?? DefaultFixupApplier);
        // Reanalysis runs after every rewrite, so the affected objects are checked against the new
        // expressions.
        analyzer.ReanalyzeAffectedChainByName(newName);
    }

    /// <summary>
    /// Fixes up dependent objects after changing column data type.
    /// </summary>
    /// <param name="analyzer">
    /// Analyzer.
    /// </param>
    /// <param name="column">
    /// Column with changed data type.
    /// </param>
    /// <param name="newDataType">
    /// The new data type.
    /// </param>
    public static void FixupDatatype(this SemanticAnalyzer analyzer, Column column, DataType newDataType)
    {
        // The lists are copied first because reanalysis can change the reference maps being
        // walked. Objects that reference the table are reanalyzed too, since a table expression's
        // shape depends on its column types.
        foreach (var refObj in analyzer.GetReferences(column).Keys.ToList())
        {
            analyzer.Analyze(refObj, true, true);
        }

        foreach (var refObj in analyzer.GetReferences(column.Table).Keys.ToList())
        {
            analyzer.Analyze(refObj, true, true);
        }
    }

    /// <summary>
    /// Fixes up a dependency container of nodes (usually a DAX expression). Replaces all references to the renamed object accordingly.
    /// </summary>
    /// <param name="analyzer">
    /// Analyzer.
    /// </param>
    /// <param name="column">
    /// Column that was renamed.
    /// </param>
    /// <param name="newName">New name.</param>
    /// <param name="alwaysAddQuotes">Adds single quotes around the table name of the column for which the column got renamed, even if it's valid unquoted.</param>
    /// <param name="alwaysFullyQualify">Fully qualifies the column reference even if it was unqualified.</param>
    /// <param name="fixupApplier">
    /// Performs the actual renaming. If null, sets <code>Dax</code> property to the new expression. 
    /// Override and don't use the extensions to trigger TOM events and thus refresh all open files.
    /// </param>
    public static void Fixup(this ISemanticAnalyzer analyzer, Column column, string newName, bool alwaysAddQuotes = false,
        bool alwaysFullyQualify = true, Action<ReferencingObject, string>? fixupApplier = null)
    {
        // Quoting here depends on the table name that prefixes the column, not on the new column
        // name.
        if (!DaxMetadata.IsValidUnquotedTableName(column.Table.Name))
        {
            alwaysAddQuotes = true;
        }

        analyzer.Fixup(column, (link, org) =>
        {
            if (link.Object == column)
            {
                link.FullyQualified |= alwaysFullyQualify;
                // A bare reference like [Old] stays bare only when full qualification is not
                // forced. Otherwise it gets the table prefix.
                if (org[0] == '[' && !alwaysFullyQualify)
                {
                    return QuoteColumnOrMeasure(newName);
                }

                return (alwaysAddQuotes || org[0] == '\'' ? QuoteTable(column.Table.Name) : column.Table.Name) +
                       QuoteColumnOrMeasure(newName);
            }

            return org;
        }, fixupApplier ?? DefaultFixupApplier);
        analyzer.ReanalyzeAffectedChainByName(newName);
    }

    public static void DeleteMeasure(this ISemanticAnalyzer analyzer, Measure measure)
    {
        var kpi = measure.KPI;
        if (kpi is not null)
        {
            if (!string.IsNullOrEmpty(kpi.StatusExpression))
            {
                // Each KPI expression's dependents are reanalyzed before that expression's own
                // analysis is cleared, so they see it as gone.
                analyzer.ReanalyzeAffectedChain(new ReferencableObject(kpi, KpiProperty.Status));
                analyzer.ClearAnalysis(new ReferencingObject(kpi, KpiProperty.Status));
            }

            if (!string.IsNullOrEmpty(kpi.TargetExpression))
            {
                analyzer.ReanalyzeAffectedChain(new ReferencableObject(kpi, KpiProperty.Target));
                analyzer.ClearAnalysis(new ReferencingObject(kpi, KpiProperty.Target));
            }

            if (!string.IsNullOrEmpty(kpi.TrendExpression))
            {
                analyzer.ReanalyzeAffectedChain(new ReferencableObject(kpi, KpiProperty.Trend));
                analyzer.ClearAnalysis(new ReferencingObject(kpi, KpiProperty.Trend));
            }
        }

        if (measure.FormatStringDefinition is not null)
        {
            analyzer.ReanalyzeAffectedChain(new ReferencableObject(measure, ReferenceType.MeasureFormatString));
            analyzer.ClearAnalysis(new ReferencingObject(measure, DaxProperty.MeasureFormatStringExpression));
        }

        if (measure.DetailRowsDefinition is not null)
        {
            analyzer.ClearAnalysis(new ReferencingObject(measure, DaxProperty.MeasureDetailRowsExpression));
        }

        // The measure's dependents are reanalyzed first, then its own analysis is dropped.
        analyzer.ReanalyzeAffectedChain(measure);
        analyzer.ClearAnalysis(new ReferencingObject(measure, DaxProperty.MeasureExpression));
    }

    public static void DeleteFunction(this ISemanticAnalyzer analyzer, Function function)
    {
        analyzer.ReanalyzeAffectedChain(function);
        analyzer.ClearAnalysis(new ReferencingObject(function));
    }

    /// <summary>
    /// Fixes up a dependency container of nodes (usually a DAX expression). Replaces all references to the renamed object accordingly.
    /// </summary>
    /// <param name="analyzer">
    /// Analyzer.
    /// </param>
    /// <param name="measure">
    /// Measure that was renamed.
    /// </param>
    /// <param name="newName">New name.</param>
    /// <param name="alwaysAddQuotes">Adds single quotes around the table name of the measure for which the measure got renamed, even if it's valid unquoted.</param>
    /// <param name="alwaysRemoveQualifier">Removes the qualifier of the measure reference even if it was fully qualified.</param>
    /// <param name="fixupApplier">
    /// Performs the actual renaming. If null, sets <code>Dax</code> property to the new expression. 
    /// Override and don't use the extensions to trigger TOM events and thus refresh all open files.
    /// </param>
    public static void Fixup(this ISemanticAnalyzer analyzer, Measure measure, string newName,
        bool alwaysAddQuotes = false, bool alwaysRemoveQualifier = true, Action<ReferencingObject, string>? fixupApplier = null)
    {
        if (!DaxMetadata.IsValidUnquotedTableName(measure.Table.Name))
        {
            alwaysAddQuotes = true;
        }

        analyzer.Fixup(measure, (link, org) =>
        {
            if (link.Object == measure)
            {
                link.FullyQualified = link.FullyQualified && !alwaysRemoveQualifier;
                if (org[0] == '[' || alwaysRemoveQualifier)
                {
                    return QuoteColumnOrMeasure(newName);
                }

                return (alwaysAddQuotes || org[0] == '\'' ? QuoteTable(measure.Table.Name) : measure.Table.Name) +
                       QuoteColumnOrMeasure(newName);
            }

            return org;
        }, fixupApplier ?? DefaultFixupApplier);

        // if measure is referenced in KPI, we need to fixup this as well
        if (measure.KPI != null)
        {
            var kpiStatusObj = new ReferencableObject(measure.KPI, KpiProperty.Status);
            var kpiTrendObj = new ReferencableObject(measure.KPI, KpiProperty.Trend);
            var kpiGoalObj = new ReferencableObject(measure.KPI, KpiProperty.Target);
            analyzer.FixupKpi(kpiStatusObj, measure, newName, alwaysAddQuotes, alwaysRemoveQualifier, fixupApplier ?? DefaultFixupApplier);
            analyzer.FixupKpi(kpiTrendObj, measure, newName, alwaysAddQuotes, alwaysRemoveQualifier, fixupApplier ?? DefaultFixupApplier);
            analyzer.FixupKpi(kpiGoalObj, measure, newName, alwaysAddQuotes, alwaysRemoveQualifier, fixupApplier ?? DefaultFixupApplier);
        }

        analyzer.ReanalyzeAffectedChainByName(newName);
    }

    /// <summary>
    /// Fixes up a dependency container of nodes (usually a DAX expression). Replaces all references to the renamed object accordingly.
    /// </summary>
    /// <param name="analyzer">
    /// Analyzer.
    /// </param>
    /// <param name="calendar">
    /// Calendar that was renamed.
    /// </param>
    /// <param name="newName">New name.</param>
    /// <param name="alwaysAddQuotes">Adds single quotes around the calendar name, even if it's valid unquoted.</param>
    /// <param name="fixupApplier">
    /// Performs the actual renaming. If null, sets <code>Dax</code> property to the new expression. 
    /// Override and don't use the extensions to trigger TOM events and thus refresh all open files.
    /// </param>
    public static void Fixup(this ISemanticAnalyzer analyzer, Calendar calendar, string newName, bool alwaysAddQuotes,
        Action<ReferencingObject, string>? fixupApplier = null)
    {
        if (!DaxMetadata.IsValidUnquotedTableName(newName))
        {
            alwaysAddQuotes = true;
        }

        // A calendar reference is swapped whole for the new name, quoted only when forced or when
        // the name needs it. The original quoting is not checked.
        analyzer.Fixup(calendar, (link, org) => link.Object == calendar ? (alwaysAddQuotes ? QuoteTable(newName) : newName) : org,
            fixupApplier ?? DefaultFixupApplier);
        analyzer.ReanalyzeAffectedChainByName(newName);
    }

    /// <summary>
    /// Fixes up a dependency container of nodes (usually a DAX expression). Replaces all references to the renamed object accordingly.
    /// </summary>
    /// <param name="analyzer">
    /// Analyzer.
    /// </param>
    /// <param name="function">
    /// UDF function that was renamed.
    /// </param>
    /// <param name="newName">New name.</param>
    /// <param name="fixupApplier">
    /// Performs the actual renaming. If null, sets <code>Dax</code> property to the new expression. 
    /// Override and don't use the extensions to trigger TOM events and thus refresh all open files.
    /// </param>
    public static void Fixup(this ISemanticAnalyzer analyzer, Function function, string newName,
        Action<ReferencingObject, string>? fixupApplier = null)
    {
        analyzer.Fixup(function, (link, org) =>
        {
            if (link.Object == function)
            {
                link.FullyQualified = false; //fully qualified function references are not allowed
                return newName;
            }

            return org;
        }, fixupApplier ?? DefaultFixupApplier);
        analyzer.ReanalyzeAffectedChainByName(newName);
    }

    private static void FixupKpi(this ISemanticAnalyzer analyzer, ReferencableObject kpi, Measure measure,
        string newName,
        bool alwaysAddQuotes, bool alwaysRemoveQualifier, Action<ReferencingObject, string> fixupApplier)
    {
        // Example: renaming measure "Sales" rewrites a status reference to [_Sales Status].
        var kpiName = kpi.Type == ReferencableObjectType.KpiStatus ? "Status" :
            kpi.Type == ReferencableObjectType.KpiGoal ? "Goal" :
            "Trend";

        analyzer.Fixup(kpi, (link, org) =>
        {
            if (link.Object.Equals(kpi))
            {
                link.FullyQualified = link.FullyQualified && !alwaysRemoveQualifier;
                if (org[0] == '[' || alwaysRemoveQualifier)
                {
                    return QuoteColumnOrMeasure("_" + newName + " " + kpiName);
                }

                return (alwaysAddQuotes || org[0] == '\'' ? QuoteTable(measure.Table.Name) : measure.Table.Name) +
                       QuoteColumnOrMeasure("_" + newName + " " + kpiName);
            }

            return org;
        }, fixupApplier ?? DefaultFixupApplier);
    }

    /// <summary>
    /// Rewrites each expression that references the object. Every direct link is passed to the
    /// substituter, replaced text is spliced into a new string, and link indices are moved to fit
    /// the new text. The applier runs only when at least one link changed.
    /// </summary>
    private static void Fixup(this ISemanticAnalyzer analyzer, object obj,
        Func<DaxLink, string, string> substituter, Action<ReferencingObject, string> fixupApplier)
    {
        // The list is copied first because the applier may change the expression, and that can
        // change the references being walked.
        foreach (var refObjLinks in analyzer.GetReferences(obj).ToList())
        {
            var refObj = refObjLinks.Key;
            // Links are expected in ascending order of start index. The splice copies text from
            // startIndex onward, so an earlier link seen late would produce a negative length.
            var deps = analyzer.GetDependencies(refObj);
            var newDax = refObj.Dax;
            var startIndex = 0;
            int startOfLink = 0, endOfLink = 0;
            var offset = 0;
            var globalOffset = 0;
            var output = "";
            var lastStart = -1;
            var anyChange = false;
            foreach (var link in deps.AllLinks)
            {
                // Indirect links do not point at literal text in this expression, so nothing here
                // is rewritten.
                if (link.Indirect)
                    continue;

                startOfLink = link.StartIndex;
                endOfLink = link.StopIndex;
                // Links that share a start with the previous link are nested in it, so the
                // previous link's length change is taken back out of this start; the global offset
                // already counts it.
                link.StartIndex += globalOffset - (startOfLink == lastStart ? offset : 0);
                link.StopIndex += globalOffset;
                // The original text is taken from the unchanged expression using the link's old
                // indices, so the substituter always sees the authored text, not text shifted by
                // earlier edits.
                var org = newDax.Substring(startOfLink, endOfLink - startOfLink + 1);
                var subst = substituter.Invoke(link, org);
                if (subst != org)
                {
                    output += newDax.Substring(startIndex, startOfLink - startIndex);
                    output += subst;
                    startIndex = endOfLink + 1;
                    offset = subst.Length - org.Length;
                    globalOffset += offset;
                    // The stop index also grows by this link's own length change. Example:
                    // replacing "Sales" (5 chars) with "'New Sales'" (11 chars) gives offset 6, so
                    // later links move right by 6.
                    link.StopIndex += offset;
                    anyChange = true;
                }
                else
                {
                    offset = 0;
                }

                lastStart = startOfLink;
            }

            // The tail after the last replaced link is added even when nothing changed, but the
            // output is used only when a change was made.
            output += newDax.Substring(startIndex);
            if (anyChange)
            {
                fixupApplier.Invoke(refObj, output);
            }
        }
    }

    private static string Substitute(this string input, int fromChar, int toChar, string replacement)
    {
        return input.Substring(0, fromChar) + replacement + input.Substring(toChar + 1);
    }
}

public class TomChangesUnhandledException(NamedMetadataObject obj) : Exception
{
    public NamedMetadataObject Object { get; private set; } = obj;
}

public class TomOnlyDependencyResolver : IDependencyResolver
{
    /// <summary>
    /// Shared instance. The resolver keeps no state, so the cache and reset calls do nothing.
    /// </summary>
    public static TomOnlyDependencyResolver Instance { get; } = new TomOnlyDependencyResolver();

    public void ClearCache()
    {
    }

    public void Reset()
    {
    }

    public DaxColumn ResolveColumnReference(Column column, out ResolveError error)
    {
        // Every column resolves without error, so column references never fail under metadata-only
        // analysis.
        error = ResolveError.None;
        // never resolve columns since fake semantic analysis cannot evaluate text to columns (rename columns after measures)
        return new DaxColumn(column);
    }

    public DaxResult ResolveKPIReference(KPI kpi, KpiProperty kpiProperty, EvaluationContext evaluationContext, out ResolveError error)
    {
        error = ResolveError.None;
        return DaxResult.UnknownScalar;
    }

    public DaxResult ResolveMeasureReference(Measure measure, EvaluationContext evaluationContext, out ResolveError error)
    {
        error = ResolveError.None;
        // A measure's result type comes from its declared data type alone, without analyzing its
        // expression.
        return DaxResult.ScalarFactory.FromType(measure.DataType);
    }

    public DaxResult ResolveMeasureFormatStringReference(Measure measure, EvaluationContext evaluationContext, out ResolveError error)
    {
        error = ResolveError.None;
        return DaxResult.ScalarFactory.FromType(DataType.String);
    }

    public DaxResult ResolveTableReference(Table table, out ResolveError error)
    {
        error = ResolveError.None;
        return DaxResult.TableFactory.Table(table);
    }

    public void ResolveContextTransition(IEnumerable<DaxResult> rowContexts, out string? errorMessage)
    {
        errorMessage = null;
    }

    public void AfterAnalyze()
    {
    }

    public void BeforeAnalyze(ReferencableObject obj)
    {
    }

    public DaxResult ResolveDetailRows(Measure measure, out ResolveError error)
    {
        error = ResolveError.None;

        // The measure's own detail rows expression wins over the table default.
        var dax = measure.DetailRowsDefinition?.Expression ?? measure.Table.DefaultDetailRowsDefinition?.Expression;
        if (string.IsNullOrEmpty(dax))
        {
            // With no expression, the detail rows are the measure's whole table.
            return DaxResult.TableFactory.Table(measure.Table);
        }

        var analyzer = AstHelper.AnalyzeDax(measure.Model, dax, this, new AnalyzerSettings
        {
            AllowTableNamedVariables = true,
            AllowCalculateShortcutMeasuresAndAggFunctions = true,
            AllowDateLiterals = true,
            AllowDirectionalCrossFilter = true,
            AllowMultipleColumnPredicates = true
        }, false, null, null);

        // A result that is not a table is reported as an error on whichever expression was used,
        // measure or table default.
        if (analyzer.HasError || !analyzer.EvaluationResult.IsTable)
        {
            var referencing = measure.DetailRowsDefinition?.Expression != null
                ? new ReferencingObject(measure, DaxProperty.MeasureDetailRowsExpression)
                : new ReferencingObject(measure.Table, DaxProperty.TableDefaultDetailRowsExpression);

            error = ResolveError.Propagated(string.Format(SemanticErrors.RefDetailRowsError, measure.Name), referencing);
            return DaxResult.UnknownTable;
        }

        return analyzer.EvaluationResult;
    }

    public ReferencingObject? InitialObject { get; set; }
}
