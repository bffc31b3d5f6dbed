using System.Globalization;
using System.Linq;
using Antlr4.Runtime;
using Antlr4.Runtime.Misc;
using Antlr4.Runtime.Tree;
using Dax.Analyzer.Ast;
using Dax.Analyzer.Internal;
using Dax.Analyzer.Parser;
using Dax.Analyzer.Util;
using DaxParser = Dax.Analyzer.Internal.DaxParser;

namespace Dax.Analyzer.Syntax;

/// <summary>
/// Projects the ANTLR concrete tree plus the visitor's side‑effect indexes into a DaxSyntaxTree. This
/// is the only place that merges "what ANTLR parsed" with "what the visitor inferred." Internal: the
/// model never exposes ANTLR.
/// </summary>
internal static class DaxSyntaxBuilder
{
    // ----- Entry points ---------------------------------------------------------------------

    /// <summary>
    /// Builds a tree from an analyzed node. The syntax is built from the node's parse context; the text from the
    /// parse buffer. An expression parameter's syntax is taken by reference, so its referenced context is used
    /// first; a node with no parse context at all is rejected.
    /// </summary>
    public static DaxSyntaxTree Build(DaxBaseNode root, DaxSource? source = null)
    {
        // An expression parameter's syntax is taken by reference, so its tree context is the referenced subtree.
        ParserRuleContext context = root.ParamRefNode?.Context
                                    ?? root.Context
                                    ?? throw new ArgumentException(
                                        $"A {root.GetType().Name} without a parse context has no syntax.", nameof(root));
        return Build(root, context, source);
    }

    /// <summary>
    /// Builds a tree from an analyzed <b>parameter</b> from the node's own parse context. Rejects a node that is
    /// not a pass-by-ref argument.
    /// </summary>
    public static DaxSyntaxTree BuildArgument(DaxBaseNode argument, DaxSource? source = null)
    {
        if (argument.ParamRefNode == null)
            throw new ArgumentException("The node is not a pass-by-ref argument.", nameof(argument));
        ParserRuleContext context = argument.Context
                                    ?? throw new ArgumentException(
                                        $"A {argument.GetType().Name} without a parse context has no syntax.", nameof(argument));
        return Build(argument, context, source);
    }

    /// <summary>The shared body: reads the buffer the context was parsed from, indexes, builds, tags, and completes.</summary>
    private static DaxSyntaxTree Build(DaxBaseNode root, ParserRuleContext context, DaxSource? source)
    {
        DaxCharStream buffer = context.Start?.InputStream as DaxCharStream
                               ?? throw new ArgumentException("The node was not parsed from a DAX text.", nameof(root));

        string text = buffer.GetText(Interval.Of(0, buffer.Size - 1));
        // A buffer with its own source wins; a caller-supplied source is only checked for text
        // that differs, so offsets in origins stay valid against the text that was parsed.
        if (buffer.Source == null && source != null && source.Text != text)
            throw new ArgumentException("The source's text is not the text the node was parsed from.", nameof(source));

        // With no source from either place, a script source is made from the buffer text so
        // origins still have a text to point at.
        var builder = new Builder(buffer.Source ?? source ?? new DaxSource(DaxSourceKind.Script, text, null, DaxProperty.Unknown));
        builder.Index(root, context);
        return builder.ToTree(builder.Build(context), context);
    }

    /// <summary>Projects a context whose <see cref="ParserRuleContext.Start"/> buffer is known to be the source.</summary>
    public static DaxSyntaxTree Build(ParserRuleContext cst, DaxSource source)
    {
        var builder = new Builder(source);
        return builder.ToTree(builder.Build(cst), cst);
    }

    /// <summary>Parses a standalone DAX expression into a syntax tree at the given locale.</summary>
    public static DaxSyntaxTree ParseExpression(string dax, DaxLocale locale = DaxLocale.US)
    {
        ParseResult<DaxParser.ObjectExprContext> parse = DaxParserHelper.ParseExpression(dax, locale);
        // Lexer errors are passed in up front; parser error nodes are found later by
        // MarkSyntaxErrors, and both set the same flag.
        var builder = new Builder(new DaxSource(DaxSourceKind.Script, dax, null, DaxProperty.Unknown), hasLexerErrors: parse.Errors.Count > 0);
        return builder.ToTree(builder.Build(parse.Cst), parse.Cst);
    }

