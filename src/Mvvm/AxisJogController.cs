using BRAVANIA.Motion.Abstractions;

namespace BRAVANIA.UI.Foundation.Mvvm;

/// <summary>Per-item axis jog dispatch with mutual exclusion (one active jog per controller instance).</summary>
public sealed class AxisJogController
{
    /// <summary>
    /// Identity is by reference (ReferenceEquals), so two equal-but-distinct key objects count as
    /// different items.
    /// </summary>
    private object? _activeKey;
    /// <summary>
    /// Task that watches the running jog; awaited on stop so completion or cancellation is observed
    /// before the axis is told to stop.
    /// </summary>
    private Task? _activeObserveTask;

    /// <summary>Currently jogging item identity, or <c>null</c> when idle.</summary>
    public object? ActiveKey => _activeKey;

    /// <summary>True when <paramref name="key"/> is the active jog item.</summary>
    public bool IsActive(object key) => ReferenceEquals(_activeKey, key);

    /// <summary>True when any jog is active.</summary>
    public bool HasActiveJog => _activeKey is not null;

    /// <summary>
    /// Sign comes only from the flag; the sign of the speed is ignored. Example: speed -5, positive
    /// true gives +5; positive false gives -5.
    /// </summary>
    public static double SignedVelocityMmPerSec(double speedMmPerSec, bool positive) =>
        positive ? Math.Abs(speedMmPerSec) : -Math.Abs(speedMmPerSec);

    /// <summary>
    /// Starts continuous jog for <paramref name="itemKey"/>. Stops any other active item first.
    /// </summary>
    public async Task<bool> StartContinuousAsync(
        object itemKey,
        IMotionAxis axis,
        double signedVelocityMmPerSec,
        CancellationToken jogCancellationToken,
        AxisJogCallbacks callbacks,
        string movingStatusText,
        string directionLabel)
    {
        ArgumentNullException.ThrowIfNull(itemKey);
        ArgumentNullException.ThrowIfNull(axis);
        ArgumentNullException.ThrowIfNull(callbacks);

        // A second start for the item already jogging is a no-op and reports false, so repeated
        // button presses don't restart motion.
        if (IsActive(itemKey))
        {
            return false;
        }

        // Mutual exclusion depends on the host supplying StopActiveAsync; without it the previous
        // jog is not stopped here and its key is simply replaced.
        if (HasActiveJog && callbacks.StopActiveAsync is not null)
        {
            await callbacks.StopActiveAsync(_activeKey!).ConfigureAwait(false);
        }

        // Key is set before JogAsync is called, so a jog that faults or cancels at once still sees
        // itself as active in the observer.
        _activeKey = itemKey;
        var jogTask = axis.JogAsync(signedVelocityMmPerSec, null, null, jogCancellationToken);
        // An axis that refuses the jog completes the call with false: nothing moves, so the item
        // does not stay active and no moving status is shown.
        if (jogTask.IsCompletedSuccessfully && !jogTask.Result)
        {
            ClearActive();
            return false;
        }

        // Not awaited: start returns while motion continues; outcome is reported through the
        // callbacks.
        _activeObserveTask = ObserveContinuousJogAsync(itemKey, jogTask, callbacks, directionLabel);

        callbacks.SetStatus(movingStatusText);
        return true;
    }

    /// <summary>Relative step move with cooperative cancellation.</summary>
    public async Task<bool> StepAsync(
        IMotionAxis axis,
        double signedDistanceMm,
        double velocityMmPerSec,
        CancellationToken ct,
        AxisJogCallbacks callbacks,
        Func<bool, string> formatResultStatus)
    {
        ArgumentNullException.ThrowIfNull(axis);
        ArgumentNullException.ThrowIfNull(callbacks);
        ArgumentNullException.ThrowIfNull(formatResultStatus);

        var success = await axis.MoveRelAsync(signedDistanceMm, velocityMmPerSec, ct: ct).ConfigureAwait(false);
        callbacks.SetStatus(formatResultStatus(success));
        return success;
    }

