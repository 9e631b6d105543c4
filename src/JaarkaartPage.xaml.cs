/*
 * Shows the logged-in user's profile. Each time the page appears it checks the login status first,
 * and if that fails it swaps in the login page. Otherwise it loads the profile, fills the name and
 * guild labels and sets which buttons are visible. The userProfile field is written by
 * updateProfile and read later by the button handlers that open modal pages.
 */
using System;
using ObdeTra.Lib;
using ObdeTra.Helpers;

namespace ObdeTra
{
    public partial class JaarkaartPage : ContentPage
    {
        private NorvaTiaApiClient apiclient;
        private UserProfile userProfile;

        /// <summary>
        /// Runs as async void, so the login check and the profile load finish after the page is
        /// already on screen.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // When login fails the login page opens and the profile is not loaded.
            if (!await apiclient.validateLoginStatus())
            {
                // Replacing MainPage drops this page, and the return skips the profile load.
                Application.Current.MainPage = new LoginPage();
                return;
            }

            // also auto refresh profile while we're active
            updateProfile();
        }

        public JaarkaartPage()
        {
            InitializeComponent();
            apiclient = new NorvaTiaApiClient();
        }

        /// <summary>
        /// Callers can't await this. A failed fetch returns early, so the previous userProfile and
        /// labels stay as they were.
        /// </summary>
        public async void updateProfile()
        {
            // get user data; when that fails the page keeps what it shows
            try
            {
                userProfile = await getUserData();
            }
            catch (Exception e)
            {
                return;
            }

            // show scanner tools
            if (userProfile.isAdmin)
            {
                ShowScannerButton.IsVisible = true;
            }

            // update profile tab
            ProfileNameHolder.Text = userProfile.name;

            // update mana icons
            string formattedGuildName = char.ToUpper(userProfile.guild[0]) + userProfile.guild.Substring(1);
            // guild must be non-empty. Only the first letter is upper-cased, so "none" becomes
            // "None" and is shown as "Planeswalker".
            if (formattedGuildName == "None")
            {
                formattedGuildName = "Planeswalker";
            }
            ProfileGuildNameHolder.Text = formattedGuildName;
            // The icon is looked up with the display name, so "Planeswalker" is the key for users
            // without a guild.
            ProfileGuildIconHolder.Text = ManaIconFont.getContentForIcon(formattedGuildName); // codepoint lookup

            // Set on every refresh, whereas the scanner button is only ever switched on.
            ShowAccessPassButton.IsVisible = userProfile.hasAccessPass;
        }

        private async Task<UserProfile> getUserData() => await apiclient.getLoggedinUser();

        private void ProfileRefreshButton_Clicked(object sender, EventArgs e)
        {
            // Reloads the profile without repeating the login check.
            updateProfile();
        }

        private async void ShowStrippenkaartButton_Clicked(object sender, EventArgs e)
        {
            // Uses the profile from the last successful load, and its id must parse as an Int32.
            var modalPage = new NavigationPage(new StrippenkaartPage(Int32.Parse(userProfile.id), true));
            await Shell.Current.Navigation.PushModalAsync(modalPage, true);
        }

        private async void ShowScannerButton_Clicked(object sender, EventArgs e)
        {
            var modalPage = new NavigationPage(new AccessPassScanner());
            await Shell.Current.Navigation.PushModalAsync(modalPage, true);
        }
    }
}