    // ----- The builder ----------------------------------------------------------------------

    private sealed class Builder
    {
        private static readonly string[] IsoDateFormats =
        [
            "yyyy-MM-dd",
            "yyyy-MM-dd'T'HH:mm:ss",
            "yyyy-MM-dd'T'HH:mm:ss.FFFFFFF",
        ];

        private DaxSource source;
        private readonly Dictionary<ParserRuleContext, DaxBaseNode> analysisByContext = new(ReferenceEqualityComparer.Instance);
        private readonly Dictionary<DaxBaseNode, DaxSyntaxNode> syntaxByAnalysis = new(ReferenceEqualityComparer.Instance);
        private readonly HashSet<ParserRuleContext> broken = new(ReferenceEqualityComparer.Instance);
        private bool hasSyntaxErrors;

        public Builder(DaxSource source, bool hasLexerErrors = false)
        {
            this.source = source;
            hasSyntaxErrors = hasLexerErrors;
        }

        /// <summary>
        /// Assembles the tree from the parsed <paramref name="context"/>'s locale and this builder's indexes: the single
        /// exit both <see cref="Build"/> and <see cref="ParseExpression"/> use.
        /// </summary>
        public DaxSyntaxTree ToTree(DaxSyntaxNode root, ParserRuleContext context) =>
            new(root, source, syntaxByAnalysis, hasSyntaxErrors, LocaleOf(context));

        /// <summary>The locale the <paramref name="context"/> was parsed at: what its lexer converted from.</summary>
        private static DaxLocale LocaleOf(ParserRuleContext context) =>
            context.Start?.TokenSource is DaxLexer lexer ? lexer.Locale : DaxLocale.US;

        /// <summary>
        /// Walks the analyzed tree that resulted from parsing, mapping each analyzed node to its
        /// concrete syntax node by sharing its parse context.
        /// </summary>
        public void Index(DaxBaseNode root, ParserRuleContext rootContext)
        {
            // The root goes in first under the context the caller chose, so TryAdd below cannot
            // replace it with an index under some other context.
            analysisByContext.TryAdd(rootContext, root);

            var stack = new Stack<DaxBaseNode>(new[] { root });
            while (stack.Count > 0)
            {
                DaxBaseNode node = stack.Pop();
                // A pass-by-ref parameter is indexed under the referenced context, matching how
                // Build chooses the root context.
                ParserRuleContext? context = node.ParamRefNode?.Context ?? node.Context;
                if (context != null)
                    analysisByContext.TryAdd(context, node);

                // A pass-by-ref parameter's children are not walked, unless the node is the root itself.
                if (node.ParamRefNode != null && node.Context != rootContext)
                    continue;
                // An expanded measure reference's body is not walked.
                if (node is ExpandedMeasureRefNode)
                    continue;
                foreach (DaxBaseNode child in node.Children)
                {
                    if (child != null)
                        stack.Push(child);
                }
            }
        }

        /// <summary>
        /// Builds the syntax node of a context: a query, a function definition, or an expression. A top-level
        /// object the visitor broke is a <see cref="DaxVerbatim"/>.
        /// </summary>
        public DaxSyntaxNode Build(ParserRuleContext context)
        {
            // A context holding an error node is broken: its own node's fields are untrustworthy. A broken
            // statement or expression keeps its shape (whichever level holds the error node) around a verbatim gap.
            MarkSyntaxErrors(context);

            // The top level, in order: a query; a UDF; a trimmed shape, whose object rule still contains one; then a
            // statement or an expression. A standalone expression is an ObjectExprContext wrapping one ExprContext.
            switch (context)
            {
                case DaxParser.QueryExprContext query:
                    return BuildQuery(query);
                case DaxParser.UdfExprContext udfExpr:
                    return BuildFunctionDefinition(udfExpr);
                // A trimmed parse shape can hold a UDF expression inside an object rule; it is
                // built as a function definition, not as an expression.
                case DaxParser.UdfObjectExprContext objectExpr when objectExpr.udfExpr() is { } udfExpr:
                    return BuildFunctionDefinition(udfExpr);
                // An unbroken object wrapper is skipped and the expression inside it is built. A
                // broken one, or one with no expression, becomes a single verbatim node tagged
                // with its own analysis.
                case DaxParser.ObjectExprContext objectExpr when !broken.Contains(objectExpr) && objectExpr.expr() is { } expr:
                    return BuildExpression(expr);
                case DaxParser.ObjectExprContext objectExpr:
                    return Tag(Verbatim(objectExpr), objectExpr, Lookup(objectExpr)!);
                default:
                    return BuildExpression(context);
            }
        }

