using System.Collections;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BRAVANIA.Core.Abstractions;

namespace BRAVANIA.UI.Foundation.Localization;

/// <summary>
/// Multilingual localization service that preserves compiled base resources and
/// keeps developer CSV files as editable overrides in Language/.
/// </summary>
public class LocalizationService : ILocalizationService, ILocalizationEditorService
{
    private const string CsvHeader = "Key,zh_CN,zh_TW,en_US,ja_JP,ko_KR,vi_VN,th_TH";
    private const int ResourceCategoryPriority = 0;
    private const int CsvCategoryPriority = 1;
    private const string ResourcePathPrefix = ".Resources.Localization.";
    private const string ResourceFileSuffix = ".resources";
    private static readonly Language[] SupportedLanguages =
    [
        Language.zh_CN,
        Language.zh_TW,
        Language.en_US,
        Language.ja_JP,
        Language.ko_KR,
        Language.vi_VN,
        Language.th_TH
    ];
    private static readonly Dictionary<string, Language> HeaderAliases = new(StringComparer.OrdinalIgnoreCase)
    {
        ["Chinese"] = Language.zh_CN,
        ["English"] = Language.en_US,
        ["Japanese"] = Language.ja_JP,
        ["Korean"] = Language.ko_KR,
        ["Vietnamese"] = Language.vi_VN,
        ["Thai"] = Language.th_TH,
        ["Default"] = Language.zh_CN
    };

    private readonly ILogService? _logger;
    private readonly string _languageDirectory;
    private readonly ConcurrentDictionary<string, Dictionary<string, Dictionary<Language, string>>> _csvTranslations =
        new(StringComparer.OrdinalIgnoreCase);
    private readonly ConcurrentDictionary<string, Dictionary<string, Dictionary<Language, string>>> _runtimeTranslations =
        new(StringComparer.OrdinalIgnoreCase);
    private readonly ConcurrentDictionary<string, ResourceManager?> _resourceManagers =
        new(StringComparer.OrdinalIgnoreCase);
    private readonly ConcurrentDictionary<string, Assembly> _registeredProviders =
        new(StringComparer.OrdinalIgnoreCase);
    private readonly ConcurrentDictionary<string, RegisteredResourceDescriptor> _resourceDescriptors =
        new(StringComparer.OrdinalIgnoreCase);
    private readonly ConcurrentDictionary<string, byte> _ambiguousCategories =
        new(StringComparer.OrdinalIgnoreCase);
    private Language _currentLanguage = Language.zh_CN;

    /// <summary>
    /// Initializes the localization service with the development Language/ directory and culture defaults.
    /// </summary>
    /// <param name="logger">Optional logger used for localization diagnostics.</param>
    public LocalizationService(ILogService? logger = null)
    {
        _logger = logger;
        _languageDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Language");
        ApplyCulture(_currentLanguage);
    }

    /// <summary>
    /// Gets the development Language directory used by the desktop application.
    /// </summary>
    public string LanguageDirectory => _languageDirectory;

    /// <summary>
    /// Gets the current desktop UI language.
    /// </summary>
    public Language CurrentLanguage => _currentLanguage;

    /// <summary>
    /// Raised after the current language or translation data changes.
    /// </summary>
    public event EventHandler<Language>? LanguageChanged;

    /// <summary>
    /// Switches the current language, applies the culture, and raises LanguageChanged.
    /// </summary>
    /// <param name="language">The language to activate.</param>
    public void SetLanguage(Language language)
    {
        // Setting the same language again raises no event.
        if (_currentLanguage == language)
        {
            return;
        }

        _currentLanguage = language;
        ApplyCulture(language);
        _logger?.Info($"Language switched to {language}");
        NotifyTranslationsChanged();
    }

    /// <summary>
    /// Resolves a full key using the longest registered category prefix, with Category.Key fallback parsing.
    /// </summary>
    /// <param name="key">Full localization key, such as Common.Ready.</param>
    /// <param name="defaultValue">Fallback text when the translation is missing.</param>
    /// <returns>The localized text or the fallback value.</returns>
    public string GetText(string key, string? defaultValue = null)
    {
        if (!TryResolveFullKey(key, out var category, out var entryKey))
        {
            // An unparseable key is returned unchanged when no default is given.
            return defaultValue ?? key;
        }

        return GetText(category, entryKey, defaultValue);
    }

    /// <summary>
    /// Resolves text using runtime, CSV override, then compiled resource precedence.
    /// Falls back from the current language to Chinese and English.
    /// </summary>
    /// <param name="category">Localization category used for lookup.</param>
    /// <param name="key">Entry key inside the category.</param>
    /// <param name="defaultValue">Fallback text when the translation is missing.</param>
    /// <returns>The localized text or the fallback value.</returns>
    public string GetText(string category, string key, string? defaultValue = null)
    {
        // Each language is checked across all three stores before moving to the next fallback
        // language, so a runtime or CSV value in a fallback language never outranks a compiled
        // value in the current language.
        foreach (var language in GetFallbackLanguages(_currentLanguage))
        {
            if (TryGetTranslation(_runtimeTranslations, category, key, language, out var runtimeText))
            {
                return runtimeText;
            }

            if (TryGetTranslation(_csvTranslations, category, key, language, out var csvText))
            {
                return csvText;
            }

            if (TryGetResourceText(category, key, language, out var resourceText))
            {
                return resourceText;
            }
        }

        // With no default the caller sees the full Category.Key string, which keeps missing
        // translations visible in the UI.
        return defaultValue ?? $"{category}.{key}";
    }

