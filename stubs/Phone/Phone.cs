// Stand-in for the phone the app runs on, a plain stand-in for the device and its renderer. It does the
// host's part: starts the app as Android does, gives the window and each shown page a handler, sends
// Appearing, shows alerts, prints the screen, and takes the user's commands.
using System.Reflection;
using System.Text;
using Android.Runtime;
using BarcodeScanner.Mobile;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Dispatching;
using ObdeTra;

namespace Phone;

/// <summary>An exception that the app left unhandled: on a phone the app crashes.</summary>
public class AppCrashedException(Exception exception) : Exception("The app crashed: " + exception, exception);

public sealed class Phone
{
    static readonly UiThread ui = new();
    static readonly TimeSpan Bound = TimeSpan.FromSeconds(20);
    readonly PhoneConnectivity connectivity = new();
    readonly StringBuilder alerts = new();
    readonly List<(Element Element, int Row)> visible = new();
    MauiContext context = null!;
    Page? shown;

    static Window Window => Application.Current!.Windows[0];

    /// <summary>Starts the app as Android does: the application, then the launcher activity.</summary>
    public static Phone Start(string preferencesPath, bool online = true)
    {
        var phone = new Phone();
        phone.connectivity.NetworkAccess = online ? NetworkAccess.Internet : NetworkAccess.None;
        DispatcherProvider.SetCurrent(ui);
        DependencyService.Register<IFontNamedSizeService, FontNamedSizes>();
        // Installed as the platform layer does: these setters are internal.
        typeof(Preferences).GetMethod("SetDefault", BindingFlags.Static | BindingFlags.NonPublic)!.Invoke(null, [new FilePreferences(preferencesPath)]);
        typeof(Connectivity).GetMethod("SetCurrent", BindingFlags.Static | BindingFlags.NonPublic)!.Invoke(null, [phone.connectivity]);
        phone.Run(() =>
        {
            var application = new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
            application.OnCreate();
            new MainActivity().PerformCreate(null);
            phone.context = new MauiContext(new PlatformServices(application.Services, phone.DisplayAlert));
            var handler = new WindowHandler();
            handler.SetMauiContext(phone.context);
            handler.SetVirtualView(Window);
        });
        return phone;
    }

    /// <summary>Carries out one command and answers with what it said and the screen.</summary>
    public string Do(string command)
    {
        Look();
        var words = command.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        var rest = words.Length > 1 ? words[1] : "";
        string? said = words.FirstOrDefault() switch
        {
            "tap" => Tap(rest),
            "type" => Find<Entry>(rest.Split(' ', 2)[0]) is { } entry ? Run(() => entry.Text = rest.Split(' ', 2).ElementAtOrDefault(1) ?? "") : NotFound(rest),
            "enter" => Find<Entry>(rest) is { } entry ? Run(entry.SendCompleted) : NotFound(rest),
            "check" => Find<CheckBox>(rest) is { } box ? Run(() => box.IsChecked = !box.IsChecked) : NotFound(rest),
            "tab" => Tab(rest),
            "back" => Back(),
            "scan" => Find<CameraView>(null) is { } camera ? Run(() => camera.Detect(rest.Split(' ', StringSplitOptions.RemoveEmptyEntries))) : "No camera is open.",
            "network" => Network(rest),
            _ => "Commands: tap NAME-OR-TEXT [ROW], type NAME TEXT, enter NAME, check NAME-OR-HELPTEXT, tab TITLE, back, scan CODE..., network off|on, quit",
        };
        return (said == null ? "" : said + "\n") + Screen();
    }

    /// <summary>The alerts shown since the last look, then the top modal page or the window's page.</summary>
    public string Screen()
    {
        var screen = alerts + Look();
        alerts.Clear();
        return screen;
    }

    /// <summary>What the page shows now; what can be tapped, typed in or checked is noted.</summary>
    string Look()
    {
        var output = new StringBuilder();
        visible.Clear();
        if (Window.Navigation.ModalStack.Count == 0 && Window.Page is Shell shell)
        {
            var tabs = ((IShellItemController)shell.CurrentItem).GetItems();
            output.AppendLine("tabs: " + string.Join(" | ", tabs.Select(tab => tab == shell.CurrentItem.CurrentItem ? $"<{tab.Title}>" : tab.Title)));
        }
        var page = ShownPage();
        output.AppendLine($"== {page.GetType().Name}");
        Render(page, output, "", 0);
        return output.ToString();
    }

    string? Tap(string words)
    {
        var row = words.Split(' ') is [_, .., var last] && int.TryParse(last, out var number) ? number : 0;
        return Find<Button>(row > 0 ? words[..words.LastIndexOf(' ')] : words, row) is { } button ? Run(button.SendClicked) : NotFound(words);
    }

    string? Tab(string title)
    {
        var shell = Window.Page as Shell;
        var tab = shell == null ? null : ((IShellItemController)shell.CurrentItem).GetItems().FirstOrDefault(tab => tab.Title == title);
        return tab == null ? NotFound(title) : Run(() => shell!.CurrentItem.CurrentItem = tab);
    }

