/*
 * Plain enums for status cell fit and for chip appearance, level and size; the converters here
 * return BRAVANIAStatusChipLevel, whose zero default is Neutral.
 */
namespace BRAVANIA.UI.Foundation;

public enum BRAVANIAStatusCellFit
{
    Stretch = 0,
    Inline = 1,
}

public enum BRAVANIAStatusChipAppearance
{
    Outline = 0,
    Filled = 1,
}

public enum BRAVANIAStatusChipLevel
{
    Neutral = 0,
    Info = 1,
    Success = 2,
    Warning = 3,
    Danger = 4,
}

public enum BRAVANIAStatusChipSize
{
    Normal = 0,
    Small = 1,
}
