/*
 * Provides a numeric up/down input built from a templated text box and two buttons. Value is
 * always coerced into the range from Minimum to Maximum. Range or Unit changes re-run that
 * coercion and then refresh the read-only CanDecrease, CanIncrease and DisplayHint outputs. The
 * text box, the buttons and the Up/Down keys all send their input through CommitText or Nudge, and
 * those change Value. A Value change then rewrites the text with ValueFormat in the current
 * culture and recomputes the derived outputs. The named template parts are optional, since every
 * path checks for null before using them.
 */
namespace BRAVANIA.UI.Foundation;

using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

[TemplatePart(Name = PartDecrease, Type = typeof(ButtonBase))]
[TemplatePart(Name = PartIncrease, Type = typeof(ButtonBase))]
[TemplatePart(Name = PartTextBox, Type = typeof(TextBox))]
public class BRAVANIAStepper : Control
{
    /// <summary>
    /// Two-way binding is on by default, so a bound source gets the coerced value, not the raw one.
    /// CoerceValue runs before OnValueChanged.
    /// </summary>
    public static readonly DependencyProperty ValueProperty =
        DependencyProperty.Register(nameof(Value), typeof(double), typeof(BRAVANIAStepper),
            new FrameworkPropertyMetadata(0d,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                OnValueChanged,
                CoerceValue));

    /// <summary>
    /// The extreme default works as "no lower bound", and BuildHint checks for that exact value to
    /// decide whether to show a range.
    /// </summary>
    public static readonly DependencyProperty MinimumProperty =
        DependencyProperty.Register(nameof(Minimum), typeof(double), typeof(BRAVANIAStepper),
            new FrameworkPropertyMetadata(double.MinValue, OnRangeChanged));

    public static readonly DependencyProperty MaximumProperty =
        DependencyProperty.Register(nameof(Maximum), typeof(double), typeof(BRAVANIAStepper),
            new FrameworkPropertyMetadata(double.MaxValue, OnRangeChanged));

    /// <summary>
    /// Step has no coercion. A negative step reverses the direction of the buttons and keys, and a
    /// zero step makes them do nothing.
    /// </summary>
    public static readonly DependencyProperty StepProperty =
        DependencyProperty.Register(nameof(Step), typeof(double), typeof(BRAVANIAStepper),
            new FrameworkPropertyMetadata(1d));

    public static readonly DependencyProperty ValueFormatProperty =
        DependencyProperty.Register(nameof(ValueFormat), typeof(string), typeof(BRAVANIAStepper),
            new FrameworkPropertyMetadata("G", OnValueFormatChanged));

    /// <summary>
    /// Shares OnRangeChanged with the bounds so that a Unit change rebuilds DisplayHint. The
    /// coercion that also runs then leaves Value as it is.
    /// </summary>
    public static readonly DependencyProperty UnitProperty =
        DependencyProperty.Register(nameof(Unit), typeof(string), typeof(BRAVANIAStepper),
            new FrameworkPropertyMetadata(null, OnRangeChanged));

    /// <summary>
    /// The keys stay private, so only UpdateDerived can write DisplayHint, CanDecrease and
    /// CanIncrease; callers see the read-only public properties only.
    /// </summary>
    private static readonly DependencyPropertyKey DisplayHintPropertyKey =
        DependencyProperty.RegisterReadOnly(
            nameof(DisplayHint), typeof(string), typeof(BRAVANIAStepper),
            new FrameworkPropertyMetadata(string.Empty));

    public static readonly DependencyProperty DisplayHintProperty = DisplayHintPropertyKey.DependencyProperty;

    private static readonly DependencyPropertyKey CanDecreasePropertyKey =
        DependencyProperty.RegisterReadOnly(
            nameof(CanDecrease), typeof(bool), typeof(BRAVANIAStepper),
            new FrameworkPropertyMetadata(true));

    public static readonly DependencyProperty CanDecreaseProperty = CanDecreasePropertyKey.DependencyProperty;

    private static readonly DependencyPropertyKey CanIncreasePropertyKey =
        DependencyProperty.RegisterReadOnly(
            nameof(CanIncrease), typeof(bool), typeof(BRAVANIAStepper),
            new FrameworkPropertyMetadata(true));

