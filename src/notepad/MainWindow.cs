/*
 * Runs a plain-text editor window built around one TextBox named EditorTextBox, with menu handlers
 * that load, save, edit and format its text. Change tracking compares the editor text with
 * _originalText, which holds the contents as last loaded, saved or cleared. Every load, save or
 * New resets that baseline and _isModified, and UpdateTitle then shows a leading asterisk while
 * the text differs. New, Open and closing the window with unsaved changes first show a modal
 * Yes/No/Cancel prompt. Choosing Yes runs PerformSave, and the pending action goes ahead only if
 * that save cleared the modified flag.
 */
using System;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Platform.Storage;

namespace NotePad;

public partial class MainWindow : Window
{
    /// <summary>
    /// Local path used by PerformSave; when it is null or empty, a save goes through the Save As
    /// picker instead.
    /// </summary>
    private string? _currentFilePath;
    /// <summary>
    /// Name shown in the title and the save prompt; when it is null, "Untitled" is shown.
    /// </summary>
    private string? _currentFileName;
    private bool _isModified;
    /// <summary>
    /// Text as last loaded, saved or cleared; it is the baseline that decides _isModified.
    /// </summary>
    private string _originalText = string.Empty;

    public MainWindow() : this(null)
    {
    }

    /// <summary>
    /// Any later file opening here happens after the XAML is loaded, so EditorTextBox can be looked
    /// up and wired before text arrives.
    /// </summary>
    public MainWindow(string? fileToOpen)
    {
        InitializeComponent();
        UpdateTitle();

        var editor = this.FindControl<TextBox>("EditorTextBox")!;
        editor.TextChanged += OnTextChanged;
        this.Closing += OnWindowClosing;

        // If a file was passed, load it
        if (!string.IsNullOrEmpty(fileToOpen) && System.IO.File.Exists(fileToOpen))
        {
            // A constructor cannot await, so the load is started and left running; the window
            // appears first and the text fills in when the read completes.
            _ = LoadFileAsync(fileToOpen);
        }
    }

    private async Task LoadFileAsync(string filePath)
    {
        // The fields change only after the read succeeds, so a failed read leaves the window as an
        // untitled empty document.
        try
        {
            var text = await System.IO.File.ReadAllTextAsync(filePath);
            _currentFilePath = filePath;
            _currentFileName = System.IO.Path.GetFileName(filePath);

            var editor = this.FindControl<TextBox>("EditorTextBox")!;
            editor.Text = text;
            _originalText = text;
            // Setting Text above may already have raised TextChanged against the old baseline and
            // set the flag; clearing it here after the baseline is updated undoes that.
            _isModified = false;
            UpdateTitle();
        }
        catch (Exception)
        {
        }
    }

    private void UpdateTitle()
    {
        var modifiedMarker = _isModified ? "*" : "";
        // For example, an edited file notes.txt gives "*notes.txt - Notepad", and a fresh document
        // gives "Untitled - Notepad".
        Title = $"{modifiedMarker}{_currentFileName ?? "Untitled"} - Notepad";
    }

    private void OnTextChanged(object? sender, EventArgs e)
    {
        var editor = this.FindControl<TextBox>("EditorTextBox")!;
        var currentText = editor.Text ?? string.Empty;
        // The check compares content, not edit count, so typing a character and deleting it again
        // removes the asterisk.
        _isModified = currentText != _originalText;
        UpdateTitle();
    }

    private async void OnWindowClosing(object? sender, WindowClosingEventArgs e)
    {
        if (_isModified)
        {
            // The handler returns to its caller at the first await, so the close has to be
            // cancelled before the prompt opens; otherwise the window would close under the
            // dialog.
            e.Cancel = true;

            var result = await ShowSavePrompt();

            if (result == SavePromptResult.Save)
            {
                await PerformSave();
                // If the user dismisses the Save As picker, the flag stays set and the window
                // stays open.
                if (!_isModified)
                {
                    // Unhooking first stops the second Close from raising the prompt again, which
                    // matters most on the No path, where the text is still modified.
                    Closing -= OnWindowClosing;
                    Close();
                }
            }
            else if (result == SavePromptResult.DontSave)
            {
                Closing -= OnWindowClosing;
                Close();
            }
        }
    }

