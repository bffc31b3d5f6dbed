/*
 * Builds the nodes for an explicit visual shape definition. VisualShapeNode visits each axis,
 * keeps at most one ROWS axis and one COLUMNS axis, and requires at least one of them. It also
 * resolves the DENSIFY literal as a column name and checks that name against the grouping table.
 * VisualShapeAxisNode collects its group definitions, reports a column name repeated across them,
 * and requires a non-empty ORDER BY. VisualShapeGroupNode collects its group columns and an
 * optional total column. Problems are reported through the visitor as semantic errors and the node
 * is still built.
 */
using System.Collections.Generic;
using System.Linq;
using Dax.Analyzer.Ast.Visitor;
using Dax.Analyzer.Internal;
using Antlr4.Runtime;
using Dax.Analyzer.Parser;
using Dax.Analyzer.Util;
using System.Diagnostics.CodeAnalysis;

namespace Dax.Analyzer.Ast;

/// <summary>
/// Node for visualShapeDefinition
/// <code>
/// // Construct:
/// EXPLICITVISUALSHAPE "" ROWS AXIS visualShapeAxis "" COLUMNS AXIS visualShapeAxis "" DENSIFY densifyDefinition
/// </code>
/// </summary>
public class VisualShapeNode : DaxNode<DaxParser.VisualShapeDefinitionContext>
{
    public override bool IsLeaf => false;

    public VisualShapeAxisNode? Rows { get; private set; }

    public VisualShapeAxisNode? Columns { get; private set; }

    /// <summary>
    /// Stays null when DENSIFY is missing or does not resolve to a ColumnNameNode.
    /// </summary>
    public ColumnNameNode? Densify { get; private set; } = null!;

    /// <summary>
    /// Null axes and a null densify are skipped, so only the parts that are present are traversed.
    /// </summary>
    public override IEnumerable<DaxBaseNode?> Children
    {
        get
        {
            if (Rows != null) yield return Rows;
            if (Columns != null) yield return Columns;
            if (Densify != null) yield return Densify;
        }
    }

    internal override void Accept(DaxVisitor visitor, [DisallowNull] DaxParser.VisualShapeDefinitionContext context)
    {
        // Its TableName is used only in error messages, and it is dereferenced without a null
        // check when one is reported.
        var tableDeclaration = this.GetFirstAncestor<TableDeclarationNode>(true)!;

        // Accept the axes
        foreach (var axisContext in context.visualShapeAxis())
        {
            // Axis contexts that do not visit to a VisualShapeAxisNode are skipped without being
            // counted as either axis.
            if (visitor.Visit(axisContext) is not VisualShapeAxisNode axis) continue;

            if (axis.Axis == VisualShapeAxis.Rows)
            {
                // The first ROWS axis wins. For ROWS, COLUMNS, ROWS the third axis is reported as
                // DuplicateAxis and discarded.
                if (Rows != null)
                {
                    visitor.SemanticError(SemanticErrors.DuplicateAxis, axisContext,
                        "ROWS", tableDeclaration.TableName);
                    continue;
                }

                Rows = axis;
            }
            else if (axis.Axis == VisualShapeAxis.Columns)
            {
                if (Columns != null)
                {
                    visitor.SemanticError(SemanticErrors.DuplicateAxis, axisContext,
                        "COLUMNS", tableDeclaration.TableName);
                    continue;
                }

                Columns = axis;
            }
        }

        // We do need at least one axis specified
        if (Rows == null && Columns == null)
        {
            // Also raised when axis contexts exist but none of them produced an axis node.
            visitor.SemanticError(SemanticErrors.MissingAxis, context);
        }

        // Accept the densify definition
        if (context.densifyDefinition() is { } densify && densify.literal() != null)
        {
            // Evaluate the result as a column name,
            // if this resolves to a different type, execution will throw a type mismatch

            // It's fine for this to resolve as an error, errors are reported separately by visitor
            visitor.PushRule(EvaluationRuleType.ColumnName);
            // Under the ColumnName rule, a result of any other node type becomes null through the
            // as cast. The PopRule below must follow to restore the rule stack.
            Densify = visitor.Visit(densify) as ColumnNameNode;
            visitor.PopRule();

            // Make sure it doesn't exist already
            if (Densify != null && EvaluationRule.GroupingTable.Columns.Any(c => Densify.ColumnName.EqualsI(c.Name)))
            {
                // The name is compared with EqualsI against each column of the current rule's
                // GroupingTable, and a match reports SameNameColumn.
                visitor.SemanticError(SemanticErrors.SameNameColumn, densify, Densify.ColumnName, tableDeclaration.TableName);
            }
        }
        else
        {
            // Reached both when there is no densify definition and when it has no literal.
            visitor.SemanticError(SemanticErrors.MissingDensify, context, tableDeclaration.TableName);
        }
    }
}

/// <summary>
/// Node for visualShapeAxis
/// <code>
/// // Construct:
/// EXPLICITVISUALSHAPE "" (ROWS|COLUMNS) AXIS visualShapeGroupDefinition* "" ORDER BY orderByExpression
/// </code>
/// </summary>
public class VisualShapeAxisNode : DaxNode<DaxParser.VisualShapeAxisContext>
{
    public override bool IsLeaf => false;

