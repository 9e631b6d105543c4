// Stand-in for Plugin.Firebase: Firebase's servers can't be had, so cloud messaging gives this install a
// device token of its own and no message ever arrives; auth is a sign-in service and does nothing.
using Android.Content;
using Microsoft.Maui.Storage;

namespace Plugin.Firebase.CloudMessaging
{
    public interface IFirebaseCloudMessaging
    {
        Task CheckIfValidAsync();

        Task<string> GetTokenAsync();
    }

    public static class CrossFirebaseCloudMessaging
    {
        public static IFirebaseCloudMessaging Current { get; } = new FirebaseCloudMessagingImplementation();
    }

    public class FirebaseCloudMessagingImplementation : IFirebaseCloudMessaging
    {
        /// <summary>The notification channel that messages are posted to.</summary>
        public static string? ChannelId { get; set; }

        /// <summary>A tapped notification comes in as an intent; none is ever posted here, so none is handled.</summary>
        public static void OnNewIntent(Intent? intent)
        {
        }

        /// <summary>On a phone this checks for Google Play services; this stand-in always has them.</summary>
        public Task CheckIfValidAsync() => Task.CompletedTask;

        /// <summary>The token is made once and kept in the install's own preferences, as Firebase does.</summary>
        public Task<string> GetTokenAsync()
        {
            var token = Preferences.Default.Get("token", "", "firebase");
            if (token == "")
            {
                token = Guid.NewGuid().ToString("N");
                Preferences.Default.Set("token", token, "firebase");
            }
            return Task.FromResult(token);
        }
    }
}

namespace Plugin.Firebase.Auth
{
    public interface IFirebaseAuth
    {
    }

    public static class CrossFirebaseAuth
    {
        public static IFirebaseAuth Current { get; } = new FirebaseAuthImplementation();
    }

    class FirebaseAuthImplementation : IFirebaseAuth
    {
    }
}

namespace Plugin.Firebase.Shared
{
    public class CrossFirebaseSettings(bool isAuthEnabled = false, bool isCloudMessagingEnabled = false, bool isAnalyticsEnabled = false)
    {
        public bool IsAuthEnabled { get; } = isAuthEnabled;
        public bool IsCloudMessagingEnabled { get; } = isCloudMessagingEnabled;
        public bool IsAnalyticsEnabled { get; } = isAnalyticsEnabled;
    }
}

namespace Plugin.Firebase.Core
{
    /// <summary>Firebase's start-up, which only the Android build calls.</summary>
    public static class CrossFirebase
    {
    }
}
