/*
 * Shared vocabulary of the DAX syntax tree: operator, order, message and keyword enums, plus
 * interfaces that nodes implement to expose their function, source span, children, referenced
 * model object, query-scoped table, UDF definition or variable list. Consumers can work through
 * these interfaces without knowing the concrete node class; IFunctionNode, for instance, pairs the
 * resolved DaxFunction with the node's children and argument count.
 */
using System.Collections.Generic;

namespace Dax.Analyzer.Ast;

public enum BinaryOperator { Add, Sub, Mult, Div, Power, Concat, Eq, StrictEq, Lt, Gt, Ne, Le, Ge, And, Or }

public enum CrossFilterDirection
{
    None,                       // Auto detection
    OneWay,                     // One-way
    Both,                       // Both to-from and from-to (propagation both ways)
    OneWay_RightFiltersLeft,    // One-way (right filters left)
    OneWay_LeftFiltersRight,    // One-way (left filters right)
    /// <summary>
    /// Given an explicit value far from the ordinals 0 to 4, so it stays 999 even if members are
    /// inserted before it.
    /// </summary>
    Auto = 999                  // Both if the model property Bi-directional cross filter is set, OneWay otherwise
}

public enum ExpressionType { Object, Query, DDL, UDF }

public interface IColumnOrder
{
    DaxColumn Column { get; }
    Order Order { get; }
}

public interface IFunctionNode
{
    string FunctionName { get; }
    DaxFunction Function { get; }

    int FromChar { get; }

    int ToChar { get; }

    IEnumerable<DaxBaseNode> Children { get; }

    int ArgCount { get; }
}

public interface IObjectReferenceNode
{
    ReferenceType ReferenceType { get; }
    Microsoft.AnalysisServices.Tabular.MetadataObject ReferencedObject { get; }
}

public interface IQueryScopedObject
{
    Microsoft.AnalysisServices.Tabular.ObjectType Type { get; }
    string ObjectName { get; }
}

public interface IQueryScopedTableObject : IQueryScopedObject
{
    Microsoft.AnalysisServices.Tabular.Table Table { get; }
    TableDeclarationNode TableDeclaration { get; }
}

public interface IUdfDeclarationNode
{
    string FunctionName { get; }
    UdfDefinitionNode Definition { get; }
}

public interface IVariableDeclarationBlock
{
    IList<VariableDeclarationNode> Variables { get; }
}

/// <summary>
/// Internal, so the ANTLR parser context behind a node is reachable only inside this assembly,
/// while the public interfaces in this file expose no ANTLR types.
/// </summary>
internal interface IAstNode
{
    Antlr4.Runtime.ParserRuleContext Context { get; }
}

public enum KeywordCategory
{
    DataType,
    CrossfilterDirection,
    TimeInterval,
    SortOrder,
    RankTies,
    PathItemType,
    Sampling,
    Blanks,
    WindowBorderType,
    Extension,
    Truncation,
    NameOfComponent,
    NameOfEscaped,
    AssociatedColumnsBehaviour,
    TextSearchMatchMode,
    Unknown
}

public enum MessageType { Error, Warning, Information }

/// <summary>
/// NotSpecified lets callers tell an omitted sort order apart from an explicit Ascending.
/// </summary>
public enum Order { Ascending, Descending, NotSpecified }

public enum UnaryOperator { Not, Minus, Plus }

internal enum ValidationStatus { Valid, ImplicitConversion, Invalid }

public enum VisualCalculationMode { Agnostic, Visual, NonVisual }

public enum VisualShapeAxis { Rows, Columns }
