/*
 * Drives AxisJogController against a scripted axis and records every callback as text in _events,
 * so each test can check the exact order of status, cancel, completion and failure reports.
 * TestAxis keeps each jog open as a TaskCompletionSource that ends only when its token is
 * cancelled or a test sets a result or a fault, which lets tests start, replace, stop and fault
 * jogs at chosen moments. The tests cover the one-active-jog rule, stops that throw, refused jogs,
 * relative steps, the static direct start and the sign rule for velocity.
 */
using BRAVANIA.Motion.Abstractions;
using BRAVANIA.UI.Foundation.Mvvm;

namespace BRAVANIA.UI.Foundation.Tests.Mvvm;

public class AxisJogControllerTests
{
    /// <summary>Jogs until its token is cancelled, or until the test faults the jog.</summary>
    private sealed class TestAxis : IMotionAxis
    {
        /// <summary>
        /// Each jog the controller started, with the completion source a test uses to finish or
        /// fault it.
        /// </summary>
        public List<(double Velocity, TaskCompletionSource<bool> Jog)> Jogs { get; } = new();
        public List<(double Distance, double Velocity)> Moves { get; } = new();
        public int StopCount { get; private set; }
        public Exception? StopFailure { get; set; }
        public bool MoveResult { get; set; } = true;
        /// <summary>
        /// When set, JogAsync answers false at once and records nothing.
        /// </summary>
        public bool RefuseJog { get; set; }

        public Task<bool> JogAsync(double velocity, double? acceleration = null, double? deceleration = null, CancellationToken ct = default)
        {
            if (RefuseJog)
            {
                return Task.FromResult(false);
            }

            var jog = new TaskCompletionSource<bool>();
            // Cancelling the token cancels the jog task; this is how a stop ends a continuous jog
            // here.
            ct.Register(() => jog.TrySetCanceled(ct));
            Jogs.Add((velocity, jog));
            return jog.Task;
        }

        public Task<bool> MoveRelAsync(double distance, double velocity, CancellationToken ct = default)
        {
            Moves.Add((distance, velocity));
            return Task.FromResult(MoveResult);
        }

        public Task StopAsync(CancellationToken ct = default)
        {
            // The call is counted before any failure, so a throwing stop still shows up in
            // StopCount.
            StopCount++;
            return StopFailure is null ? Task.CompletedTask : Task.FromException(StopFailure);
        }
    }

    private readonly AxisJogController _controller = new();
    private readonly TestAxis _axis = new();
    private readonly List<string> _events = new();
    private readonly object _itemX = new();
    private readonly object _itemY = new();
    /// <summary>
    /// Continuations run asynchronously, so the awaiting test does not resume inside the
    /// controller's failure handling before that handling returns.
    /// </summary>
    private readonly TaskCompletionSource _jogFailed = new(TaskCreationOptions.RunContinuationsAsynchronously);

    /// <summary>
    /// OnJogCanceled records whether the key was still active when it ran; StopActiveAsync stays
    /// unset unless a test supplies one.
    /// </summary>
    private AxisJogCallbacks Callbacks(Func<object, Task>? stopActive = null) => new()
    {
        SetStatus = text => _events.Add($"status {text}"),
        StopActiveAsync = stopActive,
        OnMoveComplete = () => _events.Add("complete"),
        OnJogCanceled = key => _events.Add($"canceled active={_controller.IsActive(key)}"),
        OnJogFailed = (_, ex, label) =>
        {
            _events.Add($"failed {label} {ex.Message}");
            _jogFailed.TrySetResult();
        },
        OnStopFailed = ex => _events.Add($"stop failed {ex.Message}"),
    };

    [Fact]
    public async Task ContinuousJogRunsUntilStopped()
    {
        var callbacks = Callbacks();
        using var cts = new CancellationTokenSource();

        Assert.True(await _controller.StartContinuousAsync(_itemX, _axis, -5, cts.Token, callbacks, "Moving", "X-"));
        Assert.Same(_itemX, _controller.ActiveKey);
        Assert.Equal(-5, Assert.Single(_axis.Jogs).Velocity);
        Assert.Contains("status Moving", _events);

        _events.Clear();
        await _controller.StopContinuousAsync(_itemX, _axis, cts, callbacks, "Stopped");

        // The cancel callback runs while the key is still active, then the stop status is set,
        // then completion is reported.
        Assert.Equal(new[] { "canceled active=True", "status Stopped", "complete" }, _events);
        Assert.Equal(1, _axis.StopCount);
        Assert.False(_controller.HasActiveJog);
    }

    [Fact]
    public async Task StartRulesKeepOneActiveJog()
    {
        var stopped = new List<object>();
        using var ctsX = new CancellationTokenSource();
        using var ctsY = new CancellationTokenSource();
        // Declared first so that the stop callback can pass these same callbacks back into
        // StopContinuousAsync.
        AxisJogCallbacks callbacks = null!;
        callbacks = Callbacks(key =>
        {
            stopped.Add(key);
            return _controller.StopContinuousAsync(key, _axis, ctsX, callbacks, "Stopped");
        });

        await _controller.StartContinuousAsync(_itemX, _axis, 5, ctsX.Token, callbacks, "Moving", "X+");
        // Starting the key that is already active is refused, and no second jog begins.
        Assert.False(await _controller.StartContinuousAsync(_itemX, _axis, 5, ctsX.Token, callbacks, "Moving", "X+"));
        Assert.Single(_axis.Jogs);

        // A new key first goes through StopActiveAsync for the old one, which cancels X's jog
        // through ctsX.
        Assert.True(await _controller.StartContinuousAsync(_itemY, _axis, 5, ctsY.Token, callbacks, "Moving", "Y+"));
        Assert.Same(_itemX, Assert.Single(stopped));
        Assert.True(_axis.Jogs[0].Jog.Task.IsCanceled);
        Assert.Same(_itemY, _controller.ActiveKey);

        _events.Clear();
        // Stopping a key that is no longer active changes nothing and reports nothing.
        await _controller.StopContinuousAsync(_itemX, _axis, ctsX, callbacks, "Stopped");
        Assert.Empty(_events);
        Assert.Same(_itemY, _controller.ActiveKey);
    }

