namespace BRAVANIA.Plugin.SDK.Units;

/// <summary>
/// Converts values to the display units the user chose; the application supplies it.
/// </summary>
public interface IUnitSystemService
{
    (double Value, string Unit) FormatForDisplay(double value, string? sourceUnit);
}
