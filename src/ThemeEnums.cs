/*
 * Declares theme choices: a light or dark colour mode, and a style pack.
 */
namespace BRAVANIA.UI.Foundation;

public enum ThemeColorMode
{
    Light = 0,
    Dark = 1
}

public enum ThemeStylePack
{
    Classic = 0,
    Industrial = 1
}
