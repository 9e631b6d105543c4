/*
 * Launcher activity that passes every incoming intent, at launch and while running, to the
 * Firebase Cloud Messaging plugin. On Android 8 and later it also registers a notification channel
 * and then gives that channel's id to the plugin.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Plugin.Firebase.CloudMessaging;

namespace ObdeTra
{
    [Activity(
        Theme = "@style/Maui.SplashTheme",
        MainLauncher = true,
        ConfigurationChanges =
            ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode |
            ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density
    )]
    public class MainActivity : MauiAppCompatActivity
    {
        protected override void OnCreate(Bundle? savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The launch intent is passed on here too, so a notification tap that started the app
            // still reaches the plugin.
            HandleIntent(Intent);

            CreateNotificationChannelIfNeeded();
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);

            // Intents delivered to an activity that is already running arrive here instead of
            // through OnCreate.
            HandleIntent(intent);
        }

        private static void HandleIntent(Intent intent) => FirebaseCloudMessagingImplementation.OnNewIntent(intent);

        private void CreateNotificationChannelIfNeeded()
        {
            // Notification channels exist only from API level 26, so older versions skip channel
            // creation.
            if (OperatingSystem.IsAndroidVersionAtLeast(26))
            {
                CreateNotificationChannel();
            }
        }

        private void CreateNotificationChannel()
        {
            // For a package name of a.b, the channel id becomes a.b.beta.
            var channelId = $"{PackageName}.beta";
            var notificationManager = (NotificationManager?)GetSystemService(Context.NotificationService);
            var channelNameJava = new Java.Lang.String("beta");
            var channel = new NotificationChannel(channelId, channelNameJava, NotificationImportance.Default);
            notificationManager.CreateNotificationChannel(channel);

            // The plugin must use the same id as the registered channel, or its notifications
            // would not land in this channel.
            FirebaseCloudMessagingImplementation.ChannelId = channelId;
        }
    }
}
