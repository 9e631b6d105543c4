/*
 * Shows a multiple-access pass loaded from the API, lists its stamps, can render the pass code as
 * a QR image, and lets an admin add a stamp. Both constructors end in refreshAccessPass, which
 * sets the stamp button's visibility from the logged-in user and then calls refreshStamps to fill
 * StampList and PassCodeHolder. StampButton_Clicked posts a stamp and then reruns that same
 * refresh so the list matches the server. If loading fails, an alert is shown and the modal page
 * is popped.
 */
using BarcodeScanner.Mobile.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Media;
using Microsoft.Maui.Devices;
using QRCoder;
using ObdeTra.Lib;

namespace ObdeTra;

public partial class StrippenkaartPage : ContentPage
{
    public NorvaTiaApiClient apiclient;
    public string code = "";
    public UserProfile userProfile;
    public MultipleAccessPass multipleAccessPass;
    public List<MultipleAccessPassStamp> stamps;
    public string guildName;
    public bool showQr;
    public bool showStampButton;

    /// <summary>
    /// This constructor leaves showStampButton false, so the stamp button stays hidden whatever the
    /// user's role.
    /// </summary>
    public StrippenkaartPage(int userId, bool showQr = true)
    {
        showStampButton = false;
        apiclient = new NorvaTiaApiClient();
        InitializeComponent();
        this.showQr = showQr;
        refreshAccessPass();
    }

    /// <summary>
    /// The code given here is what refreshStamps and StampButton_Clicked send to the API.
    /// </summary>
    public StrippenkaartPage(string code, bool showQr = false)
    {
        showStampButton = true;
        apiclient = new NorvaTiaApiClient();
        InitializeComponent();
        this.code = code;
        this.showQr = showQr;
        refreshAccessPass();
    }


    protected override async void OnAppearing()
    {
        base.OnAppearing();

    }

    protected void BackButton_Clicked(object sender, EventArgs e)
    {
        Shell.Current.Navigation.PopModalAsync();
    }
    async void RefreshButton_Clicked(System.Object sender, System.EventArgs e)
    {
        refreshAccessPass();
    }

    private async void refreshAccessPass()
    {
        try
        {
            UserProfile loggedInUser = await apiclient.getLoggedinUser();
            // The button is visible only when the user is an admin and the page was opened through
            // the code constructor.
            StampButton.IsVisible = loggedInUser.isAdmin && showStampButton;
        }
        catch (Exception e)
        {
            // Without the logged-in user the stamp button is hidden; the stamps still load.
            StampButton.IsVisible = false;
        }
        await refreshStamps();

    }

    private async Task<bool> refreshStamps()
    {
        NorvaTiaApiClient api = new NorvaTiaApiClient();
        // The list stays hidden while loading and becomes visible again only after the pass has
        // been fetched.
        StampList.IsVisible = false;
        try
        {
            multipleAccessPass = await api.getMultipleAccessPass(code);
            this.stamps = multipleAccessPass.stamps;
            StampList.IsVisible = true;
            StampList.ItemsSource = this.stamps;

            PassCodeHolder.Text = multipleAccessPass.code;

            StampList.IsVisible = true;
            if (showQr)
            {
                refreshQR();
                QrCodeImage.IsVisible = showQr;
            }
        }
        catch (Exception e)
        {
            await DisplayAlert("Oeps", "Strippenkaart kon niet worden opgehaald. Als het blijft mislukken probeer het dan op de site", "OK");
            Shell.Current.Navigation.PopModalAsync();
        }
        return true;
    }

    private void refreshQR()
    {
        QRCodeGenerator qrGenerator = new QRCodeGenerator();
        // The QR encodes the code the server returned and uses error-correction level L, the
        // lowest.
        QRCodeData qrCodeData = qrGenerator.CreateQrCode(multipleAccessPass.code, QRCodeGenerator.ECCLevel.L);
        PngByteQRCode qrCode = new PngByteQRCode(qrCodeData);
        // The argument is the pixel size of each QR module.
        byte[] qrCodeBytes = qrCode.GetGraphic(20);
        // The factory builds a new MemoryStream over the same bytes each time the image source is
        // read.
        QrCodeImage.Source = ImageSource.FromStream(() => new MemoryStream(qrCodeBytes));
        if (QrCodeImage.Source == null)
        {
            refreshQR();
        }
    }

    private async void StampButton_Clicked(object sender, EventArgs e)
    {
        if (await apiclient.postAddStamp(code))
        {
            await DisplayAlert("Mooi zo!", "Afstempelen gelukt!", "OK");

        }
        else
        {
            await DisplayAlert("probeer opnieuw", "Afstempelen niet gelukt. Als het blijft mislukken probeer het dan op de site", "OK");
        }
        // The page reloads after both success and failure, so the stamp list always reflects the
        // server's state.
        refreshAccessPass();

    }

}