    /// <summary>Stops continuous jog for <paramref name="itemKey"/> when active.</summary>
    public async Task StopContinuousAsync(
        object itemKey,
        IMotionAxis axis,
        CancellationTokenSource? moveCts,
        AxisJogCallbacks callbacks,
        string stoppedStatusText)
    {
        ArgumentNullException.ThrowIfNull(itemKey);
        ArgumentNullException.ThrowIfNull(callbacks);

        // Stopping an item that is not the active one does nothing, including no OnMoveComplete.
        if (!IsActive(itemKey))
        {
            return;
        }

        // Captured before cancelling because ClearActive in the observer's failure path can null
        // the field meanwhile.
        var observeTask = _activeObserveTask;
        try
        {
            // Cancelling the token first ends the JogAsync call; the observer then reports
            // OnJogCanceled while the key is still active.
            moveCts?.Cancel();

            if (observeTask is not null)
            {
                try
                {
                    // Cancellation is expected here; other faults are already handled inside the
                    // observer, which does not rethrow them.
                    await observeTask.ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                }
            }

            if (axis is not null)
            {
                await axis.StopAsync().ConfigureAwait(false);
            }

            callbacks.SetStatus(stoppedStatusText);
        }
        catch (Exception ex)
        {
            callbacks.OnStopFailed?.Invoke(ex);
        }
        finally
        {
            // Runs even when stopping failed, so the controller never stays stuck with a stale
            // active key.
            ClearActive();
            callbacks.OnMoveComplete?.Invoke();
        }
    }

    /// <summary>Starts jog outside the per-item registry.</summary>
    public static async Task<AxisJogDirectStartResult> StartDirectAsync(
        IMotionAxis axis,
        double signedVelocityMmPerSec,
        CancellationToken ct)
    {
        ArgumentNullException.ThrowIfNull(axis);

        try
        {
            var success = await axis.JogAsync(signedVelocityMmPerSec, null, null, ct).ConfigureAwait(false);
            return new AxisJogDirectStartResult(success);
        }
        catch (Exception ex)
        {
            return new AxisJogDirectStartResult(false, ex);
        }
    }

    /// <summary>Stops axis motion without registry mutation.</summary>
    public static async Task StopDirectAsync(IMotionAxis axis, CancellationToken ct)
    {
        ArgumentNullException.ThrowIfNull(axis);
        await axis.StopAsync(ct).ConfigureAwait(false);
    }

    public void ClearActive()
    {
        _activeKey = null;
        _activeObserveTask = null;
    }

    /// <summary>
    /// Only clears state when the faulting jog is still the active one, so a late failure of a
    /// replaced jog cannot clear its successor.
    /// </summary>
    private async Task ObserveContinuousJogAsync(
        object itemKey,
        Task jogTask,
        AxisJogCallbacks callbacks,
        string directionLabel)
    {
        try
        {
            await jogTask.ConfigureAwait(false);
        }
        catch (OperationCanceledException)
        {
            if (IsActive(itemKey))
            {
                callbacks.OnJogCanceled?.Invoke(itemKey);
            }
        }
        catch (Exception ex)
        {
            if (IsActive(itemKey))
            {
                ClearActive();
                callbacks.OnMoveComplete?.Invoke();
            }

            // Reported even when the item is no longer active, unlike the cancel path.
            callbacks.OnJogFailed?.Invoke(itemKey, ex, directionLabel);
        }
    }
}

/// <summary>Host callbacks for <see cref="AxisJogController"/> operations.</summary>
public sealed class AxisJogCallbacks
{
    public required Action<string> SetStatus { get; init; }

    /// <summary>Stops the currently active item before starting another (mutual exclusion).</summary>
    public Func<object, Task>? StopActiveAsync { get; init; }

    public Action? OnMoveComplete { get; init; }
    public Action<object>? OnJogCanceled { get; init; }

    public Action<object, Exception, string>? OnJogFailed { get; init; }
    public Action<Exception>? OnStopFailed { get; init; }
}
