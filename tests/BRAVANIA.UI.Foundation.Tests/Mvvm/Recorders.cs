/*
 * Test doubles for IToastService and ILogService that keep every call in order as tuples, so tests
 * can assert the whole sequence.
 */
using BRAVANIA.Core.Abstractions;

namespace BRAVANIA.UI.Foundation.Tests.Mvvm;

internal sealed class ToastRecorder : IToastService
{
    public List<(string Message, ToastLevel Level)> Shown { get; } = new();

    public void Show(string message, ToastLevel level) => Shown.Add((message, level));
}

internal sealed class LogRecorder : ILogService
{
    /// <summary>
    /// The level is stored as the method's name, and only Error entries keep an exception.
    /// </summary>
    public List<(string Level, string Message, Exception? Exception)> Entries { get; } = new();

    public void Debug(string message) => Entries.Add(("Debug", message, null));

    public void Info(string message) => Entries.Add(("Info", message, null));

    public void Warn(string message) => Entries.Add(("Warn", message, null));

    public void Error(string message, Exception? exception = null) => Entries.Add(("Error", message, exception));
}
