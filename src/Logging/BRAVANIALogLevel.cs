/*
 * Numbers log levels ascending, from Trace at 0 to Fatal at 5.
 */
namespace BRAVANIA.UI.Foundation.Logging;

/// <summary>
/// 日志级别
/// </summary>
public enum BRAVANIALogLevel
{
    Trace = 0,
    Debug = 1,
    Info = 2,
    Warning = 3,
    Error = 4,
    Fatal = 5
}
