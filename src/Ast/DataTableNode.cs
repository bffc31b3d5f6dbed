using Antlr4.Runtime;
using Dax.Analyzer.Ast.Visitor;
using static Dax.Analyzer.Internal.DaxParser;
using Dax.Analyzer.Parser;
using Dax.Analyzer.Util;
using Microsoft.AnalysisServices.Tabular;


namespace Dax.Analyzer.Ast;

/// <summary>
/// Analyses a DATATABLE call and leaves in Result an empty table whose columns match the valid
/// name/type pairs.
/// </summary>
public class DataTableNode : LeafNode<DataTableFunctionExprContext>, IFunctionNode
{

    string IFunctionNode.FunctionName => "DATATABLE";
    DaxFunction IFunctionNode.Function => DaxFunction.DATATABLE;

    public int ArgCount { get; private set; }

    internal override void Accept(DaxVisitor visitor, DataTableFunctionExprContext context)
    {
        var exprListContexts = context.exprList().AsList();
        var rows = context.dataTable();

        // There should be at least one column definition and the data
        if(exprListContexts.Count < 2 || exprListContexts.Count == 2 && rows is null)
        {
            visitor.SemanticError(SemanticErrors.TooFewArgs, context, "DATATABLE", 3);
        }
        // Otherwise the data rows must be present
        else if(rows is null)
        {
            visitor.SemanticError(SemanticErrors.MissingDataArgument, context);
        }

        // Make result table with no columns
        Result = DaxResult.TableFactory.Empty();
        // Column name waiting for its type
        string? colName = null;
        // Counts only the name and type expressions; the data rows are not included.
        this.ArgCount = exprListContexts.Count;
        // exprListContexts contains alternated column name and column type
        // odd list items are column names, even are type classes
        for(int i = 0; i < exprListContexts.Count; i++)
        {
            // column name El
            if(i % 2 == 0)
            {
                // Should be single identifier, either bracketed or not
                // Should not contain TABLE name as expression/literal
                if(exprListContexts[i].ChildCount != 1 || exprListContexts[i].Start.Type != 122)
                {
                    visitor.SemanticError(SemanticErrors.ExpectedColumnName, exprListContexts[i], "DATATABLE", i + 1);
                    // Clearing the pending name makes the following type argument add no column,
                    // so only well-formed names reach Result.
                    colName = null;
                }
                else
                {
                    colName = exprListContexts[i].GetText();
                    // check no same-named columns
                    if (Result.Columns.Any(c => c.Name.EqualsI(colName)))
                    {
                        visitor.SemanticError(SemanticErrors.SameNameColumnsInFunction, exprListContexts[i], "DATATABLE", colName);
                        colName = null;
                    }
                }
                continue;
            }
            // column type El+1
            if(exprListContexts[i].ChildCount != 1 || !KeywordNode.DataTypeMap.ContainsKey(exprListContexts[i].Start.Type))
            {
                visitor.SemanticError(SemanticErrors.InvalidDataTableType, exprListContexts[i]);
                if(colName != null)
                {
                    // A column with a bad type is still kept, as Unknown, so later analysis sees
                    // the declared width and name.
                    Result.Columns.Add(new DaxColumn(colName, DataType.Unknown));
                }
                continue;
            }
            var colType = KeywordNode.DataTypeMap[exprListContexts[i].Start.Type];
            // Valid type, add the column to result
            if(colName != null)
            {
                Result.Columns.Add(new DaxColumn(colName, colType));
            }
        }
        // Each row must have one cell per column
        var numColumns = exprListContexts.Count / 2;
        // Verify that tuple lengths are consistent
        if(rows is not null)
        {
            // Width is checked against the count of name/type pairs, not against Result.Columns,
            // so a row still needs a cell for a column whose name was rejected.
            for(int row = 0; row < rows._rows.Count; row++)
            {
                var tuple = rows._rows[row];
                if(tuple._cells.Count != numColumns)
                {
                    // Row numbers in the message are one-based.
                    visitor.SemanticError(SemanticErrors.DataTableTupleNumberOfColumns, tuple, row + 1);
                }
            }
        }
    }

}
