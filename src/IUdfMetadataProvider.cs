/*
 * Supplies FunctionMetadata for UDFs, either one looked up by name or all enumerated together.
 */
using Dax.Analyzer.Util;
using System.Collections.Generic;
namespace Dax.Analyzer
{
    public interface IUdfMetadataProvider
    {
        FunctionMetadata GetUdfMetadata(string udfName);

        IEnumerable<FunctionMetadata> GetAllUDFs();
    }
}