    /// <summary>
    /// Loads CSV override files from the development Language/ directory.
    /// </summary>
    public void LoadLanguageFiles()
    {
        EnsureLanguageDirectory();

        // The store is cleared before reading, so a deleted CSV file stops overriding after
        // reload; between the clear and the reads, lookups see no overrides.
        _csvTranslations.Clear();
        var files = Directory.GetFiles(_languageDirectory, "*.csv");
        foreach (var file in files)
        {
            LoadCsvFile(file);
        }

        // Counts keys with at least one non-blank value, since keys whose values were all blank
        // are never stored.
        var entryCount = _csvTranslations.Sum(category => category.Value.Count);

        _logger?.Info($"Loaded {files.Length} localization override files with {entryCount} entries.");
    }

    /// <summary>
    /// Reloads all CSV overrides and raises LanguageChanged so registered UI can refresh.
    /// </summary>
    public void ReloadOverrides()
    {
        LoadLanguageFiles();
        NotifyTranslationsChanged();
    }

    /// <summary>
    /// Runs CSV override reload work on a background task and raises LanguageChanged afterward.
    /// </summary>
    /// <param name="cancellationToken">Cancels the reload before or after file work.</param>
    public async Task ReloadOverridesAsync(CancellationToken cancellationToken = default)
    {
        // The token is checked inside the task before file work and again afterward, so a reload
        // cancelled midway skips the change notification, though the loaded overrides stay.
        await Task.Run(() =>
        {
            cancellationToken.ThrowIfCancellationRequested();
            LoadLanguageFiles();
        }, cancellationToken);

        cancellationToken.ThrowIfCancellationRequested();
        NotifyTranslationsChanged();
    }

    /// <summary>
    /// Registers an in-memory translation that takes precedence over resource and CSV data.
    /// </summary>
    /// <param name="key">Localization key in Category.EntryKey format.</param>
    /// <param name="language">Language to update.</param>
    /// <param name="value">Runtime translation value.</param>
    public void RegisterTranslation(string key, Language language, string value)
    {
        // Keys that cannot be split into category and entry are ignored without notice.
        if (!TryResolveFullKey(key, out var category, out var entryKey))
        {
            return;
        }

        // No LanguageChanged is raised here, so already-displayed text does not refresh until
        // another change notification.
        SetStoreValue(_runtimeTranslations, category, entryKey, language, value);
    }

    /// <summary>
    /// Exports a single category to the specified CSV file.
    /// </summary>
    /// <param name="category">Localization category to export.</param>
    /// <param name="filePath">Target CSV file path.</param>
    public void ExportLanguageFile(string category, string filePath)
    {
        WriteCsvFile(filePath, GetEntries(category), exportAllValues: true);
    }

    /// <summary>
    /// Returns base resource categories and CSV-only categories in priority order.
    /// </summary>
    /// <returns>Category descriptors with base-resource and override flags.</returns>
    public IReadOnlyList<LocalizationCategoryDescriptor> GetCategories()
    {
        var categories = new Dictionary<string, LocalizationCategoryDescriptor>(StringComparer.OrdinalIgnoreCase);
        foreach (var descriptor in _resourceDescriptors.Values)
        {
            var category = descriptor.GetDisplayCategory(_ambiguousCategories);
            categories[category] = new LocalizationCategoryDescriptor
            {
                Category = category,
                HasBaseResource = true,
                HasOverrides = HasCsvOverrides(category)
            };
        }

        // CSV categories keep the base-resource flag of a resource category with the same display
        // name, otherwise they are marked CSV-only.
        foreach (var category in _csvTranslations.Keys)
        {
            categories.TryGetValue(category, out var existing);
            categories[category] = new LocalizationCategoryDescriptor
            {
                Category = category,
                HasBaseResource = existing?.HasBaseResource ?? false,
                HasOverrides = HasCsvOverrides(category)
            };
        }

        // Resource-backed categories sort first, then by display name, then by category name.
        return categories.Values
            .OrderBy(GetCategoryPriority)
            .ThenBy(item => item.DisplayName, StringComparer.OrdinalIgnoreCase)
            .ThenBy(item => item.Category, StringComparer.OrdinalIgnoreCase)
            .ToList();
    }

