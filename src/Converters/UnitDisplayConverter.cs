/*
 * Formats a multi-binding of value, source unit and optional unit service as "value unit" text
 * with three decimals. The service comes from the third binding value or else from
 * UnitDisplayConverterContext.Current; without either, the value is shown in its source unit.
 */
using System;
using System.Globalization;
using BRAVANIA.Plugin.SDK.Units;
using System.Windows.Data;

namespace BRAVANIA.UI.Foundation.Converters;

/// <summary>
/// Converts a raw numeric value plus source unit into the current display unit string.
/// </summary>
public sealed class UnitDisplayConverter : IMultiValueConverter
{
    public static readonly UnitDisplayConverter Instance = new();

    public object Convert(object?[] values, Type targetType, object? parameter, CultureInfo culture)
    {
        // A missing or non-double first value is shown as its own text, or as empty when it is
        // null or absent; ints are not converted.
        if (values.Length == 0 || values[0] is not double value)
        {
            return values.Length == 0 ? string.Empty : values[0]?.ToString() ?? string.Empty;
        }

        var sourceUnit = values.Length > 1 ? values[1]?.ToString() : null;
        var service = ResolveService(values, parameter);
        if (service is null)
        {
            return FormatFallback(value, sourceUnit);
        }

        var converted = service.FormatForDisplay(value, sourceUnit);
        // Trim drops the trailing space when the unit is empty, so 1.5 with unit "" gives "1.500".
        return $"{converted.Value:F3} {converted.Unit}".Trim();
    }

    public object?[] ConvertBack(object? value, Type[] targetTypes, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// The parameter is not read; a service passed in values[2] wins over the ambient one.
    /// </summary>
    private static IUnitSystemService? ResolveService(object?[] values, object? parameter)
    {
        if (values.Length > 2 && values[2] is IUnitSystemService explicitService)
        {
            return explicitService;
        }

        return UnitDisplayConverterContext.Current;
    }

    /// <summary>
    /// For example, 101325 with "Pa" gives "101325.000 Pa", and with no unit just "101325.000".
    /// </summary>
    private static string FormatFallback(double value, string? sourceUnit)
    {
        return string.IsNullOrWhiteSpace(sourceUnit)
            ? value.ToString("F3", CultureInfo.CurrentCulture)
            : $"{value:F3} {sourceUnit}";
    }
}
