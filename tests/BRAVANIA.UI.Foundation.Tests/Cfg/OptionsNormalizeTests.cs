/*
 * Checks that Normalize on ThemeUiOptions and UnitSystemOptions trims text values and replaces
 * blank ones with defaults.
 */
using BRAVANIA.UI.Foundation.Cfg;

namespace BRAVANIA.UI.Foundation.Tests.Cfg;

public class OptionsNormalizeTests
{
    [Fact]
    public void ThemeOptionsFallBackOnBlankAndKeepOtherFontsTrimmed()
    {
        // Two spaces count as blank, so the font falls back to DefaultUiFontFamily instead of
        // becoming empty.
        var blank = new ThemeUiOptions { UiFontFamily = "  " };
        blank.Normalize();
        Assert.Equal(ThemeUiOptions.DefaultUiFontFamily, blank.UiFontFamily);

        var custom = new ThemeUiOptions { UiFontFamily = " Consolas " };
        custom.Normalize();
        Assert.Equal("Consolas", custom.UiFontFamily);
    }

    [Fact]
    public void UnitOptionsFallBackOnBlankAndKeepOtherUnitsTrimmed()
    {
        // Empty, null and a lone tab are each blank; the expected fallbacks are Pa, Celsius and
        // mm.
        var options = new UnitSystemOptions { PressureUnit = "", TemperatureUnit = null!, LengthUnit = "\t" };
        options.Normalize();
        Assert.Equal(("Pa", "Celsius", "mm"), (options.PressureUnit, options.TemperatureUnit, options.LengthUnit));

        // Leading, trailing and both-side spaces are trimmed, and the chosen units are kept.
        options = new UnitSystemOptions { PressureUnit = " bar ", TemperatureUnit = " Kelvin", LengthUnit = "um " };
        options.Normalize();
        Assert.Equal(("bar", "Kelvin", "um"), (options.PressureUnit, options.TemperatureUnit, options.LengthUnit));
    }
}
