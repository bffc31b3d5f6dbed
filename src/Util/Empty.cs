using System.Collections.Frozen;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Dax.Analyzer.Util;

/// <summary>
/// Class that allows .NET framework to cache an empty instance of a read-only dictionary.
/// </summary>
internal static class Empty<TKey, TValue>
{
    /// <summary>
    /// Shared empty instances let callers avoid allocating a new empty collection on every call.
    /// They cannot be modified.
    /// </summary>
    public static IReadOnlyDictionary<TKey, TValue> Dictionary { get; } =
        ReadOnlyDictionary<TKey, TValue>.Empty;
}

/// <summary>
/// Class that allows .NET framework to cache empty instances of a read-only list and a frozen set.
/// </summary>
internal static class Empty<TValue>
{
    /// <summary>
    /// Returning one shared empty list is only sound because callers cannot change it through
    /// IReadOnlyList.
    /// </summary>
    public static IReadOnlyList<TValue> List { get; } =
        ReadOnlyCollection<TValue>.Empty;
    public static IReadOnlySet<TValue> Set { get; } =
        FrozenSet<TValue>.Empty;
}
