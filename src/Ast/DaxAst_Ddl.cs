/*
 * Turns DDL object definitions (measures, columns, tables, user-defined functions and calculation
 * groups) and calculation-item properties from parse contexts into AST nodes. DdlObjectNode.Accept
 * picks a declaration handler from the first token. That handler sets ObjectType, Name, TableName
 * and the expression context, and reports clashes with the model and with earlier DDL objects.
 * Accept then collects properties and calculation items. The expression is visited lazily, on the
 * first read of Expression. During that visit the visitor's home table is switched, the node sits
 * on VisitedDdlObjects and, for columns, a row context is pushed.
 * Visitor.Settings.MeasureSelectionObject is set true around measure, format-string and
 * calculation-item visits and reset to false afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using Antlr4.Runtime;
using Dax.Analyzer.Ast.Visitor;
using Dax.Analyzer.Internal;
using Dax.Analyzer.Parser;
using Dax.Analyzer.Util;
using Microsoft.AnalysisServices.Tabular;
using DaxP = Dax.Analyzer.Internal.DaxParser;

namespace Dax.Analyzer.Ast
{
	/// <summary>
	/// One DDL definition node: Accept fills identity, properties and calculation items from the
	/// parse tree, while the expression node is built later on demand through AcceptExpression.
	/// </summary>
	public class DdlObjectNode : DaxNode<DaxP.DdlObjDefinitionContext>
	{
		/// <summary>
		/// Maps the parser token of each property keyword to its property name; each of these
		/// dictionaries is the set of properties allowed for one object type, chosen by
		/// GetDdlObjectProperties and checked by IsPropertyAllowed.
		/// </summary>
		private static Dictionary<int, string> measureProps = new Dictionary<int, string>
		{
			{ DaxP.DETAILROWS_KEYWORD, "DetailRows" },
			{ DaxP.DISPLAY_FOLDER_PROPERTY, "DisplayFolder" },
			{ DaxP.FORMAT_STRING_PROPERTY, "FormatString" },
			{ DaxP.DESCRIPTION_PROPERTY, "Description" },
			{ DaxP.VISIBLE_PROPERTY, "Visible" },
			{ DaxP.KPI_STATUS_EXPRESSION_PROPERTY, "KpiStatusExpression" },
			{ DaxP.KPI_STATUS_DESCRIPTION_PROPERTY, "KpiStatusDescription" },
			{ DaxP.KPI_STATUS_GRAPHIC_PROPERTY, "KpiStatusGraphic" },
			{ DaxP.KPI_TREND_EXPRESSION_PROPERTY, "KpiTrendExpression" },
			{ DaxP.KPI_TREND_DESCRIPTION_PROPERTY, "KpiTrendDescription" },
			{ DaxP.KPI_TREND_GRAPHIC_PROPERTY, "KpiTrendGraphic" },
			{ DaxP.KPI_TARGET_EXPRESSION_PROPERTY, "KpiTargetExpression" },
			{ DaxP.KPI_TARGET_DESCRIPTION_PROPERTY, "KpiTargetDescription" },
			{ DaxP.KPI_TARGET_FORMAT_STRING_PROPERTY, "KpiTargetFormatString" }
		};
		private static Dictionary<int, string> columnProps = new Dictionary<int, string>
		{
			{ DaxP.DISPLAY_FOLDER_PROPERTY, "DisplayFolder" },
			{ DaxP.FORMAT_STRING_PROPERTY, "FormatString" },
			{ DaxP.DESCRIPTION_PROPERTY, "Description" },
			{ DaxP.VISIBLE_PROPERTY, "Visible" },
			{ DaxP.DATA_TYPE_PROPERTY, "DataType" }
		};
		private static Dictionary<int, string> tableProps = new Dictionary<int, string>
		{
			{ DaxP.DESCRIPTION_PROPERTY, "Description" },
			{ DaxP.VISIBLE_PROPERTY, "Visible" },
			{ DaxP.DETAILROWS_KEYWORD, "DetailRows" }
		};

		private static Dictionary<int, string> functionProps = new Dictionary<int, string>
		{
			{ DaxP.DESCRIPTION_PROPERTY, "Description" },
			{ DaxP.VISIBLE_PROPERTY, "Visible" }
		};

		private static Dictionary<int, string> calcItemProps = new Dictionary<int, string>
		{
			{ DaxP.DESCRIPTION_PROPERTY, "Description" },
			{ DaxP.ORDINAL_PROPERTY, "Ordinal" },
			{ DaxP.FORMAT_STRING_PROPERTY, "FormatString" }
		};

		private static Dictionary<int, string> calcGroupProps = new Dictionary<int, string>
		{
			{ DaxP.DESCRIPTION_PROPERTY, "Description" },
			{ DaxP.VISIBLE_PROPERTY, "Visible" },
			{ DaxP.PRECEDENCE_PROPERTY, "Precedence" }
		};

		/// <summary>
		/// Cached expression node; it stays null until AcceptExpression has visited
		/// ObjectExpressionCst, and also when no expression was written.
		/// </summary>
		private DaxBaseNode expression;

		/// <summary>
		/// Expression parse context captured by the declaration handler; null when the definition
		/// has no expression, in which case AcceptExpression does nothing.
		/// </summary>
		protected ParserRuleContext ObjectExpressionCst;

		/// <summary>
		/// Set at the start of AcceptExpressionCore, so a second request that arrives while
		/// expression is still null means the definition was reached again through its own
		/// expression and is reported as a circular dependency.
		/// </summary>
		private bool attemptAcceptExpression = false;

		public override bool IsLeaf => false;

		public ObjectType ObjectType { get; private set; }

		public string Name { get; private set; }

		public string TableName { get; private set; }

		/// <summary>
		/// Reading this property triggers the expression visit, so Result and Children can also
		/// start it.
		/// </summary>
		public DaxBaseNode Expression
		{
			get
			{
				if (this.expression == null)
				{
					this.AcceptExpression();
				}
				return this.expression;
			}
		}

		/// <summary>
		/// True when an expression-or-blank clause (or, for functions, a function body) is present,
		/// even if that clause carries no expression.
		/// </summary>
		public bool ExpressionSpecified { get; private set; }

		/// <summary>
		/// Keyed by property token, so each property kind appears at most once; Accept reports and
		/// drops repeats.
		/// </summary>
		public Dictionary<int, DdlObjectPropertyNode> Properties { get; private set; } = new Dictionary<int, DdlObjectPropertyNode>();

		public List<DdlCalcItemNode> CalculationItems { get; } = new List<DdlCalcItemNode>();

		/// <summary>
		/// Without an expression the node reports DaxResult.UnknownTable.
		/// </summary>
		public override DaxResult Result => this.Expression?.Result ?? DaxResult.UnknownTable;

		/// <summary>
		/// Yields the expression first, then the properties, then the calculation items.
		/// </summary>
		public override IEnumerable<DaxBaseNode> Children
		{
			get
			{
				if (this.Expression != null)
				{
					yield return this.Expression;
				}
				foreach (KeyValuePair<int, DdlObjectPropertyNode> pair in this.Properties)
				{
					yield return pair.Value;
				}
				foreach (DdlCalcItemNode calcItem in this.CalculationItems)
				{
					yield return calcItem;
				}
			}
		}

		/// <summary>
		/// Fills the node in three steps: the declaration handler, then the property list, then the
		/// calculation items; the handler must run first because the property checks use the
		/// ObjectType it sets.
		/// </summary>
		internal override void Accept(DaxVisitor visitor, DaxP.DdlObjDefinitionContext context)
		{
			// Only the five listed starting tokens are handled; any other leaves ObjectType, Name
			// and TableName unset.
			switch (context.Start.Type)
			{
				case DaxP.MEASURE:
					this.Visitor.Settings.MeasureSelectionObject = true;
					this.AcceptMeasure(context.ddlMeasureDeclaration());
					this.Visitor.Settings.MeasureSelectionObject = false;
					break;
				case DaxP.COLUMN:
					this.AcceptColumn(context.ddlColumnDeclaration());
					break;
				case DaxP.TABLE:
					this.AcceptTable(context.ddlTableDeclaration());
					break;
				case DaxP.FUNCTION:
					this.AcceptFunction(context.ddlFunctionDeclaration());
					break;
				case DaxP.CALCULATION_GROUP:
					this.AcceptCalcGroup(context.ddlCalcGroupDeclaration());
					break;
			}

			// Each property is visited into a DdlObjectPropertyNode; a format-string property is
			// visited with MeasureSelectionObject set true, and the flag is cleared right after.
			var props = context.ddlProperties()?.ddlProperty();
			if (props != null && props.Length > 0)
			{
				foreach (var prop in props)
				{
					if (prop.Start.Type == DaxP.FORMAT_STRING_PROPERTY)
					{
						this.Visitor.Settings.MeasureSelectionObject = true;
					}

					var node = this.Visitor.Visit<DaxP.DdlPropertyContext, DdlObjectPropertyNode>(prop);

					if (prop.Start.Type == DaxP.FORMAT_STRING_PROPERTY)
					{
						this.Visitor.Settings.MeasureSelectionObject = false;
					}

					// The first occurrence of a property token is kept even when it is not allowed
					// for the object type (an error is still reported); for example, two Visible
					// properties keep the first and report DuplicateProperty for the second.
					if (!this.Properties.ContainsKey(node.PropertyToken))
					{
						if (!this.IsPropertyAllowed(this.ObjectType, node.PropertyToken))
						{
							visitor.SemanticError(SemanticErrors.InvalidProperty, prop, node.PropertyName, this.ObjectType);
						}
						this.Properties.Add(node.PropertyToken, node);
					}
					else
					{
						this.Visitor.SemanticError(SemanticErrors.DuplicateProperty, prop, node.PropertyName);
					}
				}
			}

			// Calculation items on a non-calculation-group object report InvalidProperty but are
			// still visited and may be added.
			var calcItems = context.ddlCalcItemDeclarations()?._calcItems;
			if (calcItems != null && calcItems.Count > 0)
			{
				this.Visitor.Settings.MeasureSelectionObject = true;
				foreach (var item in calcItems)
				{
					if (this.ObjectType != ObjectType.CalculationGroup)
					{
						this.Visitor.SemanticError(SemanticErrors.InvalidProperty, item, "CALCULATIONITEM", this.ObjectType);
					}
					if (this.Visitor.Visit(item) is DdlCalcItemNode calcItemNode)
					{
						// Names are matched with EqualsI; a repeat is reported against the whole
						// definition context and is not added.
						if (this.CalculationItems.Any(ci => ci.Name.EqualsI(calcItemNode.Name)))
						{
							this.Visitor.SemanticError(SemanticErrors.DuplicateCalcItem, context, calcItemNode.Name);
						}
						else
						{
							this.CalculationItems.Add(calcItemNode);
						}
					}
				}
				this.Visitor.Settings.MeasureSelectionObject = false;
			}
		}

		/// <summary>
		/// Returns the allowed-property map for the given object type, or null for any type not
		/// listed.
		/// </summary>
		public static IReadOnlyDictionary<int, string> GetDdlObjectProperties(ObjectType objectType) => objectType switch
		{
			ObjectType.Measure => measureProps,
			ObjectType.Column => columnProps,
			ObjectType.Table => tableProps,
			ObjectType.CalculationGroup => calcGroupProps,
			ObjectType.CalculationItem => calcItemProps,
			ObjectType.Function => functionProps,
			_ => null,
		};

		private bool IsPropertyAllowed(ObjectType objectType, int property) => DdlObjectNode.GetDdlObjectProperties(objectType).ContainsKey(property);

		/// <summary>
		/// Visits the stored expression inside the definition's own context and then checks the
		/// result's shape.
		/// </summary>
		protected virtual DaxBaseNode AcceptExpressionCore()
		{
			this.attemptAcceptExpression = true;
			// The current home table is saved and restored after the visit; it is replaced only
			// when TableName resolves through TryGetTable.
			VirtualTable home = this.Visitor.HomeTable;
			if (this.TableName is not null && this.Visitor.TryGetTable(this.TableName, out VirtualTable homeTable))
			{
				this.Visitor.HomeTable = homeTable;
			}

			// The node stays on VisitedDdlObjects only while its expression is visited; the push
			// and the pop, like the row context push and pop for columns, must stay paired.
			this.Visitor.VisitedDdlObjects.Push(this);
			if (this.ObjectType == ObjectType.Column && this.Visitor.HomeTable.IsNotNull())
			{
				// A column expression is evaluated in a row context over its home table, and only
				// when a home table exists.
				this.Visitor.PushRowContext(this.Visitor.HomeTable);
			}
			
			DaxBaseNode cstNode = this.Visitor.Visit(this.ObjectExpressionCst);
			
			if (this.ObjectType == ObjectType.Column && this.Visitor.HomeTable.IsNotNull())
			{
				this.Visitor.PopRowContext();
			}
			
			this.Visitor.VisitedDdlObjects.Pop();
			this.Visitor.HomeTable = home;

			cstNode.Parent = this;

			// Shape errors are reported but the node is still returned and cached: a table needs a
			// non-scalar result, and a column or measure must not yield multiple columns.
			switch (this.ObjectType)
			{
				case ObjectType.Table:
					if (cstNode.IsScalar())
					{
						this.Visitor.SemanticError(SemanticErrors.NotTableExpression, this.ObjectExpressionCst);
					}
					break;
				case ObjectType.Column:
				case ObjectType.Measure:
					if (cstNode.IsMultiColumn())
					{
						this.Visitor.SemanticError(SemanticErrors.MultipleColumns, this.ObjectExpressionCst);
					}
					break;
				default:
					break;
			}

			return cstNode;
		}

		/// <summary>
		/// Visits the expression at most once; later calls return early once expression is set.
		/// </summary>
		public void AcceptExpression()
		{
			if (this.expression != null)
			{
				return;
			}

			if (this.attemptAcceptExpression)
			{
				this.Visitor.SemanticError(SemanticErrors.CircularDependency, this.Context);
				return;
			}

			if (this.ObjectExpressionCst != null)
			{
				this.expression = this.AcceptExpressionCore();
			}
		}

		/// <summary>
		/// Calculation groups carry no expression here. The declaration is rejected when the name
		/// is blank, when a model table of that name is not a calculation group, or when
		/// Settings.AsVersion is below 2019.
		/// </summary>
		private void AcceptCalcGroup(DaxP.DdlCalcGroupDeclarationContext context)
		{
			this.ObjectType = ObjectType.CalculationGroup;

			var tn = context.columnDeclarationName();
			this.TableName = tn?.tableOrVariable()?.GetText();
			this.Name = tn?.objName?.Text;

			if (string.IsNullOrEmpty(this.Name))
			{
				this.Visitor.SemanticError(SemanticErrors.BlankColumnName, tn);
				return;
			}

			if (this.Visitor.Model.Tables.ContainsName(this.TableName) &&
				!CalculatedTableHelper.IsCalculationGroup(this.Visitor.Model.Tables[this.TableName]))
			{
				this.Visitor.SemanticError(SemanticErrors.ExistingTableCannotConvert, tn?.tableOrVariable(), this.TableName);
				return;
			}

			if (this.Visitor.Settings.AsVersion < 2019)
			{
				this.Visitor.SemanticError(SemanticErrors.CalcGroupUnavailable, context);
				return;
			}
		}

		/// <summary>
		/// Column checks run in order and stop at the first error: blank name, unknown table, clash
		/// with a model column, clash with a DDL column.
		/// </summary>
		private void AcceptColumn(DaxP.DdlColumnDeclarationContext context)
		{
			this.ObjectType = ObjectType.Column;

			var cstExpr = context.ddlExprOrBlank();
			this.ExpressionSpecified = cstExpr != null;
			this.ObjectExpressionCst = cstExpr?.expr();

			var tn = context.columnDeclarationName();
			this.TableName = tn?.tableOrVariable()?.GetText();
			this.Name = tn?.objName?.Text;

			if (string.IsNullOrEmpty(this.Name))
			{
				this.Visitor.SemanticError(SemanticErrors.BlankColumnName, tn);
				return;
			}
			bool modelTableExists = this.Visitor.Model.Tables.ContainsName(this.TableName);

			// The table must exist in the model or as an earlier DDL table; an empty table name
			// always fails here.
			if (string.IsNullOrEmpty(this.TableName) || (!modelTableExists && this.Visitor.GetDdlTable(this.TableName) is null))
			{
				this.Visitor.SemanticError(SemanticErrors.CannotFindTable, tn?.tableOrVariable(), this.TableName);
				return;
			}

			if (modelTableExists)
			{
				var table = this.Visitor.Model.Tables[this.TableName];
				if (table.Columns.ContainsName(this.Name))
				{
					// An existing model column may be replaced only when overwriting is allowed
					// and that column is a calculated column; any other clash is an error.
					if (this.Visitor.Settings.PreventDdlOverwrite || table.Columns[this.Name].Type != ColumnType.Calculated)
					{
						this.Visitor.SemanticError(SemanticErrors.SameNameColumn, tn, this.Name, this.TableName);
						return;
					}
				}
			}

			// A column already defined by DDL on the same table is rejected even when overwriting
			// would be allowed for a model column.
			if (this.Visitor.GetDdlColumn(this.TableName, this.Name) is not null)
			{
				this.Visitor.SemanticError(SemanticErrors.SameNameColumnDdl, tn, this.Name, this.TableName);
				return;
			}
		}

		/// <summary>
		/// A function declaration when UDFs are not allowed gets only a warning, and the remaining
		/// checks still run.
		/// </summary>
		private void AcceptFunction(DaxP.DdlFunctionDeclarationContext context)
		{
			if (!this.Visitor.Settings.AllowUDFs)
			{
				this.Visitor.Warning(Warnings.UDFNotSupported, context.Start.StartIndex, context.Start.StopIndex);
			}

			this.ObjectType = ObjectType.Function;

			var cstExpr = context.udfExpr();
			this.ExpressionSpecified = cstExpr != null;
			this.ObjectExpressionCst = cstExpr;

			this.Name = context.function().GetText();
			if (string.IsNullOrEmpty(this.Name))
			{
				this.Visitor.SemanticError(SemanticErrors.BlankFunctionName, context.function());
				return;
			}

			// InvalidUdfName is reported only when validation fails and names the offending
			// character; a failure without a character passes through.
			if (!UdfHelper.IsValidUdfName(this.Name, out char? invalidChar) && invalidChar is not null)
			{
				this.Visitor.SemanticError(SemanticErrors.InvalidUdfName, context.function(), invalidChar.Value);
				return;
			}

			if (this.Visitor.GetDdlFunction(this.Name) is not null)
			{
				this.Visitor.SemanticError(SemanticErrors.SameNameUdf, context.function(), this.Name);
				return;
			}
		}

		/// <summary>
		/// For tables, Name and TableName hold the same text, so AcceptExpressionCore can switch
		/// the home table to the table being defined once it resolves.
		/// </summary>
		private void AcceptTable(DaxP.DdlTableDeclarationContext context)
		{
			this.ObjectType = ObjectType.Table;

			var cstExpr = context.ddlExprOrBlank();
			this.ExpressionSpecified = cstExpr != null;
			this.ObjectExpressionCst = cstExpr?.expr();

			this.Name = context.tableOrVariable()?.GetText();
			this.TableName = this.Name;

			if (string.IsNullOrEmpty(this.Name))
			{
				this.Visitor.SemanticError(SemanticErrors.BlankTableName, context.tableOrVariable());
				return;
			}

			// An existing model table can be redefined only when overwriting is allowed and that
			// table is a calculated table.
			if (this.Visitor.Model.Tables.ContainsName(this.Name))
			{
				if (this.Visitor.Settings.PreventDdlOverwrite || !CalculatedTableHelper.IsCalculatedTable(this.Visitor.Model.Tables[this.Name]))
				{
					this.Visitor.SemanticError(SemanticErrors.SameNameTable, context.tableOrVariable(), this.TableName);
					return;
				}
			}

			if (this.Visitor.GetDdlTable(this.Name) is not null)
			{
				this.Visitor.SemanticError(SemanticErrors.SameNameTableDdl, context.tableOrVariable(), this.TableName);
				return;
			}
		}

		/// <summary>
		/// Measure checks run in order and stop at the first error: blank name, unknown table,
		/// clash with a model column, clash with a DDL table column, an existing model measure when
		/// overwriting is prevented, then an earlier DDL measure.
		/// </summary>
		private void AcceptMeasure(DaxP.DdlMeasureDeclarationContext context)
		{
			this.ObjectType = ObjectType.Measure;

			var cstExpr = context.ddlExprOrBlank();
			this.ExpressionSpecified = cstExpr != null;
			this.ObjectExpressionCst = cstExpr?.expr();

			this.TableName = context.tableOrVariable()?.GetText();
			this.Name = context.objName?.Text;
			if (string.IsNullOrEmpty(this.Name))
			{
				// When objName is missing, the error span falls back to the start and stop of the
				// whole declaration.
				this.Visitor.SemanticError(SemanticErrors.BlankMeasureName, context.objName?.StartIndex ?? context.Start.StartIndex, context.objName?.StopIndex ?? (context.Stop ?? context.Start).StopIndex);
				return;
			}

			bool modelTableExists = this.Visitor.Model.Tables.ContainsName(this.TableName);
			if (string.IsNullOrEmpty(this.TableName) || (!modelTableExists && this.Visitor.GetDdlTable(this.TableName) is null))
			{
				this.Visitor.SemanticError(SemanticErrors.CannotFindTable, context.tableOrVariable(), this.TableName);
				return;
			}

			if (modelTableExists && this.Visitor.Model.Tables[this.TableName].Columns.ContainsName(this.Name))
			{
				this.Visitor.SemanticError(SemanticErrors.SameNameMeasureAsColumn, context.objName.StartIndex, context.objName.StopIndex, this.Name, this.TableName);
				return;
			}

			// This branch runs only after the table check passed without a model table, so
			// GetDdlTable is expected to return the DDL table whose result columns are compared.
			if (!modelTableExists && this.Visitor.GetDdlTable(this.TableName).Result.Columns.Any(c => c.Name.EqualsI(this.Name)))
			{
				this.Visitor.SemanticError(SemanticErrors.SameNameMeasureAsColumnDdl, context.objName.StartIndex, context.objName.StopIndex, this.Name, this.TableName);
				return;
			}

			// Measure names are checked across every model table, not only the target one.
			if (this.Visitor.Settings.PreventDdlOverwrite && this.Visitor.Model.Tables.Any(t => t.Measures.ContainsName(this.Name)))
			{
				this.Visitor.SemanticError(SemanticErrors.SameNameMeasure, context.objName.StartIndex, context.objName.StopIndex, this.Name, this.TableName);
				return;
			}

			if (this.Visitor.GetDdlMeasure(this.Name) is not null)
			{
				this.Visitor.SemanticError(SemanticErrors.SameNameMeasureDdl, context.objName.StartIndex, context.objName.StopIndex, this.Name);
				return;
			}
		}
	}

	/// <summary>
	/// Function definition whose expression visit skips the home table switch, row context,
	/// VisitedDdlObjects and shape checks; Definition is null when the visited body is not a
	/// UdfDefinitionNode.
	/// </summary>
	public class DdlUdfNode : DdlObjectNode, IUdfDeclarationNode
	{
		public string FunctionName => this.Name;

		public UdfDefinitionNode Definition { get; private set; }

		protected override DaxBaseNode AcceptExpressionCore()
		{
			var cstNode = this.Visitor.Visit(this.ObjectExpressionCst);
			this.Definition = cstNode as UdfDefinitionNode;
			return cstNode;
		}
	}

	/// <summary>
	/// One property of a calculation item: a format-string expression, a constant string
	/// description or a constant integer ordinal.
	/// </summary>
	public class DdlCalcItemPropertyNode : DaxNode<DaxP.DdlCalcItemPropertyContext>
	{
		public override bool IsLeaf => false;

		public int PropertyToken { get; private set; }

		public string PropertyName { get; private set; }

		public DaxBaseNode PropertyExpression { get; private set; }

		public object PropertyValue { get; private set; }

		public override IEnumerable<DaxBaseNode> Children
		{
			get
			{
				yield return this.PropertyExpression;
			}
		}

		internal override void Accept(DaxVisitor visitor, DaxP.DdlCalcItemPropertyContext context)
		{
			// The token is recorded before the switch; any other token leaves PropertyName,
			// PropertyExpression and PropertyValue unset.
			this.PropertyToken = context.Start.Type;
			switch (context.Start.Type)
			{
				case DaxP.FORMAT_STRING_PROPERTY:
					this.AcceptExpressionProperty("FormatString", context.ddlPropertyFormatString()?.ddlExprOrBlank()?.expr());
					break;
				case DaxP.DESCRIPTION_PROPERTY:
					this.AcceptStringProperty("Description", context.ddlPropertyDescription()?.literal());
					break;
				case DaxP.ORDINAL_PROPERTY:
					this.AcceptIntegerProperty("Ordinal", context.ddlPropertyOrdinal()?.literal());
					break;
			}
		}

		/// <summary>
		/// PropertyValue is set only when the literal is a string token; otherwise an error is
		/// reported and PropertyValue stays null, although PropertyExpression was already set by
		/// AcceptAny.
		/// </summary>
		private void AcceptStringProperty(string propertyName, DaxP.LiteralContext context)
		{
			var node = this.AcceptAny<LiteralNode>(propertyName, context);
			if (node is null)
			{
				return;
			}
			if (node.TokenType != DaxP.STRING_LITERAL)
			{
				this.Visitor.SemanticError("{0} value must be a constant string.", context, propertyName);
				return;
			}
			this.PropertyValue = node.Value;
		}

		/// <summary>
		/// Format strings are kept only as the visited expression; PropertyValue stays null for
		/// them.
		/// </summary>
		private void AcceptExpressionProperty(string propertyName, DaxP.ExprContext context)
		{
			this.AcceptAny<DaxBaseNode>(propertyName, context);
		}

		private void AcceptIntegerProperty(string propertyName, DaxP.LiteralContext context)
		{
			var node = this.AcceptAny<LiteralNode>(propertyName, context);
			if (node is null)
			{
				return;
			}
			if (node.TokenType != DaxP.INTEGER_LITERAL)
			{
				this.Visitor.SemanticError("{0} value must be a constant integer value.", context, propertyName);
				return;
			}
			// The literal text is parsed as an int, so an ordinal literal of 3 gives PropertyValue
			// 3 as a boxed int.
			this.PropertyValue = int.Parse(node.Value);
		}

		/// <summary>
		/// PropertyName is set even when the context is null, so a missing value leaves a named
		/// property with no expression; the visited node is returned only when it is of type T,
		/// otherwise null.
		/// </summary>
		private T AcceptAny<T>(string propertyName, ParserRuleContext context) where T : DaxBaseNode
		{
			this.PropertyName = propertyName;
			if (context is null)
			{
				return null;
			}
			this.PropertyExpression = this.Visitor.Visit(context);
			return this.PropertyExpression as T;
		}
	}
}
