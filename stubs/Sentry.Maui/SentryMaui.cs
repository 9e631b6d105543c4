// Stand-in for Sentry.Maui: UseSentry starts the served Sentry SDK with the app's options. Its debug
// output goes to standard error, so it stays out of the phone's screen.
using Sentry;
using Sentry.Infrastructure;
using Sentry.Maui;

namespace Sentry.Maui
{
    public class SentryMauiOptions : SentryOptions
    {
    }
}

namespace Microsoft.Maui.Hosting
{
    public static class SentryMauiAppBuilderExtensions
    {
        public static MauiAppBuilder UseSentry(this MauiAppBuilder builder, Action<SentryMauiOptions> configureOptions)
        {
            var options = new SentryMauiOptions();
            configureOptions(options);
            options.DiagnosticLogger = new StandardErrorDiagnosticLogger(options.DiagnosticLevel);
            SentrySdk.Init(options);
            return builder;
        }

        class StandardErrorDiagnosticLogger(SentryLevel minimalLevel) : DiagnosticLogger(minimalLevel)
        {
            protected override void LogMessage(string message) => Console.Error.WriteLine(message);
        }
    }
}
