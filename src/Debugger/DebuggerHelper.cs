/*
 * Builds a DAX query that evaluates one syntax-tree node in its surrounding context, and reads the
 * query's rows back. GetDebugString writes the node's value, its variables and its own text as
 * rows of an eight-column table. It then walks up the parents, prepending variable declarations
 * and wrapping in CALCULATETABLE. GetDebugInfo turns each returned row into a DebugInfo by column
 * position, so both sides depend on the same column order.
 */
using Antlr4.Runtime.Tree;
using Dax.Analyzer.Ast;
using Dax.Analyzer.Internal;
using Dax.Analyzer.Parser;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace Dax.Analyzer.Debugger
{
    public class DaxDebugger
    {
        /// <summary>
        /// Prints the GetDebugString query to the console between markers; the instance keeps no
        /// state.
        /// </summary>
        public DaxDebugger(DaxBaseNode node)
        {
            System.Console.WriteLine("");
            System.Console.WriteLine("/* ******* DAX DEBUGGER (Start) ******* */");
            System.Console.WriteLine(GetDebugString(node));
            System.Console.WriteLine("/* ******** DAX DEBUGGER (End) ******** */");
        }

        /// <summary>
        /// Reads until Read returns false, one DebugInfo per row; an empty result gives an empty
        /// list.
        /// </summary>
        public static List<DebugInfo> GetDebugInfo(IDataReader reader)
        {
            var data = new List<DebugInfo>();
            while (reader.Read())
            {
                data.Add(DebugInfo.Read(reader));
            }
            return data;
        }

        public static string GetDebugString(DaxBaseNode node)
        {
            // A table can't sit in a scalar column, so only its row count is kept.
            string table = (node.Result.IsTable) ? $"VAR __resultRowCount = COUNTROWS({node.Dax()})" : $"VAR __result = {node.Dax()}";

            // Every row holds eight values, with empty slots left blank between commas: a scalar
            // spanning characters 10 to 16 gives ("Result",,"Scalar",__result,,,10,16), and a
            // three-column table gives ("Result",,"Table",,__resultRowCount,3,10,16).
            string select = $"SELECTCOLUMNS({((node.Result.IsTable) ? $"{{\n    (\"Result\",,\"Table\",,__resultRowCount,{node.Result.Columns.Count}" : $"{{\n    (\"Result\",,\"Scalar\",__result,,")},{node.FromChar},{node.ToChar})";

            var context = node.EvaluationContext;
            var expressionContext = (context == null) ? node.Parent.EvaluationContext : node.EvaluationContext;

            // These rows name the variables directly, so they evaluate only after the loop below
            // prepends the declarations.
            foreach (var variable in DaxNodeHelper.GetVariables(node))
            {
                select +=
                    ((variable.Result.IsTable) ? $",\n    (\"Variable\",\"{variable.Name}\",\"Table\",,COUNTROWS({variable.Name}), {variable.Result.Columns.Count}" :
                    $",\n    (\"Variable\",\"{variable.Name}\",\"Scalar\",{variable.Name},,") +
                    $",{variable.Expression.FromChar},{variable.Expression.ToChar})";
            }

            // Doubling quotes escapes the text for a DAX string literal, so "A" becomes ""A"".
            string expression = node.Dax().Replace("\"", "\"\"");

            select += $",\n    (\"Debug\",,,\"{expression}\",,,{node.FromChar},{node.ToChar})";

            // Renames the constructor's default Value1 to Value8 columns; DebugInfo.Read depends
            // on this order.
            select += $"\n}}" +
            ",\"Section\",[Value1],\"Name\",[Value2],\"Type\",[Value3],\"Value\",[Value4],\"RowCount\",[Value5],\"ColCount\",[Value6],\"FromChar\",[Value7],\"ToChar\",[Value8])";

            var query = $"{table}\nRETURN {select}";

            // WRAP CALCULATE-TABLES
            for (DaxBaseNode ptr = node; ptr != null; ptr = ptr.Parent)
            {
                var parent = ptr.Parent;

                if (parent is VariableDeclarationBlockNode declarationBlock)
                {
                    string declarations = "";
                    foreach (var declaration in declarationBlock.Variables)
                        declarations += declaration.Dax() + "\n";

                    // Prepends every declaration in the block, then RETURN, so the variable names
                    // resolve.
                    query = declarations + "RETURN\n" + query;
                }
                else if (parent is FunctionNode function && !ptr.Result.IsFilter())
                {
                    // Skipped when the current child is itself a filter; otherwise the function's
                    // filter arguments become CALCULATETABLE filters around the query.
                    if (function.Args.Any(arg => arg.Result.IsFilter()))
                    {
                        query = $"CALCULATETABLE(\n{query}";
                        foreach (var arg in function.Args.Where(arg => arg.Result.IsFilter()))
                            query += $",{arg.Dax()}";
                        query += ")";
                    }
                }
            }

            return $"EVALUATE\n{query}";
        }

    }
    public class DebugInfo
    {
        public Section Section { get; private set; }
        public ResultType ResultType { get; private set; }
        public string Value { get; private set; }
        public string Name { get; private set; }
        public int FromChar { get; private set; }
        public int ToChar { get; private set; }
        /// <summary>
        /// Column positions: 0 section, 1 name, 2 type, 3 value, 4 and 5 rows and columns, 6 and 7
        /// character range.
        /// </summary>
        public static DebugInfo Read(IDataReader reader)
        {
            var section = reader.GetString(0);

            var result = new DebugInfo();

            switch (section)
            {
                case "Debug":
                    result.Section = Section.Debug;
                    break;
                case "Result":
                    result.Section = Section.Result;
                    break;
                case "Variable":
                    result.Section = Section.Variable;
                    break;
                // Unrecognised text leaves the default, Debug.
                default:
                    break;
            }

            // Debug rows keep ResultType None, so column 3, the expression text, becomes their
            // value.
            if (result.Section != Section.Debug)
                result.ResultType = (reader.GetString(2) == "Scalar") ? ResultType.Scalar : ResultType.Table;

            // 12 rows and 3 columns give "12 x 3 table".
            if (result.ResultType == ResultType.Table)
                result.Value = $"{reader.GetInt64(4)} x {reader.GetInt64(5)} table";
            else
                result.Value = reader.GetString(3);

            if (result.Section == Section.Variable)
                result.Name = reader.GetString(1);

            result.FromChar = (int)reader.GetInt64(6);
            result.ToChar = (int)reader.GetInt64(7);

            return result;
        }
    }
    public enum Section
    {
        /// <summary>
        /// As the first member, Debug is the default that Read keeps for unknown sections.
        /// </summary>
        Debug,
        Variable,
        Result,

    }
    public enum ResultType
    {
        /// <summary>
        /// The default; it stays on Debug rows.
        /// </summary>
        None,
        Scalar,
        Table
    }
    internal static class NodeHelper
    {
        /// <summary>
        /// Rebuilds text by concatenating tokens left to right and recursing into rule nodes. A
        /// null or childless node gives an empty string, so terminals are written only from their
        /// parent's loop.
        /// </summary>
        private static string Dax(this IParseTree node)
        {           
            if (node is null || node.ChildCount == 0)
                return String.Empty;

            StringBuilder expression = new StringBuilder();

            for (int i = 0; i < node.ChildCount; i++)
            {
                var child = node.GetChild(i);
                if (child is ITerminalNode terminalNode && terminalNode.Symbol != null)
                {
                    // Brackets, quotes or double quotes are put back around these tokens.
                    if (terminalNode.Symbol.Type == DaxParser.COLUMN_OR_MEASURE)
                    {
                        expression.Append("[");
                        expression.Append(terminalNode.Symbol.Text);
                        expression.Append("]");
                    }
                    else
                    if (terminalNode.Symbol.Type == DaxParser.QTABLEIDENTIFIER)
                    {
                        expression.Append("'");
                        expression.Append(terminalNode.Symbol.Text);
                        expression.Append("'");
                    }
                    else
                    if (terminalNode.Symbol.Type == DaxParser.STRING_LITERAL)
                    {
                        expression.Append("\"");
                        expression.Append(terminalNode.Symbol.Text);
                        expression.Append("\"");
                    }
                    else
                    if (terminalNode.Symbol.Type == DaxParser.TABLE_OR_VARIABLE)
                    {
                        // Names, numbers and keywords get a trailing space so neighbours don't
                        // merge, as in VAR x RETURN x; punctuation and operators get none.
                        expression.Append(terminalNode.Symbol.Text);
                        expression.Append(" ");
                    }
                    else if (terminalNode.Symbol.Type == DaxParser.INTEGER_LITERAL || terminalNode.Symbol.Type == DaxParser.REAL_LITERAL)
                    {
                        expression.Append(terminalNode.Symbol.Text);
                        expression.Append(" ");
                    }
                    else
                    if (DaxParserHelper.IsKeyword(terminalNode.Symbol))
                    {
                        expression.Append(terminalNode.Symbol.Text);
                        expression.Append(" ");
                    }
                    else
                    {
                        expression.Append(terminalNode.Symbol.Text);
                    }
                }
                else
                {
                    // A terminal without a symbol has no children, so it adds nothing.
                    expression.Append(child.Dax());
                }
            }
            return expression.ToString();
        }
        /// <summary>
        /// The text behind the node's parse context.
        /// </summary>
        public static string Dax(this DaxBaseNode node)
        {
            return node.Context.Dax();
        }

    }
}
