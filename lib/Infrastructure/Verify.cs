/*
 * Argument checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Alrato.DiG.Infrastructure;

public static class Verify
{
    /// <summary>Throws when the list is null or has no items.</summary>
    public static void NotNullOrEmpty<T>(IEnumerable<T>? list, string name)
    {
        if (list is null) throw new ArgumentNullException(name);
        if (!list.Any()) throw new ArgumentException("不能为空。", name);
    }
}