    /// <summary>
    /// Returns editable entries for a category by merging compiled resources and CSV overrides.
    /// </summary>
    /// <param name="category">Localization category to inspect.</param>
    /// <returns>Ordered editable localization entries.</returns>
    public IReadOnlyList<LocalizationResourceEntry> GetEntries(string category)
    {
        var entries = new Dictionary<string, LocalizationResourceEntry>(StringComparer.OrdinalIgnoreCase);
        if (TryGetDescriptorForEditorCategory(category, out var descriptor))
        {
            LoadBaseEntries(category, descriptor, entries);
        }

        if (_csvTranslations.TryGetValue(category, out var csvEntries))
        {
            foreach (var entry in csvEntries)
            {
                var item = GetOrCreateEntry(entries, entry.Key);
                foreach (var (language, value) in entry.Value)
                {
                    item.SetValue(language, value);
                }
            }
        }

        return entries.Values.OrderBy(item => item.Key, StringComparer.OrdinalIgnoreCase).ToList();
    }

    /// <summary>
    /// Saves only overridden localization values to Language/{category}.csv.
    /// </summary>
    /// <param name="category">Localization category to save.</param>
    /// <param name="entries">Edited localization entries.</param>
    public void SaveEntries(string category, IEnumerable<LocalizationResourceEntry> entries)
    {
        EnsureLanguageDirectory();
        // The same ordered list is written to disk and into memory, so the file and the in-memory
        // overrides agree without a reload.
        var orderedEntries = entries.OrderBy(item => item.Key, StringComparer.OrdinalIgnoreCase).ToList();
        WriteCsvFile(Path.Combine(_languageDirectory, $"{category}.csv"), orderedEntries, exportAllValues: false);
        ReplaceCsvCategory(category, orderedEntries);
        NotifyTranslationsChanged();
        _logger?.Info($"Saved localization category overrides: {category}");
    }

    /// <summary>
    /// Registers a manual resource provider under a category name or package prefix.
    /// </summary>
    /// <param name="prefix">Provider prefix, such as BRAVANIA.Plugins.Contracts.Resources.Localization.</param>
    /// <param name="assembly">Assembly containing the compiled .resources entry.</param>
    public void RegisterResourceProvider(string prefix, Assembly assembly)
    {
        _registeredProviders[prefix] = assembly;
        // Dropping the cached manager forces the next lookup to rebuild it from the new assembly;
        // otherwise a manager built earlier, or a cached null, would keep being used.
        _resourceManagers.TryRemove(prefix, out _);
        _logger?.Info($"Registered localization resource provider {prefix} -> {assembly.GetName().Name}");
    }

    /// <summary>
    /// Scans an assembly for .resources entries and registers Prefix.Category for each discovered resource.
    /// Ambiguous unqualified categories are not registered and must be called with their prefixed key.
    /// </summary>
    /// <param name="prefix">Package or assembly namespace prefix for discovered resources.</param>
    /// <param name="assembly">Assembly containing embedded .resources entries.</param>
    public void RegisterResourceProviders(string prefix, Assembly assembly)
    {
        var resourceNames = assembly.GetManifestResourceNames()
            .Where(name => name.Contains(ResourcePathPrefix, StringComparison.OrdinalIgnoreCase) &&
                           name.EndsWith(ResourceFileSuffix, StringComparison.OrdinalIgnoreCase));
        foreach (var resourceName in resourceNames)
        {
            var markerIndex = resourceName.IndexOf(ResourcePathPrefix, StringComparison.OrdinalIgnoreCase);
            if (markerIndex < 0)
            {
                continue;
            }

            var tail = resourceName[(markerIndex + ResourcePathPrefix.Length)..];
            // "Foo.Resources.Localization.Common.resources" gives category "Common"; a resource named
            // just "Foo.Resources.Localization.resources" leaves a tail shorter than the suffix and
            // no category.
            var category = tail.Length > ResourceFileSuffix.Length ? tail[..^ResourceFileSuffix.Length] : string.Empty;
            if (string.IsNullOrWhiteSpace(category))
            {
                continue;
            }

            // The prefixed name is always registered, so Prefix.Category keys keep working even
            // when the bare category becomes ambiguous.
            var fullCategory = $"{prefix}.{category}";
            _registeredProviders[fullCategory] = assembly;
            _resourceManagers.TryRemove(fullCategory, out _);
            // The descriptor key includes the assembly full name, prefix and category, so the same
            // resource seen through two prefixes yields two editor descriptors.
            _resourceDescriptors[$"{assembly.FullName}|{prefix}|{category}"] =
                new RegisteredResourceDescriptor(prefix, category, assembly, resourceName);

            // Once a bare category is marked ambiguous it stays unresolvable by its short name,
            // even for later assemblies; only Prefix.Category keys resolve it from then on.
            if (_ambiguousCategories.ContainsKey(category))
            {
                _resourceManagers.TryRemove(category, out _);
                continue;
            }

            // Re-registering the same assembly under another prefix must not mark the bare
            // category ambiguous, so an identical provider only drops the cached manager.
            if (_registeredProviders.TryGetValue(category, out var existingAssembly) &&
                ReferenceEquals(existingAssembly, assembly))
            {
                _resourceManagers.TryRemove(category, out _);
                continue;
            }

            // A second, different assembly claiming the same bare category removes the short-name
            // provider entirely instead of picking a winner, and the cached manager is dropped so
            // lookups stop using the first assembly.
            if (_registeredProviders.TryGetValue(category, out existingAssembly))
            {
                _ambiguousCategories[category] = 0;
                _registeredProviders.TryRemove(category, out _);
                _resourceManagers.TryRemove(category, out _);
                _logger?.Warn($"Duplicate localization category {category}: {existingAssembly.GetName().Name}, {assembly.GetName().Name}. Use {fullCategory}.Key instead of {category}.Key.");
                continue;
            }

            _registeredProviders[category] = assembly;
            _resourceManagers.TryRemove(category, out _);
        }

        _logger?.Info($"Registered localization resources for {prefix} -> {assembly.GetName().Name}");
    }

