namespace BRAVANIA.Core.Abstractions;

/// <summary>
/// None is what a box reports when it times out, or closes without a button in a set that has no
/// Cancel.
/// </summary>
public enum DialogResult
{
    None,
    Ok,
    Cancel,
    Yes,
    No,
}
