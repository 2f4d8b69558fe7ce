/*
 * Exercises LocalizationService end to end: which text source wins, how a dotted key splits into
 * category and key, how CSV files are read and written, and when LanguageChanged is raised. Each
 * test gets a fresh service and an empty Language folder, writes its own CSV files there, then
 * calls LoadLanguageFiles, a reload or a save so the service picks them up. Station.Start already
 * resolves before anything is loaded or registered, and the expected texts assume the service
 * starts out answering in Chinese.
 */
using System.Globalization;
using System.Text;
using BRAVANIA.UI.Foundation.Localization;

namespace BRAVANIA.UI.Foundation.Tests.Localization;

/// <summary>
/// The service reads the fixed Language folder beside the test assembly and sets process-wide
/// cultures, so these tests run alone and leave the folder clean.
/// </summary>
[CollectionDefinition(nameof(LocalizationServiceTests), DisableParallelization = true)]
public class LocalizationCollection
{
}

/// <summary>
/// xUnit builds a new instance for every test, so each test gets its own service and its own event
/// list.
/// </summary>
[Collection(nameof(LocalizationServiceTests))]
public sealed class LocalizationServiceTests : IDisposable
{
    /// <summary>
    /// The assembly passed to the resource registration calls; the tests expect Station and
    /// Line.Panel texts from it.
    /// </summary>
    private static readonly System.Reflection.Assembly ResourceAssembly = typeof(LocalizationServiceTests).Assembly;
    private readonly LocalizationService _service = new();
    /// <summary>
    /// Every language that LanguageChanged reports, in order, so tests can count raises.
    /// </summary>
    private readonly List<Language> _changes = new();

    public LocalizationServiceTests()
    {
        // A run that stopped before Dispose may have left files behind; deleting first makes every
        // test start with no CSV overrides.
        DeleteLanguageDirectory();
        _service.LanguageChanged += (_, language) => _changes.Add(language);
    }

    /// <summary>
    /// Removes the folder again so CSV files written here cannot reach later tests.
    /// </summary>
    public void Dispose() => DeleteLanguageDirectory();

    private void DeleteLanguageDirectory()
    {
        if (Directory.Exists(_service.LanguageDirectory))
        {
            Directory.Delete(_service.LanguageDirectory, recursive: true);
        }
    }

    /// <summary>
    /// Writes one file per category, named Category.csv; Encoding.UTF8 puts a byte order mark
    /// before the Key header.
    /// </summary>
    private string WriteCsv(string category, params string[] lines)
    {
        Directory.CreateDirectory(_service.LanguageDirectory);
        var path = Path.Combine(_service.LanguageDirectory, $"{category}.csv");
        File.WriteAllLines(path, lines, Encoding.UTF8);
        return path;
    }

    /// <summary>
    /// One key from each source: the CSV row replaces only Start, Door keeps its compiled text, and
    /// a runtime translation beats both.
    /// </summary>
    [Fact]
    public void RuntimeOutranksCsvWhichOutranksCompiledResources()
    {
        Assert.Equal("启动", _service.GetText("Station.Start"));

        WriteCsv("Station", "Key,zh_CN", "Start,开始");
        _service.LoadLanguageFiles();
        Assert.Equal("开始", _service.GetText("Station.Start"));
        Assert.Equal("门已打开", _service.GetText("Station.Door"));

        _service.RegisterTranslation("Station.Start", Language.zh_CN, "运行");
        Assert.Equal("运行", _service.GetText("Station.Start"));
    }

    [Fact]
    public void MissingLanguageFallsBackToChineseThenEnglish()
    {
        _service.RegisterTranslation("Demo.Hello", Language.en_US, "Hello");
        _service.RegisterTranslation("Demo.Bye", Language.en_US, "Bye");
        _service.RegisterTranslation("Demo.Bye", Language.zh_CN, "再见");
        // Neither key has Japanese text, so the answers show the fallback order.
        _service.SetLanguage(Language.ja_JP);

        // Hello exists only in English, so English is used; Bye also has Chinese, which is tried
        // before English.
        Assert.Equal("Hello", _service.GetText("Demo.Hello"));
        Assert.Equal("再见", _service.GetText("Demo.Bye"));

        // Once Japanese exists, it wins over both fallbacks.
        _service.RegisterTranslation("Demo.Bye", Language.ja_JP, "さようなら");
        Assert.Equal("さようなら", _service.GetText("Demo.Bye"));
    }

    /// <summary>
    /// An unknown key comes back whole unless a default is given, and a key without any dot behaves
    /// the same way.
    /// </summary>
    [Fact]
    public void MissingKeysGiveTheDefaultOrTheirFullKey()
    {
        Assert.Equal("Nowhere.Key", _service.GetText("Nowhere.Key"));
        Assert.Equal("fallback", _service.GetText("Nowhere.Key", "fallback"));
        Assert.Equal("NoCategory", _service.GetText("NoCategory"));
    }