    /// <summary>
    /// Loads a single UTF-8 CSV override file, skipping empty values so callers can fall back.
    /// </summary>
    /// <param name="filePath">Path to a Category.csv override file.</param>
    private void LoadCsvFile(string filePath)
    {
        try
        {
            var lines = SplitCsvRows(File.ReadAllText(filePath, Encoding.UTF8));
            // A file with only a header, or empty, registers no category at all, leaving any
            // overrides loaded earlier for that category in place until the store is cleared.
            if (lines.Length < 2)
            {
                return;
            }

            var headers = ParseCsvLine(lines[0]);
            var languageColumns = new Dictionary<Language, int>();
            for (var i = 1; i < headers.Length; i++)
            {
                var header = headers[i].Trim();
                // Headers like "zh-CN" or "en_us" map straight to the enum; the first column is
                // always taken as the key and never as a language.
                if (Enum.TryParse<Language>(header.Replace("-", "_"), true, out var language))
                {
                    languageColumns[language] = i;
                    continue;
                }

                // Both "Chinese" and "Default" map to zh_CN, so if both appear the later column
                // wins.
                if (HeaderAliases.TryGetValue(header, out language))
                {
                    languageColumns[language] = i;
                }
            }

            // The category is the file name, so "Common.csv" overrides category "Common"; case
            // differences between files collide in the case-insensitive store.
            var category = Path.GetFileNameWithoutExtension(filePath);
            var csvEntries = new Dictionary<string, Dictionary<Language, string>>(StringComparer.OrdinalIgnoreCase);

            for (var i = 1; i < lines.Length; i++)
            {
                // A quoted cell holding a line break, which Escape writes, stays in its row.
                var values = ParseCsvLine(lines[i]);
                if (values.Length == 0)
                {
                    continue;
                }

                var entryKey = values[0].Trim();
                if (string.IsNullOrWhiteSpace(entryKey))
                {
                    continue;
                }

                var languageValues = new Dictionary<Language, string>();
                foreach (var column in languageColumns)
                {
                    // Short rows are allowed; missing trailing cells are treated like blank
                    // values.
                    if (column.Value >= values.Length)
                    {
                        continue;
                    }

                    // Empty values are skipped so GetText can fall back
                    // instead of showing blank UI text.
                    var value = values[column.Value].Trim();
                    if (!string.IsNullOrWhiteSpace(value))
                    {
                        languageValues[column.Key] = value;
                    }
                }

                // Rows whose values are all blank are dropped, so the key still falls back to
                // resources.
                if (languageValues.Count > 0)
                {
                    csvEntries[entryKey] = languageValues;
                }
            }

            _csvTranslations[category] = csvEntries;
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            _logger?.Error($"Failed to load localization file {filePath}: {ex.Message}");
        }
    }

    /// <summary>
    /// Loads base entries from a registered ResourceManager into an editor entry map.
    /// </summary>
    /// <param name="category">Display/actual category currently being edited.</param>
    /// <param name="descriptor">Resource descriptor that owns the category.</param>
    /// <param name="entries">Mutable entry map used by the CSV editor.</param>
    private void LoadBaseEntries(string category, RegisteredResourceDescriptor descriptor, IDictionary<string, LocalizationResourceEntry> entries)
    {
        // The manager is looked up by the editor category, which is the prefixed name for
        // ambiguous categories, while entry keys come from the descriptor's own resource stream.
        var manager = _resourceManagers.GetOrAdd(category, ResolveResourceManager);
        if (manager == null)
        {
            return;
        }

        using var stream = descriptor.Assembly.GetManifestResourceStream(descriptor.ResourceName);
        if (stream == null)
        {
            return;
        }

        using var reader = new ResourceReader(stream);
        foreach (DictionaryEntry resourceEntry in reader)
        {
            // Non-string resources such as images are skipped; null values are kept as empty
            // entries.
            if (resourceEntry.Key is not string entryKey || (resourceEntry.Value is not string && resourceEntry.Value != null))
            {
                continue;
            }

            var item = GetOrCreateEntry(entries, entryKey);
            foreach (var language in SupportedLanguages)
            {
                // GetString falls back through parent and neutral cultures, so a base value may
                // hold text from another language rather than being empty.
                var value = manager.GetString(entryKey, ToCultureInfo(language)) ?? string.Empty;
                item.SetBaseValue(language, value);
                // Setting both base and current value makes the entry start with no override; CSV
                // values applied later in GetEntries then differ from the base.
                item.SetValue(language, value);
            }
        }
    }

