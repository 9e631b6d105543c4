/*
 * Shows the user's notification settings as checkboxes and saves changes to them through the API
 * client. Each time the page appears it checks the login, sends the user to the login page if that
 * fails, and otherwise fetches formats and notification settings. Changing any checkbox sends the
 * master flag and all nine per-format flags back together, then shows or hides the format group.
 * The loading flag, shared by the loader and the change handler, keeps values set by code from
 * being saved. Logging out overwrites the stored token and replaces the main page.
 */
using System;
using Microsoft.Maui.Controls;
using ObdeTra.Lib;
using Microsoft.Maui.Storage;

using System.Collections.Generic;
namespace ObdeTra;

public partial class SettingsPage : ContentPage
{
    /// <summary>
    /// Created once in the constructor and used by every server call on this page.
    /// </summary>
    NorvaTiaApiClient apiclient;
    UserProfile userProfile;
    Dictionary<string, bool> notificationSettings;
    bool loading;

    /// <summary>
    /// Refetched on each appearance of the page.
    /// </summary>
    Dictionary<string, string> formats;

    // Property for dynamically toggling visibility
    public bool ShowFormatSettings { get; set; }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        //Check Login
        var validLogin = await apiclient.validateLoginStatus();
        // When login fails the login page opens and the settings are not loaded.
        if (!validLogin) 
        { 
            Application.Current.MainPage = new LoginPage();
            return;
        }
        formats = await apiclient.getFormats();
        // This call is not awaited, so OnAppearing returns before the checkboxes are filled.
        parseNotificationSettings();
    }


    private async void parseNotificationSettings()
    {
        notificationSettings = await apiclient.getNotificationSettings();
        // Setting IsChecked here raises CheckedChanged; loading keeps the handler from saving the
        // boxes back to the server before they are all loaded.
        loading = true;
        // Every key read here must be present in the server's dictionary, or the indexer throws.
        SettingsNotification.IsChecked = notificationSettings["enabled"];
        ShowFormatSettings = SettingsNotification.IsChecked;

        // With notifications off, the per-format boxes keep whatever state they had and stay
        // hidden.
        if (ShowFormatSettings)
        {
            SettingsNotificationFreeplay.IsChecked = notificationSettings["subscribed_for_FREEPLAY"];
            SettingsNotificationSealed.IsChecked = notificationSettings["subscribed_for_SEALED"];
            SettingsNotificationDraft.IsChecked = notificationSettings["subscribed_for_DRAFT"];
            SettingsNotificationTHG.IsChecked = notificationSettings["subscribed_for_2HG"];
            SettingsNotificationEdh.IsChecked = notificationSettings["subscribed_for_EDH"];
            SettingsNotificationPlanechase.IsChecked = notificationSettings["subscribed_for_PLANECHASE"];
            SettingsNotificationPackwars.IsChecked = notificationSettings["subscribed_for_PACKWARS"];
            SettingsNotificationModern.IsChecked = notificationSettings["subscribed_for_MODERN"];
            SettingsNotificationArchenemy.IsChecked = notificationSettings["subscribed_for_ARCHENEMY"];
        }
        loading = false;
        // Set directly because ShowFormatSettings is a plain auto-property that raises no change
        // notification for bindings.
        FormatSettingsHolder.IsVisible = ShowFormatSettings;
    }


    public SettingsPage()
	{
		InitializeComponent();
        apiclient = new NorvaTiaApiClient();
        BindingContext = this;
    }

    private async void SettingsItem_NotificationCheckedChanged(object sender, CheckedChangedEventArgs e)
    {
        if (loading)
        {
            return;
        }
        // Always sends all nine flags, not just the one that changed.
        Dictionary<string, object> settings = new Dictionary<string, object>
        {
            {"subscribed_for_FREEPLAY", SettingsNotificationFreeplay.IsChecked },
            {"subscribed_for_SEALED", SettingsNotificationSealed.IsChecked },
            {"subscribed_for_DRAFT", SettingsNotificationDraft.IsChecked },
            {"subscribed_for_2HG", SettingsNotificationTHG.IsChecked },
            {"subscribed_for_EDH", SettingsNotificationEdh.IsChecked },
            {"subscribed_for_PLANECHASE", SettingsNotificationPlanechase.IsChecked },
            {"subscribed_for_PACKWARS", SettingsNotificationPackwars.IsChecked },
            {"subscribed_for_MODERN", SettingsNotificationModern.IsChecked },
            {"subscribed_for_ARCHENEMY", SettingsNotificationArchenemy.IsChecked },
        };

        await apiclient.setNotificationSettings(SettingsNotification.IsChecked, settings);

        // Visibility is updated only after the save call has returned.
        ShowFormatSettings = SettingsNotification.IsChecked;
        FormatSettingsHolder.IsVisible = ShowFormatSettings;
    }

    private void LogoutButton_Clicked(object sender, EventArgs e)
    {
        // Overwrites the stored token before the page switch.
        Preferences.Default.Set("api_token", "");
        Application.Current.MainPage = new LoginPage();

    }
}
