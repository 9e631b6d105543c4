/*
 * Lists game nights with their applications and opens a modal for one night. The constructor and
 * the refresh button both start getGamenights, which fetches the nights, loads each night's
 * applications, then binds the list and stops the refresh indicator.
 */
using ObdeTra.Lib;
using ObdeTra.Model;

namespace ObdeTra;

public partial class ApplicationsPage : ContentPage
{
    private List<Gamenight> gamenights { get; set; }
    public ApplicationsPage()
	{
        // XAML bindings resolve against this page.
        this.BindingContext = this;
		InitializeComponent();
        // The load is not awaited and finishes after the constructor returns; getGamenights ends the
        // refresh once the data arrives.
        GameNightList.BeginRefresh();
        getGamenights();
    }

    public async void getGamenights()
    {
        NorvaTiaApiClient client = new NorvaTiaApiClient();
        List<Gamenight> gamenights = await client.getGameNights();
        // Applications load one night at a time, and the list is bound only after all of them
        // finish.
        foreach (var gamenight in gamenights)
        {
            await gamenight.getApplications();
        }
        this.gamenights = gamenights;
        GameNightList.ItemsSource = this.gamenights;
        GameNightList.EndRefresh();
    }

    private void RefreshButton_Clicked(object sender, EventArgs e)
    {
        GameNightList.BeginRefresh();
        getGamenights();
    }

    private async void OpenEventButton_Clicked(object sender, EventArgs e)
    {
        // The button's BindingContext is the Gamenight of the row that was tapped.
        var gamenight = (Gamenight)((Button)sender).BindingContext;
        var modal = new NavigationPage(new ApplicationsPerEventPage(gamenight));
        await Shell.Current.Navigation.PushModalAsync(modal);
    }
}
