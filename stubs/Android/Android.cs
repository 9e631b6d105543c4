// Stand-in for the Android types (Mono.Android) that MainActivity, MainApplication and the Resource
// designer use. There is no Android here: these only carry what the app's code hands around.
namespace Android.App
{
    using Android.Content.PM;

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string? Theme { get; set; }
        public bool MainLauncher { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
    }

    public enum NotificationImportance
    {
        None = 0,
        Min = 1,
        Low = 2,
        Default = 3,
        High = 4,
        Max = 5,
    }

    public class NotificationChannel(string id, Java.Lang.ICharSequence name, NotificationImportance importance)
    {
        public string Id { get; } = id;
        public string Name { get; } = name.ToString()!;
        public NotificationImportance Importance { get; } = importance;
    }

    /// <summary>Keeps the channels the app creates, one per id, as Android's notification service does.</summary>
    public class NotificationManager
    {
        readonly Dictionary<string, NotificationChannel> channels = new();

        public void CreateNotificationChannel(NotificationChannel channel) => channels[channel.Id] = channel;
    }
}

namespace Android.Content
{
    public class Intent(string? action = null)
    {
        public const string ActionMain = "android.intent.action.MAIN";

        public string? Action { get; } = action;
    }

    public abstract class Context
    {
        public const string NotificationService = "notification";

        readonly Android.App.NotificationManager notificationManager = new();

        /// <summary>The package is named after the app's assembly.</summary>
        public string PackageName => GetType().Assembly.GetName().Name!.ToLowerInvariant();

        public object? GetSystemService(string name) => name == NotificationService ? notificationManager : null;
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenLayout = 0x100,
        UiMode = 0x200,
        ScreenSize = 0x400,
        SmallestScreenSize = 0x800,
        Density = 0x1000,
    }
}

namespace Android.OS
{
    public class Bundle
    {
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2,
    }

    public static class ResourceIdManager
    {
        /// <summary>On Android this fixes up the ids of library resources; there are none here.</summary>
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Java.Lang
{
    public interface ICharSequence
    {
    }

    public class String(string value) : ICharSequence
    {
        public override string ToString() => value;
    }
}
