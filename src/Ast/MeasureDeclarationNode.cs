/*
 * Resolves a measure declared in a query. Accept checks the names, finds the table in the model or
 * among the query's declared tables and reports name clashes. The expression is visited only when
 * MeasureExpression, Result or Children is first read. AcceptExpression sets a flag before
 * visiting, so a measure reached again while its own expression is being visited reports a
 * circular dependency, and its expression stays null. During the visit the visitor's home table,
 * the visited query-scoped objects and the node stack are changed and then restored in reverse
 * order.
 */
using Dax.Analyzer.Ast.Visitor;
using Dax.Analyzer.Internal;
using Dax.Analyzer.Parser;
using Dax.Analyzer.Util;
using Microsoft.AnalysisServices.Tabular;

namespace Dax.Analyzer.Ast;

/// <summary>
/// A DEFINE MEASURE declaration on a model table or a table declared in the query. The expression
/// is visited lazily, once, so declarations can refer to each other in any order.
/// </summary>
public class MeasureDeclarationNode : DaxNode<DaxParser.MeasureDeclarationContext>, IQueryScopedTableObject
{
    /// <summary>
    /// Set on the first attempt and never cleared, so a re-entrant call made before expression is
    /// assigned reports the circular dependency.
    /// </summary>
    private bool attemptAcceptExpression;
    private DaxBaseNode? expression;

    ObjectType IQueryScopedObject.Type => ObjectType.Measure;

    string IQueryScopedObject.ObjectName => MeasureName;

    public string MeasureName { get; private set; } = string.Empty;

    public Table Table { get; private set; } = null!;

    public TableDeclarationNode TableDeclaration { get; private set; } = null!;

    /// <summary>
    /// The first read visits the expression; it stays null on a circular dependency.
    /// </summary>
    public DaxBaseNode? MeasureExpression
    {
        get
        {
            if (expression is null)
                AcceptExpression();
            return expression;
        }
    }

    public override DaxResult Result => MeasureExpression?.Result ?? DaxResult.UnknownScalar;

    public override bool IsLeaf => false;

    public override IEnumerable<DaxBaseNode> Children
    {
        get
        {
            if (MeasureExpression is not null)
                yield return MeasureExpression;
        }
    }

    internal override void Accept(DaxVisitor visitor, DaxParser.MeasureDeclarationContext context)
    {
        MeasureName = context.objName?.Text ?? string.Empty;
        var tableName = context.tableOrVariable()?.GetText();
        if (MeasureName.Length == 0)
        {
            visitor.SemanticError(SemanticErrors.BlankMeasureName, context);
            return;
        }
        if (string.IsNullOrEmpty(tableName))
        {
            visitor.SemanticError(SemanticErrors.BlankTableName, context);
            return;
        }

        // A model table takes precedence over a declared table of the same name; when the model
        // has it, TableDeclaration stays null.
        Table = visitor.Model.Tables.Find(tableName);
        if (Table is null)
        {
            if (!visitor.QueryScopedTables.Get(tableName, out var tableDeclaration))
            {
                visitor.SemanticError(SemanticErrors.CannotFindTable, context.tableOrVariable(), tableName);
                return;
            }
            TableDeclaration = tableDeclaration;
        }

        // The column clash is checked only for model tables, since Table is null for a declared
        // one; the measure clash compares names case-insensitively with the query-scoped measures.
        if (Table?.Columns.ContainsName(MeasureName) == true)
            visitor.SemanticError(SemanticErrors.SameNameMeasureAsColumn, context, MeasureName, tableName);
        else if (visitor.QueryScopedMeasures.Any(m => m.MeasureName.EqualsI(MeasureName)))
            visitor.SemanticError(SemanticErrors.SameNameMeasureDdl, context, MeasureName);
    }

    /// <summary>
    /// The expression is visited with the measure's table as home table, without row context.
    /// </summary>
    public void AcceptExpression()
    {
        if (expression is not null)
            return;
        if (attemptAcceptExpression)
        {
            Visitor!.SemanticError(SemanticErrors.CircularDependency, Context!);
            return;
        }
        attemptAcceptExpression = true;

        var home = Visitor!.HomeTable;
        // The measure's table becomes the home table for its expression, and the old one is
        // restored after the pops below.
        Visitor.HomeTable = this.GetVirtualTable();
        Visitor.VisitedQueryScopedObjects.Push(this);
        Visitor.NodeStack.Push(this);
        expression = Visitor.Visit(TypedContext!.expr());
        Visitor.NodeStack.Pop();
        Visitor.VisitedQueryScopedObjects.Pop();
        Visitor.HomeTable = home;
        expression.Parent = this;

        // A measure expression that gives more than one column is reported on the expression.
        if (expression.IsMultiColumn())
            Visitor.SemanticError(SemanticErrors.MultipleColumns, TypedContext.expr());
    }
}
