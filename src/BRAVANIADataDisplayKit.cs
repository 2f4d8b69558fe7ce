/*
 * Declares three content controls that hold status display settings as dependency properties: a
 * status cell, a count cell and a status chip. They have no logic of their own, so these values
 * have a visible effect only through a style or template that reads them. All of them share the
 * same Level type with a default of Neutral, which lets one level value drive a cell, a count and
 * a chip alike. None of the metadata sets layout or render flags, so a change does not itself
 * invalidate measure or render; any visual update comes from template bindings or triggers.
 */
namespace BRAVANIA.UI.Foundation;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

/// <summary>
/// Table-style status cell. Until they are set, Level is Neutral, Fit is Inline and ShowLed is
/// false.
/// </summary>
public class BRAVANIAStatusCell : ContentControl
{
    /// <summary>
    /// Because the property is registered on this owner type, the count cell and the chip each
    /// register their own Level property, and these do not share values.
    /// </summary>
    public static readonly DependencyProperty LevelProperty =
        DependencyProperty.Register(nameof(Level), typeof(BRAVANIAStatusChipLevel), typeof(BRAVANIAStatusCell),
            new FrameworkPropertyMetadata(BRAVANIAStatusChipLevel.Neutral));

    public static readonly DependencyProperty FitProperty =
        DependencyProperty.Register(nameof(Fit), typeof(BRAVANIAStatusCellFit), typeof(BRAVANIAStatusCell),
            new FrameworkPropertyMetadata(BRAVANIAStatusCellFit.Inline));

    /// <summary>
    /// Off by default, so a template must see ShowLed set to true before it shows any indicator
    /// tied to it.
    /// </summary>
    public static readonly DependencyProperty ShowLedProperty =
        DependencyProperty.Register(nameof(ShowLed), typeof(bool), typeof(BRAVANIAStatusCell),
            new FrameworkPropertyMetadata(false));

    public BRAVANIAStatusChipLevel Level
    {
        get => (BRAVANIAStatusChipLevel)GetValue(LevelProperty);
        set => SetValue(LevelProperty, value);
    }

    public BRAVANIAStatusCellFit Fit
    {
        get => (BRAVANIAStatusCellFit)GetValue(FitProperty);
        set => SetValue(FitProperty, value);
    }

    public bool ShowLed
    {
        get => (bool)GetValue(ShowLedProperty);
        set => SetValue(ShowLedProperty, value);
    }
}

/// <summary>
/// Count cell that adds only a Level to ContentControl, so the count itself travels as Content.
/// </summary>
public class BRAVANIACountCell : ContentControl
{
    public static readonly DependencyProperty LevelProperty =
        DependencyProperty.Register(nameof(Level), typeof(BRAVANIAStatusChipLevel), typeof(BRAVANIACountCell),
            new FrameworkPropertyMetadata(BRAVANIAStatusChipLevel.Neutral));

    public BRAVANIAStatusChipLevel Level
    {
        get => (BRAVANIAStatusChipLevel)GetValue(LevelProperty);
        set => SetValue(LevelProperty, value);
    }
}

/// <summary>
/// Chip whose look is chosen by four independent properties. Their defaults are Neutral level,
/// Outline appearance, Normal size and no icon.
/// </summary>
public class BRAVANIAStatusChip : ContentControl
{
    public static readonly DependencyProperty LevelProperty =
        DependencyProperty.Register(nameof(Level), typeof(BRAVANIAStatusChipLevel), typeof(BRAVANIAStatusChip),
            new FrameworkPropertyMetadata(BRAVANIAStatusChipLevel.Neutral));

    public static readonly DependencyProperty AppearanceProperty =
        DependencyProperty.Register(nameof(Appearance), typeof(BRAVANIAStatusChipAppearance), typeof(BRAVANIAStatusChip),
            new FrameworkPropertyMetadata(BRAVANIAStatusChipAppearance.Outline));

    public static readonly DependencyProperty ChipSizeProperty =
        DependencyProperty.Register(nameof(ChipSize), typeof(BRAVANIAStatusChipSize), typeof(BRAVANIAStatusChip),
            new FrameworkPropertyMetadata(BRAVANIAStatusChipSize.Normal));

    /// <summary>
    /// The default is null, meaning no geometry is supplied. Any Geometry may be assigned, and
    /// templates are left to handle the null case.
    /// </summary>
    public static readonly DependencyProperty IconDataProperty =
        DependencyProperty.Register(nameof(IconData), typeof(Geometry), typeof(BRAVANIAStatusChip),
            new FrameworkPropertyMetadata(null));

    public BRAVANIAStatusChipLevel Level
    {
        get => (BRAVANIAStatusChipLevel)GetValue(LevelProperty);
        set => SetValue(LevelProperty, value);
    }

    public BRAVANIAStatusChipAppearance Appearance
    {
        get => (BRAVANIAStatusChipAppearance)GetValue(AppearanceProperty);
        set => SetValue(AppearanceProperty, value);
    }

    public BRAVANIAStatusChipSize ChipSize
    {
        get => (BRAVANIAStatusChipSize)GetValue(ChipSizeProperty);
        set => SetValue(ChipSizeProperty, value);
    }

    public Geometry? IconData
    {
        get => (Geometry?)GetValue(IconDataProperty);
        set => SetValue(IconDataProperty, value);
    }
}
