/*
 * Names the four expressions a calculation group can carry, each with a plain and a format-string
 * variant.
 */
namespace Dax.Analyzer
{
    public enum CalcGroupExpression
    {
        MultipleOrEmptySelection,
        MultipleOrEmptySelectionFormatString,
        NoSelection,
        NoSelectionFormatString
    }
}
