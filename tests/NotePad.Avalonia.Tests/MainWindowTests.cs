/*
 * Drives the Avalonia notepad window headlessly under xUnit: TestApp starts App on the headless
 * platform, and each test opens a MainWindow on a temp file or on none. Each test then acts
 * through menu items, typed keys and dialog buttons, and checks the editor text, the window title
 * and the file on disk. Start, Click and Answer each end by pumping the UI dispatcher, because
 * loading, writing and dialogs only finish as queued jobs run. Dialogs are found as the one window
 * owned by the main window, so only one may be open when a test answers it.
 */
using System;
using System.IO;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.Threading;
using NotePad;
using Xunit;

[assembly: AvaloniaTestApplication(typeof(NotePad.Tests.TestApp))]

namespace NotePad.Tests;

/// <summary>
/// Named by the assembly attribute above; BuildAvaloniaApp configures the real App on the headless
/// platform, so the window runs with no display.
/// </summary>
public static class TestApp
{
    public static AppBuilder BuildAvaloniaApp() => AppBuilder.Configure<App>().UseHeadless(new AvaloniaHeadlessPlatformOptions());
}

public class MainWindowTests
{
    static string TempFile(string text)
    {
        // A new Guid per file keeps tests that run side by side from writing to the same path.
        var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
        File.WriteAllText(path, text);
        return path;
    }

    // The window as the start makes it, with a file to open.
    static (MainWindow, TextBox) Start(string? path)
    {
        var window = new MainWindow(path);
        window.Show();
        // The file loads in the background; its name in the title shows it has.
        Pump(() => path == null || window.Title!.StartsWith(Path.GetFileName(path)));
        // The editor is looked up by its name in the window; the null-forgiving mark makes a
        // missing control fail at first use.
        return (window, window.FindControl<TextBox>("EditorTextBox")!);
    }

    // Runs the UI jobs a while, so that the window's file writes and dialogs go through; with a condition, until it holds.
    static void Pump(Func<bool>? done = null)
    {
        // Always at least 30 rounds of about 10 ms; with a condition, rounds go on while it fails,
        // up to 500 (about 5 s), and then the loop returns without failing. A condition true at
        // round 5 still gets all 30 rounds, and the caller's assert reports a wait that ran out.
        for (var i = 0; i < 30 || (done != null && !done() && i < 500); i++)
        {
            Dispatcher.UIThread.RunJobs();
            System.Threading.Thread.Sleep(10);
        }
    }

    static string Written(string path, string expected)
    {
        // Returns the file as it then stands even when the wait runs out, so Assert.Equal shows
        // the content that was actually written.
        Pump(() => File.ReadAllText(path) == expected);
        return File.ReadAllText(path);
    }

    static void Click(Window window, string header)
    {
        // Headers are matched exactly, access-key underscore included, and Single throws unless
        // exactly one menu item has that header.
        window.GetLogicalDescendants().OfType<MenuItem>().Single(m => (string?)m.Header == header)
            .RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
        Pump();
    }

    static Window Dialog(Window owner) => owner.OwnedWindows.Single();

    static void Answer(Window owner, string button)
    {
        // Button Content is compared as a string, so exactly one button in the open dialog must
        // have this label.
        Dialog(owner).GetLogicalDescendants().OfType<Button>().Single(b => (string?)b.Content == button)
            .RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        Pump();
    }

    [AvaloniaFact]
    public void StartsWithTheFileAndMarksChanges()
    {
        var path = TempFile("hello");
        var (window, editor) = Start(path);
        Assert.Equal("hello", editor.Text);
        Assert.Equal(Path.GetFileName(path) + " - Notepad", window.Title);

        editor.Focus();
        // With the caret after the fifth letter of "hello", the typed "!" appends, giving
        // "hello!", and the title gains a leading asterisk.
        editor.CaretIndex = 5;
        window.KeyTextInput("!");
        Assert.Equal("hello!", editor.Text);
        Assert.Equal("*" + Path.GetFileName(path) + " - Notepad", window.Title);
    }

    [AvaloniaFact]
    public void SaveWritesTheCurrentFile()
    {
        var path = TempFile("old");
        var (window, editor) = Start(path);
        editor.Text = "new";
        Click(window, "_Save");
        Assert.Equal("new", Written(path, "new"));
        Assert.Equal(Path.GetFileName(path) + " - Notepad", window.Title);

        editor.Text = "by the shortcut";
        editor.Focus();
        // Ctrl+S with the editor focused must save just as the Save menu item does.
        window.KeyPress(Key.S, RawInputModifiers.Control, PhysicalKey.S, "s");
        Assert.Equal("by the shortcut", Written(path, "by the shortcut"));
    }

