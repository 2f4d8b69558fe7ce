/*
 * Declares no members, so an instance carries no state or behavior.
 */
namespace BRAVANIA.UI.Foundation.Settings;

public class DynamicPropertyEditor
{
}
