/*
 * Keeps values sorted by target. Lookup gives the value at the greatest target not above the given
 * one, or the default below all targets; with entries 5 and 21, target 20 reads 5.
 */
using System.Collections;
using System.Collections.Generic;

public abstract class TargetTable<T> : IEnumerable {
    private readonly SortedList<int, T> entries = new SortedList<int, T>();

    protected void Put(int target, T value) {
        entries[target] = value;
    }

    protected T Lookup(int target) {
        T found = default(T);
        foreach (KeyValuePair<int, T> entry in entries) {
            if (entry.Key > target)
                break;
            found = entry.Value;
        }
        return found;
    }

    public IEnumerator GetEnumerator() {
        return entries.GetEnumerator();
    }
}
