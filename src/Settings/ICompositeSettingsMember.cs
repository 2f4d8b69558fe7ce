/*
 * Describes one section of a composite settings page, giving its group id, order, title,
 * localization flag, industry packs and minimum operation mode, and builds that section.
 */
using System.Collections.Generic;

namespace BRAVANIA.UI.Foundation.Settings;

public interface ICompositeSettingsMember
{
    string CompositeSettingId { get; }

    int Order { get; }

    string SectionTitle { get; }

    bool Localize { get; }

    IReadOnlyCollection<string> IndustryPackIds { get; }

    BRAVANIA.Equipment.Operation.OperationMode MinOperationMode { get; }

    CompositeSettingsSection CreateSection();
}
