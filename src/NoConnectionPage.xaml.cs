/*
 * Offline page whose retry button shows the login page when internet access is available and
 * otherwise replaces itself with a new copy.
 */
namespace ObdeTra;

public partial class NoConnectionPage : ContentPage
{
	public NoConnectionPage()
	{
		InitializeComponent();
	}

    private void RetryButton_Clicked(object sender, EventArgs e)
    {
        if (Connectivity.Current.NetworkAccess == NetworkAccess.Internet)
        {
            Application.Current.MainPage = new LoginPage();
        }
		else
		{
            Application.Current.MainPage = new NoConnectionPage();
        }

    }
}
