namespace BRAVANIA.UI.Foundation;

using System.Windows;

/// <summary>
/// Provides attached off and on label texts for toggle controls. The defaults are the Chinese
/// characters for "off" and "on", and a Set call can replace them on any element, for example to
/// give English labels. Unset elements read back those defaults.
/// </summary>
public static class ToggleLabels
{
    public static readonly DependencyProperty OffTextProperty =
        DependencyProperty.RegisterAttached("OffText", typeof(string), typeof(ToggleLabels),
            new FrameworkPropertyMetadata("关"));

    public static readonly DependencyProperty OnTextProperty =
        DependencyProperty.RegisterAttached("OnText", typeof(string), typeof(ToggleLabels),
            new FrameworkPropertyMetadata("开"));

    public static string GetOffText(DependencyObject obj) =>
        (string)obj.GetValue(OffTextProperty);

    public static void SetOffText(DependencyObject obj, string value) =>
        obj.SetValue(OffTextProperty, value);

    public static string GetOnText(DependencyObject obj) =>
        (string)obj.GetValue(OnTextProperty);

    public static void SetOnText(DependencyObject obj, string value) =>
        obj.SetValue(OnTextProperty, value);
}
