/*
 * Theme settings stored under the "Theme" config path, with display metadata for a settings
 * editor; Normalize restores the default font when the stored name is blank.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using BRAVANIA.Core.Cfg;
using BRAVANIA.Plugin.SDK.Settings;

namespace BRAVANIA.UI.Foundation.Cfg;

[CfgPath("Theme")]
public sealed class ThemeUiOptions
{
    public const string DefaultUiFontFamily = "Microsoft YaHei";

    [Display(Name = "Theme.Settings.TouchMode", GroupName = "Theme.Group.Display", Order = 10)]
    public bool TouchModeEnabled { get; set; }

    [Display(Name = "Theme.Settings.UiFontFamily", GroupName = "Theme.Group.Display", Order = 20)]
    [SettingsOptions(new[] { "Microsoft YaHei", "Microsoft YaHei UI", "SimSun", "SimHei", "KaiTi", "Segoe UI" })]
    public string UiFontFamily { get; set; } = DefaultUiFontFamily;

    /// <summary>
    /// Marked non-browsable, so editors that honour Browsable skip it.
    /// </summary>
    [Browsable(false)]
    public string ColorMode { get; set; } = "Light";

    /// <summary>
    /// A null, empty or whitespace font becomes Microsoft YaHei, and any other name only has its
    /// outer spaces trimmed, so " SimHei " becomes "SimHei"; the other properties are left
    /// untouched.
    /// </summary>
    public void Normalize()
    {
        UiFontFamily = string.IsNullOrWhiteSpace(UiFontFamily)
            ? DefaultUiFontFamily
            : UiFontFamily.Trim();
    }
}
