using Antlr4.Runtime;
using Dax.Analyzer.Ast.Visitor;
using Dax.Analyzer.Internal;
using Dax.Analyzer.Parser;

namespace Dax.Analyzer.Ast;

/// <summary>
/// A DAX query: the DEFINE block, then each EVALUATE with its ORDER BY and START AT. Declarations
/// are made in passes, as in DdlNode, so each can refer to any other whatever their order.
/// </summary>
public class QueryNode : DaxNode<DaxParser.QueryExprContext>
{
    private readonly List<DaxBaseNode> children = new();
    private readonly List<TableDeclarationNode> tableDeclarations = new();
    private readonly List<FunctionDeclarationNode> functionDeclarations = new();

    public IReadOnlyCollection<TableDeclarationNode> TableDeclarations => tableDeclarations;

    public IEnumerable<FunctionDeclarationNode> FunctionDeclarations => functionDeclarations;

    public List<VariableDeclarationNode> VariableDeclarations { get; } = new();

    public override bool IsLeaf => false;

    public override IEnumerable<DaxBaseNode> Children => children;

    internal override void Accept(DaxVisitor visitor, DaxParser.QueryExprContext context)
    {
        visitor.PushVariableScope();
        var declarations = context.defineBlock()?.children?.OfType<ParserRuleContext>().ToList() ?? [];

        // Tables and functions first, so that every other declaration can use them.
        foreach (var declaration in declarations)
        {
            if (declaration is DaxParser.TableDeclarationContext table)
            {
                var node = visitor.Visit<DaxParser.TableDeclarationContext, TableDeclarationNode>(table);
                tableDeclarations.Add(node);
                visitor.QueryScopedTables.Add(node);
                children.Add(node);
            }
            else if (declaration is DaxParser.FunctionDeclarationContext function)
            {
                var node = visitor.Visit<DaxParser.FunctionDeclarationContext, FunctionDeclarationNode>(function);
                functionDeclarations.Add(node);
                visitor.QueryScopedFunctions.Add(node);
                children.Add(node);
            }
        }

        // Then columns and measures, which belong to those tables.
        foreach (var declaration in declarations)
        {
            if (declaration is DaxParser.ColumnDeclarationContext column)
            {
                var node = visitor.Visit<DaxParser.ColumnDeclarationContext, ColumnDeclarationNode>(column);
                visitor.QueryScopedColumns.Add(node);
                children.Add(node);
            }
            else if (declaration is DaxParser.MeasureDeclarationContext measure)
            {
                var node = visitor.Visit<DaxParser.MeasureDeclarationContext, MeasureDeclarationNode>(measure);
                visitor.QueryScopedMeasures.Add(node);
                children.Add(node);
            }
        }

        // Variables in their order, each seeing the ones before it.
        foreach (var declaration in declarations.OfType<DaxParser.VarDeclarationContext>())
        {
            var node = visitor.Visit<DaxParser.VarDeclarationContext, VariableDeclarationNode>(declaration);
            if (node.Variable is null)
                continue;
            node.AcceptExpression();
            VariableDeclarations.Add(node);
            children.Add(node);
        }

        // The expressions not visited yet through a reference.
        foreach (var node in tableDeclarations)
            node.AcceptExpression();
        foreach (var node in visitor.QueryScopedColumns)
            node.AcceptExpression();
        foreach (var node in visitor.QueryScopedMeasures)
            node.AcceptExpression();
        foreach (var node in functionDeclarations)
            node.AcceptExpression();

        foreach (var evaluate in context.evaluateExpr())
            AcceptEvaluate(visitor, evaluate);

        visitor.PopVariableScope();
    }

    private void AcceptEvaluate(DaxVisitor visitor, DaxParser.EvaluateExprContext evaluate)
    {
        var expression = visitor.Visit(evaluate.expr());
        children.Add(expression);
        // The query's result is that of its last EVALUATE, a table even when the expression is not.
        Result = expression.Result.IsTable ? expression.Result : DaxResult.UnknownTable;
        if (expression is not UnknownNode && !expression.Result.IsTable)
            visitor.SemanticError(SemanticErrors.NotTableExpression, evaluate.expr());

        // ORDER BY is evaluated in the rows of the result.
        var orderBy = evaluate.orderByBlock()?.orderByExpression() ?? [];
        if (orderBy.Length > 0)
        {
            visitor.PushRowContext(expression.Result, expression);
            children.AddRange(orderBy.Select(visitor.Visit));
            visitor.PopRowContext();
        }

        if (evaluate.startAtBlock() is not { } startAt)
            return;
        var startAtValues = startAt.expr();
        if (orderBy.Length == 0)
            visitor.SemanticError(SemanticErrors.StartAtNoOrderBy, startAt);
        else if (startAtValues.Length > orderBy.Length)
            visitor.SemanticError(SemanticErrors.TooManyStartAtExpressions, startAt);
        children.AddRange(startAtValues.Select(visitor.Visit));
    }
}
