/*
 * Leaf node for a reference to a calendar. When visited, it records the reference and produces a
 * table result that carries the calendar's table as lineage. The result's columns are the primary
 * column of each time-unit association plus every column of its time-related groups.
 */
using Dax.Analyzer.Ast.Visitor;
using Dax.Analyzer.Parser;
using Dax.Analyzer.Internal;
using Microsoft.AnalysisServices.Tabular;
using System.Linq;

namespace Dax.Analyzer.Ast
{
    public class CalendarRefNode : LeafNode<DaxParser.TableOrVariableContext>
    {
        public Calendar Calendar { get; }
        /// <summary>
        /// Null when Calendar is null; ToString returns this value.
        /// </summary>
        public string CalendarName => Calendar?.Name;

        public override string ToString()
        {
            return CalendarName;
        }

        internal CalendarRefNode(Calendar calendar)
        {
            Calendar = calendar;
        }

        internal override void Accept(DaxVisitor visitor, DaxParser.TableOrVariableContext context)
        {
            // A reference made where the current rule has no CalendarRefs set is reported, but
            // processing continues and the result is still built.
            if (Visitor.CurrentRule is { } rule && rule.CalendarRefs == default)
            {
                visitor.SemanticError(SemanticErrors.CalendarRefOutsideTimeIntelFunc, context);
            }

            visitor.AddReference(Calendar, context);

            // Null columns are dropped before the result is built from the combined sequence.
            var columns = Calendar.CalendarColumnGroups.OfType<TimeUnitColumnAssociation>()
                .Select(c => c.PrimaryColumn)
                .Concat(Calendar.CalendarColumnGroups.OfType<TimeRelatedColumnGroup>()
                    .SelectMany(cg => cg.Columns))
                .Where(c => c is not null);
            Result = DaxResult.TableFactory.Columns(columns);
            Result.AddLineage(Calendar.Table);
        }
    }
}
