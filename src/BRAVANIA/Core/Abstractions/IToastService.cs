/*
 * Shows one message at a ToastLevel; ToastRecorder captures these calls in tests.
 */
namespace BRAVANIA.Core.Abstractions;

public interface IToastService
{
    void Show(string message, ToastLevel level);
}
