namespace BRAVANIA.UI.Foundation;

using System.Windows;

/// <summary>
/// Window whose look comes from the application's theme styles.
/// </summary>
public class ThemedWindow : Window
{
}