    public static readonly DependencyProperty CanIncreaseProperty = CanIncreasePropertyKey.DependencyProperty;

    /// <summary>
    /// These names must match the TemplatePart attributes and the x:Name values in the control
    /// template. A part with a different name is silently left unwired.
    /// </summary>
    private const string PartDecrease = "PART_Decrease";
    private const string PartIncrease = "PART_Increase";
    private const string PartTextBox = "PART_TextBox";

    private ButtonBase? decreaseButton;
    private ButtonBase? increaseButton;
    private TextBox? textBox;
    /// <summary>
    /// Set only while SyncText writes Text, so that a nested SyncText call made during that write
    /// returns at once.
    /// </summary>
    private bool suppressTextSync;

    public double Value
    {
        get => (double)GetValue(ValueProperty);
        set => SetValue(ValueProperty, value);
    }

    public double Minimum
    {
        get => (double)GetValue(MinimumProperty);
        set => SetValue(MinimumProperty, value);
    }

    public double Maximum
    {
        get => (double)GetValue(MaximumProperty);
        set => SetValue(MaximumProperty, value);
    }

    public double Step
    {
        get => (double)GetValue(StepProperty);
        set => SetValue(StepProperty, value);
    }

    public string ValueFormat
    {
        get => (string)GetValue(ValueFormatProperty);
        set => SetValue(ValueFormatProperty, value);
    }

    public string? Unit
    {
        get => (string?)GetValue(UnitProperty);
        set => SetValue(UnitProperty, value);
    }

    public string DisplayHint => (string)GetValue(DisplayHintProperty);

    public bool CanDecrease => (bool)GetValue(CanDecreaseProperty);

    public bool CanIncrease => (bool)GetValue(CanIncreaseProperty);

    /// <summary>
    /// Handlers are removed from the parts of the previous template before the new parts are looked
    /// up, so re-templating never leaves duplicate or stale subscriptions. The text and derived
    /// values are then refreshed, because Value may have changed before any template existed.
    /// </summary>
    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        if (decreaseButton is not null)
        {
            decreaseButton.Click -= OnDecreaseClick;
        }

        if (increaseButton is not null)
        {
            increaseButton.Click -= OnIncreaseClick;
        }

        if (textBox is not null)
        {
            textBox.LostFocus -= OnTextBoxLostFocus;
            textBox.KeyDown -= OnTextBoxKeyDown;
        }

        decreaseButton = GetTemplateChild(PartDecrease) as ButtonBase;
        increaseButton = GetTemplateChild(PartIncrease) as ButtonBase;
        textBox = GetTemplateChild(PartTextBox) as TextBox;

        if (decreaseButton is not null)
        {
            decreaseButton.Click += OnDecreaseClick;
        }

        if (increaseButton is not null)
        {
            increaseButton.Click += OnIncreaseClick;
        }

        if (textBox is not null)
        {
            textBox.LostFocus += OnTextBoxLostFocus;
            textBox.KeyDown += OnTextBoxKeyDown;
        }

