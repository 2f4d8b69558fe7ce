/*
 * Toast levels; the save tests expect Success, Warning and Error.
 */
namespace BRAVANIA.Core.Abstractions;

public enum ToastLevel
{
    Success,
    Warning,
    Error,
}
