/*
 * Status-only counterpart of the CFG editor base, with no dirty tracking. Both RunSaveAsync
 * overloads forward to SaveOperationHelper with StatusText as the status sink. Failures are always
 * logged at Error with the exception, and since no failureLog is exposed, the log text is the
 * failText result.
 */
using BRAVANIA.Core.Abstractions;

namespace BRAVANIA.UI.Foundation.Mvvm;

/// <summary>
/// Settings editor ViewModel base: shared status text and save helpers.
/// </summary>
public abstract class SettingsEditorViewModelBase : ObservableObject
{
    private string _statusText = string.Empty;

    public string StatusText
    {
        get => _statusText;
        protected set => SetProperty(ref _statusText, value);
    }

    /// <summary>
    /// The validate delegate returns a non-nullable string, but the helper still treats a null or
    /// whitespace result as valid.
    /// </summary>
    protected Task<bool> RunSaveAsync(
        Action persist,
        Func<string> successText,
        Func<Exception, string> failText,
        IToastService? toast = null,
        ILogService? logger = null,
        Func<string>? validate = null,
        Func<string>? successLog = null,
        CancellationToken cancellationToken = default) =>
        SaveOperationHelper.RunAsync(
            persist, successText, failText,
            validate: validate,
            statusSink: text => StatusText = text,
            toast: toast,
            logger: logger,
            successLog: successLog,
            failureLogLevel: SaveFailureLogLevel.Error,
            cancellationToken: cancellationToken);

    /// <summary>
    /// Passes the given token to persist; a cancelled persist reports through failText like any
    /// other exception.
    /// </summary>
    protected Task<bool> RunSaveAsync(
        Func<CancellationToken, Task> persist,
        Func<string> successText,
        Func<Exception, string> failText,
        IToastService? toast = null,
        ILogService? logger = null,
        Func<string>? validate = null,
        Func<string>? successLog = null,
        CancellationToken cancellationToken = default) =>
        SaveOperationHelper.RunAsync(
            persist, successText, failText,
            validate: validate,
            statusSink: text => StatusText = text,
            toast: toast,
            logger: logger,
            successLog: successLog,
            failureLogLevel: SaveFailureLogLevel.Error,
            cancellationToken: cancellationToken);
}