        /// <summary>
        /// Walks the subtree under a built node, marking each context that holds an exception or an error node as
        /// broken and recording that errors are present. Iterative: any nesting, on any stack.
        /// </summary>
        private void MarkSyntaxErrors(ParserRuleContext root)
        {
            var stack = new Stack<ParserRuleContext>(new[] { root });
            while (stack.Count > 0)
            {
                ParserRuleContext context = stack.Pop();
                // A context with its own recorded exception, or a direct error-node child, is
                // broken. The error is charged to the nearest owner, not to the context itself, so
                // the verbatim gap covers a whole statement or expression.
                if (context.exception != null || context.children?.Any(c => c is IErrorNode) == true)
                {
                    hasSyntaxErrors = true;
                    if (ErrorOwner(context) is { } owner)
                        broken.Add(owner);
                }

                foreach (ParserRuleContext child in context.children?.OfType<ParserRuleContext>() ?? [])
                    stack.Push(child);
            }
        }

        /// <summary>The nearest ancestor that is a complete statement or expression (a verbatim candidate).</summary>
        private ParserRuleContext? ErrorOwner(ParserRuleContext context)
        {
            RuleContext? current = context;
            while (current is ParserRuleContext prc)
            {
                // A DEFINE item counts as an owner even when it is not an expression, so a broken
                // definition becomes one verbatim item instead of spoiling the whole query. An
                // owner must contain non-blank source text; otherwise the search moves further up,
                // so a gap is never empty.
                if ((prc is DaxParser.ExprContext or DaxParser.ObjectExprContext || prc.Parent is DaxParser.DefineBlockContext)
                    && SourceText(prc).Trim().Length > 0)
                {
                    return prc;
                }

                current = current.Parent;
            }

            return null;
        }

        /// <summary>
        /// Builds the syntax node of an expression context. Structural wrappers (parentheses, a function call, a column or
        /// measure reference, a literal, a name, a table constructor) are unwrapped to the context beneath them, taking
        /// the closest analysis along the way. A broken context is a <see cref="DaxVerbatim"/>.
        /// </summary>
        /// <param name="context">The context to build.</param>
        /// <param name="positionalAnalysis">The node to take when no analysis is indexed for the context—the analysis the caller holds at that position.</param>
        private DaxExpression BuildExpression(ParserRuleContext context, DaxBaseNode? positionalAnalysis = null)
        {
            DaxBaseNode? analysis = Lookup(context);
            bool isBroken = broken.Contains(context);

            // Unwind past the structural wrappers, each step taking the closest context's analysis.
            while (!isBroken && Unwrap(context) is { } next)
            {
                context = next;
                // An inner context with no indexed analysis keeps the outer one, so the analysis
                // of a wrapper such as a function call reaches the call's core context.
                analysis = Lookup(context) ?? analysis;
                isBroken = broken.Contains(context);
            }

            // The positional analysis is only a fallback; anything indexed along the unwrap chain
            // takes priority.
            analysis ??= positionalAnalysis;
            DaxExpression expression = isBroken ? Verbatim(context)
                                       : BuildExpressionCore(context, analysis);
            return Tag(expression, context, analysis);
        }

        /// <summary>The single sub-expression a pure wrapper holds, or null when the context is not one.</summary>
        private static ParserRuleContext? Unwrap(ParserRuleContext context) => context switch
        {
            DaxParser.ParensExprContext parens => parens.expr(),
            DaxParser.FunctionCallExprContext call => call.functionCall(),
            DaxParser.ColumnOrMeasureRefExprContext reference => reference.columnOrMeasure(),
            DaxParser.LiteralExprContext literal => literal.literal(),
            DaxParser.TableOrVariableRefExprContext name => name.tableOrVariable(),
            DaxParser.TableConstructorExprContext constructor => constructor.tableConstructor(),
            _ => null
        };

