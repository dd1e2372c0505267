/*
 * Generic enum helpers: listing every value of an enum type, and testing whether a value has all
 * bits of a flags value set.
 */
using System;
using System.Collections.Generic;
using System.Collections;


/**
 * EnumExt
 */
public static class EnumExt
{
    /**
     * Get values
     */
    public static IEnumerable<T> GetValues<T>()
    {
        return (T[])Enum.GetValues(typeof(T));
    }

    /**
     * Has flags
     */
    public static bool HasFlag<T>(T val, T flags)
    where T : struct, IConvertible
    {
        // Both are widened to long and masked: flags 5 on value 7 gives 7 & 5 = 5, true; flags 0
        // is always true.
        long flags_long = flags.ToInt64(null);
        return (val.ToInt64(null) & flags_long) == flags_long;
    }
}
