/*
 * Unit preferences stored under the "UnitSystem" config path; each property carries display
 * metadata and a fixed option list, and Normalize resets blank values to the same defaults the
 * initializers use.
 */
using System.ComponentModel.DataAnnotations;
using BRAVANIA.Core.Cfg;
using BRAVANIA.Plugin.SDK.Settings;

namespace BRAVANIA.UI.Foundation.Cfg;

[CfgPath("UnitSystem")]
public sealed class UnitSystemOptions
{
    [Display(Name = "UiPreferences.PressureUnit", GroupName = "UiPreferences.Group.Units", Order = 10)]
    [SettingsOptions(new[] { "Pa", "kPa", "Torr", "mTorr" })]
    public string PressureUnit { get; set; } = "Pa";

    [Display(Name = "UiPreferences.TemperatureUnit", GroupName = "UiPreferences.Group.Units", Order = 20)]
    [SettingsOptions(new[] { "Celsius", "Fahrenheit" })]
    public string TemperatureUnit { get; set; } = "Celsius";

    [Display(Name = "UiPreferences.LengthUnit", GroupName = "UiPreferences.Group.Units", Order = 30)]
    [SettingsOptions(new[] { "mm", "inch" })]
    public string LengthUnit { get; set; } = "mm";

    /// <summary>
    /// Only blank values are replaced and the rest are trimmed without being checked against the
    /// option lists, so "kpa" stays "kpa" while "  " becomes "Pa".
    /// </summary>
    public void Normalize()
    {
        PressureUnit = string.IsNullOrWhiteSpace(PressureUnit) ? "Pa" : PressureUnit.Trim();
        TemperatureUnit = string.IsNullOrWhiteSpace(TemperatureUnit) ? "Celsius" : TemperatureUnit.Trim();
        LengthUnit = string.IsNullOrWhiteSpace(LengthUnit) ? "mm" : LengthUnit.Trim();
    }
}
