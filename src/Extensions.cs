using System.Collections.Generic;

/// <summary>
/// Extension methods the game calls on strings and lists.
/// </summary>
public static class Extensions
{
    /// <summary>
    /// The text of this localization term in the current language (I2 Localization).
    /// </summary>
    public static string Localized(this string term)
    {
        return I2.Loc.ScriptLocalization.Get(term);
    }

    /// <summary>
    /// Shuffles the list in place (see Utils.ListShuffle).
    /// </summary>
    public static void ListShuffle<T>(this IList<T> list)
    {
        Utils.ListShuffle(list);
    }
}
