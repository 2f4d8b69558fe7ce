/*
 * Supplies attached brush properties that let any element carry hover, pressed and two bevel
 * brushes for a style or template to read. Each property has a null default, and none sets the
 * inherits flag, so a value must be set on the element that the template reads it from. The static
 * Get/Set pairs are the accessors WPF needs in order to use these properties from XAML.
 */
namespace BRAVANIA.UI.Foundation;

using System.Windows;
using System.Windows.Media;

public static class ButtonInteraction
{
    /// <summary>
    /// An unset element returns null from the getter, and templates are left to treat null as "no
    /// overlay".
    /// </summary>
    public static readonly DependencyProperty HoverOverlayBrushProperty =
        DependencyProperty.RegisterAttached("HoverOverlayBrush", typeof(Brush), typeof(ButtonInteraction),
            new FrameworkPropertyMetadata(null));

    public static readonly DependencyProperty PressedOverlayBrushProperty =
        DependencyProperty.RegisterAttached("PressedOverlayBrush", typeof(Brush), typeof(ButtonInteraction),
            new FrameworkPropertyMetadata(null));

    /// <summary>
    /// The light and dark bevel brushes are independent, so setting only one of them leaves the
    /// other null.
    /// </summary>
    public static readonly DependencyProperty BevelLightBrushProperty =
        DependencyProperty.RegisterAttached("BevelLightBrush", typeof(Brush), typeof(ButtonInteraction),
            new FrameworkPropertyMetadata(null));

    public static readonly DependencyProperty BevelDarkBrushProperty =
        DependencyProperty.RegisterAttached("BevelDarkBrush", typeof(Brush), typeof(ButtonInteraction),
            new FrameworkPropertyMetadata(null));

    /// <summary>
    /// The cast allows null, because null is both the default and a valid value that can be
    /// assigned.
    /// </summary>
    public static Brush? GetHoverOverlayBrush(DependencyObject obj) =>
        (Brush?)obj.GetValue(HoverOverlayBrushProperty);

    public static void SetHoverOverlayBrush(DependencyObject obj, Brush? value) =>
        obj.SetValue(HoverOverlayBrushProperty, value);

    public static Brush? GetPressedOverlayBrush(DependencyObject obj) =>
        (Brush?)obj.GetValue(PressedOverlayBrushProperty);

    public static void SetPressedOverlayBrush(DependencyObject obj, Brush? value) =>
        obj.SetValue(PressedOverlayBrushProperty, value);

    public static Brush? GetBevelLightBrush(DependencyObject obj) =>
        (Brush?)obj.GetValue(BevelLightBrushProperty);

    public static void SetBevelLightBrush(DependencyObject obj, Brush? value) =>
        obj.SetValue(BevelLightBrushProperty, value);

    public static Brush? GetBevelDarkBrush(DependencyObject obj) =>
        (Brush?)obj.GetValue(BevelDarkBrushProperty);

    public static void SetBevelDarkBrush(DependencyObject obj, Brush? value) =>
        obj.SetValue(BevelDarkBrushProperty, value);
}
