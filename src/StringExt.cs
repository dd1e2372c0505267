using System;

/// <summary>
///  Extensions for System.String.
/// </summary>
public static class StringExt{

    /// <summary>
    /// Ises the null or empty.
    /// </summary>
    /// <returns>
    /// The null or empty.
    /// </returns>
    /// <param name='self'>
    /// Self.
    /// </param>
    public static bool IsNullOrEmpty(this string self){
        // Works on a null reference, because an extension call is a static call.
        return string.IsNullOrEmpty(self);
    }
}