    string? Network(string state)
    {
        var on = state != "off";
        connectivity.NetworkAccess = on ? NetworkAccess.Internet : NetworkAccess.None;
        return $"Network {(on ? "on" : "off")}.";
    }

    /// <summary>
    /// A shown element, in ROW when given, by name, help text or (a button) text, or the first of its kind
    /// when name is null; a disabled button can't be had.
    /// </summary>
    T? Find<T>(string? name, int row = 0) where T : Element =>
        visible.Where(shown => row == 0 || shown.Row == row).Select(shown => shown.Element).OfType<T>().FirstOrDefault(element =>
            element is not Button { IsEnabled: false }
            && (name == null || element.StyleId == name || AutomationProperties.GetHelpText(element) == name || element is Button button && Show(button.Text) == name));

    static string NotFound(string name) => $"Nothing called \"{name}\" is on the screen.";

    /// <summary>Runs app code on the UI thread until the app has finished its work.</summary>
    string? Run(Action action)
    {
        try
        {
            ui.Run(action, Settle, Bound);
        }
        catch (Exception exception)
        {
            throw new AppCrashedException(exception);
        }
        return null;
    }

    /// <summary>The back key: the shown page or modal handles it, else the app goes to the background.</summary>
    string? Back()
    {
        var handled = false;
        Run(() => handled = ((IWindow)Window).BackButtonClicked());
        return handled ? null : "The app goes to the background.";
    }

    /// <summary>Gives each shown page a handler and the newly shown page Appearing; true when that changed anything.</summary>
    bool Settle()
    {
        var changed = false;
        var pages = Window.Navigation.ModalStack.Prepend(Window.Page!).Append(ShownPage());
        foreach (var page in pages.Where(page => page.Handler == null))
        {
            var handler = new PageHandler();
            handler.SetMauiContext(context);
            handler.SetVirtualView(page);
            changed = true;
        }
        var top = ShownPage();
        if (top != shown)
        {
            shown?.SendDisappearing();
            shown = top;
            top.SendAppearing();
            changed = true;
        }
        return changed;
    }

    /// <summary>The top modal page or the window's page; in a navigation page or the shell, the page it shows.</summary>
    static Page ShownPage()
    {
        var page = Window.Navigation.ModalStack.LastOrDefault() ?? Window.Page!;
        return page switch
        {
            NavigationPage navigation => navigation.CurrentPage,
            Shell shell => (Page)((IShellContentController)shell.CurrentItem.CurrentItem.CurrentItem).GetOrCreateContent(),
            _ => page,
        };
    }

    Task<bool> DisplayAlert(Page page, AlertArguments alert)
    {
        alerts.AppendLine($"alert: {alert.Title}: {alert.Message} [{alert.Accept ?? alert.Cancel}]");
        return Task.FromResult(alert.Accept != null);
    }

    /// <summary>Prints the visible elements in order; a list's rows are numbered, and their elements keep that number.</summary>
    void Render(Element element, StringBuilder output, string indent, int row)
    {
        if (element is VisualElement { IsVisible: false })
        {
            return;
        }
        var line = element switch
        {
            Label label => string.IsNullOrEmpty(label.Text) ? null : Show(label.Text),
            Button button => $"[{Show(button.Text)}]" + (button.IsEnabled ? "" : " (disabled)"),
            Entry entry => $"{entry.StyleId}: " + (string.IsNullOrEmpty(entry.Text) ? $"({entry.Placeholder})" : entry.IsPassword ? new string('*', entry.Text.Length) : entry.Text),
            CheckBox box => $"[{(box.IsChecked ? "x" : " ")}] {AutomationProperties.GetHelpText(box)}".TrimEnd(),
            CameraView camera => camera.IsScanning ? "camera: scanning" : "camera",
            Image image => "image: " + image.Source switch { FileImageSource file => file.File, UriImageSource uri => uri.Uri.ToString(), null => "none", _ => "picture" },
            _ => null,
        };
        if (line != null)
        {
            output.AppendLine(indent + line);
            visible.Add((element, row));
            return;
        }
        var rows = element switch
        {
            ListView list => ((ITemplatedItemsView<Cell>)list).TemplatedItems.Select(cell => ((ViewCell)cell).View),
            ItemsView items when items.ItemsSource != null => items.ItemsSource.Cast<object>().Select(item =>
            {
                var view = (View)items.ItemTemplate.CreateContent();
                view.BindingContext = item;
                return view;
            }),
            _ => null,
        };
        if (rows != null)
        {
            var number = 0;
            foreach (var view in rows.ToList())
            {
                output.AppendLine($"{indent}{++number}.");
                Render(view, output, indent + "   ", row == 0 ? number : row);
            }
            return;
        }
        foreach (var child in ((IVisualTreeElement)element).GetVisualChildren().OfType<Element>())
        {
            Render(child, output, indent, row);
        }
    }

    /// <summary>The Mana font's glyphs are in Unicode's private use area: they print as U+XXXX.</summary>
    static string Show(string? text) => string.Concat((text ?? "").Select(c => c is >= '\ue000' and <= '\uf8ff' ? $"U+{(int)c:X4}" : c.ToString()));
}
