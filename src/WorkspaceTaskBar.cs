namespace BRAVANIA.UI.Foundation;

using System.Windows;

/// <summary>
/// Lets an element carry an arbitrary "Actions" object, null by default. Because the type is
/// object, any content or collection can be attached without validation.
/// </summary>
public static class WorkspaceTaskBar
{
    public static readonly DependencyProperty ActionsProperty =
        DependencyProperty.RegisterAttached(
            "Actions", typeof(object), typeof(WorkspaceTaskBar),
            new FrameworkPropertyMetadata(null));

    public static object? GetActions(DependencyObject element) =>
        element.GetValue(ActionsProperty);

    public static void SetActions(DependencyObject element, object? value) =>
        element.SetValue(ActionsProperty, value);
}
