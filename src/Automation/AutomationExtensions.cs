using System.Windows;
using System.Windows.Automation;

namespace BRAVANIA.UI.Foundation.Automation;

public static class AutomationExtensions
{
    /// <summary>
    /// Sets the UI Automation id that UI tests find the element by.
    /// </summary>
    public static void SetId(this FrameworkElement element, string id) =>
        AutomationProperties.SetAutomationId(element, id);
}
