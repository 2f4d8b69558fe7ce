namespace BRAVANIA.Plugin.SDK.Settings;

/// <summary>
/// The values a settings editor offers for a property.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public sealed class SettingsOptionsAttribute : Attribute
{
    public SettingsOptionsAttribute(string[] options)
    {
        Options = options;
    }

    public string[] Options { get; }
}
