namespace BRAVANIA.Motion.Abstractions;

/// <summary>
/// One motion axis; the application supplies it.
/// </summary>
public interface IMotionAxis
{
    /// <summary>
    /// Moves continuously until the token is cancelled.
    /// </summary>
    Task<bool> JogAsync(double velocity, double? acceleration = null, double? deceleration = null, CancellationToken ct = default);

    Task<bool> MoveRelAsync(double distance, double velocity, CancellationToken ct = default);

    Task StopAsync(CancellationToken ct = default);
}
