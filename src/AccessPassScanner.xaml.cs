/*
 * Reads QR codes from the camera and opens a StrippenkaartPage for the scanned text. The
 * constructor asks for permission and limits detection to QR codes before the layout is built.
 * Each detection joins all decoded values into one string and queues navigation on the UI
 * dispatcher.
 */
using BarcodeScanner.Mobile;
using ObdeTra.Lib;

namespace ObdeTra;

public partial class AccessPassScanner : ContentPage
{
    private NorvaTiaApiClient apiclient;

    public AccessPassScanner()
	{
        // Runs before InitializeComponent, so permission and format are set before the camera view
        // exists.
        bootCamera();
        apiclient = new NorvaTiaApiClient();
        InitializeComponent();
    }

    private async void bootCamera()
    {
        Methods.AskForRequiredPermission();
        Methods.SetSupportBarcodeFormat(BarcodeFormats.QRCode);
    }

    private async void CameraView_OnDetected(object sender, OnDetectedEventArg e)
    {
        var data = e.BarcodeResults;

        string result = string.Empty;

        // Joins the values without a separator: "AB" and "CD" give "ABCD". With no results the
        // string stays empty and navigation still runs.
        for (var i = 0; i < data.Count; i++)
        {
            result += data[i].DisplayValue;
        }
        Dispatcher.Dispatch(async () =>
        {
            // Only the first queued detection goes on; it stops scanning, so later ones do not open
            // more punch cards.
            if (!Camera.IsScanning)
            {
                return;
            }
            Camera.IsScanning = false;
            // Closes the top modal before pushing the new one.
            await Shell.Current.Navigation.PopModalAsync();
            var modal = new NavigationPage(new StrippenkaartPage(result));
            await Shell.Current.Navigation.PushModalAsync(modal);
        });
    }
}
