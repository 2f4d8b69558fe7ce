using BRAVANIA.Plugin.SDK.Units;

namespace BRAVANIA.UI.Foundation.Converters;

/// <summary>
/// Ambient unit service for <see cref="UnitDisplayConverter"/>; the application sets it.
/// </summary>
public static class UnitDisplayConverterContext
{
    public static IUnitSystemService? Current { get; set; }
}
