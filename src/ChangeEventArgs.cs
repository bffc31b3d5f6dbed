using Microsoft.AnalysisServices.Tabular;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Dax.Analyzer
{
    /// <summary>
    /// Carries the inferred data type of a calculated column; nothing changes until Apply is
    /// called.
    /// </summary>
    public class CalculatedColumnChangeEventArgs : EventArgs, ITomChangeEventArgs
    {
        public CalculatedColumn CalculatedColumn { get; internal set; }

        public DataType UpdatedDataType { get; internal set; }

        /// <summary>
        /// To be set by any eventhandler taking on this information
        /// </summary>
        public bool Handled { get; set; }

        public void Apply()
        {
            // Overwrites the data type unconditionally, unlike the source-column event, which
            // checks the inferred flag.
            CalculatedColumn.DataType = UpdatedDataType;
            Handled = true;
        }
    }

    /// <summary>
    /// Lists column deletes, creates and updates for a calculated table, applied together by Apply.
    /// </summary>
    public class CalculatedTableChangeEventArgs : EventArgs, ITomChangeEventArgs
    {
        public Table CalculatedTable { get; internal set; }

        public List<CalculatedTableColumn> ToBeDeleted { get; internal set; }

        public List<CalculatedTableColumn> ToBeCreated { get; internal set; }

        /// <summary>
        /// Each tuple holds the column, new data type, new name and new source column text.
        /// </summary>
        public List<Tuple<CalculatedTableColumn, DataType, string, string>> ToBeUpdated { get; internal set; }

        /// <summary>
        /// To be set by any eventhandler taking on this information
        /// </summary>
        public bool Handled { get; set; }

        public void Apply()
        {
            // Removals run before additions, so a column can be dropped and re-added by one event.
            foreach(CalculatedTableColumn item in ToBeDeleted)
                CalculatedTable.Columns.Remove(item);
            foreach(CalculatedTableColumn item in ToBeCreated)
                CalculatedTable.Columns.Add(item);
            foreach(var item in ToBeUpdated)
            {
                // Each property is written only when it changes, and a changed type or name is
                // marked inferred.
                if(item.Item1.DataType != item.Item2)
                {
                    item.Item1.DataType = item.Item2;
                    item.Item1.IsDataTypeInferred = true;
                }
                if(item.Item1.Name != item.Item3)
                {
                    item.Item1.Name = item.Item3;
                    item.Item1.IsNameInferred = true;
                }
                if(item.Item1.SourceColumn != item.Item4)
                    item.Item1.SourceColumn = item.Item4;
            }
            Handled = true;
        }
    }

    /// <summary>
    /// Information on a changed source column for a calculated table column. The event handler <b>MUST</b>:
    /// - Assign the name of the Calculated Table Column (Name, Caption)
    /// - Assign the DataType of the Calculated Table Column (DataType, IsDataTypeInferred)
    /// - Update the SourceColumn reference (SourceColumn)
    /// - Call the Apply() method and set the Handled boolean to True when done - failing to do so will prevent the AutoDependency from committing the update (this might change in the future to not require Handled)
    /// </summary>
    [Localizable(false)]
    public class CalculatedTableColumnSourceColumnChangeEventArgs : EventArgs, ITomChangeEventArgs
    {
        public CalculatedTableColumn Column { get; private set; }

        public Column SourceColumn { get; private set; }

        public string SourceColumnText
        {
            get
            {
                // Neither part is quoted or escaped, so a table name with spaces such as Order
                // Date gives Order Date[Key].
                return SourceColumn.Table.Name + "[" + SourceColumn.Name + "]";
            }
        }

        public string UpdatedName { get; private set; }

        public DataType UpdatedDataType { get; private set; }

        /// <summary>
        /// To be called by any listeners.
        /// </summary>
        public void Apply()
        {
            Column.SourceColumn = SourceColumnText;
            // A type or name the user set explicitly is left alone; only inferred values are
            // replaced.
            if(Column.IsDataTypeInferred)
                Column.DataType = UpdatedDataType;
            if(Column.IsNameInferred)
                Column.Name = UpdatedName;
            Handled = true;
        }
        /// <summary>
        /// Should be set to True by the event listener, when it has processed the request.
        /// </summary>
        public bool Handled { get; set; }

        public CalculatedTableColumnSourceColumnChangeEventArgs(CalculatedTableColumn column, Column sourceColumn, string updatedName, DataType updatedDataType)
        {
            Column = column;
            SourceColumn = sourceColumn;
            UpdatedName = updatedName;
            UpdatedDataType = updatedDataType;
        }
    }
}
