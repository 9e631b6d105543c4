/*
 * Loads game nights from the API client into gameNightList, lets each entry's detail panel be
 * toggled, and applies for a game night before reloading. Handlers start the list's refresh
 * indicator, and getGamenights ends it once the fetch returns.
 */
using BarcodeScanner.Mobile;
using ObdeTra.Model;

namespace ObdeTra;

public partial class EventsPage : ContentPage
{
    public List<Gamenight>? gamenights { get; set; }

    public EventsPage()
    {
        // The page is its own binding source, so XAML bindings can reach its properties.
        this.BindingContext = this;
        InitializeComponent();
        gameNightList.BeginRefresh();
        getGamenights();
        gameNightList.EndRefresh();
    }

    /// <summary>
    /// Callers can't await this method; it replaces ItemsSource and then stops the refresh
    /// indicator.
    /// </summary>
    public async void getGamenights()
    {
        Lib.NorvaTiaApiClient norvatiaClient = new Lib.NorvaTiaApiClient();
        gamenights = await norvatiaClient.getGameNights();
        gameNightList.ItemsSource = gamenights;
        gameNightList.EndRefresh();
    }
    void ExpandEvent(object sender, EventArgs e)
    {
        var gameNight = (Gamenight)((Button)sender).BindingContext;
        // Climbs two parents from the button and takes that StackLayout's last child as the
        // details panel, so this relies on the XAML nesting and child order.
        var eventDetailsView = (StackLayout)((StackLayout)((Button)sender).Parent.Parent).Children.Last();
        var visible = eventDetailsView.IsVisible;

        if (!visible)
        {
            ((Button)sender).Text = "-";
        }
        else
        {
            ((Button)sender).Text = "+";
        }
        eventDetailsView.IsVisible = !visible;
    }

    async void ApplyForEvent(object sender, EventArgs e)
    {
        Gamenight gameNight = (Gamenight)((Button)sender).BindingContext;
        Lib.NorvaTiaApiClient norvatiaClient = new Lib.NorvaTiaApiClient();
        bool success = await norvatiaClient.applyForGamenight(gameNight.id);
        if (!success)
        {
            await DisplayAlert("Oeps!", "Er ging iets mis. Probeer het opnieuw. Als dit blijft voorkomen probeer het dan via de website.", "Ok");
        }
        // Reloads whether or not the apply succeeded, which ends the refresh begun in
        // ApplyButton_Clicked.
        getGamenights();
    }
    void RefreshButton_Clicked(System.Object sender, System.EventArgs e)
    {
        gameNightList.BeginRefresh();
        getGamenights();
    }
    void ApplyButton_Clicked(System.Object sender, System.EventArgs e)
    {
        gameNightList.BeginRefresh();
        ApplyForEvent(sender, e);
    }
}
