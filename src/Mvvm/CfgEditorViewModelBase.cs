using BRAVANIA.Core.Abstractions;

namespace BRAVANIA.UI.Foundation.Mvvm;

/// <summary>
/// CFG editor ViewModel base: dirty tracking + load/save/apply/discard boilerplate.
/// </summary>
public abstract class CfgEditorViewModelBase : SecuredObservableObject
{
    private bool _isDirty;
    /// <summary>
    /// Starts as null despite the non-nullable type; ClearValidationSummary also resets it to null.
    /// </summary>
    private string _validationSummary = null!;
    private string _statusText = string.Empty;

    protected CfgEditorViewModelBase(
        BRAVANIA.Core.Abstractions.ISecurityService? securityService = null,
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
        CancellationToken cancellationToken = default) =>
        SaveOperationHelper.RunAsync(
            persist, successText, failText,
            validate: validate,
            statusSink: text =>
            {
                StatusText = text;
                // Success is detected by comparing the status text with a fresh successText(); if
                // a failure or validation message equals that text it is also treated as success,
                // and successText is called a second time.
                if (text == successText())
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
        CancellationToken cancellationToken = default) =>
        SaveOperationHelper.RunAsync(
            persist, successText, failText,
            validate: validate,
            statusSink: text =>
            {
                StatusText = text;
                if (text == successText())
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
