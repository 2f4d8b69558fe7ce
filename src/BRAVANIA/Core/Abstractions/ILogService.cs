/*
 * Four severity levels; only Error takes an optional exception.
 */
namespace BRAVANIA.Core.Abstractions;

public interface ILogService
{
    void Debug(string message);

    void Info(string message);

    void Warn(string message);

    void Error(string message, Exception? exception = null);
}
