/*
 * Resolves dynamic property editors: it reports whether it handles a field and builds that field's
 * editor inside the host.
 */
using System.Windows;

namespace BRAVANIA.UI.Foundation.Settings;

public interface IDynamicPropertyEditorResolver
{
    int Order { get; }

    bool CanHandle(DynamicPropertyField field);

    FrameworkElement CreateEditor(DynamicPropertyField field, DynamicPropertyEditor host);
}