        private DaxExpression BuildExpressionCore(ParserRuleContext context, DaxBaseNode? analysis)
        {
            switch (context)
            {
                case DaxParser.FunctionExprContext call: return BuildCall(call, analysis);
                case DaxParser.DataTableFunctionExprContext: return Verbatim(context, isAtomic: true);
                case DaxParser.CalcShortcutExprContext shortcut:
                {
                    var measure = shortcut.columnOrMeasure();
                    DaxBaseNode? measureRef = Lookup(measure);
                    var call = new DaxMeasureCall(
                        Tag(BuildMeasureRef(measure), measure, measureRef),
                        BuildArguments(shortcut.tupleExpr()!.AsList(), PositionalArgs(analysis), offset: 1));
                    return call;
                }

                case DaxParser.ColumnOrMeasureContext reference:
                    // A reference analyzed as a measure, without a column variation, is a measure reference;
                    // anything else is a column reference.
                    if (analysis is MeasureRefNode && reference.columnVariation() == null)
                        return BuildMeasureRef(reference);
                    return new DaxColumnRef(
                        reference.tableOrVariable()?.GetText(),
                        reference.COLUMN_OR_MEASURE().GetText(),
                        reference.columnVariation()?.COLUMN_OR_MEASURE()?.GetText());
                case DaxParser.LiteralContext literal: return BuildLiteral(literal);
                case DaxParser.TableOrVariableContext name: return BuildName(name, analysis);
                case DaxParser.BinaryExprContext binary when binary.left != null && binary.right != null:
                    return new DaxBinary(
                        BinaryNodeHelper.FromToken(binary.op.Type),
                        BuildExpression(binary.left),
                        BuildExpression(binary.right));
                case DaxParser.UnaryExprContext unary when unary.expr() is { } operand:
                    UnaryOperator op = unary.op.Type switch
                    {
                        DaxParser.NOT => UnaryOperator.Not,
                        DaxParser.PLUS => UnaryOperator.Plus,
                        _ => UnaryOperator.Minus
                    };
                    return new DaxUnary(op, BuildExpression(operand));
                case DaxParser.InExprContext inExpr when inExpr.table != null:
                    {
                        // The left side is a tuple (or its single item) or a single expression.
                        DaxExpression? left = inExpr.tupleExpr() is { } tuple ? BuildTupleOrItem(tuple)
                                              : inExpr.left is { } single ? BuildExpression(single) : null;
                        return left != null ? new DaxIn(left, BuildExpression(inExpr.table))
                            : Verbatim(context);
                    }
                case DaxParser.VarDeclarationBlockExprContext block when block.expr() is { } var:
                    return new DaxVarBlock(
                        block.varDeclaration().Select(BuildVarDeclaration).ToEquatableArray(),
                        BuildExpression(var));
                case DaxParser.TableConstructorContext constructor:
                    return new DaxTableConstructor(
                        constructor.tableConstructorRow().Select(BuildRow).ToEquatableArray());
                default: return Verbatim(context);
            }
        }

        private DaxExpression BuildCall(DaxParser.FunctionExprContext call, DaxBaseNode? analysis)
        {
            string written = call.function().GetText();
            // A known function name is reported in its catalogue spelling, so "sum" and "SUM"
            // build the same call text; an unknown name is kept as written.
            string text = DaxMetadata.FunctionNames.TryGetValue(written, out FunctionMetadata? metadata)
                ? metadata.Name
                : written;
            return new DaxCall(text, BuildArguments(call.args.AsList(), PositionalArgs(analysis)));
        }

        /// <summary>The argument terms an analyzed call carries, in order (null for a node without any).</summary>
        private static IReadOnlyList<DaxBaseNode?>? PositionalArgs(DaxBaseNode? analysis) => analysis switch
        {
            FunctionNode function => function.Args,
            UdfInvocationNode invocation => invocation.Args,
            CalcShortcutNode shortcut => shortcut.Args,
            _ => null,
        };