    private async Task<SavePromptResult> ShowSavePrompt()
    {
        var dialog = new Window
        {
            Title = "Notepad",
            Width = 400,
            Height = 150,
            WindowStartupLocation = WindowStartupLocation.CenterOwner,
            CanResize = false
        };

        // This stays Cancel if the dialog is closed from its title bar without a button press.
        var result = SavePromptResult.Cancel;

        var panel = new StackPanel { Margin = new Thickness(20) };

        var message = new TextBlock
        {
            Text = $"Do you want to save changes to {_currentFileName ?? "Untitled"}?",
            TextWrapping = Avalonia.Media.TextWrapping.Wrap,
            Margin = new Thickness(0, 0, 0, 20)
        };

        var buttonPanel = new StackPanel
        {
            Orientation = Avalonia.Layout.Orientation.Horizontal,
            HorizontalAlignment = Avalonia.Layout.HorizontalAlignment.Center,
            Spacing = 10
        };

        var yesButton = new Button { Content = "Yes", Width = 80 };
        // Each button writes the captured local and closes the dialog, and ShowDialog completes
        // only then, so the value returned is the last button pressed.
        yesButton.Click += (s, e) => { result = SavePromptResult.Save; dialog.Close(); };

        var noButton = new Button { Content = "No", Width = 80 };
        noButton.Click += (s, e) => { result = SavePromptResult.DontSave; dialog.Close(); };

        var cancelButton = new Button { Content = "Cancel", Width = 80 };
        cancelButton.Click += (s, e) => { result = SavePromptResult.Cancel; dialog.Close(); };

        buttonPanel.Children.Add(yesButton);
        buttonPanel.Children.Add(noButton);
        buttonPanel.Children.Add(cancelButton);

        panel.Children.Add(message);
        panel.Children.Add(buttonPanel);

        dialog.Content = panel;

        await dialog.ShowDialog(this);

        return result;
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }

    private enum SavePromptResult
    {
        Save,
        DontSave,
        Cancel
    }

    private async void OnNewClick(object? sender, RoutedEventArgs e)
    {
        if (_isModified)
        {
            // No falls through and discards the edits; Yes continues only if the save cleared the
            // flag.
            var result = await ShowSavePrompt();
            if (result == SavePromptResult.Save)
            {
                await PerformSave();
                if (_isModified)
                    return;
            }
            else if (result == SavePromptResult.Cancel)
            {
                return;
            }
        }

        var editor = this.FindControl<TextBox>("EditorTextBox")!;
        // Clearing Text can raise TextChanged against the old baseline; the flag is reset below
        // after the baseline is emptied.
        editor.Text = string.Empty;
        _currentFilePath = null;
        _currentFileName = null;
        _originalText = string.Empty;
        _isModified = false;
        UpdateTitle();
    }

