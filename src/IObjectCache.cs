/*
 * Stores analysis results per model object, with a Cache and Get overload for each key type.
 * Columns map to DaxColumn and every other key type maps to DaxResult; Clear empties all of them.
 */
using Dax.Analyzer.Parser;
using Microsoft.AnalysisServices.Tabular;

namespace Dax.Analyzer
{
    public interface IObjectCache
    {
        void Clear();

        void Cache(Column column, DaxColumn result);
        void Cache(Measure measure, DaxResult result);
        /// <summary>
        /// Keyed by ReferencableObject rather than a concrete model type.
        /// </summary>
        void Cache(ReferencableObject kpi, DaxResult result);
        void Cache(Table table, DaxResult result);
        DaxColumn Get(Column column);
        DaxResult Get(Measure measure);
        DaxResult Get(ReferencableObject kpi);
        DaxResult Get(Table table);
    }
}
