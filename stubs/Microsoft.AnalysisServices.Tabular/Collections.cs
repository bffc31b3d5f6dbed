// Stands in for the Tabular Object Model (TOM): the child collections, which keep parent links.
using System.Collections;

namespace Microsoft.AnalysisServices.Tabular;

public class MetadataObjectCollection<T> : IEnumerable<T> where T : MetadataObject
{
    readonly List<T> items = new();
    readonly MetadataObject owner;

    internal MetadataObjectCollection(MetadataObject owner) => this.owner = owner;

    public int Count => items.Count;
    public T this[int index] => items[index];
    public T this[string name] => Find(name) ?? throw new KeyNotFoundException(name);

    public T Find(string name) => items.Find(i => string.Equals((i as NamedMetadataObject)?.Name, name, StringComparison.OrdinalIgnoreCase));
    public bool ContainsName(string name) => Find(name) != null;
    public bool Contains(T item) => items.Contains(item);

    public void Add(T item)
    {
        item.Attach(owner);
        items.Add(item);
    }

    public bool Remove(T item)
    {
        if (!items.Remove(item)) return false;
        item.Detach();
        return true;
    }

    public IEnumerator<T> GetEnumerator() => items.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
