using System;

namespace BRAVANIA.UI.Foundation.Logging;

/// <summary>
/// 日志条目接口
/// </summary>
public interface ISDMLogEntry
{
    /// <summary>
    /// Level uses the ordered values of BRAVANIALogLevel, so entries can be filtered by threshold.
    /// </summary>
    DateTime Timestamp { get; }
    BRAVANIALogLevel Level { get; }
    string Message { get; }
}
