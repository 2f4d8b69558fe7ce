/*
 * Checks when LocalizationResourceEntry counts a value as an override, and how
 * LocalizationCategoryDescriptor turns a category into its display name.
 */
using BRAVANIA.UI.Foundation.Localization;

namespace BRAVANIA.UI.Foundation.Tests.Localization;

public class LocalizationModelsTests
{
    [Fact]
    public void OverrideIsANonBlankValueThatDiffersFromItsTrimmedBase()
    {
        var entry = new LocalizationResourceEntry { Key = "Ok", BaseEnUs = "OK", BaseZhCn = "确定", BaseJaJp = "OK" };
        // " OK " trims to the base OK, so it is no override, and a blank value is none either;
        // "ok" differs only by case, yet it still counts.
        entry.SetValue(Language.en_US, " OK ");
        entry.SetValue(Language.zh_CN, "  ");
        entry.SetValue(Language.ja_JP, "ok");

        Assert.False(entry.HasOverride(Language.en_US));
        Assert.False(entry.HasOverride(Language.zh_CN));
        Assert.True(entry.HasOverride(Language.ja_JP));
        Assert.True(entry.HasOverrides);
    }

    /// <summary>
    /// A whole-name or last-segment match gives a display name; otherwise the category stays as it
    /// is, trailing dot included, and a blank category gives an empty name.
    /// </summary>
    [Theory]
    [InlineData("alarm", "报警")]
    [InlineData("Module.Motion", "运动控制")]
    [InlineData("Module.Unknown", "Module.Unknown")]
    [InlineData("Motion.", "Motion.")]
    [InlineData(" ", "")]
    public void CategoryDisplayNameLooksUpWholeNameThenLastSegment(string category, string displayName)
    {
        Assert.Equal(displayName, new LocalizationCategoryDescriptor { Category = category }.DisplayName);
    }
}
