namespace Dax.Analyzer.Ast
{
    /// <summary>
    /// Represents a calculation item in a calculation group.
    /// </summary>
    public class DaxCalculationItem
    {
        /// <summary>
        /// Gets or sets the calculation item name.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Gets or sets the expression tree.
        /// </summary>
        public DaxBaseNode ExpressionTree { get; set; }
        /// <summary>
        /// Gets or sets the format string expression tree.
        /// </summary>
        public DaxBaseNode FormatStringExpressionTree { get; set; }
        /// <summary>
        /// Gets or sets the calculation item ordinal.
        /// </summary>
        public int? Ordinal { get; set; }
    }
}