    private async void OnOpenClick(object? sender, RoutedEventArgs e)
    {
        if (_isModified)
        {
            var result = await ShowSavePrompt();
            if (result == SavePromptResult.Save)
            {
                await PerformSave();
                if (_isModified)
                    return;
            }
            else if (result == SavePromptResult.Cancel)
            {
                return;
            }
        }

        var topLevel = TopLevel.GetTopLevel(this);
        // Without a top-level there is no storage provider to show a picker, so the action ends
        // silently.
        if (topLevel == null) return;

        var storageProvider = topLevel.StorageProvider;

        var options = new FilePickerOpenOptions
        {
            Title = "Open",
            AllowMultiple = false,
            FileTypeFilter = new[]
            {
                FilePickerFileTypes.TextPlain,
                FilePickerFileTypes.All
            }
        };

        var files = await storageProvider.OpenFilePickerAsync(options);

        // A null or empty result means the picker was cancelled, and the current document is left
        // untouched.
        if (files?.Count > 0)
        {
            var file = files[0];
            // TryGetLocalPath gives null for storage that has no local path; a later Save then
            // goes through the Save As picker.
            _currentFilePath = file.TryGetLocalPath();
            _currentFileName = file.Name;

            // The file is read through the provider's stream rather than by path, so this works
            // even when there is no local path.
            await using var stream = await file.OpenReadAsync();
            using var reader = new System.IO.StreamReader(stream);
            var content = await reader.ReadToEndAsync();

            var editor = this.FindControl<TextBox>("EditorTextBox")!;
            editor.Text = content;
            _originalText = content;
            _isModified = false;
            UpdateTitle();
        }
    }

    private async void OnSaveClick(object? sender, RoutedEventArgs e)
    {
        await PerformSave();
    }

    /// <summary>
    /// Save uses the remembered path when there is one; otherwise it behaves like Save As.
    /// </summary>
    private async Task PerformSave()
    {
        if (string.IsNullOrEmpty(_currentFilePath))
        {
            await SaveAs();
        }
        else
        {
            await SaveToPath(_currentFilePath);
        }
    }

    private async void OnSaveAsClick(object? sender, RoutedEventArgs e)
    {
        await SaveAs();
    }

    private async Task SaveAs()
    {
        var topLevel = TopLevel.GetTopLevel(this);
        if (topLevel == null) return;

        var storageProvider = topLevel.StorageProvider;

        var options = new FilePickerSaveOptions
        {
            Title = "Save As",
            DefaultExtension = "txt",
            FileTypeChoices = new[]
            {
                FilePickerFileTypes.TextPlain,
                FilePickerFileTypes.All
            },
            SuggestedFileName = _currentFileName ?? "Untitled.txt"
        };

        var file = await storageProvider.SaveFilePickerAsync(options);

        // A cancelled picker returns null, nothing changes, and the modified flag stays set for
        // callers that check it.
        if (file != null)
        {
            _currentFilePath = file.TryGetLocalPath();
            _currentFileName = file.Name;
            await SaveToPath(_currentFilePath!);
            UpdateTitle();
        }
    }

    private async Task SaveToPath(string path)
    {
        var editor = this.FindControl<TextBox>("EditorTextBox")!;
        var text = editor.Text ?? string.Empty;
        await System.IO.File.WriteAllTextAsync(path, text);
        // The baseline moves only after the write completes, so a failed write leaves the document
        // marked modified.
        _originalText = text;
        _isModified = false;
        UpdateTitle();
    }

    private void OnExitClick(object? sender, RoutedEventArgs e)
    {
        Close();
    }

    private void OnWordWrapToggle(object? sender, RoutedEventArgs e)
    {
        var checkBox = this.FindControl<CheckBox>("WordWrapCheckBox")!;
        var editor = this.FindControl<TextBox>("EditorTextBox")!;

        // The handler flips the check state itself; an indeterminate (null) state stays null and
        // is treated as not checked.
        checkBox.IsChecked = !checkBox.IsChecked;
        editor.TextWrapping = checkBox.IsChecked == true
            ? Avalonia.Media.TextWrapping.Wrap
            : Avalonia.Media.TextWrapping.NoWrap;
        // A line wraps only where the box can't scroll sideways.
        ScrollViewer.SetHorizontalScrollBarVisibility(editor, checkBox.IsChecked == true
            ? Avalonia.Controls.Primitives.ScrollBarVisibility.Disabled
            : Avalonia.Controls.Primitives.ScrollBarVisibility.Auto);
    }

