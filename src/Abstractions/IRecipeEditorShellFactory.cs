/*
 * Builds one WPF element that hosts the recipe editor.
 */
using System.Windows;

namespace BRAVANIA.UI.Foundation.Abstractions;

public interface IRecipeEditorShellFactory
{
    FrameworkElement CreateEditor();
}
