/*
 * Turns a part-type string into a one-character badge for one-way WPF bindings, testing
 * case-insensitive keyword substrings in a fixed order where the first match wins.
 */
using System;
using System.Windows.Data;
using System.Globalization;
namespace BRAVANIA.UI.Foundation.Converters { 
[ValueConversion(typeof(string), typeof(string))] 
public sealed class PartTypeToBadgeConverter : IValueConverter 
{ 
    public static readonly PartTypeToBadgeConverter Instance = new PartTypeToBadgeConverter(); 
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) 
    { 
        // A null or non-string value becomes empty, matches no keyword and gets the fallback
        // badge.
        string input = value as string ?? string.Empty; 
        // Order decides overlaps: "CylinderValve" hits this check first and gets the cylinder
        // badge.
        if (Has(input, "Cylinder")) return "缸"; 
        if (Has(input, "Valve")) return "阀"; 
        if (Has(input, "Axis") || Has(input, "Motion")) return "轴"; 
        if (Has(input, "Plasma") || Has(input, "Power") || Has(input, "Heater")) return "源"; 
        if (Has(input, "SignalTower")) return "塔"; 
        if (Has(input, "Vac") || Has(input, "Flow") || Has(input, "Gauge") || Has(input, "Mfc")) return "计"; 
        if (Has(input, "Comm") || Has(input, "Tcp")) return "讯"; 
        return "件"; 
    } 
    /// <summary>
    /// Only one-way bindings work; converting back always throws.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException(); 
    /// <summary>
    /// Ordinal case-insensitive search, so "valve" inside "PneumaticValve" counts as a match.
    /// </summary>
    private static bool Has(string source, string keyword) => source.IndexOf(keyword, StringComparison.OrdinalIgnoreCase) >= 0; 
}
}
