/*
 * Holds the current and base text of one localization key in seven languages, and gives resource
 * categories a display label. LocalizationResourceEntry keeps a pair of values per language.
 * HasOverride compares the pair after trimming both, and HasOverrides checks that for all seven
 * languages. LocalizationCategoryDescriptor finds its DisplayName in a fixed case-insensitive
 * table. If that fails, it tries the segment after the last dot, and then falls back to the raw
 * category.
 */
namespace BRAVANIA.UI.Foundation.Localization;

/// <summary>
/// Each language has a pair of properties: the plain one is compared against its Base counterpart
/// to decide whether the key is overridden for that language.
/// </summary>
public sealed class LocalizationResourceEntry
{
    public string Key { get; set; } = string.Empty;
    public string ZhCn { get; set; } = string.Empty;
    public string ZhTw { get; set; } = string.Empty;
    public string EnUs { get; set; } = string.Empty;
    public string JaJp { get; set; } = string.Empty;
    public string KoKr { get; set; } = string.Empty;
    public string ViVn { get; set; } = string.Empty;
    public string ThTh { get; set; } = string.Empty;

    public string BaseZhCn { get; set; } = string.Empty;
    public string BaseZhTw { get; set; } = string.Empty;
    public string BaseEnUs { get; set; } = string.Empty;
    public string BaseJaJp { get; set; } = string.Empty;
    public string BaseKoKr { get; set; } = string.Empty;
    public string BaseViVn { get; set; } = string.Empty;
    public string BaseThTh { get; set; } = string.Empty;

    public bool HasOverrides =>
        HasOverride(Language.zh_CN) ||
        HasOverride(Language.zh_TW) ||
        HasOverride(Language.en_US) ||
        HasOverride(Language.ja_JP) ||
        HasOverride(Language.ko_KR) ||
        HasOverride(Language.vi_VN) ||
        HasOverride(Language.th_TH);

    /// <summary>
    /// Any Language value outside the seven handled cases reads as an empty string, so HasOverride
    /// reports false for it.
    /// </summary>
    public string GetValue(Language language) =>
        language switch
        {
            Language.zh_CN => ZhCn,
            Language.zh_TW => ZhTw,
            Language.en_US => EnUs,
            Language.ja_JP => JaJp,
            Language.ko_KR => KoKr,
            Language.vi_VN => ViVn,
            Language.th_TH => ThTh,
            _ => string.Empty
        };

    public string GetBaseValue(Language language) =>
        language switch
        {
            Language.zh_CN => BaseZhCn,
            Language.zh_TW => BaseZhTw,
            Language.en_US => BaseEnUs,
            Language.ja_JP => BaseJaJp,
            Language.ko_KR => BaseKoKr,
            Language.vi_VN => BaseViVn,
            Language.th_TH => BaseThTh,
            _ => string.Empty
        };

    /// <summary>
    /// Stores the trimmed value, with null becoming empty; a language outside the seven cases is
    /// ignored without error.
    /// </summary>
    public void SetValue(Language language, string? value)
    {
        var safe = Normalize(value);
        switch (language)
        {
            case Language.zh_CN:
                ZhCn = safe;
                break;
            case Language.zh_TW:
                ZhTw = safe;
                break;
            case Language.en_US:
                EnUs = safe;
                break;
            case Language.ja_JP:
                JaJp = safe;
                break;
            case Language.ko_KR:
                KoKr = safe;
                break;
            case Language.vi_VN:
                ViVn = safe;
                break;
            case Language.th_TH:
                ThTh = safe;
                break;
        }
    }

    public void SetBaseValue(Language language, string? value)
    {
        var safe = Normalize(value);
        switch (language)
        {
            case Language.zh_CN:
                BaseZhCn = safe;
                break;
            case Language.zh_TW:
                BaseZhTw = safe;
                break;
            case Language.en_US:
                BaseEnUs = safe;
                break;
            case Language.ja_JP:
                BaseJaJp = safe;
                break;
            case Language.ko_KR:
                BaseKoKr = safe;
                break;
            case Language.vi_VN:
                BaseViVn = safe;
                break;
            case Language.th_TH:
                BaseThTh = safe;
                break;
        }
    }