    /// <summary>
    /// Gets or creates a localization entry by key name.
    /// </summary>
    /// <param name="entries">Entry map being edited.</param>
    /// <param name="entryKey">Resource or CSV key.</param>
    /// <returns>Existing or new editable entry.</returns>
    private LocalizationResourceEntry GetOrCreateEntry(IDictionary<string, LocalizationResourceEntry> entries, string entryKey)
    {
        if (entries.TryGetValue(entryKey, out var entry))
        {
            return entry;
        }

        entry = new LocalizationResourceEntry
        {
            Key = entryKey
        };
        entries[entryKey] = entry;
        return entry;
    }

    /// <summary>
    /// Replaces one loaded CSV category with explicit override values from an editor save.
    /// </summary>
    /// <param name="category">Category whose in-memory CSV overrides should be replaced.</param>
    /// <param name="entries">Saved editor entries.</param>
    private void ReplaceCsvCategory(string category, IEnumerable<LocalizationResourceEntry> entries)
    {
        var csvEntries = new Dictionary<string, Dictionary<Language, string>>(StringComparer.OrdinalIgnoreCase);
        foreach (var entry in entries)
        {
            var languageValues = new Dictionary<Language, string>();
            foreach (var language in SupportedLanguages)
            {
                // Only values that differ from the base, as decided by HasOverride, are stored,
                // matching what WriteCsvFile writes when exportAllValues is false.
                if (entry.HasOverride(language))
                {
                    languageValues[language] = entry.GetValue(language).Trim();
                }
            }

            if (languageValues.Count > 0)
            {
                csvEntries[entry.Key] = languageValues;
            }
        }

        _csvTranslations[category] = csvEntries;
    }

    /// <summary>
    /// Writes a localization category as UTF-8 CSV with the repository header.
    /// </summary>
    /// <param name="filePath">Target CSV file path.</param>
    /// <param name="entries">Entries to write.</param>
    /// <param name="exportAllValues">True to export every effective value; false to export only explicit overrides.</param>
    private void WriteCsvFile(string filePath, IEnumerable<LocalizationResourceEntry> entries, bool exportAllValues)
    {
        var builder = new StringBuilder();
        builder.AppendLine(CsvHeader);

        foreach (var entry in entries)
        {
            builder.Append(Escape(entry.Key));
            foreach (var language in SupportedLanguages)
            {
                builder.Append(',');
                // Export writes every effective value, while save leaves non-overridden cells
                // empty; LoadCsvFile skips empty cells, so saved files fall back to the base text.
                var value = exportAllValues
                    ? entry.GetValue(language)
                    : entry.HasOverride(language) ? entry.GetValue(language) : string.Empty;
                builder.Append(Escape(value));
            }

            builder.AppendLine();
        }

        File.WriteAllText(filePath, builder.ToString(), Encoding.UTF8);
    }

    /// <summary>
    /// Yields the requested language followed by Chinese and English fallback languages without duplicates.
    /// </summary>
    /// <param name="language">Requested language.</param>
    /// <returns>Ordered language candidates.</returns>
    private static IEnumerable<Language> GetFallbackLanguages(Language language)
    {
        // zh_CN gives zh_CN then en_US; ja_JP gives ja_JP, zh_CN, en_US; no language appears
        // twice.
        yield return language;

        if (language != Language.zh_CN)
        {
            yield return Language.zh_CN;
        }

        if (language != Language.en_US)
        {
            yield return Language.en_US;
        }
    }

    /// <summary>
    /// Looks up a non-blank translation from a runtime or CSV store.
    /// </summary>
    /// <param name="store">Translation store to inspect.</param>
    /// <param name="category">Category containing the key.</param>
    /// <param name="entryKey">Key inside the category.</param>
    /// <param name="language">Language to retrieve.</param>
    /// <param name="text">Translated text when found.</param>
    /// <returns>True when a non-blank translation exists.</returns>
    private bool TryGetTranslation(
        ConcurrentDictionary<string, Dictionary<string, Dictionary<Language, string>>> store,
        string category,
        string entryKey,
        Language language,
        out string text)
    {
        text = string.Empty;
        // A blank stored value counts as missing, so a runtime or CSV entry set to whitespace
        // falls through to the next store.
        if (!store.TryGetValue(category, out var categoryEntries) ||
            !categoryEntries.TryGetValue(entryKey, out var translations) ||
            !translations.TryGetValue(language, out var candidate) ||
            string.IsNullOrWhiteSpace(candidate))
        {
            return false;
        }

        text = candidate;
        return true;
    }

