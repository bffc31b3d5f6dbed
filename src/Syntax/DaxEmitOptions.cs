using System;
using System.Collections.Generic;
using Dax.Analyzer.Internal;

namespace Dax.Analyzer.Syntax;

/// <summary>Options for rendering <see cref="DaxSyntaxNode"/>s to DAX text.</summary>
internal sealed record DaxEmitOptions
{
    /// <summary>The output's list and decimal separator convention.</summary>
    public DaxLocale Locale { get; init; }

    /// <summary>
    /// Trees whose own nodes are copied from their source text rather than rendered.
    /// </summary>
    public IReadOnlyList<DaxSyntaxTree> PreserveSourceOf { get; init; } = Array.Empty<DaxSyntaxTree>();

    /// <summary>When true, records a <see cref="DaxEmittedSpan"/> for every emitted node.</summary>
    public bool RecordSpans { get; init; }

    /// <summary>
    /// Default leaves Locale at the default value of DaxLocale, preserves no source trees and
    /// records no spans.
    /// </summary>
    public static DaxEmitOptions Default { get; } = new();
}
