// Stand-in for MAUI's Android layer (MauiApplication, MauiAppCompatActivity), which the workload brings
// and plain net10.0 lacks. The host (stubs/Phone) calls OnCreate and PerformCreate where Android would.
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Microsoft.Maui
{
    public abstract class MauiApplication : IPlatformApplication
    {
        protected MauiApplication(IntPtr handle, JniHandleOwnership ownership)
        {
        }

        public static MauiApplication Current { get; private set; } = null!;

        public IServiceProvider Services { get; private set; } = null!;

        public IApplication Application { get; private set; } = null!;

        protected abstract MauiApp CreateMauiApp();

        /// <summary>Builds the app, as Android does when it starts the process.</summary>
        public virtual void OnCreate()
        {
            Services = CreateMauiApp().Services;
            Current = this;
            IPlatformApplication.Current = this;
            Application = Services.GetRequiredService<IApplication>();
        }
    }

    public class MauiAppCompatActivity : Context
    {
        public Intent Intent { get; } = new(Intent.ActionMain);

        /// <summary>Android starts the activity with its launch intent.</summary>
        public void PerformCreate(Bundle? savedInstanceState) => OnCreate(savedInstanceState);

        /// <summary>Creates the app's window, as MAUI's Android layer does.</summary>
        protected virtual void OnCreate(Bundle? savedInstanceState)
        {
            var platformApplication = IPlatformApplication.Current!;
            platformApplication.Application.CreateWindow(new ActivationState(new MauiContext(platformApplication.Services)));
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }
    }
}
