/*
 * Creates the WPF element used to edit a work trajectory.
 */
using System.Windows;

namespace BRAVANIA.UI.Foundation.Abstractions;

public interface ITrajectoryEditorProvider
{
    FrameworkElement CreateWorkTrajectoryEditor();
}
