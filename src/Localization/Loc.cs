namespace BRAVANIA.UI.Foundation.Localization;

/// <summary>
/// Ambient localization for code that has no service injected, such as converters. The
/// application sets <see cref="Current"/>.
/// </summary>
public static class Loc
{
    public static ILocalizationService? Current { get; set; }

    /// <summary>
    /// With no service set, the default value is returned.
    /// </summary>
    public static string T(string key, string defaultValue) =>
        Current?.GetText(key, defaultValue) ?? defaultValue;
}
