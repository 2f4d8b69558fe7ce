/*
 * Gives configuration editors a dirty flag, status text and validation summary, and wraps
 * SaveOperationHelper so a save's status text is routed into StatusText. Subclasses call MarkDirty
 * when something changes and RunSaveAsync to persist. The dirty flag and validation summary are
 * cleared only after a successful save, so failed or rejected saves leave the editor dirty.
 */
using BRAVANIA.Core.Abstractions;

namespace BRAVANIA.UI.Foundation.Mvvm;

/// <summary>
/// CFG editor ViewModel base: dirty tracking + load/save/apply/discard boilerplate.
/// </summary>
public abstract class CfgEditorViewModelBase : SecuredObservableObject
{
    private bool _isDirty;
    /// <summary>
    /// Starts as null and is reset to null, not to an empty string, when a save succeeds.
    /// </summary>
    private string _validationSummary = null!;
    private string _statusText = string.Empty;

    protected CfgEditorViewModelBase(
        ISecurityService? securityService = null,
        ISecurityAuditService? auditService = null,
        IMessageDialogService? messageDialogService = null)
        : base(securityService, auditService, messageDialogService)
    {
    }

    public bool IsDirty
    {
        get => _isDirty;
        protected set => SetProperty(ref _isDirty, value);
    }

    public string StatusText
    {
        get => _statusText;
        protected set => SetProperty(ref _statusText, value);
    }

    public string ValidationSummary
    {
        get => _validationSummary;
        protected set => SetProperty(ref _validationSummary, value);
    }

    /// <summary>
    /// Virtual so subclasses can redirect or decorate status messages; the save helpers assign
    /// StatusText directly and do not go through this method.
    /// </summary>
    protected virtual void SetStatus(string text) => StatusText = text;

    protected void MarkDirty() => IsDirty = true;

    protected void ClearDirty() => IsDirty = false;

    protected void ClearValidationSummary() => ValidationSummary = null!;

    /// <summary>Single-write save: validate → persist → status/toast/log → dirty.</summary>
    protected Task<bool> RunSaveAsync(
        Action persist,
        Func<string> successText,
        Func<Exception, string> failText,
        IToastService? toast = null,
        ILogService? logger = null,
        Func<string?>? validate = null,
        Func<string>? successLog = null,
        Func<Exception, string>? failureLog = null,
        SaveFailureLogLevel failureLogLevel = SaveFailureLogLevel.Error,
        CancellationToken cancellationToken = default)
    {
        // successText is asked for only once persist has returned, so the dirty flag follows the
        // real outcome whatever the texts say.
        var saved = false;
        // The saved flag is local to each call. It is set inside the success-text lambda and read
        // by the status sink, which the helper invokes right after that lambda.
        return SaveOperationHelper.RunAsync(
            persist, () => { saved = true; return successText(); }, failText,
            validate: validate,
            statusSink: text =>
            {
                StatusText = text;
                // Validation messages and failure texts also arrive here with saved still false,
                // so they update the status but keep the editor dirty and the summary intact.
                if (saved)
                {
                    ClearDirty();
                    ClearValidationSummary();
                }
            },
            toast: toast,
            logger: logger,
            successLog: successLog,
            failureLog: failureLog,
            failureLogLevel: failureLogLevel,
            cancellationToken: cancellationToken);
    }

    protected Task<bool> RunSaveAsync(
        Func<CancellationToken, Task> persist,
        Func<string> successText,
        Func<Exception, string> failText,
        IToastService? toast = null,
        ILogService? logger = null,
        Func<string?>? validate = null,
        Func<string>? successLog = null,
        Func<Exception, string>? failureLog = null,
        SaveFailureLogLevel failureLogLevel = SaveFailureLogLevel.Error,
        CancellationToken cancellationToken = default)
    {
        // Same flow as the synchronous overload, except that persist receives the given token; a
        // cancelled persist takes the failure path and leaves the editor dirty.
        var saved = false;
        return SaveOperationHelper.RunAsync(
            persist, () => { saved = true; return successText(); }, failText,
            validate: validate,
            statusSink: text =>
            {
                StatusText = text;
                if (saved)
                {
                    ClearDirty();
                    ClearValidationSummary();
                }
            },
            toast: toast,
            logger: logger,
            successLog: successLog,
            failureLog: failureLog,
            failureLogLevel: failureLogLevel,
            cancellationToken: cancellationToken);
    }
}
