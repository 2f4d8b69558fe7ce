/*
 * Runs one save as a fixed sequence: optional validation, then persist, then reporting the outcome
 * through an optional status sink, toast and logger. A non-blank validation message stops the run
 * before persist. Any exception from persist, cancellation included, becomes a failure report, and
 * the returned bool tells the caller which branch ran. The Action overload adapts a synchronous
 * persist to the same path.
 */
using BRAVANIA.Core.Abstractions;

namespace BRAVANIA.UI.Foundation.Mvvm;

/// <summary>
/// Shared save lifecycle: validate → persist → status → toast → log.
/// Supports async persist with <see cref="CancellationToken"/> for I/O-bottlenecked saves.
/// </summary>
public static class SaveOperationHelper
{
    public static async Task<bool> RunAsync(
        Func<CancellationToken, Task> persist,
        Func<string> successText,
        Func<Exception, string> failText,
        Func<string?>? validate = null,
        Action<string>? statusSink = null,
        IToastService? toast = null,
        ILogService? logger = null,
        Func<string>? successLog = null,
        Func<Exception, string>? failureLog = null,
        SaveFailureLogLevel failureLogLevel = SaveFailureLogLevel.Error,
        CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(persist);
        ArgumentNullException.ThrowIfNull(successText);
        ArgumentNullException.ThrowIfNull(failText);

        var validationMessage = validate?.Invoke();
        // Null or whitespace means valid; otherwise persist never runs and nothing is logged.
        if (!string.IsNullOrWhiteSpace(validationMessage))
        {
            statusSink?.Invoke(validationMessage);
            toast?.Show(validationMessage, ToastLevel.Warning);
            return false;
        }

        try
        {
            // Resuming on the captured context keeps the status sink and toast calls on the
            // caller's context, such as a UI thread.
            await persist(cancellationToken).ConfigureAwait(true);
            var ok = successText();
            statusSink?.Invoke(ok);
            toast?.Show(ok, ToastLevel.Success);
            logger?.Info(successLog?.Invoke() ?? ok);
            return true;
        }
        catch (Exception ex)
        {
            var failed = failText(ex);
            statusSink?.Invoke(failed);
            toast?.Show(failed, ToastLevel.Error);
            if (logger is not null)
            {
                // At Warning level only the message is logged; any other level logs at Error and
                // attaches the exception.
                var logMessage = failureLog?.Invoke(ex) ?? failed;
                if (failureLogLevel == SaveFailureLogLevel.Warning)
                    logger.Warn(logMessage);
                else
                    logger.Error(logMessage, ex);
            }

            return false;
        }
    }

    /// <summary>Synchronous persist convenience wrapper.</summary>
    public static Task<bool> RunAsync(
        Action persist,
        Func<string> successText,
        Func<Exception, string> failText,
        Func<string?>? validate = null,
        Action<string>? statusSink = null,
        IToastService? toast = null,
        ILogService? logger = null,
        Func<string>? successLog = null,
        Func<Exception, string>? failureLog = null,
        SaveFailureLogLevel failureLogLevel = SaveFailureLogLevel.Error,
        CancellationToken cancellationToken = default)
    {
        // Checked here because the wrapping lambda below is never null, so the inner check could
        // not catch a missing persist. The token is not passed to a synchronous persist.
        ArgumentNullException.ThrowIfNull(persist);
        return RunAsync(
            _ => { persist(); return Task.CompletedTask; },
            successText,
            failText,
            validate,
            statusSink,
            toast,
            logger,
            successLog,
            failureLog,
            failureLogLevel,
            cancellationToken);
    }
}