    /// <summary>
    /// An override is a non-blank current value that differs ordinally from the base once both are
    /// trimmed. For example, current " Start " with base "Start" trims to equal and is no override,
    /// while current "Go" is one. A blank current value is never an override, even when the base is
    /// non-empty.
    /// </summary>
    public bool HasOverride(Language language)
    {
        var value = Normalize(GetValue(language));
        var baseValue = Normalize(GetBaseValue(language));
        return !string.IsNullOrWhiteSpace(value) && !string.Equals(value, baseValue, StringComparison.Ordinal);
    }

    /// <summary>
    /// Shared by the setters and HasOverride so that stored and compared text are both trimmed and
    /// never null.
    /// </summary>
    private static string Normalize(string? value) => value?.Trim() ?? string.Empty;
}

public sealed class LocalizationCategoryDescriptor
{
    /// <summary>
    /// Lookup ignores case, so "camera" and "Camera" resolve to the same display name.
    /// </summary>
    private static readonly Dictionary<string, string> DisplayNames = new(StringComparer.OrdinalIgnoreCase)
    {
        ["Alarm"] = "报警",
        ["AlarmMgmt"] = "报警管理",
        ["Analytics"] = "数据分析",
        ["App"] = "应用程序",
        ["Automation"] = "自动化",
        ["Camera"] = "相机",
        ["Comm"] = "通讯",
        ["Config"] = "配置",
        ["Controls"] = "通用控件",
        ["DeviceRuntime"] = "设备运行",
        ["Dialog"] = "对话框",
        ["Flow"] = "流程",
        ["FlowCanvas"] = "流程画布",
        ["Governance"] = "控件治理",
        ["Help"] = "帮助",
        ["HomePage"] = "首页",
        ["Host"] = "宿主",
        ["Log"] = "日志",
        ["LogCenter"] = "日志中心",
        ["Main"] = "主窗口",
        ["Motion"] = "运动控制",
        ["NodeProp"] = "节点属性",
        ["OpLog"] = "操作日志",
        ["Point"] = "点位",
        ["Process"] = "工艺流程",
        ["Recipe"] = "配方",
        ["RecipeList"] = "配方库",
        ["RecycleBin"] = "回收站",
        ["Security"] = "安全权限",
        ["SignalTower"] = "信号塔",
        ["Trajectory"] = "轨迹",
        ["User"] = "用户",
        ["Variable"] = "变量",
        ["VarEditor"] = "变量编辑器"
    };

    public string Category { get; set; } = string.Empty;
    public string DisplayName => GetDisplayName(Category);
    /// <summary>
    /// Both flags are plain settable state; unlike the entry's HasOverrides, nothing here computes
    /// them.
    /// </summary>
    public bool HasBaseResource { get; set; }
    public bool HasOverrides { get; set; }
    /// <summary>
    /// Returns the display name, so anything that renders the item through ToString shows the label
    /// instead of the raw category.
    /// </summary>
    public override string ToString() => DisplayName;

    private static string GetDisplayName(string category)
    {
        if (string.IsNullOrWhiteSpace(category))
        {
            return string.Empty;
        }

        if (DisplayNames.TryGetValue(category, out var displayName))
        {
            return displayName;
        }

        // Falls back to the segment after the last dot, so "Tools.Camera" resolves through the
        // alias "Camera". A trailing dot, as in "Tools.", skips this step because nothing follows
        // it.
        var lastSeparator = category.LastIndexOf('.');
        if (lastSeparator >= 0 && lastSeparator < category.Length - 1)
        {
            var alias = category[(lastSeparator + 1)..];
            if (DisplayNames.TryGetValue(alias, out displayName))
            {
                return displayName;
            }
        }

        // Unknown categories are shown as given.
        return category;
    }
}
