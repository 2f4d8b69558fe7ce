/*
 * Checks the save flow that CfgEditorViewModelBase and SettingsEditorViewModelBase run through
 * RunSaveAsync: validate, then persist, then report through status text, toast and log. Two small
 * editors wrap RunSaveAsync, and each test reads IsDirty, ValidationSummary, StatusText and the
 * recorded toasts and log entries to see which steps ran.
 */
using BRAVANIA.Core.Abstractions;
using BRAVANIA.UI.Foundation.Mvvm;

namespace BRAVANIA.UI.Foundation.Tests.Mvvm;

public class SaveLifecycleTests
{
    private readonly ToastRecorder _toast = new();
    private readonly LogRecorder _log = new();

    /// <summary>
    /// Starts dirty and with a validation summary, so tests can see whether a save clears them;
    /// PersistFailure makes the persist step throw.
    /// </summary>
    private sealed class MachineCfgEditor : CfgEditorViewModelBase
    {
        public int PersistCount { get; private set; }
        public Exception? PersistFailure { get; set; }
        public string? ValidationMessage { get; set; }

        public MachineCfgEditor()
        {
            MarkDirty();
            ValidationSummary = "Speed is out of range";
        }

        /// <summary>
        /// Forwards to RunSaveAsync with fixed success and failure texts; validate returns
        /// ValidationMessage, where null or whitespace lets the save go on.
        /// </summary>
        public Task<bool> SaveAsync(
            IToastService toast,
            ILogService logger,
            Func<string>? successLog = null,
            SaveFailureLogLevel failureLogLevel = SaveFailureLogLevel.Error) =>
            RunSaveAsync(
                () =>
                {
                    if (PersistFailure is not null) throw PersistFailure;
                    PersistCount++;
                },
                () => "Saved",
                ex => $"Save failed: {ex.Message}",
                toast,
                logger,
                validate: () => ValidationMessage,
                successLog: successLog,
                failureLogLevel: failureLogLevel);
    }

    private sealed class DisplaySettingsEditor : SettingsEditorViewModelBase
    {
        /// <summary>
        /// Passes only the persist action and the two texts, so the test reads the outcome from
        /// StatusText alone.
        /// </summary>
        public Task<bool> SaveAsync(Action persist) =>
            RunSaveAsync(persist, () => "Settings saved", ex => $"Not saved: {ex.Message}");
    }

    /// <summary>
    /// A good save runs persist once, clears IsDirty and ValidationSummary, and reports Saved as
    /// the status, a Success toast and an Info log.
    /// </summary>
    [Fact]
    public async Task GoodSaveClearsDirtyAndSummaryAndReportsSuccess()
    {
        var editor = new MachineCfgEditor();

        Assert.True(await editor.SaveAsync(_toast, _log));

        Assert.Equal(1, editor.PersistCount);
        Assert.False(editor.IsDirty);
        Assert.Null(editor.ValidationSummary);
        Assert.Equal("Saved", editor.StatusText);
        Assert.Equal(("Saved", ToastLevel.Success), Assert.Single(_toast.Shown));
        Assert.Equal(("Info", "Saved", (Exception?)null), Assert.Single(_log.Entries));
    }

    /// <summary>
    /// successLog changes only the logged text; the status and the toast keep the success message.
    /// </summary>
    [Fact]
    public async Task SuccessLogReplacesOnlyTheLogText()
    {
        var editor = new MachineCfgEditor();

        await editor.SaveAsync(_toast, _log, successLog: () => "Cfg written to disk");

        Assert.Equal("Saved", editor.StatusText);
        Assert.Equal("Saved", Assert.Single(_toast.Shown).Message);
        Assert.Equal("Cfg written to disk", Assert.Single(_log.Entries).Message);
    }

    /// <summary>
    /// The validation message becomes the status and a Warning toast; persist does not run, the
    /// editor stays dirty and nothing is logged.
    /// </summary>
    [Fact]
    public async Task ValidationMessageStopsTheSave()
    {
        var editor = new MachineCfgEditor { ValidationMessage = "Name is required" };

        Assert.False(await editor.SaveAsync(_toast, _log));

        Assert.Equal(0, editor.PersistCount);
        Assert.True(editor.IsDirty);
        Assert.Equal("Name is required", editor.StatusText);
        Assert.Equal(("Name is required", ToastLevel.Warning), Assert.Single(_toast.Shown));
        Assert.Empty(_log.Entries);
    }

    /// <summary>
    /// Whitespace-only validation text counts as no message.
    /// </summary>
    [Fact]
    public async Task BlankValidationMessageCountsAsValid()
    {
        var editor = new MachineCfgEditor { ValidationMessage = "   " };

        Assert.True(await editor.SaveAsync(_toast, _log));
        Assert.Equal(1, editor.PersistCount);
    }

    /// <summary>
    /// A throwing persist keeps IsDirty and the old ValidationSummary; the failure text, built from
    /// the exception message, goes to the status, an Error toast and an Error log that carries the
    /// exception.
    /// </summary>
    [Fact]
    public async Task FailedPersistReportsAndStaysDirty()
    {
        var failure = new IOException("disk full");
        var editor = new MachineCfgEditor { PersistFailure = failure };

        Assert.False(await editor.SaveAsync(_toast, _log));

        Assert.True(editor.IsDirty);
        Assert.Equal("Speed is out of range", editor.ValidationSummary);
        Assert.Equal("Save failed: disk full", editor.StatusText);
        Assert.Equal(("Save failed: disk full", ToastLevel.Error), Assert.Single(_toast.Shown));
        Assert.Equal(("Error", "Save failed: disk full", (Exception?)failure), Assert.Single(_log.Entries));
    }

    /// <summary>
    /// With SaveFailureLogLevel.Warning the failure is logged through Warn, which takes no
    /// exception.
    /// </summary>
    [Fact]
    public async Task WarningFailureLevelLogsWithoutTheException()
    {
        var editor = new MachineCfgEditor { PersistFailure = new IOException("disk full") };

        await editor.SaveAsync(_toast, _log, failureLogLevel: SaveFailureLogLevel.Warning);

        Assert.Equal(("Warn", "Save failed: disk full", (Exception?)null), Assert.Single(_log.Entries));
    }

    [Fact]
    public async Task SettingsEditorShowsTheOutcomeInItsStatus()
    {
        var editor = new DisplaySettingsEditor();

        Assert.True(await editor.SaveAsync(() => { }));
        Assert.Equal("Settings saved", editor.StatusText);

        // A throwing persist makes the save return false instead of passing the exception on.
        Assert.False(await editor.SaveAsync(() => throw new InvalidOperationException("locked")));
        Assert.Equal("Not saved: locked", editor.StatusText);
    }
}