        SyncText();
        UpdateDerived();
    }

    /// <summary>
    /// The preview handler catches Up/Down anywhere inside the control, the text box included,
    /// before the text box can handle them, and marks them handled. Every other key goes to the
    /// base class.
    /// </summary>
    protected override void OnPreviewKeyDown(KeyEventArgs e)
    {
        switch (e.Key)
        {
            case Key.Up:
                Nudge(Step);
                e.Handled = true;
                break;
            case Key.Down:
                Nudge(-Step);
                e.Handled = true;
                break;
            default:
                base.OnPreviewKeyDown(e);
                break;
        }
    }

    /// <summary>
    /// Runs after coercion, so the text box and the derived flags always show the clamped value.
    /// </summary>
    private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var stepper = (BRAVANIAStepper)d;
        stepper.SyncText();
        stepper.UpdateDerived();
    }

    /// <summary>
    /// A new bound re-clamps the current Value. For example, with Value 8, lowering Maximum to 5
    /// coerces Value to 5 and raises OnValueChanged. UpdateDerived is still called here because the
    /// flags may change even when Value does not.
    /// </summary>
    private static void OnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var stepper = (BRAVANIAStepper)d;
        stepper.CoerceValue(ValueProperty);
        stepper.UpdateDerived();
    }

    private static void OnValueFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((BRAVANIAStepper)d).SyncText();
    }

    /// <summary>
    /// NaN maps to Minimum, and anything outside the range snaps to the nearer bound. For example,
    /// with Minimum 0 and Maximum 10, an input of -3 gives 0, 12 gives 10 and 7.5 stays 7.5.
    /// </summary>
    private static object? CoerceValue(DependencyObject d, object? baseValue)
    {
        var stepper = (BRAVANIAStepper)d;
        var value = (double)baseValue!;
        if (double.IsNaN(value))
        {
            return stepper.Minimum;
        }

        if (value < stepper.Minimum)
        {
            return stepper.Minimum;
        }

        return value > stepper.Maximum ? stepper.Maximum : value;
    }

    private void OnDecreaseClick(object sender, RoutedEventArgs e) => Nudge(-Step);

    private void OnIncreaseClick(object sender, RoutedEventArgs e) => Nudge(Step);

    /// <summary>
    /// Pending text is committed first, so the step applies to what the user typed. For example, if
    /// the box shows 7 while Value is still 3, Increase gives 8, not 4. The sum is then coerced, so
    /// 9.5 + 1 with Maximum 10 gives 10.
    /// </summary>
    private void Nudge(double delta)
    {
        CommitText();
        Value += delta;
    }

    private void OnTextBoxLostFocus(object sender, RoutedEventArgs e) => CommitText();

    /// <summary>
    /// Only Enter commits, and it is marked handled. All other keys fall through to the text box,
    /// so the text is not parsed while the user types.
    /// </summary>
    private void OnTextBoxKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key != Key.Enter)
        {
            return;
        }

        CommitText();
        e.Handled = true;
    }

    /// <summary>
    /// Text that fails to parse leaves Value unchanged, and the final SyncText puts the formatted
    /// current value back. SyncText is also needed when the parse succeeds with an equal value,
    /// such as "5.0" when Value is 5. No change event fires in that case, so without this call the
    /// unformatted text would remain.
    /// </summary>
    private void CommitText()
    {
        if (textBox is null)
        {
            return;
        }

        if (double.TryParse(textBox.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out var parsed))
        {
            Value = parsed;
        }

        SyncText();
    }

    /// <summary>
    /// Formats with ValueFormat and the current culture, the same culture CommitText parses with,
    /// so the text makes a round trip.
    /// </summary>
    private void SyncText()
    {
        if (textBox is null || suppressTextSync)
        {
            return;
        }

        suppressTextSync = true;
        try
        {
            textBox.Text = Value.ToString(ValueFormat, CultureInfo.CurrentCulture);
        }
        finally
        {
            suppressTextSync = false;
        }
    }

    /// <summary>
    /// A flag turns false only when Value sits on the bound. With Minimum 0 and Value 0,
    /// CanDecrease is false, and CanIncrease stays true as long as Value is below Maximum.
    /// </summary>
    private void UpdateDerived()
    {
        SetValue(CanDecreasePropertyKey, Value > Minimum);
        SetValue(CanIncreasePropertyKey, Value < Maximum);
        SetValue(DisplayHintPropertyKey, BuildHint());
    }

    /// <summary>
    /// A range is shown only when both bounds differ from their extreme defaults. With Unit "mm",
    /// Minimum 0, Maximum 10 and format "G", the hint is "mm · 0~10". With no unit it is "0~10".
    /// With only one bound set it is just "mm", and with neither a range nor a unit it is empty.
    /// </summary>
    private string BuildHint()
    {
        var hasRange = Minimum > double.MinValue && Maximum < double.MaxValue;
        var unit = Unit;
        var hasUnit = !string.IsNullOrWhiteSpace(unit);

        if (hasRange && hasUnit)
        {
            return
                $"{unit} · {Minimum.ToString(ValueFormat, CultureInfo.CurrentCulture)}~{Maximum.ToString(ValueFormat, CultureInfo.CurrentCulture)}";
        }

        if (hasRange)
        {
            return
                $"{Minimum.ToString(ValueFormat, CultureInfo.CurrentCulture)}~{Maximum.ToString(ValueFormat, CultureInfo.CurrentCulture)}";
        }

        return !hasUnit ? string.Empty : unit!;
    }
}
