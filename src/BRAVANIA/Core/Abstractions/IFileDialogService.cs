/*
 * Declares folder, open-file and save-file prompts that return nullable paths; the open prompt
 * returns an array so that multiSelect can yield several files.
 */
namespace BRAVANIA.Core.Abstractions;

/// <summary>
/// Folder, open-file and save-file prompts.
/// </summary>
public interface IFileDialogService
{
    string? ShowFolderBrowser(string title = "选择文件夹", string? initialPath = null);

    string[]? ShowOpenFileDialog(string title = "打开文件", string filter = "所有文件|*.*", string? initialPath = null, bool multiSelect = false);

    string? ShowSaveFileDialog(string title = "保存文件", string filter = "所有文件|*.*", string? defaultFileName = null, string? initialPath = null);
}
