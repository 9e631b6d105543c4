/*
 * Picks the start page once at launch: the login page only if network access reports Internet,
 * otherwise the no-connection page.
 */
using ObdeTra.Model;

namespace ObdeTra
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();

            if (Connectivity.Current.NetworkAccess != NetworkAccess.Internet)
            {
                 MainPage = new NoConnectionPage();
            }
            else
            {
                MainPage = new LoginPage();
            }
        }
    }
}
