/*
 * Runs each job of the app end to end: a phone started from a text command interface drives it,
 * against a server started in-process on loopback for each test. The constructor starts the server
 * and stores its bound address in an environment variable before any phone starts. The tests share
 * three pieces of state: a preferences file that carries the login between phones, a counter of
 * saved notification settings, and the server field, which RestartServer swaps for a new instance.
 * Deleting the preferences file between logins makes the next phone open the login form again.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.Maui;
using Microsoft.Maui.Storage;
using Xunit;

// The app's statics (Application.Current, Preferences, the UI thread) allow one phone at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ObdeTra.Tests;

/// <summary>
/// Each job of the app, run as a person would: the phone stand-in starts the app through MainApplication
/// and MainActivity, against a fresh server stand-in on loopback.
/// </summary>
public sealed class JobTests : IDisposable
{
    const string Admin = "anna@norvatia.example judge2026";
    const string Member = "bram@norvatia.example mana2026";
    /// <summary>
    /// The file name is unique for each instance, so each test starts with no saved login, and
    /// Dispose removes the file.
    /// </summary>
    readonly string preferences = Path.Combine(Path.GetTempPath(), $"obdetra-{Guid.NewGuid():N}.json");
    WebApplication server;
    /// <summary>
    /// Port 0 lets the system choose a free port. After the first start, this field holds the real
    /// address, so later restarts bind the same port.
    /// </summary>
    string url = "http://127.0.0.1:0";
    /// <summary>
    /// This counter is changed with Interlocked because requests run on server threads while the
    /// test reads it.
    /// </summary>
    int notificationSaves;

    public JobTests() => server = StartServer();

    public void Dispose()
    {
        // The server stops before the file is deleted. File.Delete does not throw when a test has
        // already removed the file.
        server.StopAsync().GetAwaiter().GetResult();
        File.Delete(preferences);
    }

    /// <summary>A restart keeps the address and forgets every token.</summary>
    WebApplication StartServer()
    {
        var started = NorvaTiaServer.Server.Create(["--urls", url]);
        // This middleware only counts notification saves and always passes the request on, so the
        // server's responses stay unchanged.
        started.Use((context, next) =>
        {
            if (context.Request.Method == "POST" && context.Request.Path == "/api/notifications")
            {
                Interlocked.Increment(ref notificationSaves);
            }
            return next(context);
        });
        started.StartAsync().GetAwaiter().GetResult();
        url = started.Urls.Single();
        // A trailing slash is appended so the value ends with "/".
        Environment.SetEnvironmentVariable("NORVATIA_API_URL", url + "/");
        return started;
    }

    /// <summary>
    /// Every phone in a test uses the same preferences file, so a later Start sees what an earlier
    /// one stored.
    /// </summary>
    Phone.Phone Start(bool online = true) => Phone.Phone.Start(preferences, online);

    Phone.Phone LogIn(string account)
    {
        var phone = Start();
        // The account string is "email password", split on its single space. For example, Member
        // gives the address and "mana2026".
        var (email, password) = (account.Split(' ')[0], account.Split(' ')[1]);
        phone.Do("type UsernameField " + email);
        phone.Do("type PasswordField " + password);
        // The first tab shown in angle brackets means the login reached the shell.
        Assert.Contains("<NorvaTia ID>", phone.Do("tap Login"));
        return phone;
    }

    [Fact]
    public void Offline_start_shows_the_no_connection_page_and_retry_follows_the_network()
    {
        var phone = Start(online: false);
        Assert.Contains("== NoConnectionPage", phone.Screen());
        // While the network is off, retry stays on the no-connection page and shows the error
        // text. Only after "network on" does retry move on.
        Assert.Contains("Oeps!", phone.Do("tap Probeer opnieuw"));
        phone.Do("network on");
        Assert.Contains("== LoginPage", phone.Do("tap Probeer opnieuw"));
    }

    [Fact]
    public void Login_fails_on_empty_or_wrong_fields()
    {
        var phone = Start();
        Assert.Contains("[Login mislukt. Probeer opnieuw.]", phone.Do("tap Login"));
        phone.Do("type UsernameField bram@norvatia.example");
        phone.Do("type PasswordField fout");
        // Pressing enter in the password field submits the form just as the Login button does.
        var screen = phone.Do("enter PasswordField");
        Assert.Contains("== LoginPage", screen);
        Assert.Contains("[Login mislukt. Probeer opnieuw.]", screen);
    }

    [Fact]
    public void Login_opens_the_shell_and_a_kept_token_skips_the_form()
    {
        LogIn(Member);
        // A second phone reading the same file skips the form and opens on the year card.
        Assert.Contains("== JaarkaartPage", Start().Screen());
    }

    [Fact]
    public void Shell_shows_the_admin_tabs_only_to_admins_and_keeps_the_push_token()
    {
        Assert.Contains("tabs: <NorvaTia ID> | Planning | Instellingen\n", LogIn(Member).Screen());
        // Preferences.Default reads the same static store the phone set up, so this checks the
        // push token the shell saved.
        Assert.NotEqual("", Preferences.Default.Get("fcm_token", ""));
        // The next Start builds its preferences from a missing file, so the admin login begins
        // with an empty store.
        File.Delete(preferences);
        Assert.Contains("tabs: <NorvaTia ID> | Planning | Rooster | Aanmeldingen | Instellingen", LogIn(Admin).Screen());
    }

    [Fact]
    public void Year_card_shows_name_guild_and_the_buttons_for_the_user()
    {
        var member = LogIn(Member).Screen();
        Assert.Contains("Bram Jansen\nU+E911\nIzzet\n[Strippenkaart]\n[Herlaad]", member);
        Assert.DoesNotContain("[Strippenkaart scanner]", member);
        File.Delete(preferences);
        var phone = LogIn(Admin);
        Assert.Contains("Anna de Vries\nU+E623\nPlaneswalker\n[Strippenkaart scanner]\n[Herlaad]", phone.Do("tap Herlaad"));
        // When the user can't be fetched, the page keeps what it shows.
        RestartServer();
        Assert.Contains("Anna de Vries", phone.Do("tap Herlaad"));
    }

    [Fact]
    public void Own_punch_card_shows_code_qr_and_stamps()
    {
        var phone = LogIn(Member);
        var card = phone.Do("tap Strippenkaart");
        Assert.Contains("== StrippenkaartPage\nimage: picture\nNV-0042\n1.", card);
        Assert.Contains("2.\n   U+E601\n   Afgestempeld op 17-10-2026 door Anna de Vries\n3.\n   U+E602\n4.", card);
        Assert.DoesNotContain("[Afstempelen]", card);
        Assert.Contains("== JaarkaartPage", phone.Do("tap Terug"));
        // When the user can't be fetched, the card says so instead of crashing.
        RestartServer();
        Assert.Contains("alert: Oeps: Strippenkaart kon niet worden opgehaald.", phone.Do("tap Strippenkaart"));
    }

    [Fact]
    public void Scanner_opens_the_scanned_card_and_stamps_it()
    {
        var phone = LogIn(Admin);
        phone.Do("tap Strippenkaart scanner");
        Assert.Contains("== StrippenkaartPage\nNV-0042\n[Afstempelen]", phone.Do("scan NV-0042"));
        var stamped = phone.Do("tap Afstempelen");
        Assert.Contains("alert: Mooi zo!: Afstempelen gelukt! [OK]", stamped);
        // Stamping records the current date, so the expected text is built with today's date in
        // dd-MM-yyyy form.
        Assert.Contains($"3.\n   U+E602\n   Afgestempeld op {DateTime.Now:dd-MM-yyyy} door Anna de Vries\n4.", stamped);
    }

    [Fact]
    public void Scanner_says_when_stamping_is_refused_and_when_the_code_is_unknown()
    {
        var phone = LogIn(Admin);
        phone.Do("tap Strippenkaart scanner");
        phone.Do("scan NV-0007");
        // The server refuses to stamp this card, and the page reports the refusal as an alert.
        Assert.Contains("alert: probeer opnieuw: Afstempelen niet gelukt.", phone.Do("tap Afstempelen"));
        phone.Do("tap Terug");
        phone.Do("tap Strippenkaart scanner");
        var unknown = phone.Do("scan NV-9999");
        Assert.Contains("alert: Oeps: Strippenkaart kon niet worden opgehaald.", unknown);
        // An unknown code shows an alert and returns to the year card instead of opening a card
        // page.
        Assert.Contains("== JaarkaartPage", unknown);
    }

    [Fact]
    public void Planning_signs_up_or_says_why_not()
    {
        var phone = LogIn(Member);
        phone.Do("tab Planning");
        phone.Do("tap + 2");
        var details = phone.Do("tap + 3");
        Assert.Contains("Aangemeld, wacht op bevestiging\n   [-]\n   Je bent al aangemeld voor deze avond.\n3.", details);
        Assert.Contains("Aanmelden gesloten\n   [-]\n   De aanmelding voor deze avond is gesloten.", details);
        phone.Do("tap + 1");
        Assert.Contains("1.\n   image: draft.png\n   Draft avond, vrijdag 18 december\n   Aangemeld, wacht op bevestiging", phone.Do("tap Aanmelden 1"));
    }

    [Fact]
    public void Planning_tells_when_the_server_refuses_a_sign_up()
    {
        var phone = LogIn(Member);
        phone.Do("tab Planning");
        phone.Do("tap + 1");
        // Another device of the same user signs up first.
        Assert.True(new ObdeTra.Lib.NorvaTiaApiClient().applyForGamenight(1).GetAwaiter().GetResult());
        Assert.Contains("alert: Oeps!: Er ging iets mis.", phone.Do("tap Aanmelden 1"));
    }

    [Fact]
    public void Rooster_shows_each_night_with_its_judges()
    {
        var rooster = LogIn(Admin).Do("tab Rooster");
        Assert.Contains("1.\n   Rooster voor\n   image: draft.png\n   Draft avond, vrijdag 18 december\n   1.\n      [x]\n      Anna de Vries\n   2.\n      [ ]\n      Femke de Boer", rooster);
        Assert.Contains("3.\n   Rooster voor", rooster);
    }

    [Fact]
    public void Aanmeldingen_accepts_and_rejects_sign_ups()
    {
        var phone = LogIn(Admin);
        Assert.Contains("Draft avond, vrijdag 18 december\n   Nieuwe aanmeldingen: 1", phone.Do("tab Aanmeldingen"));
        Assert.Contains("1.\n   Cas Bakker\n   cas@norvatia.example\n   [U+E93D]\n   [U+E939]\n2.\n   Daan Smit", phone.Do("tap U+E923 1"));
        // After an accept, that row's accept button is disabled. After a reject, that row's reject
        // button is disabled.
        Assert.Contains("Cas Bakker\n   cas@norvatia.example\n   [U+E93D] (disabled)\n   [U+E939]\n", phone.Do("tap U+E93D 1"));
        Assert.Contains("Daan Smit\n   daan@norvatia.example\n   [U+E93D]\n   [U+E939] (disabled)\n", phone.Do("tap U+E939 2"));
        Assert.Contains("== ApplicationsPage", phone.Do("back"));
        phone.Do("tap Vernieuwen");
        // After refreshing, the remaining entry still shows its rejection, so the decisions were
        // kept by the server.
        Assert.Contains("Daan Smit\n   daan@norvatia.example\n   [U+E93D]\n   [U+E939] (disabled)\n", phone.Do("tap U+E923 1"));
        Assert.Contains("== ApplicationsPage", phone.Do("tap Terug"));
    }

    [Fact]
    public void Instellingen_loads_and_saves_the_switches_and_logs_out()
    {
        var phone = LogIn(Member);
        var settings = phone.Do("tab Instellingen");
        Assert.Contains("[x] Ontvang notificaties\nOntvang notificaties\nOntvang notificaties voor de volgende formats\n[ ] Freeplay", settings);
        Assert.Contains("[x] Draft", settings);
        // Loading the switches saves nothing back.
        Assert.Equal(0, notificationSaves);
        phone.Do("check Modern");
        // A new phone must read the changed switch back.
        phone = Start();
        Assert.Contains("[x] Modern", phone.Do("tab Instellingen"));
        // Turning off the main switch hides the list of formats.
        Assert.DoesNotContain("Freeplay", phone.Do("check Ontvang notificaties"));
        phone = Start();
        Assert.Contains("[ ] Ontvang notificaties\nOntvang notificaties\n[Uitloggen]", phone.Do("tab Instellingen"));
        Assert.Contains("== LoginPage", phone.Do("tap Uitloggen"));
        Assert.Contains("== LoginPage", Start().Screen());
    }

    [Fact]
    public void A_token_the_server_forgot_opens_the_login_page_on_the_year_card_and_the_settings()
    {
        var phone = LogIn(Member);
        phone.Do("tab Planning");
        RestartServer();
        // After the restart the server has forgotten the token, so opening the year card tab falls
        // back to the login page.
        Assert.Contains("== LoginPage", phone.Do("tab NorvaTia ID"));
        phone.Do("type UsernameField bram@norvatia.example");
        phone.Do("type PasswordField mana2026");
        Assert.Contains("<NorvaTia ID>", phone.Do("tap Login"));
        RestartServer();
        Assert.Contains("== LoginPage", phone.Do("tab Instellingen"));
    }

    [Fact]
    public void Android_start_builds_the_app_through_MauiProgram()
    {
        Start();
        // Start sets this static, which makes the Android start path's application and its built
        // services visible to the test.
        var services = IPlatformApplication.Current!.Services;
        Assert.IsType<MainApplication>(IPlatformApplication.Current);
        Assert.True(Sentry.SentrySdk.IsEnabled);
        Assert.NotNull(services.GetService(typeof(Plugin.Firebase.Auth.IFirebaseAuth)));
        Assert.Equal(typeof(BarcodeScanner.Mobile.Maui.CameraViewHandler),
            ((IMauiHandlersFactory)services.GetService(typeof(IMauiHandlersFactory))!).GetHandlerType(typeof(BarcodeScanner.Mobile.CameraView)));
    }

    void RestartServer()
    {
        // The old server must stop first to free the port that StartServer binds again through the
        // url field.
        server.StopAsync().GetAwaiter().GetResult();
        server = StartServer();
    }
}
