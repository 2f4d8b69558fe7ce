/*
 * Asks the Desktop Window Manager to draw a WPF window with square corners. If the native handle
 * exists, the attribute is set at once. Otherwise a one-shot SourceInitialized handler sets it as
 * soon as the handle is created.
 */
namespace BRAVANIA.UI.Foundation;

using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

public static class DwmWindowCorners
{
    /// <summary>
    /// Both values are passed as-is to the native call as the attribute id and its int payload.
    /// </summary>
    private const int DwmwaWindowCornerPreference = 33;
    private const int DwmwcpDoNotRound = 1;

    [DllImport("dwmapi.dll")]
    private static extern int DwmSetWindowAttribute(
        nint hwnd,
        int dwAttribute,
        ref int pvAttribute,
        int cbAttribute);

    public static void DisableRounding(Window window)
    {
        ArgumentNullException.ThrowIfNull(window);

        void ApplyToWindow()
        {
            var handle = new WindowInteropHelper(window).Handle;
            if (handle == IntPtr.Zero)
            {
                // The handle is not created yet, so nothing is applied.
                return; // 窗口句柄尚未创建。
            }

            var preference = DwmwcpDoNotRound;
            // The HRESULT is discarded, so a failed call leaves the window unchanged without any
            // error.
            _ = DwmSetWindowAttribute(handle, DwmwaWindowCornerPreference, ref preference, sizeof(int));
        }

        if (new WindowInteropHelper(window).Handle != IntPtr.Zero)
        {
            ApplyToWindow();
            return;
        }

        // Declared as null first so the lambda can refer to itself and unsubscribe, which means
        // later SourceInitialized events do not apply the setting again.
        EventHandler? onSourceInitialized = null;
        onSourceInitialized = (_, _) =>
        {
            window.SourceInitialized -= onSourceInitialized;
            ApplyToWindow();
        };
        window.SourceInitialized += onSourceInitialized;
    }
}