    /// <summary>
    /// GROUPBY columns
    /// </summary>
    public IReadOnlyList<VisualShapeGroupNode> Groups { get; private set; } = null!;

    /// <summary>
    /// ORDER BY columns
    /// </summary>
    public IReadOnlyList<OrderByNode> OrderBy { get; private set; } = null!;

    /// <summary>
    /// Whether this axis is rows, columns
    /// </summary>
    public VisualShapeAxis Axis { get; private set; }

    /// <summary>
    /// Children expects Accept to have run first, since Groups and OrderBy start as null! and are
    /// assigned there.
    /// </summary>
    public override IEnumerable<DaxBaseNode> Children
    {
        get
        {
            #pragma warning disable CS8619 // Nullability of reference types in value doesn't match target type.
            foreach (var c in Groups) { yield return c; }
            foreach (var c in OrderBy) { yield return c; }
            #pragma warning restore CS8619 // Nullability of reference types in value doesn't match target type.
        }
    }

    internal override void Accept(DaxVisitor visitor, DaxParser.VisualShapeAxisContext context)
    {
        var tableDeclaration = this.GetFirstAncestor<TableDeclarationNode>(true)!;

        // Any axis without a ROWS token is treated as Columns.
        Axis = context.ROWS() != null ? VisualShapeAxis.Rows : VisualShapeAxis.Columns;
        
        var groups = new List<VisualShapeGroupNode>();
        foreach (var groupContext in context.visualShapeGroupDefinition())
        {
            if (visitor.Visit(groupContext) is VisualShapeGroupNode group)
                groups.Add(group);
        }
        // Group contexts that do not visit to a VisualShapeGroupNode are left out.
        Groups = groups.AsReadOnly();

        // Check for duplicates
        var duplicateColumn = Groups
            .SelectMany(g => g.Columns)
            .Where(c => c.Column != null)
            .FindFirstDuplicateBy(c => c.Column!.Name);
        // Columns with a null Column are ignored, and only one duplicate is reported. For groups
        // (A,B) and (C,A), A yields a single DuplicateAxisColumn error.
        if (duplicateColumn != null)
        {
            visitor.SemanticError(SemanticErrors.DuplicateAxisColumn, duplicateColumn.Context, duplicateColumn.Column!.Name, Axis == VisualShapeAxis.Rows ? "ROWS" : "COLUMNS");
        }

        var orderByCtx = context.orderByBlock();
        if (orderByCtx != null)
        {
            var orderBy = new List<OrderByNode>();
            foreach (var orderByContext in orderByCtx.orderByExpression())
            {
                if (visitor.Visit(orderByContext) is OrderByNode order)
                    orderBy.Add(order);
            }

            // Only expressions that visit to an OrderByNode are kept, so this list can be empty
            // even when an ORDER BY block exists.
            OrderBy = orderBy.AsReadOnly();
        }
        else
            OrderBy = Empty<OrderByNode>.List;

        // Both a missing ORDER BY block and a block with no usable expression end up here.
        if (OrderBy.Count == 0)
        {
            visitor.SemanticError(SemanticErrors.AxisMissingOrderBy, context, Axis == VisualShapeAxis.Rows ? "ROWS" : "COLUMNS");
        }
    }
}

/// <summary>
/// Node for visualShapeGroupDefinition
/// <code>
/// // Construct:
/// EXPLICITVISUALSHAPE "" (ROWS|COLUMNS) AXIS groupColumnList "" totalDefinition?
/// </code>
/// </summary>
public class VisualShapeGroupNode : DaxNode<DaxParser.VisualShapeGroupDefinitionContext>
{
    public override bool IsLeaf => false;

    /// <summary>
    /// GROUPBY columns
    /// </summary>
    public IReadOnlyList<ColumnRefNode> Columns { get; private set; } = null!;

    /// <summary>
    /// TOTALBY column
    /// </summary>
    public ColumnRefNode? Total { get; private set; }

    public override IEnumerable<DaxBaseNode?> Children
    {
        get
        {
            foreach (var c in Columns) { yield return c; }
            if (Total != null) yield return Total;
        }
    }

    internal override void Accept(DaxVisitor visitor, DaxParser.VisualShapeGroupDefinitionContext context)
    {
        // Accept group...
        if (context.groupColumnList()?._columns is { } groups)
        {
            // Group columns that do not resolve to a ColumnRefNode are dropped.
            var columns = new List<ColumnRefNode>();
            foreach (var groupContext in groups)
            {
                if (visitor.Visit(groupContext) is ColumnRefNode column)
                    columns.Add(column);
            }
            Columns = columns.AsReadOnly();
        }
        else
        {
            // With no group column list, Columns becomes an empty list rather than null, so
            // Children can iterate it.
            Columns = Empty<ColumnRefNode>.List;
        }

        // ...and the total column
        var totalCtx = context.groupTotal()?.columnOrMeasure();
        // Total stays null when there is no total clause or it does not resolve to a column
        // reference.
        if (totalCtx is not null &&
            visitor.Visit(totalCtx) is ColumnRefNode total)
        {
            Total = total;
        }
    }
}
