using System.Collections.Generic;
using Dax.Analyzer.Ast;
using Dax.Analyzer.Parser;
using Microsoft.AnalysisServices.Tabular;

namespace Dax.Analyzer;

/// <summary>
/// Represents a context where a row is in focus. 
/// The object maintains a reference to the table expression which produced the row context,
/// and an object that generates the value that should be used in functions that require a single value
/// such as those that take a single column.
/// As a <see cref="AbstractContext"/>, it has a list of columns that are in scope and an optional filter context component.
/// </summary>
public class RowContext : AbstractContext
{
    public override ContextType Type => ContextType.Row;
    /// <summary>
    /// Something that produces a single value. Ideally a column, but could be an explicit table of only one column, or expression producing a scalar value
    /// </summary>
    public DaxResult Iterator { get; protected set; }
    /// <summary>
    /// The table expression producing this context. May be an explicit table constructor (Datatable, SelectColumns etc) or a table or column reference.
    /// </summary>
    public DaxBaseNode TableExpression { get; internal set; }

    public RowContext() { }

    /// <summary>
    /// Factory methods for the ways a row context comes into existence.
    /// </summary>
    internal static class CreateFor
    {
        public static RowContext Table(Table table, DaxBaseNode generatingExpression = null)
            => Iteration(DaxResult.TableFactory.Table(table), generatingExpression);
        public static RowContext Table(IEnumerable<DaxColumn> columns, DaxBaseNode generatingExpression = null)
            => Iteration(DaxResult.TableFactory.Columns(columns), generatingExpression);
        /// <summary>
        /// A calculated column iterates its own table, but the table result is built with the
        /// column itself named as a column.
        /// </summary>
        public static RowContext CalculatedColumn(CalculatedColumn column)
            => Iteration(DaxResult.TableFactory.Table(column.Table, new Column[] { column }), null);
        /// <summary>
        /// The iterator is the node's result at the time of the call, so later changes to Result
        /// are not picked up.
        /// </summary>
        public static RowContext TableExpression(DaxBaseNode tableExpression)
            => new()
            {
                Iterator = tableExpression.Result,
                TableExpression = tableExpression
            };
        public static RowContext Iteration(DaxResult iterator, DaxBaseNode generatingExpression)
            => new()
            {
                Iterator = iterator,
                TableExpression = generatingExpression
            };
        public static RowContext ColumnExpansion(Column column, DaxBaseNode generatingExpression = null)
            => Iteration(DaxResult.TableFactory.Column(column), generatingExpression);
    }



}
