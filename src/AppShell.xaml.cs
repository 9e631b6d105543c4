/*
 * Builds the app's navigation shell: it registers page routes, shows two admin-only buttons based
 * on a stored admin flag, then starts a background step that fetches the logged-in user and saves
 * a push-messaging token.
 */
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific;
using Microsoft.Maui.Graphics;
using Plugin.Firebase.CloudMessaging;
using Plugin.Firebase.Core;

namespace ObdeTra
{
    public partial class AppShell : Shell
    {
        private Lib.NorvaTiaApiClient apiClient;
        public bool isAdmin;

        public AppShell()
        {
            BindingContext = this;
            Routing.RegisterRoute(nameof(JaarkaartPage), typeof(JaarkaartPage));
            Routing.RegisterRoute(nameof(SettingsPage), typeof(SettingsPage));
            Routing.RegisterRoute(nameof(JudgeSchedulePage), typeof(JudgeSchedulePage));
            Routing.RegisterRoute(nameof(EventsPage), typeof(EventsPage));
            Routing.RegisterRoute(nameof(ApplicationsPage), typeof(ApplicationsPage));
            Routing.RegisterRoute(nameof(ApplicationsPerEventPage), typeof(ApplicationsPerEventPage));
            apiClient = new Lib.NorvaTiaApiClient();
            // The flag is stored as a string, so only "1" makes the user an admin; a missing key
            // falls back to "0".
            var is_admin = Preferences.Default.Get<string>("is_admin", "0");
            isAdmin = is_admin == "1";
            InitializeComponent();

            // Named buttons exist only after InitializeComponent, and their visibility comes from
            // the stored flag, not the server.
            AanmeldingenViewButton.IsVisible = isAdmin;
            RoosterViewButton.IsVisible = isAdmin;
            startFireBase();
        }

        /// <summary>
        /// Runs as async void, so the constructor does not wait for it; the later isAdmin update
        /// leaves button visibility unchanged.
        /// </summary>
        public async void startFireBase()
        {
            var userProfile = await apiClient.getLoggedinUser();
            isAdmin = userProfile.isAdmin;
            await CrossFirebaseCloudMessaging.Current.CheckIfValidAsync();
            var token = await CrossFirebaseCloudMessaging.Current.GetTokenAsync();
            Preferences.Default.Set<string>("fcm_token", token);
        }
    }
}
