/*
 * Maps EquipmentState to a chip level: Executing to Success, Init to Info, Paused and Resetting to
 * Warning, Alarm to Danger, and Ready, Disconnected, any other state or a non-state value to
 * Neutral. Resetting shares Warning with Paused here, while EqpStateToBrushConverter gives it its
 * own orange.
 */
using System;
using System.Globalization;
using BRAVANIA.Equipment.States;
using System.Windows.Data;

namespace BRAVANIA.UI.Foundation.Converters;

/// <summary>
/// Maps <see cref="EquipmentState"/> to <see cref="BRAVANIAStatusChipLevel"/> for UI rendering.
/// </summary>
[ValueConversion(typeof(EquipmentState), typeof(BRAVANIAStatusChipLevel))]
public sealed class EqpStateToStatusChipLevelConverter : IValueConverter
{
    /// <summary>
    /// Stateless shared instance for XAML.
    /// </summary>
    public static readonly EqpStateToStatusChipLevelConverter Instance = new();

    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is not EquipmentState eqpState)
        {
            return BRAVANIAStatusChipLevel.Neutral;
        }

        return eqpState switch
        {
            EquipmentState.Executing => BRAVANIAStatusChipLevel.Success,
            EquipmentState.Init => BRAVANIAStatusChipLevel.Info,
            EquipmentState.Paused => BRAVANIAStatusChipLevel.Warning,
            EquipmentState.Resetting => BRAVANIAStatusChipLevel.Warning,
            EquipmentState.Alarm => BRAVANIAStatusChipLevel.Danger,
            EquipmentState.Ready => BRAVANIAStatusChipLevel.Neutral,
            EquipmentState.Disconnected => BRAVANIAStatusChipLevel.Neutral,
            _ => BRAVANIAStatusChipLevel.Neutral,
        };
    }

    /// <summary>
    /// ConvertBack throws, so use this converter only in one-way bindings.
    /// </summary>
    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