    /// <summary>
    /// Modules and Modules.Foo could both own the key; the longer category wins, so the lookup is
    /// Button.Open in Modules.Foo, not Foo.Button.Open in Modules.
    /// </summary>
    [Fact]
    public void LongestKnownCategorySplitsADottedKey()
    {
        WriteCsv("Modules", "Key,zh_CN", "Foo.Button.Open,模块打开");
        WriteCsv("Modules.Foo", "Key,zh_CN", "Button.Open,打开");
        _service.LoadLanguageFiles();

        Assert.Equal("打开", _service.GetText("Modules.Foo.Button.Open"));
    }

    /// <summary>
    /// Setting the language the service already has must not raise LanguageChanged a second time.
    /// </summary>
    [Fact]
    public void SetLanguageRaisesOnceAndSetsTheCulture()
    {
        _service.SetLanguage(Language.en_US);
        _service.SetLanguage(Language.en_US);

        Assert.Equal(new[] { Language.en_US }, _changes);
        Assert.Equal(Language.en_US, _service.CurrentLanguage);
        // en_US maps to the culture name en-US.
        Assert.Equal("en-US", CultureInfo.CurrentUICulture.Name);
        // The same compiled key now reads in English.
        Assert.Equal("Start", _service.GetText("Station.Start"));
    }

    [Fact]
    public void CsvColumnsByNameOrAliasWithQuotedCellsAndBlankFallback()
    {
        // Columns match by alias (Chinese, English) and by hyphenated culture name (ja-JP); quoted
        // cells keep their commas and turn doubled quotes into one, while the trailing empty ja-JP
        // cell and the space-only cells of Empty count as missing.
        WriteCsv("Greeting", "Key,Chinese,English,ja-JP", "Hello,\"你好,世界\",\"Say \"\"hi\"\"\",", "Empty, , ");
        // The Default column answers under the starting language, and EN_us is matched to en_US
        // despite its casing.
        WriteCsv("Farewell", "Key,Default,EN_us", "Bye,再见,Bye");
        _service.LoadLanguageFiles();

        Assert.Equal("你好,世界", _service.GetText("Greeting.Hello"));
        Assert.Equal("再见", _service.GetText("Farewell.Bye"));
        // Space-only cells hold no text, so the caller's default comes back.
        Assert.Equal("default", _service.GetText("Greeting.Empty", "default"));

        // Hello's ja-JP cell is empty, so the Chinese text is used instead.
        _service.SetLanguage(Language.ja_JP);
        Assert.Equal("你好,世界", _service.GetText("Greeting.Hello"));

        _service.SetLanguage(Language.en_US);
        Assert.Equal("Say \"hi\"", _service.GetText("Greeting.Hello"));
        Assert.Equal("Bye", _service.GetText("Farewell.Bye"));
    }

    /// <summary>
    /// Registering under a prefix lets each resource category answer both bare and with Plant. or
    /// Lab. in front, and two prefixes can share one assembly.
    /// </summary>
    [Fact]
    public void RegisteredResourcesResolveByCategoryAndByPrefix()
    {
        _service.RegisterResourceProviders("Plant", ResourceAssembly);
        _service.RegisterResourceProviders("Lab", ResourceAssembly);

        Assert.Equal("启动", _service.GetText("Station.Start"));
        Assert.Equal("启动", _service.GetText("Plant.Station.Start"));
        Assert.Equal("启动", _service.GetText("Lab.Station.Start"));
        // Line.Panel is a two-part category, so Title is the key within it.
        Assert.Equal("Line panel", _service.GetText("Line.Panel.Title"));
        Assert.Equal("Line panel", _service.GetText("Plant.Line.Panel.Title"));
    }

    /// <summary>
    /// Before registration no known category starts Yard.Station.Start, so the whole key comes
    /// back; registering under exactly Yard.Station makes it resolve.
    /// </summary>
    [Fact]
    public void SingleProviderServesItsCategory()
    {
        Assert.Equal("Yard.Station.Start", _service.GetText("Yard.Station.Start"));

        _service.RegisterResourceProvider("Yard.Station", ResourceAssembly);

        Assert.Equal("启动", _service.GetText("Yard.Station.Start"));
    }

    /// <summary>
    /// Resource-backed categories come first, then those known only from CSV files; the Plant
    /// prefix is not listed as a category.
    /// </summary>
    [Fact]
    public void EditorListsResourceCategoriesBeforeCsvOnlyOnes()
    {
        _service.RegisterResourceProviders("Plant", ResourceAssembly);
        WriteCsv("Axis", "Key,zh_CN", "Home,回零");
        _service.LoadLanguageFiles();

        var categories = _service.GetCategories();

        Assert.Equal(new[] { "Line.Panel", "Station", "Axis" }, categories.Select(item => item.Category));
        // HasBaseResource marks categories with compiled text, and HasOverrides marks those with
        // CSV text.
        Assert.Equal(new[] { true, true, false }, categories.Select(item => item.HasBaseResource));
        Assert.Equal(new[] { false, false, true }, categories.Select(item => item.HasOverrides));
    }

