/*
 * Gives navigation elements attached selection and badge state. IsSelected, HasBadge and
 * BadgeCount each store separately, with defaults of false, false and 0, and no callbacks tie them
 * together. A count above zero therefore does not turn HasBadge on, so callers must set both. Any
 * int is accepted, including negative values.
 */
namespace BRAVANIA.UI.Foundation;

using System.Windows;

public static class ShellNavigation
{
    public static readonly DependencyProperty IsSelectedProperty =
        DependencyProperty.RegisterAttached("IsSelected", typeof(bool), typeof(ShellNavigation),
            new FrameworkPropertyMetadata(false));

    public static readonly DependencyProperty HasBadgeProperty =
        DependencyProperty.RegisterAttached("HasBadge", typeof(bool), typeof(ShellNavigation),
            new FrameworkPropertyMetadata(false));

    /// <summary>
    /// Declared as int, so setting a value of any other type throws at run time, not when the code
    /// is compiled.
    /// </summary>
    public static readonly DependencyProperty BadgeCountProperty =
        DependencyProperty.RegisterAttached("BadgeCount", typeof(int), typeof(ShellNavigation),
            new FrameworkPropertyMetadata(0));

    public static bool GetIsSelected(DependencyObject element) =>
        (bool)element.GetValue(IsSelectedProperty);

    public static void SetIsSelected(DependencyObject element, bool value) =>
        element.SetValue(IsSelectedProperty, value);

    public static bool GetHasBadge(DependencyObject element) =>
        (bool)element.GetValue(HasBadgeProperty);

    public static void SetHasBadge(DependencyObject element, bool value) =>
        element.SetValue(HasBadgeProperty, value);

    public static int GetBadgeCount(DependencyObject element) =>
        (int)element.GetValue(BadgeCountProperty);

    public static void SetBadgeCount(DependencyObject element, int value) =>
        element.SetValue(BadgeCountProperty, value);
}
