/*
 * Defines two attached properties for any element: a dirty flag that defaults to false and an
 * optional hint string that defaults to null. Neither property has a change callback, so whatever
 * styles or code read them decide what happens with the values.
 */
namespace BRAVANIA.UI.Foundation;

using System.Windows;

public static class InputAffix
{
    public static readonly DependencyProperty IsDirtyProperty =
        DependencyProperty.RegisterAttached("IsDirty", typeof(bool), typeof(InputAffix),
            new FrameworkPropertyMetadata(false));

    public static readonly DependencyProperty HintProperty =
        DependencyProperty.RegisterAttached("Hint", typeof(string), typeof(InputAffix),
            new FrameworkPropertyMetadata(null));

    /// <summary>
    /// An element never given a value reads as false, which counts as "not dirty".
    /// </summary>
    public static bool GetIsDirty(DependencyObject obj) =>
        (bool)obj.GetValue(IsDirtyProperty);

    public static void SetIsDirty(DependencyObject obj, bool value) =>
        obj.SetValue(IsDirtyProperty, value);

    public static string? GetHint(DependencyObject obj) =>
        (string?)obj.GetValue(HintProperty);

    public static void SetHint(DependencyObject obj, string? value) =>
        obj.SetValue(HintProperty, value);
}
