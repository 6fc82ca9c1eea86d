/*
 * Loads the application's XAML in Initialize. Once the framework is ready, it creates a main
 * window only under a classic desktop lifetime, and other lifetimes get no window here.
 */
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;

namespace NotePad;

public partial class App : Application
{
    public override void Initialize()
    {
        AvaloniaXamlLoader.Load(this);
    }

    public override void OnFrameworkInitializationCompleted()
    {
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            // The first command-line argument, if any, is the file to open.
            desktop.MainWindow = new MainWindow(desktop.Args?.Length > 0 ? desktop.Args[0] : null);
        }

        base.OnFrameworkInitializationCompleted();
    }
}
