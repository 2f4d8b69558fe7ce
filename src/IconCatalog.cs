namespace BRAVANIA.UI.Foundation;

using System.Windows;
using System.Windows.Media;

/// <summary>
/// Icons are geometries in the application's resources, keyed by the <see cref="IconKeys"/> values.
/// </summary>
public static class IconCatalog
{
    /// <summary>
    /// Null when there is no application or no geometry under the key.
    /// </summary>
    public static Geometry? GetGeometry(string key) =>
        Application.Current?.TryFindResource(key) as Geometry;
}
