/*
 * Declares text, date and selection prompts; selections come back as positions in the given items,
 * an int for one choice and an int array for multi-selection.
 */
namespace BRAVANIA.Core.Abstractions;

/// <summary>
/// Input and selection prompts.
/// </summary>
public interface IInputDialogService
{
    string? ShowInput(string message, string title = "输入", string? defaultValue = "");

    /// <summary>
    /// selectedIndex and checkedIndices are positions in items, so they index the same sequence
    /// that the prompt lists.
    /// </summary>
    int ShowListSelection(string message, string title, IEnumerable<string> items, int selectedIndex = 0);

    int[]? ShowMultiSelection(string message, string title, IEnumerable<string> items, IEnumerable<int>? checkedIndices = null);

    int ShowComboBoxSelection(string message, string title, IEnumerable<string> items, int selectedIndex = 0);

    DateTime? ShowDatePicker(string message, string title, DateTime? defaultDate = null);

    int ShowFilterableList(string message, string title, IEnumerable<string> items, int selectedIndex = 0);
}
