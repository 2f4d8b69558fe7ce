/*
 * Reads and writes localization entries per category in a language directory, and reloads
 * overrides either synchronously or asynchronously with cancellation.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace BRAVANIA.UI.Foundation.Localization;

public interface ILocalizationEditorService
{
    string LanguageDirectory { get; }

    IReadOnlyList<LocalizationCategoryDescriptor> GetCategories();

    IReadOnlyList<LocalizationResourceEntry> GetEntries(string category);

    void SaveEntries(string category, IEnumerable<LocalizationResourceEntry> entries);

    void ReloadOverrides();

    Task ReloadOverridesAsync(CancellationToken cancellationToken = default);
}
