/*
 * Turns an AlarmLevel value, or a string holding its name or localized display text, into a chip
 * level: Error, Critical and Fatal map to Danger, Warning and Info map to their own levels, and
 * anything else maps to Neutral, including null and unknown text. Strings first pass through
 * MapDisplayTextToLevelName, so a localized label shown in the UI converts the same way as the raw
 * enum name.
 */
using System;
using System.Globalization;
using BRAVANIA.Core.Enums;
using BRAVANIA.UI.Foundation.Localization;
using System.Windows.Data;

namespace BRAVANIA.UI.Foundation.Converters;

/// <summary>
/// Maps alarm level display text to <see cref="BRAVANIAStatusChipLevel"/> for UI rendering.
/// </summary>
[ValueConversion(typeof(object), typeof(BRAVANIAStatusChipLevel))]
public sealed class AlarmLevelToStatusChipLevelConverter : IValueConverter
{
    /// <summary>
    /// Shared instance for XAML bindings; the class keeps no state.
    /// </summary>
    public static readonly AlarmLevelToStatusChipLevelConverter Instance = new();

    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        var text = NormalizeLevel(value);
        if (string.IsNullOrEmpty(text))
        {
            return BRAVANIAStatusChipLevel.Neutral;
        }

        // Case is ignored here because NormalizeLevel returns the caller's text unchanged when it
        // matched no level.
        if (text.Equals(nameof(AlarmLevel.Error), StringComparison.OrdinalIgnoreCase) ||
            text.Equals(nameof(AlarmLevel.Critical), StringComparison.OrdinalIgnoreCase) ||
            text.Equals(nameof(AlarmLevel.Fatal), StringComparison.OrdinalIgnoreCase))
        {
            return BRAVANIAStatusChipLevel.Danger;
        }

        if (text.Equals(nameof(AlarmLevel.Warning), StringComparison.OrdinalIgnoreCase))
        {
            return BRAVANIAStatusChipLevel.Warning;
        }

        if (text.Equals(nameof(AlarmLevel.Info), StringComparison.OrdinalIgnoreCase))
        {
            return BRAVANIAStatusChipLevel.Info;
        }

        return BRAVANIAStatusChipLevel.Neutral;
    }

    /// <summary>
    /// One-way only; binding back throws.
    /// </summary>
    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Values that are neither an AlarmLevel nor a string, such as an int, become empty and so
    /// yield Neutral.
    /// </summary>
    private static string NormalizeLevel(object? value)
    {
        var text = value is AlarmLevel alarmLevel
            ? alarmLevel.ToString()
            : value as string;
        return string.IsNullOrEmpty(text) ? string.Empty : MapDisplayTextToLevelName(text);
    }

    private static string MapDisplayTextToLevelName(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return text;
        }

        // Each level name is compared ignoring case, and its text from Loc.T is compared exactly.
        // On a match the canonical name is returned, so a label equal to the translated Warning
        // text gives "Warning".
        foreach (AlarmLevel level in Enum.GetValues(typeof(AlarmLevel)))
        {
            var levelName = level.ToString();
            var displayText = Loc.T($"Controls.AlarmLevel.{levelName}", levelName);
            if (text.Equals(levelName, StringComparison.OrdinalIgnoreCase) ||
                text.Equals(displayText, StringComparison.Ordinal))
            {
                return levelName;
            }
        }

        return text;
    }
}
