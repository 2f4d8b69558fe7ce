/*
 * Button sets that IMessageDialogService.ShowDialog and ShowDialogAsync take.
 */
namespace BRAVANIA.Core.Abstractions;

public enum DialogButtons
{
    Ok,
    OkCancel,
    YesNo,
    YesNoCancel,
}
