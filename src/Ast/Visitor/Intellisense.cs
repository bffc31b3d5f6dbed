/*
 * Enums for argument rules: whether calendar references are forbidden, allowed or required,
 * evaluation kinds, and how related columns must be qualified.
 */
namespace Dax.Analyzer.Ast.Visitor;

public enum CalendarRef { NotAllowed, Allowed, Required }

public enum EvaluationRuleType { Expression, Filter, FilterNonVisual, IgnoreRowContext, SummarizeColumnsArguments, Aggregate, Related, Keyword, GroupingColumn, GroupByExpression, ColumnName, NameOf, VisualShape }

enum RelatedColumnRefs { NotAllowed, FullyQualifiedOnly, AllowUnqualified }