    private void OnUndoClick(object? sender, RoutedEventArgs e)
    {
        var editor = this.FindControl<TextBox>("EditorTextBox")!;
        editor.Undo();
    }

    private void OnCutClick(object? sender, RoutedEventArgs e)
    {
        var editor = this.FindControl<TextBox>("EditorTextBox")!;
        editor.Cut();
    }

    private void OnCopyClick(object? sender, RoutedEventArgs e)
    {
        var editor = this.FindControl<TextBox>("EditorTextBox")!;
        editor.Copy();
    }

    private void OnPasteClick(object? sender, RoutedEventArgs e)
    {
        var editor = this.FindControl<TextBox>("EditorTextBox")!;
        editor.Paste();
    }

    private void OnDeleteClick(object? sender, RoutedEventArgs e)
    {
        var editor = this.FindControl<TextBox>("EditorTextBox")!;
        // A backward selection has SelectionEnd before SelectionStart, so the range is normalised
        // first; start 8 and end 3 remove 5 characters from index 3.
        var selectionStart = Math.Min(editor.SelectionStart, editor.SelectionEnd);
        var selectionEnd = Math.Max(editor.SelectionStart, editor.SelectionEnd);

        // With an empty selection nothing is removed, so the character after the caret is kept.
        if (selectionStart != selectionEnd)
        {
            var text = editor.Text ?? string.Empty;
            editor.Text = text.Remove(selectionStart, selectionEnd - selectionStart);
            // The caret collapses to where the removed text began.
            editor.SelectionStart = selectionStart;
            editor.SelectionEnd = selectionStart;
        }
    }

    private void OnSelectAllClick(object? sender, RoutedEventArgs e)
    {
        var editor = this.FindControl<TextBox>("EditorTextBox")!;
        editor.SelectAll();
    }

    private void OnTimeDateClick(object? sender, RoutedEventArgs e)
    {
        var editor = this.FindControl<TextBox>("EditorTextBox")!;
        // The format gives the hour without a leading zero, the minutes and an AM/PM marker, then
        // month/day and a four-digit year.
        var timeDate = DateTime.Now.ToString("h:mm tt M/d/yyyy");
        
        var selectionStart = editor.SelectionStart;
        var text = editor.Text ?? string.Empty;
        // The stamp is inserted at SelectionStart and any selected text is kept.
        editor.Text = text.Insert(selectionStart, timeDate);
        // The caret moves to the end of the stamp; from a caret at 4, a stamp of length n leaves
        // it at 4 + n.
        editor.SelectionStart = selectionStart + timeDate.Length;
        editor.SelectionEnd = selectionStart + timeDate.Length;
    }

    private async void OnAboutClick(object? sender, RoutedEventArgs e)
    {
        var dialog = new Window
        {
            Title = "About Notepad",
            Width = 350,
            Height = 200,
            WindowStartupLocation = WindowStartupLocation.CenterOwner,
            CanResize = false
        };

        var panel = new StackPanel { Margin = new Thickness(20) };

        var title = new TextBlock
        {
            Text = "Notepad",
            FontSize = 16,
            FontWeight = Avalonia.Media.FontWeight.Bold,
            Margin = new Thickness(0, 0, 0, 10)
        };

        var description = new TextBlock
        {
            Text = "A simple text editor built with Avalonia",
            TextWrapping = Avalonia.Media.TextWrapping.Wrap,
            Margin = new Thickness(0, 0, 0, 20)
        };

        var okButton = new Button
        {
            Content = "OK",
            Width = 80,
            HorizontalAlignment = Avalonia.Layout.HorizontalAlignment.Center
        };
        okButton.Click += (s, e) => dialog.Close();

        panel.Children.Add(title);
        panel.Children.Add(description);
        panel.Children.Add(okButton);

        dialog.Content = panel;

        // Awaiting ShowDialog keeps the About box modal to this window until OK or the title bar
        // closes it.
        await dialog.ShowDialog(this);
    }
}
