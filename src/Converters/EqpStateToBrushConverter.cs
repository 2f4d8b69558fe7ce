/*
 * Picks a brush for each EquipmentState by looking up theme resources in the running application,
 * falling back to a fixed system brush when none is found. Resetting always uses a fixed frozen
 * orange brush. Unknown states and values that are not states get the disabled-text brush.
 */
using System;
using System.Globalization;
using BRAVANIA.Equipment.States;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace BRAVANIA.UI.Foundation.Converters;

/// <summary>
/// Maps Equipment State to a computed UI brush.
/// </summary>
[ValueConversion(typeof(EquipmentState), typeof(Brush))]
public sealed class EqpStateToBrushConverter : IValueConverter
{
    /// <summary>
    /// Built once and frozen, so the one instance can be shared across bindings and threads.
    /// </summary>
    private static readonly Brush ResettingBrush = CreateFrozen(Color.FromRgb(0xFB, 0x92, 0x3C));

    /// <summary>
    /// Singleton instance for XAML usage.
    /// </summary>
    public static readonly EqpStateToBrushConverter Instance = new();

    /// <inheritdoc />
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is EquipmentState eqpState)
        {
            return eqpState switch
            {
                EquipmentState.Executing => GetThemeBrush("Brush.State.Success", Brushes.LimeGreen),    // Green
                EquipmentState.Init => GetThemeBrush("Brush.Accent", Brushes.DodgerBlue),              // Blue
                EquipmentState.Paused => GetThemeBrush("Brush.State.Warning", Brushes.Goldenrod),      // Yellow
                EquipmentState.Alarm => GetThemeBrush("Brush.State.Danger", Brushes.IndianRed),         // Red
                EquipmentState.Resetting => ResettingBrush,                       // Orange
                EquipmentState.Ready => GetThemeBrush("Brush.Text.Secondary", Brushes.Gray),            // Gray
                EquipmentState.Disconnected => GetThemeBrush("Brush.Text.Disabled", Brushes.DimGray),   // Dark Gray
                _ => GetThemeBrush("Brush.Text.Disabled", Brushes.DimGray)                              // Default
            };
        }

        return GetThemeBrush("Brush.Text.Disabled", Brushes.DimGray); // Default for unknown state
    }

    /// <inheritdoc />
    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Looks up resources through Application.Current, so the fallback is returned when there is no
    /// application or the resource is not a Brush. The lookup runs on every conversion, so a theme
    /// change takes effect on the next binding update.
    /// </summary>
    private static Brush GetThemeBrush(string resourceKey, Brush fallback)
    {
        return Application.Current?.TryFindResource(resourceKey) as Brush ?? fallback;
    }

    private static Brush CreateFrozen(Color color)
    {
        var brush = new SolidColorBrush(color);
        // Checked first because Freeze throws on a brush that cannot be frozen.
        if (brush.CanFreeze)
        {
            brush.Freeze();
        }

        return brush;
    }
}