    [AvaloniaFact]
    public void NewAsksWhileChangedAndCancelKeepsTheText()
    {
        var (window, editor) = Start(TempFile("kept"));
        editor.Text = "changed";
        // The pump lets queued work from the edit run before New is chosen, so New finds the text
        // changed and asks.
        Pump();
        Click(window, "_New");
        Answer(window, "Cancel");
        Assert.Equal("changed", editor.Text);

        Click(window, "_New");
        // Answering No discards the edit: the editor empties and the title goes back to Untitled.
        Answer(window, "No");
        Assert.Equal("", editor.Text);
        Assert.Equal("Untitled - Notepad", window.Title);
    }

    [AvaloniaFact]
    public void ClosingWithChangesSavesOnYesAndDiscardsOnNo()
    {
        var path = TempFile("before");
        var (window, editor) = Start(path);
        editor.Text = "after";
        Pump();
        Click(window, "E_xit");
        // Yes on the exit prompt writes the edit to the file and then hides the window.
        Answer(window, "Yes");
        Assert.Equal("after", Written(path, "after"));
        Assert.False(window.IsVisible);

        (window, editor) = Start(path);
        editor.Text = "dropped";
        Pump();
        // Closing the window directly must raise the same prompt; the pump lets it open before it
        // is answered.
        window.Close();
        Pump();
        Answer(window, "No");
        // No leaves the file as the first half of the test saved it.
        Assert.Equal("after", File.ReadAllText(path));
        Assert.False(window.IsVisible);
    }

    [AvaloniaFact]
    public void EditMenuEditsAtTheCaret()
    {
        var (window, editor) = Start(null);
        editor.Text = "one two";
        editor.Focus();

        editor.SelectionStart = 0;
        // The selection 0 to 4 covers "one " with its space, so Delete leaves "two".
        editor.SelectionEnd = 4;
        Click(window, "De_lete");
        Assert.Equal("two", editor.Text);

        Click(window, "Select _All");
        Click(window, "_Copy");
        editor.SelectionStart = editor.SelectionEnd = 3;
        // The copied "two" is pasted at index 3, the end, giving "twotwo"; Undo then takes the
        // paste back.
        Click(window, "_Paste");
        Assert.Equal("twotwo", editor.Text);
        Click(window, "_Undo");
        Assert.Equal("two", editor.Text);

        editor.SelectionStart = editor.SelectionEnd = 0;
        editor.SelectAll();
        Click(window, "Cu_t");
        Assert.Equal("", editor.Text);

        editor.Text = "ab";
        // The caret sits between "a" and "b", so the time goes there and the typed "!" follows it:
        // "a", the time, "!b".
        editor.SelectionStart = editor.SelectionEnd = 1;
        Click(window, "Time/_Date");
        window.KeyTextInput("!");
        // Only the "h:mm" time is checked at the front, so the exact shape of what follows it is
        // left open.
        Assert.StartsWith("a" + DateTime.Now.ToString("h:mm"), editor.Text);
        Assert.EndsWith("!b", editor.Text);
    }

    [AvaloniaFact]
    public void WordWrapTogglesAndAboutOpens()
    {
        var (window, editor) = Start(null);
        // Wrap is on at start, and horizontal scrolling stays disabled while it is.
        Assert.Equal(ScrollBarVisibility.Disabled, ScrollViewer.GetHorizontalScrollBarVisibility(editor));
        Click(window, "_Word Wrap");
        // The first toggle turns wrap off and lets the horizontal scroll bar appear as needed; the
        // second toggle restores both.
        Assert.Equal(Avalonia.Media.TextWrapping.NoWrap, editor.TextWrapping);
        Assert.Equal(ScrollBarVisibility.Auto, ScrollViewer.GetHorizontalScrollBarVisibility(editor));
        Click(window, "_Word Wrap");
        Assert.Equal(Avalonia.Media.TextWrapping.Wrap, editor.TextWrapping);
        Assert.Equal(ScrollBarVisibility.Disabled, ScrollViewer.GetHorizontalScrollBarVisibility(editor));

        Click(window, "_About Notepad");
        Assert.Equal("About Notepad", Dialog(window).Title);
        Answer(window, "OK");
        // OK closes the About dialog, so the window owns no windows again.
        Assert.Empty(window.OwnedWindows);
    }
}
