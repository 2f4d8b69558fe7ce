namespace BRAVANIA.UI.Foundation.Localization;

/// <summary>
/// 支持的语言类型
/// 枚举值与资源JSON文件夹名一一对应（下划线形式）
/// </summary>
public enum Language
{
    /// <summary>简体中文</summary>
    zh_CN,

    /// <summary>繁体中文（台湾）</summary>
    zh_TW,

    /// <summary>英语（美国）</summary>
    en_US,

    /// <summary>日语（日本）</summary>
    ja_JP,

    /// <summary>韩语（韩国）</summary>
    ko_KR,

    /// <summary>越南语（越南）</summary>
    vi_VN,

    /// <summary>泰语（泰国）</summary>
    th_TH,
}