    [Fact]
    public void EditorEntriesMergeBaseValuesAndOverrides()
    {
        _service.RegisterResourceProviders("Plant", ResourceAssembly);
        WriteCsv("Station", "Key,zh_CN", "Start,开始", "Extra,附加");
        _service.LoadLanguageFiles();

        var entries = _service.GetEntries("Station");

        // Base keys and CSV-only keys such as Extra merge into one list sorted by key.
        Assert.Equal(new[] { "Door", "Extra", "Start" }, entries.Select(item => item.Key));
        var start = entries[2];
        // Start keeps its compiled Chinese as BaseZhCn, while ZhCn shows the CSV override.
        Assert.Equal(("启动", "开始", "Start"), (start.BaseZhCn, start.ZhCn, start.EnUs));
        Assert.True(start.HasOverride(Language.zh_CN));
        Assert.False(entries[0].HasOverrides);
        // A key found only in CSV has an empty base value.
        Assert.Equal(("", "附加"), (entries[1].BaseZhCn, entries[1].ZhCn));
    }

    [Fact]
    public void SaveWritesOnlyOverriddenCellsAndTakesEffectAtOnce()
    {
        _service.RegisterResourceProviders("Plant", ResourceAssembly);
        var entries = _service.GetEntries("Station");
        entries.Single(item => item.Key == "Start").SetValue(Language.en_US, "Run");

        _service.SaveEntries("Station", entries);

        // The header lists all seven languages in a fixed order; every key gets a row, but only
        // the overridden en_US cell holds text, although compiled values exist for the rest.
        Assert.Equal(
            new[] { "Key,zh_CN,zh_TW,en_US,ja_JP,ko_KR,vi_VN,th_TH", "Door,,,,,,,", "Start,,,Run,,,," },
            File.ReadAllLines(Path.Combine(_service.LanguageDirectory, "Station.csv")));
        // Saving raises LanguageChanged once even though the language stayed the same, so
        // listeners refresh at once.
        Assert.Single(_changes);
        _service.SetLanguage(Language.en_US);
        Assert.Equal("Run", _service.GetText("Station.Start"));

        // A value with a comma and a line break must survive the save and the reload and must not
        // add entries.
        entries.Single(item => item.Key == "Door").SetValue(Language.en_US, "Door open,\r\nkeep clear");
        _service.SaveEntries("Station", entries);
        _service.ReloadOverrides();

        Assert.Equal("Door open,\r\nkeep clear", _service.GetText("Station.Door"));
        Assert.Equal(new[] { "Door", "Start" }, _service.GetEntries("Station").Select(item => item.Key));
    }

    [Fact]
    public void ExportWritesEveryValue()
    {
        _service.RegisterResourceProviders("Plant", ResourceAssembly);
        var path = Path.Combine(_service.LanguageDirectory, "export.txt");
        Directory.CreateDirectory(_service.LanguageDirectory);

        _service.ExportLanguageFile("Station", path);

        // Unlike a save, export writes the resolved text of every language; zh_TW and the others
        // hold the English text, not the Chinese one.
        Assert.Equal(
            new[]
            {
                "Key,zh_CN,zh_TW,en_US,ja_JP,ko_KR,vi_VN,th_TH",
                "Door,门已打开,Door open,Door open,Door open,Door open,Door open,Door open",
                "Start,启动,Start,Start,Start,Start,Start,Start",
            },
            File.ReadAllLines(path));
    }

    [Fact]
    public async Task ReloadReadsChangedFilesBackUnlessCancelled()
    {
        WriteCsv("Shift", "Key,zh_CN", "Name,早班");
        _service.LoadLanguageFiles();
        // The file changes on disk after loading, and the reload picks up the new text.
        WriteCsv("Shift", "Key,zh_CN", "Name,晚班");

        _service.ReloadOverrides();
        Assert.Equal("晚班", _service.GetText("Shift.Name"));
        // One raise so far; the successful async reload below adds the second.
        Assert.Single(_changes);

        using var cancelled = new CancellationTokenSource();
        cancelled.Cancel();
        // An already-cancelled token throws and raises no event.
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => _service.ReloadOverridesAsync(cancelled.Token));
        Assert.Single(_changes);

        await _service.ReloadOverridesAsync();
        Assert.Equal(2, _changes.Count);
    }

    [Fact]
    public void WeakSubscriptionDeliversUntilDisposed()
    {
        var subscriber = new List<Language>();
        // The handler gets the target back as its first argument, so it need not capture the list.
        var subscription = _service.SubscribeLanguageChangedWeak(subscriber, (list, language) => list.Add(language));

        _service.SetLanguage(Language.en_US);
        subscription.Dispose();
        // A second Dispose is harmless.
        subscription.Dispose();
        _service.SetLanguage(Language.ko_KR);

        // Only the change made before Dispose arrived.
        Assert.Equal(new[] { Language.en_US }, subscriber);
    }
}