        /// <summary>
        /// The arguments of a call: one per term the syntax gives, built with the analysis the argument carries at the
        /// same position, starting at <paramref name="offset"/> (1 for a calc-function shortcut, whose measure is
        /// argument 0).
        /// </summary>
        private EquatableArray<DaxExpression> BuildArguments(
            IReadOnlyList<ParserRuleContext> args, IReadOnlyList<DaxBaseNode?>? analyses, int offset = 0)
        {
            var result = new DaxExpression[args.Count];
            for (int i = 0; i < args.Count; i++)
            {
                // Analyses shorter than the syntax list give null for the extra arguments instead
                // of throwing.
                DaxBaseNode? argumentAnalysis = analyses != null && i + offset < analyses.Count ? analyses[i + offset] : null;
                // An empty slot between delimiters is an omitted argument. It has no context, so
                // it gets no origin but can still carry its analysis.
                result[i] = args[i] is DaxParser.DelimitedExprContext delimited && delimited.expr() == null
                    ? Tag(new DaxOmitted(), context: null, analysis: argumentAnalysis)
                    : BuildExpression(args[i], argumentAnalysis);
            }

            return EquatableArray.Create(result);
        }

        private DaxExpression BuildRow(DaxParser.TableConstructorRowContext row)
        {
            if (row.tupleExpr() is { } tuple)
                return BuildTupleOrItem(tuple);
            return row.expr() is { } single ? BuildExpression(single) : new DaxOmitted();
        }

        /// <summary>
        /// A tuple holding exactly one expression item is not a <see cref="DaxTuple"/>: it is the item itself.
        /// Only any other tuple is a tuple node.
        /// </summary>
        private DaxExpression BuildTupleOrItem(DaxParser.TupleExprContext tuple)
        {
            IReadOnlyList<ParserRuleContext> items = tuple.AsList();
            // A single expression item is unwrapped so "(x) IN T" and "x IN T" build the same
            // tree. A single item that is not an expression still becomes a tuple.
            if (items.Count == 1 && items[0] is DaxParser.ExprContext item)
                return BuildExpression(item);
            return Tag(new DaxTuple(BuildArguments(items, analyses: null)), context: tuple, analysis: null);
        }

        private static DaxMeasureRef BuildMeasureRef(DaxParser.ColumnOrMeasureContext reference) =>
            new(reference.tableOrVariable()?.GetText(), reference.COLUMN_OR_MEASURE().GetText());

        /// <summary>An identifier the visitor rewrote: a parameter reference, a keyword written as a table, or a named table.</summary>
        private DaxExpression BuildName(DaxParser.TableOrVariableContext name, DaxBaseNode? analysis)
        {
            // A parameter reference is a variable reference.
            if (analysis?.ParamRefNode != null)
                return new DaxVariableRef(name.GetText());

            if (analysis is KeywordNode)
                return new DaxKeyword(KeywordText(name));

            // A table reference with a visual-calculation axis is a keyword; any other is a table.
            if (analysis is TableRefNode { Axis: not null })
                return new DaxKeyword(KeywordText(name));
            if (analysis is TableRefNode)
                return new DaxTableRef(name.GetText());
            if (analysis is VariableRefNode or UdfParamPassByRefNode)
                return new DaxVariableRef(name.GetText());
            if (analysis is CalendarRefNode)
                return new DaxTableRef(name.GetText());

            // A quoted table is always a table; elsewhere a keyword the grammar allows as a table is that keyword.
            if (name.Start.Type == DaxParser.QTABLEIDENTIFIER)
                return new DaxTableRef(name.GetText());
            return name.keyword() != null ? new DaxKeyword(KeywordText(name)) : new DaxTableRef(name.GetText());
        }

        /// <summary>The keyword inside a <c>tableOrVariable</c> context, by its keyword tokens: its own text.</summary>
        private static string KeywordText(ParserRuleContext context) =>
            string.Join(" ", Terminals(context).Select(t => t.Text));

        private static IEnumerable<IToken> Terminals(IParseTree tree)
        {
            if (tree is ITerminalNode node)
            {
                yield return node.Symbol;
                yield break;
            }

            for (int i = 0; i < tree.ChildCount; i++)
            {
                foreach (var token in Terminals(tree.GetChild(i)))
                    yield return token;
            }
        }

