/*
 * Supplies the framework element used for editing a work trajectory.
 */
using System.Windows;

namespace BRAVANIA.UI.Foundation.Abstractions;

public interface ITrajectoryEditorViewProvider
{
    FrameworkElement CreateWorkTrajectoryEditor();
}
