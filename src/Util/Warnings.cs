/*
 * Public message texts for advisory warnings about UDFs, references and aggregations, some fixed
 * and some with numbered slots filled by a format call. Because the class and members are public
 * const, other assemblies copy the text at their own compile time, so a changed message reaches
 * them only after they are rebuilt.
 */
namespace Dax.Analyzer.Util
{
    public static class Warnings
    {
        /// <summary>
        /// The count 12 is plain text, not a slot, so it does not follow any value passed in.
        /// </summary>
        public const string TooManyUdfParams = "User-Defined Function has more than 12 parameters, which may not be supported by all instances of Analysis Services.";
        public const string UDFEmptyBody = "User-Defined Function \"{0}\" has an empty expression.";
        public const string UDFNotSupported = "User-Defined Functions are not available in this edition of Analysis Services.";
        public const string UDFImplicitTypeConversion = "User-Defined Function \"{0}\" expects parameter {1} to be of type {2}. Implicit type conversions may cause runtime errors or loss of precision."; // function, parameter, type
        public const string ParamSameNameAsTable = "The parameter name '{0}' is the same as the name of a table in the model. Consider renaming the parameter to avoid ambiguity.";

        public const string UnqualifiedColumnRef = "Column references should always be fully qualified: '{0}'[{1}]"; // table, column
        public const string QualifiedMeasureRef = "Measure references should not be qualified with the table name: [{0}]"; // measure
        public const string WrongAggregateInputType = "The function {0} cannot work with values of type {1}."; // function, data type
        public const string FunctionReturnsNoRows = "The function {0} will not return any rows with the current set of arguments."; // function

        public const string ExtendedColumnReusesMeasureName = "The model already contains a measure named [{0}]. Using this name for an extended column may cause ambiguity."; // column name
    }
}
