namespace BRAVANIA.UI.Foundation.Mvvm;

/// <summary>保存失败上报级别（默认 Error）。</summary>
public enum SaveFailureLogLevel { Error, Warning }
