using Dax.Analyzer.Ast;
using Dax.Analyzer.Parser;
using Dax.Analyzer.Util;
using Microsoft.AnalysisServices.Tabular;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dax.Analyzer
{
    /// <summary>
    /// Resolves columns, measures, KPIs, format strings, detail rows and tables on demand while a
    /// formula is analysed, recursing into their own expressions. A stack of objects under analysis
    /// plus a map of known cycle errors detects circular references; results without error are
    /// cached in ObjectCache.
    /// </summary>
    public class AutoDependencyResolver : IDependencyResolver
    {
        /// <summary>
        /// All arguments are optional: a null settings object gives defaults, a null structure
        /// cache falls back to the model-based uniqueness check, and a null object cache gets a
        /// fresh ObjectCache.
        /// </summary>
        public AutoDependencyResolver(IModelStructureCache modelStructureCache = null, IObjectCache objectCache = null, AnalyzerSettings settings = null, SemanticEngineFeatures engineFeatures = null)
        {
            // Settings are copied so that the overrides below never alter the caller's instance.
            this.settings = settings == null ? new AnalyzerSettings() : new AnalyzerSettings(settings);
            // Do not keep messages when applying an auto dependency
            this.settings.KeepMessages = false;
            // Nested analyses only need a result type, so references and the semantic tree are not
            // kept for them.
            this.settings.KeepReferences = false;
            this.settings.KeepSemanticTree = false;
            this.settings.ExpandMeasures = false; // Do not expand measure when applying an auto dependency
            // Runs after the copy so engine features override the copied settings; a null argument
            // leaves them as they are.
            SetEngineFeatures(engineFeatures);
            if (modelStructureCache == null)
                IsTableUniqueDelegate = IsTableUnique;
            else
                IsTableUniqueDelegate = modelStructureCache.IsTableUnique;
            ObjectCache = objectCache ?? new ObjectCache();
        }

        private static readonly AnalyzerSettings MinimalImpact = new AnalyzerSettings()
        {
            KeepMessages = false,
            KeepReferences = false,
            KeepSemanticTree = false,
            ExpandMeasures = false
        };

        /// <summary>
        /// Can be called again later to switch engine features on the already copied settings; null
        /// is ignored.
        /// </summary>
        public void SetEngineFeatures(SemanticEngineFeatures engineFeatures)
        {
            if (engineFeatures == null) return;
            settings.AllowCalculateShortcutMeasuresAndAggFunctions = engineFeatures.AllowCalculateShortcutMeasuresAndAggFunctions;
            settings.AllowMultipleColumnPredicates = engineFeatures.AllowMultipleColumnPredicates;
            settings.AllowDirectionalCrossFilter = engineFeatures.AllowDirectionalCrossFilter;
            settings.AllowDateLiterals = engineFeatures.AllowDateLiterals;
            settings.AllowCalendarRefs = engineFeatures.AllowCalendarRefs;
            settings.AllowUDFs = engineFeatures.AllowUDFs;
            settings.AllowTableNamedVariables = engineFeatures.AllowTableNamedVariables;
            settings.AsVersion = engineFeatures.AsVersion;
        }


        /// <summary>
        /// A table counts as unique when it is the target side of any relationship or has a key
        /// column. Used to decide whether calculated columns can be skipped during context
        /// transition.
        /// </summary>
        private static bool IsTableUnique(Table table)
        {
            if(table.Model.Relationships.Any(r => r.ToTable == table))
                return true;
            return table.GetColumns().Any(c => c.IsKey);
        }


        /// <summary>
        /// Check for cyclic dependencies starting a specified object.
        /// </summary>
        /// <param name="obj">The object to check the dependency tree for.</param>
        /// <returns>Does a cyclic dependency exist. </returns>
        bool CheckForCircularDependencies(NamedMetadataObject obj, out ResolveError error)
        {
            // Create initial reference
            ReferencableObject referenceableObj = new ReferencableObject(obj);
            // Wraps the model object so the stack and error map compare it like other referencable
            // objects.
            return CheckForCircularDependencies(referenceableObj, out error);
        }

        #region State

        /// <summary>
        /// Drops cached results and recorded cycle errors but keeps the analysis stack; use Reset
        /// to clear the stack.
        /// </summary>
        public void ClearCache()
        {
            CircularDependencyErrors.Clear();
            this.ObjectCache.Clear();
        }

        /// <summary>
        /// Clears cycle state between top-level analyses. The object cache is kept, so resolved
        /// results survive a Reset.
        /// </summary>
        public void Reset()
        {
            CircularDependencyErrors.Clear();
            CircularDependencyDetected = false;
            CircularCheckStack.Clear();
        }

        /// <summary>
        /// Check for cyclic dependencies starting a specified object.
        /// </summary>
        /// <param name="obj">The object to check the dependency tree for.</param>
        /// <returns>Does a cyclic dependency exist. </returns>
        bool CheckForCircularDependencies(ReferencableObject obj, out ResolveError error)
        {
            // A null message from CircularDependencyError means no cycle, so HasError is then
            // false.
            error = ResolveError.Root(CircularDependencyError(obj));
            return error.HasError;
        }

        /// <summary>
        /// Returns the cycle message for obj, or null when it is not part of a cycle. Checks run in
        /// order: reaching the initial object, an error already recorded, no parent, a direct self
        /// reference, and a repeat on the stack. Every path that finds a cycle records it so later
        /// lookups of the same object return the same message.
        /// </summary>
        string CircularDependencyError(ReferencableObject obj)
        {
            string message;
            // ------- Found origin -------
            if(obj.Equals(InitialObject))
            {
                // An empty stack means the initial object refers to itself before any nesting, so
                // it gets the self-reference message.
                if(CircularCheckStack.Count == 0)
                    message = string.Format(SemanticErrors.CircularDependencySelf, obj.ToString());
                else
                {
                    // obj equals InitialObject in this branch, so the message always names the
                    // object on top of the stack and obj.
                    string obj1 = InitialObject.Equals(obj) ? CircularCheckStack.Peek().ToString() : InitialObject.ToString();
                    message = string.Format(SemanticErrors.CircularDependencyDetailed, obj1, obj.ToString());
                }
                CircularDependencyDetected = true;
                CircularDependencyErrors[obj] = message;
                return message;
            }
            // ------- Origin found in a previous resolution -------
            if(CircularDependencyErrors.TryGetValue(obj, out message))
                return message;

            // ------- No current parent -------
            if(CircularCheckStack.Count == 0)
                return null;

            // ------- Is direct reference (calculated table share a same ColumnID) -------
            var topObj = CircularCheckStack.Peek();
            // The parent on top of the stack being obj itself, as when a calculated table column
            // shares its table's id, counts as a self reference.
            if(topObj.Equals(obj))
            {
                message = string.Format(SemanticErrors.CircularDependencySelf, topObj.ToString());
                CircularDependencyDetected = true;
                CircularDependencyErrors[obj] = message;
                return message;
            }

            // ------- Reference found in circular chain -------
            if(CircularCheckStack.Contains(obj))
            {
                message = string.Format(SemanticErrors.CircularDependencyDetailed, topObj.ToString(), obj.ToString());
                CircularDependencyDetected = true;
                // Every object on the current chain gets the message, so each of them fails from
                // the error map if it is resolved again.
                foreach(var circularCheck in CircularCheckStack)
                    CircularDependencyErrors[circularCheck] = message;
                return message;
            }

            // ------- Outside circularity -------
            return null;
        }

        #endregion

        #region Helpers

        /// <summary>
        /// The object whose expression started the analysis; a reference back to it closes a cycle.
        /// </summary>
        public ReferencingObject InitialObject { get; set; }

        /// <summary>
        /// Must be paired with AfterAnalyze. Clears the flag so a cycle found under an earlier
        /// sibling does not mark this branch.
        /// </summary>
        public void BeforeAnalyze(ReferencableObject obj)
        {
            CircularDependencyDetected = false;
            CircularCheckStack.Push(obj);
        }

        /// <summary>
        /// Pops without checking for emptiness, so a call without a matching BeforeAnalyze throws.
        /// </summary>
        public void AfterAnalyze()
        {
            CircularCheckStack.Pop();
        }

        #endregion

        #region Resolution

        public IObjectCache ObjectCache { get; private set; }

        /// <summary>
        /// Resolve the column reference based on the available meta-data in the context.
        /// </summary>
        /// <param name="column">The column to resolve reference for.</param>
        /// <returns>
        /// The resulting expression type, this can be differ from data type of the resolved column.
        /// I.e. the data type of a DAX measure is unknown (does not exist) the expresion type is scalar.
        /// </returns>
        public DaxColumn ResolveColumnReference(Column column, out ResolveError error)
        {
            // The public entry always goes through the cache; only context transition bypasses it.
            return ResolveColumnReference(column, true, out error);
        }

        /// <summary>
        /// A user-context calculated column still resolves normally, but its reference error
        /// replaces any other error at the end, even on a cache hit.
        /// </summary>
        private DaxColumn ResolveColumnReference(Column column, bool useCache, out ResolveError error)
        {
            error = ResolveError.None;
            string errorMsg = null;
            // If call to resolve user context column, keep error message
            if(column is CalculatedColumn calcColumn && UserContextColumnRules.IsUserContext(calcColumn))
            {
                var category = UserContextColumnRules.Classify(InitialObject);
                errorMsg = UserContextColumnRules.GetReferenceError(category, calcColumn);
            }
            // Object cache and return
            DaxColumn resolved = null;
            if(useCache)
            {
                resolved = ObjectCache.Get(column);
                if(resolved != null)
                {
                    // The cache holds no error, so a hit reports only the user-context message, if
                    // any.
                    error = ResolveError.Root(errorMsg);
                    return resolved;
                }
            }
            // Normal data column (i.e. translated as is)

            if(column.Type == ColumnType.Data)
            {
                resolved = new DaxColumn(column);
            }
            // Calculated column (i.e. analyzed and annoated with results)
            else if(column is CalculatedColumn dependentColumn)
            {
                // Checked before analysis to stop recursion into a cycle, and again after to catch
                // a cycle closed deeper down.
                if(CheckForCircularDependencies(dependentColumn, out error))
                    // Return early - must break
                    return UnknownColumn(dependentColumn);
                this.BeforeAnalyze(dependentColumn);
                // Analysis can raise CalculatedColumnChange, so handlers may update the column's
                // data type during resolution.
                var analysis = AstHelper.AnalyzeCalculatedColumn(dependentColumn, this, settings, CalculatedColumnChange);
                AfterAnalyze();
                if(CheckForCircularDependencies(dependentColumn, out error))
                    // Return early - must break
                    return UnknownColumn(dependentColumn);
                if(analysis.HasError)
                {
                    // If a cycle was found, the first recorded cycle message is reported instead
                    // of a generic reference error.
                    if(CircularDependencyDetected)
                        error = ResolveError.Root(CircularDependencyErrors.Values.FirstOrDefault());
                    else
                        error = ResolveError.Propagated(string.Format(SemanticErrors.RefColumnError, dependentColumn.Table.Name, dependentColumn.Name), new ReferencingObject(dependentColumn));
                    // On error the column keeps its declared data type rather than the inferred
                    // one.
                    resolved = new DaxColumn(column, column.DataType);
                }
                else
                    resolved = new DaxColumn(column);
            }
            // Table column (i.e. annotated with results)
            else if(column.Type == ColumnType.CalculatedTableColumn)
            {
                // Table columns are filled into the cache when their table is resolved, so a miss
                // resolves the whole table first.
                var table = ObjectCache.Get(column.Table);
                if(table == null)
                    table = ResolveTableReference(column.Table, out ResolveError _);
                // Can be null if the resolved table has no matching column.
                resolved = table.Columns.Find(column);
            }
            // Row number column
            else if(column.Type == ColumnType.RowNumber)
                throw new NotSupportedException();
            // Cache and return
            if(!error.HasError)
                ObjectCache.Cache(column, resolved);
            if(errorMsg != null)
                error = ResolveError.Root(errorMsg);
            return resolved;
        }

        /// <summary>
        /// Unknown data type stops a cyclic column from passing a made-up type on to dependents.
        /// </summary>
        private DaxColumn UnknownColumn(CalculatedColumn column)
        {
            return new DaxColumn(column, DataType.Unknown);
        }


        /// <summary>
        /// Resolve the KPI reference based on the available meta-data in the context.
        /// </summary>
        public DaxResult ResolveKPIReference(KPI kpi, KpiProperty kpiProperty, EvaluationContext evaluationContext, out ResolveError error)
        {
            error = ResolveError.None;
            // The cache key covers the KPI and property together, so each KPI expression is cached
            // apart.
            ReferencableObject obj = new ReferencableObject(kpi, kpiProperty);
            var resolved = ObjectCache.Get(obj);
            if(resolved != null)
                return resolved;
            // Check for circular dependency
            if(CheckForCircularDependencies(obj, out error))
                return DaxResult.UnknownScalar;
            // Analyze and pass the state to the result properties
            BeforeAnalyze(obj);
            var analysis = AstHelper.AnalyzeKpiExpression(kpi, kpiProperty, this, settings, evaluationContext);
            AfterAnalyze();
            // Check for circular dependency
            if(CheckForCircularDependencies(obj, out error))
                return DaxResult.UnknownScalar;
            // Create KPI result
            if(analysis.HasError) // The expression did not yield any result
            {
                // The error points at the KPI property so the message can be traced to that
                // expression.
                error = ResolveError.Propagated(string.Format(SemanticErrors.RefKpiError, kpiProperty.GetDisplayString(), kpi.Measure.Name), new ReferencingObject(kpi, kpiProperty));
                resolved = DaxResult.UnknownScalar;
            }
            else if(analysis.EvaluationResult.IsBlank)
                resolved = DaxResult.ScalarFactory.Blank();
            else
                resolved = analysis.EvaluationResult;
            // Cache and return
            if(!error.HasError)
                ObjectCache.Cache(obj, resolved);
            return resolved;
        }


        /// <summary>
        /// Resolve the Measure Format String reference based on the available meta-data in the context.
        /// </summary>
        public DaxResult ResolveMeasureFormatStringReference(Measure measure, EvaluationContext evaluationContext, out ResolveError error)
        {
            error = ResolveError.None;
            ReferencableObject obj = new ReferencableObject(measure, ReferenceType.MeasureFormatString);
            var resolved = ObjectCache.Get(obj);
            if(resolved != null)
                return resolved;
            // Check for circular dependency
            if(CheckForCircularDependencies(obj, out error))
                return DaxResult.UnknownScalar;
            // Analyze
            BeforeAnalyze(obj);
            var analysis = AstHelper.AnalyzeMeasureFormatString(measure, this, settings, evaluationContext);
            AfterAnalyze();
            // Check for circular dependency
            if(CheckForCircularDependencies(obj, out error))
                return DaxResult.UnknownScalar;
            // Create result
            if(analysis.HasError) // The expression did not yield any result
            {
                error = ResolveError.Propagated(string.Format(SemanticErrors.RefFormatStringError, measure.Name), new ReferencingObject(measure, DaxProperty.MeasureFormatStringExpression));
                resolved = DaxResult.UnknownScalar;
            }
            else if(analysis.EvaluationResult.IsBlank)
                resolved = DaxResult.ScalarFactory.Blank();
            else
                resolved = analysis.EvaluationResult;
            // Cache and return
            if(!error.HasError)
                ObjectCache.Cache(obj, resolved);
            return resolved;
        }


        /// <summary>
        /// Resolve the measure reference based on the available meta-data in the context.
        /// </summary>
        public DaxResult ResolveMeasureReference(Measure measure, EvaluationContext evaluationContext, out ResolveError error)
        {
            // Auto dependent
            error = ResolveError.None;
            // Unlike the other resolvers, no cycle check follows analysis, and the result is
            // cached even if a cycle was found below.
            var resolved = ObjectCache.Get(measure);
            if(resolved != null)
                return resolved;
            // Check for circular dependency
            if(CheckForCircularDependencies(measure, out error))
                return DaxResult.UnknownScalar;
            // Analyze and pass the state to the result properties
            this.BeforeAnalyze(measure);
            var analysis = AstHelper.AnalyzeMeasure(measure, this, settings, evaluationContext);
            AfterAnalyze();
            // Create measure result
            if(analysis.HasError) // The expression did not yield any result
            {
                error = ResolveError.Propagated(string.Format(SemanticErrors.RefMeasureError, measure.Name), new ReferencingObject(measure, DaxProperty.MeasureExpression));
                resolved = DaxResult.UnknownScalar;
            }
            else if(analysis.EvaluationResult.IsBlank)
                resolved = DaxResult.ScalarFactory.Blank();
            else
                resolved = analysis.EvaluationResult;
            // Tables and columns the measure iterates or filters are passed to the caller in
            // read-only copies.
            if(analysis.References.IteratedFilteredTables.Count > 0)
                resolved.FlaggedTables = analysis.References.IteratedFilteredTables.ToList().AsReadOnly();
            if(analysis.References.IteratedFilteredColumns.Count > 0)
                resolved.FlaggedColumns = analysis.References.IteratedFilteredColumns.ToList().AsReadOnly();
            // Cache and return
            if(!error.HasError)
                ObjectCache.Cache(measure, resolved);
            return resolved;
        }

        /// <summary>
        /// Resolve the measure's detail rows expression reference based on the available meta-data in the context.
        /// </summary>
        /// <param name="measure">The measure to analyze.</param>
        /// <param name="error"></param>
        /// <returns>The table of the detail row expression result.</returns>
        public DaxResult ResolveDetailRows(Measure measure, out ResolveError error)
        {
            error = ResolveError.None;
            // A measure-level definition wins over the table default; with neither, the table
            // itself is the result.
            var expression = measure.DetailRowsDefinition?.Expression ?? measure.Table.DefaultDetailRowsDefinition?.Expression;
            // Not defined
            if(string.IsNullOrEmpty(expression))
                return ResolveTableReference(measure.Table, out error);
            // Analyze
            var analysis = AstHelper.AnalyzeDax(measure.Model, expression, this, settings);
            // Detail rows are neither cached nor pushed on the cycle stack.
            if(analysis.HasError)
            {
                // The error points at whichever expression was used: the measure's own, or the
                // table default.
                ReferencingObject reference = measure.DetailRowsDefinition?.Expression != null ?
                    new ReferencingObject(measure, DaxProperty.MeasureDetailRowsExpression) :
                    new ReferencingObject(measure.Table, DaxProperty.TableDefaultDetailRowsExpression);
                error = ResolveError.Propagated(string.Format(SemanticErrors.RefDetailRowsError, measure.Name), reference);
                return DaxResult.UnknownTable;
            }
            return analysis.EvaluationResult;
        }

        /// <summary>
        /// Resolve the Table reference based on the available meta-data in the context.
        /// </summary>
        /// <param name="table">The table to analyze.</param>
        /// <returns>Returns the Daxresult of the table</returns>
        public DaxResult ResolveTableReference(Table table, out ResolveError error)
        {
            error = ResolveError.None;
            // Check cached values
            var resolved = ObjectCache.Get(table);
            if(resolved != null)
                return resolved;
            // Evaluate the state of the calculated table
            if(CheckForCircularDependencies(table, out error))
                return DaxResult.UnknownTable;
            // Only calculated tables are analysed; other tables resolve straight to a table
            // result.
            if(table.IsCalculatedTable())
            {
                this.BeforeAnalyze(table);
                // Reads the first partition's source only, cast as a calculated source. The
                // analysis can raise CalculatedTableChange.
                var analysis = AstHelper.AnalyzeCalculatedTable((CalculatedPartitionSource)table.Partitions[0].Source, this, settings, CalculatedTableChange);
                // Update dependent columns
                var columns = table.Columns.OfType<CalculatedTableColumn>();
                // Each calculated table column is cached before the stack is popped, so later
                // column lookups find it without analysing the table again.
                foreach(var calculatedColumn in columns)
                {
                    var dataColumn = new DaxColumn(calculatedColumn);
                    ObjectCache.Cache(calculatedColumn, dataColumn);
                }
                AfterAnalyze();
                if(CheckForCircularDependencies(table, out error))
                    return DaxResult.UnknownTable;
                if(analysis.HasError)
                {
                    resolved = DaxResult.UnknownTable;
                    error = ResolveError.Propagated(string.Format(SemanticErrors.RefTableError, table.Name), new ReferencingObject(table, DaxProperty.CalculatedTableExpression));
                    // Unlike other failures, a failed calculated table is cached as unknown so it
                    // is not analysed again.
                    ObjectCache.Cache(table, resolved);
                    return resolved;
                }
            }
            resolved = DaxResult.TableFactory.Table(table);
            // Cache and return
            if(!error.HasError)
                ObjectCache.Cache(table, resolved);
            return resolved;
        }

        /// <summary>
        /// Resolves the calculated columns and calculated tables behind each row context and stops
        /// at the first error message. A null message means every dependency resolved.
        /// </summary>
        public void ResolveContextTransition(IEnumerable<DaxResult> rowContexts, out string errorMessage)
        {
            errorMessage = null;
            foreach(var context in rowContexts)
            {
                // Resolve the calculated columns in the table - in case a not unique lineage table is activated as part of the context transition
                var calculatedColumns = context.Columns.Select(c => c.TomColumn).OfType<CalculatedColumn>();
                foreach(var calcColumn in calculatedColumns)
                {
                    // Always resolve a calculated column in context transition
                    // Also resolve columns with a non-active, non-unique lineage table (this is required as the column is not part of the selection-set if the calculated table is part of the context)
                    if(context.LineageTables.Contains(calcColumn.Table) && IsTableUniqueDelegate(calcColumn.Table))
                        continue;
                    // The cache is bypassed so the column is analysed again under the current
                    // initial object.
                    ResolveColumnReference(calcColumn, false, out ResolveError resolveError);
                    errorMessage = resolveError.Message;
                    if(errorMessage != null)
                        return;
                }
                // Resolve the calculated tables in the context - this makes sure that the parameters are resovled for the parameter table
                var calculatedTables = context.LineageTables.Where(lt => lt.IsCalculatedTable());
                foreach(var calcTable in calculatedTables)
                {
                    ResolveTableReference(calcTable, out ResolveError resolveError);
                    errorMessage = resolveError.Message;
                    if(errorMessage != null)
                        return;
                }
            }
        }

        #endregion


        private readonly AnalyzerSettings settings;
        /// <summary>
        /// Comes from the structure cache when one is given, otherwise the model-based
        /// IsTableUnique.
        /// </summary>
        private Func<Table, bool> IsTableUniqueDelegate;
        /// <summary>
        /// Set when any cycle is found; cleared on each BeforeAnalyze and on Reset.
        /// </summary>
        private bool CircularDependencyDetected = false;
        private Stack<ReferencableObject> CircularCheckStack = new Stack<ReferencableObject>();
        private Dictionary<ReferencableObject, string> CircularDependencyErrors = new Dictionary<ReferencableObject, string>();


        #region Change hooks

        public event EventHandler<CalculatedTableChangeEventArgs> CalculatedTableChange;

        public event EventHandler<CalculatedColumnChangeEventArgs> CalculatedColumnChange;



        #endregion

    }
}
