// Stand-in for what the Android build gives MAUI and plain net10.0 lacks: the UI thread and its
// dispatcher, Preferences kept in a file, Connectivity, and handlers with nothing to draw.
using System.Collections.Concurrent;
using System.Text.Json;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Handlers;

namespace Phone;

/// <summary>
/// The one UI thread: a queue whose SynchronizationContext counts the app's async void work, so the phone
/// can tell when the app has finished.
/// </summary>
sealed class UiThread : SynchronizationContext, IDispatcher, IDispatcherProvider
{
    readonly BlockingCollection<Action> queue = new();
    int operations;
    Thread? thread;

    public override void Post(SendOrPostCallback callback, object? state) => queue.Add(() => callback(state));
    public override SynchronizationContext CreateCopy() => this;
    public override void OperationStarted() => Interlocked.Increment(ref operations);
    public override void OperationCompleted() => Interlocked.Decrement(ref operations);

    public bool IsDispatchRequired => Thread.CurrentThread != thread;
    public bool Dispatch(Action action)
    {
        queue.Add(action);
        return true;
    }
    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        Task.Delay(delay).ContinueWith(_ => Dispatch(action));
        return true;
    }
    public IDispatcherTimer CreateTimer() => throw new NotSupportedException("The phone has no timers.");
    public IDispatcher GetForCurrentThread() => this;

    /// <summary>
    /// Runs the action on this thread, then all it leads to, until nothing is queued and no async void work
    /// is running, or the bound passes. settle is called after each piece of work, as the platform would
    /// follow the app's changes at once; it says whether it gave the app more to do. An exception that the
    /// app leaves unhandled comes out of here.
    /// </summary>
    public void Run(Action action, Func<bool> settle, TimeSpan bound)
    {
        var previous = Current;
        SetSynchronizationContext(this);
        thread = Thread.CurrentThread;
        try
        {
            queue.Add(action);
            var deadline = DateTime.UtcNow + bound;
            while (DateTime.UtcNow < deadline)
            {
                if (queue.TryTake(out var work, 50))
                {
                    work();
                    settle();
                }
                else if (!settle() && operations == 0 && queue.Count == 0)
                {
                    return;
                }
            }
        }
        finally
        {
            SetSynchronizationContext(previous);
        }
    }
}

/// <summary>Preferences kept in a JSON file, so a login survives a restart; the types MAUI does not support throw, as there.</summary>
sealed class FilePreferences(string path) : IPreferences
{
    static readonly Type[] Supported = [typeof(string), typeof(int), typeof(bool), typeof(long), typeof(double), typeof(float), typeof(DateTime), typeof(DateTimeOffset)];
    readonly Dictionary<string, JsonElement> values = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path))! : new();

    static string Key(string key, string? sharedName) => sharedName == null ? key : sharedName + "/" + key;

    static void Check<T>()
    {
        if (!Supported.Contains(typeof(T)))
        {
            throw new NotSupportedException($"Preferences can't store values of type {typeof(T)}.");
        }
    }

    void Save()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path))!);
        File.WriteAllText(path, JsonSerializer.Serialize(values));
    }

    public bool ContainsKey(string key, string? sharedName = null) => values.ContainsKey(Key(key, sharedName));

    public void Remove(string key, string? sharedName = null)
    {
        values.Remove(Key(key, sharedName));
        Save();
    }

    public void Clear(string? sharedName = null)
    {
        foreach (var key in values.Keys.Where(key => sharedName == null ? !key.Contains('/') : key.StartsWith(sharedName + "/")).ToList())
        {
            values.Remove(key);
        }
        Save();
    }

    public void Set<T>(string key, T value, string? sharedName = null)
    {
        Check<T>();
        if (value == null)
        {
            values.Remove(Key(key, sharedName));
        }
        else
        {
            values[Key(key, sharedName)] = JsonSerializer.SerializeToElement(value);
        }
        Save();
    }

    public T Get<T>(string key, T defaultValue, string? sharedName = null)
    {
        Check<T>();
        return values.TryGetValue(Key(key, sharedName), out var value) ? value.Deserialize<T>()! : defaultValue;
    }
}

/// <summary>The phone's network, switched by the command "network off|on".</summary>
sealed class PhoneConnectivity : IConnectivity
{
    NetworkAccess access = NetworkAccess.Internet;

    public IEnumerable<ConnectionProfile> ConnectionProfiles => access == NetworkAccess.Internet ? [ConnectionProfile.WiFi] : [];
    public NetworkAccess NetworkAccess
    {
        get => access;
        set
        {
            access = value;
            ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs(access, ConnectionProfiles));
        }
    }
    public event EventHandler<ConnectivityChangedEventArgs>? ConnectivityChanged;
}

/// <summary>The window's handler: there is no platform window to draw.</summary>
sealed class WindowHandler() : ElementHandler<IWindow, object>(new PropertyMapper<IWindow, WindowHandler>())
{
    protected override object CreatePlatformElement() => new();
}

/// <summary>
/// A shown page's handler: there is no platform view to draw, and a navigation page's new stack is shown
/// at once.
/// </summary>
sealed class PageHandler() : ViewHandler<IView, object>(new PropertyMapper<IView, PageHandler>(), new CommandMapper<IView, PageHandler>
{
    ["RequestNavigation"] = (_, view, request) => ((IStackNavigation)view).NavigationFinished(((NavigationRequest)request!).NavigationStack),
})
{
    protected override object CreatePlatformView() => new();
}

/// <summary>The app's services, with the phone's own alert dialog, as a platform backend gives it.</summary>
sealed class PlatformServices(IServiceProvider services, Func<Page, AlertArguments, Task<bool>> displayAlert) : IKeyedServiceProvider
{
    public object? GetService(Type serviceType) => services.GetService(serviceType);

    public object? GetKeyedService(Type serviceType, object? serviceKey) =>
        serviceKey as string == "Microsoft.Maui.Controls.DisplayAlert" ? displayAlert : ((IKeyedServiceProvider)services).GetKeyedService(serviceType, serviceKey);

    public object GetRequiredKeyedService(Type serviceType, object? serviceKey) =>
        GetKeyedService(serviceType, serviceKey) ?? throw new InvalidOperationException($"No service for {serviceType} keyed {serviceKey}.");
}

/// <summary>The named font sizes, in Android's values.</summary>
sealed class FontNamedSizes : IFontNamedSizeService
{
    public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
    {
        NamedSize.Micro => 10,
        NamedSize.Small => 14,
        NamedSize.Medium => 17,
        NamedSize.Large => 22,
        NamedSize.Body => 16,
        NamedSize.Header => 96,
        NamedSize.Title => 24,
        NamedSize.Subtitle => 16,
        NamedSize.Caption => 12,
        _ => 14,
    };
}
