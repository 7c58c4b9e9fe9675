// Stand-in for the PreciseLocale plugin (device locale): reads the LANG environment variable.
using System;

public static class PreciseLocale
{
    /// <summary>
    /// The locale id without encoding or modifier: "de_DE.UTF-8" gives "de_DE"; "C", "POSIX",
    /// "C.UTF-8", empty or unset give "".
    /// </summary>
    public static string GetLanguageID()
    {
        string lang = Environment.GetEnvironmentVariable("LANG") ?? string.Empty;
        int cut = lang.IndexOfAny(new[] { '.', '@' });
        if (cut >= 0) lang = lang.Substring(0, cut);
        return lang == "C" || lang == "POSIX" ? string.Empty : lang;
    }
}
