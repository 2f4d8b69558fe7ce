/*
 * Icon choice passed with DialogButtons to IMessageDialogService.ShowDialog and ShowDialogAsync.
 */
namespace BRAVANIA.Core.Abstractions;

public enum DialogIcon
{
    None,
    Information,
    Warning,
    Error,
    Question,
}
