namespace BRAVANIA.UI.Foundation.Mvvm;

/// <summary>Outcome of <see cref="AxisJogController.StartDirectAsync"/>; Exception is set when the start threw.</summary>
public sealed record AxisJogDirectStartResult(bool Success, Exception? Exception = null);