        private DaxExpression BuildLiteral(DaxParser.LiteralContext literal)
        {
            // A negated number is lexed as MINUS then the number, so the last token carries the
            // type and the first carries the sign.
            IToken token = literal.Stop ?? literal.Start;
            bool negated = literal.Start.Type == DaxParser.MINUS;
            switch (token.Type)
            {
                case DaxParser.TRUE:
                case DaxParser.FALSE:
                    return new DaxBoolean(token.Type == DaxParser.TRUE);
                case DaxParser.STRING_LITERAL:
                    return new DaxString(token.Text);
                case DaxParser.INTEGER_LITERAL:
                case DaxParser.REAL_LITERAL:
                    // A decimal comma is written with a point, so "1,5" and "1.5" give the same
                    // number text.
                    string number = token.Text.Replace(',', '.');
                    return new DaxNumber(negated ? "-" + number : number);
                case DaxParser.DATETIME_LITERAL:
                    // Only the three ISO shapes are accepted, with the invariant culture, so the
                    // result never depends on the machine's culture; any other date text stays
                    // atomic verbatim.
                    return DateTime.TryParseExact(token.Text, IsoDateFormats, CultureInfo.InvariantCulture,
                        DateTimeStyles.None, out DateTime moment)
                        ? new DaxDate(moment)
                        : Verbatim(literal, isAtomic: true);  // a date literal in no ISO form
                default: return Verbatim(literal, isAtomic: true);
            }
        }

        private DaxVarDeclaration BuildVarDeclaration(DaxParser.VarDeclarationContext declaration) =>
            Tag(new DaxVarDeclaration(declaration.tableOrVariable().GetText(), BuildValue(declaration, declaration.expr())),
                context: declaration, analysis: Lookup(declaration));

        /// <summary>A value's expression: verbatim when the owner has no expression.</summary>
        private DaxExpression BuildValue(ParserRuleContext owner, DaxParser.ExprContext? expr) =>
            expr != null ? BuildExpression(expr) : Verbatim(owner);

        // ----- Statements ------------------------------------------------------------------

        private DaxQuery BuildQuery(DaxParser.QueryExprContext query)
        {
            // Every rule child of the DEFINE block is one item; terminal tokens such as the
            // keyword itself are skipped.
            var definitions = (query.defineBlock()?.children ?? [])
                .OfType<ParserRuleContext>()
                .Select(BuildDefinition)
                .ToEquatableArray();
            var evaluates = query.evaluateExpr().Select(BuildEvaluate).ToEquatableArray();
            return Tag(new DaxQuery(definitions, evaluates), context: query, analysis: Lookup(query));
        }

        /// <summary>
        /// A DEFINE item keeps its own shape even when a sub-expression is broken: the statement's identity is intact
        /// around the gap. Only a broken item, a table with a visual shape, or an unknown item is wholly verbatim.
        /// </summary>
        private DaxDefinition BuildDefinition(ParserRuleContext item)
        {
            // A broken item is checked before its type, so even a well-formed kind becomes
            // verbatim once an error is charged to it.
            if (broken.Contains(item))
                return Tag(new DaxDefineVerbatim(VerbatimText(item)), context: item, analysis: Lookup(item));

            DaxDefinition definition = item switch
            {
                DaxParser.VarDeclarationContext var =>
                    new DaxDefineVar(var.tableOrVariable().GetText(), BuildValue(var, var.expr())),
                DaxParser.MeasureDeclarationContext measure =>
                    new DaxDefineMeasure(measure.tableOrVariable().GetText(), measure.objName.Text, BuildValue(measure, measure.expr())),
                DaxParser.ColumnDeclarationContext column =>
                    new DaxDefineColumn(
                        column.columnDeclarationName().tableOrVariable().GetText(),
                        column.columnDeclarationName().objName.Text,
                        BuildValue(column, column.expr())),
                // A table with a visual shape definition is not an expression: verbatim.
                DaxParser.TableDeclarationContext table when table.visualShapeDefinition() == null =>
                    new DaxDefineTable(table.tableOrVariable().GetText(), BuildValue(table, table.expr())),
                DaxParser.FunctionDeclarationContext udf
                    when udf.udfExpr() is { } udfExpr =>
                    new DaxDefineFunction(udf.function().GetText(), BuildFunctionDefinition(udfExpr)),
                _ => new DaxDefineVerbatim(VerbatimText(item))
            };
            return Tag(definition, context: item, analysis: Lookup(item));
        }

