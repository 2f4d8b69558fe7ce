/*
 * Supplies recipe editor and vision configuration views for one profile id.
 */
using System.Windows;

namespace BRAVANIA.UI.Foundation.Abstractions;

public interface IRecipeEditorViewProvider
{
    string ProfileId { get; }

    FrameworkElement CreateEditor();

    FrameworkElement CreateVisionCfgView();
}
