/*
 * Wraps an ImmutableArray so that two arrays are equal when their elements are equal in order,
 * which lets records holding child lists compare by content. Every member reads through Items, so
 * a default struct behaves as an empty array. Instances come from the constructor, the implicit
 * conversion, collection expressions or ToEquatableArray.
 */
using System.Collections;
using System.Collections.Immutable;
using System.Runtime.CompilerServices;

namespace Dax.Analyzer.Syntax;

/// <summary>
/// An immutable array with element-wise equality, for use as a member of records.
/// </summary>
[CollectionBuilder(typeof(EquatableArray), nameof(EquatableArray.Create))]
internal readonly struct EquatableArray<T> : IEquatable<EquatableArray<T>>, IReadOnlyList<T>
{
    // A default (uninitialized) array reads as empty
    private readonly ImmutableArray<T> items;
    public EquatableArray(ImmutableArray<T> items) => this.items = items;

    /// <summary>
    /// A default struct has no backing array, so an empty one is used instead; this is also why
    /// default equals an empty array.
    /// </summary>
    public ImmutableArray<T> Items => items.IsDefault ? [] : items;

    public bool IsEmpty => Count == 0;

    public bool Equals(EquatableArray<T> other)
    {
        ImmutableArray<T> left = Items, right = other.Items;

        // Comparing lengths first ends the check early; [a] and [a, b] differ without comparing
        // any elements.
        if (left.Length != right.Length)
            return false;

        // For syntax nodes this uses record equality, which ignores Origin and Analysis.
        EqualityComparer<T> comparer = EqualityComparer<T>.Default;

        for (int i = 0; i < left.Length; i++)
        {
            if (!comparer.Equals(left[i], right[i]))
                return false;
        }

        return true;
    }

    public override bool Equals(object? obj) => obj is EquatableArray<T> other && Equals(other);

    public override int GetHashCode()
    {
        // Elements are hashed in order, so arrays that are equal get equal hashes.
        HashCode hash = new();

        foreach (T item in Items)
            hash.Add(item);

        return hash.ToHashCode();
    }

    public override string ToString() => "[" + string.Join(", ", Items) + "]";

    public int Count => Items.Length;
    /// <summary>
    /// An out-of-range index throws from ImmutableArray, even on a default struct.
    /// </summary>
    public T this[int index] => Items[index];

    public ImmutableArray<T>.Enumerator GetEnumerator() => Items.GetEnumerator();

    IEnumerator<T> IEnumerable<T>.GetEnumerator() => ((IEnumerable<T>)Items).GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => ((IEnumerable)Items).GetEnumerator();

    public static bool operator ==(EquatableArray<T> left, EquatableArray<T> right) => left.Equals(right);

    public static bool operator !=(EquatableArray<T> left, EquatableArray<T> right) => !left.Equals(right);

    public static implicit operator EquatableArray<T>(ImmutableArray<T> items) => new(items);
}

/// <summary>Creation helpers for <see cref="EquatableArray{T}" />.</summary>
internal static class EquatableArray
{
    // Lets C#12 collection expressions create an EquatableArray<T> directly
    public static EquatableArray<T> Create<T>(ReadOnlySpan<T> items) => new(ImmutableArray.Create(items));
    /// <summary>
    /// Copies the sequence once, so later changes to the source do not affect the result.
    /// </summary>
    public static EquatableArray<T> ToEquatableArray<T>(this IEnumerable<T> items) => new(ImmutableArray.CreateRange(items));
}
