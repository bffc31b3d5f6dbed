/*
 * Resolves references from one DAX expression to other model objects (columns, calculated tables,
 * measures, measure format strings, KPIs and detail rows) by asking the analyzer to analyze each
 * referenced object's expression, and tracks circular dependencies while doing so. BeforeAnalyze
 * pushes an object onto a stack and AfterAnalyze pops it, so calls must be paired around each
 * analysis. Each resolver checks for a cycle before and after its nested Analyze call, because the
 * nested analysis can record a cycle for the object being resolved. Cycle messages are cached per
 * object until ClearCache or Reset, and a flag records whether any cycle was seen since the last
 * BeforeAnalyze. Resolvers also apply user-context column rules, and ResolveContextTransition
 * re-resolves calculated columns and tables found in row contexts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dax.Analyzer.Ast;
using Dax.Analyzer.Parser;
using Dax.Analyzer.Util;
using Microsoft.AnalysisServices.Tabular;
using Column = Microsoft.AnalysisServices.Tabular.Column;
using Table = Microsoft.AnalysisServices.Tabular.Table;

namespace Dax.Analyzer
{
    public class SemanticAnalyzerDependencyResolver : IDependencyResolver
    {
        #region Properties and fields

        /// <summary>
        /// Analyzer whose Analyze calls perform the nested analysis of each referenced expression.
        /// </summary>
        private readonly ISemanticAnalyzer analyzer;
        /// <summary>
        /// Captured from the structure cache at construction; ResolveContextTransition uses it to
        /// decide whether a calculated column must be re-resolved.
        /// </summary>
        private readonly Func<Table, bool> isTableUniqueDelegate;
        /// <summary>
        /// Objects currently under analysis, innermost on top. Contains is a linear scan, so the
        /// cost of a check grows with nesting depth.
        /// </summary>
        private Stack<ReferencableObject> CircularCheckStack = new Stack<ReferencableObject>();
        /// <summary>
        /// Set whenever a cycle is found and cleared by each BeforeAnalyze.
        /// </summary>
        bool CircularDependencyDetected;
        /// <summary>
        /// Cycle messages keyed by object. Once an object has an entry, every later check on it
        /// returns that message without looking at the stack. Entries outlive a single analysis
        /// until ClearCache or Reset is called.
        /// </summary>
        private Dictionary<ReferencableObject, string> CircularDependencyErrors = new Dictionary<ReferencableObject, string>();

        public IModelStructureCache StructureCache { get; }

        #endregion

        #region Constructors

        /// <summary>
        /// Takes the structure cache from the concrete analyzer, so both share one cache.
        /// </summary>
        public SemanticAnalyzerDependencyResolver(SemanticAnalyzer analyzer)
        {
            this.analyzer = analyzer;
            StructureCache = analyzer.ModelStructureCache;
            isTableUniqueDelegate = StructureCache.IsTableUnique;
        }

        /// <summary>
        /// Lets the caller supply the structure cache separately from the analyzer.
        /// </summary>
        public SemanticAnalyzerDependencyResolver(ISemanticAnalyzer analyzer, IModelStructureCache modelStructureCache)
        {
            this.analyzer = analyzer;
            StructureCache = modelStructureCache;
            isTableUniqueDelegate = modelStructureCache.IsTableUnique;
        }

        #endregion

        #region Circular dependency check


        bool CheckForCircularDependencies(NamedMetadataObject obj, out ResolveError error)
        {
            return CheckForCircularDependencies(new ReferencableObject(obj), out error);
        }

        /// <summary>
        /// Clears only the cached messages; the stack and the detection flag are left as they are.
        /// </summary>
        public void ClearCache()
        {
            CircularDependencyErrors.Clear();
        }

        /// <summary>
        /// Clears the cache, the flag and the stack, so a stack left unbalanced by an aborted
        /// analysis starts empty again.
        /// </summary>
        public void Reset()
        {
            CircularDependencyErrors.Clear();
            CircularDependencyDetected = false;
            CircularCheckStack.Clear();
        }

        /// <summary>
        /// Wraps the message from CircularDependencyError as a root error and returns that error's
        /// HasError.
        /// </summary>
        bool CheckForCircularDependencies(ReferencableObject obj, out ResolveError error)
        {
            error = ResolveError.Root(CircularDependencyError(obj));
            return error.HasError;
        }

        /// <summary>
        ///     Given an obj, and a stack of objects being visited, determines if a circular dependency has been
        ///     encountered, and sets the appropriate error message if necessary.  This method caches previous
        ///     computations, so on the first pass, every edge in the model will be traversed (worst case).
        /// </summary>
        /// <param name="obj">The obj for which we are testing for circular dependencies</param>
        /// <returns>The error message at this level, or null if not circularly-dependent.</returns>
        string CircularDependencyError(ReferencableObject obj)
        {
            // Checks run in a fixed order: the initial object first, then the cache, then the
            // stack. A reference back to InitialObject is reported even when that object is not on
            // the stack.
            string errorMessage;

            // Check to see if we have a circular dependency reference.
            if (obj.Equals(InitialObject))
            {
                // An empty stack means the initial object referenced itself directly. Otherwise
                // the message names both the initial object and the object reached.
                errorMessage = CircularCheckStack.Count == 0
                    ? string.Format(SemanticErrors.CircularDependencySelf, obj.ToString())
                    : string.Format(SemanticErrors.CircularDependencyDetailed, InitialObject.ToString(), obj.ToString());

                CircularDependencyDetected = true;
                // Only the object itself is cached here; the stack entries are not.
                CircularDependencyErrors[obj] = errorMessage;

                return errorMessage;
            }

            // Check the cache
            if (CircularDependencyErrors.TryGetValue(obj, out errorMessage))
                return errorMessage;

            // If there is nothing on the stack, no error
            if (CircularCheckStack.Count == 0)
                return null;

            // Get the top of the stack
            var currentTop = CircularCheckStack.Peek();
            // The object on top of the stack is being analyzed and now references itself, so this
            // is reported as a self-dependency.
            if (currentTop.Equals(obj))
            {
                errorMessage = string.Format(SemanticErrors.CircularDependencySelf, currentTop.ToString());
                CircularDependencyDetected = true;
                CircularDependencyErrors[obj] = errorMessage;


                return errorMessage;
            }

            // Check if the stack contains the object.  If it does, we have already detected a circular dependency
            if (CircularCheckStack.Contains(obj))
            {
                // The message names the current top and the repeated object. For example, with a
                // stack of A, B, C (C on top) and obj = A, it names C and A. A, B and C all get
                // that message in the cache, so later references to any of them fail quickly.
                errorMessage = string.Format(SemanticErrors.CircularDependencyDetailed, currentTop.ToString(), obj.ToString());
                CircularDependencyDetected = true;

                // Propagate the results to all items in the stack
                foreach (var item in CircularCheckStack)
                    // Cache the results
                    CircularDependencyErrors[item] = errorMessage;

                return errorMessage;
            }


            // This is clean.
            return null;
        }

        /// <summary>
        /// Set from outside. Any reference that reaches this object counts as a cycle, whatever the
        /// stack holds.
        /// </summary>
        public ReferencingObject InitialObject { get; set; }
        /// <summary>
        /// Each resolver copies this into a local before calling Analyze. The user-context rules
        /// then classify the object that made the reference, even if the property changes during
        /// the nested analysis.
        /// </summary>
        public ReferencingObject CurrentReferencingObject { get; set; }

        #endregion

        #region IDependencyResolver methods

        /// <summary>
        /// Clears the flag before pushing, so the flag reflects only cycles found since this push.
        /// </summary>
        public void BeforeAnalyze(ReferencableObject obj)
        {
            CircularDependencyDetected = false;
            CircularCheckStack.Push(obj);
        }

        /// <summary>
        /// An extra call with an empty stack is ignored instead of letting Pop throw
        /// InvalidOperationException.
        /// </summary>
        public void AfterAnalyze()
        {
            if (CircularCheckStack.Count == 0)
                return;

            CircularCheckStack.Pop();
        }

        /// <summary>
        /// Dispatches on the column kind. Data columns need no analysis and never produce an error.
        /// Any other column kind throws NotSupportedException.
        /// </summary>
        private DaxColumn ResolveColumnReference(Column column, bool reanalyze, out ResolveError error)
        {
            switch (column)
            {
                case DataColumn column1:
                    error = ResolveError.None;
                    return new DaxColumn(column1);

                case CalculatedColumn calculatedColumn:
                    return ResolveCalculatedColumnReference(calculatedColumn, reanalyze, out error);

                case CalculatedTableColumn ctc:
                    return ResolveCalculatedTableColumnReference(ctc, out error);

                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// The public entry point never forces reanalysis; only ResolveContextTransition passes
        /// true.
        /// </summary>
        public DaxColumn ResolveColumnReference(Column column, out ResolveError error)
        {
            return ResolveColumnReference(column, false, out error);
        }

        private DaxColumn ResolveCalculatedColumnReference(CalculatedColumn calculatedColumn, bool reanalyze,
            out ResolveError error)
        {
            var referencingObject = CurrentReferencingObject;
            // The first check skips the analysis when the column is already known to be in a cycle
            // or is on the stack.
            if (CheckForCircularDependencies(calculatedColumn, out error))
                return UnknownColumn(calculatedColumn);

            // Analyze the calculated coluamn
            var ro = new ReferencingObject(calculatedColumn);
            // Runs with triggerEvents true and no evaluation context. The reanalyze flag is passed
            // through from the caller.
            var analysis = analyzer.Analyze(ro, reanalyze, true, null);

            // The second check catches a cycle that the nested analysis has just recorded for this
            // column.
            if (CheckForCircularDependencies(calculatedColumn, out error))
                return UnknownColumn(calculatedColumn);

            // An analysis error becomes a propagated error naming the table and column, and it
            // keeps the referencing object so the caller can follow it.
            if (analysis.HasError)
                error = ResolveError.Propagated(
                    string.Format(SemanticErrors.RefColumnError, calculatedColumn.Table.Name, calculatedColumn.Name), ro);
            else
                error = ResolveError.None;

            // A column that is itself a user-context column is its own dependency. Otherwise the
            // dependency found by its analysis is used, if there is one.
            var dependency = UserContextColumnRules.IsUserContext(calculatedColumn)
                ? calculatedColumn
                : analysis.UserContextColumnDependency;

            if (dependency is not null)
            {
                // The referencing object's class and the dependency decide whether a rule error
                // applies. A rule error replaces any propagated analysis error.
                var refErr = UserContextColumnRules.GetReferenceError(
                    UserContextColumnRules.Classify(referencingObject), dependency);

                if (refErr is not null)
                    error = ResolveError.Root(refErr);
            }

            // Returns the column's declared DataType even when its analysis had errors; only
            // cycles lead to Unknown.
            return new DaxColumn(calculatedColumn, calculatedColumn.DataType);
        }

        /// <summary>
        /// Cycle checks use the owning calculated table rather than the column, since the column
        /// comes from the table's expression.
        /// </summary>
        private DaxColumn ResolveCalculatedTableColumnReference(CalculatedTableColumn ctc, out ResolveError error)
        {
            var calcTable = ctc.Table;

            if (CheckForCircularDependencies(calcTable, out error))
                return UnknownColumn(ctc);

            var ro = new ReferencingObject(calcTable, DaxProperty.CalculatedTableExpression);

            // Analyze the calc table
            analyzer.Analyze(ro, false, true, null);

            // After the table has been analyzed, the column may be flagged IsRemoved, meaning the
            // table's expression no longer yields it.
            if (CheckForCircularDependencies(calcTable, out error))
                return UnknownColumn(ctc);

            if (ctc.IsRemoved)
            {
                error = ResolveError.Root(string.Format(SemanticErrors.ColumnNotFoundOnTable, ctc.Name, calcTable.Name));
                // Only the name is kept, because the column object is no longer part of the
                // table's result.
                return new DaxColumn(ctc.Name, DataType.Unknown);
            }

            error = ResolveError.None;
            return new DaxColumn(ctc);
        }

        /// <summary>
        /// Keeps the column's identity but marks its type Unknown, so callers can still report
        /// which column failed.
        /// </summary>
        DaxColumn UnknownColumn(Column column)
        {
            return new DaxColumn(column, DataType.Unknown);
        }

        /// <summary>
        /// The cycle key uses ReferenceType.MeasureFormatString, so a format string that references
        /// its own measure is not confused with the measure expression itself.
        /// </summary>
        public DaxResult ResolveMeasureFormatStringReference(Measure measure, EvaluationContext evaluationContext, out ResolveError error)
        {
            error = ResolveError.None;

            var tomObj = new ReferencableObject(measure, ReferenceType.MeasureFormatString);
            if (CheckForCircularDependencies(tomObj, out error))
                return DaxResult.UnknownScalar;

            var ro = new ReferencingObject(measure, DaxProperty.MeasureFormatStringExpression);
            var analysis = analyzer.Analyze(ro, false, true, evaluationContext);

            if (CheckForCircularDependencies(tomObj, out error))
                return DaxResult.UnknownScalar;

            if (analysis.HasError)
            {
                error = ResolveError.Propagated(string.Format(SemanticErrors.RefFormatStringError, measure.Name), ro);
                // On an analysis error this returns a String-typed scalar rather than
                // UnknownScalar, unlike the measure and KPI resolvers.
                return DaxResult.ScalarFactory.FromType(DataType.String);
            }

            // If there is a filter context, and it involves calc columns, it should decay to scalar
            if (DecayMeasures)
            {
                // Any column filter whose table belongs to a calculation group makes the result a
                // Variant scalar. In that case flagged tables and columns are not attached.
                var filterContext = evaluationContext.GetFilterContext();
                if (filterContext is not null)
                {
                    if (filterContext.ColumnFilters.Any(c => c.Key.Table?.CalculationGroup is not null))
                        return DaxResult.ScalarFactory.FromType(DataType.Variant);
                }
            }

            // If tableref, iterators, are populated.
            if (analysis.References.IteratedFilteredTables.Count > 0)
                analysis.EvaluationResult.FlaggedTables = analysis.References.IteratedFilteredTables.ToList().AsReadOnly();

            // If there are any columns iterated, flag
            if (analysis.References.IteratedFilteredColumns.Count > 0)
                analysis.EvaluationResult.FlaggedColumns = analysis.References.IteratedFilteredColumns.ToList().AsReadOnly();

            // Return the result from the analysis
            return analysis.EvaluationResult;
        }

        /// <summary>
        /// The cycle key combines the KPI and the property, so each KPI property is tracked
        /// separately.
        /// </summary>
        public DaxResult ResolveKPIReference(KPI kpi, KpiProperty kpiProperty, EvaluationContext evaluationContext, out ResolveError error)
        {
            error = ResolveError.None;

            if (CheckForCircularDependencies(new ReferencableObject(kpi, kpiProperty), out error))
                return DaxResult.UnknownScalar;

            var ro = new ReferencingObject(kpi, kpiProperty);
            var analysis = analyzer.Analyze(ro, false, true, evaluationContext);

            if (CheckForCircularDependencies(new ReferencableObject(kpi, kpiProperty), out error))
                return DaxResult.UnknownScalar;

            if (analysis.HasError)
            {
                // The message names the property's display string and the KPI's measure.
                error = ResolveError.Propagated(string.Format(SemanticErrors.RefKpiError, KpiPropertyExtension.GetDisplayString(kpiProperty), kpi.Measure.Name),
                    ro);
                return DaxResult.UnknownScalar;
            }

            // If there is a filter context, and it involves calc columns, it should decay to scalar
            if (DecayMeasures)
            {
                var filterContext = evaluationContext.GetFilterContext();
                if (filterContext is not null)
                {
                    if (filterContext.ColumnFilters.Any(c => c.Key.Table?.CalculationGroup is not null))
                        return DaxResult.ScalarFactory.FromType(DataType.Variant);
                }
            }

            // If tableref, iterators, are populated.
            if (analysis.References.IteratedFilteredTables.Count > 0)
                analysis.EvaluationResult.FlaggedTables = analysis.References.IteratedFilteredTables.ToList().AsReadOnly();

            // If there are any columns iterated, flag
            if (analysis.References.IteratedFilteredColumns.Count > 0)
                analysis.EvaluationResult.FlaggedColumns = analysis.References.IteratedFilteredColumns.ToList().AsReadOnly();

            // Return the result from the analysis
            return analysis.EvaluationResult;
        }
        /// <summary>
        /// Internal switch, false by default, that turns on the calculation-group decay to Variant
        /// in the measure, format string and KPI resolvers.
        /// </summary>
        internal bool DecayMeasures { get; set; }
        public DaxResult ResolveMeasureReference(Measure measure, EvaluationContext evaluationContext, out ResolveError error)
        {
            error = ResolveError.None;

            var referencingObject = CurrentReferencingObject;

            if (CheckForCircularDependencies(measure, out error))
                return DaxResult.UnknownScalar;

            var ro = new ReferencingObject(measure, DaxProperty.MeasureExpression);
            var analysis = analyzer.Analyze(ro, false, true, evaluationContext);

            if (CheckForCircularDependencies(measure, out error)) 
                return DaxResult.UnknownScalar;

            if (analysis.HasError)
            {
                error = ResolveError.Propagated(string.Format(SemanticErrors.RefMeasureError, measure.Name), ro);
                return DaxResult.UnknownScalar;
            }

            // User-context rules are applied only when the measure analyzed without error, because
            // the error branch above returns first.
            if (analysis.UserContextColumnDependency is not null)
            {
                var refErr = UserContextColumnRules.GetReferenceError(
                    UserContextColumnRules.Classify(referencingObject), analysis.UserContextColumnDependency);

                if (refErr is not null)
                    error = ResolveError.Root(refErr);
            }

            // If there is a filter context, and it involves calc columns, it should decay to scalar
            if (DecayMeasures) {
                var filterContext = evaluationContext.GetFilterContext();
                if (filterContext is not null)
                {
                    if (filterContext.ColumnFilters.Any(c => c.Key.Table?.CalculationGroup is not null))
                    {
                        // Not a definitive rule.  This could be changed for a custom interface.
                        return DaxResult.ScalarFactory.FromType(DataType.Variant);
                    }
                }
            }

            // If tableref, iterators, are populated.
            if (analysis.References.IteratedFilteredTables.Count > 0)
                analysis.EvaluationResult.FlaggedTables = analysis.References.IteratedFilteredTables.ToList().AsReadOnly();

            // If there are any columns iterated, flag
            if (analysis.References.IteratedFilteredColumns.Count > 0)
                analysis.EvaluationResult.FlaggedColumns = analysis.References.IteratedFilteredColumns.ToList().AsReadOnly();

            // Return the result from the analysis
            return analysis.EvaluationResult;
        }

        /// <summary>
        /// Picks the expression to analyze. The measure's own detail rows expression is used if
        /// present, otherwise the table's default one. If neither is present, the result of
        /// resolving the measure's table is returned. For example, a measure with no detail rows
        /// expression on a table that has a default one analyzes the table default.
        /// </summary>
        public DaxResult ResolveDetailRows(Measure measure, out ResolveError error)
        {
            error = ResolveError.None;

            ReferencingObject ro;
            if (!string.IsNullOrEmpty(measure.DetailRowsDefinition?.Expression))
                ro = new ReferencingObject(measure, DaxProperty.MeasureDetailRowsExpression);

            else if (!string.IsNullOrEmpty(measure.Table.DefaultDetailRowsDefinition?.Expression))
                ro = new ReferencingObject(measure.Table, DaxProperty.TableDefaultDetailRowsExpression);

            else
            {
                return ResolveTableReference(measure.Table, out error);
            }

            // Runs with triggerEvents false and no cycle checks. An error is propagated but the
            // evaluation result is still returned.
            var analysis = analyzer.Analyze(ro, false, false, null);

            if (analysis.HasError)
                error = ResolveError.Propagated(string.Format(SemanticErrors.RefDetailRowsError, measure.Name), ro);

            return analysis.EvaluationResult;
        }

        /// <summary>
        /// Only calculated tables are analyzed. Any other table returns its table result directly
        /// with no error.
        /// </summary>
        public DaxResult ResolveTableReference(Table table, out ResolveError error)
        {
            error = ResolveError.None;

            if (table.IsCalculatedTable())
            {
                var referencingObject = CurrentReferencingObject;

                if (CheckForCircularDependencies(table, out error))
                    return DaxResult.UnknownTable;

                var ro = new ReferencingObject(table, DaxProperty.CalculatedTableExpression);
                var analysis = analyzer.Analyze(ro, false, true, null);

                if (CheckForCircularDependencies(table, out error))
                    return DaxResult.UnknownTable;

                if (analysis.HasError)
                    error = ResolveError.Propagated(string.Format(SemanticErrors.RefTableError, table.Name), ro);

                if (analysis.UserContextColumnDependency is not null)
                {
                    var refErr = UserContextColumnRules.GetReferenceError(
                        UserContextColumnRules.Classify(referencingObject), analysis.UserContextColumnDependency);

                    if (refErr is not null)
                        error = ResolveError.Root(refErr);
                }

                // The table result is returned even when analysis or the user-context rules
                // produced an error; only a cycle leads to UnknownTable.
                return DaxResult.TableFactory.Table(table);
            }

            return DaxResult.TableFactory.Table(table);
        }

        #endregion

        #region Context Transition

        /// <summary>
        ///  Determines if any calculated columns or tables involved would get caught in circular dependency loops.
        /// </summary>
        /// <param name="rowContexts"> DaxResults with built lineage</param>
        /// <param name="errorMessage">Error message if there is one</param>
        public void ResolveContextTransition(IEnumerable<DaxResult> rowContexts, out string errorMessage)
        {
            // After the column loop, this holds the message from the last calculated column
            // resolved, which can be null. The table loop stops at the first non-null message.
            errorMessage = null;
            foreach (var rowContext in rowContexts)
            {
                // Only calculated columns are considered; data columns and calculated-table
                // columns in the row context are skipped.
                foreach (var calcColumn in rowContext.Columns.Select(c => c.TomColumn).OfType<CalculatedColumn>())
                {
                    // A column is re-resolved when its table is missing from the row context's
                    // lineage, or when the structure cache reports that table as not unique.
                    if (!rowContext.LineageTables.Contains(calcColumn.Table) ||
                        !isTableUniqueDelegate(calcColumn.Table))
                    {
                        // Act as if we are a the table level and recompute the dependency references.
                        ResolveColumnReference(calcColumn, true, out var error);
                        // Overwritten on every re-resolved column, so an earlier non-cycle error
                        // can be replaced by a later null.
                        errorMessage = error.Message;

                        // The flag is set by any cycle detection since the last BeforeAnalyze.
                        // When it is set, the message is replaced by a context-transition message
                        // naming the column, and the method stops.
                        if (CircularDependencyDetected)
                        {
                            errorMessage = string.Format(SemanticErrors.CircularDependencyContextTransition,
                                calcColumn.Table.Name, calcColumn.Name);
                            return;
                        }
                    }
                }

                // Do the same for calc tables
                foreach (var calcTable in rowContext.LineageTables.Where(lt => lt.IsCalculatedTable()))
                {
                    // Resolving a calculated table runs its cycle checks and user-context rules.
                    // The first error message ends the method.
                    ResolveTableReference(calcTable, out var error);
                    errorMessage = error.Message;
                    if (errorMessage != null)
                        return;
                }
            }
        }


        #endregion
    }
}
