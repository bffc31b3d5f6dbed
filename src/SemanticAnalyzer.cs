using Dax.Analyzer.Ast;
using Dax.Analyzer.Ast.Visitor;
using Dax.Analyzer.Internal;
using Dax.Analyzer.Parser;
using Dax.Analyzer.Util;
using Microsoft.AnalysisServices.Tabular;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Dax.Analyzer
{
    /// <summary>
    /// Dax semantic analysis orchestrator. 
    /// </summary>
    public class SemanticAnalyzer : ISemanticAnalysisResults, ISemanticAnalyzer, IModelMetadataProvider
    {
        /// <summary>
        /// Defaults for single-object analysis: messages and references are kept so
        /// cross-references can be built, but semantic trees are dropped to save memory. A full
        /// analysis replaces this object and restores it afterwards.
        /// </summary>
        private AnalyzerSettings settings = new AnalyzerSettings()
        {
            KeepMessages = true,
            KeepReferences = true,
            KeepSemanticTree = false,
            ExpandMeasures = false
        };

        // Holds the metadata produced by the analysis of each user-defined function.
        private ConditionalWeakTable<Microsoft.AnalysisServices.Tabular.Function, FunctionMetadata> udfMetadata = 
            new ConditionalWeakTable<Microsoft.AnalysisServices.Tabular.Function, FunctionMetadata>();

        /// <summary>
        /// Gets the Tabular model that the analyzer works on. It will be the same model instance used to create the analyzer.
        /// </summary>
        public Model Model { get; }

        /// <summary>
        /// Determines whether a calendar with the specified name exists in the model.
        /// </summary>
        /// <param name="calendarName">The name of the calendar.</param>
        /// <returns>True if a calendar with the specified name exists, false otherwise.</returns>
        public bool IsCalendar(string calendarName)
        {
            return Model.Tables.Any(t => t.Calendars.ContainsName(calendarName));
        }

        /// <summary>
        /// Returns null when the function has been removed from the model, even if metadata is
        /// still cached for it, so removed UDFs never surface through the public lookups.
        /// </summary>
        private FunctionMetadata GetUdfMetadata(Function udf)
        {
            // The table is keyed weakly on the TOM function object, so an entry lives only as long
            // as that object; a removed function can still hold an entry until it is collected,
            // hence the explicit IsRemoved check.
            if (udf.IsRemoved || !udfMetadata.TryGetValue(udf, out FunctionMetadata metadata))
            {
                return null;
            }

            return metadata;
        }

        /// <summary>
        /// Gets metadata about a user-defined function (UDF), or <c>null</c> if the UDF (with the specified name)
        /// cannot be found in the model.
        /// </summary>
        /// <param name="udfName">The name of the UDF.</param>
        /// <returns>The metadata for the UDF, or <c>null</c> if the UDF cannot be found.</returns>
        public FunctionMetadata GetUdfMetadata(string udfName)
        {
            // The lookup is by the function's current name in the model, while the cached metadata
            // name only changes when RenameUdf is called.
            Function udf = Model.Functions.Find(udfName);

            if (udf == null)
            {
                return null;
            }

            return GetUdfMetadata(udf);
        }

        /// <summary>
        /// Gets a sequence of metadata objects for each user-defined function (UDF) in the current <see cref="Model"/>.
        /// </summary>
        /// <returns>A sequence of function metadata objects for each UDF in the <see cref="Model"/>.</returns>
        public IEnumerable<FunctionMetadata> GetAllUDFs()
        {
            // Functions without metadata (never analyzed, failed analysis, or removed) are
            // filtered out, so the count can be lower than Model.Functions.
            return Model.Functions.Select(GetUdfMetadata).Where(m => m != null);
        }

        /// <summary>
        /// Updates cached metadata about a user-defined function (UDF) after the UDF has been renamed.
        /// </summary>
        /// <param name="udf">The UDF that has been renamed.</param>
        /// <remarks>
        /// If you've change the name of a UDF in a TOM model, you can call this method to cause cached metadata
        /// about the UDF to be updated to use the new UDF name.
        /// </remarks>
        public void RenameUdf(Function udf)
        {
            // Only the cached name is updated; the function body is not reanalyzed here, and
            // nothing happens if no metadata is cached.
            FunctionMetadata metadata = GetUdfMetadata(udf);
            if (metadata != null)
            {
                metadata.Name = udf.Name;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether KEEPFILTERS expressions (explicit or implicit) are allowed to
        /// include predicates on different columns.
        /// </summary>
        public bool AllowMultiColumnPredicates
        {
            get
            {
                return settings.AllowMultipleColumnPredicates;
            }
            set
            {
                settings.AllowMultipleColumnPredicates = value;
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether the <a href="https://dax.guide/userelationship">USERELATIONSHIP</a>
        /// function allows cross-filter direction parameters.
        /// </summary>
        public bool AllowDirectionalCrossFilter
        {
            get
            {
                return settings.AllowDirectionalCrossFilter;
            }
            set
            {
                settings.AllowDirectionalCrossFilter = value;
            }
        }

        /// <summary>
        /// True to allow date literals in analyzed expressions.
        /// </summary>
        public bool AllowDateLiterals
        {
            get
            {
                return settings.AllowDateLiterals;
            }
            set
            {
                settings.AllowDateLiterals = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether references to calendars are allowed.
        /// </summary>
        public bool AllowCalendarRefs
        {
            get
            {
                return settings.AllowCalendarRefs;
            }
            set
            {
                settings.AllowCalendarRefs = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the <see cref="SemanticAnalyzer"/> is allowed to analyze user-defined functions (UDFs).
        /// </summary>
        public bool AllowUDFs
        {
            get
            {
                return settings.AllowUDFs;
            }
            set
            {
                settings.AllowUDFs = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether shortcut measures are allowed as arguments of aggregation functions.
        /// </summary>
        public bool AllowCalculateShortcutMeasuresAndAggFunctions
        {
            get
            {
                return settings.AllowCalculateShortcutMeasuresAndAggFunctions;
            }
            set
            {
                settings.AllowCalculateShortcutMeasuresAndAggFunctions = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether table named variables are allowed.
        /// </summary>
        public bool AllowTableNamedVariables
        {
            get
            {
                return settings.AllowTableNamedVariables;
            }
            set
            {
                settings.AllowTableNamedVariables = value;
            }
        }

        /// <summary>
        /// Gets or sets the error handling settings for the semantic analyzer.
        /// </summary>
        public ErrorSettings ErrorSettings
        {
            get
            {
                return settings.ErrorSettings;
            }
            set
            {
                settings.ErrorSettings = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether circular dependency errors should be skipped for calculated tables.
        /// </summary>
        /// <value>
        /// True to skip calculated table circular dependency detection, or false to enable it (default).
        /// </value>
        public bool SkipCTCircularDependencyDetection
        {
            get
            {
                return settings.SkipCTCircularDependencyDetection;
            }
            set
            {
                settings.SkipCTCircularDependencyDetection = value;
            }
        }

        /// <summary>
        /// Gets or sets an integer that represents the Analysis Services engine version to emulate.
        /// </summary>
        public int AsVersion
        {
            get
            {
                return settings.AsVersion;
            }
            set
            {
                settings.AsVersion = value;
            }
        }

        /// <summary>
        /// Gets the engine semantic feature for the current instance.
        /// </summary>
        public SemanticEngineFeatures EngineFeatures => new SemanticEngineFeatures
        {
            AsVersion = AsVersion,
            AllowCalendarRefs = AllowCalendarRefs,
            AllowUDFs = AllowUDFs,
            AllowMultipleColumnPredicates = AllowMultiColumnPredicates,
            AllowDirectionalCrossFilter = AllowDirectionalCrossFilter,
            AllowDateLiterals = AllowDateLiterals,
            AllowCalculateShortcutMeasuresAndAggFunctions = AllowCalculateShortcutMeasuresAndAggFunctions,
            AllowTableNamedVariables = AllowTableNamedVariables,
            ErrorSettings = ErrorSettings
        };

        /// <summary>
        /// Gets the cache of metadata about the model (columns, measures, dependencies, and other metadata needed
        /// to do semantic analysis).
        /// </summary>
        public IModelStructureCache ModelStructureCache { get; private set; }

        /// <summary>
        /// Gets the dependency resolver for the semantic analyzer. The <see cref="SemanticAnalyzerDependencyResolver"/>
        /// provides context about the reference being resolved and manages retrieving/storing semantic analyses in the
        /// context of the analysis of a particular expression.
        /// </summary>
        public SemanticAnalyzerDependencyResolver DependencyResolver { get; private set; }

        /// <summary>
        /// The list of messages about errors and semantic check failures in the model that are not connected to any
        /// particular expression (e.g. circular relationships).
        /// </summary>
        public List<DocumentMessage> ModelErrorMessages { get; } = new List<DocumentMessage>();

        // A mapping of cross-references between objects. For example, if measure A references column B, the column B
        // will have an entry in this mapping that maps to measure A (so that if column B changes, it is easy to
        // recompute the semantic analysis of measure A).
        private Dictionary<object, DaxReferences> crossReferences = new Dictionary<object, DaxReferences>();

        // contains objects which have been reanalyzed, to prevent from being analyzed more than once.
        private readonly HashSet<ReferencingObject> reanalyzed = new HashSet<ReferencingObject>();

        // while iterating over this collection, it may be modified. but the iteration process should still continue.
        // this is good for when a column is renamed, and all measures depending on it need to be reanalyzed, but the reanalysis doesn't
        // change the result of the other measures.
        private readonly Queue<ReferencingObject> reanalyzeQueue = new Queue<ReferencingObject>();

        /// <summary>
        /// Gets or sets a value indicating whether this instance can reanalyze.
        /// </summary>
        public bool CanReanalyze { get; set; } = true;
        /// <summary>
        /// Calculation items and group expressions whose body is not strongly typed. Entries can
        /// outlive removal from the model, so CalculationGroupsCauseDecay filters on IsRemoved
        /// instead of relying on this set being pruned.
        /// </summary>
        private HashSet<MetadataObject> DecayingCalcItems { get; } = new HashSet<MetadataObject>();
        private SemanticAnalysisCollection semanticAnalyses { get; set; } = new SemanticAnalysisCollection();

        /// <summary>
        /// Initializes a new instance of the <see cref="SemanticAnalyzer"/> class.
        /// </summary>
        /// <param name="model">The model.</param>
        public SemanticAnalyzer(Model model)
        {
            Model = model;

            var errorHandler = new DefaultErrorHandler(ModelErrorMessages);
            // Model-level errors found while building the structure cache go to ModelErrorMessages
            // rather than to any single expression.
            ModelStructureCache = new ModelStructureCache(model, errorHandler);
            // The resolver holds a back reference to this analyzer so analysis of one expression
            // can pull in, and cache, analyses of the objects it references.
            var dependencyResolver = new SemanticAnalyzerDependencyResolver(this, ModelStructureCache);
            DependencyResolver = dependencyResolver;
        }

        /// <summary>
        /// Gets the messages across all the semantic analyses.
        /// </summary>
        public IEnumerable<DocumentMessage> ObjectMessages =>
            SemanticAnalyses.Values.SelectMany(v => v.Messages);

        /// <summary>
        /// Occurs when a calculated table's semantics change.
        /// </summary>
        public event EventHandler<CalculatedTableChangeEventArgs> CalculatedTableChange;

        /// <summary>
        /// Occurs when a calculated column's semantics change.
        /// </summary>
        public event EventHandler<CalculatedColumnChangeEventArgs> CalculatedColumnChange;

        /// <summary>
        /// Occurs when a calculated table column's (which is a source column, not an expression) semantics change.
        /// </summary>
        public event EventHandler<CalculatedTableColumnSourceColumnChangeEventArgs> CalculatedTableColumnSourceColumnChange;

        /// <summary>
        /// Occurs when a measure's semantics change.
        /// </summary>
        public event EventHandler<MeasureChangeEventArgs> MeasureChange;

        /// <summary>
        /// Occurs when a full semantic analysis has started.
        /// </summary>
        public event EventHandler FullSemanticAnalysisStarted;

        /// <summary>
        /// Occurs when full semantic analysis has completed.
        /// </summary>
        public event EventHandler<SemanticAnalysisCompletedEventArgs> FullSemanticAnalysisCompleted;

        /// <summary>
        /// Occurs when a reanalysis has completed.
        /// </summary>
        public event EventHandler<ReanalysisCompletedEventArgs> ReanalysisCompleted;

        /// <summary>
        /// Occurs when a reanalysis has started.
        /// </summary>
        public event EventHandler<ReanalysisStartedEventArgs> ReanalysisStarted;

        /// <summary>
        /// Gets the dependencies for the state analysis of a <see cref="MetadataObject"/> and its DAX property. Returns
        /// an empty dependencies collection if the indicated object has not had an analysis of the indicated DAX code.
        /// </summary>
        /// <param name="refObj">The metadata object and DAX property to analyze.</param>
        /// <returns>A collection of dependencies for the specified object and DAX property, or an empty collection.</returns>
        public DaxDependencies GetDependencies(ReferencingObject refObj)
        {
            // Absent analyses yield an empty set rather than null, so callers can enumerate
            // without checks.
            if (semanticAnalyses.TryGetValue(refObj, out SemanticAnalysis analysis))
            {
                return analysis.References;
            }

            return DaxDependencies.Empty;
        }

        /// <summary>
        /// Gets the references to a particular object from the state of other objects.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns>The references.</returns>
        public DaxReferences GetReferences(object obj)
        {
            if (crossReferences.TryGetValue(obj, out DaxReferences refs))
            {
                return refs;
            }

            return DaxReferences.Empty;
        }

        private bool GetAnalysisFromCache(ReferencingObject obj, bool reanalyze, out SemanticAnalysis analysis)
        {
            // With reanalyze false a cached analysis is returned as is; with reanalyze true it is
            // evicted together with its back references and the caller recomputes.
            if (semanticAnalyses.TryGetValue(obj, out analysis))
            {
                if (!reanalyze)
                {
                    if (analysis.SemanticTree != null)
                    {
                        // remove references to the parent, to prevent memory leaks
                        analysis.SemanticTree.Parent = new UnknownNode(null, 0, 0);
                    }

                    return true;
                }
                else
                {
                    // remove references, as they may change
                    foreach (var pair in analysis.References)
                    {
                        // Each dependency's reverse map loses this object because the new analysis
                        // may reference a different set; FinalizeAnalysis adds the fresh
                        // references back.
                        if (crossReferences.TryGetValue(pair.Key, out DaxReferences refs))
                        {
                            refs.Remove(obj);
                        }
                    }

                    // Removing the entry guarantees the following Add in Analyze does not collide
                    // with the stale analysis.
                    semanticAnalyses.Remove(obj);
                }
            }

            return false;
        }

        /// <summary>
        /// Updates a column's <paramref name="newName"/> and <paramref name="newDataType"/>, applies fix-up if desired, updates calculated table columns
        /// whose inferred name/data type should change (via <see cref="CalculatedTableColumnSourceColumnChange"/>),
        /// and queues referencing objects for reanalysis.
        /// </summary>
        /// <param name="column">The column.</param>
        /// <param name="newName">The new name.</param>
        /// <param name="newDataType">The new data type.</param>
        /// <param name="applyFixup">if set to <c>true</c> [apply fixup].</param>
        /// <param name="alwaysAddQuotes">if set to <c>true</c>, then quotes will always be added, even if the name is a legal DAX identifier.</param>
        /// <param name="alwaysFullyQualify">if set to <c>true</c> [always fully qualify].</param>
        /// <param name="fixupApplier">The fixup applier.</param>
        public void UpdateColumn(Column column, string newName, DataType newDataType, bool applyFixup = false, bool alwaysAddQuotes = false, bool alwaysFullyQualify = true,
            Action<ReferencingObject, string> fixupApplier = null)
        {
            // Fix-up rewrites referencing expressions before calculated table columns are
            // examined, so the expressions already use the new name when they are later
            // reanalyzed.
            if (applyFixup)
            {
                this.Fixup(column, newName, alwaysAddQuotes, alwaysFullyQualify, fixupApplier);
            }

            // Only calculated tables can contain columns whose inferred name or type comes from
            // this column.
            var calculatedTables = column.Model.Tables.Where(t => CalculatedTableHelper.IsCalculatedTable(t));

            foreach (Table table in calculatedTables)
            {
                foreach (CalculatedTableColumn tableColumn in table.Columns.OfType<CalculatedTableColumn>())
                {
                    var columnSource = tableColumn.GetColumnOrigin();
                    if (columnSource == column)
                    {
                        // Explicitly set names and data types are left alone; only inferred ones
                        // follow the source column.
                        bool nameChanged = tableColumn.IsNameInferred && tableColumn.Name != newName;
                        bool dataTypeChanged = tableColumn.IsDataTypeInferred && tableColumn.DataType != newDataType;

                        if (nameChanged || dataTypeChanged)
                        {
                            var args = new CalculatedTableColumnSourceColumnChangeEventArgs(tableColumn, column, newName, newDataType);

                            // With no subscriber the change is applied directly; with subscribers
                            // they must apply it and set Handled, otherwise the model would be
                            // left inconsistent and an exception is raised.
                            if (CalculatedTableColumnSourceColumnChange == null)
                            {
                                args.Apply();
                            }
                            else
                            {
                                this.CalculatedTableColumnSourceColumnChange(this, args);
                            }

                            if (!args.Handled)
                            {
                                // Reached when a subscriber did not mark the change as handled.
                                throw new TomChangesUnhandledException(tableColumn);
                            }

                            // need to keep this in case the column/measure it references is also renamed!
                            UpdateColumn(tableColumn, tableColumn.Name, tableColumn.DataType, applyFixup, alwaysAddQuotes, alwaysFullyQualify, fixupApplier);
                        }
                    }
                }
            }

            // Referencing objects are only queued, not analyzed, so several column updates in a
            // row cause one reanalysis each through ReanalyzeQueued.
            foreach (var refObj in GetReferences(column).Keys)
            {
                QueueForReanalysis(refObj);
            }
        }

        /// <summary>
        /// Queues an object for reanalysis by <see cref="ReanalyzeQueued"/>.
        /// </summary>
        /// <param name="refObj">The object to reanalyze.</param>
        public void QueueForReanalysis(ReferencingObject refObj)
        {
            // The set prevents the same object being queued twice between calls to
            // ReanalyzeQueued.
            if (reanalyzed.Add(refObj))
            {
                reanalyzeQueue.Enqueue(refObj);
            }
        }

        /// <summary>
        /// Reanalyzes queued objects, typically after the model is updated to prevent unnecessary reanalysis of the model.
        /// </summary>
        public void ReanalyzeQueued()
        {
            // Returning early keeps the reanalyzed set intact when nothing is queued, so its
            // duplicate guard still holds for later queueing.
            if (reanalyzeQueue.Count == 0)
            {
                return;
            }

            // The set is cleared so objects queued during this pass can be queued again; a
            // separate set tracks the objects already reanalyzed in this pass.
            reanalyzed.Clear();
            var analyzedThisPass = new HashSet<ReferencingObject>();
            // Analyze can queue more objects (via UpdateColumn for calculated columns), and the
            // loop keeps draining until the queue is empty.
            while (reanalyzeQueue.Count > 0)
            {
                var refObj = reanalyzeQueue.Dequeue();
                // An object queued again during this pass is analyzed only once.
                if (!analyzedThisPass.Add(refObj))
                {
                    continue;
                }

                // Objects removed from the model after being queued are skipped, because Analyze
                // throws on removed objects.
                if (refObj.Owner.IsRemoved)
                {
                    continue;
                }

                Analyze(refObj, true);
            }
            // Clearing at the end lets the next round of updates queue the same objects again.
            reanalyzed.Clear();
        }

        /// <summary>
        /// Updates a table in the semantic analyses. You must use this method if you change the name
        /// of a table, otherwise dependencies will not be correctly managed, possibly resulting in a stale analysis that does not
        /// reflect the latest state of the model. This method reanalyzes all objects that reference the table.
        /// </summary>
        /// <param name="table">The table.</param>
        public void UpdateTable(Table table)
        {
            // The keys are copied because Analyze rewrites the cross-reference maps while
            // iterating.
            var list = GetReferences(table).Keys.ToList();
            foreach (var refObj in list)
            {
                if (refObj.Owner.IsRemoved)
                {
                    continue;
                }

                this.Analyze(refObj, true);
            }
        }

        /// <summary>
        /// Updates a calendar in the semantic analyses. You must use this method if you change the name
        /// of a calendar, otherwise dependencies will not be correctly managed, possibly resulting in a stale analysis that does not
        /// reflect the latest state of the model.
        /// </summary>
        /// <param name="calendar">The calendar.</param>
        public void UpdateCalendar(Calendar calendar)
        {
            // Copied to a list for the same reason as in UpdateTable: reanalysis modifies the
            // reference maps.
            var list = GetReferences(calendar).Keys.ToList();
            foreach (var refObj in list)
            {
                if (refObj.Owner.IsRemoved)
                {
                    continue;
                }

                this.Analyze(refObj, true);
            }
        }

        /// <summary>
        /// Renames a <paramref name="table"/> to <paramref name="newName"/>, and also updates the <see cref="CalculatedTableColumn.SourceColumn"/>
        /// of any <see cref="CalculatedTableColumn"/> objects whose <see cref="CalculatedTableColumn.SourceColumn"/> starts with the
        /// name of the renamed table.
        /// </summary>
        /// <param name="table">The table to rename.</param>
        /// <param name="newName">The new name.</param>
        public void RenameTable(Table table, string newName)
        {
            // Unlike UpdateColumn, this does not itself reanalyze referencing objects; UpdateTable
            // does that.
            foreach (var cTable in table.Model.Tables.Where(t => CalculatedTableHelper.IsCalculatedTable(t)))
            {
                foreach (var tableColumn in cTable.Columns.OfType<CalculatedTableColumn>())
                {
                    var columnSource = tableColumn.GetColumnOrigin();
                    // A source column that already starts with the new table name and its bracket
                    // (case-insensitive) is treated as up to date. Columns whose origin cannot be
                    // resolved are skipped by the null-conditional comparison.
                    if ((columnSource?.Table == table) && !tableColumn.SourceColumn.StartsWith(newName + "[", StringComparison.OrdinalIgnoreCase))
                    {
                        // The column's own current name and type are passed, so only the source
                        // column text changes.
                        var args = new CalculatedTableColumnSourceColumnChangeEventArgs(tableColumn, columnSource, columnSource.Name, columnSource.DataType);

                        if (CalculatedTableColumnSourceColumnChange == null)
                        {
                            args.Apply();
                        }
                        else
                        {
                            this.CalculatedTableColumnSourceColumnChange(this, args);
                        }

                        if (!args.Handled)
                        {
                            // Same contract as in UpdateColumn: subscribers must apply the change
                            // and set Handled.
                            throw new TomChangesUnhandledException(tableColumn);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Clears the analysis of the specified object and all dependencies.
        /// </summary>
        public void ClearAnalysis(ReferencingObject obj)
        {
            // Objects without an analysis leave nothing to clear.
            if (!semanticAnalyses.TryGetValue(obj, out SemanticAnalysis analysis))
            {
                return;
            }

            foreach (var dependency in analysis.References.Keys)
            {
                if (crossReferences.TryGetValue(dependency, out DaxReferences refs))
                {
                    refs.Remove(obj);
                    // Empty reverse maps are removed so GetReferences reports DaxReferences.Empty
                    // for objects nobody references.
                    if (refs.Count == 0)
                    {
                        crossReferences.Remove(dependency);
                    }
                }
            }

            semanticAnalyses.Remove(obj);
        }

        /// <summary>
        /// Gets a value indicating whether one of the calculation items (or calculation group expressions) that are still
        /// in the model causes calculation group ("CG") decay, i.e. its expression is not strongly typed.
        /// </summary>
        public bool CalculationGroupsCauseDecay => DecayingCalcItems.Any(ci => !ci.IsRemoved);

        /// <summary>
        /// Triggered when the decay state changes (<see cref="CalculationGroupsCauseDecay"/>).
        /// </summary>
        public event EventHandler DecayStateChange;

        /// <summary>
        /// Analyzes a DAX query (not the body of a measure, but a full query with an <a href="https://dax.guide/Order-of-evaluation#the-define-section">
        /// explicit <c>DEFINE</c> section</a>).
        /// </summary>
        /// <param name="daxQuery">The DAX query string to be analyzed.</param>
        /// <returns><see cref="SemanticAnalysis"/>.</returns>
        public SemanticAnalysis AnalyzeQuery(string daxQuery)
        {
            // A copy of the settings is used so that the semantic tree is kept for the query
            // without changing the analyzer's own settings.
            return AstHelper.AnalyzeQuery(Model, daxQuery, DependencyResolver, new AnalyzerSettings(settings) { KeepSemanticTree = true });
        }

        /// <summary>
        /// Analyzes a single <paramref name="obj"/>, which can either be a metadata object with a <see cref="ReferencingObject.Tag"/> to disambiguate
        /// one of multiple properties, or a direct reference to a <see cref="MetadataObject"/> with a default DAX property, e.g. a table (<see cref="Table.CalculatedTableExpression"/>),
        /// measure (<see cref="Measure.Expression"/>), or column (<see cref="CalculatedColumn.Expression"/>).
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="reanalyze">if set to <c>true</c> then the analysis is done with reanalysis.</param>
        /// <param name="triggerEvents">if set to <c>true</c> then events are triggered as the analysis and reanalyses happen</param>
        /// <param name="evaluationContext">The context in which the code is being analyzed. Analyses done in an active row context are not cached.</param>
        /// <returns>The semantic analysis.</returns>
        [Localizable(false)]
        public SemanticAnalysis Analyze(ReferencingObject obj, bool reanalyze = false, bool triggerEvents = true, EvaluationContext evaluationContext = null)
        {
            // CanReanalyze overrides the caller; while it is false, as during a background full
            // analysis started with canReanalyze false, any cached analysis is returned instead of
            // being recomputed.
            reanalyze = reanalyze && CanReanalyze;

            if (obj.Owner.IsRemoved)
            {
                throw new NotSupportedException($"Attempted semantic analysis of {obj.Description} but the object has been removed from TOM.");
            }

            SemanticAnalysis orgAnalysis = null, analysis = null;
            if (reanalyze)
            {
                // A reanalysis from outside the background task first stops that task, so two
                // threads never mutate the analysis caches at once. Called from the background
                // task itself, it must not wait on its own completion.
                if (AnalysisInProgress && AnalysisThread != null && AnalysisThread.Id != Task.CurrentId)
                {
                    Cancel();
                    WaitForCompletion();
                }
            }

            // Analyses done inside an active row context depend on that context, so they are
            // neither read from nor written to the cache.
            if (evaluationContext == null || !evaluationContext.HasActiveRowContext())
            {
                // when analysis is triggered in row context like while analyzing related function, results cannot be cached.
                if (GetAnalysisFromCache(obj, reanalyze, out orgAnalysis))
                {
                    return orgAnalysis;
                }

                if (reanalyze)
                {
                    ReanalysisStarted?.Invoke(this, new ReanalysisStartedEventArgs(obj));
                }
            }

            bool calcGroupDecayChanged = false;
            // The previous current object is restored in finally, so nested analyses triggered
            // through the resolver return to the outer object's context even when an exception
            // occurs.
            var lastRefObj = this.DependencyResolver.CurrentReferencingObject;
            if (lastRefObj == null)
            {
                // a top-level analysis starts with no cycle found and an empty stack
                this.DependencyResolver.Reset();
            }

            this.DependencyResolver.CurrentReferencingObject = obj;
            try
            {
                switch (obj.DaxProperty)
                {
                    case DaxProperty.RoleFilterExpression:
                        analysis = (obj.Owner as TablePermission).AnalyzeRole(this.DependencyResolver, this.settings);
                        break;
                    case DaxProperty.CalculationItemExpression:
                    case DaxProperty.CalculationItemFormatStringExpression:
                    case DaxProperty.CalculationGroupMultipleOrEmptySelectionExpression:
                    case DaxProperty.CalculationGroupMultipleOrEmptySelectionFormatStringExpression:
                    case DaxProperty.CalculationGroupNoSelectionExpression:
                    case DaxProperty.CalculationGroupNoSelectionFormatStringExpression:
                        // these items are the body/format-string part of a measure accessed through selected measure,
                        // so they are analyzed as a measure selection object
                        analysis = AstHelper.AnalyzeDax(this.Model, obj.Dax, this.DependencyResolver, new AnalyzerSettings(settings) { KeepSemanticTree = true }, true, null, null);

                        if (obj.TomObject is MetadataObject ami)
                        {
                            if (ami is CalculationItem || ami is CalculationGroupExpression)
                            {
                                // The decay state before this item is reclassified, to detect a
                                // flip.
                                bool behaviorChanged = CalculationGroupsCauseDecay;

                                // An item whose body has errors keeps its previous classification.
                                if (!analysis.HasError)
                                {
                                    if (StrongType(analysis.SemanticTree))
                                    {
                                        DecayingCalcItems.Remove(ami);
                                    }
                                    else
                                    {
                                        DecayingCalcItems.Add(ami);
                                    }
                                }

                                // Raised only when the overall decay state changes, not on every
                                // item change. The flag lets FinalizeAnalysis reanalyze
                                // expressions that depend on the calculation group column.
                                if (CalculationGroupsCauseDecay != behaviorChanged)
                                {
                                    DecayStateChange?.Invoke(this, new EventArgs());
                                    calcGroupDecayChanged = true;
                                }

                                // The resolver uses this to decide how measures referenced under a
                                // calculation group are treated in later analyses.
                                this.DependencyResolver.DecayMeasures = CalculationGroupsCauseDecay;
                            }
                        }

                        analysis.ExpectScalarIfNoOtherErrors(obj.Dax);

                        break;
                    case DaxProperty.MeasureFormatStringExpression:
                        Measure measure = obj.Owner as Measure;
                        this.DependencyResolver.BeforeAnalyze(new ReferencableObject(measure, ReferenceType.MeasureFormatString));
                        analysis = measure.AnalyzeMeasureFormatString(this.DependencyResolver, settings, evaluationContext);
                        this.DependencyResolver.AfterAnalyze();
                        break;
                    case DaxProperty.MeasureDetailRowsExpression:
                    case DaxProperty.TableDefaultDetailRowsExpression:
                        analysis = AstHelper.AnalyzeDax(this.Model, obj.Dax, this.DependencyResolver, settings, false, null, null);
                        // The table result check runs only if evaluation produced a result, so
                        // parse failures are not reported a second time as a type error.
                        if (analysis.EvaluationResult != null)
                        {
                            analysis.ExpectTableIfNoOtherErrors(obj.Dax);
                        }

                        break;
                    case DaxProperty.KpiStatusExpression:
                    case DaxProperty.KpiTargetExpression:
                    case DaxProperty.KpiTrendExpression:
                        var kpi = obj.TomObject as KPI;
                        this.DependencyResolver.BeforeAnalyze(kpi, (KpiProperty)obj.DaxProperty);
                        analysis = kpi.AnalyzeKpiExpression((KpiProperty)obj.DaxProperty, this.DependencyResolver, settings, evaluationContext);
                        this.DependencyResolver.AfterAnalyze();
                        break;
                    case DaxProperty.MeasureExpression:
                        var m = obj.TomObject as Measure;
                        this.DependencyResolver.BeforeAnalyze(m);
                        analysis = m.AnalyzeMeasure(this.DependencyResolver, settings, evaluationContext);
                        if (triggerEvents)
                        {
                            // Listeners get the new data type on every measure analysis, including
                            // cache misses during a full analysis, not only on reanalysis.
                            this.MeasureChange?.Invoke(this, new MeasureChangeEventArgs() { Measure = m, UpdatedDataType = analysis.EvaluationResult.DataType });
                        }

                        this.DependencyResolver.AfterAnalyze();
                        break;
                    case DaxProperty.CalculatedTableExpression:
                        Table table = obj.Owner as Table;
                        this.DependencyResolver.BeforeAnalyze(table);
                        // The change event is passed in so the calculated table's column changes
                        // can be reported as they are found.
                        analysis = (obj.TomObject as CalculatedPartitionSource).AnalyzeCalculatedTable(this.DependencyResolver, settings, this.CalculatedTableChange);
                        this.DependencyResolver.AfterAnalyze();
                        break;
                    case DaxProperty.CalculatedColumnExpression:
                        var c = obj.TomObject as CalculatedColumn;
                        this.DependencyResolver.BeforeAnalyze(c);
                        analysis = c.AnalyzeCalculatedColumn(this.DependencyResolver, settings, this.CalculatedColumnChange);
                        this.DependencyResolver.AfterAnalyze();
                        break;
                    case DaxProperty.PartitionDataCoverageDefinitionExpression:
                        var p = obj.Owner as Partition;
                        table = p.Table;
                        // The expression is analyzed in the context of the partition's table, so
                        // its columns can be referenced without table qualification.
                        analysis = AstHelper.AnalyzeDax(this.Model, obj.Dax, this.DependencyResolver, new AnalyzerSettings(settings) { KeepSemanticTree = true },
                            false, table, CreateContextFor.Table(table));
                        analysis.ExpectScalarIfNoOtherErrors(obj.Dax);
                        break;
                    case DaxProperty.UdfExpression:
                        var udf = obj.Owner as Function;
                        this.DependencyResolver.BeforeAnalyze(udf);
                        (SemanticAnalysis udfAnalysis, FunctionMetadata meta) = AstHelper.AnalyzeUdf(this.Model, udf.Name, obj.Dax, this.DependencyResolver, settings);

                        analysis = udfAnalysis;

                        // Null metadata means the function could not be analyzed; the cached entry
                        // is dropped so callers see no stale signature.
                        if (meta == null)
                        {
                            // if the analysis results in an error, we can just remove the cached metadata, so we don't continue to act
                            // using outdated metadata
                            udfMetadata.Remove(udf);
                        }
                        else
                        {
                            udfMetadata.AddOrUpdate(udf, meta);
                        }

                        this.DependencyResolver.AfterAnalyze();
                        break;
                    default:
                        break;
                }
            }
            finally
            {
                this.DependencyResolver.CurrentReferencingObject = lastRefObj;
            }
            // This is computed after analysis so it can use the cached analyses of referenced
            // objects.
            if (analysis != null) {
                analysis.UserContextColumnDependency = ComputeUserContextColumnDependency(analysis);
            }
            if (evaluationContext == null || !evaluationContext.HasActiveRowContext())
            {
                // Analyses done in row context are not cached, nor are their references
                // registered.
                semanticAnalyses.Add(obj, analysis);
                FinalizeAnalysis(orgAnalysis, analysis, obj, reanalyze, calcGroupDecayChanged);
                if (reanalyze)
                {
                    ReanalysisCompleted?.Invoke(this, new ReanalysisCompletedEventArgs(obj, analysis));
                }
            }

            return analysis;
        }

        /// <summary>
        /// Two table results match only if their columns agree in count, order, name and data type;
        /// scalars match on data type alone. A table and a scalar never match.
        /// </summary>
        private static bool EqualResults(DaxResult r1, DaxResult r2)
        {
            if (r1.IsTable && r2.IsTable && r1.Columns.Count == r2.Columns.Count)
            {
                for (int i = 0; i < r1.Columns.Count; i++)
                {
                    if (r1.Columns[i].DataType != r2.Columns[i].DataType)
                    {
                        return false;
                    }
                    else if (r1.Columns[i].Name != r2.Columns[i].Name)
                    {
                        return false;
                    }
                }

                return true;
            }
            else if ((r1.IsScalar && r2.IsScalar) &&
                     (r1.DataType == r2.DataType))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        private void FinalizeAnalysis(SemanticAnalysis orgAnalysis, SemanticAnalysis analysis, ReferencingObject obj, bool reanalyze, bool calcGroupDecayChanged)
        {
            // Dependents are reanalyzed by default; they are spared only when the result shape is
            // unchanged.
            bool check = true;

            if (orgAnalysis != null)
            {
                // see if the result changed
                var orgResult = orgAnalysis.EvaluationResult;
                var result = analysis.EvaluationResult;
                
                // A function is always treated as changed, because callers depend on its
                // parameters and body, not just its result type. Any error on either side also
                // counts as a change.
                if (!(obj.TomObject is Function) && (!orgAnalysis.HasError && !analysis.HasError) && EqualResults(orgResult, result))
                {
                    check = false;
                }

                // remove references from other objects
                foreach (var dep in orgAnalysis.References.Keys)
                {
                    if (crossReferences.TryGetValue(dep, out DaxReferences refs))
                    {
                        refs.Remove(obj);
                        if (refs.Count == 0)
                        {
                            crossReferences.Remove(dep);
                        }
                    }
                }
            }

            // References are sorted before they are registered below.
            analysis.References.SortReferences();

            // when a calc item changes from being behaviorally Strong to behaviorally Decaying, or vice-versa,
            // and the calc item has a CALCULATE(SELECTEDMEASURE(), ...) body (which is the common case),
            // we need to reanalyze all expressions in the model with SELECTEDMEASURE() references to
            // make sure their messaging is correct/up-to-date (i.e. suppress or unsuppress the DAX001 diagnostic)

            // the reason we check for this case first is to avoid reanalyzing SELECTEDMEASURE() dependencies in all cases,
            // and conditionally reanalyzing here if the calc item semantics change, since it is an expensive operation

            // I'm combining the analysis types of strong/"complex-but-strong" to simplify this to just a strongness check,
            // which captures essentially all cases pretty trivially. i.e. would anyone expecct SELECTEDMEASURE() references
            // to be strong if the calc group is strong (if CalculationGroupsCauseDecay == false). I don't think we
            // need more granularity. This is my take, if I'm wrong we can improve it.
            if (calcGroupDecayChanged && obj.TomObject is CalculationItem ci && reanalyze &&
                (ci.CalculationGroup?.Table?.Columns.OfType<DataColumn>().FirstOrDefault(c => c.SourceColumn.EqualsI("Name")) is DataColumn dc))
            {
                this.AnalyzeCrossReferences(dc);
            }

            // Dependents are reanalyzed only on a reanalysis; during initial analysis they will be
            // visited by the full pass anyway.
            if (check && reanalyze)
            {
                AnalyzeCrossReferences(obj.AsReferencable());
            }

            // A reanalyzed calculated column may have a new data type, which must propagate to
            // calculated table columns sourced from it and queue their references.
            if (obj.TomObject is CalculatedColumn cc && reanalyze)
            {
                UpdateColumn(cc, cc.Name, cc.DataType, false, false, true, null);
            }

            // add references
            foreach (var dep in analysis.References.Keys)
            {
                if (!crossReferences.TryGetValue(dep, out DaxReferences refs))
                {
                    refs = new DaxReferences(dep);
                    crossReferences.Add(dep, refs);
                }

                refs.Add(obj, analysis);
            }

            // Each message is tagged with its owning object so ObjectMessages can be traced back
            // to the source expression.
            if (analysis.Messages != null)
            {
                foreach (var message in analysis.Messages)
                {
                    message.ReferencingObject = obj;
                }
            }
        }

        private void AnalyzeCrossReferences(object referencable)
        {
            if (referencable != null && crossReferences.TryGetValue(referencable, out DaxReferences refs))
            {
                // A snapshot is iterated because each Analyze call rewrites the entries in
                // crossReferences.
                foreach (ReferencingObject referencingObj in refs.Keys.ToList())
                {
                    if (referencingObj.Owner.IsRemoved)
                    {
                        continue;
                    }

                    this.Analyze(referencingObj, true);
                }
            }
        }

        /// <summary>
        /// Gets the total object count.
        /// </summary>
        public int TotalObjectCount { get; private set; }

        /// <summary>
        /// Gets the objects analyzed.
        /// </summary>
        public int ObjectsAnalyzed { get; private set; }

        /// <summary>
        /// Gets the progress as a fraction of the total object count.
        /// </summary>
        public float Progress => (float)ObjectsAnalyzed / Math.Max(TotalObjectCount, 1);

        /// <summary>
        /// Gets a value indicating whether analysis is in progress.
        /// </summary>
        public bool AnalysisInProgress { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the current thread matches the analysis thread.
        /// </summary>
        public bool OnAnalysisThread => this.AnalysisInProgress && this.AnalysisThread != null && this.AnalysisThread.Id == Task.CurrentId;

        /// <summary>
        /// Cancels the analysis when the current evaluation completes.
        /// </summary>
        public void Cancel()
        {
            // The flag is only polled between objects, so the current object finishes before the
            // analysis stops.
            this.cancellationFlag = true;
        }

        private Task AnalysisThread = null;
        private bool cancellationFlag = false;

        /// <summary>
        /// Asynchronously starts a full semantic analysis of the model.
        /// </summary>
        /// <param name="canReanalyze">True to allow analyses to be done with reanalyze, false otherwise.</param>
        public void FullSemanticAnalysisBackground(bool canReanalyze = true)
        {
            // A running background analysis is cancelled and waited on before the flag is reset,
            // so it cannot pick up the reset and keep running.
            if (AnalysisThread != null && AnalysisInProgress)
            {
                Cancel();
                var task = AnalysisThread;
                task.GetAwaiter().GetResult();
            }

            // AnalysisInProgress is set before the task starts, so callers checking it right after
            // this call see the analysis as running.
            cancellationFlag = false;
            AnalysisInProgress = true;
            AnalysisThread = Task.Run(new Action(delegate
            {
                FullSemanticAnalysisWithEvents(canReanalyze);
            }));
        }

        /// <summary>
        /// Waits for the full semantic analysis to complete.
        /// </summary>
        public void WaitForCompletion()
        {
            if (AnalysisThread != null)
            {
                AnalysisThread.Wait();
            }
        }


        /// <summary>
        /// Cancels any running background analysis and analyzes the calculated partition sources of all
        /// tables in the model.
        /// </summary>
        public void SynchronizeCalculatedTableMetadata()
        {
            // Same handshake as FullSemanticAnalysisBackground: stop and wait for the background
            // analysis before touching the caches.
            if (AnalysisThread != null && AnalysisInProgress)
            {
                Cancel();
                var task = AnalysisThread;
                task.GetAwaiter().GetResult();
            }

            cancellationFlag = false;

            var calculatedPartitionSources = Model.Tables.SelectMany(t => t.Partitions).Select(p => p.Source).OfType<CalculatedPartitionSource>().ToList();

            foreach (var cs in calculatedPartitionSources)
            {
                // Partitions detached from their table, or tables already removed, are skipped
                // because Analyze throws on removed objects.
                if (IsRemovedFromTom(cs.Partition?.Table))
                {
                    continue;
                }

                this.Analyze(cs, false, true);
            }
        }

        static bool IsRemovedFromTom(MetadataObject obj)
        {
            return obj == null || obj.IsRemoved;
        }

        /// <summary>
        /// Run a full semantic analysis.
        /// </summary>
        /// <param name="verbose">True to get messages and semantic trees too.</param>
        public void FullSemanticAnalysis(bool verbose)
        {
            cancellationFlag = false;
            // FullSemanticAnalysisInternal replaces the settings; restoring them keeps the user's
            // configured options for later single-object analyses.
            var backup = settings;
            FullSemanticAnalysisInternal(verbose, expandMeasures: false);
            settings = backup;
        }
        /// <summary>
        /// Run a full semantic analysis.
        /// </summary>
        /// <param name="verbose">True to get messages and semantic trees too.</param>
        /// <param name="expandMeasures">True to replace measure references with the measure body, false to compute dependencies normally.</param>
        [Obsolete("It should no longer be necessary to run an analysis with expanded measures")]
        public void FullSemanticAnalysis(bool verbose, bool expandMeasures)
        {
            cancellationFlag = false;
            var backup = settings;
            FullSemanticAnalysisInternal(verbose, expandMeasures);
            settings = backup;
        }

        /// <summary>
        /// Performs a semantic analysis of the <paramref name="dax"/> being passed against the specified <paramref name="model"/>.
        /// <para>This returns a <see cref="SemanticAnalysis"/>.</para>
        /// </summary>
        /// <param name="dax">Dax code being analyzed.</param>
        /// <param name="model">The Tabular <see cref="Model"/> against which analysis will be done.</param>
        /// <param name="measureSelectionObject">True if the dax is a selected measure object.</param>
        /// <param name="homeTable">The Home table on which the dax being analyzed will be interpreted.</param>
        /// <param name="verbose">True to expand measures when no <paramref name="settings"/> are given.</param>
        /// <param name="settings">The settings used during the analysis, or null for default settings.</param>
        /// <returns><see cref="SemanticAnalysis"/> object.</returns>
        public SemanticAnalysis FullSemanticAnalysis(string dax, Model model, 
            bool measureSelectionObject = false, Table homeTable = null, bool verbose = true, 
            AnalyzerSettings settings = null)
        {
            var backup = this.settings;
            // The analyzer's settings are swapped temporarily because the resolver reads them
            // during nested analyses; they are restored after. An exception from the analysis
            // would leave the temporary settings in place.
            this.settings = settings ?? new AnalyzerSettings() 
                    {
                        ExpandMeasures = verbose, 
                        KeepMessages = true , 
                        KeepReferences = true, 
                        KeepSemanticTree = true , 
                    };
            var actual = AstHelper.AnalyzeDax(model, dax, DependencyResolver, this.settings, measureSelectionObject, homeTable, null);
            this.settings = backup;
            return actual;
        }

        private void FullSemanticAnalysisWithEvents(object canReanalyze)
        {
            this.FullSemanticAnalysisStarted?.Invoke(this, new EventArgs());

            // The argument is typed object, so a non-boolean value would throw on this cast.
            this.CanReanalyze = (bool)canReanalyze;

            var backup = settings;
            FullSemanticAnalysisInternal(false, false);
            settings = backup;

            // Reanalysis is re-enabled and the progress flag cleared before the completion event,
            // so handlers may trigger reanalysis right away. The event reports whether the run was
            // cancelled.
            CanReanalyze = true;
            AnalysisInProgress = false;

            this.FullSemanticAnalysisCompleted?.Invoke(this, new SemanticAnalysisCompletedEventArgs(this.cancellationFlag));
        }

        private void FullSemanticAnalysisInternal(bool verbose, bool expandMeasures)
        {
            // The reverse references and cached analyses are rebuilt from scratch, so entries for
            // objects that no longer exist are dropped.
            this.crossReferences.Clear();
            ReadOnlyCollection<CalculatedPartitionSource> calculatedPartitionSources = this.Model.Tables
                .SelectMany(t => t.Partitions).Select(p => p.Source).OfType<CalculatedPartitionSource>().ToList().AsReadOnly();
            ReadOnlyCollection<CalculatedColumn> calculatedColumns = this.Model.Tables.SelectMany(t => t.Columns).OfType<CalculatedColumn>().ToList().AsReadOnly();
            ReadOnlyCollection<Measure> measures = this.Model.Tables.SelectMany(t => t.Measures).ToList().AsReadOnly();
            ReadOnlyCollection<Table> tablesWithDetailRows = this.Model.Tables.Where(t =>
                !string.IsNullOrEmpty(t.DefaultDetailRowsDefinition?.Expression)).ToList().AsReadOnly();
            ReadOnlyCollection<CalculationGroup> calcGroupsWithNonDefaultExpressions = this.Model.Tables.Where(t =>
                t.CalculationGroup != null).Select(t => t.CalculationGroup).Where(cg =>
                    !(string.IsNullOrEmpty(cg.MultipleOrEmptySelectionExpression?.Expression) &&
                      string.IsNullOrEmpty(cg.MultipleOrEmptySelectionExpression?.FormatStringDefinition?.Expression) &&
                      string.IsNullOrEmpty(cg.NoSelectionExpression?.Expression) &&
                      string.IsNullOrEmpty(cg.NoSelectionExpression?.FormatStringDefinition?.Expression))).ToList().AsReadOnly();
            ReadOnlyCollection<TablePermission> rlsPredicates = this.Model.Roles.SelectMany(
                r => r.TablePermissions).Where(tp => !string.IsNullOrEmpty(tp.FilterExpression)).ToList().AsReadOnly();
            ReadOnlyCollection<CalculationItem> calcItems = this.Model.Tables.Where(t =>
                t.CalculationGroup != null).Select(t => t.CalculationGroup).SelectMany(
                    cg => cg.CalculationItems).ToList().AsReadOnly();
            ReadOnlyCollection<DataCoverageDefinition> partDataCoverageDefExpressions = this.Model.Tables
                .SelectMany(t => t.Partitions).Select(p => p.DataCoverageDefinition).
                Where(p => p != null).ToList().AsReadOnly();
            // All collections are snapshotted up front so model edits during the run do not break
            // iteration; removed objects are checked again before each analysis.
            ReadOnlyCollection<Function> udfs = this.Model.Functions.ToList().AsReadOnly();

            // increment this as we work on each dependent object
            this.TotalObjectCount = calculatedPartitionSources.Count +
                calculatedColumns.Count +
                measures.Count +
                tablesWithDetailRows.Count +
                rlsPredicates.Count +
                calcItems.Count +
                calcGroupsWithNonDefaultExpressions.Count +
                partDataCoverageDefExpressions.Count +
                udfs.Count;

            ObjectsAnalyzed = 0;
            this.semanticAnalyses.Clear();

            // Only the feature flags are carried over from the current settings; the keep options
            // come from the arguments. The caller restores the previous settings afterwards.
            settings = new AnalyzerSettings
            {
                ExpandMeasures = expandMeasures,
                KeepMessages = true,
                KeepReferences = true,
                KeepSemanticTree = verbose,

                AllowCalculateShortcutMeasuresAndAggFunctions = this.settings.AllowCalculateShortcutMeasuresAndAggFunctions,
                AllowMultipleColumnPredicates = this.settings.AllowMultipleColumnPredicates,
                AllowDateLiterals = this.settings.AllowDateLiterals,
                AllowCalendarRefs = this.settings.AllowCalendarRefs,
                AllowUDFs = this.settings.AllowUDFs,
                AllowDirectionalCrossFilter = this.settings.AllowDirectionalCrossFilter,
                AllowTableNamedVariables = this.settings.AllowTableNamedVariables,
                SkipCTCircularDependencyDetection = this.settings.SkipCTCircularDependencyDetection,
                AsVersion = this.settings.AsVersion,
                ErrorSettings = this.settings.ErrorSettings
            };

            // The decay classification is recomputed from raw expressions before anything is
            // analyzed, so measures get the correct DecayMeasures setting from the start.
            bool behaviorChanged = CalculationGroupsCauseDecay;

            if (DecayingCalcItems.Any())
            {
                DecayingCalcItems.Clear();
            }

            foreach (var calcItem in calcItems)
            {
                if (!StrongType(calcItem.Expression))
                {
                    DecayingCalcItems.Add(calcItem);
                }
            }

            foreach (var calcGroup in calcGroupsWithNonDefaultExpressions)
            {
                if (calcGroup.MultipleOrEmptySelectionExpression != null &&
                    !StrongType(calcGroup.MultipleOrEmptySelectionExpression.Expression))
                {
                    DecayingCalcItems.Add(calcGroup.MultipleOrEmptySelectionExpression);
                }

                if (calcGroup.NoSelectionExpression != null &&
                    !StrongType(calcGroup.NoSelectionExpression.Expression))
                {
                    DecayingCalcItems.Add(calcGroup.NoSelectionExpression);
                }
            }

            if (CalculationGroupsCauseDecay != behaviorChanged)
            {
                this.DecayStateChange?.Invoke(this, new EventArgs());
            }

            this.DependencyResolver.DecayMeasures = CalculationGroupsCauseDecay;

            // Calculated tables are analyzed first, then calculated columns, so the columns and
            // their types are known before measures and other expressions that reference them.
            foreach (var calculatedPartitionSource in calculatedPartitionSources)
            {
                if (cancellationFlag)
                    return;

                ObjectsAnalyzed++;

                if (IsRemovedFromTom(calculatedPartitionSource.Partition?.Table))
                {
                    continue;
                }

                // The flag is checked again after each item, because a single analysis can run
                // long and trigger more work.
                this.Analyze(calculatedPartitionSource, reanalyze: false, triggerEvents: true);

                if (cancellationFlag)
                    return;
            }

            foreach (var calculatedColumn in calculatedColumns)
            {
                if (cancellationFlag)
                    return;

                ObjectsAnalyzed++;

                if (IsRemovedFromTom(calculatedColumn))
                {
                    continue;
                }

                this.Analyze(calculatedColumn, false, true);

                if (cancellationFlag)
                    return;
            }

            foreach (var measure in measures)
            {
                // Measures, unlike the earlier groups, check cancellation only after the item, so
                // a cancelled run still analyzes one more measure.
                ObjectsAnalyzed++;

                if (IsRemovedFromTom(measure))
                {
                    continue;
                }

                this.Analyze(measure, false, true);

                // Detail rows and format string expressions are analyzed only when they have
                // non-blank text.
                if (!string.IsNullOrWhiteSpace(measure.DetailRowsDefinition?.Expression))
                {
                    this.AnalyzeDetailRows(measure, false, true);
                }

                if (!string.IsNullOrWhiteSpace(measure.FormatStringDefinition?.Expression))
                {
                    this.AnalyzeFormatStringExpression(measure, false, true);
                }

                if (measure.KPI != null)
                {
                    this.Analyze(measure.KPI, KpiProperty.Target, false, true);
                    this.Analyze(measure.KPI, KpiProperty.Trend, false, true);
                    this.Analyze(measure.KPI, KpiProperty.Status, false, true);
                }

                if (cancellationFlag)
                    return;
            }

            foreach (var table in tablesWithDetailRows)
            {
                ObjectsAnalyzed++;

                if (IsRemovedFromTom(table))
                {
                    continue;
                }

                if (table.DefaultDetailRowsDefinition != null)
                    this.AnalyzeDetailRows(table, false, true);

                if (cancellationFlag)
                    return;
            }

            foreach (var rlsPredicate in rlsPredicates)
            {
                ObjectsAnalyzed++;

                if (IsRemovedFromTom(rlsPredicate))
                {
                    continue;
                }

                this.Analyze(rlsPredicate, false, true);

                if (cancellationFlag)
                    return;
            }

            foreach (var calcItem in calcItems)
            {
                ObjectsAnalyzed++;

                if (IsRemovedFromTom(calcItem))
                {
                    continue;
                }

                this.Analyze(calcItem, CalcItemExpression.Calculation, false, true);

                if (calcItem.FormatStringDefinition != null)
                    this.Analyze(calcItem, CalcItemExpression.FormatString, false, true);

                if (cancellationFlag)
                    return;
            }

            foreach (var calcGroup in calcGroupsWithNonDefaultExpressions)
            {
                ObjectsAnalyzed++;

                if (IsRemovedFromTom(calcGroup?.Table))
                {
                    continue;
                }

                if (calcGroup.MultipleOrEmptySelectionExpression != null)
                {
                    this.Analyze(calcGroup, CalcGroupExpression.MultipleOrEmptySelection, false, true);

                    if (calcGroup.MultipleOrEmptySelectionExpression.FormatStringDefinition != null)
                        this.Analyze(calcGroup, CalcGroupExpression.MultipleOrEmptySelectionFormatString, false, true);
                }

                if (calcGroup.NoSelectionExpression != null)
                {
                    this.Analyze(calcGroup, CalcGroupExpression.NoSelection, false, true);

                    if (calcGroup.NoSelectionExpression.FormatStringDefinition != null)
                        this.Analyze(calcGroup, CalcGroupExpression.NoSelectionFormatString, false, true);
                }

                if (cancellationFlag)
                    return;
            }

            foreach (var dataCoverageDef in partDataCoverageDefExpressions)
            {
                // Definitions whose partition was removed, or that have no expression, are skipped
                // and do not advance ObjectsAnalyzed.
                if (IsRemovedFromTom(dataCoverageDef.Partition) || dataCoverageDef.Expression == null)
                {
                    continue;
                }

                this.Analyze(dataCoverageDef.Partition, PartitionExpression.DataCoverageDefinition, false, true);

                ObjectsAnalyzed++;

                if (cancellationFlag)
                    return;
            }

            // Functions are analyzed last; by then any function already reached through a
            // reference from an earlier expression is served from the cache.
            foreach (var udf in udfs)
            {
                ObjectsAnalyzed++;

                if (IsRemovedFromTom(udf))
                {
                    continue;
                }

                this.Analyze(udf, false, true);

                if (cancellationFlag)
                    return;
            }
        }

        /// <summary>
        /// Returns the first user-context calculated column reached, either directly referenced or
        /// through the cached analysis of a referenced measure, calculated column or calculated
        /// table. Only one level of cache is consulted, so the result depends on dependencies
        /// having been analyzed first.
        /// </summary>
        private Microsoft.AnalysisServices.Tabular.CalculatedColumn ComputeUserContextColumnDependency(SemanticAnalysis analysis) {
            if (analysis.References == null)
            {
                return null;
            }

            // check dependencies
            foreach (var obj in analysis.References.Keys)
            {
                Microsoft.AnalysisServices.Tabular.CalculatedColumn c = obj as Microsoft.AnalysisServices.Tabular.CalculatedColumn;

                if (c != null && UserContextColumnRules.IsUserContext(c))
                {
                    return c;
                }

                var analysisForReferencedObject = GetAnalysisForReferencedObject(obj);
                var depUc = analysisForReferencedObject?.UserContextColumnDependency;

                if (depUc != null)
                {
                    return depUc;
                }
            }

            return null;
        }

        private SemanticAnalysis GetAnalysisForReferencedObject(object referenced)
        {
            // A calculated table column maps to its table's analysis, since that is where its
            // definition is analyzed. Other referenced objects have no cached analysis to consult.
            ReferencingObject refObj = referenced switch
            {
                Microsoft.AnalysisServices.Tabular.Measure measure => new ReferencingObject(measure, DaxProperty.MeasureExpression),
                Microsoft.AnalysisServices.Tabular.CalculatedColumn calculatedColumn => new ReferencingObject(calculatedColumn),
                Microsoft.AnalysisServices.Tabular.CalculatedTableColumn calculatedTableColumn when calculatedTableColumn.Table is Microsoft.AnalysisServices.Tabular.Table t && Util.CalculatedTableHelper.IsCalculatedTable(t) => 
                    new ReferencingObject(t, DaxProperty.CalculatedTableExpression),
                Microsoft.AnalysisServices.Tabular.Table table when Util.CalculatedTableHelper.IsCalculatedTable(table) => new ReferencingObject(table, DaxProperty.CalculatedTableExpression),
                _ => null 
            };

            if (refObj == null)
            {
                return null;
            }

            this.semanticAnalyses.TryGetValue(refObj, out var analysisForReferencedObject);

            return analysisForReferencedObject;
        }

        private bool StrongType(string dax)
        {
            // The text is parsed without full dependency resolution; only the shape of the tree
            // matters for StrongType.
            var analysis = AstHelper.Parse(Model, dax, ExpressionType.Object, null, null, true, DaxLocale.US, null, null);
            return StrongType(analysis.SemanticTree);
        }

        /// <summary>
        /// An expression counts as strongly typed only if every path returns BLANK(),
        /// SELECTEDMEASURE(), or CALCULATE with SELECTEDMEASURE() as its first argument. For
        /// example, IF(c, SELECTEDMEASURE(), BLANK()) is strong, while IF(c, SELECTEDMEASURE(), 0)
        /// is not, because 0 is a literal.
        /// </summary>
        private bool StrongType(DaxBaseNode node)
        {
            if (node is FunctionNode f)
            {
                if (f.Function == DaxFunction.BLANK)
                {
                    return true;
                }

                if (f.Function == DaxFunction.SELECTEDMEASURE)
                {
                    return true;
                }

                if (f.Function == DaxFunction.CALCULATE)
                {
                    if (f.Args.Length > 0)
                    {
                        if (f.Args[0] is FunctionNode fn)
                        {
                            if (fn.Function == DaxFunction.SELECTEDMEASURE)
                            {
                                return true;
                            }
                        }
                    }
                }

                if (f.Function == DaxFunction.IF)
                {
                    // Argument 0 of IF is the condition, so only the branches are checked; with
                    // two arguments the omitted else branch yields blank.
                    if (f.Args.Length == 3)
                    {
                        return StrongType(f.Args[1]) && StrongType(f.Args[2]);
                    }
                    else if (f.Args.Length == 2)
                    {
                        return StrongType(f.Args[1]);
                    }
                }
            }
            else if (node is VariableRefNode v)
            {
                // A variable reference is resolved through its declared expression, so VAR x =
                // SELECTEDMEASURE() RETURN x is strong.
                if (v.Variable?.Expression != null)
                {
                    return StrongType(v.Variable.Expression);
                }
            }
            else if (node is VariableDeclarationBlockNode vdb)
            {
                return StrongType(vdb.ReturnExpression);
            }

            // Anything else, including an IF with an unexpected argument count, is treated as
            // decaying.
            return false;
        }

        /// <summary>
        /// Normally these statistics are created automtically when a reanalysis
        /// is done. However, if these are invalidated due to object changes,
        /// the cache must be updated.
        /// </summary>
        public void AggregateReferenceStatistics()
        {
            semanticAnalyses.AggregateReferenceStatistics();
        }

        /// <summary>
        /// Gets the reference sites to each object (column, calculation, relationship, UDF, etc.).
        /// </summary>
        /// <value>The reference sites.</value>
        public IReadOnlyDictionary<object, ReferenceStatistics> ReferenceStats => semanticAnalyses.ReferenceStats;

        /// <summary>
        /// Gets the semantic analyses.
        /// </summary>
        /// <value>The semantic analyses.</value>
        public IReadOnlyDictionary<ReferencingObject, SemanticAnalysis> SemanticAnalyses => semanticAnalyses;

        /// <summary>
        /// Gets the semantic analysis for the specified referencing object from this instance.
        /// </summary>
        /// <param name="obj">The object and DAX property to analyze.</param>
        /// <returns>The semantic analysis.</returns>
        public SemanticAnalysis GetSemanticAnalysis(ReferencingObject obj)
        {
            if (SemanticAnalyses.TryGetValue(obj, out SemanticAnalysis analysis))
            {
                return analysis;
            }

            return null;
        }
    }
}
