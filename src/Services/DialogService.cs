/*
 * Builds and shows themed WPF modal dialogs: message boxes, text input, single, multi, drop-down,
 * date and filterable list pickers, a folder picker, and native open and save file dialogs. A
 * public method either wraps its body in InvokeOnUiThread or, when called off the UI thread, calls
 * itself again through it. It then builds a window with CreateDialogWindow, stacks its content in
 * a panel, wraps that with CreateDialogLayout and an OK/Cancel row, and reads the controls once
 * ShowDialog returns true. Message dialogs go through ShowMessageDialog, where button clicks, an
 * optional timeout and a cancellation token share local flags, so the first of them to fire
 * decides the result. Default titles and all button texts pass through the optional localization
 * service. The owner is the active visible window, else the visible main window; with neither, the
 * dialog is topmost and shown in the taskbar.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Win32;
using BRAVANIA.Core.Abstractions;
using BRAVANIA.UI.Foundation.Automation;
using BRAVANIA.UI.Foundation.Localization;

namespace BRAVANIA.UI.Foundation.Services
{
    /// <summary>
    /// Fields hold only the two optional services. Each dialog keeps its state in locals of the
    /// call that shows it.
    /// </summary>
    public class DialogService : IMessageDialogService, IInputDialogService, IFileDialogService
    {
        /// <summary>
        /// Padding added to the requested size. CreateDialogWindow adds DialogOuterWidth to every
        /// width, so a request for 400 gives a 402-wide window.
        /// </summary>
        private const double DialogOuterWidth = 2;
        private const double DialogOuterHeight = 2;
        private const double DialogTitleBarHeight = 42;
        /// <summary>
        /// 42 + 2 = 44. This is added to every explicit height, so 220 becomes 264, the MinHeight
        /// that ShowMessageDialog sets. It is also the side length of the icon badge.
        /// </summary>
        private const double DialogChromeHeight = DialogTitleBarHeight + DialogOuterHeight;
        /// <summary>
        /// A press starts a window drag only when its Y position lies between these two values, 4
        /// to 70, and it does not land on an interactive control.
        /// </summary>
        private const double DialogDragTop = 4;
        private const double DialogTitleBarBottom = 70;

        /// <summary>
        /// Both services are optional. Every use goes through a null-conditional, so logging is
        /// skipped and the Chinese defaults are shown when they are absent.
        /// </summary>
        private readonly ILogService? _logger;
        private readonly ILocalizationService? _localizationService;

        public DialogService(
            ILogService? logger = null,
            ILocalizationService? localizationService = null)
        {
            _logger = logger;
            _localizationService = localizationService;
        }

        /// <summary>
        /// 显示信息对话框
        /// </summary>
        public void ShowInfo(string message, string title = "信息")
        {
            // Only the exact default title is swapped for its localized text. A title the caller
            // supplies is shown unchanged.
            title = ResolveTitle(title, "Dialog.InfoTitle", "信息");
            _logger?.Debug($"[对话框] 信息: {title} - {message}");
            // Invoke runs the dialog synchronously, so the caller blocks until the dialog closes.
            // The result of the OK-only dialog is discarded.
            InvokeOnUiThread(() => ShowMessageDialog(
                message,
                title,
                DialogButtons.Ok,
                DialogIcon.Information));
        }

        /// <summary>
        /// 显示警告对话框
        /// </summary>
        public void ShowWarning(string message, string title = "警告")
        {
            title = ResolveTitle(title, "Dialog.WarningTitle", "警告");
            _logger?.Debug($"[对话框] 警告: {title} - {message}");
            InvokeOnUiThread(() => ShowMessageDialog(
                message,
                title,
                DialogButtons.Ok,
                DialogIcon.Warning));
        }

        /// <summary>
        /// 显示错误对话框
        /// </summary>
        public void ShowError(string message, string title = "错误")
        {
            title = ResolveTitle(title, "Dialog.ErrorTitle", "错误");
            // Errors are logged at Error level, while the other dialogs log at Debug.
            _logger?.Error($"[对话框] 错误: {title} - {message}");
            InvokeOnUiThread(() => ShowMessageDialog(
                message,
                title,
                DialogButtons.Ok,
                DialogIcon.Error));
        }

        /// <summary>
        /// 显示确认对话框
        /// </summary>
        public bool ShowConfirm(string message, string title = "确认")
        {
            title = ResolveTitle(title, "Dialog.ConfirmTitle", "确认");
            _logger?.Debug($"[对话框] 确认: {title} - {message}");
            // Only an explicit OK gives true. The Cancel button, Esc (which clicks the IsCancel
            // button) and any other close (which GetDismissResult maps to Cancel) all give false.
            return InvokeOnUiThread(() => ShowMessageDialog(
                message,
                title,
                DialogButtons.OkCancel,
                DialogIcon.Question)) == DialogResult.Ok;
        }

        /// <summary>
        /// 显示是/否/取消对话框
        /// </summary>
        public DialogResult ShowYesNoCancel(string message, string title = "确认")
        {
            title = ResolveTitle(title, "Dialog.ConfirmTitle", "确认");
            _logger?.Debug($"[对话框] 是/否/取消: {title} - {message}");
            // The caller gets Yes, No or Cancel. A close without a button click is mapped to
            // Cancel by GetDismissResult.
            return InvokeOnUiThread(() => ShowMessageDialog(
                message,
                title,
                DialogButtons.YesNoCancel,
                DialogIcon.Question));
        }

        /// <summary>
        /// 显示输入对话框
        /// </summary>
        public string? ShowInput(string message, string title = "输入", string? defaultValue = "")
        {
            title = ResolveTitle(title, "Dialog.InputTitle", "输入");
            _logger?.Debug($"[对话框] 输入: {title} - {message}");

            // The whole window is built inside the delegate, because WPF controls must be created
            // on the thread that shows them.
            return InvokeOnUiThread(() =>
            {
                var window = CreateDialogWindow(title, 400);
                // No height is passed, so the width is fixed at 402 and the height grows to fit
                // the message and the box.
                window.SizeToContent = SizeToContent.Height;

                var textBox = CreateThemedTextBox(defaultValue);
                textBox.SetId("Shell.Dialog.Input");

                var contentPanel = CreateDialogContentPanel();
                contentPanel.Children.Add(CreateThemedTextBlock(
                    message,
                    "Brush.Text.Secondary",
                    new Thickness(0, 0, 0, 8)));
                contentPanel.Children.Add(textBox);

                window.Content = CreateDialogLayout(contentPanel, CreateButtonPanel(window));

                // Focus and selection wait for Loaded, because the box only then belongs to a
                // shown visual tree. Selecting all lets typing replace the default value.
                window.Loaded += (_, _) =>
                {
                    textBox.Focus();
                    textBox.SelectAll();
                };

                // OK sets DialogResult to true. Cancel closes with false and gives null, so an
                // empty string after OK stays distinct from a cancel.
                return window.ShowDialog() == true ? textBox.Text : null;
            });
        }

        /// <summary>
        /// 显示自定义对话框
        /// </summary>
        public DialogResult ShowDialog(string message, string title, DialogButtons buttons, DialogIcon icon)
        {
            // Unlike the fixed-purpose methods, this one does not pass the title through
            // ResolveTitle, so it is shown exactly as given.
            _logger?.Debug($"[对话框] 自定义: {title} - {message}");
            return InvokeOnUiThread(() => ShowMessageDialog(message, title, buttons, icon));
        }

        /// <summary>
        /// 异步显示自定义对话框
        /// </summary>
        public Task<DialogResult> ShowDialogAsync(
            string message,
            string title,
            DialogButtons buttons,
            DialogIcon icon,
            TimeSpan? timeout = null,
            CancellationToken cancellationToken = default)
        {
            _logger?.Debug($"[对话框] 异步: {title} - {message}");
            // When already on the UI thread, or with no dispatcher, the dialog runs before this
            // returns and the task is already complete. Otherwise the task completes when the
            // queued dialog closes. The timeout and token only take effect in ShowMessageDialog.
            return InvokeOnUiThreadAsync(() =>
                ShowMessageDialog(message, title, buttons, icon, timeout, cancellationToken));
        }

        /// <summary>
        /// 显示列表选择对话框
        /// </summary>
        public int ShowListSelection(string message, string title, IEnumerable<string> items, int selectedIndex = 0)
        {
            if (IsOffUiThread())
            {
                return InvokeOnUiThread(() => ShowListSelection(message, title, items, selectedIndex));
            }

            _logger?.Debug($"[对话框] 列表选择: {title}");

            var window = CreateDialogWindow(title, 450, 420);
            // The sequence is enumerated once here. The bounds check below uses this count.
            var itemList = items.ToList();

            var listBox = CreateThemedListBox(280);

            foreach (var item in itemList)
            {
                listBox.Items.Add(item);
            }

            // An out-of-range index, such as -1 or 5 with three items, leaves nothing selected
            // instead of throwing.
            if (selectedIndex >= 0 && selectedIndex < itemList.Count)
            {
                listBox.SelectedIndex = selectedIndex;
            }

            // A double-click accepts only with a selection. Setting DialogResult on the modal
            // window closes it, and ShowDialog returns true.
            listBox.MouseDoubleClick += (s, e) =>
            {
                if (listBox.SelectedIndex >= 0)
                {
                    window.DialogResult = true;
                }
            };

            var contentPanel = CreateDialogContentPanel();
            contentPanel.Children.Add(CreateThemedTextBlock(
                message,
                "Brush.Text.Secondary",
                new Thickness(0, 0, 0, 8)));
            contentPanel.Children.Add(listBox);

            window.Content = CreateDialogLayout(contentPanel, CreateButtonPanel(window));

            // Cancel gives -1. OK with no item selected also gives -1, because SelectedIndex is
            // then -1.
            return window.ShowDialog() == true ? listBox.SelectedIndex : -1;
        }

        /// <summary>
        /// 显示多选列表对话框
        /// </summary>
        public int[]? ShowMultiSelection(string message, string title, IEnumerable<string> items, IEnumerable<int>? checkedIndices = null)
        {
            if (IsOffUiThread())
            {
                return InvokeOnUiThread(() => ShowMultiSelection(message, title, items, checkedIndices));
            }

            _logger?.Debug($"[对话框] 多选列表: {title}");

            var window = CreateDialogWindow(title, 450, 420);
            var itemList = items.ToList();
            // A set is used, so duplicate indices and indices past the item count simply match no
            // box.
            var checkedSet = new HashSet<int>(checkedIndices ?? Enumerable.Empty<int>());

            var scrollViewer = new ScrollViewer { Height = 280, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };

            var stackPanel = new StackPanel();
            var checkBoxes = new List<System.Windows.Controls.CheckBox>();

            // The loop index ties each check box to its item's position, which the result below
            // relies on.
            for (int i = 0; i < itemList.Count; i++)
            {
                var checkBox = CreateThemedCheckBox(itemList[i]);

                checkBox.IsChecked = checkedSet.Contains(i);
                checkBox.Margin = new Thickness(4, 2, 4, 2);
                checkBoxes.Add(checkBox);
                stackPanel.Children.Add(checkBox);
            }

            scrollViewer.Content = stackPanel;

            var contentPanel = CreateDialogContentPanel();
            contentPanel.Children.Add(CreateThemedTextBlock(
                message,
                "Brush.Text.Secondary",
                new Thickness(0, 0, 0, 8)));
            contentPanel.Children.Add(scrollViewer);

            window.Content = CreateDialogLayout(contentPanel, CreateButtonPanel(window));

            // The indices of the checked boxes come back in ascending order. For example, items A,
            // B, C with B and C checked give [1, 2]. OK with nothing checked gives an empty array;
            // only Cancel gives null.
            return window.ShowDialog() == true
                ? checkBoxes
                    .Select((checkBox, index) => new { checkBox, index })
                    .Where(x => x.checkBox.IsChecked == true)
                    .Select(x => x.index)
                    .ToArray()
                : null;
        }

        /// <summary>
        /// 显示下拉选择对话框
        /// </summary>
        public int ShowComboBoxSelection(string message, string title, IEnumerable<string> items, int selectedIndex = 0)
        {
            if (IsOffUiThread())
            {
                return InvokeOnUiThread(() => ShowComboBoxSelection(message, title, items, selectedIndex));
            }

            _logger?.Debug($"[对话框] 下拉选择: {title}");

            // The window has a fixed height of 170 + 44 = 214, enough for the label and one combo
            // box row.
            var window = CreateDialogWindow(title, 400, 170);
            var itemList = items.ToList();

            var comboBox = CreateThemedComboBox();

            foreach (var item in itemList)
            {
                comboBox.Items.Add(item);
            }

            if (selectedIndex >= 0 && selectedIndex < itemList.Count)
            {
                comboBox.SelectedIndex = selectedIndex;
            }

            var contentPanel = CreateDialogContentPanel();
            contentPanel.Children.Add(CreateThemedTextBlock(
                message,
                "Brush.Text.Secondary",
                new Thickness(0, 0, 0, 8)));
            contentPanel.Children.Add(comboBox);

            window.Content = CreateDialogLayout(contentPanel, CreateButtonPanel(window));

            // This follows the same rules as ShowListSelection. Cancel, or OK with no selection,
            // gives -1.
            return window.ShowDialog() == true ? comboBox.SelectedIndex : -1;
        }

        /// <summary>
        /// 显示日期选择对话框
        /// </summary>
        public DateTime? ShowDatePicker(string message, string title, DateTime? defaultDate = null)
        {
            if (IsOffUiThread())
            {
                return InvokeOnUiThread(() => ShowDatePicker(message, title, defaultDate));
            }

            _logger?.Debug($"[对话框] 日期选择: {title}");

            var window = CreateDialogWindow(title, 400, 180);

            // With no default date, today's date is preselected, time of day included, because
            // DateTime.Now is used.
            var datePicker = new DatePicker { SelectedDate = defaultDate ?? DateTime.Now, Height = 34 };

            var contentPanel = CreateDialogContentPanel();
            contentPanel.Children.Add(CreateThemedTextBlock(
                message,
                "Brush.Text.Secondary",
                new Thickness(0, 0, 0, 8)));
            contentPanel.Children.Add(datePicker);

            window.Content = CreateDialogLayout(contentPanel, CreateButtonPanel(window));

            // SelectedDate can be cleared by the user, so OK can still return null.
            return window.ShowDialog() == true ? datePicker.SelectedDate : null;
        }

        /// <summary>
        /// 显示文件夹浏览对话框
        /// </summary>
        public string? ShowFolderBrowser(string title = "选择文件夹", string? initialPath = null)
        {
            if (IsOffUiThread())
            {
                return InvokeOnUiThread(() => ShowFolderBrowser(title, initialPath));
            }

            // Localization runs after the thread check, so it happens once, on the UI thread.
            title = ResolveTitle(title, "Dialog.SelectFolderTitle", "选择文件夹");
            _logger?.Debug($"[对话框] 文件夹选择: {title}");

            var window = CreateDialogWindow(title, 500, 160);

            var textBox = CreateThemedTextBox(initialPath ?? string.Empty);

            var browseButton = CreateGhostButton(GetText("Dialog.Browse", "浏览..."), 80);
            browseButton.Margin = new Thickness(8, 0, 0, 0);
            browseButton.Click += (s, e) =>
            {
                // Folder picking uses a file dialog. CheckFileExists is false, so the placeholder
                // name, which names no existing file, is accepted. The chosen folder is then taken
                // from the directory part of the returned path.
                var dialog = new OpenFileDialog
                {
                    Title = title,
                    CheckFileExists = false,
                    CheckPathExists = true,
                    FileName = GetText("Dialog.FolderPlaceholder", "选择文件夹"),
                    Filter = GetText("Dialog.FolderFilter", "文件夹|*.no_files"),
                    InitialDirectory = Directory.Exists(textBox.Text) ? textBox.Text : null
                };

                if (ShowNativeDialog(dialog) == true)
                {
                    // This strips the placeholder file name. For example, a FileName of
                    // C:\Data\选择文件夹 gives C:\Data. When GetDirectoryName returns null, the raw
                    // file name is used instead.
                    var selectedPath = Path.GetDirectoryName(dialog.FileName);
                    textBox.Text = selectedPath ?? dialog.FileName;
                }
            };

            // The button is docked right and added first. The text box, added last, fills the
            // remaining width, because DockPanel fills with its last child by default.
            var inputPanel = new DockPanel { Margin = new Thickness(0, 0, 0, 8) };
            DockPanel.SetDock(browseButton, Dock.Right);
            inputPanel.Children.Add(browseButton);
            inputPanel.Children.Add(textBox);

            var contentPanel = CreateDialogContentPanel();
            contentPanel.Children.Add(CreateThemedTextBlock(
                GetText("Dialog.FolderPathLabel", "文件夹路径"),
                "Brush.Text.Secondary",
                new Thickness(0, 0, 0, 4)));
            contentPanel.Children.Add(inputPanel);

            window.Content = CreateDialogLayout(contentPanel, CreateButtonPanel(window));

            window.Loaded += (s, e) =>
            {
                textBox.Focus();
                textBox.SelectAll();
            };

            if (window.ShowDialog() == true)
            {
                // Input is trimmed, so empty or whitespace-only text returns null even after OK.
                var path = textBox.Text.Trim();
                return !string.IsNullOrEmpty(path) ? path : null;
            }
            return null;
        }

        /// <summary>
        /// 显示打开文件对话框
        /// </summary>
        public string[]? ShowOpenFileDialog(string title = "打开文件", string filter = "所有文件|*.*", string? initialPath = null, bool multiSelect = false)
        {
            if (IsOffUiThread())
            {
                return InvokeOnUiThread(() => ShowOpenFileDialog(title, filter, initialPath, multiSelect));
            }

            title = ResolveTitle(title, "Dialog.OpenFileTitle", "打开文件");
            // The filter goes through the same check as titles. Only the exact default filter
            // string is replaced by its localized form.
            filter = ResolveTitle(filter, "Dialog.AllFilesFilter", "所有文件|*.*");
            _logger?.Debug($"[对话框] 文件打开: {title}");
            var dialog = new OpenFileDialog
            {
                Title = title,
                Filter = filter,
                Multiselect = multiSelect
            };

            // A path to an existing file opens its folder with that name filled in. An existing
            // directory opens there. Any other path is ignored.
            if (!string.IsNullOrEmpty(initialPath))
            {
                if (File.Exists(initialPath))
                {
                    dialog.InitialDirectory = Path.GetDirectoryName(initialPath);
                    dialog.FileName = Path.GetFileName(initialPath);
                }
                else if (Directory.Exists(initialPath))
                {
                    dialog.InitialDirectory = initialPath;
                }
            }

            // FileNames holds every selected path. Without multiSelect it holds the single chosen
            // file.
            return ShowNativeDialog(dialog) == true ? dialog.FileNames : null;
        }

        /// <summary>
        /// 显示保存文件对话框
        /// </summary>
        public string? ShowSaveFileDialog(string title = "保存文件", string filter = "所有文件|*.*", string? defaultFileName = null, string? initialPath = null)
        {
            if (IsOffUiThread())
            {
                return InvokeOnUiThread(() => ShowSaveFileDialog(title, filter, defaultFileName, initialPath));
            }

            title = ResolveTitle(title, "Dialog.SaveFileTitle", "保存文件");
            filter = ResolveTitle(filter, "Dialog.AllFilesFilter", "所有文件|*.*");
            _logger?.Debug($"[对话框] 文件保存: {title}");
            var dialog = new SaveFileDialog
            {
                Title = title,
                Filter = filter,
                FileName = defaultFileName ?? string.Empty
            };

            // Only an existing directory is used as the start folder. A file path here is ignored;
            // defaultFileName supplies the file name instead.
            if (!string.IsNullOrEmpty(initialPath) && Directory.Exists(initialPath))
            {
                dialog.InitialDirectory = initialPath;
            }

            return ShowNativeDialog(dialog) == true ? dialog.FileName : null;
        }

        /// <summary>
        /// 显示带筛选功能的列表选择对话框
        /// </summary>
        public int ShowFilterableList(string message, string title, IEnumerable<string> items, int selectedIndex = 0)
        {
            if (IsOffUiThread())
            {
                return InvokeOnUiThread(() => ShowFilterableList(message, title, items, selectedIndex));
            }

            _logger?.Debug($"[对话框] 可筛选列表: {title}");

            var window = CreateDialogWindow(title, 450, 470);
            var itemList = items.ToList();

            var filterBox = CreateThemedTextBox(string.Empty);

            var listBox = CreateThemedListBox(300);

            foreach (var item in itemList)
            {
                listBox.Items.Add(item);
            }

            if (selectedIndex >= 0 && selectedIndex < itemList.Count)
            {
                listBox.SelectedIndex = selectedIndex;
            }

            var filterButton = CreatePrimaryButton(GetText("Controls.BtnSearch", "搜索"), 72);
            filterButton.Margin = new Thickness(6, 0, 0, 0);

            // This rebuilds the list from the full item list, using a case-insensitive substring
            // match by lowercasing both sides with invariant rules. For example, the filter "ap"
            // over Apple, Grape, Kiwi keeps Apple and Grape and selects Apple. A blank or
            // whitespace-only filter restores every item.
            void ApplyFilter()
            {
                var filterText = filterBox.Text.ToLowerInvariant();
                // Clearing drops the previous selection. Selecting the first match afterwards
                // means OK returns a result whenever anything matches.
                listBox.Items.Clear();
                var filteredItems = string.IsNullOrWhiteSpace(filterText)
                    ? itemList
                    : itemList.Where(item => item.ToLowerInvariant().Contains(filterText)).ToList();

                foreach (var item in filteredItems)
                {
                    listBox.Items.Add(item);
                }

                if (listBox.Items.Count > 0)
                {
                    listBox.SelectedIndex = 0;
                }
            }

            // Filtering runs only on this button or Enter in the box, not on every keystroke.
            filterButton.Click += (s, e) => ApplyFilter();

            filterBox.KeyDown += (s, e) =>
            {
                if (e.Key == Key.Enter)
                {
                    ApplyFilter();
                    // Enter is marked handled, so it only filters here and does not go on to other
                    // handlers, such as the default OK button.
                    e.Handled = true;
                }
            };

            listBox.MouseDoubleClick += (s, e) =>
            {
                if (listBox.SelectedIndex >= 0)
                {
                    window.DialogResult = true;
                }
            };

            var searchLabel = CreateThemedTextBlock(
                GetText("Dialog.FilterLabel", "筛选:"),
                "Brush.Text.Secondary",
                new Thickness(0, 0, 8, 0));
            searchLabel.VerticalAlignment = VerticalAlignment.Center;
            searchLabel.Width = 48;

            // The label takes DockPanel's default left dock and the button docks right. The filter
            // box, added last, fills the space between them.
            var filterPanel = new DockPanel { Margin = new Thickness(0, 0, 0, 4) };
            DockPanel.SetDock(filterButton, Dock.Right);
            filterPanel.Children.Add(searchLabel);
            filterPanel.Children.Add(filterButton);
            filterPanel.Children.Add(filterBox);

            var contentPanel = CreateDialogContentPanel();
            contentPanel.Children.Add(CreateThemedTextBlock(
                message,
                "Brush.Text.Secondary",
                new Thickness(0, 0, 0, 8)));
            contentPanel.Children.Add(filterPanel);
            contentPanel.Children.Add(listBox);

            window.Content = CreateDialogLayout(contentPanel, CreateButtonPanel(window));

            // The visible index refers to the filtered list, so the selected string is looked up
            // in the original list. With duplicate strings, IndexOf returns the first match: items
            // a, b, a with the second "a" picked give 0.
            return window.ShowDialog() == true && listBox.SelectedItem != null
                ? itemList.IndexOf(listBox.SelectedItem.ToString()!)
                : -1;
        }

        /// <summary>
        /// True when a running application's dispatcher belongs to another thread. Dialogs built
        /// without InvokeOnUiThread then call themselves again through it.
        /// </summary>
        private static bool IsOffUiThread()
        {
            var dispatcher = Application.Current?.Dispatcher;
            // With no Application at all, the caller's own thread builds the dialog directly.
            return dispatcher != null && !dispatcher.CheckAccess();
        }

        private T InvokeOnUiThread<T>(Func<T> action)
        {
            var dispatcher = Application.Current?.Dispatcher;
            // Invoke blocks the calling thread until the delegate finishes on the dispatcher
            // thread. It returns the delegate's value and rethrows its exception.
            return dispatcher == null || dispatcher.CheckAccess() ? action() : dispatcher.Invoke(action);
        }

        private void InvokeOnUiThread(Action action)
        {
            // The void overload reuses the generic path by returning a dummy value.
            InvokeOnUiThread(() =>
            {
                action();
                return true;
            });
        }

        private Task<T> InvokeOnUiThreadAsync<T>(Func<T> action)
        {
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                // On this path, an exception from the delegate is thrown directly to the caller
                // rather than stored in the task.
                return Task.FromResult(action());
            }

            // Off the UI thread, the dialog is queued and the task is returned at once. The
            // completion source later carries either the dialog result or the exception it threw.
            var tcs = new TaskCompletionSource<T>();
            dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    tcs.SetResult(action());
                }
                catch (Exception ex)
                {
                    tcs.SetException(ex);
                }
            }));
            return tcs.Task;
        }

        private string GetText(string key, string defaultValue)
        {
            // A null from the localization service, or having no service, falls back to the given
            // default.
            return _localizationService?.GetText(key, defaultValue) ?? defaultValue;
        }

        private string ResolveTitle(string actual, string key, string defaultValue)
        {
            // The comparison is ordinal, so only the exact default counts as "not supplied".
            // ShowInfo("x") passes "信息" and gets the Dialog.InfoTitle text, while ShowInfo("x",
            // "Info") keeps "Info".
            return string.Equals(actual, defaultValue, StringComparison.Ordinal) ? GetText(key, defaultValue) : actual;
        }

        private static StackPanel CreateDialogContentPanel()
        {
            return new StackPanel();
        }

        private static Grid CreateDialogLayout(UIElement content, UIElement buttons)
        {
            var grid = new Grid { Margin = new Thickness(16) };
            // The star row gives content the spare height, and the auto row sizes to the buttons.
            // Under SizeToContent, the star row just takes its content's height.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            Grid.SetRow(content, 0);
            grid.Children.Add(content);

            Grid.SetRow(buttons, 1);
            grid.Children.Add(buttons);

            return grid;
        }

        private StackPanel CreateButtonPanel(Window window)
        {
            var okButton = CreatePrimaryButton(GetText("Dialog.Ok", "确定"), 80);
            okButton.Margin = new Thickness(0, 0, 8, 0);
            // IsDefault makes Enter click OK. IsCancel on the cancel button makes Esc close the
            // window with DialogResult false, without any handler.
            okButton.IsDefault = true;
            // Setting DialogResult on a modal window closes it and makes ShowDialog return true.
            okButton.Click += (s, e) => window.DialogResult = true;
            okButton.SetId("Shell.Dialog.Ok");

            var cancelButton = CreateGhostButton(GetText("Dialog.Cancel", "取消"), 80);
            cancelButton.IsCancel = true;
            cancelButton.SetId("Shell.Dialog.Cancel");

            var panel = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                Margin = new Thickness(0, 12, 0, 0)
            };
            panel.Children.Add(okButton);
            panel.Children.Add(cancelButton);

            return panel;
        }

        private DialogResult ShowMessageDialog(
            string message,
            string title,
            DialogButtons buttons,
            DialogIcon icon,
            TimeSpan? timeout = null,
            CancellationToken cancellationToken = default)
        {
            // The window starts 462 wide and 264 high. SizeToContent then sizes its height between
            // the 264 minimum and the 564 maximum.
            var window = CreateDialogWindow(title, 460, 220);
            window.MinHeight = 264;
            window.MaxHeight = 564;
            window.SizeToContent = SizeToContent.Height;

            // These locals are shared by the button callback, the timer and the cancellation
            // callback. Once completed is true, later closers do nothing.
            var result = DialogResult.None;
            var completed = false;
            var closedByTimeout = false;

            var grid = new Grid { Margin = new Thickness(16) };
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            // Without an icon there is one star column. With an icon, an auto column for the badge
            // comes before the star column for the message.
            if (icon == DialogIcon.None)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            }
            else
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                var iconBadge = CreateDialogIconBadge(icon);
                iconBadge.Margin = new Thickness(0, 2, 16, 0);
                Grid.SetRow(iconBadge, 0);
                Grid.SetColumn(iconBadge, 0);
                grid.Children.Add(iconBadge);
            }

            // The message is capped at 260 high, so long text scrolls inside the window rather
            // than pushing it past MaxHeight.
            var messageViewer = new ScrollViewer
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                MaxHeight = 260,
                Content = CreateThemedTextBlock(
                    message,
                    "Brush.Text.Primary",
                    new Thickness(0, 2, 0, 0))
            };

            Grid.SetRow(messageViewer, 0);
            Grid.SetColumn(messageViewer, icon == DialogIcon.None ? 0 : 1);
            grid.Children.Add(messageViewer);

            // The first result wins and the window is closed directly. The value travels through
            // the local result, not through DialogResult.
            var buttonPanel = CreateMessageButtonPanel(window, buttons, icon, dialogResult =>
            {
                if (completed)
                {
                    return;
                }

                completed = true;
                result = dialogResult;
                window.Close();
            });
            Grid.SetRow(buttonPanel, 1);
            Grid.SetColumn(buttonPanel, 0);
            // The button row spans every column, one or two depending on the icon, so it stays
            // right-aligned under the whole dialog.
            Grid.SetColumnSpan(buttonPanel, grid.ColumnDefinitions.Count);
            grid.Children.Add(buttonPanel);

            DispatcherTimer? timer = null;
            CancellationTokenRegistration cancellationRegistration = default;

            try
            {
                // A null, zero or negative timeout starts no timer.
                if (timeout.HasValue && timeout.Value > TimeSpan.Zero)
                {
                    timer = new DispatcherTimer { Interval = timeout.Value };
                    // Each tick stops the timer and marks the timeout. If nothing has finished
                    // yet, it closes the dialog.
                    timer.Tick += (_, _) =>
                    {
                        timer.Stop();
                        closedByTimeout = true;
                        if (!completed)
                        {
                            completed = true;
                            result = DialogResult.None;
                            window.Close();
                        }
                    };
                    timer.Start();
                }

                if (cancellationToken.CanBeCanceled)
                {
                    // The token callback can run on any thread, including synchronously inside
                    // Register when the token is already cancelled, so it queues its work on the
                    // window's dispatcher. An already-cancelled token therefore closes the dialog
                    // with Cancel as soon as the modal loop runs.
                    cancellationRegistration = cancellationToken.Register(() =>
                        window.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            if (!completed)
                            {
                                completed = true;
                                result = DialogResult.Cancel;
                                window.Close();
                            }
                        })));
                }

                window.Content = grid;
                // ShowDialog runs a nested message loop until the window closes. Timer ticks and
                // queued cancellations run inside that loop.
                window.ShowDialog();
            }
            finally
            {
                // The finally block stops the timer and unregisters the token even if ShowDialog
                // throws, so neither can act on the closed window later.
                timer?.Stop();
                cancellationRegistration.Dispose();
            }

            // A timeout always yields None, whatever buttons were shown.
            if (closedByTimeout)
            {
                return DialogResult.None;
            }

            // None here means the window closed without a button, timeout or cancellation.
            // GetDismissResult turns that into Cancel for OkCancel and YesNoCancel; for example,
            // an OK-only dialog closed this way returns None.
            return result == DialogResult.None ? GetDismissResult(buttons) : result;
        }

        private StackPanel CreateMessageButtonPanel(
            Window window,
            DialogButtons buttons,
            DialogIcon icon,
            Action<DialogResult> setResult)
        {
            var panel = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                Margin = new Thickness(0, 16, 0, 0)
            };

            // The first button gets no margin, and each later one gets an 8-pixel gap on its left.
            void AddButton(Button button)
            {
                if (panel.Children.Count > 0)
                {
                    button.Margin = new Thickness(8, 0, 0, 0);
                }

                panel.Children.Add(button);
            }

            // In every layout the first button is the default, clicked by Enter. Only layouts with
            // a Cancel button react to Esc, so YesNo has no Esc action. A value outside these four
            // cases leaves the panel empty.
            switch (buttons)
            {
                case DialogButtons.Ok:
                    AddButton(CreateDialogActionButton(
                        window,
                        GetText("Dialog.Ok", "确定"),
                        88,
                        GetPrimaryButtonStyleKey(icon),
                        DialogResult.Ok,
                        setResult,
                        isDefault: true));
                    break;

                case DialogButtons.OkCancel:
                    AddButton(CreateDialogActionButton(
                        window,
                        GetText("Dialog.Ok", "确定"),
                        88,
                        GetPrimaryButtonStyleKey(icon),
                        DialogResult.Ok,
                        setResult,
                        isDefault: true));
                    AddButton(CreateDialogActionButton(
                        window,
                        GetText("Dialog.Cancel", "取消"),
                        88,
                        "BRAVANIAButton.Ghost",
                        DialogResult.Cancel,
                        setResult,
                        isCancel: true));
                    break;

                case DialogButtons.YesNo:
                    AddButton(CreateDialogActionButton(
                        window,
                        GetText("Dialog.Yes", "是"),
                        88,
                        GetPrimaryButtonStyleKey(icon),
                        DialogResult.Yes,
                        setResult,
                        isDefault: true));
                    AddButton(CreateDialogActionButton(
                        window,
                        GetText("Dialog.No", "否"),
                        88,
                        "BRAVANIAButton.Ghost",
                        DialogResult.No,
                        setResult));
                    break;

                case DialogButtons.YesNoCancel:
                    AddButton(CreateDialogActionButton(
                        window,
                        GetText("Dialog.Yes", "是"),
                        88,
                        GetPrimaryButtonStyleKey(icon),
                        DialogResult.Yes,
                        setResult,
                        isDefault: true));
                    AddButton(CreateDialogActionButton(
                        window,
                        GetText("Dialog.No", "否"),
                        88,
                        "BRAVANIAButton.Ghost",
                        DialogResult.No,
                        setResult));
                    AddButton(CreateDialogActionButton(
                        window,
                        GetText("Dialog.Cancel", "取消"),
                        88,
                        "BRAVANIAButton.Ghost",
                        DialogResult.Cancel,
                        setResult,
                        isCancel: true));
                    break;
            }

            return panel;
        }

        private static Button CreateDialogActionButton(
            Window window,
            string content,
            double width,
            string styleKey,
            DialogResult result,
            Action<DialogResult> setResult,
            bool isDefault = false,
            bool isCancel = false)
        {
            var button = new Button
            {
                Content = content,
                Width = width,
                IsDefault = isDefault,
                IsCancel = isCancel
            };

            // The style is set only when the resource exists. Otherwise the button keeps the
            // default WPF look.
            ApplyStyle(button, styleKey);

            // A click only reports its fixed result through setResult. Closing the window is left
            // to that callback.
            button.Click += (_, _) => setResult(result);
            // Each button's id is derived from its result, so the OK button here carries the same
            // id as the OK button in CreateButtonPanel.
            button.SetId(result switch
            {
                DialogResult.Ok => "Shell.Dialog.Ok",
                DialogResult.Cancel => "Shell.Dialog.Cancel",
                DialogResult.Yes => "Shell.Dialog.Yes",
                DialogResult.No => "Shell.Dialog.No",
                _ => "Shell.Dialog.Action"
            });
            return button;
        }

        private static FrameworkElement CreateDialogIconBadge(DialogIcon icon)
        {
            // The badge is a square whose side equals the chrome height, 44.
            var badge = new Border
            {
                Width = DialogChromeHeight,
                Height = DialogChromeHeight,
                CornerRadius = new CornerRadius(0),
                BorderThickness = new Thickness(1),
                VerticalAlignment = VerticalAlignment.Top
            };
            // Resource references are resolved dynamically, so the badge colors follow resource
            // changes after it is shown.
            badge.SetResourceReference(Border.BackgroundProperty, GetIconBackgroundKey(icon));
            badge.SetResourceReference(Border.BorderBrushProperty, GetIconBorderKey(icon));

            var iconPath = new System.Windows.Shapes.Path
            {
                Width = 22,
                Height = 22,
                Stretch = System.Windows.Media.Stretch.Uniform,
                StrokeThickness = 1.8,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                Data = IconCatalog.GetGeometry(GetIconKey(icon))
            };

            iconPath.SetResourceReference(System.Windows.Shapes.Shape.StrokeProperty, GetIconForegroundKey(icon));

            badge.Child = iconPath;
            return badge;
        }

        private static Window CreateDialogWindow(string title, double width, double? height = null)
        {
            // The owner is chosen once, when the window is created. Placement and taskbar behavior
            // depend on it.
            var owner = GetDialogOwner();
            var window = new ThemedWindow
            {
                Title = title,
                Width = width + DialogOuterWidth,
                WindowStyle = WindowStyle.None,
                WindowStartupLocation = owner is null ? WindowStartupLocation.CenterScreen : WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                FontSize = 13
            };
            // ApplyStyle reports whether the dialog style was found. The fallback background below
            // is used only when it was not.
            var hasThemedDialogStyle = ApplyStyle(window, "BRAVANIADialog");

            if (height.HasValue)
            {
                // An explicit height gains the chrome height. Without one, the caller sizes the
                // window, for example with SizeToContent.
                window.Height = height.Value + DialogChromeHeight;
            }

            EnableDialogDrag(window);

            if (owner is not null)
            {
                window.Owner = owner;
            }
            else
            {
                // With no owner, the dialog is kept on top and shown in the taskbar, so it can be
                // found even though no other window owns it.
                window.Topmost = true;
                window.ShowInTaskbar = true;
            }

            if (!hasThemedDialogStyle)
            {
                window.SetResourceReference(Control.BackgroundProperty, "Brush.Bg.Popup");
            }
            window.SetResourceReference(Control.ForegroundProperty, "Brush.Text.Primary");
            window.SetId("Shell.Dialog.Window");
            return window;
        }

        private static System.Windows.Controls.TextBox CreateThemedTextBox(string? text)
        {
            var textBox = new System.Windows.Controls.TextBox
            {
                Text = text ?? string.Empty,
                Height = 34,
                VerticalContentAlignment = VerticalAlignment.Center
            };
            ApplyStyle(textBox, "BRAVANIATextBox");
            return textBox;
        }

        private static Button CreatePrimaryButton(string content, double width)
        {
            var button = new Button
            {
                Content = content,
                Width = width
            };
            ApplyStyle(button, "BRAVANIAButton");
            return button;
        }

        private static Button CreateGhostButton(string content, double width)
        {
            var button = new Button
            {
                Content = content,
                Width = width
            };
            ApplyStyle(button, "BRAVANIAButton.Ghost");
            return button;
        }

        private static ListBox CreateThemedListBox(double height)
        {
            var listBox = new ListBox
            {
                Height = height
            };
            ApplyStyle(listBox, "BRAVANIAListBox");
            return listBox;
        }

        private static ComboBox CreateThemedComboBox()
        {
            var comboBox = new ComboBox
            {
                Height = 34,
                VerticalContentAlignment = VerticalAlignment.Center
            };
            ApplyStyle(comboBox, "BRAVANIAComboBox");
            return comboBox;
        }

        private static System.Windows.Controls.CheckBox CreateThemedCheckBox(string content)
        {
            var checkBox = new System.Windows.Controls.CheckBox
            {
                Content = content
            };
            ApplyStyle(checkBox, "BRAVANIACheckBox.Light");
            return checkBox;
        }

        private static System.Windows.Controls.TextBlock CreateThemedTextBlock(string text, string foregroundResourceKey, Thickness margin)
        {
            var textBlock = new System.Windows.Controls.TextBlock
            {
                Text = text,
                Margin = margin,
                TextWrapping = TextWrapping.Wrap
            };
            textBlock.SetResourceReference(System.Windows.Controls.TextBlock.ForegroundProperty, foregroundResourceKey);
            return textBlock;
        }

        private static bool ApplyStyle(FrameworkElement element, string resourceKey)
        {
            // The lookup searches the application's resources. A missing key, a resource that is
            // not a Style, or no Application at all returns false and leaves the element unstyled.
            if (Application.Current?.TryFindResource(resourceKey) is Style style)
            {
                element.Style = style;
                return true;
            }

            return false;
        }

        private static void EnableDialogDrag(Window window)
        {
            window.PreviewMouseLeftButtonDown += (_, e) =>
            {
                // A press on a button, text box or other interactive control is left alone, so
                // those controls keep working inside the drag band.
                if (e.LeftButton != MouseButtonState.Pressed || IsInteractiveElement(e.OriginalSource as DependencyObject))
                {
                    return;
                }

                var position = e.GetPosition(window);
                if (position.Y < DialogDragTop || position.Y > DialogTitleBarBottom)
                {
                    return;
                }

                try
                {
                    // DragMove throws InvalidOperationException when the left button is no longer
                    // down. That case is caught and the press is ignored.
                    window.DragMove();
                    e.Handled = true;
                }
                catch (InvalidOperationException)
                {
                }
            };
        }

        private static bool IsInteractiveElement(DependencyObject? source)
        {
            // The walk goes upward from the pressed element. It stops with false at the window, or
            // when no parent is left.
            for (var current = source; current is not null; current = GetParent(current))
            {
                // ButtonBase covers buttons and check boxes, and Selector covers list and combo
                // boxes, so a press anywhere inside one counts as interactive.
                if (current is ButtonBase or TextBoxBase or Selector or ScrollBar or Slider or DatePicker)
                {
                    return true;
                }

                if (current is Window)
                {
                    return false;
                }
            }

            return false;
        }

        private static DependencyObject? GetParent(DependencyObject source)
        {
            // The logical parent is tried first. Content elements such as text runs have no visual
            // parent, and VisualTreeHelper.GetParent throws InvalidOperationException for anything
            // that is not a visual, which the catch turns into null.
            if (source is FrameworkElement frameworkElement && frameworkElement.Parent is not null)
            {
                return frameworkElement.Parent;
            }

            if (source is FrameworkContentElement frameworkContentElement && frameworkContentElement.Parent is not null)
            {
                return frameworkContentElement.Parent;
            }

            try
            {
                return System.Windows.Media.VisualTreeHelper.GetParent(source);
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }

        private static Window? GetDialogOwner()
        {
            // The first active and visible window among the application's windows is preferred.
            // Without one, the visible main window is used; otherwise the result is null.
            var active = Application.Current?.Windows
                .OfType<Window>()
                .FirstOrDefault(window => window.IsActive && window.IsVisible);
            if (active is not null)
            {
                return active;
            }

            var mainWindow = Application.Current?.MainWindow;
            return mainWindow is not null && mainWindow.IsVisible ? mainWindow : null;
        }

        private static bool? ShowNativeDialog(CommonDialog dialog)
        {
            var owner = GetDialogOwner();
            // The native dialog becomes modal to the owner when there is one, and is shown without
            // an owner otherwise.
            return owner is null ? dialog.ShowDialog() : dialog.ShowDialog(owner);
        }

        private static string GetPrimaryButtonStyleKey(DialogIcon icon)
        {
            return icon == DialogIcon.Error ? "BRAVANIAButton.Danger" : "BRAVANIAButton";
        }

        private static DialogResult GetDismissResult(DialogButtons buttons)
        {
            // Only layouts with a Cancel button map a plain close to Cancel. Ok, YesNo and any
            // other layout give None.
            return buttons switch
            {
                DialogButtons.OkCancel => DialogResult.Cancel,
                DialogButtons.YesNoCancel => DialogResult.Cancel,
                _ => DialogResult.None
            };
        }

        private static string GetIconKey(DialogIcon icon)
        {
            return icon switch
            {
                DialogIcon.Information => IconKeys.Info,
                DialogIcon.Warning => IconKeys.Alarm,
                DialogIcon.Error => IconKeys.Alarm,
                DialogIcon.Question => IconKeys.Help,
                _ => IconKeys.Info
            };
        }

        private static string GetIconBackgroundKey(DialogIcon icon)
        {
            // Question reuses the Info colors. A value matching none of the icons falls back to
            // neutral card and border brushes.
            return icon switch
            {
                DialogIcon.Information => "Brush.State.Info.Bg",
                DialogIcon.Warning => "Brush.State.Warning.Bg",
                DialogIcon.Error => "Brush.State.Danger.Bg",
                DialogIcon.Question => "Brush.State.Info.Bg",
                _ => "Brush.Bg.CardInner"
            };
        }

        private static string GetIconBorderKey(DialogIcon icon)
        {
            return icon switch
            {
                DialogIcon.Information => "Brush.State.Info.Border",
                DialogIcon.Warning => "Brush.State.Warning.Border",
                DialogIcon.Error => "Brush.State.Danger.Border",
                DialogIcon.Question => "Brush.State.Info.Border",
                _ => "Brush.Border.Normal"
            };
        }

        private static string GetIconForegroundKey(DialogIcon icon)
        {
            return icon switch
            {
                DialogIcon.Information => "Brush.State.Info",
                DialogIcon.Warning => "Brush.State.Warning",
                DialogIcon.Error => "Brush.State.Danger",
                DialogIcon.Question => "Brush.State.Info",
                _ => "Brush.Text.Primary"
            };
        }
    }
}
