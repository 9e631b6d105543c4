using Microsoft.Extensions.Logging;
using Microsoft.Maui.LifecycleEvents;
using Plugin.Firebase.Auth;
using Plugin.Firebase.CloudMessaging;
using Plugin.Firebase.Shared;
using BarcodeScanner.Mobile;
#if ANDROID
using Plugin.Firebase.Android;
#endif

namespace ObdeTra
{
    public static class MauiProgram
    {
        public static MauiApp CreateMauiApp()
        {

            var builder = MauiApp.CreateBuilder();
            builder
                .UseMauiApp<App>()
                // Add Sentry service
                .UseSentry(options => {
                    // The DSN is the only required setting.
                    options.Dsn = "https://SENTRY_PUBLIC_KEY@sentry.example/5";
                    // Use debug mode if you want to see what the SDK is doing.
                    // Debug mode writes to the Debug Console window and is only
                    // recommended as a temporary setting when debugging issues.
                    // Don't enable debug mode in production code.
                    options.Debug = true;
                    // Set sample rate (Testing/Release)
                    // The percentage chance a given transaction will be sent to Sentry.
                    options.TracesSampleRate = 0.10;
                })
                .RegisterFirebaseServices()
                .ConfigureFonts(fonts =>
                {
                    fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
                    fonts.AddFont("OpenSans-Semibold.ttf", "OpenSansSemibold");
                    fonts.AddFont("Beleren2016-Bold.ttf", "Beleren2016");
                    fonts.AddFont("keyrune.ttf", "Keyrune");
                    fonts.AddFont("mana.ttf", "ManaFont");


                });

            builder.ConfigureMauiHandlers(handlers =>
            {
                handlers.AddBarcodeScannerHandler();
            });
            return builder.Build();
        }

        public static CrossFirebaseSettings CreateCrossFirebaseSettings() => new CrossFirebaseSettings(
    isAuthEnabled: false,
    isCloudMessagingEnabled: true,
    isAnalyticsEnabled: true
            );

        private static MauiAppBuilder RegisterFirebaseServices(this MauiAppBuilder builder)
        {
            builder.ConfigureLifecycleEvents(events =>
            {
#if ANDROID
                events.AddAndroid(android => android.OnCreate((activity, state) =>
                {
                    CrossFirebase.Initialize(activity, state, CreateCrossFirebaseSettings());

                }));
#endif
            });

            builder.Services.AddSingleton(_ => CrossFirebaseAuth.Current);

            return builder;
        }
    }
}
