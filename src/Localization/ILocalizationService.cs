using System;

namespace BRAVANIA.UI.Foundation.Localization;

/// <summary>
/// 国际化服务接口
/// </summary>
public interface ILocalizationService
{
    /// <summary>
    /// 当前语言
    /// </summary>
    Language CurrentLanguage { get; }

    /// <summary>
    /// 设置当前语言
    /// </summary>
    /// <param name="language">语言</param>
    void SetLanguage(Language language);

    /// <summary>
    /// 获取本地化文本
    /// </summary>
    /// <param name="key">文本键</param>
    /// <param name="defaultValue">key 不存在时的返回值</param>
    /// <returns>本地化文本</returns>
    string GetText(string key, string? defaultValue = null);

    /// <summary>
    /// 获取指定分类的本地化文本
    /// </summary>
    /// <param name="category">资源分类</param>
    /// <param name="key">文本键</param>
    /// <param name="defaultValue">key 不存在时的返回值</param>
    /// <returns>本地化文本</returns>
    string GetText(string category, string key, string? defaultValue = null);

    /// <summary>
    /// 加载多语言文件
    /// </summary>
    void LoadLanguageFiles();

    /// <summary>
    /// 注册翻译
    /// </summary>
    /// <param name="key">文本键</param>
    /// <param name="language">语言</param>
    /// <param name="value">翻译值</param>
    void RegisterTranslation(string key, Language language, string value);

    /// <summary>
    /// 导出语言文件
    /// </summary>
    /// <param name="category">资源分类</param>
    /// <param name="filePath">导出路径</param>
    void ExportLanguageFile(string category, string filePath);

    /// <summary>
    /// 注册资源程序集。
    /// </summary>
    /// <param name="prefix">资源前缀</param>
    /// <param name="assembly">资源所在的程序集</param>
    void RegisterResourceProvider(string prefix, System.Reflection.Assembly assembly);

    /// <summary>
    /// 批量注册指定前缀对应的资源程序集。
    /// </summary>
    /// <param name="prefix">资源前缀</param>
    /// <param name="assembly">资源所在的程序集</param>
    void RegisterResourceProviders(string prefix, System.Reflection.Assembly assembly);

    /// <summary>
    /// 语言变更事件
    /// </summary>
    event EventHandler<Language>? LanguageChanged;
}
