/*
 * Lists the applications for one game night and lets the user accept or reject each one. Loading
 * the page and the refresh handler both fetch fresh data from the game night and bind it to the
 * list, and accepting or rejecting reuses the refresh handler to reload.
 */
using Microsoft.Maui.Controls;
using System.Collections.Generic;
using ObdeTra.Model;

namespace ObdeTra;

public partial class ApplicationsPerEventPage : ContentPage
{
    public Gamenight gameNight;
    public List<GamenightApplication> Applications;
    public string title = "title";
	public ApplicationsPerEventPage(Gamenight gamenight)
	{
        gameNight = gamenight;
        InitializeComponent ();
    }

    protected  override async void OnAppearing()
    {
        base.OnAppearing();
        // Awaited before reading Applications so the list binds to the data this call loads.
        await gameNight.getApplications();
        Applications = gameNight.Applications;
        ApplicationsList.ItemsSource = Applications;
    }

    protected override bool OnBackButtonPressed()
    {
        this.Navigation.PopAsync();
        return base.OnBackButtonPressed();
    }

    protected void BackButton_Clicked(object sender, System.EventArgs e)
    {
        Shell.Current.Navigation.PopModalAsync();
    }

    async void RefreshButton_Clicked(object sender, System.EventArgs e)
    {
        // Brackets the fetch so the list's refresh indicator stays visible while loading.
        ApplicationsList.BeginRefresh();
        await gameNight.getApplications();
        Applications = gameNight.Applications;
        ApplicationsList.ItemsSource = Applications;
        ApplicationsList.EndRefresh();
    }

    async void AcceptApplicationButton_Clicked(object sender, System.EventArgs e)
    {
        Button button = (Button)sender;
        // Each button sits in a list row, so its BindingContext is that row's application.
        GamenightApplication gamenightApplication = (GamenightApplication)button.BindingContext;
        await gamenightApplication.Accept();
        // Reloads after the change so the list shows the updated applications.
        RefreshButton_Clicked(sender, e);
    }

    async void RejectApplicationButton_Clicked(object sender, System.EventArgs e)
    {
        Button button = (Button)sender;
        GamenightApplication gamenightApplication = (GamenightApplication)button.BindingContext;
        await gamenightApplication.Reject();
        RefreshButton_Clicked(sender, e);
    }
}
