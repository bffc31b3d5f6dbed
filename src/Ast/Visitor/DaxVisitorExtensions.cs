/*
 * Resolves names in a DAX expression to calendars, tables and columns for a DaxVisitor. A table is
 * looked up first in the model. It is then looked up among query-scoped tables when the visitor is
 * in query scope, or among DDL objects when the expression type is DDL. A column is looked up in
 * whichever source backs its VirtualTable, and then among query-scoped columns. Each method
 * returns false and sets its out value to null when nothing matches.
 */
using Dax.Analyzer.Util;
using Microsoft.AnalysisServices.Tabular;
using DaxCalendar = Microsoft.AnalysisServices.Tabular.Calendar;

namespace Dax.Analyzer.Ast.Visitor
{
    internal static class DaxVisitorExtensions
    {
        /// <summary>
        /// Returns the first calendar with this name, taking tables in model order. The search is
        /// skipped when the database reports a compatibility level below ClHelper.Calendars. A null
        /// Database fails the property pattern, so in that case the search still runs.
        /// </summary>
        public static bool TryGetCalendar(this DaxVisitor visitor, string calendarName, out DaxCalendar calendar)
        {
            // NOTE: Calendar (Named Calendars) were introduced in 1701. Should never get here for any older model.
            if (visitor.Model.Database is { CompatibilityLevel: < ClHelper.Calendars })
            {
                calendar = null;
                return false;
            }

            foreach (Table tom in visitor.Model.Tables)
            {
                DaxCalendar tomCalendar = tom.Calendars.Find(calendarName);
                if (tomCalendar != null)
                {
                    calendar = tomCalendar;
                    return true;
                }
            }

            calendar = null;
            return false;
        }
        public static bool TryGetTable(this DaxVisitor visitor, string tableName, out VirtualTable table)
        {
            table = null;

            // A model table found by Find wins, so a query-scoped or DDL table with the same name
            // is never reached.
            Table tomTable = visitor.Model.Tables.Find(tableName);
            if (tomTable != null)
            {
                table = new VirtualTable(tomTable);
                return true;
            }

            // Query scope and DDL exclude each other here: DDL tables are searched only when the
            // visitor is outside query scope.
            if (visitor.InQueryScope)
            {
                TableDeclarationNode queryScopedTable = visitor.QueryScopedTables.FirstOrDefault(t => t.TableName.EqualsI(tableName));
                if (queryScopedTable != null)
                {
                    table = new VirtualTable(queryScopedTable);
                    return true;
                }
            }
            else if (visitor.Settings.ExpressionType == ExpressionType.DDL)
            {
                DdlObjectNode ddlTable = visitor.GetDdlTable(tableName);
                if (ddlTable != null)
                {
                    table = new VirtualTable(ddlTable);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Only the first non-null source among ModelTable, QueryScopedTable and DdlTableNode is
        /// searched. If that search fails, query-scoped columns are tried last, so a query can add
        /// a column to a model table.
        /// </summary>
        public static bool TryGetColumn(this DaxVisitor visitor, VirtualTable table, string columnName, out VirtualColumn column)
        {
            if (table.ModelTable != null)
            {
                Column tomColumn = table.ModelTable.Columns.Find(columnName);
                if (tomColumn != null)
                {
                    column = new VirtualColumn(tomColumn);
                    return true;
                }
            }
            else if (table.QueryScopedTable != null)
            {
                DaxColumn daxColumn = table.QueryScopedTable.Columns.FindFirst(columnName);
                if (daxColumn != null)
                {
                    column = new VirtualColumn(daxColumn);
                    return true;
                }
            }
            else if (table.DdlTableNode != null)
            {
                // For a DDL table, columns in its computed result are checked before columns that
                // are declared separately in DDL for the same table.
                DaxColumn daxColumn = table.DdlTableNode.Result.Columns.FindFirst(columnName);
                if (daxColumn != null)
                {
                    column = new VirtualColumn(daxColumn);
                    return true;
                }

                DdlObjectNode ddlColumn = visitor.GetDdlColumn(table.Name, columnName);
                if (ddlColumn != null)
                {
                    column = new VirtualColumn(new DaxColumn(ddlColumn));
                    return true;
                }
            }

            // This fallback runs for every kind of table, including after a failed model or DDL
            // lookup, but only while the visitor is in query scope.
            if (visitor.InQueryScope
                && visitor.QueryScopedColumns.Get(table, columnName, out ColumnDeclarationNode queryScopedColumn))
            {
                column = new VirtualColumn(new DaxColumn(queryScopedColumn, typeInfoNeeded: true));
                return true;
            }

            column = null;
            return false;
        }
    }
}
