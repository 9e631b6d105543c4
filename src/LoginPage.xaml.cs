/*
 * Collects username and password from the text fields, authenticates through NorvaTiaApiClient,
 * and on a valid login replaces the main page with AppShell and navigates to JaarkaartPage. The
 * same check runs whenever the page appears, so an existing valid session skips the form.
 */
using ObdeTra.Lib;
using ObdeTra.Model;

namespace ObdeTra;

public partial class LoginPage : ContentPage
{
    private NorvaTiaApiClient apiclient;
    protected override async void OnAppearing()
    {
        base.OnAppearing();

        if (await apiclient.validateLoginStatus())
        {
            Application.Current.MainPage = new AppShell();
            Shell.Current.GoToAsync("//JaarkaartPage");
        }
    }

    /// <summary>
    /// Kept in sync by the TextChanged handlers and read by Login.
    /// </summary>
    string usernameFieldVal = "";
    string passwordFieldVal = "";

    public LoginPage()
    {
        InitializeComponent();
        apiclient = new NorvaTiaApiClient();
    }

    private async void Login(object sender, EventArgs e)
    {
        // Disabled during the attempt to block repeated submissions; only a failed attempt
        // re-enables it, with the failure text.
        LoginButton.IsEnabled = false;
        LoginButton.Text = "Bezig...";
        await apiclient.AuthenticateApi(usernameFieldVal, passwordFieldVal);

        if (await apiclient.validateLoginStatus())
        {
            Application.Current.MainPage = new AppShell();
            Shell.Current.GoToAsync("//JaarkaartPage");
        }
        else
        {
            LoginButton.IsEnabled = true;
            LoginButton.Text = "Login mislukt. Probeer opnieuw.";
        }
    }


    private void UsernameField_TextChanged(object sender, TextChangedEventArgs e)
    {
        usernameFieldVal = e.NewTextValue;
    }

    private void PasswordField_TextChanged(object sender, TextChangedEventArgs e)
    {
        passwordFieldVal = e.NewTextValue;
    }

    private void UsernameField_Completed(object sender, EventArgs e)
    {
        PasswordField.Focus();
    }
}
