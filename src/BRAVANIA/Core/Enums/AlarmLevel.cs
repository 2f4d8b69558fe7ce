namespace BRAVANIA.Core.Enums;

/// <summary>
/// Ordered by rising severity.
/// </summary>
public enum AlarmLevel
{
    Info,
    Warning,
    Error,
    Critical,
    Fatal,
}