    /// <summary>
    /// Creates or updates a translation in a category/key/language store.
    /// </summary>
    /// <param name="store">Translation store to mutate.</param>
    /// <param name="category">Category containing the key.</param>
    /// <param name="entryKey">Key inside the category.</param>
    /// <param name="language">Language to store.</param>
    /// <param name="value">Translation value.</param>
    private void SetStoreValue(
        ConcurrentDictionary<string, Dictionary<string, Dictionary<Language, string>>> store,
        string category,
        string entryKey,
        Language language,
        string value)
    {
        // The inner dictionaries are plain Dictionary, so concurrent writers to the same category
        // are not synchronised by the outer ConcurrentDictionary.
        var categoryEntries = store.GetOrAdd(category, _ => new Dictionary<string, Dictionary<Language, string>>(StringComparer.OrdinalIgnoreCase));
        if (!categoryEntries.TryGetValue(entryKey, out var translations))
        {
            translations = new Dictionary<Language, string>();
            categoryEntries[entryKey] = translations;
        }

        translations[language] = value;
    }

    /// <summary>
    /// Resolves a text value from the cached ResourceManager for a category.
    /// </summary>
    /// <param name="category">Localization category to resolve.</param>
    /// <param name="entryKey">Resource key inside the category.</param>
    /// <param name="language">Language to retrieve.</param>
    /// <param name="text">Resource text when found.</param>
    /// <returns>True when a non-blank resource value exists.</returns>
    private bool TryGetResourceText(string category, string entryKey, Language language, out string text)
    {
        text = string.Empty;
        // A null manager is cached too, so a category with no resource is not rescanned across all
        // assemblies on every lookup.
        var manager = _resourceManagers.GetOrAdd(category, ResolveResourceManager);
        if (manager == null)
        {
            return false;
        }

        try
        {
            var culture = ToCultureInfo(language);
            var value = manager.GetString(entryKey, culture);
            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }

            text = value;
            return true;
        }
        catch (MissingManifestResourceException ex)
        {
            _logger?.Warn($"Localization resource not found for category {category}: {ex.Message}");
            // After a missing-resource failure the cached null stops further lookups for this
            // category until a provider registration removes the entry.
            _resourceManagers[category] = null;
            return false;
        }
    }

    /// <summary>
    /// Resolves the ResourceManager for a category from an explicit provider registration or assembly scan.
    /// </summary>
    /// <param name="category">Localization category to resolve.</param>
    /// <returns>ResourceManager for the category, or null when not found.</returns>
    private ResourceManager? ResolveResourceManager(string category)
    {
        // Ambiguous bare categories return null so that they resolve only through their prefixed
        // name, never through the assembly scan below.
        if (_ambiguousCategories.ContainsKey(category))
        {
            return null;
        }

        if (_registeredProviders.TryGetValue(category, out var assembly))
        {
            return ResolveFromAssembly(category, assembly);
        }

        // The scan matches on the resource name suffix, so any loaded assembly embedding a
        // same-named Localization resource can supply the category.
        var resourceSuffix = ResourcePathPrefix + category + ResourceFileSuffix;
        var matches = AppDomain.CurrentDomain.GetAssemblies()
            .Where(assembly => !assembly.IsDynamic)
            .Select(assembly => new
            {
                Assembly = assembly,
                ResourceName = assembly.GetManifestResourceNames()
                    .FirstOrDefault(name => name.EndsWith(resourceSuffix, StringComparison.OrdinalIgnoreCase))
            })
            .Where(item => !string.IsNullOrWhiteSpace(item.ResourceName))
            .ToList();
        if (matches.Count == 0)
        {
            return null;
        }

        // With several matches the first assembly in load order is used; the order of
        // GetAssemblies decides which one wins.
        if (matches.Count > 1)
        {
            var duplicateAssemblies = string.Join(", ", matches.Select(item => item.Assembly.GetName().Name));
            _logger?.Warn($"Multiple localization resource providers detected for category {category}: {duplicateAssemblies}. The first match {matches[0].Assembly.GetName().Name} will be used.");
        }

        var selected = matches[0];
        var resourceBaseName = selected.ResourceName![..^ResourceFileSuffix.Length];
        return new ResourceManager(resourceBaseName, selected.Assembly);
    }

    /// <summary>
    /// Loads a localization ResourceManager from a registered assembly using the longest matching dotted tail of the category name.
    /// </summary>
    /// <param name="category">Localization category to resolve.</param>
    /// <param name="assembly">Registered assembly that owns the resource.</param>
    /// <returns>ResourceManager for the category, or null when not found.</returns>
    private ResourceManager? ResolveFromAssembly(string category, Assembly assembly)
    {
        // The whole name is tried first, then each part after a dot, longest first, so
        // "Plugins.Contracts.Common" looks up the "Common" resource and "Plant.Line.Panel" finds
        // "Line.Panel" from a Localization subfolder; a leading or trailing dot does not split.
        var resourceCategory = category;
        var resourceNames = assembly.GetManifestResourceNames();
        bool Matches(string name) => name.EndsWith(ResourcePathPrefix + resourceCategory + ResourceFileSuffix, StringComparison.OrdinalIgnoreCase);
        var resourceName = resourceNames.FirstOrDefault(Matches);
        for (var dot = category.IndexOf('.'); resourceName == null && dot >= 0; dot = category.IndexOf('.', dot + 1))
        {
            if (dot > 0 && dot < category.Length - 1)
            {
                resourceCategory = category[(dot + 1)..];
                resourceName = resourceNames.FirstOrDefault(Matches);
            }
        }

        if (string.IsNullOrWhiteSpace(resourceName))
        {
            _logger?.Warn($"Registered assembly {assembly.GetName().Name} does not contain localization resource {resourceCategory}.");
            return null;
        }

        var resourceBaseName = resourceName[..^ResourceFileSuffix.Length];
        return new ResourceManager(resourceBaseName, assembly);
    }

    /// <summary>
    /// Resolves a full key by matching the longest registered category prefix.
    /// </summary>
    /// <param name="fullKey">Full localization key, such as Common.Ready or Modules.Foo.Button.Open.</param>
    /// <param name="category">Resolved category name.</param>
    /// <param name="entryKey">Remaining entry key.</param>
    /// <returns>True when a category and entry key are available.</returns>
    private bool TryResolveFullKey(string fullKey, out string category, out string entryKey)
    {
        category = string.Empty;
        entryKey = string.Empty;
        if (string.IsNullOrWhiteSpace(fullKey))
        {
            return false;
        }

        // The longest matching prefix wins, so with categories "Modules.Foo" and "Modules" the key
        // "Modules.Foo.Button.Open" splits into "Modules.Foo" and "Button.Open".
        var bestCategory = GetResolvableCategories()
            .Where(item => fullKey.StartsWith(item + ".", StringComparison.OrdinalIgnoreCase))
            .OrderByDescending(item => item.Length)
            .FirstOrDefault();
        if (!string.IsNullOrWhiteSpace(bestCategory))
        {
            category = bestCategory;
            entryKey = fullKey[(bestCategory.Length + 1)..];
            // A key equal to a category plus a trailing dot matches a category but leaves an empty
            // entry key, and is rejected rather than falling through to the first-dot split.
            return !string.IsNullOrWhiteSpace(entryKey);
        }

        // Without a known category the key is split at its first dot, so "Common.Ready" gives
        // category "Common" and entry "Ready"; a leading or trailing dot, or no dot, is rejected.
        var dotIndex = fullKey.IndexOf('.');
        if (dotIndex <= 0 || dotIndex >= fullKey.Length - 1)
        {
            return false;
        }

        category = fullKey[..dotIndex];
        entryKey = fullKey[(dotIndex + 1)..];
        return true;
    }

    /// <summary>
    /// Gets category names that can be resolved by lookup or key parsing.
    /// </summary>
    /// <returns>Resolvable language categories.</returns>
    private IEnumerable<string> GetResolvableCategories()
    {
        var categories = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        foreach (var category in _registeredProviders.Keys)
        {
            categories.Add(category);
        }

        foreach (var category in _csvTranslations.Keys)
        {
            categories.Add(category);
        }

        foreach (var category in _runtimeTranslations.Keys)
        {
            categories.Add(category);
        }

        return categories;
    }

    /// <summary>
    /// Tries to find a descriptor by the grouping shown in the editor UI.
    /// </summary>
    /// <param name="category">Editor grouping selected by the language editor UI.</param>
    /// <param name="descriptor">Descriptor that produced the grouping.</param>
    /// <returns>True when the grouping belongs to a registered resource.</returns>
    private bool TryGetDescriptorForEditorCategory(string category, out RegisteredResourceDescriptor descriptor)
    {
        // The first descriptor with a matching display name is used; if two share one, the other's
        // base entries are not shown.
        descriptor = _resourceDescriptors.Values.FirstOrDefault(item =>
            string.Equals(item.GetDisplayCategory(_ambiguousCategories), category, StringComparison.OrdinalIgnoreCase))!;
        return descriptor is not null;
    }

    /// <summary>
    /// Gets whether a category contains CSV overrides.
    /// </summary>
    /// <param name="category">Localization category to inspect.</param>
    /// <returns>True when CSV overrides are loaded for the category.</returns>
    private bool HasCsvOverrides(string category)
    {
        return _csvTranslations.TryGetValue(category, out var entries) && entries.Count > 0;
    }

    /// <summary>
    /// Returns priority for category sorting.
    /// </summary>
    /// <param name="category">Category descriptor being sorted.</param>
    /// <returns>0 for categories with compiled resources; 1 for CSV-only categories.</returns>
    private static int GetCategoryPriority(LocalizationCategoryDescriptor category)
    {
        return category.HasBaseResource ? ResourceCategoryPriority : CsvCategoryPriority;
    }

    /// <summary>
    /// Ensures the development Language directory exists.
    /// </summary>
    private void EnsureLanguageDirectory()
    {
        if (!Directory.Exists(_languageDirectory))
        {
            Directory.CreateDirectory(_languageDirectory);
        }
    }

    /// <summary>
    /// Raises the LanguageChanged event for the current language.
    /// </summary>
    private void NotifyTranslationsChanged()
    {
        LanguageChanged?.Invoke(this, _currentLanguage);
    }

    /// <summary>
    /// Applies culture to both current and default thread cultures.
    /// </summary>
    /// <param name="language">Language to apply.</param>
    private static void ApplyCulture(Language language)
    {
        var culture = ToCultureInfo(language);
        CultureInfo.CurrentCulture = culture;
        CultureInfo.CurrentUICulture = culture;
        // The default thread cultures are set too, so threads and tasks started later format with
        // the selected language.
        CultureInfo.DefaultThreadCurrentCulture = culture;
        CultureInfo.DefaultThreadCurrentUICulture = culture;
    }

    /// <summary>
    /// Maps a Language enum value to its culture, or the invariant culture for unknown values.
    /// </summary>
    /// <param name="language">Language enum value.</param>
    /// <returns>Matching culture info.</returns>
    private static CultureInfo ToCultureInfo(Language language)
    {
        return language switch
        {
            Language.zh_CN => CultureInfo.GetCultureInfo("zh-CN"),
            Language.zh_TW => CultureInfo.GetCultureInfo("zh-TW"),
            Language.en_US => CultureInfo.GetCultureInfo("en-US"),
            Language.ja_JP => CultureInfo.GetCultureInfo("ja-JP"),
            Language.ko_KR => CultureInfo.GetCultureInfo("ko-KR"),
            Language.vi_VN => CultureInfo.GetCultureInfo("vi-VN"),
            Language.th_TH => CultureInfo.GetCultureInfo("th-TH"),
            _ => CultureInfo.InvariantCulture
        };
    }

    /// <summary>
    /// Parses a CSV line while honoring quoted cells and escaped quotes.
    /// </summary>
    /// <param name="line">Raw CSV line.</param>
    /// <returns>Parsed CSV cells.</returns>
    private static string[] ParseCsvLine(string line)
    {
        var result = new List<string>();
        var sb = new StringBuilder();
        var inQuotes = false;

        for (var i = 0; i < line.Length; i++)
        {
            var c = line[i];

            if (c == '"')
            {
                // A doubled quote inside a quoted cell is one literal quote; outside quotes, a
                // quote only toggles quoting and is not kept.
                if (inQuotes && i + 1 < line.Length && line[i + 1] == '"')
                {
                    sb.Append('"');
                    i++;
                }
                else
                {
                    inQuotes = !inQuotes;
                }
            }
            else if (c == ',' && !inQuotes)
            {
                result.Add(sb.ToString());
                sb.Clear();
            }
            else
            {
                sb.Append(c);
            }
        }

        // The last cell is always added, so an empty line gives one empty cell and a trailing
        // comma gives a trailing empty cell.
        result.Add(sb.ToString());
        return result.ToArray();
    }

    /// <summary>
    /// Splits CSV text into rows at line breaks outside quoted cells, as ReadAllLines would
    /// for text without quoted line breaks.
    /// </summary>
    /// <param name="text">Whole CSV file text.</param>
    /// <returns>Raw CSV rows.</returns>
    private static string[] SplitCsvRows(string text)
    {
        var rows = new List<string>();
        var sb = new StringBuilder();
        var inQuotes = false;

        for (var i = 0; i < text.Length; i++)
        {
            var c = text[i];
            if ((c == '\r' || c == '\n') && !inQuotes)
            {
                if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                {
                    i++;
                }

                rows.Add(sb.ToString());
                sb.Clear();
                continue;
            }

            // A doubled quote toggles twice, so only real opening and closing quotes count.
            if (c == '"')
            {
                inQuotes = !inQuotes;
            }

            sb.Append(c);
        }

        if (sb.Length > 0)
        {
            rows.Add(sb.ToString());
        }

        return rows.ToArray();
    }

    /// <summary>
    /// Escapes a CSV cell by quoting fields with commas, quotes or line breaks.
    /// </summary>
    /// <param name="value">Raw cell value.</param>
    /// <returns>CSV-safe cell value.</returns>
    private static string Escape(string? value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return string.Empty;
        }

        // Quoting with doubled quotes matches ParseCsvLine, so "a,\"b\"" is written as
        // "\"a,\"\"b\"\"\"" and reads back unchanged.
        if (value.Contains(",") || value.Contains("\"") || value.Contains('\n') || value.Contains('\r'))
        {
            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }

        return value;
    }

    /// <summary>
    /// Describes a resource provider discovered from a plugin assembly.
    /// </summary>
    private sealed class RegisteredResourceDescriptor
    {
        public RegisteredResourceDescriptor(string prefix, string actualCategory, Assembly assembly, string resourceName)
        {
            Prefix = prefix;
            ActualCategory = actualCategory;
            Assembly = assembly;
            ResourceName = resourceName;
        }

        public string Prefix { get; }
        public string ActualCategory { get; }
        public Assembly Assembly { get; }
        public string ResourceName { get; }

        public string GetDisplayCategory(ConcurrentDictionary<string, byte> ambiguousCategories)
        {
            // An ambiguous category is shown with its prefix so the editor can tell providers
            // apart; a descriptor whose prefix equals its category keeps the bare name.
            if (ambiguousCategories.ContainsKey(ActualCategory) &&
                !string.Equals(Prefix, ActualCategory, StringComparison.OrdinalIgnoreCase))
            {
                return $"{Prefix}.{ActualCategory}";
            }

            return ActualCategory;
        }
    }
}
