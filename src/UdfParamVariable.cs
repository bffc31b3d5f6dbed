/*
 * Represents a parameter bound to an argument expression at a call site, built on the spec reading
 * and validation done by the base constructor.
 */
using System.Collections.Immutable;
using Dax.Analyzer.Ast;
using Dax.Analyzer.Ast.Visitor;
using Dax.Analyzer.Internal;
using DaxParser = Dax.Analyzer.Internal.DaxParser;
using Dax.Analyzer.Parser;
using DaxParserBase = Dax.Analyzer.Internal.DaxParserBase;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Antlr4.Runtime;
using static Dax.Analyzer.Parser.DaxResult;

namespace Dax.Analyzer;

public class UdfParamVariable : UdfParamAbstract
{
    private DaxResult? undefinedResult = null;

    /// <summary>
    /// Hides the inherited member of the same name, so only code typed as this class sees the
    /// argument's parse tree.
    /// </summary>
    internal new ParserRuleContext CstExpression { get; }

    internal UdfArgValidation Validation { get; }

    public override DaxResult Result
    {
        get
        {
            // Once an argument is bound, the parameter takes that argument's result instead of the
            // shape derived from its spec.
            if (Expression is not null)
            {
                return Expression.Result;
            }

            // Prevent crashing in case a UDF is referenced before declaration
            return undefinedResult ??= TableFactory.Column(new DaxColumn(this));
        }
    }

    /// <summary>
    /// The base constructor runs first, so spec errors are reported before the argument, its parse
    /// tree, position and validation outcome are stored.
    /// </summary>
    internal UdfParamVariable(DaxVisitor visitor, DaxParser.UdfParamContext cst, DaxBaseNode expression,
            ParserRuleContext cstExpression, int index, UdfArgValidation validation) :
        base(visitor, cst)
    {
        Validation = validation;
        Expression = expression;
        CstExpression = cstExpression;
        Index = index;
    }

    public int Index { get; }
}
