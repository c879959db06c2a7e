using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// In the global namespace, so every file sees ForEach whatever its usings.
/// </summary>
public static class SequenceExtensions
{
    /// <summary>
    /// Runs the action on each item at once and returns the items, so a query can go on.
    /// </summary>
    public static IEnumerable<T> ForEach<T>(this IEnumerable<T> items, Action<T> action)
    {
        var list = items.ToList();
        foreach (var item in list)
            action(item);
        return list;
    }
}
