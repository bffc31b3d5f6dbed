/*
 * Resolves a table name in an expression to one of four sources: a model table, a query-scoped
 * table declaration, a DDL table node, or a visual calculation axis. Which source is set depends
 * on the constructor that built the node. Accept then computes Result from that source. Model
 * tables register a reference and get their shape through RequestTable. Declarations and DDL
 * tables wrap their owners' results, and DDL tables also gain the visitor's DDL column objects
 * whose table name matches. Inside a NameOf rule, only the model reference is recorded and the
 * result is left unknown.
 */
using System.Linq;
using Antlr4.Runtime;
using Microsoft.AnalysisServices.Tabular;
using Dax.Analyzer.Ast.Visitor;
using Dax.Analyzer.Internal;
using static Dax.Analyzer.Internal.DaxParser;
using Dax.Analyzer.Util;
using Dax.Analyzer.Parser;

namespace Dax.Analyzer.Ast
{
    /// <summary>
    /// Represents a reference to a table.
    /// </summary>
    /// <remarks>
    /// If Table is null when instantiated, it means that table is already marked as unknown and no further reference adding is needed.
    /// </remarks>
    public class TableRefNode : LeafNode<DaxParser.TableOrVariableContext>
    {
        public readonly Microsoft.AnalysisServices.Tabular.Table? Table;
        public readonly TableDeclarationNode? TableDeclarationNode;
        public readonly DdlObjectNode? DdlTableNode;
        public readonly VisualCalcAxis? Axis;

        /// <summary>
        /// An axis name takes precedence; otherwise the model table's name, then the declaration's,
        /// then the DDL node's.
        /// </summary>
        public string? TableName => Axis.HasValue ? Axis.Value.GetName() : Table?.Name ?? TableDeclarationNode?.TableName ?? DdlTableNode!.TableName;

        public override string? ToString() => base.ToString() + $" '{TableName}'";

        /// <summary>
        /// An axis reference also keeps its declaration, so in Accept it takes the declaration
        /// branch for its result.
        /// </summary>
        internal TableRefNode(TableDeclarationNode tableDeclarationNode, VisualCalcAxis axis) : this(tableDeclarationNode) => Axis = axis;
        internal TableRefNode(Microsoft.AnalysisServices.Tabular.Table table) => Table = table;
        internal TableRefNode(TableDeclarationNode tableDeclarationNode) => TableDeclarationNode = tableDeclarationNode;

        /// <summary>
        /// A virtual table may fill more than one source; Accept prefers the model table, then the
        /// declaration, then the DDL node.
        /// </summary>
        internal TableRefNode(VirtualTable table)
        {
            Table = table.ModelTable;
            TableDeclarationNode = table.QueryScopedTable;
            DdlTableNode = table.DdlTableNode;
        }

        internal override void Accept(DaxVisitor visitor, DaxParser.TableOrVariableContext context)
        {
            // Reserved-word detection looks only at the first token of the name.
            if(KeywordMetadata.IsReservedTableName(context.Start)) visitor.SemanticError(SemanticErrors.ReservedWordCannotUseUnquoted, context, TableName);

            // With no source resolved, the raw text is reported as an unknown table and the result
            // becomes an unknown table.
            if(Table == null && TableDeclarationNode == null && DdlTableNode == null && !Axis.HasValue)
            {
                visitor.SemanticError(SemanticErrors.CannotFindTable, context, context.GetText());
                Result = DaxResult.UnknownTable;
            }
            else if(visitor.CurrentRuleType == EvaluationRuleType.NameOf)
            {
                if(Table != null)
                    visitor.AddReference(Table, context);

                Result = DaxResult.UnknownTable;
            }
            else if(Table != null)
            {
                visitor.AddReference(Table, context);

                // Whether full type information is requested depends on the visitor's current
                // need.
                Result = visitor.RequestTable(Table, visitor.NeedsTypeInformation);
            }
            else if(TableDeclarationNode != null)
            {
                Result = DaxResult.TableFactory.Table(TableDeclarationNode.Result);
            }
            else if(DdlTableNode != null)
            {
                Result = DaxResult.TableFactory.Table(DdlTableNode.Result);
                // DDL columns are matched to this table by TableName, which here comes from the
                // DDL node.
                Result.Columns.AddRange(visitor.DdlObjects.Where(o => o.ObjectType == ObjectType.Column && o.TableName == TableName).Select(o => new DaxColumn(o)));
            }
            else
            {
                Result = DaxResult.UnknownTable;
            }

            // Only axis references are exempt from the rule that visual calculations cannot use
            // tables.
            if(!Axis.HasValue && !visitor.CheckCanUseNonVisualCalc()) visitor.SemanticError(SemanticErrors.VisualCalculationCannotUseTables, context);
        }
    }
}
