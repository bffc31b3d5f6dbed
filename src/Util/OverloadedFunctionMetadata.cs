/*
 * Builds two alternative DATEADD signatures from the base DATEADD metadata. Both keep the base
 * name, description and token, and they differ only in the first parameter. The constructor runs
 * the initialization once, so both properties are set as soon as an instance exists.
 */
using System.Linq;

namespace Dax.Analyzer.Util;
// Overloaded functions are functions that may have a different set of parameter types

public class OverloadedFunctionMetadata
{
    public FunctionMetadata DateAdd { get; set; }
    public FunctionMetadata DateAddCalendar { get; set; }

    internal OverloadedFunctionMetadata()
    {
        InitDateAddOverloads();
    }

    private void InitDateAddOverloads()
    {
        var baseMetadata = DaxMetadata.Functions[DaxFunction.DATEADD];
        var dateAdd = new FunctionMetadata()
        {
            Name = baseMetadata.Name,
            Description = baseMetadata.Description,
            Token = baseMetadata.Token,
            Parameters =
            [
                new ParameterMetadata()
                {
                    // Indexes 0 to 2 of the base parameters are used as they stand, so the base
                    // DATEADD entry must have at least three parameters.
                    Name = baseMetadata.Parameters[0].Name,
                    Description = Strings.DaxFunctionDateAddColumnParamDescription,
                },
                baseMetadata.Parameters[1],
                baseMetadata.Parameters[2],
            ]
        };

        DateAdd = dateAdd;

        DateAddCalendar = new FunctionMetadata()
        {
            Name = baseMetadata.Name,
            Description = baseMetadata.Description,
            Token = baseMetadata.Token,
            Parameters = baseMetadata.Parameters.ToArray()
        };

        // The ToArray copy means replacing slot 0 changes only this array, so the base entry keeps
        // its first parameter. The other parameter objects are still shared with the base entry.
        DateAddCalendar.Parameters[0] = new ParameterMetadata()
        {
            Name = "Calendar",
            Description = Strings.DaxFunctionDateAddCalendarParamDescription,
        };
    }
}
