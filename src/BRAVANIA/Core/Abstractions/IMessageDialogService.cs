/*
 * Declares message boxes, from fixed info, warning and error notices up to ShowDialog, where the
 * caller picks DialogButtons and DialogIcon.
 */
namespace BRAVANIA.Core.Abstractions;

/// <summary>
/// Message boxes.
/// </summary>
public interface IMessageDialogService
{
    void ShowInfo(string message, string title = "信息");

    void ShowWarning(string message, string title = "警告");

    void ShowError(string message, string title = "错误");

    /// <summary>
    /// ShowConfirm reduces the answer to a bool, while ShowYesNoCancel keeps the DialogResult.
    /// </summary>
    bool ShowConfirm(string message, string title = "确认");

    DialogResult ShowYesNoCancel(string message, string title = "确认");

    DialogResult ShowDialog(string message, string title, DialogButtons buttons, DialogIcon icon);

    /// <summary>
    /// Only the async form takes a timeout and a cancellation token.
    /// </summary>
    Task<DialogResult> ShowDialogAsync(
        string message,
        string title,
        DialogButtons buttons,
        DialogIcon icon,
        TimeSpan? timeout = null,
        CancellationToken cancellationToken = default);
}