        private DaxEvaluate BuildEvaluate(DaxParser.EvaluateExprContext evaluate)
        {
            var orders = (evaluate.orderByBlock()?.orderByExpression() ?? [])
                .Select(item => Tag(
                    new DaxOrderByItem(BuildValue(item, item.expr()),
                                       item.DESC() != null ? true : (item.ASC() != null ? false : null)),
                    context: item, analysis: Lookup(item)))
                .ToEquatableArray();
            var startAt = (evaluate.startAtBlock()?.expr() ?? [])
                .Select(e => BuildExpression(e))
                .ToEquatableArray();
            return Tag(new DaxEvaluate(BuildValue(evaluate, evaluate.expr()), orders, startAt),
                context: evaluate, analysis: Lookup(evaluate));
        }

        private DaxFunctionDefinition BuildFunctionDefinition(DaxParser.UdfExprContext udf)
        {
            var parameters = (udf.udfParamList()?.udfParam() ?? [])
                .Select(BuildParameter)
                .ToEquatableArray();
            return Tag(new DaxFunctionDefinition(parameters, BuildValue(udf, udf.expr())),
                context: udf, analysis: Lookup(udf));
        }

        private DaxParameter BuildParameter(DaxParser.UdfParamContext parameter)
        {
            UdfParamSpec? spec = parameter.udfParamSpec() is { } specs
                ? new UdfParamSpec(
                    ParseEnum(specs.udfParamType(), ParamType.NotSpecified),
                    ParseEnum(specs.udfParamSubType(), ParamSubType.NotSpecified),
                    ParseEnum(specs.udfParamEvalKind(), EvalKind.NotSpecified))
                : null;
            DaxExpression? defaultExpr =
                parameter.defaultExpr is { } def ? BuildExpression(def) : null;
            return Tag(new DaxParameter(parameter.tableOrVariable().GetText(), spec, defaultExpr),
                context: parameter, analysis: Lookup(parameter));
        }

        private static T ParseEnum<T>(ParserRuleContext? context, T notSpecified) where T : struct, Enum =>
            context != null && Enum.TryParse(context.GetText(), ignoreCase: true, out T value) ? value : notSpecified;

        // ----- Indexing and provenance ----------------------------------------------------

        private DaxBaseNode? Lookup(ParserRuleContext context) =>
            analysisByContext.TryGetValue(context, out DaxBaseNode? node) ? node : null;

        /// <summary>
        /// Tags a node with its origin and its analysis, and records the node in the reverse index. A node with
        /// neither an origin nor an analysis is returned unchanged.
        /// </summary>
        private T Tag<T>(T node, ParserRuleContext? context, DaxBaseNode? analysis) where T : DaxSyntaxNode
        {
            DaxOrigin? origin = context != null ? OriginOf(context) : null;
            // Syntax nodes are records, so tagging produces a copy. A node with neither origin nor
            // analysis is left as it came, which keeps an untagged node equal to a freshly built
            // one.
            if (origin != null || analysis != null)
                node = (T)((DaxSyntaxNode)node with { Origin = origin, Analysis = analysis });

            // TryAdd keeps the first syntax node mapped for an analysis. The outermost wrapper is
            // tagged after its inner node only when the same analysis reaches both, so the reverse
            // index points at whichever call tagged it first.
            if (analysis != null)
                syntaxByAnalysis.TryAdd(analysis, node);
            return node;
        }

        private DaxOrigin? OriginOf(ParserRuleContext context)
        {
            IToken stop = context.Stop ?? context.Start;
            // An empty context (for example one the parser made during error recovery) has a stop
            // token before its start, so no origin is recorded. The end offset is exclusive: a
            // span of tokens at 4..9 gives an origin of 4 to 10.
            return context.Start != null && stop.StopIndex >= context.Start.StartIndex
                ? new DaxOrigin(source, context.Start.StartIndex, stop.StopIndex + 1)
                : null;
        }

        private DaxVerbatim Verbatim(ParserRuleContext context, bool isAtomic = false) =>
            new(VerbatimText(context), isAtomic);

        private string SourceText(ParserRuleContext context) => OriginOf(context)?.Text ?? string.Empty;

        /// <summary>A subtree's source text, brought to English: a verbatim gap is presented in the model locale, like every syntax node.</summary>
        private string VerbatimText(ParserRuleContext context) =>
            DaxEmitter.ConvertLocale(SourceText(context), LocaleOf(context), DaxLocale.US);
    }
}