    [Fact]
    public async Task FaultedJogEndsTheActiveItem()
    {
        await _controller.StartContinuousAsync(_itemX, _axis, 5, CancellationToken.None, Callbacks(), "Moving", "X+");
        _events.Clear();

        _axis.Jogs[0].Jog.SetException(new InvalidOperationException("limit switch"));
        // The fault is handled asynchronously, so the test waits for the failure callback, with a
        // timeout so it cannot hang.
        await _jogFailed.Task.WaitAsync(TimeSpan.FromSeconds(10));

        // Completion is reported before the failure, and the label given at start names the jog.
        Assert.Equal(new[] { "complete", "failed X+ limit switch" }, _events);
        Assert.False(_controller.HasActiveJog);
    }

    [Fact]
    public async Task LateFaultOfAReplacedJogLeavesItsSuccessorActive()
    {
        var callbacks = Callbacks();
        await _controller.StartContinuousAsync(_itemX, _axis, 5, CancellationToken.None, callbacks, "Moving", "X+");
        // With no StopActiveAsync, X's jog keeps running and can still fault after Y takes over.
        await _controller.StartContinuousAsync(_itemY, _axis, 5, CancellationToken.None, callbacks, "Moving", "Y+");
        _events.Clear();

        _axis.Jogs[0].Jog.SetException(new InvalidOperationException("drive fault"));
        await _jogFailed.Task.WaitAsync(TimeSpan.FromSeconds(10));

        // Only the failure is reported: no completion, and Y stays active.
        Assert.Equal(new[] { "failed X+ drive fault" }, _events);
        Assert.Same(_itemY, _controller.ActiveKey);
    }

    [Fact]
    public async Task RefusedJogLeavesTheItemIdle()
    {
        _axis.RefuseJog = true;

        Assert.False(await _controller.StartContinuousAsync(_itemX, _axis, 5, CancellationToken.None, Callbacks(), "Moving", "X+"));
        Assert.False(_controller.HasActiveJog);
        // A refused jog sets no status and leaves nothing active.
        Assert.Empty(_events);
    }

    [Fact]
    public async Task FailedStopIsReportedAndTheControllerEndsIdle()
    {
        var callbacks = Callbacks();
        using var cts = new CancellationTokenSource();
        await _controller.StartContinuousAsync(_itemX, _axis, 5, cts.Token, callbacks, "Moving", "X+");
        _axis.StopFailure = new TimeoutException("no answer");
        _events.Clear();

        await _controller.StopContinuousAsync(_itemX, _axis, cts, callbacks, "Stopped");

        // The stop failure takes the place of the stop status, and completion is still reported.
        Assert.Equal(new[] { "canceled active=True", "stop failed no answer", "complete" }, _events);
        Assert.False(_controller.HasActiveJog);
    }

    [Fact]
    public async Task StepMovesBySignedDistanceAndReportsTheResult()
    {
        _axis.MoveResult = false;

        // The signed distance is passed on unchanged, and the status text is picked from the
        // move's result.
        var success = await _controller.StepAsync(_axis, -0.5, 10, CancellationToken.None, Callbacks(), ok => ok ? "Done" : "Step failed");

        Assert.False(success);
        Assert.Equal((-0.5, 10.0), Assert.Single(_axis.Moves));
        // This failed step reports no completion event.
        Assert.Equal(new[] { "status Step failed" }, _events);
    }

    [Fact]
    public async Task DirectStartReturnsTheAxisResultOrTheFailure()
    {
        using var cts = new CancellationTokenSource();
        // The static start finishes only when the jog task does; the test completes it by hand.
        var start = AxisJogController.StartDirectAsync(_axis, 3, cts.Token);
        _axis.Jogs[0].Jog.SetResult(true);
        Assert.Equal(new AxisJogDirectStartResult(true), await start);

        var failure = new InvalidOperationException("servo off");
        start = AxisJogController.StartDirectAsync(_axis, 3, cts.Token);
        // A faulted jog comes back as a failed result carrying the same exception instead of a
        // throw.
        _axis.Jogs[1].Jog.SetException(failure);
        var result = await start;
        Assert.False(result.Success);
        Assert.Same(failure, result.Exception);
    }

    /// <summary>
    /// Only the flag sets the sign and the magnitude is kept: -5 with positive gives 5, and 5
    /// without it gives -5.
    /// </summary>
    [Fact]
    public void SignedVelocityTakesItsSignFromTheFlagOnly()
    {
        Assert.Equal(5, AxisJogController.SignedVelocityMmPerSec(-5, positive: true));
        Assert.Equal(-5, AxisJogController.SignedVelocityMmPerSec(5, positive: false));
        Assert.Equal(-5, AxisJogController.SignedVelocityMmPerSec(-5, positive: false));
    }
}
