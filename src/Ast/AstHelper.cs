/*
 * Parses DAX text into semantic trees and checks each tree against a tabular model. Each entry
 * point parses through DaxParserHelper and routes syntax errors to an ISemanticErrorHandler. It
 * then runs a DaxVisitor, configured by DaxVisitorSettings, whose root node carries the evaluation
 * result. Public Parse and Build methods report through a handler or a message list. The internal
 * Analyze methods follow AnalyzerSettings flags and may push inferred data types or column sets
 * back into TOM objects through change events that must end up handled. Smaller helpers rewrite
 * DAX text by node ranges, tokenize text and locate nodes at a character position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Antlr4.Runtime;
using Antlr4.Runtime.Tree;
using Dax.Analyzer.Internal;
using Dax.Analyzer.Parser;
using Dax.Analyzer.Syntax;
using Dax.Analyzer.Util;
using Microsoft.AnalysisServices.Tabular;

namespace Dax.Analyzer.Ast
{
	/// <summary>
	/// Stateless static entry points; every call builds its own parser, error handler and visitor,
	/// so calls share no state.
	/// </summary>
	public static class AstHelper
	{
		/// <summary>
		/// Name of a model annotation; when the model carries it with value "1",
		/// ValidateCalculatedTableResult skips the Variant data type check on calculated table
		/// columns.
		/// </summary>
		internal const string IgnoreCTVariantColumns = "__IgnoreCTVariantColumns";

		/// <summary>
		/// Rewrites dax by replacing the character range FromChar..ToChar (both inclusive) of each
		/// node for which modification returns a non-null string; nodes that return null stay as
		/// they are. Ranges refer to the original text, so later edits are shifted to follow
		/// earlier ones.
		/// </summary>
		public static string GetModifiedDax(string dax, DaxBaseNode root, Func<DaxBaseNode, string> modification)
		{
			// get all modifications
			var modifications = DaxNodeHelper.Bfs(root)
				.Select(n => (from: n.FromChar, to: n.ToChar, modification: modification(n)))
				.Where(m => m.modification != null).ToList();

			// The list is mutated in place while iterating, so each entry's range is already
			// shifted by every earlier edit when its turn comes.
			for (var i = 0; i < modifications.Count; i++)
			{
				// Range slicing keeps everything before from, inserts the replacement, and resumes
				// after to; to is inclusive, hence the +1.
				var current = modifications[i];
				// upsert
				dax = dax[..current.from] + current.modification + dax[(current.to+1)..];

				// offset all next modifications with the added length
				for (var j = i; j < modifications.Count; j++)
				{
					// Only edits starting after the end of the replaced range are shifted; edits
					// starting at or inside it keep their positions.
					if (modifications[j].from <= current.to) continue;

					// Net growth of the text. Example: replacing range 4..4 (one char) with "T[x]"
					// gives 4 - 1 = 3, so a later edit at 7..9 moves to 10..12. A shorter
					// replacement gives a negative offset.
					var lengthOffset = current.modification.Length - (current.to - current.from+1);
					modifications[j] = (modifications[j].from + lengthOffset, modifications[j].to + lengthOffset, modifications[j].modification);
				}
			}
			return dax;
		}

		/// <summary>
		/// Replaces every physical column reference written without a table name with whatever
		/// getColumnReference returns for its column, leaving all other text as is.
		/// </summary>
		public static string FixUnqualifiedColumns(string dax, DaxBaseNode root, Func<DaxColumn, string> getColumnReference)
		{
			return GetModifiedDax(dax, root, n =>
			{
				// Returning null tells GetModifiedDax to leave the node untouched; measure or
				// variable references and qualified columns are not rewritten.
				if (n is not ColumnRefNode { IsPhysical: true, IsQualified: false } columnRefNode) return null;

				return getColumnReference(columnRefNode.Column);
			});
		}

		/// <summary>
		/// Lexes dax into tokens without parsing. Null is treated as empty and yields an empty
		/// list. Lexer errors are silenced, so malformed text still produces tokens instead of
		/// reports.
		/// </summary>
		public static List<IToken> Tokenize(string dax, DaxLocale locale = DaxLocale.US, bool includeHidden = true)
		{
			// Null input becomes empty so the length-based capacity below and the char stream both
			// work.
			dax ??= string.Empty;
			var lexer = new DaxLexer(new DaxCharStream(dax), locale);
			// Removing listeners stops ANTLR from printing lexer errors to the console.
			lexer.RemoveErrorListeners();
			// Capacity is only a starting size hint, capped at 32 or 16. Example: 90 chars with
			// hidden tokens gives min(30, 32) = 30; 300 chars gives 32.
			var tokens = new List<IToken>(
				includeHidden ? Math.Min(dax.Length / 3, 32) : Math.Min(dax.Length / 4, 16));
			// The two branches differ only in which tokens are kept; both renumber kept tokens and
			// shift lines.
			if (includeHidden)
			{
				var token = lexer.NextToken();
				var i = 0;
				while (token.Type != TokenConstants.EOF)
				{
					// ANTLR's own token class is writable, which lets the index and line be
					// overwritten in place.
					var writableToken = (IWritableToken)token;
					// TokenIndex is the token's position in the returned list, not in the lexer's
					// stream.
					writableToken.TokenIndex = i;
					// ANTLR lines start at 1; callers get zero-based lines.
					writableToken.Line = token.Line - 1;
					tokens.Add(token);
					i++;
					token = lexer.NextToken();
				}
			}
			else
			{
				var token = lexer.NextToken();

				var i = 0;
				while (token.Type != TokenConstants.EOF)
				{
					// Only default-channel tokens are kept, so whitespace and comments on hidden
					// channels are dropped, and i counts kept tokens only, keeping indices
					// contiguous.
					if (token.Channel == Lexer.DefaultTokenChannel)
					{
						var writableToken = (IWritableToken)token;
						writableToken.TokenIndex = i;
						writableToken.Line = token.Line - 1;
						tokens.Add(token);
						i++;
					}
					token = lexer.NextToken();
				}
			}
			return tokens;
		}

		/// <summary>
		/// Parses with a resolver that accepts every calculated table and column change it raises,
		/// applying inferred column types and column sets straight to the model.
		/// </summary>
		public static SemanticAnalysis ParseAuto(Model model, string dax, ExpressionType parseMode, Table homeTable = null,
			CalculatedColumn calculatedColumn = null, DaxLocale locale = DaxLocale.US, SemanticEngineFeatures engineFeatures = null)
		{
			// All three source arguments are null; only the engine features are passed.
			var resolver = new AutoDependencyResolver(null, null, null, engineFeatures);
			resolver.CalculatedTableChange += AutoResolver_CalculatedTableChange;
			resolver.CalculatedColumnChange += AutoResolver_CalculatedColumnChange;
			return Parse(model, dax, parseMode, resolver, homeTable, calculatedColumn, false, locale, engineFeatures);
		}

		/// <summary>
		/// Applies the data type change at once, so no caller confirmation is needed.
		/// </summary>
		static void AutoResolver_CalculatedColumnChange(object sender, CalculatedColumnChangeEventArgs e)
		{
			e.Apply();
		}

		/// <summary>
		/// Applies column creations, deletions and updates at once, as with calculated columns
		/// above.
		/// </summary>
		static void AutoResolver_CalculatedTableChange(object sender, CalculatedTableChangeEventArgs e)
		{
			e.Apply();
		}

		/// <summary>
		/// Parses against the model through the shared TOM-only resolver; no change events are
		/// wired here.
		/// </summary>
		public static SemanticAnalysis Parse(Model model, string dax, ExpressionType parseMode, Table homeTable = null,
			CalculatedColumn calculatedColumn = null, bool measureReferenceInContext = false, DaxLocale locale = DaxLocale.US,
			SemanticEngineFeatures engineFeatures = null, ISemanticErrorHandler errorHandler = null)
		{
			return Parse(model, dax, parseMode, TomOnlyDependencyResolver.Instance, homeTable, calculatedColumn, measureReferenceInContext, locale, engineFeatures, errorHandler);
		}

		/// <summary>
		/// Wraps the measure in a DDL "MEASURE 'Table'[Name] = expr" script so it parses as a
		/// definition. Example: table O'Neil becomes 'O''Neil' and a name a]b becomes [a]]b],
		/// escaping the quote characters. Measures are expanded and the given columns form the
		/// initial filter context.
		/// </summary>
		internal static SemanticAnalysis ParseMeasureDebug(Model model, Measure measure, IEnumerable<Column> filteredColumns, SemanticEngineFeatures engineFeatures)
		{
			var script = $"MEASURE '{measure.Table.Name.Replace("'", "''")}'[{measure.Name.Replace("]", "]]")}] = {measure.Expression}";
			var debugSource = new DaxSource(DaxSourceKind.Script, script, measure, DaxProperty.MeasureExpression);
			// debugSource is passed so the concrete syntax tree records where its text came from.
			return ParseCore(model, debugSource.Text, ExpressionType.DDL, TomOnlyDependencyResolver.Instance, null, DebugContext(filteredColumns),
				false, DaxLocale.US, engineFeatures, null, true, null, debugSource);
		}

		/// <summary>
		/// Same as ParseMeasureDebug but for a query already wrapped in a DaxSource, parsed in
		/// Query mode with measures expanded.
		/// </summary>
		internal static SemanticAnalysis ParseQueryDebug(Model model, DaxSource query, IEnumerable<Column> filteredColumns, SemanticEngineFeatures engineFeatures)
		{
			return ParseCore(model, query.Text, ExpressionType.Query, TomOnlyDependencyResolver.Instance, null, DebugContext(filteredColumns),
				false, DaxLocale.US, engineFeatures, null, true, null, query);
		}

		/// <summary>
		/// Builds a filter context where each given column is filtered by an empty list of filter
		/// nodes, or returns null when no columns are given.
		/// </summary>
		static EvaluationContext DebugContext(IEnumerable<Column> filteredColumns)
		{
			// filteredColumns is enumerated here and again below; a column appearing twice makes
			// ToDictionary throw.
			if (filteredColumns == null || !filteredColumns.Any()) return null;
			var filterContext = new FilterContext(
				null,
				filteredColumns.ToDictionary(c => c, _ => Empty<DaxBaseNode>.List),
				null, null, null, null, null, null, false, false, false);
			return new EvaluationContext(filterContext);
		}

		public static SemanticAnalysis Parse(Model model, string dax, ExpressionType parseMode,
			IDependencyResolver dependencyResolver,
			Table homeTable,
			EvaluationContext initialEvaluationContext,
			bool measureReferenceInContext = false, DaxLocale locale = DaxLocale.US,
			SemanticEngineFeatures engineFeatures = null, ISemanticErrorHandler errorHandler = null,
			bool expandMeasures = false, IEnumerable<VariableScope> outerVariableScopes = null)
		{
			return ParseCore(model, dax, parseMode, dependencyResolver, homeTable, initialEvaluationContext, measureReferenceInContext,
				locale, engineFeatures, errorHandler, expandMeasures, outerVariableScopes, null);
		}

		/// <summary>
		/// Shared body for the Parse and debug entry points. It picks the grammar rule from
		/// parseMode, converts syntax errors, attaches the source and visits the tree. An unhandled
		/// mode yields an UnknownNode.
		/// </summary>
		static SemanticAnalysis ParseCore(Model model, string dax, ExpressionType parseMode,
			IDependencyResolver dependencyResolver,
			Table homeTable,
			EvaluationContext initialEvaluationContext,
			bool measureReferenceInContext, DaxLocale locale,
			SemanticEngineFeatures engineFeatures, ISemanticErrorHandler errorHandler,
			bool expandMeasures, IEnumerable<VariableScope> outerVariableScopes,
			DaxSource source)
		{
			// Filled by the parser while the grammar rule below runs, so it is read only after cst
			// is built.
			var errors = new List<SyntaxError>();
			var parser = DaxParserHelper.CreateParser(dax, errors, locale);
			var ret = SemanticAnalysis.Blank(model);

			// Without a supplied handler, errors land in the returned analysis's Messages.
			errorHandler ??= new DefaultErrorHandler(ret.Messages);
			Antlr4.Runtime.ParserRuleContext cst = null;

			if (parseMode == ExpressionType.Object)
			{
				// Object mode parses the object rule but visits only its inner expression.
				cst = parser.objectExpr().expr();
			}
			else if (parseMode == ExpressionType.Query)
			{
				cst = parser.queryExpr();
			}
			else if (parseMode == ExpressionType.DDL)
			{
				cst = parser.ddlExpr();
			}
			else if (parseMode == ExpressionType.UDF)
			{
				cst = parser.udfObjectExpr();
			}

			// Syntax errors are turned into semantic messages before visiting, so they precede any
			// semantic errors.
			SemanticErrorHelper.ConvertParseErrors(errorHandler, errors, parser.TokenStream as BufferedTokenStream);

			// cst stays null for any parseMode not listed above, so the source is attached only
			// when a tree exists.
			if (source != null && cst != null)
				cst.SetSource(source);

			var settings = new Visitor.DaxVisitorSettings
			{
				ExpandMeasures = expandMeasures,
				ErrorHandler = errorHandler,
				DependencyResolver = dependencyResolver,
				ExpressionType = parseMode,
				MeasureSelectionObject = measureReferenceInContext,
			};
			// Applied after the object initializer, so engine features are set on top of these
			// values.
			settings.ApplyEngineFeatures(engineFeatures);

			if (cst != null)
			{
				var visitor = new Visitor.DaxVisitor(initialEvaluationContext, settings)
				{
					Model = model,
					HomeTable = new VirtualTable(homeTable),
					DisallowVisualCalculation = parseMode == ExpressionType.Object
				};

				// Outer scopes are pushed before visiting, in the order given, so variables
				// declared outside this text resolve.
				if (outerVariableScopes != null)
				{
					foreach (var scope in outerVariableScopes)
						visitor.VariableScopes.Push(scope);
				}

				ret.SemanticTree = visitor.Visit(cst);
			}
			else
			{
				// An unknown mode produces a placeholder spanning the whole text: "abc" gives
				// 0..2, and empty text gives 0..-1.
				ret.SemanticTree = new UnknownNode(null, 0, (dax?.Length ?? 0) - 1);
			}

			// The analysis result mirrors the root node's result; nothing is stripped here, unlike
			// AnalyzeDax.
			ret.EvaluationResult = ret.SemanticTree.Result;
			return ret;
		}

		public static SemanticAnalysis Parse(Model model, string dax, ExpressionType parseMode,
			IDependencyResolver dependencyResolver,
			Table homeTable = null,
			CalculatedColumn calculatedColumn = null,
			bool measureReferenceInContext = false, DaxLocale locale = DaxLocale.US,
			SemanticEngineFeatures engineFeatures = null, ISemanticErrorHandler errorHandler = null)
		{
			// A calculated column supplies its row context as the initial evaluation context;
			// without one, no context is set.
			return Parse(model, dax, parseMode, dependencyResolver, homeTable, calculatedColumn != null ? CreateContextFor.CalculatedColumn(calculatedColumn) : null,
				measureReferenceInContext, locale, engineFeatures, errorHandler);
		}

		/// <summary>
		/// Returns the deepest node whose range contains pos, following the first matching child at
		/// each level; if no child matches, root itself.
		/// </summary>
		public static DaxBaseNode GetNodeAtPos(DaxBaseNode root, int pos)
		{
			if (root.Children.Any())
			{
				foreach (var child in root.Children)
				{
					// pos - 1 lets a caret just past a node's end still select it. Example: a
					// child at 5..9 matches pos 10, since 9 >= 9.
					if (child != null && child.FromChar <= pos && child.ToChar >= pos - 1)
					{
						// Children spanning 0..0 are not descended into, keeping the search from
						// looping on placeholder nodes.
						if (child.FromChar != 0 || child.ToChar != 0) // attempt to prevent circleref
							return GetNodeAtPos(child, pos);
					}
				}
			}
			return root;
		}

		/// <summary>
		/// Finds the child nearest pos among non-null children sorted by start. Backward mode
		/// returns the last child before the first one starting after pos; forward mode returns the
		/// first child ending at or after pos. Null when there are no children.
		/// </summary>
		public static DaxBaseNode GetNearestChild(DaxBaseNode root, int pos, bool forward = false)
		{
			if (!root.Children.Any()) return null;
			DaxBaseNode nearest = null;
			foreach (var child in root.Children.Where(c => c != null).OrderBy(c => c.FromChar))
			{
				// Example with children 0..3, 5..8, 10..12 and pos 6: backward mode stops at
				// 10..12 (10 >= 7) and returns 5..8. If the first child already starts after pos,
				// that child is returned.
				if (child.FromChar >= pos + 1 && !forward)
					return nearest ?? child;
				// With the same children and pos 6, forward mode skips 0..3 (3 < 6) and returns
				// 5..8 (8 >= 6).
				if (child.ToChar >= pos && forward)
					return child ?? nearest;
				nearest = child;
			}
			// Reached when no child triggers a return; this is the last child by start position.
			return nearest;
		}

		/// <summary>
		/// Builds a calculated table with measures expanded and validates it. Errors go only to the
		/// caller's handler, since the result carries no message list. No dependency resolver is
		/// set in the initializer.
		/// </summary>
		public static SemanticAnalysis BuildCalculatedTableExtended(Model model, string dax, ISemanticErrorHandler errorHandler, DaxLocale locale = DaxLocale.US, SemanticEngineFeatures engineFeatures = null)
		{
			var settings = new Visitor.DaxVisitorSettings
			{
				ErrorHandler = errorHandler,
				ExpandMeasures = true,
			};
			settings.ApplyEngineFeatures(engineFeatures);
			var cst = DaxParserHelper.ParseExpression(dax, locale);
			SemanticErrorHelper.ConvertParseErrors(errorHandler, cst.Errors, cst.Tokens);
			var visitor = new Visitor.DaxVisitor(null, settings) {Model = model, DisallowVisualCalculation = true};
			var result = visitor.Visit(cst.Cst);
			// Validation runs on the visited tree even when parsing reported errors.
			ValidateCalculatedTableResult(result, cst.Cst, visitor);
			return new SemanticAnalysis(model, result, visitor.References);
		}

		/// <summary>
		/// Analyzes a measure in its home table as a measure selection, then requires a scalar
		/// result.
		/// </summary>
		internal static SemanticAnalysis AnalyzeMeasure(this Measure measure, IDependencyResolver dependencyResolver, AnalyzerSettings settings, EvaluationContext initialContext)
		{
			var dax = measure.Expression;
			return ScalarCheck(
				AnalyzeDax(measure.Model, dax, dependencyResolver, settings, true, measure.Table, initialContext),
				dax, settings);
		}

		/// <summary>
		/// Analyzes the dynamic format string expression, which is null when no definition exists.
		/// It must be scalar and, when the text is not empty, of type String.
		/// </summary>
		internal static SemanticAnalysis AnalyzeMeasureFormatString(this Measure measure, IDependencyResolver dependencyResolver, AnalyzerSettings settings, EvaluationContext initialContext)
		{
			var dax = measure.FormatStringDefinition?.Expression;
			var ret = AnalyzeDax(measure.Model, dax, dependencyResolver, settings, true, measure.Table, initialContext);
			// The returned value is discarded because ScalarCheck mutates and returns the same
			// analysis.
			ScalarCheck(ret, dax, settings);
			// StringCheck is skipped for empty text, so a missing format expression does not get
			// the not-a-string error.
			if (!string.IsNullOrEmpty(dax))
				StringCheck(ret, dax, settings);
			return ret;
		}

		internal static SemanticAnalysis AnalyzeKpiExpression(this KPI kpi, KpiProperty kpiProperty, IDependencyResolver dependencyResolver, AnalyzerSettings settings, EvaluationContext initialContext)
		{
			var dax = kpiProperty.GetDax(kpi);
			return ScalarCheck(
				AnalyzeDax(kpi.Model, dax, dependencyResolver, settings, true, kpi.Measure.Table, initialContext),
				dax, settings);
		}

		/// <summary>
		/// Analyzes a calculated column in its own row context and requires a scalar, non-Variant
		/// result. It may change the column's inferred data type through calculatedColumnChange. It
		/// then checks the column against UserContextColumnRules.
		/// </summary>
		internal static SemanticAnalysis AnalyzeCalculatedColumn(this CalculatedColumn column, IDependencyResolver dependencyResolver, AnalyzerSettings settings,
			EventHandler<CalculatedColumnChangeEventArgs> calculatedColumnChange)
		{
			var dax = column.Expression;
			var ret = AnalyzeDax(column.Model, dax, dependencyResolver, settings, false, column.Table, CreateContextFor.CalculatedColumn(column));
			ret = ScalarCheck(ret, dax, settings);
			// With KeepMessages the Variant type becomes an error message spanning the whole text;
			// otherwise only HasError is set.
			if (!ret.HasError && ret.EvaluationResult.IsScalar && ret.EvaluationResult.DataType == DataType.Variant)
			{
				if (settings.KeepMessages)
				{
					ret.Messages.Add(new DocumentMessage()
					{
						Message = SemanticErrors.CalculatedColumnVariantDataType,
						FromChar = 0,
						ToChar = dax.Length - 1,
						Type = MessageType.Error
					});
				}
				else
				{
					ret.HasError = true;
				}
			}

			// An update is raised only for an inferred column type when the new type differs and
			// is known. Example: an inferred Int64 column whose expression now yields Double
			// triggers an update to Double.
			if (!ret.HasError && column.IsDataTypeInferred && ret.EvaluationResult.IsScalar && ret.EvaluationResult.DataType != column.DataType
					&& ret.EvaluationResult.DataType != DataType.Unknown)
			{
				var args = new CalculatedColumnChangeEventArgs()
				{
					CalculatedColumn = column,
					UpdatedDataType = ret.EvaluationResult.DataType,
				};
				if (calculatedColumnChange == null)
				{
					// Without a subscriber the change is applied directly, so the column always
					// ends up with a chance of being updated.
					args.Apply(); //  performs the update if no handler is attached
				}
				else
				{
					calculatedColumnChange(dependencyResolver, args);
				}

				// A handler that neither applies nor marks the change handled leaves TOM out of
				// sync, so this throws.
				if (!args.Handled) throw new TomChangesUnhandledException(column);
			}

			var rulesError = UserContextColumnRules.GetExpressionContextError(column);
			if (rulesError != null)
			{
				if (settings.KeepMessages)
				{
					ret.Messages.Add(new DocumentMessage()
					{
						Message = rulesError,
						FromChar = 0,
						ToChar = Math.Max(0, (dax?.Length ?? 0) - 1),
						Type = MessageType.Error
					});
				}
				else
				{
					ret.HasError = true;
				}
			}

			return ret;
		}

		/// <summary>
		/// Analyzes a calculated table and reconciles its TOM columns with the columns the
		/// expression produces. Columns are matched by source column reference, ignoring case.
		/// Missing ones are created, vanished ones deleted, and inferred types or names updated
		/// through calculatedTableChange.
		/// </summary>
		internal static SemanticAnalysis AnalyzeCalculatedTable(this CalculatedPartitionSource partitionSource, IDependencyResolver dependencyResolver, AnalyzerSettings settings,
			EventHandler<CalculatedTableChangeEventArgs> calculatedTableChange)
		{
			var table = partitionSource.Partition.Table;
			var dax = partitionSource.Expression;
			// Analyzed without home table or initial context, then checked for being a non-empty,
			// table-valued result with unique, non-Variant columns.
			var ret = CalculatedTableCheck(
				AnalyzeDax(partitionSource.Partition.Model, dax, dependencyResolver, settings, false),
				dax, settings.KeepMessages);

			// Check for updates required on columns
			// Gather columns in partition source that are not in daxColumns (by source column name), need to be created
			// Gather columns not in partition source that are in daxColumns (by source column name), need to be deleted
			// Gather columns in daxColumns that:
			// * dataType is not equal (if inferred), need to be updated
			// * name is not equal (if inferred), need to be updated

			var definedColumns = table.Columns.OfType<CalculatedTableColumn>().ToDictionary(ctc => ctc.SourceColumn, ctc => ctc, StringComparer.OrdinalIgnoreCase);
			// Two result columns whose source references differ only in case make ToDictionary
			// throw, as do such TOM columns in definedColumns above.
			var daxColumns = ret.EvaluationResult.Columns.ToDictionary(col => col.GetSourceColumnRef(), col => col, StringComparer.OrdinalIgnoreCase);

			// TOM columns with no matching expression column are removed.
			var toDelete = definedColumns.Where(kvp => !daxColumns.ContainsKey(kvp.Key)).Select(kvp => kvp.Value).ToList();
			// New columns take their name and type from the expression and are marked inferred, so
			// later analyses keep them in sync.
			var toCreate = daxColumns.Where(kvp => !definedColumns.ContainsKey(kvp.Key))
				.Select(kvp => new CalculatedTableColumn()
				{
					Name = kvp.Value.GetInferredName(),
					DataType = kvp.Value.DataType,
					SourceColumn = kvp.Key,
					IsDataTypeInferred = true,
					IsNameInferred = true,
				}).ToList();
			// Each tuple holds the column, its new data type, its new name and the source
			// reference; fields that need no change carry the current value.
			var toUpdate = new List<Tuple<CalculatedTableColumn, DataType, string, string>>();
			foreach (var kvp in definedColumns)
			{
				var col = kvp.Value;
				if (daxColumns.TryGetValue(kvp.Key, out var daxCol))
				{
					// A type is replaced when it is inferred or still Unknown. A name is replaced
					// only when it is inferred, so user-set names survive.
					var needsDataTypeUpdate = (col.IsDataTypeInferred || col.DataType == DataType.Unknown) && col.DataType != daxCol.DataType;
					var needsNameUpdate = col.IsNameInferred && daxCol.Name != col.Name;
					if (needsDataTypeUpdate || needsNameUpdate)
					{
						// Example: an inferred Int64 column whose user-set name stays, with the
						// expression now yielding Double, gives (column, Double, column.Name,
						// reference).
						toUpdate.Add(Tuple.Create(col, (needsDataTypeUpdate ? daxCol.DataType : col.DataType), needsNameUpdate ? daxCol.GetInferredName() : col.Name, daxCol.GetSourceColumnRef()));
					}
				}
			}

			// Call back with changes
			if (ret.EvaluationResult is { IsScalarOrUnknown: false } && (toDelete.Count > 0 || toCreate.Count > 0 || toUpdate.Count > 0))
			{
				var args = new CalculatedTableChangeEventArgs()
				{
					CalculatedTable = table,
					ToBeCreated = toCreate,
					ToBeDeleted = toDelete,
					ToBeUpdated = toUpdate,
				};
				if (calculatedTableChange == null)
				{
					args.Apply();
				}
				else
				{
					calculatedTableChange(dependencyResolver, args);
				}

				// As for calculated columns, an unhandled change throws rather than leaving the
				// table out of sync.
				if (!args.Handled) throw new TomChangesUnhandledException(table);
			}
			return ret;
		}

		/// <summary>
		/// Analyzes a row-level security filter in the role's table context and requires a scalar
		/// result.
		/// </summary>
		internal static SemanticAnalysis AnalyzeRole(this TablePermission tablePermission, IDependencyResolver dependencyResolver, AnalyzerSettings settings)
		{
			var dax = tablePermission.FilterExpression;
			return ScalarCheck(
				AnalyzeDax(tablePermission.Model, dax, dependencyResolver, settings, false, tablePermission.Table,
					CreateContextFor.RLS(tablePermission)),
				dax, settings);
		}

		/// <summary>
		/// Adds an error, or sets HasError, when the result is not a String. An analysis already in
		/// error is returned untouched.
		/// </summary>
		static SemanticAnalysis StringCheck(SemanticAnalysis semanticAnalysis, string dax, AnalyzerSettings settings)
		{
			if (semanticAnalysis.HasError) return semanticAnalysis;
			if (semanticAnalysis.EvaluationResult.DataType != DataType.String)
			{
				if (settings.KeepMessages)
				{
					semanticAnalysis.Messages.Add(new DocumentMessage()
					{
						Message = SemanticErrors.FormatStringExprNotString,
						FromChar = 0,
						ToChar = dax.Length - 1,
						Type = MessageType.Error
					});
				}
				else
				{
					semanticAnalysis.HasError = true;
				}
			}
			return semanticAnalysis;
		}

		/// <summary>
		/// Same pattern for a non-scalar result, reported as MultipleColumns across the whole text.
		/// </summary>
		static SemanticAnalysis ScalarCheck(SemanticAnalysis semanticAnalysis, string dax, AnalyzerSettings settings)
		{
			if (semanticAnalysis.HasError) return semanticAnalysis;
			if (!semanticAnalysis.EvaluationResult.IsScalar)
			{
				if (settings.KeepMessages)
				{
					semanticAnalysis.Messages.Add(new DocumentMessage()
					{
						Message = SemanticErrors.MultipleColumns,
						FromChar = 0,
						ToChar = dax.Length - 1,
						Type = MessageType.Error
					});
				}
				else
				{
					semanticAnalysis.HasError = true;
				}
			}
			return semanticAnalysis;
		}

		/// <summary>
		/// Checks, in order, for empty text, a non-table result, duplicate column names, then
		/// Variant columns. Each failure becomes a message when keepMessages is set and sets
		/// HasError otherwise.
		/// </summary>
		public static SemanticAnalysis CalculatedTableCheck(this SemanticAnalysis semanticAnalysis, string dax, bool keepMessages)
		{
			if (string.IsNullOrWhiteSpace(dax) && !semanticAnalysis.HasError)
			{
				if (keepMessages)
				{
					semanticAnalysis.AddMessage(SemanticErrors.EmptyCalculatedTableExpression);
				}
				else
				{
					semanticAnalysis.HasError = true;
				}
			}
			else if (!semanticAnalysis.EvaluationResult.IsTable)
			{
				if (keepMessages)
				{
					semanticAnalysis.AddMessage(SemanticErrors.NotTableExpression);
				}
				else
				{
					semanticAnalysis.HasError = true;
				}
			}
			else
			{
				//check for duplicate column names
				var duplicateColumnNames = semanticAnalysis.EvaluationResult.Columns.GetDuplicateColumnNames();
				// Only the first duplicate name is named in the message.
				if (duplicateColumnNames.Count > 0)
				{
					if (keepMessages)
					{
						semanticAnalysis.AddMessage(SemanticErrors.CalculatedTableDuplicateColumns, MessageType.Error, duplicateColumnNames[0]);
					}
					else
					{
						semanticAnalysis.HasError = true;
					}
				}

				// check for variant
				if (!semanticAnalysis.HasError)
				{
					// With messages kept, every Variant column is reported. Without them, the
					// first one sets HasError and the loop stops.
					foreach (var column in semanticAnalysis.EvaluationResult.Columns)
					{
						if (column.DataType == DataType.Variant)
						{
							if (keepMessages)
							{
								if (column.ExtensionColumnExpression != null)
								{
									// When the column comes from an extension expression, the
									// message points at that expression's range instead of 0..0.
									semanticAnalysis.AddMessage(SemanticErrors.CalculatedTableVariantDataTypeColumn, column.ExtensionColumnExpression, MessageType.Error, column.Name);
								}
								else
								{
									semanticAnalysis.AddMessage(SemanticErrors.CalculatedTableVariantDataTypeColumn, MessageType.Error, column.Name);
								}
							}
							else
							{
								semanticAnalysis.HasError = true;
								break;
							}
						}
					}
				}
			}
			return semanticAnalysis;
		}

		/// <summary>
		/// Adds a message pinned to 0..0. string.Format runs only when args are given, so a message
		/// with literal braces but no args stays intact.
		/// </summary>
		static void AddMessage(this SemanticAnalysis analysis, string message, MessageType messageType = MessageType.Error, params string[] args)
		{
			analysis.Messages.Add(new DocumentMessage
			{
				Message = args.Length > 0 ? string.Format(message, args) : message,
				FromChar = 0,
				ToChar = 0,
				Type = messageType
			});
		}

		/// <summary>
		/// Same, but the message range is the node's FromChar..ToChar.
		/// </summary>
		static void AddMessage(this SemanticAnalysis analysis, string message, DaxBaseNode node, MessageType messageType = MessageType.Error, params string[] args)
		{
			analysis.Messages.Add(new DocumentMessage
			{
				Message = args.Length > 0 ? string.Format(message, args) : message,
				FromChar = node.FromChar,
				ToChar = node.ToChar,
				Type = messageType
			});
		}

		/// <summary>
		/// With KeepMessages, parse errors become messages through the handler. Otherwise only
		/// non-standard whitespace is reported, and any parse error just sets HasError.
		/// </summary>
		static void ReportParseOutcome<T>(this SemanticAnalysis semanticAnalysis, ParseResult<T> cstOutput, ISemanticErrorHandler errorHandler, AnalyzerSettings settings)
			where T : Antlr4.Runtime.ParserRuleContext
		{
			if (settings.KeepMessages)
			{
				SemanticErrorHelper.ConvertParseErrors(errorHandler, cstOutput.Errors, cstOutput.Tokens);
			}
			else
			{
				SemanticErrorHelper.ReportNonStandardWhitespace(errorHandler, cstOutput.Tokens);
				if (cstOutput.Errors.Count > 0)
				{
					semanticAnalysis.HasError = true;
				}
			}
		}

		/// <summary>
		/// Blank text still goes through the lexer, including hidden tokens, so whitespace problems
		/// in it are reported.
		/// </summary>
		static void ReportBlankExpressionWhitespace(this SemanticAnalysis semanticAnalysis, string dax, ISemanticErrorHandler errorHandler)
		{
			SemanticErrorHelper.ReportNonStandardWhitespace(errorHandler, Tokenize(dax));
			if (errorHandler.HasError) semanticAnalysis.HasError = true;
		}

		/// <summary>
		/// Semantically analyzes the DAX provided in the context of the model supplied.
		/// </summary>
		internal static SemanticAnalysis AnalyzeDax(Model model, string dax, IDependencyResolver dependencyResolver, AnalyzerSettings settings, bool measureSelectionObject = false, Table homeTable = null, EvaluationContext initialContext = null)
		{
			// Starts from an empty analysis; each later step fills in only what settings ask to
			// keep.
			var semanticAnalysis = SemanticAnalysis.Blank(model);

			ISemanticErrorHandler errorHandler;
			if (!settings.KeepMessages)
			{
				// Without KeepMessages, a handler that only tracks whether an error occurred
				// replaces message collection.
				errorHandler = new Visitor.SimpleErrorHandler();
			}
			else
			{
				errorHandler = new DefaultErrorHandler(semanticAnalysis.Messages);
			}
			if (string.IsNullOrWhiteSpace(dax))
			{
				semanticAnalysis.ReportBlankExpressionWhitespace(dax, errorHandler);
				if (settings.KeepSemanticTree)
				{
					// A zero-length placeholder keeps SemanticTree non-null for callers that asked
					// for a tree.
					semanticAnalysis.SemanticTree = new UnknownNode(null, 0, 0);
				}
				return semanticAnalysis;
			}
			// Parsed with the default locale; AnalyzerSettings carries no locale here.
			var cstOutput = DaxParserHelper.ParseExpression(dax);

			semanticAnalysis.ReportParseOutcome(cstOutput, errorHandler, settings);

			// Without KeepSemanticTree, a syntax error stops analysis before visiting; with it,
			// the tree is still built from the broken parse.
			if (cstOutput.Errors.Count > 0 && !settings.KeepSemanticTree)
			{
				// Abort if not asked nicely to ignore errors for calc table difference analysis.
				// The (potentially broken) visual tree is needed to be kept
				return semanticAnalysis;
			}

			// Copies the AnalyzerSettings switches into the visitor; ExpressionType is left at its
			// default.
			var visitorSettings = new Visitor.DaxVisitorSettings
			{
				DependencyResolver = dependencyResolver,
				ErrorHandler = errorHandler,
				ExpandMeasures = settings.ExpandMeasures,
				AsVersion = settings.AsVersion,
				AllowCalculateShortcutMeasuresAndAggFunctions = settings.AllowCalculateShortcutMeasuresAndAggFunctions,
				AllowMultipleColumnPredicates = settings.AllowMultipleColumnPredicates,
				AllowDirectionalCrossFilter = settings.AllowDirectionalCrossFilter,
				AllowDateLiterals = settings.AllowDateLiterals,
				AllowCalendarRefs = settings.AllowCalendarRefs,
				AllowUDFs = settings.AllowUDFs,
				AllowTableNamedVariables = settings.AllowTableNamedVariables,
				MeasureSelectionObject = measureSelectionObject,
				SkipCTCircularDependencyDetection = settings.SkipCTCircularDependencyDetection,
				ErrorSettings = settings.ErrorSettings
			};
			var visitor = new Visitor.DaxVisitor(initialContext, visitorSettings)
			{
				Model = model,
				HomeTable = new VirtualTable(homeTable)
			};

			var result = visitor.Visit(cstOutput.Cst);

			if (settings.KeepReferences)
			{
				semanticAnalysis.References = visitor.References;
			}

			if (settings.KeepSemanticTree)
			{
				semanticAnalysis.SemanticTree = result;
			}

			// Errors reported by the visitor through the handler end up in HasError.
			if (errorHandler.HasError) semanticAnalysis.HasError = true;
			// Unknown parts are stripped only from an error-free result; after an error the raw
			// result is kept as is.
			semanticAnalysis.EvaluationResult = semanticAnalysis.HasError ? result.Result : result.Result?.WithUnknownsRemoved();

			return semanticAnalysis;
		}

		/// <summary>
		/// Semantically analyzes a DAX query, either for illegal syntax or for its output column data types
		/// </summary>
		internal static SemanticAnalysis AnalyzeQuery(Model model, string daxQuery, IDependencyResolver dependencyResolver, AnalyzerSettings settings)
		{
			var semanticAnalysis = SemanticAnalysis.Blank(model);
			ISemanticErrorHandler errorHandler;
			if (!settings.KeepMessages)
			{
				errorHandler = new Visitor.SimpleErrorHandler();
			}
			else
			{
				errorHandler = new DefaultErrorHandler(semanticAnalysis.Messages);
			}
			if (string.IsNullOrWhiteSpace(daxQuery))
			{
				semanticAnalysis.ReportBlankExpressionWhitespace(daxQuery, errorHandler);
				if (settings.KeepSemanticTree) semanticAnalysis.SemanticTree = new UnknownNode(null, 0, 0);
				return semanticAnalysis;
			}
			// Uses the query grammar rather than the expression grammar.
			var cstOutput = DaxParserHelper.ParseQuery(daxQuery);

			semanticAnalysis.ReportParseOutcome(cstOutput, errorHandler, settings);

			if (cstOutput.Errors.Count > 0 && !settings.KeepSemanticTree)
			{
				// Abort if not asked nicely to ignore errors for calc table difference analysis.
				// The (potentially broken) visual tree is needed to be kept
				return semanticAnalysis;
			}

			var visitorSettings = new Visitor.DaxVisitorSettings
			{
				DependencyResolver = dependencyResolver,
				ErrorHandler = errorHandler,
				ExpandMeasures = settings.ExpandMeasures,
				AsVersion = settings.AsVersion,
				AllowCalculateShortcutMeasuresAndAggFunctions = settings.AllowCalculateShortcutMeasuresAndAggFunctions,
				AllowMultipleColumnPredicates = settings.AllowMultipleColumnPredicates,
				AllowDirectionalCrossFilter = settings.AllowDirectionalCrossFilter,
				AllowDateLiterals = settings.AllowDateLiterals,
				AllowCalendarRefs = settings.AllowCalendarRefs,
				AllowUDFs = settings.AllowUDFs,
				AllowTableNamedVariables = settings.AllowTableNamedVariables,
				MeasureSelectionObject = false,
				ExpressionType = ExpressionType.Query,
				ErrorSettings = settings.ErrorSettings
			};

			var visitor = new Visitor.DaxVisitor(null, visitorSettings)
			{
				Model = model
			};
			var result = visitor.Visit(cstOutput.Cst);

			if (settings.KeepReferences)
			{
				semanticAnalysis.References = visitor.References;
			}

			if (settings.KeepSemanticTree)
			{
				semanticAnalysis.SemanticTree = result;
			}

			if (errorHandler.HasError) semanticAnalysis.HasError = true;
			semanticAnalysis.EvaluationResult = result.Result;

			return semanticAnalysis;
		}

		/// <summary>
		/// Semantically analyzes a DAX UDF definition, either for illegal syntax or for its output column data types.
		/// Also extracts metadata from the UDF definition, such as parameter names and types.
		/// </summary>
		internal static (SemanticAnalysis dax, FunctionMetadata udfMetadata) AnalyzeUdf(Model model, string udfName, string udfDax, IDependencyResolver dependencyResolver, AnalyzerSettings settings)
		{
			var semanticAnalysis = SemanticAnalysis.Blank(model);
			ISemanticErrorHandler errorHandler;
			if (!settings.KeepMessages)
			{
				errorHandler = new Visitor.SimpleErrorHandler();
			}
			else
			{
				errorHandler = new DefaultErrorHandler(semanticAnalysis.Messages);
			}

			if (string.IsNullOrWhiteSpace(udfDax))
			{
				// A blank body gets a warning naming the function, in addition to the whitespace
				// check.
				errorHandler.Warning(Warnings.UDFEmptyBody, 0, 0, udfName);
				semanticAnalysis.ReportBlankExpressionWhitespace(udfDax, errorHandler);
				if (settings.KeepSemanticTree) semanticAnalysis.SemanticTree = new UnknownNode(null, 0, 0);
				return (semanticAnalysis, null);
			}

			var cstOutput = DaxParserHelper.ParseUdf(udfDax);

			semanticAnalysis.ReportParseOutcome(cstOutput, errorHandler, settings);

			if (cstOutput.Errors.Count > 0 && !settings.KeepSemanticTree)
			{
				// Abort if not asked nicely to ignore errors for calc table difference analysis.
				// The (potentially broken) visual tree is needed to be kept
				return (semanticAnalysis, null);
			}

			var visitorSettings = new Visitor.DaxVisitorSettings
			{
				DependencyResolver = dependencyResolver,
				ErrorHandler = errorHandler,
				ExpandMeasures = settings.ExpandMeasures,
				AsVersion = settings.AsVersion,
				AllowCalculateShortcutMeasuresAndAggFunctions = settings.AllowCalculateShortcutMeasuresAndAggFunctions,
				AllowMultipleColumnPredicates = settings.AllowMultipleColumnPredicates,
				AllowDirectionalCrossFilter = settings.AllowDirectionalCrossFilter,
				AllowDateLiterals = settings.AllowDateLiterals,
				AllowCalendarRefs = settings.AllowCalendarRefs,
				AllowUDFs = settings.AllowUDFs,
				AllowTableNamedVariables = settings.AllowTableNamedVariables,
				MeasureSelectionObject = false,
				ExpressionType = ExpressionType.Query,
				ErrorSettings = settings.ErrorSettings
			};

			var visitor = new Visitor.DaxVisitor(null, visitorSettings)
			{
				Model = model
			};
			var result = visitor.Visit(cstOutput.Cst);

			if (settings.KeepReferences)
			{
				semanticAnalysis.References = visitor.References;
			}

			if (settings.KeepSemanticTree)
			{
				semanticAnalysis.SemanticTree = result;
			}

			if (errorHandler.HasError) semanticAnalysis.HasError = true;
			semanticAnalysis.EvaluationResult = result.Result;

			// Metadata is extracted only from an error-free UdfDefinitionNode, using a read-only
			// view of the parsed tokens.
			var udfMetadata = result is UdfDefinitionNode udDef && !result.HasError
				? UdfHelper.GetMetadata(udfName, udDef, cstOutput.Tokens.GetTokens().AsReadOnly())
				: null;

			return (semanticAnalysis, udfMetadata);
		}

		/// <summary>
		/// Semantically analyzes the DAX expression for a calculated table in the context of the model provided.
		/// </summary>
		public static SemanticAnalysis BuildCalculatedTable(Model model, string dax, ISemanticErrorHandler errorHandler = null, DaxLocale locale = DaxLocale.US, SemanticEngineFeatures engineFeatures = null)
		{
			var messages = new List<DocumentMessage>();
			// Messages reach the returned analysis only through this default handler; a
			// caller-supplied handler keeps them itself and the list stays empty.
			errorHandler ??= new DefaultErrorHandler(messages);
			var settings = new Visitor.DaxVisitorSettings
			{
				ErrorHandler = errorHandler
			};
			settings.ApplyEngineFeatures(engineFeatures);
			// Assigned after ApplyEngineFeatures, so this resolver is the one in effect.
			settings.DependencyResolver = new AutoDependencyResolver(null, null, null, engineFeatures);
			var cst = DaxParserHelper.ParseExpression(dax, locale);
			SemanticErrorHelper.ConvertParseErrors(errorHandler, cst.Errors, cst.Tokens);
			var visitor = new Visitor.DaxVisitor(null, settings) {Model = model, DisallowVisualCalculation = true};
			var result = visitor.Visit(cst.Cst);

			ValidateCalculatedTableResult(result, cst.Cst, visitor);

			return new SemanticAnalysis(model, result, visitor.References, messages);
		}

		/// <summary>
		/// Reports a non-table result, the first duplicate column name, and then every Variant
		/// column. The Variant check is skipped when errors already exist or the model annotation
		/// opts out.
		/// </summary>
		static void ValidateCalculatedTableResult(DaxBaseNode root, Antlr4.Runtime.ParserRuleContext cstRoot, Visitor.DaxVisitor visitor)
		{
			// The root is pushed so SemanticError runs with it as the current node, and it is
			// popped at the end to restore the stack.
			visitor.NodeStack.Push(root);
			if (!root.Result.IsTable)
			{
				visitor.SemanticError(SemanticErrors.NotTableExpression, cstRoot);
			}
			else
			{
				//check for duplicate column names
				var duplicateColumnNames = root.Result.Columns.GetDuplicateColumnNames();
				if (duplicateColumnNames.Count > 0)
				{
					visitor.SemanticError(SemanticErrors.CalculatedTableDuplicateColumns, cstRoot, duplicateColumnNames[0]);
				}

				// check for variant
				if (!root.HasError && !visitor.Settings.ErrorHandler.HasError)
				{
					// Validation is skipped only when the annotation exists and its value is
					// exactly "1".
					var validateVariant = !(visitor.Model.Annotations.Find(IgnoreCTVariantColumns) is { } annotation && annotation.Value == "1");
					if (validateVariant)
					{
						foreach (var column in root.Result.Columns)
						{
							if (column.DataType == DataType.Variant)
							{
								visitor.SemanticError(SemanticErrors.CalculatedTableVariantDataTypeColumn, cstRoot, column.Name);
							}
						}
					}
				}
			}
			visitor.NodeStack.Pop();
		}

		/// <summary>
		/// Semantically analyzes the DAX expression for a measure in the context of the model provided.
		/// </summary>
		public static SemanticAnalysis BuildMeasureExtended(Model model, Table homeTable, string dax, ISemanticErrorHandler errorHandler = null, DaxLocale locale = DaxLocale.US, SemanticEngineFeatures engineFeatures = null)
		{
			var messages = new List<DocumentMessage>();
			errorHandler ??= new DefaultErrorHandler(messages);
			var settings = new Visitor.DaxVisitorSettings
			{
				ErrorHandler = errorHandler,
				ExpandMeasures = true,
				MeasureSelectionObject = true
			};
			settings.ApplyEngineFeatures(engineFeatures);
			var cst = DaxParserHelper.ParseExpression(dax, locale);
			SemanticErrorHelper.ConvertParseErrors(errorHandler, cst.Errors, cst.Tokens);
			var visitor = new Visitor.DaxVisitor(null, settings) {Model = model, HomeTable = new VirtualTable(homeTable), DisallowVisualCalculation = true};
			var result = visitor.Visit(cst.Cst);

			// The push around SemanticError gives the error the result node as current node, as in
			// ValidateCalculatedTableResult.
			if (result.IsMultiColumn())
			{
				visitor.NodeStack.Push(result);
				visitor.SemanticError(SemanticErrors.MultipleColumns, cst.Cst);
				visitor.NodeStack.Pop();
			}

			return new SemanticAnalysis(model, result, visitor.References, messages);
		}

		/// <summary>
		/// Semantically analyzes the DAX expression for a measure in the context of the model provided.
		/// </summary>
		public static SemanticAnalysis BuildMeasure(Model model, Table homeTable, string dax, ISemanticErrorHandler errorHandler = null, DaxLocale locale = DaxLocale.US, SemanticEngineFeatures engineFeatures = null)
		{
			var dependencyResolver = new AutoDependencyResolver(null, null, null, engineFeatures);

			var messages = new List<DocumentMessage>();
			errorHandler ??= new DefaultErrorHandler(messages);
			var settings = new Visitor.DaxVisitorSettings
			{
				ErrorHandler = errorHandler,
				DependencyResolver = dependencyResolver,
				MeasureSelectionObject = true
			};
			settings.ApplyEngineFeatures(engineFeatures);
			var cst = DaxParserHelper.ParseExpression(dax, locale);
			SemanticErrorHelper.ConvertParseErrors(errorHandler, cst.Errors, cst.Tokens);
			var visitor = new Visitor.DaxVisitor(null, settings) {Model = model, HomeTable = new VirtualTable(homeTable), DisallowVisualCalculation = true};
			var result = visitor.Visit(cst.Cst);

			if (result.IsMultiColumn())
			{
				visitor.NodeStack.Push(result);
				visitor.SemanticError(SemanticErrors.MultipleColumns, cst.Cst);
				visitor.NodeStack.Pop();
			}

			return new SemanticAnalysis(model, result, visitor.References, messages);
		}

		/// <summary>
		/// Semantically analyzes a DAX UDF definition, either for illegal syntax or for its output column data types.
		/// </summary>
		public static SemanticAnalysis BuildUdf(Model model, string udfDax, ISemanticErrorHandler errorHandler = null, DaxLocale locale = DaxLocale.US, SemanticEngineFeatures engineFeatures = null)
		{
			var dependencyResolver = new AutoDependencyResolver(null, null, null, engineFeatures);

			var messages = new List<DocumentMessage>();

			errorHandler ??= new DefaultErrorHandler(messages);

			var settings = new Visitor.DaxVisitorSettings
			{
				ErrorHandler = errorHandler,
				DependencyResolver = dependencyResolver,
				MeasureSelectionObject = true
			};

			settings.ApplyEngineFeatures(engineFeatures);

			var cst = DaxParserHelper.ParseUdf(udfDax, locale);
			SemanticErrorHelper.ConvertParseErrors(errorHandler, cst.Errors, cst.Tokens);
			var visitor = new Visitor.DaxVisitor(null, settings) { Model = model };
			var result = visitor.Visit(cst.Cst);

			return new SemanticAnalysis(model, result, visitor.References, messages);
		}

		/// <summary>
		/// Semantically analyzes a DAX query, either for illegal syntax or for its output column data types
		/// </summary>
		public static SemanticAnalysis BuildQuery(Model model, string dax, ISemanticErrorHandler errorHandler = null, DaxLocale locale = DaxLocale.US, SemanticEngineFeatures engineFeatures = null)
		{
			var dependencyResolver = new AutoDependencyResolver(null, null, null, engineFeatures);

			var messages = new List<DocumentMessage>();
			errorHandler ??= new DefaultErrorHandler(messages);
			var settings = new Visitor.DaxVisitorSettings
			{
				ErrorHandler = errorHandler,
				DependencyResolver = dependencyResolver,
				ExpressionType = ExpressionType.Query
			};
			settings.ApplyEngineFeatures(engineFeatures);
			var cst = DaxParserHelper.ParseQuery(dax, locale);
			SemanticErrorHelper.ConvertParseErrors(errorHandler, cst.Errors, cst.Tokens);
			var visitor = new Visitor.DaxVisitor(null, settings) {Model = model};
			var result = visitor.Visit(cst.Cst);

			// A missing result counts as not a table, so a query that yields nothing still gets
			// NotTableExpression.
			if (result.Result == null || !result.Result.IsTable)
			{
				visitor.NodeStack.Push(result);
				visitor.SemanticError(SemanticErrors.NotTableExpression, cst.Cst);
				visitor.NodeStack.Pop();
			}

			return new SemanticAnalysis(model, result, visitor.References, messages);
		}

		/// <summary>
		/// Semantically analyzes the DAX expression for a calculated column in the context of the model provided.
		/// </summary>
		public static SemanticAnalysis BuildCalculatedColumnExtended(Model model, CalculatedColumn column, string dax, ISemanticErrorHandler errorHandler, DaxLocale locale = DaxLocale.US, SemanticEngineFeatures engineFeatures = null)
		{
			var settings = new Visitor.DaxVisitorSettings
			{
				ErrorHandler = errorHandler,
				ExpandMeasures = true
			};
			settings.ApplyEngineFeatures(engineFeatures);
			var cst = DaxParserHelper.ParseExpression(dax, locale);
			SemanticErrorHelper.ConvertParseErrors(errorHandler, cst.Errors, cst.Tokens);
			var visitor = new Visitor.DaxVisitor(CreateContextFor.CalculatedColumn(column), settings) { Model = model, HomeTable = new VirtualTable(column.Table), DisallowVisualCalculation = true };
			var result = visitor.Visit(cst.Cst);

			if (result.IsMultiColumn())
			{
				visitor.NodeStack.Push(result);
				visitor.SemanticError(SemanticErrors.MultipleColumns, cst.Cst);
				visitor.NodeStack.Pop();
			}
			return new SemanticAnalysis(model, result, visitor.References);
		}

		/// <summary>
		/// Semantically analyzes the DAX expression for a calculated column in the context of the model provided.
		/// </summary>
		public static SemanticAnalysis BuildCalculatedColumn(Model model, CalculatedColumn column, string dax, ISemanticErrorHandler errorHandler, DaxLocale locale = DaxLocale.US, SemanticEngineFeatures engineFeatures = null)
		{
			var settings = new Visitor.DaxVisitorSettings
			{
				ErrorHandler = errorHandler
			};
			settings.ApplyEngineFeatures(engineFeatures);
			var cst = DaxParserHelper.ParseExpression(dax, locale);
			SemanticErrorHelper.ConvertParseErrors(errorHandler, cst.Errors, cst.Tokens);
			var visitor = new Visitor.DaxVisitor(CreateContextFor.CalculatedColumn(column), settings) { Model = model, HomeTable = new VirtualTable(column.Table), DisallowVisualCalculation = true };
			var result = visitor.Visit(cst.Cst);

			if (result.IsMultiColumn())
			{
				visitor.NodeStack.Push(result);
				visitor.SemanticError(SemanticErrors.MultipleColumns, cst.Cst);
				visitor.NodeStack.Pop();
			}
			return new SemanticAnalysis(model, result, visitor.References);
		}
	}
}
