/*
 * Supplies user-defined function metadata, by name or all at once, and answers two calendar
 * questions: whether a name is a calendar and whether calendar references are allowed.
 */
using Dax.Analyzer.Util;
using Microsoft.AnalysisServices.Tabular;
using System.Collections.Generic;

namespace Dax.Analyzer
{
    public interface IModelMetadataProvider
    {
        FunctionMetadata GetUdfMetadata(string udfName);
        IEnumerable<FunctionMetadata> GetAllUDFs();

        bool IsCalendar(string calendarName);
        bool AllowCalendarRefs { get; }
    }
}
